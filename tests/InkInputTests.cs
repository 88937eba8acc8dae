/*
 * Drives make mode's drawing pane and the brainstorm layout panel with synthetic left-button mouse
 * events, calling Control's protected OnMouseDown, OnMouseMove and OnMouseUp through reflection.
 * Each test then checks the ink stored in SlideData rather than only the canvas. Two helpers
 * convert between units: reference turns pane pixels into the 800-pixel-wide units of the stored
 * ink, and pixels turns a canvas ink rectangle back into pane pixels. Each test opens the test
 * window before it works on the MakeMode, Brainstorm and BPRegionManager instances.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Ink;
using ValroRia;
using Xunit;

/// <summary>Pen input by mouse on make mode's pane and the brainstorm view.</summary>
public class InkInputTests
{
    /// <summary>
    /// drawingPane, brainstorm and the OnMouse methods are reached by name even though they are not
    /// public.
    /// </summary>
    private const BindingFlags ANY = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

    /// <summary>
    /// GetField returns null for an unknown name, so a misspelled field fails here with a
    /// NullReferenceException.
    /// </summary>
    private static object field(object o, string name)
    {
        return o.GetType().GetField(name, ANY).GetValue(o);
    }

    /// <summary>
    /// Builds one left-button event with a click count of 1 at pixel (x, y) and sends it through
    /// the protected handler named by what: Down, Move or Up.
    /// </summary>
    private static void mouse(Control c, string what, int x, int y)
    {
        typeof(Control).GetMethod("OnMouse" + what, ANY).Invoke(c, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
    }

    /// <summary>Presses at the first point, moves through the others and releases at the last.</summary>
    private static void drag(Control c, params int[] xy)
    {
        mouse(c, "Down", xy[0], xy[1]);
        // The last pair is both the final move and the release point. With a single pair, as in a
        // tap, no move is sent and the release is at the press point.
        for (int i = 2; i < xy.Length; i += 2)
            mouse(c, "Move", xy[i], xy[i + 1]);
        mouse(c, "Up", xy[xy.Length - 2], xy[xy.Length - 1]);
    }

    /// <summary>
    /// Opens the test window so the MakeMode instance has its pane, then returns that pane from its
    /// non-public field.
    /// </summary>
    private static Control pane()
    {
        TestWindow.Open();
        return (Control)field(MakeMode.getInstance(), "drawingPane");
    }

    /// <summary>
    /// Reads the slide's strokes from SlideData, so an assertion on them shows whether input
    /// reached the data and not just the canvas.
    /// </summary>
    private static Strokes stored(int slide)
    {
        return SlideData.instance.getSlide(slide).slideInk.ink.Strokes;
    }

    /// <summary>Pane pixels in the stored slide's units: ink of an 800 pixel wide pane.</summary>
    private static float reference(Control pane, int pixels)
    {
        // Pixels become HIMETRIC by 2540 over the dpi, then are scaled by 800 over the pane width.
        // At 96 dpi on a 1000-pixel pane, 200 pixels give about 4233.
        return pixels * 2540f / pane.CreateGraphics().DpiX * 800f / pane.Width;
    }

    /// <summary>
    /// Uses the horizontal dpi for both axes and truncates each edge, with no 800-pixel scaling, so
    /// callers pass it canvas boxes, which are at pane scale.
    /// </summary>
    private static Rectangle pixels(Control pane, Rectangle ink)
    {
        float dpi = pane.CreateGraphics().DpiX;
        return Rectangle.FromLTRB((int)(ink.Left * dpi / 2540f), (int)(ink.Top * dpi / 2540f),
            (int)(ink.Right * dpi / 2540f), (int)(ink.Bottom * dpi / 2540f));
    }

    [Fact]
    public void InkStrokeIsCollectedAndStoredNormalised()
    {
        Control p = pane();
        InkOverlay canvas = MakeMode.getInstance().Canvas;
        // A pen width of 20 must come out as a stored width of 100; the width is set back to 2
        // once the stroke is drawn.
        MakeMode.getInstance().setPenWidth(20);
        mouse(p, "Down", 100, 100);
        mouse(p, "Move", 150, 120);
        // CollectingInk is true between press and release, which shows the synthetic events reach
        // the InkOverlay.
        Assert.True(canvas.CollectingInk);
        mouse(p, "Up", 200, 100);
        Assert.False(canvas.CollectingInk);
        MakeMode.getInstance().setPenWidth(2);

        Assert.Equal(1, stored(0).Count);
        Stroke s = stored(0)[0];
        // Down, one move and up give three points. The last one must match the release pixel
        // converted by reference, within 20 ink units.
        Assert.Equal(3, s.GetPoints().Length);
        Assert.InRange(s.GetPoint(2).X, reference(p, 200) - 20, reference(p, 200) + 20);
        Assert.Equal(100f, s.DrawingAttributes.Width);

        // Drawing assist straightens a nearly level stroke, and a private stroke stays private.
        MakeMode.getInstance().drawingAssist = true;
        // This turns private ink on for the next stroke, which must then carry the privateInk
        // property.
        MakeMode.getInstance().toggleUsePrivateInk();
        drag(p, 100, 300, 200, 303, 300, 300);
        // The middle point is 3 pixels lower, and drawing assist must remove that: the first two
        // stored points share a Y.
        Assert.Equal(stored(0)[1].GetPoint(0).Y, stored(0)[1].GetPoint(1).Y);
        Assert.True(stored(0)[1].ExtendedProperties.DoesPropertyExist(MakeMode.privateInk));

        // With the overlay disabled, a drag adds no stroke, so the canvas still has the two drawn
        // above.
        canvas.Enabled = false;
        drag(p, 300, 300, 350, 350);
        Assert.Equal(2, canvas.Ink.Strokes.Count);
    }

    [Fact]
    public void DeleteModeErasesTouchedStrokesButKeepsNoteAndHiddenInk()
    {
        Control p = pane();
        MakeMode mm = MakeMode.getInstance();
        // Three level strokes are drawn at y 100, 150 and 200. The second becomes note ink and the
        // third is made fully transparent, and the marks are then written to the stored slide.
        drag(p, 50, 100, 250, 100);
        drag(p, 50, 150, 250, 150);
        drag(p, 50, 200, 250, 200);
        mm.Canvas.Ink.Strokes[1].ExtendedProperties.Add(Brainstorm.noteInk, "NoteInk");
        mm.Canvas.Ink.Strokes[2].DrawingAttributes.Transparency = 255;
        mm.updateDataStructure();
        // The test uses pen mode 1 as delete mode and, further on, mode 2 as select mode.
        mm.changePenMode(1);

        // A vertical drag at x 300, past the strokes' right ends at 250, touches none of them, so
        // all three stay.
        drag(p, 300, 80, 300, 220);
        Assert.Equal(3, stored(0).Count);
        // At x 150 the drag crosses all three strokes, but only the plain first one is erased. The
        // note and the hidden stroke remain, so the note is now stored first.
        drag(p, 150, 80, 150, 220);
        Assert.Equal(2, mm.Canvas.Ink.Strokes.Count);
        Assert.Equal(2, stored(0).Count);
        Assert.True(stored(0)[0].ExtendedProperties.DoesPropertyExist(Brainstorm.noteInk));
    }

    [Fact]
    public void SelectModeLassoesMovesAndResizesTheStoredInk()
    {
        Control p = pane();
        MakeMode mm = MakeMode.getInstance();
        // A three-point stroke and a two-point stroke are drawn, and the second becomes note ink.
        drag(p, 100, 100, 150, 130, 200, 100);
        drag(p, 300, 300, 350, 330);
        mm.Canvas.Ink.Strokes[1].ExtendedProperties.Add(Brainstorm.noteInk, "NoteInk");
        mm.updateDataStructure();
        mm.changePenMode(2);

        // The lasso encloses both strokes, yet the selection must hold only one, leaving the note
        // stroke out.
        drag(p, 80, 80, 400, 80, 400, 400, 80, 400);
        Assert.Equal(1, mm.Canvas.Selection.Count);

        Rectangle before = stored(0)[0].GetBoundingBox();
        // A drag that starts on the selected stroke moves it by 40 by 30 pixels. The stored box
        // must shift by that amount in stored units, within 40.
        drag(p, 150, 110, 170, 125, 190, 140);
        Rectangle moved = stored(0)[0].GetBoundingBox();
        Assert.InRange(moved.X - before.X, reference(p, 40) - 40, reference(p, 40) + 40);
        Assert.InRange(moved.Y - before.Y, reference(p, 30) - 40, reference(p, 30) + 40);

        // Pressing at the selection's bottom-right corner resizes it: a 50-pixel widening must
        // show in the stored width while the left edge stays put.
        Rectangle box = pixels(p, mm.Canvas.Selection.GetBoundingBox());
        drag(p, box.Right, box.Bottom, box.Right + 30, box.Bottom + 20, box.Right + 50, box.Bottom + 30);
        Rectangle resized = stored(0)[0].GetBoundingBox();
        Assert.InRange(resized.Width - moved.Width, reference(p, 50) - 40, reference(p, 50) + 40);
        Assert.InRange(resized.X, moved.X - 40, moved.X + 40);
    }

    [Fact]
    public void SelectModeDragOfABulletRegionSwapsItAndTheOverlayStaysOut()
    {
        Control p = pane();
        MakeMode mm = MakeMode.getInstance();
        // Two bullet regions are given in ink units, 1200 apart vertically, then two zigzag
        // strokes are drawn, the first higher on the pane than the second.
        BPRegionManager.getInstance().newBulletRegion(new Rectangle(2000, 2000, 300, 300), 300, 0);
        BPRegionManager.getInstance().newBulletRegion(new Rectangle(2000, 3200, 300, 300), 300, 0);
        drag(p, 94, 88, 109, 68, 124, 88, 139, 68);
        drag(p, 94, 111, 119, 131, 144, 111, 169, 131);
        mm.changePenMode(2);

        // Hovering at (190, 127) in select mode must disable the overlay, so the following drag
        // moves the region instead of drawing a lasso.
        mouse(p, "Move", 190, 127);
        Assert.False(mm.Canvas.Enabled);
        // An upward drag from that point swaps the regions. No ink is collected, no stroke is
        // added, and the second stored stroke ends up above the first.
        drag(p, 190, 127, 190, 110, 190, 90, 190, 70, 190, 53);
        Assert.False(mm.Canvas.CollectingInk);
        Assert.Equal(2, mm.Canvas.Ink.Strokes.Count);
        Assert.True(stored(0)[1].GetBoundingBox().Y < stored(0)[0].GetBoundingBox().Y);

        // A press off every region then selects none.
        mouse(p, "Down", 400, 300);
        Assert.Equal(Rectangle.Empty, BPRegionManager.getInstance().getSelectedRegion());
    }

    [Fact]
    public void ImageMoveHandleMovesTheImageInSelectModeAndDeletesItInDeleteMode()
    {
        Control p = pane();
        MakeMode mm = MakeMode.getInstance();
        SlideImg img = new SlideImg();
        img.img = new Bitmap(10, 10);
        img.rect = new Rectangle(200, 200, 50, 50);
        SlideData.instance.getSlide(0).imgList.Add(img);
        mm.changePenMode(2);

        // The image rect is in 800 by 600 slide units, so its corner (200, 200) is scaled to pane
        // pixels. The drag ends at slide point (300, 400), where the stored rect must land, within
        // 2.
        int x = 200 * p.Width / 800, y = 200 * p.Height / 600;
        drag(p, x, y, x + 40, y + 60, 300 * p.Width / 800, 400 * p.Height / 600);
        Rectangle r = SlideData.instance.getSlide(0).imgList[0].rect;
        Assert.InRange(r.X, 298, 302);
        Assert.InRange(r.Y, 398, 402);

        // In pen mode 1, a drag that starts on the image at its new place removes it from the
        // slide's list.
        mm.changePenMode(1);
        x = 300 * p.Width / 800;
        y = 400 * p.Height / 600;
        drag(p, x, y, x + 20, y + 20);
        Assert.Empty(SlideData.instance.getSlide(0).imgList);
    }

    [Fact]
    public void BrainstormNotesMoveAndDeleteSlidesEditNoteInkAndDoubleTapOpens()
    {
        // The brainstorm view is read from the window's field. After the panel is set to 1024 by
        // 740 and resizePanels runs, b.slides is used as the cell rectangles in panel pixels.
        Brainstorm b = (Brainstorm)field(TestWindow.Open(), "brainstorm");
        Panel panel = b.SlideLayout;
        panel.Size = new Size(1024, 740);
        b.resizePanels(panel);
        Rectangle[] c = b.slides;

        // A note in cell 2 creates slides 0 to 2.
        drag(panel, c[2].X + c[2].Width / 4, c[2].Y + c[2].Height / 2, c[2].X + c[2].Width / 2, c[2].Bottom - c[2].Height / 4);
        Assert.Equal(3, SlideData.instance.getSlideCount());
        Assert.True(stored(2)[0].ExtendedProperties.DoesPropertyExist(Brainstorm.noteInk));

        // From cell 2 to cell 0 moves the slide; from cell 1 to the trash can deletes it.
        drag(panel, c[2].X + 2, c[2].Y + 2, c[0].X + 2, c[0].Y + 2);
        // Slide 0 now holds the note's stroke, so the note moved together with its slide.
        Assert.Equal(1, stored(0).Count);
        // This is the trash can's center in panel pixels; dropping cell 1 there leaves two slides.
        Point trash = new Point(b.tbTrashCan.X + b.tbTrashCan.Width / 2, b.tbTrashCan.Y + b.tbTrashCan.Height / 2);
        drag(panel, c[1].X + 2, c[1].Y + 2, trash.X, trash.Y);
        Assert.Equal(2, SlideData.instance.getSlideCount());

        // Select, move and resize the note; the stored slide follows.
        b.changePenMode(InkOverlayEditingMode.Select);
        // The lasso runs 3 pixels outside cell 0 on every side, so the whole note is enclosed.
        drag(panel, c[0].Left - 3, c[0].Top - 3, c[0].Right + 3, c[0].Top - 3, c[0].Right + 3, c[0].Bottom + 3, c[0].Left - 3, c[0].Bottom + 3);
        Assert.Equal(1, b.InkOverlay.Selection.Count);
        Rectangle before = stored(0)[0].GetBoundingBox();
        Rectangle box = pixels(panel, b.InkOverlay.Selection.GetBoundingBox());
        // A move of 3 by 2 pixels from the box center must raise the stored X, and a drag from the
        // bottom-right corner must then widen the stored box.
        drag(panel, box.X + box.Width / 2, box.Y + box.Height / 2, box.X + box.Width / 2 + 3, box.Y + box.Height / 2 + 2);
        Assert.True(stored(0)[0].GetBoundingBox().X > before.X);
        box = pixels(panel, b.InkOverlay.Selection.GetBoundingBox());
        drag(panel, box.Right, box.Bottom, box.Right + 4, box.Bottom + 3);
        Assert.True(stored(0)[0].GetBoundingBox().Width > before.Width);

        // Erase the note, then a double tap on cell 5 creates slides up to it.
        b.changePenMode(InkOverlayEditingMode.Delete);
        box = pixels(panel, b.InkOverlay.Ink.Strokes.GetBoundingBox());
        // A vertical stroke through the middle of all the canvas ink, reaching 5 pixels beyond it
        // at top and bottom, erases the note from the stored slide.
        drag(panel, box.X + box.Width / 2, box.Top - 5, box.X + box.Width / 2, box.Bottom + 5);
        Assert.Equal(0, stored(0).Count);
        b.changePenMode(InkOverlayEditingMode.Select);
        Point tap = new Point(c[5].X + c[5].Width / 2, c[5].Y + c[5].Height / 2);
        // Two single-pair drags at the same point form the double tap, each a press and a release
        // at the center of cell 5.
        drag(panel, tap.X, tap.Y);
        drag(panel, tap.X, tap.Y);
        // Slides 0 to 5 now exist.
        Assert.Equal(6, SlideData.instance.getSlideCount());

        // A note bullet turns blue, and stays blue when the view is rebuilt.
        b.changePenMode(InkOverlayEditingMode.Ink);
        // A short, nearly level stroke in cell 3, 1 pixel off at its third point, counts as a note
        // bullet. It must still be blue after updateView rebuilds the view.
        drag(panel, c[3].X + 20, c[3].Y + 40, c[3].X + 30, c[3].Y + 40, c[3].X + 40, c[3].Y + 41, c[3].X + 50, c[3].Y + 40);
        b.updateView();
        Assert.Equal(Color.Blue.ToArgb(), b.InkOverlay.Ink.Strokes[0].DrawingAttributes.Color.ToArgb());

        // A note that starts along a longer one is moved alone.
        int x = c[4].X, y = c[4].Y;
        // The longer stroke runs level and then down. The shorter one repeats its level start, so
        // the lasso around that part selects only the short one.
        drag(panel, x + 20, y + 30, x + 30, y + 30, x + 40, y + 30, x + 50, y + 50, x + 60, y + 60);
        drag(panel, x + 20, y + 30, x + 30, y + 30, x + 40, y + 30);
        Point[] longer = stored(4)[0].GetPoints();
        b.changePenMode(InkOverlayEditingMode.Select);
        drag(panel, x + 15, y + 25, x + 45, y + 25, x + 45, y + 35, x + 15, y + 35);
        Assert.Equal(1, b.InkOverlay.Selection.Count);
        box = pixels(panel, b.InkOverlay.Selection.GetBoundingBox());
        // Moving the selection 20 pixels down must leave the longer stroke's points unchanged and
        // put the short stroke's start below the long one's.
        drag(panel, box.X + box.Width / 2, box.Y + box.Height / 2, box.X + box.Width / 2, box.Y + box.Height / 2 + 20);
        Assert.Equal(longer, stored(4)[0].GetPoints());
        Assert.True(stored(4)[1].GetPoint(0).Y > longer[0].Y);
    }
}
