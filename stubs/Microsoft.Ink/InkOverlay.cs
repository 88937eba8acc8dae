// Stand-in for Microsoft.Ink, the Tablet PC ink library: InkOverlay collects ink from the
// Windows Forms control it is attached to. The left mouse button stands in for the pen.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.Ink
{
    public class InkOverlay
    {
        private readonly Control control;
        private Ink ink = new Ink();
        private readonly Renderer renderer = new Renderer();
        private DrawingAttributes defaultDrawingAttributes = new DrawingAttributes();
        private Strokes selection = new Strokes(new Stroke[0]);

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
        }

        public Ink Ink
        {
            get { return ink; }
            set { ink = value; }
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

        public Strokes Selection
        {
            get { return selection; }
            set { selection = value; }
        }

        public bool CollectingInk
        {
            get { return false; }
        }
    }
}
