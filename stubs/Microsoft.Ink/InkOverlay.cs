// Stand-in for Microsoft.Ink, the Tablet PC ink library: InkOverlay collects ink from the
// Windows Forms control it is attached to. The left mouse button stands in for the pen.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Microsoft.Ink
{
    public class InkOverlay
    {
        /// <summary>Pixels beyond half the pen width within which the eraser touches a stroke.</summary>
        private const float ERASE_REACH = 3f;
        /// <summary>Side in pixels of the resize handle on the selection box's bottom-right corner.</summary>
        private const int HANDLE_SIZE = 8;

        /// <summary>What the pointer is doing while the button is down.</summary>
        private enum Gesture
        {
            None,
            Ink,
            Erase,
            Lasso,
            Move,
            Resize
        }

        private readonly Control control;
        private Ink ink = new Ink();
        private readonly Renderer renderer = new Renderer();
        private DrawingAttributes defaultDrawingAttributes = new DrawingAttributes();
        private Strokes selection = new Strokes(new Stroke[0]);
        private readonly float dpiX;
        private readonly float dpiY;

        private Gesture gesture = Gesture.None;
        /// <summary>The points of the stroke, eraser path or lasso being made, in ink units.</summary>
        private readonly List<Point> points = new List<Point>();
        private Point pressPixel;
        private Point lastPixel;
        /// <summary>The selection's box in pixels at the press, and where a drag has taken it.</summary>
        private Rectangle pressBox;
        private Rectangle dragBox;
        private bool dragged;
        private DateTime lastPressTime = DateTime.MinValue;
        private Point lastPressPixel;
        private bool doubleTap;

        public bool AutoRedraw = true;
        public bool Enabled;
        public InkOverlayEditingMode EditingMode = InkOverlayEditingMode.Ink;

        public event InkCollectorStrokeEventHandler Stroke;
        public event InkOverlayStrokesDeletingEventHandler StrokesDeleting;
        public event InkOverlaySelectionChangingEventHandler SelectionChanging;
        public event InkOverlaySelectionMovingEventHandler SelectionMoving;
        public event InkOverlaySelectionMovedEventHandler SelectionMoved;
        public event InkOverlaySelectionResizingEventHandler SelectionResizing;
        public event InkOverlaySelectionResizedEventHandler SelectionResized;
        public event InkCollectorSystemGestureEventHandler SystemGesture;

        public InkOverlay(IntPtr handle)
        {
            control = Control.FromHandle(handle);
            using (Graphics g = control.CreateGraphics())
            {
                dpiX = g.DpiX;
                dpiY = g.DpiY;
            }
            control.MouseDown += new MouseEventHandler(control_MouseDown);
            control.MouseMove += new MouseEventHandler(control_MouseMove);
            control.MouseUp += new MouseEventHandler(control_MouseUp);
            control.Paint += new PaintEventHandler(control_Paint);
        }

        /// <summary>
        /// Replacing the ink clears the selection, whose strokes belong to the old ink, and repaints
        /// the control to show the new ink.
        /// </summary>
        public Ink Ink
        {
            get { return ink; }
            set
            {
                ink = value;
                selection = ink.CreateStrokes();
                control.Invalidate();
            }
        }

        public Renderer Renderer
        {
            get { return renderer; }
        }

        public DrawingAttributes DefaultDrawingAttributes
        {
            get { return defaultDrawingAttributes; }
            set { defaultDrawingAttributes = value; }
        }

        /// <summary>The setter keeps a copy of the collection; an empty one clears the selection.</summary>
        public Strokes Selection
        {
            get { return selection; }
            set { selection = new Strokes(value.Items); }
        }

        /// <summary>True while the button is down on a gesture the overlay took.</summary>
        public bool CollectingInk
        {
            get { return gesture != Gesture.None; }
        }

        private void control_MouseDown(object sender, MouseEventArgs e)
        {
            if (!Enabled || e.Button != MouseButtons.Left || gesture != Gesture.None)
                return;
            // A press soon after the last one and near it is a double tap, reported on release. A
            // third press starts over.
            Size near = SystemInformation.DoubleClickSize;
            doubleTap = (DateTime.Now - lastPressTime).TotalMilliseconds <= SystemInformation.DoubleClickTime &&
                Math.Abs(e.X - lastPressPixel.X) <= near.Width / 2 && Math.Abs(e.Y - lastPressPixel.Y) <= near.Height / 2;
            lastPressTime = doubleTap ? DateTime.MinValue : DateTime.Now;
            lastPressPixel = e.Location;

            pressPixel = e.Location;
            lastPixel = e.Location;
            dragged = false;
            points.Clear();
            points.Add(toInk(e.Location));
            pressBox = toPixels(selection.GetBoundingBox());
            dragBox = pressBox;
            if (EditingMode == InkOverlayEditingMode.Ink)
                gesture = Gesture.Ink;
            else if (EditingMode == InkOverlayEditingMode.Delete)
            {
                gesture = Gesture.Erase;
                erase(e.Location, e.Location);
            }
            else if (selection.Count > 0 && handle(pressBox).Contains(e.Location))
                gesture = Gesture.Resize;
            else if (selection.Count > 0 && pressBox.Contains(e.Location))
                gesture = Gesture.Move;
            else
                gesture = Gesture.Lasso;

            // Added again so the overlay paints after every Paint handler the program has added.
            control.Paint -= new PaintEventHandler(control_Paint);
            control.Paint += new PaintEventHandler(control_Paint);
            control.Invalidate();
        }

        private void control_MouseMove(object sender, MouseEventArgs e)
        {
            if (gesture == Gesture.None)
                return;
            int dx = e.X - pressPixel.X;
            int dy = e.Y - pressPixel.Y;
            switch (gesture)
            {
                case Gesture.Move:
                    dragBox = new Rectangle(pressBox.X + dx, pressBox.Y + dy, pressBox.Width, pressBox.Height);
                    dragged = true;
                    if (SelectionMoving != null)
                        SelectionMoving(this, new InkOverlaySelectionMovingEventArgs(dragBox));
                    break;
                case Gesture.Resize:
                    dragBox = Rectangle.FromLTRB(pressBox.Left, pressBox.Top,
                        Math.Max(pressBox.Left + 1, pressBox.Right + dx), Math.Max(pressBox.Top + 1, pressBox.Bottom + dy));
                    dragged = true;
                    if (SelectionResizing != null)
                        SelectionResizing(this, new InkOverlaySelectionResizingEventArgs(dragBox));
                    break;
                default:
                    if (gesture == Gesture.Erase)
                        erase(lastPixel, e.Location);
                    Point p = toInk(e.Location);
                    if (p != points[points.Count - 1])
                        points.Add(p);
                    break;
            }
            lastPixel = e.Location;
            control.Invalidate();
        }

        /// <summary>
        /// Ends the gesture: an ink stroke is added to the ink; an eraser path or lasso is handed to
        /// the Stroke event without being added; a drag moves or scales the selection.
        /// </summary>
        private void control_MouseUp(object sender, MouseEventArgs e)
        {
            if (gesture == Gesture.None)
                return;
            if (e.Location != lastPixel)
                control_MouseMove(sender, e);
            Gesture ended = gesture;
            gesture = Gesture.None;
            Stroke path = new Stroke(0, points.ToArray());
            Rectangle oldBox = selection.GetBoundingBox();
            switch (ended)
            {
                case Gesture.Ink:
                    path = ink.CreateStroke(points.ToArray());
                    path.DrawingAttributes = defaultDrawingAttributes;
                    raiseStroke(path);
                    break;
                case Gesture.Erase:
                    raiseStroke(path);
                    break;
                case Gesture.Lasso:
                    InkOverlaySelectionChangingEventArgs args = new InkOverlaySelectionChangingEventArgs(strokesInLasso());
                    if (SelectionChanging != null)
                        SelectionChanging(this, args);
                    Selection = args.NewSelection;
                    raiseStroke(path);
                    break;
                case Gesture.Move:
                    if (!dragged || selection.Count == 0)
                        break;
                    Point offset = toInk(new Point(dragBox.X - pressBox.X, dragBox.Y - pressBox.Y));
                    selection.Move(offset.X, offset.Y);
                    if (SelectionMoved != null)
                        SelectionMoved(this, new InkOverlaySelectionMovedEventArgs(oldBox));
                    break;
                case Gesture.Resize:
                    if (!dragged || selection.Count == 0)
                        break;
                    selection.ScaleToRectangle(toInk(dragBox));
                    if (SelectionResized != null)
                        SelectionResized(this, new InkOverlaySelectionResizedEventArgs(oldBox));
                    break;
            }
            if (doubleTap && SystemGesture != null)
                SystemGesture(this, new InkCollectorSystemGestureEventArgs(Microsoft.Ink.SystemGesture.DoubleTap, points[0]));
            control.Invalidate();
        }

        private void raiseStroke(Stroke s)
        {
            if (Stroke != null)
                Stroke(this, new InkCollectorStrokeEventArgs(s));
        }

        /// <summary>
        /// Offers the strokes the eraser touches on its way between the two pixels to
        /// StrokesDeleting, then deletes those still in StrokesToDelete.
        /// </summary>
        private void erase(Point from, Point to)
        {
            Strokes touched = ink.CreateStrokes();
            foreach (Stroke s in ink.Strokes)
                if (touches(s, from, to))
                    touched.Add(s);
            if (touched.Count == 0)
                return;
            InkOverlayStrokesDeletingEventArgs args = new InkOverlayStrokesDeletingEventArgs(touched);
            if (StrokesDeleting != null)
                StrokesDeleting(this, args);
            ink.DeleteStrokes(args.StrokesToDelete);
            foreach (Stroke s in args.StrokesToDelete)
                selection.Remove(s);
        }

        /// <summary>Samples the eraser's path every two pixels against the stroke's line.</summary>
        private bool touches(Stroke s, Point from, Point to)
        {
            Point[] pts = s.GetPoints();
            if (pts.Length == 0)
                return false;
            float reach = ERASE_REACH + s.DrawingAttributes.Width * dpiX / 2540f / 2f;
            PointF[] line = new PointF[pts.Length];
            for (int i = 0; i < pts.Length; i++)
                line[i] = new PointF(pts[i].X * dpiX / 2540f, pts[i].Y * dpiY / 2540f);
            float length = (float)Math.Sqrt((to.X - from.X) * (to.X - from.X) + (to.Y - from.Y) * (to.Y - from.Y));
            int steps = Math.Max(1, (int)(length / 2f));
            for (int k = 0; k <= steps; k++)
            {
                PointF p = new PointF(from.X + (to.X - from.X) * k / (float)steps, from.Y + (to.Y - from.Y) * k / (float)steps);
                for (int i = 0; i < line.Length; i++)
                    if (distance(p, line[i], line[Math.Min(i + 1, line.Length - 1)]) <= reach)
                        return true;
            }
            return false;
        }

        private static float distance(PointF p, PointF a, PointF b)
        {
            float dx = b.X - a.X, dy = b.Y - a.Y;
            float t = dx == 0 && dy == 0 ? 0 : ((p.X - a.X) * dx + (p.Y - a.Y) * dy) / (dx * dx + dy * dy);
            t = Math.Max(0, Math.Min(1, t));
            float ex = a.X + t * dx - p.X, ey = a.Y + t * dy - p.Y;
            return (float)Math.Sqrt(ex * ex + ey * ey);
        }

        /// <summary>The strokes with every point inside the lasso, closed from its last point to its first.</summary>
        private Strokes strokesInLasso()
        {
            Strokes inside = ink.CreateStrokes();
            if (points.Count < 3)
                return inside;
            foreach (Stroke s in ink.Strokes)
            {
                Point[] pts = s.GetPoints();
                bool all = pts.Length > 0;
                foreach (Point p in pts)
                    all = all && inLasso(p);
                if (all)
                    inside.Add(s);
            }
            return inside;
        }

        /// <summary>Even-odd rule: a ray to the right crosses the lasso's edges an odd number of times.</summary>
        private bool inLasso(Point p)
        {
            bool inside = false;
            for (int i = 0, j = points.Count - 1; i < points.Count; j = i++)
            {
                Point a = points[i], b = points[j];
                if ((a.Y > p.Y) != (b.Y > p.Y) &&
                    p.X < a.X + (float)(b.X - a.X) * (p.Y - a.Y) / (b.Y - a.Y))
                    inside = !inside;
            }
            return inside;
        }

        /// <summary>
        /// Draws the ink when AutoRedraw is on, the stroke or lasso being made, and in Select mode
        /// the selection's box with its resize handle; while a drag moves or resizes it, the box
        /// and a preview of the strokes go where the drag would put them.
        /// </summary>
        private void control_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            if (AutoRedraw)
                renderer.Draw(g, ink.Strokes);
            if (gesture == Gesture.Ink)
            {
                Stroke wet = new Stroke(0, points.ToArray());
                wet.DrawingAttributes = defaultDrawingAttributes;
                renderer.Draw(g, new Strokes(new Stroke[] { wet }));
            }
            if (dragged && (gesture == Gesture.Move || gesture == Gesture.Resize))
            {
                // A preview of the selection where the drag would put it.
                List<Stroke> preview = new List<Stroke>();
                foreach (Stroke s in selection)
                    preview.Add(s.Copy(0));
                Strokes.MapOnto(preview, toInk(dragBox));
                renderer.Draw(g, new Strokes(preview));
            }
            using (Pen dashed = new Pen(Color.DimGray))
            {
                dashed.DashStyle = DashStyle.Dash;
                if (gesture == Gesture.Lasso && points.Count > 1)
                {
                    g.DrawLines(dashed, points.ConvertAll(new Converter<Point, Point>(toPixels)).ToArray());
                }
                if (EditingMode == InkOverlayEditingMode.Select && selection.Count > 0)
                {
                    Rectangle box = gesture == Gesture.Move || gesture == Gesture.Resize ? dragBox : toPixels(selection.GetBoundingBox());
                    g.DrawRectangle(dashed, box);
                    g.FillRectangle(Brushes.DimGray, handle(box));
                }
            }
        }

        private Rectangle handle(Rectangle box)
        {
            return new Rectangle(box.Right - HANDLE_SIZE / 2, box.Bottom - HANDLE_SIZE / 2, HANDLE_SIZE, HANDLE_SIZE);
        }

        private Point toInk(Point p)
        {
            return new Point((int)(p.X * 2540f / dpiX), (int)(p.Y * 2540f / dpiY));
        }

        private Rectangle toInk(Rectangle r)
        {
            return new Rectangle(toInk(r.Location), (Size)toInk(new Point(r.Width, r.Height)));
        }

        private Point toPixels(Point p)
        {
            return new Point((int)(p.X * dpiX / 2540f), (int)(p.Y * dpiY / 2540f));
        }

        private Rectangle toPixels(Rectangle r)
        {
            Point topLeft = toPixels(r.Location);
            Point bottomRight = toPixels(new Point(r.Right, r.Bottom));
            return Rectangle.FromLTRB(topLeft.X, topLeft.Y, bottomRight.X, bottomRight.Y);
        }
    }
}
