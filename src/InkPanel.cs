/*
 * Panel whose painting is double-buffered, done wholly in WM_PAINT by the control, and repeated on
 * every resize.
 */
using System.Windows.Forms;

namespace ValroRia
{
    class InkPanel : System.Windows.Forms.Panel
    {
        public InkPanel()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
            // Applies the style flags set above to the control.
            UpdateStyles();
        }
    }
}
