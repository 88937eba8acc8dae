/*
 * Round on-screen wheel that turns circular dragging into slide selection in the dock. A mouse
 * press puts Dock into wheel mode and a release takes it out, loading the chosen slide.
 * accumulateAngle turns each new point into an angle around the centre and sums the change. Every
 * π/3 radians of turning selects the neighbouring slide. Pressing resets oldAngle, so each turn
 * starts without a jump.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace ValroRia
{
    class ScrollWheelPanel : System.Windows.Forms.Panel
    {
        private bool activated;
        private Point latestPoint;
        /// <summary>
        /// Transparent background lets the host show around the drawn circle.
        /// </summary>
        public ScrollWheelPanel()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
            this.BackColor = Color.Transparent;
            UpdateStyles();

            activated = false;
        }
        
        protected override void OnPaint(PaintEventArgs e)
        {
            // Draws inside a box 3 px smaller than the control, so the 2 px rim is not clipped.
            int w=this.Width-3;
            int h = this.Height-3;
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.FillEllipse(Brushes.Gray, 0,0, w,h);
            using (Pen p = new Pen(Color.White,2))
                g.DrawEllipse(p,0,0, w,h);

            // 2 * w / 5 is integer division: w = 100 gives a 40 px dot, placed at 50 - 20 + 1.5 =
            // 31.5.
            float diameter =2*w / 5;

            float x= w/2 - diameter/2 + 1.5f;
            float y = h/2 - diameter / 2f + 1.5f;
            g.FillEllipse(Brushes.Snow, x, y, diameter, diameter);

        }
        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
            activated = false;
        }
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            activated = false;
            // A release selects the highlighted slide through Dock's wheel-mode exit.
            ValroRia.Dock.instance.scrollWheelMode(false);
        }
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            activated = true;
            oldAngle = -1;
            ValroRia.Dock.instance.scrollWheelMode(true);

        }
        public bool isActivated()
        {
            return activated;
        }


        #region scroll
        Point averagePoint = new Point(); //for smoothing purposes
        /// <summary>
        /// Running average that moves one part in 21 toward latestPoint per call; from 0 toward 21
        /// it returns 1. Integer division truncates.
        /// </summary>
        private Point getAveragePoint()
        {
            int a = 20;
            int b = 1;
            int c = a + b;
            averagePoint.X = (a*averagePoint.X+b*latestPoint.X)/c;
            averagePoint.Y = (a*averagePoint.Y+b*latestPoint.Y)/c;
            return averagePoint;
        }
        private double calculateAngle(Point end)
        {
            double x = end.X - .5 * this.Width;
            // Screen Y grows downward, so it is flipped to make counter-clockwise turns give
            // increasing angles.
            double y = .5 * this.Height - end.Y; //arctan(y/x)!

            if (x == 0)
            {
                if (y > 0)
                    return Math.PI / 2;
                return 3 * Math.PI / 2;
            }

            bool negquadflag = false;
            if (y < 0)
                negquadflag = true;
            // Negative Y is shifted by 2π so every result is in [0, 2π).
            double ret = Math.Atan2(y, x); //(-pi,pi]
            double temp = ret;
            if (negquadflag)
                temp += (2 * Math.PI); //[0,2pi)
            return temp;
        }
        public double subtractAngle(double firstAngle, double secondAngle)
        {
            double ret = firstAngle - secondAngle;
            // A jump over π is taken as crossing the 0/2π seam and counted as no movement; for
            // example, 6.2 to 0.1 gives -6.1 and returns 0.
            if(Math.Abs(ret)>Math.PI)
                return 0;
            return ret;
        }
        double threshold = Math.PI / 3;
        public void accumulateAngle(Point end)
        {
            double newAngle=calculateAngle(end);
            // Each press sets -1, so a turn starts from the angle of its first point.
            if (oldAngle == -1)
                oldAngle = newAngle;
            accumulatedAngle += subtractAngle(newAngle, oldAngle);
            // Counter-clockwise turning past 60° selects the previous slide, and clockwise turning
            // selects the next. The remainder keeps its sign, so leftover turning carries into the
            // next step.
            if (accumulatedAngle > threshold)
            {
                accumulatedAngle %= threshold;
                ValroRia.Dock.instance.scrollWheelSelect(false);
            }
            else if (accumulatedAngle < -threshold)
            {
                accumulatedAngle %= threshold;
                ValroRia.Dock.instance.scrollWheelSelect(true);
            }
            oldAngle = newAngle;
        }
        double accumulatedAngle=0;
        double oldAngle = 99;
        #endregion
    }
}
