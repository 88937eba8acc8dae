/*
 * Exercises the main window through its menus, view switches and non-public handlers, reached by
 * reflection through get and call. The results are checked in SlideData and in the MakeMode,
 * Brainstorm, Dock and RecycleDock instances. Each test opens and shows the test window with start
 * and closes it at the end. addStroke builds strokes from flat x, y lists in ink units, optionally
 * marked as note ink, and click presses a menu item by menu and item index.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Ink;
using ValroRia;
using Xunit;

public class MainWindowTests
{
    /// <summary>
    /// Only non-public instance fields are found; for a public field or a wrong name GetField
    /// returns null, and the call then throws.
    /// </summary>
    private static T get<T>(object o, string name)
    {
        return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
    }

    /// <summary>
    /// GetMethod by name alone throws AmbiguousMatchException if the name is overloaded among the
    /// matching methods.
    /// </summary>
    private static void call(object o, string method, params object[] args)
    {
        o.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);
    }

    /// <summary>
    /// Shows the window, so the tests run against visible controls and real layout.
    /// </summary>
    private static MainWindow start()
    {
        MainWindow w = TestWindow.Open();
        w.Show();
        return w;
    }

    private static Brainstorm brainstorm(MainWindow w)
    {
        return get<Brainstorm>(w, "brainstorm");
    }

    /// <summary>
    /// The flat list is read in pairs, so it should have an even length; an odd last value is
    /// dropped by the integer division. With note set, the stroke gets the noteInk property with a
    /// string value.
    /// </summary>
    private static Stroke addStroke(Ink ink, bool note, params int[] xy)
    {
        Point[] pts = new Point[xy.Length / 2];
        for (int i = 0; i < pts.Length; i++)
            pts[i] = new Point(xy[2 * i], xy[2 * i + 1]);
        Stroke s = ink.CreateStroke(pts);
        if (note)
            s.ExtendedProperties.Add(Brainstorm.noteInk, "NoteInk");
        return s;
    }

    [Fact]
    public void StartsInMakeModeWithOneSlideAndFollowsResizing()
    {
        MainWindow w = start();
        // A fresh window starts with one slide, make mode shown, the brainstorm panel hidden and
        // exactly one dock label.
        Assert.Equal(1, SlideData.instance.getSlideCount());
        Assert.True(get<Panel>(w, "makePanel").Visible);
        Assert.False(get<InkPanel>(w, "brainstormPanel").Visible);
        Assert.NotNull(ValroRia.Dock.getInstance().getLabelOfIndex(0));
        Assert.Null(ValroRia.Dock.getInstance().getLabelOfIndex(1));

        InkPanel pane = get<InkPanel>(MakeMode.getInstance(), "drawingPane");
        // The drawing pane must not overlap any of the controls placed around it.
        Control[] others = {
            get<ScrollWheelPanel>(MakeMode.getInstance(), "scrollWheelPanel"),
            get<Label>(RecycleDock.getInstance(), "recycleLabel"),
            get<Label>(RecycleDock.getInstance(), "downarrowlabel"),
            get<Panel>(ValroRia.Dock.getInstance(), "leftarrowpanel"),
            get<Panel>(ValroRia.Dock.getInstance(), "rightarrowpanel"),
            ValroRia.Dock.getInstance().getLabelOfIndex(0) };
        foreach (Control c in others)
            Assert.False(pane.Bounds.IntersectsWith(c.Bounds), "pane over " + c.Bounds);

        // Slide 0 gets a stroke at (8000, 6000), and slide 1, which is not shown, gets a region.
        // Both are used below to check scaling on resize.
        addStroke(SlideData.instance.getSlide(0).slideInk.ink, false, 8000, 6000);
        SlideData.instance.newSlide(1);
        BPRegion hidden = new BPRegion(new Rectangle(2000, 2000, 10000, 1100), Rectangle.Empty, 2000, 0, 900, 1100);
        SlideData.instance.getSlide(1).regions.Add(hidden);
        // The hidden region starts 10000 wide, so this is its width per pane pixel, and that ratio
        // must hold at every new size.
        double inkPerPixel = 10000.0 / pane.Width;
        // One size is taller than 4:3 and the other wider, so the pane must fit both ways.
        foreach (Size size in new Size[] { new Size(800, 900), new Size(1250, 600) })
        {
            w.ClientSize = size;
            // The pane keeps 4:3 with its 25 pixels taken off the top, the canvas ink is scaled
            // to it, the regions of a slide not shown too, and the dock follows the bottom.
            Assert.Equal(4.0 / 3.0, pane.Width / (double)(pane.Height + 25), 2);
            // Canvas X is the stored X scaled from an 800-pixel width: 8000 becomes 10000 on a
            // 1000-pixel-wide pane.
            Assert.Equal((int)Math.Round(8000f * pane.Width / 800f), MakeMode.getInstance().Canvas.Ink.Strokes[0].GetPoint(0).X);
            Assert.Equal(inkPerPixel, hidden.bounds.Width / (double)pane.Width, 1);
            Assert.Equal(get<Panel>(w, "makePanel").Height - 95, ValroRia.Dock.getInstance().getLabelOfIndex(0).Top);
        }
        w.Close();
    }

    [Fact]
    public void SwitchingViewsRebuildsDockAndBinFromSlideData()
    {
        MainWindow w = start();
        Brainstorm b = brainstorm(w);
        // In the brainstorm view, slide 0 must be marked active and slide 1 not.
        w.toBrainstorm();
        Assert.True(get<InkPanel>(w, "brainstormPanel").Visible);
        Assert.False(get<Panel>(w, "makePanel").Visible);
        Assert.True(b.activeSlides[0]);
        Assert.False(b.activeSlides[1]);

        // What the brainstorm view does to the deck: slides made, moved and deleted.
        SlideData.instance.newSlide(3);
        // A reference to the new slide 3 is kept so that its place after the move can be checked
        // by identity.
        Slide last = SlideData.instance.slides[3];
        // Moving slide 3 to slot 0 and then deleting slide 2 leaves three slides. The dock must be
        // rebuilt from that data: labels 0 to 2, the current one white and the others gray.
        SlideData.instance.moveSlide(3, 0);
        SlideData.instance.deleteSlide(2);
        w.toMakeModeSlide(2);
        Assert.True(get<Panel>(w, "makePanel").Visible);
        Assert.Equal(2, MakeMode.getInstance().CurrentSlide);
        Assert.NotNull(ValroRia.Dock.getInstance().getLabelOfIndex(2));
        Assert.Null(ValroRia.Dock.getInstance().getLabelOfIndex(3));
        Assert.Equal(Color.White, ValroRia.Dock.getInstance().getLabelOfIndex(2).BackColor);
        Assert.Equal(Color.Gray, ValroRia.Dock.getInstance().getLabelOfIndex(0).BackColor);
        Assert.Same(last, SlideData.instance.getSlide(0));
        // The bin holds one label for the deleted slide, hidden because make mode opened without
        // the bin.
        LinkedList<Label> bin = get<LinkedList<Label>>(RecycleDock.getInstance(), "myslidelabels");
        Assert.Single(bin);
        Assert.False(bin.First.Value.Visible);
        // A label that has left the bin can still be sent a paint.
        call(RecycleDock.getInstance(), "label_Paint", new Label(), new PaintEventArgs(w.CreateGraphics(), Rectangle.Empty));

        // The trash can opens make mode with the bin shown; a click on the bin then hides it.
        w.toBrainstorm();
        w.toMakeModeSlide(0, true);
        bin = get<LinkedList<Label>>(RecycleDock.getInstance(), "myslidelabels");
        Assert.True(bin.First.Value.Visible);
        // The handler receives a null sender and null args, and it must still run.
        call(RecycleDock.getInstance(), "recycleLabel_MouseClick", null, null);
        Assert.False(bin.First.Value.Visible);

        // The bin's scroll pauses while no window of the program is active.
        SlideData.instance.newSlide(5);
        // Three more deletions add three more slides to the bin before it is reloaded and shown.
        for (int i = 0; i < 3; i++)
            SlideData.instance.deleteSlide(0);
        RecycleDock.getInstance().reloadSlides();
        RecycleDock.getInstance().setVisible(true);
        bin = get<LinkedList<Label>>(RecycleDock.getInstance(), "myslidelabels");
        int top = bin.Last.Value.Top;
        call(RecycleDock.getInstance(), "downarrowlabel_MouseEnter", get<Label>(RecycleDock.getInstance(), "downarrowlabel"), EventArgs.Empty);
        // Ticks are sent only while no form is active, at most eight; the last label's top must
        // not move during them.
        for (int tick = 0; tick < 8 && Form.ActiveForm == null; tick++)
            call(RecycleDock.getInstance(), "scrolltimer_Tick", null, EventArgs.Empty);
        Assert.Equal(top, bin.Last.Value.Top);
        w.Close();
    }

    [Fact]
    public void CheckTemplatesAppliesTitlesAndBulletsInMakeMode()
    {
        MainWindow w = start();
        Brainstorm b = brainstorm(w);
        SlideData.instance.newSlide(1);
        w.toBrainstorm();
        // noteCellSize is the cell size in pixels, and inkPerPixel turns pixels into HIMETRIC at
        // the window's dpi.
        Size cell = get<Size>(w, "noteCellSize");
        float inkPerPixel = 2540f / w.CreateGraphics().DpiX;
        // An underline wider than half a cell, with note writing above it.
        Ink notes = SlideData.instance.getSlide(0).slideInk.ink;
        addStroke(notes, true, 200, 1500, (int)(cell.Width * 0.8f * inkPerPixel), 1500);
        addStroke(notes, true, 300, 400, 900, 800);
        // A note dash under the title, a point every 3 pixels.
        int[] dash = new int[28];
        // x steps by 3 pixels' worth of ink units from 400 along y 3000, for 14 points.
        for (int i = 0; i < 14; i++)
        {
            dash[2 * i] = 400 + (int)(3 * i * inkPerPixel);
            dash[2 * i + 1] = 3000;
        }
        addStroke(notes, true, dash);
        // A detected bullet for slide 1 is set up by hand, so the check has one bullet to turn
        // into a region.
        Brainstorm.bullet found = new Brainstorm.bullet();
        found.bullets = new Ink();
        found.slideNum = 1;
        Rectangle box = addStroke(found.bullets, false, 400, 2000, 700, 2000).GetBoundingBox();
        b.detectedBullets.Add(found);

        // Menu 4, item 2 runs the template check. It must end with region checking off and make
        // mode on slide 0.
        click(w, 4, 2);
        Assert.False(b.regionChecking);
        Assert.True(get<Panel>(w, "makePanel").Visible);
        Assert.Equal(0, MakeMode.getInstance().CurrentSlide);
        // Exactly one stroke is added, the title, and it is not note ink. Its first point is the
        // note point (300, 400) scaled from cell size to 800 by 600; a 200 by 150 cell would give
        // (1200, 1600).
        Assert.Equal(4, notes.Strokes.Count);
        Stroke title = SlideData.instance.getSlide(0).slideInk.ink.Strokes[3];
        Assert.False(title.ExtendedProperties.DoesPropertyExist(Brainstorm.noteInk));
        Assert.Equal(new Point((int)Math.Round(300 * 800f / cell.Width), (int)Math.Round(400 * 600f / cell.Height)),
            title.GetPoint(0));

        List<BPRegion> regions = SlideData.instance.getSlide(1).regions;
        Assert.Single(regions);
        Size pane = MakeMode.getInstance().getSize();
        // The region's X is the bullet box's X scaled by pane width over cell width, then
        // truncated.
        Assert.Equal((int)(box.X * (float)pane.Width / b.slides[0].Width), regions[0].bounds.X);

        // Checked again, the title and the note bullet are not found again.
        int baselines = BPRegionManager.getInstance().getRegions(0, false).Count;
        Assert.Single(SlideData.instance.getSlide(0).regions);
        w.toBrainstorm();
        click(w, 4, 2);
        Assert.Equal(4, notes.Strokes.Count);
        Assert.Equal(baselines, BPRegionManager.getInstance().getRegions(0, false).Count);
        w.Close();
    }

    [Fact]
    public void FullScreenShowsControlsAtTheBottomAndWalksTheSlides()
    {
        MainWindow w = start();
        SlideData.instance.newSlide(2);
        w.toMakeModeSlide(2);
        Size fitted = MakeMode.getInstance().getSize();
        // Full screen must start at slide 0, size the pane to the whole primary screen, and hide
        // the menu and border.
        w.fullScreen();
        Assert.True(MakeMode.getInstance().FullScreenMode);
        Assert.False(get<MenuStrip>(w, "menuStrip").Visible);
        Assert.Equal(FormBorderStyle.None, w.FormBorderStyle);
        Assert.Equal(0, MakeMode.getInstance().CurrentSlide);
        Assert.Equal(Screen.PrimaryScreen.Bounds.Size, MakeMode.getInstance().getSize());

        Panel controls = get<Panel>(w, "fullScreenControls");
        InkPanel pane = get<InkPanel>(MakeMode.getInstance(), "drawingPane");
        // A move near the top keeps the controls hidden. A move 5 pixels above the screen's bottom
        // shows them, flush with that bottom.
        call(pane, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 10, 100, 0));
        Assert.False(controls.Visible);
        call(pane, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 10, Screen.PrimaryScreen.Bounds.Height - 5, 0));
        Assert.True(controls.Visible);
        Assert.Equal(Screen.PrimaryScreen.Bounds.Height, controls.Bottom);

        // Controls 0, 1 and 2 act as previous, next and leave full screen.
        Button previous = (Button)controls.Controls[0], next = (Button)controls.Controls[1];
        // Three clicks of next from slide 0 stop at the last slide, 2.
        next.PerformClick();
        next.PerformClick();
        next.PerformClick();
        Assert.Equal(2, MakeMode.getInstance().CurrentSlide);
        previous.PerformClick();
        Assert.Equal(1, MakeMode.getInstance().CurrentSlide);
        Assert.Equal(Color.White, ValroRia.Dock.getInstance().getLabelOfIndex(1).BackColor);

        ((Button)controls.Controls[2]).PerformClick();
        // Button 2 leaves full screen: the controls are hidden, the menu and sizable border
        // return, and the pane gets back its earlier size.
        Assert.False(MakeMode.getInstance().FullScreenMode);
        Assert.False(controls.Visible);
        Assert.True(get<MenuStrip>(w, "menuStrip").Visible);
        Assert.Equal(FormBorderStyle.Sizable, w.FormBorderStyle);
        Assert.Equal(fitted, MakeMode.getInstance().getSize());
        w.Close();
    }

    [Fact]
    public void SaveAndOpenRestoreTheDeckAndRebuildTheViews()
    {
        // The temp file receives the save and is deleted after it is opened again.
        string file = Path.GetTempFileName();
        MainWindow w = start();
        SlideData.instance.newSlide(2);
        addStroke(SlideData.instance.getSlide(1).slideInk.ink, true, 10, 20, 30, 40);
        SlideImg img = new SlideImg();
        img.img = new Bitmap(4, 3);
        img.rect = new Rectangle(5, 6, 4, 3);
        SlideData.instance.getSlide(1).imgList.Add(img);
        SlideData.instance.getSlide(1).regions.Add(new BPRegion(new Rectangle(1000, 2000, 3000, 4000), Rectangle.Empty, 0, 1, 900, 1100));
        // Deleting slide 0 leaves two slides and one slide in the recycler, and both must come
        // back from the file.
        SlideData.instance.deleteSlide(0);
        w.saveDocument(file);
        // Region bounds are checked against this saved pane size after opening.
        Size saved = MakeMode.getInstance().getSize();
        w.Close();

        // Opened at another pane size, the region follows the pane as on a resize.
        w = start();
        // Resizing before opening scales the region by the pane ratio; for example, X 1000 on a
        // pane twice as wide comes back as 2000.
        w.ClientSize = new Size(800, 900);
        Size pane = MakeMode.getInstance().getSize();
        w.openDocument(file);
        File.Delete(file);
        Assert.Equal(2, SlideData.instance.getSlideCount());
        Slide slide = SlideData.instance.getSlide(0);
        Assert.True(slide.slideInk.ink.Strokes[0].ExtendedProperties.DoesPropertyExist(Brainstorm.noteInk));
        Assert.Equal(new Point(30, 40), slide.slideInk.ink.Strokes[0].GetPoint(1));
        Assert.Equal(new Size(4, 3), slide.imgList[0].img.Size);
        Assert.Equal(1000.0 * pane.Width / saved.Width, slide.regions[0].bounds.X, 1.0);
        Assert.Equal(4000.0 * pane.Height / saved.Height, slide.regions[0].bounds.Height, 1.0);
        Assert.Single(SlideData.instance.recycler);
        Assert.NotNull(ValroRia.Dock.getInstance().getLabelOfIndex(1));
        Assert.Null(ValroRia.Dock.getInstance().getLabelOfIndex(2));
        Assert.Single(get<LinkedList<Label>>(RecycleDock.getInstance(), "myslidelabels"));
        // Opening rebuilds the active slides: index 1 is active for a two-slide deck, and index 2
        // is not.
        Assert.True(brainstorm(w).activeSlides[1]);
        Assert.False(brainstorm(w).activeSlides[2]);
        Assert.Equal(0, MakeMode.getInstance().CurrentSlide);
        w.Close();
    }

    [Fact]
    public void InsertImagePutsItOnTheCurrentSlideAtItsOwnSize()
    {
        string file = Path.GetTempFileName();
        MainWindow w = start();
        SlideData.instance.newSlide(1);
        w.toMakeModeSlide(1);
        // The 40 by 30 image is centred on the 800 by 600 slide at (380, 285). The 900 by 700 one
        // goes to the origin at its own size.
        new Bitmap(40, 30).Save(file, System.Drawing.Imaging.ImageFormat.Png);
        w.insertImage(file);
        new Bitmap(900, 700).Save(file, System.Drawing.Imaging.ImageFormat.Png);
        w.insertImage(file);
        File.Delete(file);
        Assert.Empty(SlideData.instance.getSlide(0).imgList);
        List<SlideImg> images = SlideData.instance.getSlide(1).imgList;
        Assert.Equal(new Rectangle(380, 285, 40, 30), images[0].rect);
        Assert.Equal(new Rectangle(0, 0, 900, 700), images[1].rect);
        w.Close();
    }

    /// <summary>
    /// The casts expect a ToolStripMenuItem at that menu index.
    /// </summary>
    private static void click(MainWindow w, int menu, int item)
    {
        ((ToolStripMenuItem)get<MenuStrip>(w, "menuStrip").Items[menu]).DropDownItems[item].PerformClick();
    }

    [Fact]
    public void DraggingTheFirstSlideOutOfTheDockMakesTheNextOneCurrent()
    {
        MainWindow w = start();
        // After two clicks of menu 0, item 0, slide 1 is kept so its move to index 0 can be
        // checked by identity.
        click(w, 0, 0);
        click(w, 0, 0);
        Slide next = SlideData.instance.getSlide(1);
        Label first = ValroRia.Dock.getInstance().getLabelOfIndex(0);
        // The label is pressed, lifted 300 pixels and released through the non-public handlers
        // with null args. The former slide 1 must then be first, current and selected in the dock.
        call(ValroRia.Dock.getInstance(), "label_MouseDown", first, null);
        first.Top -= 300;
        call(ValroRia.Dock.getInstance(), "label_MouseUp", first, null);
        Assert.Same(next, SlideData.instance.getSlide(0));
        Assert.Equal(0, MakeMode.getInstance().CurrentSlide);
        Assert.Equal(0, get<int>(ValroRia.Dock.getInstance(), "selectedSlide"));
        w.Close();
    }

    [Fact]
    public void ScrollWheelTurnWalksTheDockAndEachPressStartsItsOwnTurn()
    {
        MainWindow w = start();
        click(w, 0, 0);
        click(w, 0, 0);
        ScrollWheelPanel wheel = get<ScrollWheelPanel>(MakeMode.getInstance(), "scrollWheelPanel");
        // A turn counterclockwise through 75 degrees, then a press on the other side moved by 3.
        foreach (int[] turn in new int[][] { new int[] { 0, 30, 60, 75 }, new int[] { 200, 203 } })
        {
            // Each turn starts with its own press. Moves trace a 30-pixel circle around the wheel
            // center with y flipped for screen coordinates, so rising degrees turn
            // counterclockwise.
            call(wheel, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            foreach (int degrees in turn)
                call(wheel, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0,
                    wheel.Width / 2 + (int)(30 * Math.Cos(degrees * Math.PI / 180)),
                    wheel.Height / 2 - (int)(30 * Math.Sin(degrees * Math.PI / 180)), 0));
            call(wheel, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            // The first turn leaves slide 1 current, and the 3-degree turn after a fresh press
            // must leave it there.
            Assert.Equal(1, MakeMode.getInstance().CurrentSlide);
        }
        w.Close();
    }

    [Fact]
    public void MenuItemsActOnTheVisibleView()
    {
        MainWindow w = start();
        // Slide 0 gets a plain stroke and a note stroke; they are loaded into the canvas and the
        // plain one is selected.
        Ink stored = SlideData.instance.getSlide(0).slideInk.ink;
        addStroke(stored, false, 100, 100, 900, 900);
        addStroke(stored, true, 100, 2000, 900, 2000);
        MakeMode.getInstance().loadSlide(0);
        InkOverlay canvas = MakeMode.getInstance().Canvas;
        Strokes selection = canvas.Ink.CreateStrokes();
        selection.Add(canvas.Ink.Strokes[0]);
        canvas.Selection = selection;
        // Menu 1, item 0 takes the selected stroke out of the stored slide, and item 2 brings the
        // count back to two.
        click(w, 1, 0);
        Assert.Equal(1, SlideData.instance.getSlide(0).slideInk.ink.Strokes.Count);
        click(w, 1, 2);
        Assert.Equal(2, SlideData.instance.getSlide(0).slideInk.ink.Strokes.Count);

        // Note ink starts shown and is hidden; the private pen dims the other ink.
        click(w, 3, 4);
        Assert.Equal(255, SlideData.instance.getSlide(0).slideInk.ink.Strokes[0].DrawingAttributes.Transparency);
        // Menu 2, item 6 turns the private pen on, which must dim the plain stroke to 170 while
        // the hidden note stays at 255.
        click(w, 2, 6);
        Assert.True(MakeMode.getInstance().UsePrivateInk);
        Assert.Equal(170, SlideData.instance.getSlide(0).slideInk.ink.Strokes[1].DrawingAttributes.Transparency);
        Assert.Equal(255, SlideData.instance.getSlide(0).slideInk.ink.Strokes[0].DrawingAttributes.Transparency);

        // Menu 2, item 1 sets make mode's delete mode. In the brainstorm view, item 2 sets select
        // there only, leaving make mode's canvas in delete.
        click(w, 2, 1);
        Assert.Equal(InkOverlayEditingMode.Delete, MakeMode.getInstance().Canvas.EditingMode);
        w.toBrainstorm();
        click(w, 2, 2);
        Assert.Equal(InkOverlayEditingMode.Select, brainstorm(w).InkOverlay.EditingMode);
        Assert.Equal(InkOverlayEditingMode.Delete, MakeMode.getInstance().Canvas.EditingMode);
        w.Close();
    }
}
