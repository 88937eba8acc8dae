/*
 * Reads the panel's horizontal and vertical DPI once, at construction, and every conversion reuses
 * those stored values. The integer overloads truncate toward zero, so a round trip can lose a
 * unit.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ValroRia
{
    /// <summary>
    /// Converts between HIMETRIC ink units (2540 per inch) and the pixels of one panel, with the
    /// panel's DpiX and DpiY: pixels = ink * dpi / 2540. Single numbers use DpiX.
    /// </summary>
    class InkPixelConverter
    {
        private float dpiX;
        private float dpiY;

        public InkPixelConverter(Panel panel)
        {
            // The Graphics is only needed to read the two DPI values.
            Graphics g = panel.CreateGraphics();
            dpiX = g.DpiX;
            dpiY = g.DpiY;
            g.Dispose();
        }

        public Point inkToPixel(Point p)
        {
            // At 96 dpi, ink 1000 gives 1000 * 96 / 2540 = 37.8, truncated to 37 pixels.
            return new Point((int)((float)p.X * dpiX / 2540f), (int)((float)p.Y * dpiY / 2540f));
        }

        public Rectangle inkToPixel(Rectangle r)
        {
            // Size is scaled apart from location, so the right edge can differ by a pixel from
            // converting that corner.
            return new Rectangle(inkToPixel(r.Location),
                new Size((int)((float)r.Width * dpiX / 2540f), (int)((float)r.Height * dpiY / 2540f)));
        }

        public int inkToPixel(int i)
        {
            return (int)((float)i * dpiX / 2540f);
        }

        public Point pixelToInk(Point p)
        {
            return new Point((int)((float)p.X * 2540f / dpiX), (int)((float)p.Y * 2540f / dpiY));
        }

        public Rectangle pixelToInk(Rectangle r)
        {
            return new Rectangle(pixelToInk(r.Location),
                new Size((int)((float)r.Width * 2540f / dpiX), (int)((float)r.Height * 2540f / dpiY)));
        }

        public int pixelToInk(int i)
        {
            return (int)((float)i * 2540f / dpiX);
        }

        public float pixelToInk(float f)
        {
            // Keeps the fraction: at 96 dpi, 1 pixel gives about 26.46 ink, where the int overload
            // gives 26.
            return f * 2540f / dpiX;
        }
    }
}
