/*
 * Checks that slide ink survives a BinaryFormatter round trip of SlideData with stroke Ids,
 * points, drawing attributes and extended properties intact. It also checks that cut, copy, paste
 * and delete of make mode's selection are written through to the stored slides. The first test
 * uses its own SlideData. The second runs inside the test window and works on the shared
 * SlideData.instance and the MakeMode and Dock instances.
 */
using System.Drawing;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Microsoft.Ink;
using ValroRia;
using Xunit;

public class InkDataTests
{
    [Fact]
    public void SlideInkComesBackThroughBinaryFormatterWithIdsAndProperties()
    {
        SlideData data = new SlideData();
        data.newSlide(0);
        Ink ink = data.getSlide(0).slideInk.ink;
        ink.CreateStroke(new[] { new Point(1, 1) });
        Stroke priv = ink.CreateStroke(new[] { new Point(100, 200), new Point(900, 250) });
        Stroke note = ink.CreateStroke(new[] { new Point(300, 300), new Point(400, 800), new Point(500, 300) });
        // Deleting the first stroke leaves a gap before the other Ids, so the Id check below shows
        // that Ids are kept as written and not renumbered from the start.
        ink.DeleteStroke(ink.Strokes[0]);
        priv.ExtendedProperties.Add(MakeMode.privateInk, "PrivateInk");
        priv.DrawingAttributes.Color = Color.Red;
        priv.DrawingAttributes.Width = 50;
        priv.DrawingAttributes.Transparency = 170;
        // The note property holds a bool and the private one a string, so both data types must
        // come back through serialization.
        note.ExtendedProperties.Add(Brainstorm.noteInk, true);

        MemoryStream stream = new MemoryStream();
        new BinaryFormatter().Serialize(stream, data);
        stream.Position = 0;
        Ink back = ((SlideData)new BinaryFormatter().Deserialize(stream)).getSlide(0).slideInk.ink;

        Strokes strokes = back.Strokes;
        Assert.Equal(2, strokes.Count);
        Assert.Equal(new[] { priv.Id, note.Id }, new[] { strokes[0].Id, strokes[1].Id });
        Assert.Equal(note.GetPoints(), strokes[1].GetPoints());
        Assert.Equal(Color.Red.ToArgb(), strokes[0].DrawingAttributes.Color.ToArgb());
        Assert.Equal(50f, strokes[0].DrawingAttributes.Width);
        Assert.Equal(170, strokes[0].DrawingAttributes.Transparency);
        Assert.Equal("PrivateInk", GetProperty(strokes[0], MakeMode.privateInk));
        Assert.Equal(true, GetProperty(strokes[1], Brainstorm.noteInk));
        // A stroke written after loading gets an Id of its own.
        Assert.True(back.CreateStroke(new[] { new Point(0, 0) }).Id > note.Id);
    }

    /// <summary>
    /// Scans the stroke's extended properties for the Guid and returns its data, or null when no
    /// property matches.
    /// </summary>
    private static object GetProperty(Stroke s, System.Guid id)
    {
        foreach (ExtendedProperty p in s.ExtendedProperties)
            if (p.Id == id)
                return p.Data;
        return null;
    }

    [Fact]
    public void CutCopyPasteAndDeleteOfTheSelectionFollowTheStoredSlides()
    {
        using (TestWindow.Open())
        {
            MakeMode make = MakeMode.getInstance();
            Stroke s = make.Canvas.Ink.CreateStroke(new[] { new Point(2000, 2000), new Point(6000, 3000) });
            // The stroke was drawn straight on the canvas, so the stored slide is brought up to
            // date before the cut is checked against it.
            make.updateDataStructure();
            Strokes selection = make.Canvas.Ink.CreateStrokes();
            selection.Add(s);
            make.Canvas.Selection = selection;

            make.cutSelection();
            Assert.Equal(0, SlideData.instance.getSlide(0).slideInk.ink.Strokes.Count);

            // The test expects newSlideAtEnd to move make mode to the new slide 1, so the paste
            // lands there and not on slide 0.
            Dock.getInstance().newSlideAtEnd(true);
            Assert.Equal(1, make.CurrentSlide);
            make.pasteSelection();
            Assert.Equal(1, make.Canvas.Selection.Count);
            Strokes pasted = SlideData.instance.getSlide(1).slideInk.ink.Strokes;
            Assert.Equal(1, pasted.Count);
            Assert.Equal(s.GetPoints().Length, pasted[0].GetPoints().Length);

            // Pasting over a selection replaces it, at its place.
            Rectangle before = make.Canvas.Selection.GetBoundingBox();
            make.copySelection();
            make.pasteSelection();
            // Had the paste added a stroke instead of replacing the selection, the canvas would
            // hold two.
            Assert.Equal(1, make.Canvas.Ink.Strokes.Count);
            Assert.Equal(before.Location, make.Canvas.Selection.GetBoundingBox().Location);

            make.deleteSelection();
            Assert.Equal(0, SlideData.instance.getSlide(1).slideInk.ink.Strokes.Count);
        }
    }
}
