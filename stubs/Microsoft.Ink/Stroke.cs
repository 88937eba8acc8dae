// Stand-in for Microsoft.Ink, the Tablet PC ink library: one stroke of ink, its points in ink
// units (HIMETRIC, 2540 to the inch), its drawing attributes and extended properties.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Microsoft.Ink
{
    public class Stroke
    {
        private readonly int id;
        private Point[] points;
        private readonly DrawingAttributes drawingAttributes = new DrawingAttributes();
        private readonly ExtendedProperties extendedProperties = new ExtendedProperties();

        internal Stroke(int id, Point[] points)
        {
            this.id = id;
            this.points = (Point[])points.Clone();
        }

        /// <summary>A deep copy under the given Id: points, drawing attributes and properties.</summary>
        internal Stroke Copy(int newId)
        {
            Stroke s = new Stroke(newId, points);
            s.drawingAttributes.CopyFrom(drawingAttributes);
            foreach (ExtendedProperty p in extendedProperties)
                s.extendedProperties.Add(p.Id, p.Data);
            return s;
        }

        public int Id
        {
            get { return id; }
        }

        /// <summary>The getter is live; the setter copies the values into this stroke's own.</summary>
        public DrawingAttributes DrawingAttributes
        {
            get { return drawingAttributes; }
            set { drawingAttributes.CopyFrom(value); }
        }

        public ExtendedProperties ExtendedProperties
        {
            get { return extendedProperties; }
        }

        public Point[] GetPoints()
        {
            return (Point[])points.Clone();
        }

        public Point GetPoint(int index)
        {
            return points[index];
        }

        public void SetPoints(Point[] newPoints)
        {
            points = (Point[])newPoints.Clone();
        }

        /// <summary>
        /// The box of the points widened by the pen width, half on each side, so a straight
        /// horizontal line is as tall as the pen is wide.
        /// </summary>
        public Rectangle GetBoundingBox()
        {
            Rectangle box = PointBox();
            if (points.Length == 0)
                return box;
            int w = (int)Math.Ceiling(drawingAttributes.Width);
            return new Rectangle(box.X - w / 2, box.Y - w / 2, box.Width + w, box.Height + w);
        }

        internal Rectangle PointBox()
        {
            if (points.Length == 0)
                return Rectangle.Empty;
            int minX = int.MaxValue, minY = int.MaxValue, maxX = int.MinValue, maxY = int.MinValue;
            foreach (Point p in points)
            {
                minX = Math.Min(minX, p.X);
                minY = Math.Min(minY, p.Y);
                maxX = Math.Max(maxX, p.X);
                maxY = Math.Max(maxY, p.Y);
            }
            return Rectangle.FromLTRB(minX, minY, maxX, maxY);
        }

        public void Move(float offsetX, float offsetY)
        {
            int dx = (int)Math.Round(offsetX);
            int dy = (int)Math.Round(offsetY);
            for (int i = 0; i < points.Length; i++)
                points[i].Offset(dx, dy);
        }

        /// <summary>Scales the points about the ink origin; the pen width stays.</summary>
        public void Scale(float scaleX, float scaleY)
        {
            for (int i = 0; i < points.Length; i++)
                points[i] = new Point((int)Math.Round(points[i].X * scaleX), (int)Math.Round(points[i].Y * scaleY));
        }

        public void ScaleToRectangle(Rectangle destination)
        {
            Strokes.MapOnto(new List<Stroke> { this }, destination);
        }

        /// <summary>Keeps the points inside the rectangle.</summary>
        public void Clip(Rectangle rectangle)
        {
            List<Point> inside = new List<Point>();
            foreach (Point p in points)
                if (rectangle.Contains(p))
                    inside.Add(p);
            points = inside.ToArray();
        }

        internal void Transform(Rectangle from, Rectangle to)
        {
            for (int i = 0; i < points.Length; i++)
                points[i] = new Point(Map(points[i].X, from.Left, from.Width, to.Left, to.Width),
                                      Map(points[i].Y, from.Top, from.Height, to.Top, to.Height));
        }

        private static int Map(int v, int fromStart, int fromSize, int toStart, int toSize)
        {
            if (fromSize == 0)
                return toStart + toSize / 2;
            return toStart + (int)Math.Round((v - fromStart) * (double)toSize / fromSize);
        }
    }
}
