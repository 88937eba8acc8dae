// Stand-in for Microsoft.Ink, the Tablet PC ink library: the event handlers and event arguments
// of InkOverlay.
using System;
using System.Drawing;

namespace Microsoft.Ink
{
    /// <summary>
    /// Delegates for ink collection and overlay selection events, each paired with an argument
    /// class that keeps the values its constructor receives and offers them read-only.
    /// </summary>
    public delegate void InkCollectorStrokeEventHandler(object sender, InkCollectorStrokeEventArgs e);
    public delegate void InkOverlayStrokesDeletingEventHandler(object sender, InkOverlayStrokesDeletingEventArgs e);
    public delegate void InkOverlaySelectionChangingEventHandler(object sender, InkOverlaySelectionChangingEventArgs e);
    public delegate void InkOverlaySelectionMovingEventHandler(object sender, InkOverlaySelectionMovingEventArgs e);
    public delegate void InkOverlaySelectionMovedEventHandler(object sender, InkOverlaySelectionMovedEventArgs e);
    public delegate void InkOverlaySelectionResizingEventHandler(object sender, InkOverlaySelectionResizingEventArgs e);
    public delegate void InkOverlaySelectionResizedEventHandler(object sender, InkOverlaySelectionResizedEventArgs e);
    public delegate void InkCollectorSystemGestureEventHandler(object sender, InkCollectorSystemGestureEventArgs e);

    /// <summary>
    /// The library's class derives from CancelEventArgs and also carries the Cursor; this one
    /// derives from plain EventArgs, so a handler here cannot cancel the stroke.
    /// </summary>
    public class InkCollectorStrokeEventArgs : EventArgs
    {
        private readonly Stroke stroke;

        public InkCollectorStrokeEventArgs(Stroke stroke)
        {
            this.stroke = stroke;
        }

        public Stroke Stroke
        {
            get { return stroke; }
        }
    }

    public class InkOverlayStrokesDeletingEventArgs : EventArgs
    {
        private readonly Strokes strokesToDelete;

        public InkOverlayStrokesDeletingEventArgs(Strokes strokesToDelete)
        {
            this.strokesToDelete = strokesToDelete;
        }

        public Strokes StrokesToDelete
        {
            get { return strokesToDelete; }
        }
    }

    public class InkOverlaySelectionChangingEventArgs : EventArgs
    {
        private readonly Strokes newSelection;

        public InkOverlaySelectionChangingEventArgs(Strokes newSelection)
        {
            this.newSelection = newSelection;
        }

        public Strokes NewSelection
        {
            get { return newSelection; }
        }
    }

    public class InkOverlaySelectionMovingEventArgs : EventArgs
    {
        private readonly Rectangle newPixelRect;

        public InkOverlaySelectionMovingEventArgs(Rectangle newPixelRect)
        {
            this.newPixelRect = newPixelRect;
        }

        /// <summary>The moved selection box, in pixels.</summary>
        public Rectangle NewPixelRect
        {
            get { return newPixelRect; }
        }
    }

    public class InkOverlaySelectionResizingEventArgs : EventArgs
    {
        private readonly Rectangle newPixelRect;

        public InkOverlaySelectionResizingEventArgs(Rectangle newPixelRect)
        {
            this.newPixelRect = newPixelRect;
        }

        /// <summary>The resized selection box, in pixels.</summary>
        public Rectangle NewPixelRect
        {
            get { return newPixelRect; }
        }
    }

    public class InkOverlaySelectionMovedEventArgs : EventArgs
    {
        private readonly Rectangle oldSelectionBoundingRect;

        public InkOverlaySelectionMovedEventArgs(Rectangle oldSelectionBoundingRect)
        {
            this.oldSelectionBoundingRect = oldSelectionBoundingRect;
        }

        /// <summary>The selection's box before the move, in ink units.</summary>
        public Rectangle OldSelectionBoundingRect
        {
            get { return oldSelectionBoundingRect; }
        }
    }

    public class InkOverlaySelectionResizedEventArgs : EventArgs
    {
        private readonly Rectangle oldSelectionBoundingRect;

        public InkOverlaySelectionResizedEventArgs(Rectangle oldSelectionBoundingRect)
        {
            this.oldSelectionBoundingRect = oldSelectionBoundingRect;
        }

        /// <summary>The selection's box before the resize, in ink units.</summary>
        public Rectangle OldSelectionBoundingRect
        {
            get { return oldSelectionBoundingRect; }
        }
    }

    public class InkCollectorSystemGestureEventArgs : EventArgs
    {
        private readonly SystemGesture id;
        private readonly Point point;

        public InkCollectorSystemGestureEventArgs(SystemGesture id, Point point)
        {
            this.id = id;
            this.point = point;
        }

        public SystemGesture Id
        {
            get { return id; }
        }

        /// <summary>Where the gesture happened, in ink units.</summary>
        public Point Point
        {
            get { return point; }
        }
    }
}
