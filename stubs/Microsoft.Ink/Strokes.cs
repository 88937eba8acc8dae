// Stand-in for Microsoft.Ink, the Tablet PC ink library: a collection of strokes of one ink.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace Microsoft.Ink
{
    public class Strokes : IEnumerable
    {
        private readonly List<Stroke> items;

        internal Strokes(IEnumerable<Stroke> strokes)
        {
            items = new List<Stroke>(strokes);
        }

        internal List<Stroke> Items
        {
            get { return items; }
        }

        public int Count
        {
            get { return items.Count; }
        }

        public Stroke this[int index]
        {
            get { return items[index]; }
        }

        public int Add(Stroke stroke)
        {
            items.Add(stroke);
            return items.Count - 1;
        }

        public void Remove(Stroke stroke)
        {
            items.Remove(stroke);
        }

        public int IndexOf(Stroke stroke)
        {
            return items.IndexOf(stroke);
        }

        /// <summary>Enumerates a copy, so strokes can be removed from this collection inside the loop.</summary>
        public IEnumerator GetEnumerator()
        {
            return new List<Stroke>(items).GetEnumerator();
        }

        /// <summary>The union of the strokes' boxes; empty when there is none.</summary>
        public Rectangle GetBoundingBox()
        {
            Rectangle box = Rectangle.Empty;
            foreach (Stroke s in items)
                box = box.IsEmpty ? s.GetBoundingBox() : Rectangle.Union(box, s.GetBoundingBox());
            return box;
        }

        public void Move(float offsetX, float offsetY)
        {
            foreach (Stroke s in items)
                s.Move(offsetX, offsetY);
        }

        public void Scale(float scaleX, float scaleY)
        {
            foreach (Stroke s in items)
                s.Scale(scaleX, scaleY);
        }

        /// <summary>Maps the collection's box onto the rectangle.</summary>
        public void ScaleToRectangle(Rectangle destination)
        {
            MapOnto(items, destination);
        }

        /// <summary>The real library gives the recognised text; the stand-in has no recogniser.</summary>
        public override string ToString()
        {
            return string.Empty;
        }

        /// <summary>
        /// Moves and scales the strokes so that their common box, pen widths included, becomes the
        /// destination: the points' box goes onto the destination less the pen margins.
        /// </summary>
        internal static void MapOnto(IList<Stroke> strokes, Rectangle destination)
        {
            if (strokes.Count == 0)
                return;
            Rectangle outer = strokes[0].GetBoundingBox(), inner = strokes[0].PointBox();
            foreach (Stroke s in strokes)
            {
                outer = Rectangle.Union(outer, s.GetBoundingBox());
                inner = Rectangle.Union(inner, s.PointBox());
            }
            int left = destination.Left + (inner.Left - outer.Left);
            int top = destination.Top + (inner.Top - outer.Top);
            int right = Math.Max(left, destination.Right - (outer.Right - inner.Right));
            int bottom = Math.Max(top, destination.Bottom - (outer.Bottom - inner.Bottom));
            Rectangle target = Rectangle.FromLTRB(left, top, right, bottom);
            foreach (Stroke s in strokes)
                s.Transform(inner, target);
        }
    }
}
