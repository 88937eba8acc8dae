// Stand-in for Microsoft.Ink, the Tablet PC ink library: draws strokes onto a Graphics.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Microsoft.Ink
{
    public class Renderer
    {
        private float scaleX = 1f;
        private float scaleY = 1f;

        /// <summary>Multiplies the renderer's scale, applied to ink before it becomes pixels.</summary>
        public void Scale(float x, float y)
        {
            scaleX *= x;
            scaleY *= y;
        }

        /// <summary>
        /// Each stroke is a line through its points in its colour, with alpha 255 minus its
        /// transparency, at its width; ink units become pixels as ink x dpi / 2540 after the scale.
        /// A one-point stroke is a dot.
        /// </summary>
        public void Draw(Graphics g, Strokes strokes)
        {
            float fx = scaleX * g.DpiX / 2540f;
            float fy = scaleY * g.DpiY / 2540f;
            SmoothingMode oldMode = g.SmoothingMode;
            foreach (Stroke s in strokes)
            {
                DrawingAttributes da = s.DrawingAttributes;
                int alpha = 255 - da.Transparency;
                Point[] pts = s.GetPoints();
                if (alpha == 0 || pts.Length == 0)
                    continue;
                Color c = Color.FromArgb(alpha, da.Color);
                float width = Math.Max(1f, da.Width * (fx + fy) / 2f);
                g.SmoothingMode = da.AntiAliased ? SmoothingMode.AntiAlias : SmoothingMode.None;
                PointF[] pixels = new PointF[pts.Length];
                for (int i = 0; i < pts.Length; i++)
                    pixels[i] = new PointF(pts[i].X * fx, pts[i].Y * fy);
                if (pts.Length == 1)
                {
                    using (Brush b = new SolidBrush(c))
                        g.FillEllipse(b, pixels[0].X - width / 2, pixels[0].Y - width / 2, width, width);
                    continue;
                }
                using (Pen pen = new Pen(c, width))
                {
                    pen.StartCap = LineCap.Round;
                    pen.EndCap = LineCap.Round;
                    pen.LineJoin = LineJoin.Round;
                    g.DrawLines(pen, pixels);
                }
            }
            g.SmoothingMode = oldMode;
        }
    }
}
