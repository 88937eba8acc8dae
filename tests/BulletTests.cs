/*
 * Checks bullet recognition and the tree of bullet regions. path turns corner lists in pixels into
 * ink-unit points through K. BPRecognizer.checkStroke classifies single strokes against BPMetric's
 * built-in and trained samples, and drawInMakeMode hands strokes to MakeMode's private handler so
 * that it builds slide 0's regions. The last test builds a BPRegion tree by hand and checks its
 * links, heights and bullet counts.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using Microsoft.Ink;
using ValroRia;
using Xunit;

public class BulletTests
{
    /// <summary>Ink units per pixel at 96 dpi.</summary>
    private const double K = 2540.0 / 96.0;

    /// <summary>A stroke through corners given in pixels from (x, y), a point every 3 pixels.</summary>
    private static Point[] path(double x, double y, params double[] corners)
    {
        List<Point> points = new List<Point>();
        // Each pass draws one segment between consecutive (x, y) pairs; two whole pairs must
        // remain, so a lone pair yields no points.
        for (int i = 0; i + 3 < corners.Length; i += 2)
        {
            double dx = corners[i + 2] - corners[i], dy = corners[i + 3] - corners[i + 1];
            // About one point per 3 pixels, at least one: dash(40) is 40.01 pixels long, so 13
            // steps and 14 points.
            int steps = Math.Max(1, (int)(Math.Sqrt(dx * dx + dy * dy) / 3));
            // Later segments start at step 1 so a shared corner is not added twice; pixels become
            // ink units by K and are truncated, so dash(40) at (40, 60) starts at (1058, 1587).
            for (int s = i == 0 ? 0 : 1; s <= steps; s++)
                points.Add(new Point((int)((x + corners[i] + dx * s / steps) * K),
                    (int)((y + corners[i + 1] + dy * s / steps) * K)));
        }
        return points.ToArray();
    }

    private static double[] dash(double width)
    {
        return new double[] { 0, 0, width, 1 };
    }

    /// <summary>The five-pointed star in one stroke, from its lower left point.</summary>
    private static double[] star(double size)
    {
        List<double> corners = new List<double>();
        // Angles start at -90 degrees, the top point since y grows downward, and step by 72;
        // visiting points 3, 0, 2, 4, 1 and 3 again skips one each time, tracing the star's five
        // lines inside a size-by-size box.
        foreach (int k in new int[] { 3, 0, 2, 4, 1, 3 })
        {
            double a = (-90 + 72 * k) * Math.PI / 180;
            corners.Add(size / 2 * (1 + Math.Cos(a)));
            corners.Add(size / 2 * (1 + Math.Sin(a)));
        }
        return corners.ToArray();
    }

    /// <summary>A handwritten "o", 16 pixels wide.</summary>
    private static double[] ring()
    {
        List<double> corners = new List<double>();
        // Seventeen corners from 0 to 2 pi end where they began, closing the loop; radii 8 and 9
        // make it 16 pixels wide and 18 tall.
        for (int i = 0; i <= 16; i++)
        {
            corners.Add(8 + 8 * Math.Cos(i * Math.PI / 8));
            corners.Add(9 + 9 * Math.Sin(i * Math.PI / 8));
        }
        return corners.ToArray();
    }

    /// <summary>A handwritten "www", 30 pixels wide.</summary>
    private static readonly double[] word = { 0, 0, 5, 14, 10, 2, 15, 14, 20, 2, 25, 14, 30, 0 };

    private static Stroke drawInMakeMode(double x, double y, double[] shape)
    {
        MakeMode makeMode = MakeMode.getInstance();
        Stroke s = makeMode.Canvas.Ink.CreateStroke(path(x, y, shape));
        // The stroke is already on MakeMode's canvas ink; its private canvas_Stroke handler is
        // called by reflection with the canvas as sender.
        typeof(MakeMode).GetMethod("canvas_Stroke", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(makeMode, new object[] { makeMode.Canvas, new InkCollectorStrokeEventArgs(s) });
        return s;
    }

    [Fact]
    public void DashAndStarAreBulletsAndWritingIsNot()
    {
        TestWindow.Open();
        BPRecognizer recognizer = BPRecognizer.getInstance();
        Ink ink = new Ink();

        Assert.True(recognizer.checkStroke(ink.CreateStroke(path(40, 60, dash(40))), ink.Strokes, -1));
        Assert.Equal("Dash", recognizer.getLastBPName());
        Assert.True(recognizer.checkStroke(ink.CreateStroke(path(40, 120, star(30))), ink.Strokes, -1));
        Assert.Equal("Star", recognizer.getLastBPName());

        Assert.False(recognizer.checkStroke(ink.CreateStroke(path(200, 60, word)), ink.Strokes, -1));
        Assert.False(recognizer.checkStroke(ink.CreateStroke(path(300, 60, ring())), ink.Strokes, -1));
        Assert.False(recognizer.checkStroke(ink.CreateStroke(path(360, 60, 0, 0, 1, 25)), ink.Strokes, -1));
        // A dash 15 pixels after a word is a hyphen, and a dash across another stroke a "t".
        Assert.False(recognizer.checkStroke(ink.CreateStroke(path(245, 67, dash(20))), ink.Strokes, -1));
        // A vertical stroke at x 400 from y 200 to 230, which the next dash, from x 390 to 410 at
        // y 205, crosses.
        ink.CreateStroke(path(400, 200, 0, 0, 0, 30));
        Assert.False(recognizer.checkStroke(ink.CreateStroke(path(390, 205, dash(20))), ink.Strokes, -1));

        Assert.Equal("Star", recognizer.getLastBPName());
        // Checking strokes of a separate Ink is expected to leave slide 0 without bullet regions.
        Assert.Empty(SlideData.instance.getSlide(0).regions);
    }

    [Fact]
    public void TrainedSamplesAreMatchedAndRemovedAlone()
    {
        TestWindow.Open();
        BPRecognizer recognizer = BPRecognizer.getInstance();
        BPMetric metric = BPMetric.getInstance();
        int builtIn = metric.Metrics.Count;
        Ink ink = new Ink();
        Stroke o = ink.CreateStroke(path(40, 60, ring()));
        Assert.False(recognizer.checkStroke(o, ink.Strokes, -1));

        // The ring, rejected above, is measured and made a training sample named Ring with the
        // first built-in metric's weights; adding it twice means removal must cope with a
        // duplicate.
        referenceBPMetrics sample = recognizer.measureStroke(o);
        sample.name = "Ring";
        sample.training = true;
        sample.intersectDist = 200;
        sample.BPWeights = metric.Metrics[0].BPWeights;
        metric.addMetric(sample);
        metric.addMetric(sample);
        Stroke bigger = ink.CreateStroke(path(40, 120, Array.ConvertAll(ring(), v => v * 1.2)));
        Assert.True(recognizer.checkStroke(bigger, ink.Strokes, -1));
        Assert.Equal("Ring", recognizer.getLastBPName());

        // The count returns to the built-in one despite the duplicate; the 1.2-times ring, 19.2
        // pixels wide, is rejected again while a dash still passes.
        metric.removeMetrics();
        Assert.Equal(builtIn, metric.Metrics.Count);
        Assert.False(recognizer.checkStroke(bigger, ink.Strokes, -1));
        Assert.True(recognizer.checkStroke(ink.CreateStroke(path(40, 200, dash(40))), ink.Strokes, -1));
    }

    [Fact]
    public void BulletsDrawnInMakeModeBuildAList()
    {
        TestWindow.Open();
        List<BPRegion> regions = SlideData.instance.getSlide(0).regions;
        Stroke first = drawInMakeMode(40, 60, dash(40));
        Assert.Single(regions);
        BPRegion list = regions[0];
        Assert.Equal(1100, list.bounds.Height);
        Assert.True(list.bounds.Contains(first.GetBoundingBox()));

        // Bullets 40 pixels apart; the third dash, 40 pixels further right, is expected to nest
        // under the second, and the star to open a third top-level bullet, making four 1100-unit
        // lines.
        drawInMakeMode(40, 100, dash(40));
        drawInMakeMode(80, 140, dash(40));
        Stroke bullet = drawInMakeMode(40, 180, star(30));
        BPRecognizer recognizer = (BPRecognizer)typeof(MakeMode)
            .GetField("bpRecognizer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(MakeMode.getInstance());
        Assert.Equal("Star", recognizer.getLastBPName());
        Assert.Single(regions);
        Assert.Equal(4 * 1100, list.bounds.Height);
        Assert.Equal(3, list.subregions.Count);
        BPRegion sub = list.subregions[1].getLastChild();
        Assert.Equal(2, sub.indentDepth);
        Assert.Equal(list.bounds.X + list.indentWidth, sub.bounds.X);
        Assert.True(list.subregions[2].bounds.Contains(bullet.GetBoundingBox()));

        // Writing far from the right edge leaves the list; writing near it widens it.
        int width = list.bounds.Width;
        drawInMakeMode(100, 180, word);
        Assert.Equal(width, list.bounds.Width);
        // Starting 40 pixels inside the right edge, the 30-pixel word ends about 10 pixels from
        // it; the list is expected to widen so that 2500 ink units, about 94 pixels at 96 dpi, lie
        // past the word's box, with the nested region following.
        Stroke near = drawInMakeMode(list.bounds.Right / K - 40, 180, word);
        Assert.Equal(2500, list.bounds.Right - near.GetBoundingBox().Right);
        Assert.Equal(list.bounds.Right, sub.bounds.Right);
        Assert.Single(regions);
    }

    [Fact]
    public void RegionTreeKeepsLinksLinesAndMoves()
    {
        BPRegion root = new BPRegion(new Rectangle(1000, 1000, 10000, 1100), new Rectangle(1000, 1400, 900, 100), 1000, 0, 900, 1100);
        root.createContainer();
        BPRegion first = root.subregions[0];
        BPRegion second = new BPRegion(root, root.findPrevious(), new Rectangle(1000, 2100, 10000, 1100), Rectangle.Empty, 1000, 0);
        root.addSubregion(second, -1);
        Assert.Same(first, second.Prev);
        Assert.Same(second, first.Next);
        Assert.Equal(new List<int> { 0, 1 }, second.ID);

        second.createContainer();
        BPRegion sub = new BPRegion(second, second.findPrevious(), new Rectangle(1900, 3200, 9100, 1100), Rectangle.Empty, 1900, 0);
        second.addSubregion(sub, -1);
        BPRegion third = new BPRegion(root, root.findPrevious(), new Rectangle(1000, 4300, 10000, 1100), Rectangle.Empty, 1000, 0);
        root.addSubregion(third, -1);
        // Prev and Next are expected to link siblings, falling back to the parent for Prev and to
        // the parent's next sibling for Next: sub leads back to second and on to third, while
        // second leads straight to third.
        Assert.Equal(2, sub.indentDepth);
        Assert.Same(second, sub.Prev);
        Assert.Same(second, third.Prev);
        Assert.Same(third, second.Next);
        Assert.Same(third, sub.Next);
        Assert.Equal(4 * 1100, root.bounds.Height);
        Assert.Equal(2 * 1100, second.bounds.Height);
        Assert.Equal(4, root.numBullets);

        // Inserting between the first two relinks both neighbours.
        BPRegion inserted = new BPRegion(root, first, new Rectangle(1000, 2100, 10000, 1100), Rectangle.Empty, 1000, 0);
        root.addSubregion(inserted, 1);
        Assert.Same(inserted, first.Next);
        Assert.Same(first, inserted.Prev);
        Assert.Same(second, inserted.Next);
        Assert.Same(inserted, second.Prev);
        Assert.Null(first.Prev);
        root.removeSubregion(inserted);
        Assert.Same(second, first.Next);
        Assert.Same(first, second.Prev);

        // Inserted after a bullet with nested bullets, the flat order goes on from its last one.
        BPRegion late = new BPRegion(root, second, new Rectangle(1000, 4300, 10000, 1100), Rectangle.Empty, 1000, 0);
        root.addSubregion(late, 2);
        Assert.Same(late, sub.Next);
        Assert.Same(late, third.Prev);
        root.removeSubregion(late);
        Assert.Same(third, sub.Next);
        Assert.Same(second, third.Prev);

        // Moving by (100, -200) carries the nested regions and the bullet box along: sub goes from
        // (1900, 3200) to (2000, 3000), the root's bullet box from (1000, 1400) to (1100, 1200).
        root.moveRegion(100, -200, true);
        Assert.Equal(new Point(2000, 3000), sub.bounds.Location);
        Assert.Equal(2000, sub.leftMargin);
        Assert.Equal(new Point(1100, 1200), root.bulletPoint.Location);

        // Without third nothing follows second or sub; taking away second's only child ends its
        // container state and drops the root to two 1100-unit lines and two bullets.
        root.removeSubregion(third);
        Assert.Null(second.Next);
        Assert.Null(sub.Next);
        second.removeSubregion(sub);
        Assert.False(second.isContainer);
        Assert.Empty(second.subregions);
        Assert.Equal(1100, second.bounds.Height);
        Assert.Equal(2 * 1100, root.bounds.Height);
        Assert.Equal(2, root.numBullets);
    }
}
