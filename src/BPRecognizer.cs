using System;
using System.Drawing;
using Microsoft.Ink;

namespace ValroRia
{
    /// <summary>
    /// Tells bullets (a dash, a star, or a trained shape) from other ink by comparing a stroke's
    /// measure with every sample of BPMetric. In make mode a bullet starts or extends a bullet
    /// region, and any other stroke may widen the region it is written in.
    /// </summary>
    class BPRecognizer
    {
        private static BPRecognizer instance;
        private string lastBPName = "";

        /// <summary>
        /// A stroke is a bullet only if its weighted distance to the nearest sample is below this.
        /// A dash or a star drawn with the mouse is within about 0.25 of its nearest sample, while
        /// letters are about 1 or more from every sample.
        /// </summary>
        private const double ACCEPTANCE_LIMIT = 0.4;
        /// <summary>
        /// Margin differences are divided by this, about the ink width of the pane, so a stroke
        /// at the other side of the pane from the samples costs the full margin weight.
        /// </summary>
        private const double MARGIN_SPAN = 20000.0;
        /// <summary>
        /// How far left of a stroke, in ink units, other ink on the same line counts against it
        /// being the start of a line. 1000 is about 38 pixels, the gap between two words.
        /// </summary>
        private const double START_REACH = 1000.0;

        public BPRecognizer()
        {
            instance = this;
        }

        public static BPRecognizer getInstance()
        {
            return instance;
        }

        /// <summary>
        /// Measures the stroke and compares it with every sample. slideNum 0 or more is a make
        /// mode slide: a bullet then starts or joins the slide's bullet region, and any other
        /// stroke may widen the region it is written in. Brainstorm passes -1 to recognise only.
        /// </summary>
        public bool checkStroke(Stroke stroke, Strokes strokes, int slideNum)
        {
            referenceBPMetrics measure = measureStroke(stroke);
            double start = startPenalty(stroke, strokes);
            bool isBullet = false;
            double nearest = ACCEPTANCE_LIMIT;
            referenceBPMetrics match = new referenceBPMetrics();

            if (stroke.GetPoints().Length > 1)
            {
                foreach (referenceBPMetrics sample in BPMetric.getInstance().Metrics)
                {
                    double distance = compare(measure, sample, start);
                    if (distance < nearest)
                    {
                        nearest = distance;
                        match = sample;
                        isBullet = true;
                    }
                }
            }

            // A stroke that touches or nearly touches other ink is part of a drawing or a word.
            if (isBullet && isNearOtherInk(stroke, strokes, match.intersectDist))
            {
                isBullet = false;
            }

            if (isBullet)
            {
                lastBPName = match.name;
            }

            if (slideNum >= 0)
            {
                if (isBullet)
                {
                    BPRegionManager.getInstance().newBulletRegion(stroke.GetBoundingBox(),
                        measure.strokeMargin, slideNum);
                }
                else
                {
                    BPRegionManager.getInstance().isStrokeNearEnd(stroke.GetBoundingBox());
                }
            }
            return isBullet;
        }

        public string getLastBPName()
        {
            return lastBPName;
        }

        /// <summary>
        /// The stroke in the terms of the samples, from its points alone, so the pen width does
        /// not change the measure:
        /// - boundingBoxWidth and boundingBoxHeight: the size of the points' box;
        /// - strokeMargin: the left edge of that box;
        /// - numIntersection: how often the stroke crosses its own line (a star five times, a
        ///   dash never);
        /// - density: the length of the ink divided by the diagonal of its box, so a straight
        ///   line is 1, a circle about 2.2 and a star about 3.6.
        /// </summary>
        public referenceBPMetrics measureStroke(Stroke stroke)
        {
            Point[] points = stroke.GetPoints();
            referenceBPMetrics m = new referenceBPMetrics();
            if (points.Length == 0)
                return m;

            int minX = points[0].X, minY = points[0].Y, maxX = points[0].X, maxY = points[0].Y;
            double length = 0;
            for (int i = 0; i < points.Length; i++)
            {
                minX = Math.Min(minX, points[i].X);
                minY = Math.Min(minY, points[i].Y);
                maxX = Math.Max(maxX, points[i].X);
                maxY = Math.Max(maxY, points[i].Y);
                if (i > 0)
                    length += distance(points[i - 1], points[i]);
            }
            m.boundingBoxWidth = maxX - minX;
            m.boundingBoxHeight = maxY - minY;
            m.strokeMargin = minX;
            double diagonal = Math.Sqrt((double)m.boundingBoxWidth * m.boundingBoxWidth
                + (double)m.boundingBoxHeight * m.boundingBoxHeight);
            m.density = diagonal > 0 ? length / diagonal : 0;

            // Segments that follow each other share a point, so only segments at least two apart
            // are tested.
            for (int i = 0; i + 1 < points.Length; i++)
            {
                for (int j = i + 2; j + 1 < points.Length; j++)
                {
                    if (segmentsCross(points[i], points[i + 1], points[j], points[j + 1]))
                        m.numIntersection++;
                }
            }
            return m;
        }

        /// <summary>
        /// The weighted distance between a measure and a sample; 0 is the same shape. Each weight
        /// of the sample scales one term, and each term is about 1 for a clearly different shape:
        /// - boundingBox: the difference in width and height over the sample's width plus height;
        /// - strokeMargin: the difference in left edge over MARGIN_SPAN, so bullets are expected
        ///   near the left of the pane where the samples were drawn;
        /// - numIntersection: the difference in crossings over the sample's crossings plus one;
        /// - density: the difference in density over the sample's density;
        /// - start: the start penalty, 1 when other ink on the same line ends right at the
        ///   stroke's left and 0 when the stroke starts its line, so a dash written after a word
        ///   is a hyphen or a minus sign, not a bullet.
        /// </summary>
        private double compare(referenceBPMetrics m, referenceBPMetrics sample, double start)
        {
            weights w = sample.BPWeights;
            double size = (Math.Abs(m.boundingBoxWidth - sample.boundingBoxWidth)
                + Math.Abs(m.boundingBoxHeight - sample.boundingBoxHeight))
                / (double)(sample.boundingBoxWidth + sample.boundingBoxHeight);
            double margin = Math.Abs(m.strokeMargin - sample.strokeMargin) / MARGIN_SPAN;
            double crossings = Math.Abs(m.numIntersection - sample.numIntersection)
                / (double)(sample.numIntersection + 1);
            double density = Math.Abs(m.density - sample.density) / sample.density;
            return w.boundingBox * size + w.strokeMargin * margin + w.numIntersection * crossings
                + w.density * density + w.start * start;
        }

        /// <summary>
        /// 1 - gap / START_REACH for the nearest other stroke that starts and ends left of the
        /// stroke's start and end, within START_REACH, on the same line (its box reaches the
        /// stroke's middle height); 0 when there is none.
        /// </summary>
        private double startPenalty(Stroke stroke, Strokes strokes)
        {
            Rectangle box = stroke.GetBoundingBox();
            int centreY = box.Y + box.Height / 2;
            double penalty = 0;
            foreach (Stroke s in strokes)
            {
                Rectangle other = s.GetBoundingBox();
                if (s.Id == stroke.Id || other.Left >= box.Left || other.Right >= box.Right
                    || other.Top > centreY || other.Bottom < centreY)
                    continue;
                double gap = Math.Max(0, box.Left - other.Right);
                penalty = Math.Max(penalty, 1 - gap / START_REACH);
            }
            return penalty;
        }

        /// <summary>
        /// Whether any other stroke comes within reach of the stroke's line, in ink units.
        /// </summary>
        private bool isNearOtherInk(Stroke stroke, Strokes strokes, double reach)
        {
            Point[] mine = stroke.GetPoints();
            Rectangle box = stroke.GetBoundingBox();
            box.Inflate((int)reach, (int)reach);
            foreach (Stroke s in strokes)
            {
                if (s.Id == stroke.Id || !box.IntersectsWith(s.GetBoundingBox()))
                    continue;
                Point[] theirs = s.GetPoints();
                for (int i = 0; i < mine.Length; i++)
                {
                    for (int j = 0; j < theirs.Length; j++)
                    {
                        Point a2 = mine[Math.Min(i + 1, mine.Length - 1)];
                        Point b2 = theirs[Math.Min(j + 1, theirs.Length - 1)];
                        if (segmentsCross(mine[i], a2, theirs[j], b2)
                            || pointToSegment(mine[i], theirs[j], b2) <= reach
                            || pointToSegment(theirs[j], mine[i], a2) <= reach)
                            return true;
                    }
                }
            }
            return false;
        }

        private static double distance(Point a, Point b)
        {
            double dx = b.X - a.X, dy = b.Y - a.Y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        private static double pointToSegment(Point p, Point a, Point b)
        {
            double dx = b.X - a.X, dy = b.Y - a.Y;
            double lengthSquared = dx * dx + dy * dy;
            double t = lengthSquared == 0 ? 0
                : Math.Max(0, Math.Min(1, ((p.X - a.X) * dx + (p.Y - a.Y) * dy) / lengthSquared));
            double x = a.X + t * dx - p.X, y = a.Y + t * dy - p.Y;
            return Math.Sqrt(x * x + y * y);
        }

        /// <summary>
        /// Whether segment ab and segment cd cross. A point on the other segment's line counts as
        /// lying on its positive side, so a line that crosses exactly through a point of another is counted
        /// once, at one of the two segments meeting there, and collinear segments never cross.
        /// </summary>
        private static bool segmentsCross(Point a, Point b, Point c, Point d)
        {
            return (side(a, b, c) >= 0) != (side(a, b, d) >= 0)
                && (side(c, d, a) >= 0) != (side(c, d, b) >= 0);
        }

        /// <summary>The sign of the cross product: which side of the line from a to b p lies on, 0 on it.</summary>
        private static int side(Point a, Point b, Point p)
        {
            long cross = (long)(b.X - a.X) * (p.Y - a.Y) - (long)(b.Y - a.Y) * (p.X - a.X);
            return Math.Sign(cross);
        }
    }
}
