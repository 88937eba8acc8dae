/*
 * Hosts an ink drawing surface for one slide at a time inside a host panel, and keeps each slide's
 * strokes in SlideData at a reference size of 800 by 600 pane pixels. loadSlide clones the stored
 * ink and scales it up to the pane's current size; updateDataStructure clones the canvas back and
 * scales it down again, so every edit path ends with that call. Stroke events pass through
 * private-ink tagging, bullet recognition and optional line or circle straightening. Bullet
 * regions from BPRegionManager are drawn as baselines and can be dragged in select mode, using
 * grey preview copies of the strokes. The constructor stores the shared instance and must run
 * before getInstance returns anything other than null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Ink;

namespace ValroRia
{
    class MakeMode
    {
        // variables
        public bool bpDetection = true;
        /// <summary>
        /// Set at the end of the constructor and handed out by getInstance; only the most recently
        /// constructed object is reachable this way.
        /// </summary>
        private static MakeMode instance;
        /// <summary>
        /// Collects and renders ink on drawingPane. AutoRedraw is off, so drawingPane_Paint draws
        /// the strokes itself.
        /// </summary>
        private InkOverlay canvas;
        private BPRecognizer bpRecognizer;
        /// <summary>
        /// The current slide's stored ink at 800 by 600 reference scale, set in loadSlide.
        /// translateStrokes keeps it in step with the canvas by matching stroke Ids.
        /// </summary>
        private Ink scaledInk;
        /// <summary>
        /// Extended-property id put on original strokes that belong to a region while it is being
        /// dragged; drawingPane_MouseUp removes it.
        /// </summary>
        private Guid selected = new Guid("dddddddddddddddddddddddddddddddd");
        /// <summary>
        /// Extended-property id put on the grey preview strokes made in drawingPane_MouseDown.
        /// translateBP moves only these, and drawingPane_MouseUp deletes them.
        /// </summary>
        private Guid bpDisplay = new Guid("cccccccccccccccccccccccccccccccc");
        /// <summary>
        /// Extended-property id that marks strokes drawn while usePrivateInk is on; the toggle
        /// methods use it to hide, dim or show those strokes.
        /// </summary>
        public static Guid privateInk = new Guid("bbbbbbbbbbbbbbbbbbbbbbbbbbbbbbbb");
        private int currentSlide;
        /// <summary>
        /// Count of recognised bullets; it sets the vertical slot of each new thumbnail, 52 pixels
        /// apart.
        /// </summary>
        private int numBullets;
        /// <summary>
        /// Transparency for dimmed strokes, on the 0 (opaque) to 255 (invisible) scale of
        /// DrawingAttributes.Transparency.
        /// </summary>
        private byte privateInkTransparencyLevel = 170;
        private bool noteInkVisible;
        private bool fullScreenMode;
        private bool privateInkVisible;
        private bool usePrivateInk;
        /// <summary>
        /// Pen colour and raw ink width saved when private ink is switched on, and restored when it
        /// is switched off.
        /// </summary>
        private Color privateInkOldColor;
        private int privateInkOldSize;
        /// <summary>
        /// When true, recognizeShapes replaces near-straight strokes and near-round closed strokes
        /// with clean lines and circles.
        /// </summary>
        public bool drawingAssist;
        private bool gridOn;
        /// <summary>
        /// Spacing in pixels between horizontal grid lines; pasteSelection also uses it as the
        /// default paste position.
        /// </summary>
        private const int GRID_LINE_SIZE = 15;
        private InkPixelConverter converter;
        /// <summary>
        /// Re-entrancy guard for translateStrokes, so a call that arrives while one is running
        /// returns without moving anything.
        /// </summary>
        private bool drawing;
        /// <summary>
        /// True from a mouse-down that grabbed a bullet region until the next mouse-up; it drives
        /// dragging in drawingPane_MouseMove.
        /// </summary>
        private bool moveSelected;
        /// <summary>
        /// Last pointer position of a region drag in ink units (HIMETRIC, 2540 per inch), used to
        /// compute each move's delta.
        /// </summary>
        private int selectedX;
        private int selectedY;

        // GUI Components
        private InkPanel drawingPane;
        /// <summary>
        /// Made once from the pane and read here only for its DpiX and DpiY, which turn ink units
        /// into pixels.
        /// </summary>
        private Graphics drawingGraphics;
        private Panel outerPanel;
        private ScrollWheelPanel scrollWheelPanel;
        /// <summary>
        /// Button that deletes the last bullet region with its strokes. It is only shown in delete
        /// mode and sits over that region's top-left corner.
        /// </summary>
        private PictureBox delete;

		/// <summary>
		/// Only affects positionScrollWheel, so a change takes effect on the next resizeWindow.
		/// </summary>
		private bool userIsLeftHanded;

        /************************************************************************************************
         *  Constructor:         
        */
        public MakeMode(Panel host)
        {
            // The delete button, scroll wheel and drawing pane are all children of this panel, so
            // the pane's Left and Top are added when placing the button.
            this.outerPanel = host;

            this.bpRecognizer = BPRecognizer.getInstance();

            // Created hidden; changePenMode(1) and delete_Click size and place it.
            delete = new PictureBox();
            delete.Size = new Size(42, 42);
            delete.Image = Resource1.Delete;
            delete.BorderStyle = BorderStyle.FixedSingle;
            delete.Visible = false;
			delete.Click += new EventHandler(delete_Click);

            this.outerPanel.Controls.Add(delete);

            this.drawingPane = new InkPanel();
            this.drawingPane.BackColor = Color.White;
            this.drawingPane.BorderStyle = BorderStyle.FixedSingle;
            this.drawingPane.Paint += new PaintEventHandler(drawingPane_Paint);
            this.drawingPane.MouseDown += new MouseEventHandler(drawingPane_MouseDown);
            this.drawingPane.MouseMove += new MouseEventHandler(drawingPane_MouseMove);
            this.drawingPane.MouseUp += new MouseEventHandler(drawingPane_MouseUp);
            // Graphics kept for the pane's lifetime only to read DPI values.
            this.drawingGraphics = drawingPane.CreateGraphics();
            this.drawingPane.SendToBack();

            this.converter = new InkPixelConverter(this.outerPanel);

            scrollWheelPanel = new ScrollWheelPanel();
            // Places the wheel relative to outerPanel, which has already been assigned above.
            this.positionScrollWheel();
            scrollWheelPanel.MouseDown += new MouseEventHandler(scrollWheelPanel_MouseDown);
            scrollWheelPanel.MouseMove += new MouseEventHandler(scrollWheelPanel_MouseMove);
            host.Controls.Add(this.scrollWheelPanel);

            // Runs before canvas exists, so the loadSlide inside it only clears the region
            // selection and records slide 0 as current.
            this.resizeWindow(host);
			
			host.Controls.Add(this.drawingPane);
            // The overlay attaches to the pane's window handle, so the pane must already exist.
            this.canvas = new InkOverlay(this.drawingPane.Handle);
            // With AutoRedraw off, ink shows only through the Renderer.Draw call in
            // drawingPane_Paint.
            this.canvas.AutoRedraw = false;
            this.canvas.Enabled = true;
            this.canvas.Stroke += new InkCollectorStrokeEventHandler(this.canvas_Stroke);
            this.canvas.StrokesDeleting += new InkOverlayStrokesDeletingEventHandler(this.canvas_StrokesDeleting);
            this.canvas.SelectionMoved += new InkOverlaySelectionMovedEventHandler(canvas_SelectionMoved);
            this.canvas.SelectionResized += new InkOverlaySelectionResizedEventHandler(canvas_SelectionResized);
            this.canvas.SelectionChanging += new InkOverlaySelectionChangingEventHandler(canvas_SelectionChanging);
            
            // From here on getInstance returns this object.
            instance = this;

            privateInkVisible = false;
            noteInkVisible = false;
        usePrivateInk = false;
			userIsLeftHanded = false;
            fullScreenMode = false;
        }

		/// <summary>
		/// Removes the last bullet region and the strokes lying in it, then moves the button to the
		/// region that is now last, or hides it when none is left.
		/// </summary>
		private void delete_Click(object sender, EventArgs e)
		{
            // regions[0].getLastChild() is taken as the last region of the slide; its bounds are
            // in ink units, like the stroke bounding boxes.
            BPRegion lastRegion = SlideData.instance.getSlide(currentSlide).regions[0].getLastChild();
            foreach (Microsoft.Ink.Stroke s in (canvas.Ink.Strokes))
			{
                // Overlap share is intersection area over stroke bounding-box area. For a 100 by
                // 100 box overlapping 60 by 60, that is 3600 / 10000 = 0.36.
                Rectangle intersection = lastRegion.bounds;
                intersection.Intersect(s.GetBoundingBox());
                float percentage = (float)(intersection.Height * intersection.Width) / (float)(s.GetBoundingBox().Height * s.GetBoundingBox().Width);


                // A stroke counts as inside when its point at one third of its length lies in the
                // region and more than 30% of its box overlaps, or when more than 70% overlaps; &&
                // binds tighter than ||.
                if(lastRegion.bounds.IntersectsWith(s.GetBoundingBox()))
                    if (lastRegion.bounds.Contains(s.GetPoint(s.GetPoints().Length / 3)) && percentage > 0.3 || percentage > 0.7)
                        canvas.Ink.DeleteStroke(s);
			}
			
			// Stores the canvas after the deletions before the region list changes.
			updateDataStructure();
            BPRegionManager.getInstance().deleteLastRegion();

            // With no regions left there is nothing to point at, so the button is hidden.
            if(SlideData.instance.getSlide(currentSlide).regions.Count == 0)
            {
                delete.Visible = false;
                return;
            }
            
            BPRegion newlastRegion = SlideData.instance.getSlide(currentSlide).regions[0].getLastChild();
            // indentWidth is converted from ink units to pixels, using DpiX for both sides so the
            // button stays square. At 96 DPI an indent of 1270 gives 48 pixels.
            delete.Width = (int)((float)newlastRegion.indentWidth * (drawingGraphics.DpiX / 2540f));
            delete.Height = (int)((float)newlastRegion.indentWidth * (drawingGraphics.DpiX / 2540f));
            delete.Location = newlastRegion.bounds.Location;
            // Location is first set in ink units, then scaled to pixels and shifted by the pane's
            // offset inside outerPanel.
            delete.Left = (int)((float)delete.Left * (drawingGraphics.DpiX/2540f)) + drawingPane.Left;
            delete.Top = (int)((float)delete.Top * (drawingGraphics.DpiY / 2540f)) + drawingPane.Top;
            delete.BringToFront();
            delete.Visible = true;
            
		}
        /// <summary>
        /// Keeps note ink and fully transparent (hidden) strokes out of any new selection, so
        /// invisible strokes cannot be picked up and moved.
        /// </summary>
        private void canvas_SelectionChanging(object sender, InkOverlaySelectionChangingEventArgs e)
        {
            foreach(Stroke s in e.NewSelection)
            {
                if(s.ExtendedProperties.DoesPropertyExist(Brainstorm.noteInk) || s.DrawingAttributes.Transparency == (byte)255)
                    e.NewSelection.Remove(s);
            }

        }
        private void canvas_SelectionResized(object sender, InkOverlaySelectionResizedEventArgs e)
        {
            updateDataStructure();
        }
        private void canvas_SelectionMoved(object sender, InkOverlaySelectionMovedEventArgs e)
        {
            updateDataStructure();
            this.drawingPane.Invalidate();
        }
        /// <summary>
        /// Spares note ink and hidden strokes from the eraser. For every other stroke it also
        /// deletes the stroke with the same Id from the slide's stored ink, then refreshes the
        /// Dock.
        /// </summary>
        private void canvas_StrokesDeleting(object sender, InkOverlayStrokesDeletingEventArgs e)
        {
            // Stored ink is a clone of the canvas ink, and the matching below depends on the two
            // sharing stroke Ids.
            Ink slideInk = SlideData.instance.getSlide(currentSlide).slideInk.ink;

            foreach (Stroke s in e.StrokesToDelete)
            {
                if (s.ExtendedProperties.DoesPropertyExist(Brainstorm.noteInk) || s.DrawingAttributes.Transparency == (byte)255)
                    e.StrokesToDelete.Remove(s);
                else
                {
                    foreach (Stroke comp in slideInk.Strokes)
                    {
                        if (s.Id == comp.Id)
                            slideInk.DeleteStroke(comp);

                    }
                }
            }

            Dock.getInstance().refreshInk();
        }
        /// <summary>
        /// Draws, in this order: grid lines, embedded images, region baselines, the ink, and last
        /// the translucent highlight over the selected region.
        /// </summary>
        private void drawingPane_Paint(Object sender, PaintEventArgs e)
        {
            if (gridOn)
            {
                // Horizontal lines every 15 pixels from the top, across the whole pane width.
                for (int i = GRID_LINE_SIZE; i < this.drawingPane.Height; i = i + GRID_LINE_SIZE)
                    e.Graphics.DrawLine(Pens.LightBlue, 0, i, drawingPane.Width, i);
            }
            

            for (int i = 0; i < SlideData.instance.getSlide(currentSlide).imgList.Count; i++)
            {
                e.Graphics.DrawImage(SlideData.instance.getSlide(currentSlide).imgList[i].img, scaleImgRect(SlideData.instance.getSlide(currentSlide).imgList[i].rect));

             // Outside ink mode, a move handle is drawn centred on each image's top-left corner.
             // modifyEmbImg hit-tests the same square.
             if (this.canvas.EditingMode != InkOverlayEditingMode.Ink)
                 e.Graphics.DrawImage(Resource1.Move,
                    scaleImgRect(SlideData.instance.getSlide(currentSlide).imgList[i].rect).X - Resource1.Move.Width / 2,
                    scaleImgRect(SlideData.instance.getSlide(currentSlide).imgList[i].rect).Y - Resource1.Move.Height / 2);
            }

            // Baselines and region outlines are left out in full-screen mode.
            if (!fullScreenMode)
            {
                List<Rectangle> regions = BPRegionManager.getInstance().getRegions(currentSlide, false);
                // A region no taller than this shared line height is treated as one text line and
                // gets a baseline; taller regions get none.
                int height = BPRegionManager.getInstance().globalLineHeight;


                for (int i = 0; i < regions.Count; i++)
                {
                    Rectangle region = regions[i];
                    int displayheight = height;
                    if (region.Height < height)
                        displayheight = region.Height;

                    // The baseline sits a quarter line height above the region's bottom. With Y
                    // 1000, Height 800 and line height 800 it is at 1600 ink units, which is about
                    // 60 pixels at 96 DPI.
                    Point startPoint = new Point((int)((float)region.X * e.Graphics.DpiX / 2540f), (int)((float)(region.Y + region.Height - displayheight / 4) * e.Graphics.DpiY / 2540f));
                    Point endPoint = new Point((int)((float)(region.X + region.Width) * e.Graphics.DpiX / 2540f), (int)((float)(region.Y + region.Height - displayheight / 4) * e.Graphics.DpiY / 2540f));



                    // The hover zone reaches 10 ink units beyond the region horizontally and 100
                    // vertically. mouseX and mouseY are also in ink units.
                    Rectangle bar = region;
                    bar.Inflate(10, 100);

                    // Black marks the line under the pointer in ink mode; other single-line
                    // regions get light grey.
                    if (bar.Contains(mouseX, mouseY) && region.Height == displayheight && (this.canvas.EditingMode == InkOverlayEditingMode.Ink))
                        e.Graphics.DrawLine(Pens.Black, startPoint, endPoint);
                    else if (region.Height == displayheight )
                        e.Graphics.DrawLine(Pens.LightGray, startPoint, endPoint);

                    if (gridOn)
                    {
                        // With the grid on, each region's outline is drawn, converted from ink
                        // units to pixels.
                        e.Graphics.DrawRectangle(Pens.Black,
                            (float)region.X * e.Graphics.DpiX / 2540f, (float)region.Y * e.Graphics.DpiY / 2540f,
                            (float)region.Width * e.Graphics.DpiX / 2540f, (float)region.Height * e.Graphics.DpiY / 2540f);

                    }


                }
            }

            Rectangle temp = BPRegionManager.getInstance().getSelectedRegion();
            
            Ink c;
            
            
                // The ink is drawn from a clone. If drawing throws, the pane invalidates itself so
                // the paint is tried again.
                try
                {
                    c = this.canvas.Ink.Clone();
                    this.canvas.Renderer.Draw(e.Graphics, c.Strokes);
                }
                catch (Exception)
                {
                    drawingPane.Invalidate();
                }
            

            // Alpha 100 makes the selected region a see-through blue tint over the ink.
            using (Brush fill = new SolidBrush(Color.FromArgb(100, 100, 100, 200)))
                e.Graphics.FillRectangle(fill,
                    (float)temp.X * e.Graphics.DpiX / 2540f, (float)temp.Y * e.Graphics.DpiY / 2540f, 
                    (float)temp.Width * e.Graphics.DpiX / 2540f, (float)temp.Height * e.Graphics.DpiY / 2540f);

        }

        /// <summary>
        /// Fits the largest 4:3 pane into the container after reserving 105 pixels at the bottom,
        /// then rescales regions and reloads the slide's ink at the new size.
        /// </summary>
        public void resizeWindow(Panel container)
        {
            this.positionScrollWheel();
            

            // Example: a 1000 by 800 container leaves 695 pixels of height, and 3/4 of 1000 is
            // 750, so the height is 695.
            int desiredHeight = (container.Height - 105 < (int)(3.0f * (float)container.Width / 4.0f))
                                ? container.Height - 105 : (int)(3.0f * (float)container.Width / 4.0f);    
            
            // Continuing the example, 4/3 of 695 is 926, which is below 1000, so the width is 926.
            int desiredWidth = (container.Width < (int)(4.0f * ((float)container.Height-105) / 3.0f))
                               ? container.Width : (int)(4.0f * ((float)container.Height-105) / 3.0f);

            
            // The pane is then 25 pixels shorter than the 4:3 size; 926 by 670 in the example.
            this.drawingPane.Width = desiredWidth;
            this.drawingPane.Height =  desiredHeight - 25;

            
            // The pane is centred horizontally, and vertically within the available height plus 25
            // pixels. The example gives Left 37 and Top 25.
            this.drawingPane.Left = (container.Width - desiredWidth) / 2;
            this.drawingPane.Top = ((container.Height - 105) - desiredHeight) / 2 +25;
            
            // Regions get the full 4:3 size, not the pane's reduced height.
            BPRegionManager.getInstance().scaleRegions(desiredWidth, desiredHeight);

            // Reloading rescales the stored 800 by 600 ink to the new pane size.
            loadSlide(currentSlide);
            container.Invalidate();

        }
        
        /// <summary>
        /// Places the 100 by 100 wheel 108 pixels from the right edge, or 8 from the left for
        /// left-handed users, and 210 pixels above the bottom.
        /// </summary>
        private void positionScrollWheel()
        {
            int x = this.outerPanel.Width - 108;
			if (userIsLeftHanded)
			{
				x = 8;
			}
            int y = this.outerPanel.Height - 210;
            
            
            int h = 100;
            int w = 100;

            this.scrollWheelPanel.Bounds = new Rectangle(x, y, w, h);
        }

        /// <summary>
        /// In ink mode, stores the new stroke after tagging and shape handling. In other modes the
        /// stroke is only a gesture over images and is passed to modifyEmbImg by its start and end
        /// points.
        /// </summary>
        private void canvas_Stroke(object sender, InkCollectorStrokeEventArgs e)
        {
            if (this.canvas.EditingMode != InkOverlayEditingMode.Ink)
            {
                // Points are turned into pixels because image rectangles are compared in pane
                // pixel coordinates.
                this.modifyEmbImg(currentSlide,
                    this.converter.inkToPixel(e.Stroke.GetPoint(0)),
                    this.converter.inkToPixel(e.Stroke.GetPoint(e.Stroke.GetPoints().Length - 1)));
                return;
            }

            if (this.usePrivateInk)
            {
                // The tag marks the stroke as private ink for the toggle methods and survives
                // copyStrokeProperties when drawing assist replaces the stroke.
                e.Stroke.ExtendedProperties.Add(privateInk, "PrivateInk");
                if (!privateInkVisible)
                    e.Stroke.DrawingAttributes.Transparency = (byte)255;
            }
           
               // Runs before updateDataStructure, so any replacement stroke is what gets stored.
               this.recognizeShapes(e);
            
            updateDataStructure();
        }

        /// <summary>
        /// Runs bullet recognition, then with drawingAssist replaces the stroke with a straight
        /// horizontal line, a straight vertical line or a circle, checked in that order and at most
        /// one.
        /// </summary>
        private void recognizeShapes(InkCollectorStrokeEventArgs e)
        {
            // The recognizer receives the new stroke before any straightening, together with all
            // canvas strokes and the slide index.
            if (bpDetection && bpRecognizer.checkStroke(e.Stroke, this.canvas.Ink.Strokes, currentSlide))
            {
                PictureBox thumbNail = new PictureBox();
                if (bpRecognizer.getLastBPName() == "Dash")
                    thumbNail.Image = Resource1.Image10;
                else
                    thumbNail.Image = Resource1.Image11;

                thumbNail.Left = this.outerPanel.Width - 60;
                thumbNail.Width = 50;
                thumbNail.BorderStyle = BorderStyle.FixedSingle;
                // Thumbnails stack down the right edge, 52 pixels per bullet; the third bullet
                // gets Top 106.
                thumbNail.Top = (numBullets * 52) + 2;
                numBullets++;
            }

            // smoothen strokes
            if (drawingAssist)
            {
                // Size threshold in ink units, grown by the pen width. With width 50, a stroke
                // under 450 tall and over 450 wide counts as horizontal.
                int splineCheck = 400 + (int)e.Stroke.DrawingAttributes.Width;
                bool straightened = false;
                // horizontal stroke
                if (e.Stroke.GetBoundingBox().Height < splineCheck)
                    if (e.Stroke.GetBoundingBox().Width > splineCheck)
                    {
                        // Every point keeps its X and takes the first point's Y, which gives a
                        // flat line as long as the original.
                        System.Drawing.Point[] points = new Point[e.Stroke.GetPoints().Length];
                        points[0] = e.Stroke.GetPoint(0); 
                        for (int i = 1; i < e.Stroke.GetPoints().Length; i++)
                        {

                            Point newPoint = new Point();
                            newPoint.Y = points[0].Y;
                            newPoint.X = e.Stroke.GetPoint(i).X;

                            points[i] = newPoint;
                        }

                        Stroke newStroke = this.canvas.Ink.CreateStroke(points);
                        copyStrokeProperties(e.Stroke, newStroke);
                        this.canvas.Ink.DeleteStroke(e.Stroke);

                        // Stops the vertical and circle checks, which would otherwise read the
                        // stroke that was just deleted.
                        straightened = true;
                    }

                // vertical stroke
                if (!straightened && e.Stroke.GetBoundingBox().Width < splineCheck)
                    if (e.Stroke.GetBoundingBox().Height > splineCheck)
                    {
                        // Mirror of the horizontal case: each point keeps its Y and takes the
                        // first point's X.
                        System.Drawing.Point[] points = new Point[e.Stroke.GetPoints().Length];
                        points[0] = e.Stroke.GetPoint(0);
                        for (int i = 1; i < e.Stroke.GetPoints().Length; i++)
                        {
                            Point newPoint = new Point();
                            newPoint.X = points[0].X;
                            newPoint.Y = e.Stroke.GetPoint(i).Y;

                            points[i] = newPoint;
                        }

                        Stroke newStroke = this.canvas.Ink.CreateStroke(points);
                        copyStrokeProperties(e.Stroke, newStroke);
                        this.canvas.Ink.DeleteStroke(e.Stroke);

                        straightened = true;
                    }


                // circle
                if (!straightened)
                {
                    // The centre is the middle of the bounding box. diameter holds the distance
                    // from the centre to the box's left edge, which is half the box width.
                    int xVal = e.Stroke.GetBoundingBox().Width / 2 + e.Stroke.GetBoundingBox().Left;
                    int yVal = e.Stroke.GetBoundingBox().Height / 2 + e.Stroke.GetBoundingBox().Top;
                    Point center = new Point(xVal, yVal);
                    double diameter = center.X - e.Stroke.GetBoundingBox().Left;
                    int deltaX = e.Stroke.GetPoint(0).X - e.Stroke.GetPoint(e.Stroke.GetPoints().Length - 1).X;
                    int deltaY = e.Stroke.GetPoint(0).Y - e.Stroke.GetPoint(e.Stroke.GetPoints().Length - 1).Y;

                    // here to make sure its a circle that was drawn, and not
                    // somthing else just because of it's size
                    if (Math.Sqrt((double)(deltaX * deltaX + deltaY * deltaY)) < 250)
                    {

                        // find min and max "radii"
                        double max = 0;
                        // Starting min at that half-width means min stays at most that value.
                        double min = diameter;
                        // Finds the nearest and farthest stroke points from the centre. The shape
                        // counts as round when the nearest is more than half the farthest.
                        for (int i = 0; i < e.Stroke.GetPoints().Length; i++)
                        {
                            int deltaX2, deltaY2;
                            double distance = Math.Sqrt((double)((deltaX2 = (e.Stroke.GetPoint(i).X - center.X)) * deltaX2 +
                                                            (deltaY2 = (e.Stroke.GetPoint(i).Y - center.Y)) * deltaY2));
                            if (distance > max)
                                max = distance;
                            if (distance < min)
                                min = distance;
                        }

                        // average them
                        if (min > max / 2)
                        {
                            // generate points for new circle
                            System.Drawing.Point[] points;
                            // One point per 10 ink units of half-width. A half-width of 1000 gives
                            // 101 points.
                            points = new Point[(int)(diameter / 10.0) + 1];
                            for (int i = 0; i < (int)(diameter / 10.0) + 1; ++i)
                            {
                                // The angle steps by 20π / half-width, so the last point lands at
                                // 2π and closes the circle. The radius used below is the mean of
                                // the min and max distances.
                                double theta = (double)(i * 20.0 * Math.PI / diameter);
                                Point newPoint = new Point();
                                newPoint.X = (int)(((max + min) / 2.0) * Math.Cos(theta)) + center.X;
                                newPoint.Y = (int)(((max + min) / 2.0) * Math.Sin(theta)) + center.Y;
                                points[i] = newPoint;
                            }

                            // make new circle
                            Stroke newStroke = this.canvas.Ink.CreateStroke(points);
                            // Copying drawing attributes and extended properties keeps the pen
                            // look and the private or note tags on the replacement.
                            copyStrokeProperties(e.Stroke, newStroke);
                            this.canvas.Ink.DeleteStroke(e.Stroke);
                        }
                    }
                }
            }

            // Redraws the pane and refreshes the Dock whether or not anything was replaced.
            this.drawingPane.Invalidate();
            Dock.getInstance().refreshInk();
        }

        /// <summary>
        /// Moves only the grey drag-preview strokes by x and y ink units; real strokes stay put
        /// until drawingPane_MouseUp.
        /// </summary>
        public void translateBP(int x, int y)
        {
            //do movements with only bp, dont merge strokes yet
            foreach (Stroke s in this.canvas.Ink.Strokes)
            {
                if (s.ExtendedProperties.DoesPropertyExist(bpDisplay))
                {
                    s.Move((float)x, (float)y);
                }
            }


        }

        /// <summary>
        /// Scales and then moves strokes on the canvas and the matching strokes in the stored ink.
        /// With onlySelected it acts on strokes tagged as selected; otherwise it acts on untagged
        /// strokes lying in the region.
        /// </summary>
        public void translateStrokes(Rectangle region, int x, int y, float scaleX, float scaleY, bool onlySelected)
        {
            // Grows the region by 4 ink units on each side, so strokes touching its edge still
            // pass the overlap test.
            region.Inflate(4, 4);
            if (drawing)
                return;

            drawing = true;

            foreach (Stroke s in this.canvas.Ink.Strokes)
            {
                Rectangle intersection = region;
                intersection.Intersect(s.GetBoundingBox());
                float percentage = (float)(intersection.Height * intersection.Width) / (float)(s.GetBoundingBox().Height * s.GetBoundingBox().Width);

                // Uses the same inside test as delete_Click: one-third point inside and over 30%
                // overlap, or over 70% overlap.
                bool currentlySelected = region.IntersectsWith(s.GetBoundingBox()) &&
                                        (region.Contains(s.GetPoint(s.GetPoints().Length / 3)) && percentage > 0.3 || percentage > 0.7);

                // Either branch applies; && binds tighter than ||, so each side is a full
                // condition on its own.
                if (currentlySelected && !onlySelected && !s.ExtendedProperties.DoesPropertyExist(selected) ||
                   s.ExtendedProperties.DoesPropertyExist(selected) && onlySelected != false)
                {
                    s.Scale(scaleX, scaleY);
                    s.Move((float)x, (float)y);
                    foreach (Stroke k in scaledInk.Strokes)
                    {
                        // Stored ink is at 800 by 600 scale, so the pixel-based offset is scaled
                        // down. For a 1000 by 750 pane, x = 100 becomes 80.
                        if (s.Id == k.Id)
                        {
                            //Converting Pixels to Ink
                            int cHeight = drawingPane.Height;
                            int cWidth = drawingPane.Width;
                            float inkHeight = (float)600.0 / (float)cHeight;
                            float inkWidth = (float)800.0 / (float)cWidth;
                            k.Scale(scaleX, scaleY);
                            k.Move(x * inkWidth, y * inkHeight);
                        }
                    }
                }
            }
            // Released only after the loop finishes; an exception inside it would leave the guard
            // set.
            drawing = false;
        }
        /// <summary>
        /// Makes index the current slide and puts a rescaled clone of its stored ink on the canvas.
        /// </summary>
        public void loadSlide(int index)
        {
            // A region selected on the previous slide must not carry over.
            BPRegionManager.getInstance().clearSelection();

            this.currentSlide = index;
            // canvas is null during the constructor's call through resizeWindow; only the slide
            // index is recorded then.
            if (this.canvas == null)
                return;


            // The overlay is disabled while its Ink is swapped.
            this.canvas.Enabled = false;
            this.canvas.Ink = new Ink();
            scaledInk = SlideData.instance.getSlide(index).slideInk.ink;
            
            // Converting Ink to Pixels
            int cHeight = drawingPane.Height;
            int cWidth = drawingPane.Width;
            // Scale from the 800 by 600 store to pane pixels. A 1000 by 750 pane gives 1.25 in
            // both directions.
            float inkHeight = (float)cHeight / (float)600.0;
            float inkWidth = (float)cWidth / (float)800.0;
            canvas.Ink = scaledInk.Clone();
            // With a zero-sized pane the clone stays unscaled and the overlay stays disabled.
            if(cHeight == 0 || cWidth == 0)
                return;
            this.canvas.Ink.Strokes.Scale(inkWidth, inkHeight);
            this.canvas.Enabled = true;

            // Re-entering delete mode places the delete button over the new slide's last region.
            if (this.canvas.EditingMode == InkOverlayEditingMode.Delete)
                changePenMode(1);
        }
        /// <summary>
        /// Copies the canvas ink into the current slide's store and scales it back to the 800 by
        /// 600 reference. The 0.8 factor for a 1000 by 750 pane undoes loadSlide's 1.25.
        /// </summary>
        public void updateDataStructure()
        {
 
            // Stored as a clone, so later canvas edits do not reach the store until this method is
            // called again.
            SlideData.instance.slides[currentSlide].slideInk.ink = this.canvas.Ink.Clone();


            int cHeight = drawingPane.Height;
            int cWidth = drawingPane.Width;
            float inkHeight = (float)600.0 / (float)cHeight;
            float inkWidth = (float)800.0 / (float)cWidth;
            
            SlideData.instance.slides[currentSlide].slideInk.ink.Strokes.Scale(inkWidth, inkHeight);

        }
        /// <summary>
        /// Flips whether private-ink strokes are hidden (transparency 255) or shown, across the
        /// stored ink of every slide and the canvas.
        /// </summary>
        public void togglePrivateInkVisible()
        {
               
        
            if (privateInkVisible)
            {
                //We are hiding PrivateInk
                privateInkVisible = false;
                // Stored ink of all slides is changed, so other slides load with the new
                // visibility.
                for(int i = 0; i < SlideData.instance.slides.Count; i++)
                {
                    foreach (Stroke s in SlideData.instance.slides[i].slideInk.ink.Strokes)
                    {
                        if (s.ExtendedProperties.DoesPropertyExist(privateInk))
                            s.DrawingAttributes.Transparency = (byte)255;
                    }

                }
                
                foreach (Stroke s in Canvas.Ink.Strokes)
                {
                    if (s.ExtendedProperties.DoesPropertyExist(privateInk))
                        s.DrawingAttributes.Transparency = (byte)255;
                }
            }
            else
            {
                //we are uncovering the private ink
                privateInkVisible = true;
                for (int i = 0; i < SlideData.instance.slides.Count; i++)
                {
                    foreach (Stroke s in SlideData.instance.slides[i].slideInk.ink.Strokes)
                    {
                        if (s.ExtendedProperties.DoesPropertyExist(privateInk))
                        {
                            // While private ink is being drawn it is shown fully opaque; otherwise
                            // it is shown dimmed.
                            if (usePrivateInk)
                                s.DrawingAttributes.Transparency = (byte)0;
                            else
                                s.DrawingAttributes.Transparency = privateInkTransparencyLevel;
                        }
                    }

                }

                foreach (Stroke s in Canvas.Ink.Strokes)
                {
                    if (s.ExtendedProperties.DoesPropertyExist(privateInk))
                        if (usePrivateInk)
                            s.DrawingAttributes.Transparency = (byte)0;
                        else
                            s.DrawingAttributes.Transparency = privateInkTransparencyLevel;
                }
            }
            // Saves the changed canvas for the current slide, then reloads it so canvas and store
            // match.
            updateDataStructure();
            loadSlide(this.CurrentSlide);
        }
        /// <summary>
        /// Same pattern as togglePrivateInkVisible for strokes tagged Brainstorm.noteInk, except
        /// that visible note ink is always fully opaque.
        /// </summary>
        public void toggleNoteInkVisible()
        {


            if (noteInkVisible)
            {
                //We are hiding Note Ink
                noteInkVisible = false;
                for (int i = 0; i < SlideData.instance.slides.Count; i++)
                {
                    foreach (Stroke s in SlideData.instance.slides[i].slideInk.ink.Strokes)
                    {
                        if (s.ExtendedProperties.DoesPropertyExist(Brainstorm.noteInk))
                            s.DrawingAttributes.Transparency = (byte)255;
                    }

                }

                foreach (Stroke s in Canvas.Ink.Strokes)
                {
                    if (s.ExtendedProperties.DoesPropertyExist(Brainstorm.noteInk))
                        s.DrawingAttributes.Transparency = (byte)255;
                }
            }
            else
            {
                //we are uncovering the Note ink
                noteInkVisible = true;
                for (int i = 0; i < SlideData.instance.slides.Count; i++)
                {
                    foreach (Stroke s in SlideData.instance.slides[i].slideInk.ink.Strokes)
                    {
                        if (s.ExtendedProperties.DoesPropertyExist(Brainstorm.noteInk))
                        {
                                s.DrawingAttributes.Transparency = (byte)0;
                        }
                    }

                }

                foreach (Stroke s in Canvas.Ink.Strokes)
                {
                    if (s.ExtendedProperties.DoesPropertyExist(Brainstorm.noteInk))
                            s.DrawingAttributes.Transparency = (byte)0;
                }
            }
            updateDataStructure();
            loadSlide(this.CurrentSlide);
        }

        public void toggleUsePrivateInk()
        {
            // Switching off restores the saved pen, shows normal ink fully and dims private ink;
            // switching on does the reverse and sets a red pen. Only stored ink is edited here;
            // loadSlide then refreshes the canvas.
            if (usePrivateInk)
            {
                //we wish to stop using usePrivateInk
                usePrivateInk = false;

                //reset pen attributes
                this.setPenColor(privateInkOldColor);
                // setPenWidth multiplies by 5, so the saved raw width is divided by 5 first. A
                // saved 50 becomes setPenWidth(10), which gives 50 again.
                this.setPenWidth(privateInkOldSize / 5);

                //Dim private ink that has already been made, and fully show normal ink that
                // has already been created.
                for (int i = 0; i < SlideData.instance.getSlideCount(); i++)
                {
                    foreach (Stroke s in SlideData.instance.getSlide(i).slideInk.ink.Strokes)
                    {
                        // Hidden private ink and hidden note ink stay hidden.
                        if (s.DrawingAttributes.Transparency == (byte)255)
                            continue;
                        // Hidden strokes were skipped above, so only visible strokes change
                        // between dimmed and opaque.
                        if (s.ExtendedProperties.DoesPropertyExist(privateInk))
                        {
                            s.DrawingAttributes.Transparency = privateInkTransparencyLevel;
                        }
                        else
                        {
                            s.DrawingAttributes.Transparency = (byte)0;
                        }
                    }
                }

            }
            else
            {
                //we wish to start using usePrivateInk
                privateInkOldColor = this.canvas.DefaultDrawingAttributes.Color;
                // Saved raw, without dividing by 5; the division happens when the pen is restored.
                privateInkOldSize = (int)this.canvas.DefaultDrawingAttributes.Width;
                usePrivateInk = true;

                this.setPenColor(Color.Red);
                // Gives a raw ink width of 50.
                this.setPenWidth(10);


                //Fully show private ink that has already been made, and dim normal ink that
                // has already been created.
                for (int i = 0; i < SlideData.instance.getSlideCount(); i++)
                {
                    foreach (Stroke s in SlideData.instance.getSlide(i).slideInk.ink.Strokes)
                    {
                        // Hidden private ink and hidden note ink stay hidden.
                        if (s.DrawingAttributes.Transparency == (byte)255)
                            continue;
                        // While private ink is on, private strokes are opaque and all other
                        // visible strokes are dimmed.
                        if (s.ExtendedProperties.DoesPropertyExist(privateInk))
                        {
                            s.DrawingAttributes.Transparency = (byte)0;
                        }
                        else
                        {
                            s.DrawingAttributes.Transparency = privateInkTransparencyLevel;
                        }
                    }
                }
            }
            // There is no updateDataStructure first, so unsaved canvas changes on the current
            // slide are replaced by the edited store.
            loadSlide(this.CurrentSlide);
        }

        /// <summary>
        /// Expands the pane to the primary screen's size at the panel's origin and shows slide 0 at
        /// that size. The Paint handler skips region lines while fullScreenMode is set.
        /// </summary>
        public void fullScreenOn()
        {
            this.fullScreenMode = true;
            this.drawingPane.Size = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Size;
            drawingPane.Location = new Point(0, 0);
            this.drawingPane.BringToFront();

            // Loading rescales the stored ink to the new pane size.
            this.loadSlide(0);
        }
        public void toggleGridLines()
        {
            this.gridOn = !this.gridOn;
            this.drawingPane.Invalidate();
        }
        /// <summary>
        /// Only records the choice; the wheel moves on the next resizeWindow.
        /// </summary>
        public void leftHandedMode(bool userIsLeftHanded)
        {
            this.userIsLeftHanded = userIsLeftHanded;
        }
        /// <summary>
        /// Acts on the first image, searching from the last drawn, whose move handle contains the
        /// gesture start. In select mode with the end inside the pane it moves the image there;
        /// otherwise it removes the image.
        /// </summary>
        private void modifyEmbImg(int slideIndex, Point start, Point end)
        {
            // Searching from the end of the list hits the image drawn on top first.
            for (int i = (SlideData.instance.getSlide(slideIndex).imgList.Count - 1); i >= 0; i--)
            {
                Rectangle temp = this.scaleImgRect(SlideData.instance.getSlide(slideIndex).imgList[i].rect);
                // The hit square is the Move icon's size, centred on the image's scaled top-left
                // corner, as drawn in drawingPane_Paint.
                Rectangle rect = new Rectangle(temp.X - (Resource1.Move.Width) / 2,
                                               this.scaleImgRect(SlideData.instance.getSlide(slideIndex).imgList[i].rect).Y - (Resource1.Move.Height) / 2,
                                               Resource1.Move.Width, Resource1.Move.Height);
                if (rect.Contains(start))
                {
                    SlideImg newImg = SlideData.instance.getSlide(slideIndex).imgList[i];
                    // A drag ending outside the pane, or any gesture in delete mode, falls through
                    // to removal.
                    if (this.drawingPane.ClientRectangle.Contains(end) && 
                        this.canvas.EditingMode == InkOverlayEditingMode.Select)
                    {
                        // then move Image
                        
                        newImg.rect.X = (int)((float)end.X / ((float)this.drawingPane.Width / 800.0f));
                        // The end point is converted back to 800 by 600 scale. On a
                        // 1000-pixel-wide pane, X 500 becomes 400.
                        newImg.rect.Y = (int)((float)end.Y / ((float)this.drawingPane.Height / 600.0f));
                        // Removing and reinserting at the same index keeps the image's place in
                        // the drawing order.
                        SlideData.instance.getSlide(slideIndex).imgList.RemoveAt(i);
                        SlideData.instance.getSlide(slideIndex).imgList.Insert(i, newImg);
                        return;
                    }
                    // then delete image
                    SlideData.instance.getSlide(slideIndex).imgList.RemoveAt(i);
                    // Only one image is changed per gesture.
                    return;
                }
            }
        }

        /// <summary>
        /// Maps an image rectangle from 800 by 600 storage to pane pixels. Height is scaled by the
        /// width ratio, like Width.
        /// </summary>
        private Rectangle scaleImgRect(Rectangle r)
        {
            r.X = (int)((float)r.X * ((float)this.drawingPane.Width / 800.0f));
            r.Y = (int)((float)r.Y * ((float)this.drawingPane.Height / 600.0f));
            r.Width = (int)((float)r.Width * ((float)this.drawingPane.Width / 800.0f));
            r.Height = (int)((float)r.Height * ((float)this.drawingPane.Width / 800.0f));
            return r;
        }
        /// <summary>
        /// Cut removes the selected strokes from the ink as it copies them, so the selection is
        /// reset to an empty collection and the result is stored.
        /// </summary>
        public void cutSelection()
        {
            try
            {
                if (canvas.Selection.Count > 0)
                {
                    canvas.Ink.ClipboardCopy(canvas.Selection, InkClipboardFormats.Default, InkClipboardModes.Cut);
                    canvas.Selection = canvas.Ink.CreateStrokes();
                    this.updateDataStructure();
                }
            }
            catch (System.TypeLoadException)
            {
                // A TypeLoadException from the ink clipboard calls is turned into an error dialog;
                // other exceptions are not caught.
                System.Windows.Forms.MessageBox.Show("We're sorry.  The Microsoft .NET Framework 2.0 Beta Ink.Clipboard* API's do not function properly.  Running an older or newer version of the Microsoft .NET framework may fix this problem.", "ValroRia: Clipboard Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        public void copySelection()
        {
            try
            {
                if (canvas.Selection.Count > 0)
                {
                    canvas.Ink.ClipboardCopy(canvas.Selection, InkClipboardFormats.Default, InkClipboardModes.Copy);
                }
            }
            catch (System.TypeLoadException)
            {
                System.Windows.Forms.MessageBox.Show("We're sorry.  The Microsoft .NET Framework 2.0 Beta Ink.Clipboard* API's do not function properly.  Running an older or newer version of the Microsoft .NET framework may fix this problem.", "ValroRia: Clipboard Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Pastes clipboard ink and leaves it selected. With a selection present, the selection is
        /// deleted and the paste lands at its bounding-box corner; otherwise it lands at (15, 15).
        /// </summary>
        public void pasteSelection()
        {
            try
            {
                if (canvas.Ink.CanPaste())
                {
                    Point destination = new Point(GRID_LINE_SIZE, GRID_LINE_SIZE);

                    // if there is something selected, paste it on top of thhat
                    if (canvas.Selection.Count > 0)
                    {
                        // The location is read before the strokes are deleted.
                        Rectangle toDelete = canvas.Selection.GetBoundingBox();
                        destination = toDelete.Location;

                        canvas.Ink.DeleteStrokes(canvas.Selection);
                        canvas.Selection = canvas.Ink.CreateStrokes();
                    }

                    // Add the pasted ink to the selection so it can be clicked on
                    // and dragged immediately:
                    canvas.Selection = canvas.Ink.ClipboardPaste(destination);
                    // Stores the new strokes for the current slide.
                    this.updateDataStructure();
                }
            }
            catch (System.TypeLoadException)
            {
                System.Windows.Forms.MessageBox.Show("We're sorry.  The Microsoft .NET Framework 2.0 Beta Ink.Clipboard* API's do not function properly.  Running an older or newer version of the Microsoft .NET framework may fix this problem.", "ValroRia: Clipboard Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Does nothing when the selection is empty.
        /// </summary>
        public void deleteSelection()
        {
            if (canvas.Selection.Count > 0)
            {
                canvas.Ink.DeleteStrokes(canvas.Selection);
                this.canvas.Selection = this.canvas.Ink.CreateStrokes();
                this.updateDataStructure();
            }
        }
        /// <summary>
        /// The wheel accumulates pointer angles only while it reports itself activated.
        /// </summary>
        void scrollWheelPanel_MouseMove(object sender, MouseEventArgs e)
        {
            if (scrollWheelPanel.isActivated())
            {
                Point mousePoint = new Point(e.X, e.Y);
                scrollWheelPanel.accumulateAngle(mousePoint);

            }
        }
        private void scrollWheelPanel_MouseDown(object sender, MouseEventArgs e)
        {
            
        }

        
        /// <summary>
        /// Ends a region drag: the region snaps into place, selection tags are removed and the grey
        /// preview strokes are deleted before the ink is stored.
        /// </summary>
        void drawingPane_MouseUp(object sender, MouseEventArgs e)
        {
            if (moveSelected)
            {
                
                BPRegionManager.getInstance().snapSelectedRegion();
                foreach (Stroke s in canvas.Ink.Strokes)
                {
                    // Errors on a single stroke are ignored, so the remaining strokes are still
                    // cleaned up.
                    try
                    {
                        if (s.ExtendedProperties.DoesPropertyExist(selected))
                            s.ExtendedProperties.Remove(selected);
                        if (s.ExtendedProperties.DoesPropertyExist(bpDisplay))
                            this.canvas.Ink.DeleteStroke(s);
                    }
                    catch (Exception)
                    {
                    }
                }
                updateDataStructure();
            }
            // The Dock refresh and the clearing of the flag happen on every mouse-up, drag or not.
            Dock.getInstance().refreshInk();
            moveSelected = false;
            drawingPane.Invalidate();

        }

        /// <summary>
        /// In select mode, a press on a bullet region starts a drag. Each stroke in the region gets
        /// two grey preview copies and is tagged as selected; any other press clears the region
        /// selection.
        /// </summary>
        void drawingPane_MouseDown(object sender, MouseEventArgs e)
        {
            // Pixels to ink units. At 96 DPI, 96 pixels becomes 2540.
            selectedX = (int)((float)e.X / (drawingGraphics.DpiX / 2540f));
            selectedY = (int)((float)e.Y / (drawingGraphics.DpiY / 2540f));
            if (this.canvas.EditingMode == InkOverlayEditingMode.Select &&
                BPRegionManager.getInstance().selectRegion(selectedX, selectedY))
            {
                moveSelected = true;
                Rectangle temp = BPRegionManager.getInstance().getSelectedRegion();

                foreach (Stroke s in canvas.Ink.Strokes)
                {

                    Rectangle intersection = temp;
                    intersection.Intersect(s.GetBoundingBox());
                    float percentage = (float)(intersection.Height * intersection.Width) / (float)(s.GetBoundingBox().Height * s.GetBoundingBox().Width);


                    // Same inside test as delete_Click and translateStrokes.
                    if (temp.IntersectsWith(s.GetBoundingBox()))
                        if (temp.Contains(s.GetPoint(s.GetPoints().Length / 3)) && percentage > 0.3 || percentage > 0.7)
                        {
                            // A dark grey copy 150 ink units wider, created first so it lies under
                            // the light grey copy as an outline.
                            Stroke t = canvas.Ink.CreateStroke(s.GetPoints());
                            t.DrawingAttributes = s.DrawingAttributes.Clone();
                            t.DrawingAttributes.Color = Color.DarkGray;
                            t.DrawingAttributes.Width += 150;

                            Stroke u = canvas.Ink.CreateStroke(s.GetPoints());
                            u.DrawingAttributes = s.DrawingAttributes.Clone();
                            u.DrawingAttributes.Color = Color.LightGray;
                            // Both copies carry the bpDisplay tag, so translateBP moves them and
                            // drawingPane_MouseUp deletes them.
                            u.ExtendedProperties.Add(bpDisplay, true);



                            t.ExtendedProperties.Add(bpDisplay, true);
                            // The original is only tagged here; translateStrokes with onlySelected
                            // acts on these tagged strokes.
                            s.ExtendedProperties.Add(selected, true);


                        }

                }
            }
            else
            {
                BPRegionManager.getInstance().clearSelection();
            }
            drawingPane.Invalidate();
        }

        /// <summary>
        /// Last pointer position in ink units, written by drawingPane_MouseMove and read by the
        /// Paint handler to highlight the baseline under the pointer.
        /// </summary>
        int mouseX, mouseY;

        /// <summary>
        /// Tracks the pointer, shows full-screen controls near the bottom of the screen, switches
        /// the overlay off over bullet regions in select mode, and moves a dragged region.
        /// </summary>
        void drawingPane_MouseMove(object sender, MouseEventArgs e)
        {

            mouseX = (int)((float)e.X / (drawingGraphics.DpiX / 2540f));
            mouseY = (int)((float)e.Y / (drawingGraphics.DpiY / 2540f));



            if (fullScreenMode)
            {
                // The bottom 40 pixels of the primary screen act as the trigger zone for the
                // full-screen controls.
                if (e.Y > System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height - 40)
                    MainWindow.getInstance().toggleFullScreenControls(true);
                else
                    MainWindow.getInstance().toggleFullScreenControls(false);
            }
            
            // Disabling the overlay over a region lets the press reach drawingPane_MouseDown for
            // region dragging instead of starting an ink selection. It is re-enabled once the
            // pointer leaves every region.
            if (this.canvas.EditingMode == InkOverlayEditingMode.Select && !canvas.CollectingInk)
            {
                bool overRegion = false;

                List<Rectangle> regions = BPRegionManager.getInstance().getRegions(currentSlide,true);
                foreach (Rectangle r in regions)
                {
                    if (r.Contains(mouseX, mouseY))
                    {
                        canvas.Enabled = false;
                        this.drawingPane.Invalidate();
                        overRegion = true;
                    }
                }
                if (!overRegion && !canvas.Enabled)
                {
                    canvas.Enabled = true;
                    this.drawingPane.Invalidate();
                }
            }
            if (moveSelected)
            {


                // A jump of more than 300 ink units to the right or downward since the last move
                // ends the drag as if the button were released.
                if (mouseX - selectedX > 300 || mouseY - selectedY > 300)
                {
                    drawingPane_MouseUp(sender, e);
                    return;
                }

                // Moves the region by the delta since the last event, then makes the current
                // position the new anchor.
                BPRegionManager.getInstance().moveSelectedRegion(mouseX - selectedX, mouseY - selectedY);
                selectedX = mouseX;
                selectedY = mouseY;
                this.drawingPane.Invalidate();
            }

            // The pane is repainted on every move so the hover baseline follows the pointer.
            this.drawingPane.Invalidate();
        }

        /// <summary>
        /// Index 0 is ink, 1 is delete, 2 is select. Any call clears the region selection, hides
        /// the delete button and re-enables the overlay; another index leaves the editing mode as
        /// it was.
        /// </summary>
        public void changePenMode(int index)
        {

            BPRegionManager.getInstance().clearSelection();
            delete.Visible = false;
            this.canvas.Enabled = true;
            switch (index)
            {
                case 0:
                    this.canvas.EditingMode = InkOverlayEditingMode.Ink;
                    break;
                case 1:
                    this.canvas.EditingMode = InkOverlayEditingMode.Delete;
                    // With no regions the button stays hidden.
                    if (SlideData.instance.getSlide(currentSlide).regions.Count == 0)
                        break;
                    // Same sizing and placement as the end of delete_Click: a square of
                    // indentWidth pixels at the last region's top-left corner.
                    BPRegion lastRegion = SlideData.instance.getSlide(currentSlide).regions[0].getLastChild();
                    delete.Width = (int)((float)lastRegion.indentWidth * (drawingGraphics.DpiX / 2540f));
                    delete.Height = (int)((float)lastRegion.indentWidth * (drawingGraphics.DpiX / 2540f));
                    delete.Location = lastRegion.bounds.Location;
                    delete.Left = (int)((float)delete.Left * (drawingGraphics.DpiX / 2540f)) + drawingPane.Left;
                    delete.Top = (int)((float)delete.Top * (drawingGraphics.DpiY / 2540f)) + drawingPane.Top;
                    delete.BringToFront();
                    delete.Visible = true;
                    break;
                case 2:
                    this.canvas.EditingMode = InkOverlayEditingMode.Select;
                    break;
            }
        }
        public void setPenColor(Color c)
        {
            this.canvas.DefaultDrawingAttributes.Color = c;
        }
        /// <summary>
        /// Returns the raw ink width, which is five times the value last passed to setPenWidth.
        /// </summary>
        public int getPenWidth()
        {
            return (int)this.canvas.DefaultDrawingAttributes.Width;
        }
        /// <summary>
        /// Pen width is stored at five times the given value, so 10 becomes an ink width of 50.
        /// </summary>
        public void setPenWidth(int width)
        {
            this.canvas.DefaultDrawingAttributes.Width = (float)(width * 5);
        }
        public void SendToBack()
        {
            this.drawingPane.SendToBack();
        }
        public System.Drawing.Size getSize()
        {
            return this.drawingPane.Size;
        }
        /// <summary>
        /// Converts the pane's pixel size to ink units. An 800-pixel width at 96 DPI gives 21166.
        /// </summary>
        public System.Drawing.Size getInkSize()
        {
            System.Drawing.Size ret = new Size();

            Size newInkSize = this.drawingPane.Size;
            ret.Width = (int)(newInkSize.Width / (float)this.drawingGraphics.DpiX * 2540.0f);
            ret.Height = (int)(this.drawingPane.Size.Height / (float)this.drawingGraphics.DpiY * 2540.0f);
            return ret;
        }



        // Properties
        public static MakeMode getInstance()
        {
            return instance;
        }
        /// <summary>
        /// Used when drawing assist replaces a stroke, so the new stroke keeps pen attributes and
        /// tags such as private or note ink.
        /// </summary>
        public static void copyStrokeProperties(Stroke from, Stroke to)
        {
            to.DrawingAttributes = from.DrawingAttributes.Clone();
            foreach (ExtendedProperty p in from.ExtendedProperties)
                to.ExtendedProperties.Add(p.Id, p.Data);
        }
        /// <summary>
        /// The setter only changes the flag; it neither switches the pen nor re-dims strokes as
        /// toggleUsePrivateInk does.
        /// </summary>
        public bool UsePrivateInk
        {
            get { return usePrivateInk; }
            set { usePrivateInk = value; }
        }
        /// <summary>
        /// Setting this does not change any stroke's transparency; togglePrivateInkVisible does
        /// that.
        /// </summary>
        public bool PrivateInkVisible
        {
            get { return privateInkVisible; }
            set { privateInkVisible = value; }
        }
        public bool NoteInkVisible
        {
            get { return noteInkVisible; }
            set { noteInkVisible = value; }
        }
        public bool FullScreenMode
        {
            get { return fullScreenMode; }
            set { fullScreenMode = value; }
        }
        /// <summary>
        /// Read-only; the current slide changes only through loadSlide.
        /// </summary>
        public int CurrentSlide
        {
            get { return currentSlide; }
        }
        public InkOverlay Canvas
        {
            get { return canvas; }
        }
    }
}
