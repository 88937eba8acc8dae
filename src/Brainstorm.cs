/*
 * Lays out a four-by-three grid of slide thumbnails beside a toolbar strip on a panel and turns
 * pen strokes into slide edits: ink inside a slide is stored in that slide's SlideData ink, while
 * taps, drags and trash strokes open, move, create or delete slides. Strokes exist in three forms:
 * overlay ink at the current panel scale, normalizedUiOverlay at the initial panel size, and
 * slide-relative SlideData ink. updateView rebuilds the first two from the third. slideOffset maps
 * grid positions to slide indexes. Selection edits are previewed with cloned strokes and then
 * written back, and checkTemplates scans stored ink for titles and bullets.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Ink;

using SlideViewer;

namespace ValroRia
{
    class Brainstorm
    {
        /// <summary>
        /// Grid positions shown at once; with slidesPerRow at 4 this gives three rows.
        /// </summary>
        private const int SLIDES_DISPLAYED = 12;
        public const int VIEW = 0;
        public const int NORM = 1;
        public const int REAL = 2;
        /// <summary>
        /// Action codes passed to editNormStrokes to choose between the resize and the move
        /// write-back.
        /// </summary>
        public const int RESIZE = 0;
        public const int MOVE = 1;
        /// <summary>
        /// Double-tap limits used by doubleTapGesture: seconds of quiet needed before the first
        /// tap, most seconds between the two taps, and most pixels between their corners. The Size
        /// below is the largest pixel bounding box a tap may have.
        /// </summary>
        public const double DOUBLE_TAP_WAIT_TIME = 0.5;
        public const double DOUBLE_TAP_DURATION_TIME = 0.5;
        public const double DOUBLE_TAP_MAX_DISTANCE = 6;
        public Size DOUBLE_TAP_MAX_SIZE = new Size(6, 6);
        /// <summary>
        /// Extended-property key marking strokes as slide note ink; updateView, colorNoteInk and
        /// the template checks only handle strokes carrying it.
        /// </summary>
        public static System.Guid noteInk = new System.Guid("aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa");
        /// <summary>
        /// Extended-property key set on strokes already taken by title or bullet detection, so a
        /// later checkTemplates skips them.
        /// </summary>
        public static System.Guid processedTemplate = new System.Guid("eeeeeeeeeeeeeeeeeeeeeeeeeeeeeeee");

        /// <summary>
        /// Overlay on the panel holding the on-screen strokes at the current panel scale.
        /// </summary>
        private InkOverlay uiOverlay;
        /// <summary>
        /// Copies of the shown strokes at the panel's initial size. editNormStrokes finds a
        /// stroke's copy by its index in uiOverlay.Ink, so both collections must keep the same
        /// order.
        /// </summary>
        private Ink normalizedUiOverlay;
        /// <summary>
        /// Displayed slide rectangles in pixels. resizePanels rescales them from normalizedSlides,
        /// which keeps the layout computed at the initial panel size.
        /// </summary>
        public Rectangle[] slides;
        private Rectangle[] normalizedSlides;
        private Panel slideLayout;
        /// <summary>
        /// True where the grid position has a slide in SlideData at position plus slideOffset.
        /// </summary>
        public bool[] activeSlides;
        private BPRecognizer bpRecognizer;
        /// <summary>
        /// Toolbar hit areas in pixels, tested against a stroke's start or end point.
        /// </summary>
        public Rectangle tbSideBar;
        public Rectangle tbScrollUp;
        public Rectangle tbScrollDown;
        public Rectangle tbTrashCan;
        /// <summary>
        /// Panel size at construction; xScale and yScale are the current size divided by these.
        /// </summary>
        private int initWidth;
        private int initHeight;
        private float xScale;
        private float yScale;
        private int slidesPerRow;
        private int slidesPerColumn;
        private int panelMargin;
        /// <summary>
        /// SlideData index shown at grid position 0; scrolling changes it by whole rows.
        /// </summary>
        private int slideOffset;
        private InkPixelConverter converter;

        /// <summary>
        /// Grid position of the slide the last routed stroke started in.
        /// </summary>
        public int currentSlide;
        /// <summary>
        /// Times of the last three strokes, with timeStamp1 the newest; each stroke shifts them
        /// along for doubleTapGesture.
        /// </summary>
        private DateTime timeStamp1;
        private DateTime timeStamp2;
        private DateTime timeStamp3;

        /// <summary>
        /// Set true by checkTemplates before it opens make mode.
        /// </summary>
        public bool regionChecking;
        /// <summary>
        /// Filled by the template checks and cleared at the end of checkTemplates.
        /// </summary>
        public List<title> detectedTitles;
        public List<picture> detectedPictures;
        public List<bullet> detectedBullets;
        /// <summary>
        /// Strokes found above a title line, copied into their own Ink, with the SlideData index of
        /// their slide.
        /// </summary>
        public struct title
        {
            public Ink contained;
            public int slideNum;
        }
        /// <summary>
        /// Candidate title line and its slide, gathered by checkTitles before the strokes above it
        /// are collected.
        /// </summary>
        public struct potentialTitles
        {
            public Stroke container;
            public int slideNum;
        }
        /// <summary>
        /// Drawing units found by the ink divider for one slide, with that slide's SlideData index.
        /// </summary>
        public struct picture
        {
            public DivisionUnits divisionUnits;
            public int slideNum;
        }
        /// <summary>
        /// Bullet strokes of one slide in coordinates relative to the displayed slide, keyed by
        /// SlideData index (grid position plus slideOffset).
        /// </summary>
        public struct bullet
        {
            public Ink bullets;
            public int slideNum;
        }

        /// <summary>
        /// Hooks the overlay events, lays out the grid inside the panel's current size, and syncs
        /// activeSlides and the view with SlideData. The layout is computed only here and later
        /// only scaled, so the panel must already have its handle and starting size.
        /// </summary>
        public Brainstorm(Panel sl)
        {
            slideLayout = sl;
            normalizedUiOverlay = new Ink();

            uiOverlay = new InkOverlay(slideLayout.Handle);
            uiOverlay.AutoRedraw = false;
            uiOverlay.Stroke += new InkCollectorStrokeEventHandler(Brainstorm_HandleStroke);
            uiOverlay.StrokesDeleting += new InkOverlayStrokesDeletingEventHandler(uiOverlay_StrokesDeleting);
            uiOverlay.SelectionMoving += new InkOverlaySelectionMovingEventHandler(uiOverlay_SelectionMoving);
            uiOverlay.SelectionResizing += new InkOverlaySelectionResizingEventHandler(uiOverlay_SelectionResizing);
            uiOverlay.SelectionMoved += new InkOverlaySelectionMovedEventHandler(uiOverlay_SelectionMoved);
            uiOverlay.SelectionResized += new InkOverlaySelectionResizedEventHandler(uiOverlay_SelectionResized);
            uiOverlay.SystemGesture += new InkCollectorSystemGestureEventHandler(uiOverlay_SystemGesture);
            uiOverlay.Enabled = true;

            converter = new InkPixelConverter(slideLayout);
            bpRecognizer = new BPRecognizer();

            activeSlides = new bool[SLIDES_DISPLAYED];
            panelMargin = 15;
            slidesPerRow = 4;
            slidesPerColumn = SLIDES_DISPLAYED / slidesPerRow;
            slideOffset = 0;

            timeStamp1 = DateTime.Now;
            timeStamp2 = DateTime.Now;
            timeStamp3 = DateTime.Now;

            
            // The sidebar width is kept free on the left of the grid; resizePanels later recentres
            // the three buttons vertically.
            tbSideBar = new Rectangle(0, 0, 35, slideLayout.Height);
            tbScrollUp = new Rectangle(5, 210, 40, 47);
            tbTrashCan = new Rectangle(13, 240, 24, 34);
            tbScrollDown = new Rectangle(5, 257, 40, 47);

            slides = new Rectangle[SLIDES_DISPLAYED];
            normalizedSlides = new Rectangle[SLIDES_DISPLAYED];
            // Each slide gets a margin on both sides. Example: an 835 by 690 panel gives (835 - 35
            // - 120) / 4 = 170 wide and (690 - 90) / 3 = 200 high.
            int panelWidth = (slideLayout.Width - tbSideBar.Width - 2 * slidesPerRow * panelMargin) / slidesPerRow;
            int panelHeight = (slideLayout.Height - 2 * slidesPerColumn * panelMargin) / slidesPerColumn;

            #region Define Slide Rectangles
            
            for (int j, i = 0; i < slides.Length; i++)
            {
                // j is the 1-based row and col the 1-based column. With the sizes above, slide 1
                // starts at x = 35 + 170 + 45 = 250, and slide 4 at y = 200 + 45 = 245.
                j = i / slidesPerRow + 1;
                int col = i + 1 - (j - 1) * slidesPerRow;
                int xCoord = tbSideBar.Width + (col - 1) * panelWidth + ((col - 1) * 2 + 1) * panelMargin;
                int yCoord = (j - 1) * panelHeight + (2 * j - 1) * panelMargin;
                // The first row is pushed down one margin and the last row (positions 8 to 11)
                // pulled up a margin plus one pixel, so in the example row 0 sits at y 30 and row
                // 2 at 459.
                if (i < slidesPerRow) yCoord = yCoord + panelMargin;
                else if (slidesPerRow * slidesPerColumn - i <= slidesPerRow) yCoord = yCoord - panelMargin - 1;
                slides[i] = new Rectangle(xCoord, yCoord, panelWidth, panelHeight);
                // A separate copy is kept so later scaling always starts from the initial layout
                // and rounding errors never build up.
                normalizedSlides[i] = new Rectangle(xCoord, yCoord, panelWidth, panelHeight);
                activeSlides[i] = false;
            }
            #endregion

            initHeight = slideLayout.Height;
            initWidth = slideLayout.Width;
            xScale = 1;
            yScale = 1;
            regionChecking = false;
            detectedTitles = new List<title>();
            detectedPictures = new List<picture>();
            detectedBullets = new List<bullet>();
            // Marks positions that already have slides before the first paint.
            updateActiveSlides();
            slideLayout.Invalidate();
        }
        #region getters and setters

        /// <summary>
        /// Scales every slide rectangle from its initial-size layout by the ratio of the new panel
        /// size to the initial one; a panel twice as wide doubles each X and width. It then
        /// rebuilds the overlay so the strokes follow the same factors.
        /// </summary>
        public void resizePanels(Panel newSlideLayout)
        {
            xScale = (float)newSlideLayout.Width / (float) initWidth;
            yScale = (float)newSlideLayout.Height / (float) initHeight;
            for (int i = 0; i < slides.Length; i++)
            {
                slides[i].Width = Convert.ToInt32(normalizedSlides[i].Width * xScale);
                slides[i].Height = Convert.ToInt32(normalizedSlides[i].Height * yScale);
                slides[i].X = Convert.ToInt32(normalizedSlides[i].X * xScale);
                slides[i].Y = Convert.ToInt32(normalizedSlides[i].Y * yScale);
            }
            // Scroll up sits just above the vertical centre, scroll down just below it, and the
            // trash is centred between them.
            tbScrollUp.Y = newSlideLayout.Height / 2 - tbScrollUp.Height;
            tbScrollDown.Y = newSlideLayout.Height / 2;
            tbTrashCan.Y = newSlideLayout.Height / 2 - tbTrashCan.Height / 2;
            updateView();
        }
        #endregion
        
        #region Stroke Processing

        /// <summary>
        /// Routes each finished stroke by editing mode and by where it starts and ends. A stroke
        /// starting off the grid acts on the toolbar. One within a slide is ink, a double tap, a
        /// drag into a gap or a drag to the trash. One ending in another slide moves a slide.
        /// Content ink is stored through scaleInkToNorm. Command strokes are removed, either
        /// directly or because updateView rebuilds the overlay from SlideData.
        /// </summary>
        private void Brainstorm_HandleStroke(object sender, InkCollectorStrokeEventArgs e)
        {
            // Keep track of the timestamps of previous strokes to detect a double tap gesture.
            timeStamp3 = timeStamp2;
            timeStamp2 = timeStamp1;
            timeStamp1 = DateTime.Now;

            // Get the index of the slide at the beginning and end of the stroke.
            int fromIndex = startSlide(e.Stroke);
            // A value of -1 from either call means the point lies outside every displayed slide.
            int toIndex = endSlide(e.Stroke);
            Point start = converter.inkToPixel(e.Stroke.GetPoint(0));
            Point end = converter.inkToPixel(e.Stroke.GetPoint(e.Stroke.GetPoints().Length - 1));

            // Handling for strokes that happen outside of the Make Mode slides. strokes will still appear to still be active
            if (uiOverlay.EditingMode == InkOverlayEditingMode.Delete)
            {
                // Erasing is mirrored into SlideData by uiOverlay_StrokesDeleting, so nothing is
                // needed here.
                return;
            }
            else if (uiOverlay.EditingMode == InkOverlayEditingMode.Select)
            {
                // A lasso stroke just made a selection. Its strokes are snapshotted into
                // originalSelectionInk, which editNormStrokes pairs by index with the selection to
                // find each stroke's original slide.
                if (uiOverlay.Selection.Count > 0)
                {
                    originalSelectionInk.DeleteStrokes();
                    originalSelectionInk.AddStrokesAtRectangle(uiOverlay.Selection, uiOverlay.Selection.GetBoundingBox());
                } 
                return;
            } 
            else if (fromIndex == -1)
            {
                // A start off the grid discards the stroke unless a scroll actually moved. A trash
                // tap opens the make-mode slide and also discards the stroke.
                bool activated = false;
                if (tbTrashCan.Contains(start))
                {
                    MainWindow.getInstance().toMakeModeSlide(0, true);
                }
                else if (tbScrollUp.Contains(start))
                {
                    activated = scrollUp();
                }
                else if (tbScrollDown.Contains(start))
                {
                    activated = scrollDown();
                }

                if (!activated)
                {
                    uiOverlay.Ink.DeleteStroke(e.Stroke);
                } 
                    
            }
            // Single slide strokes
            else if (fromIndex == toIndex || toIndex == -1)
            {
                currentSlide = fromIndex;

                // Double-tap gesture to make mode detection
                if (uiOverlay.Ink.Strokes.Count > 1 && doubleTapGesture())
                {
                    deleteStroke(uiOverlay.Ink.Strokes[uiOverlay.Ink.Strokes.Count - 2]);
                    uiOverlay.Ink.DeleteStroke(e.Stroke);
                    MainWindow.getInstance().toMakeModeSlide(fromIndex + slideOffset);
                    return;
                }

                // This is for switching the space between slides
                    // Note: Can currenly get stuck in the case where you are switching between two slides and are deleting content from
                    // one of them. the program will then split the strokes between the two slides.
                toIndex = betweenSlideAt(converter.inkToPixel(e.Stroke.GetPoint(e.Stroke.GetPoints().Length - 1)));

                // Drawing in an empty position creates it and every empty position before it, so
                // SlideData has no holes before the new slide; a stroke ending on the trash skips
                // this.
                if (!activeSlides[fromIndex] && !tbTrashCan.Contains(end))
                {
                    for (int i = 0; i <= fromIndex; i++)
                    {
                        if (!activeSlides[i])
                        {
                            createNewSlide(i);
                        }

                    }
                }

                // Gap fromIndex lies right of the source and gap fromIndex-1 lies left of it.
                // Ending in either would not change the order, so only other gaps move the slide.
                // An empty source cannot be moved, so the stroke is just dropped.
                if (toIndex != -1 && toIndex != fromIndex && fromIndex -1 != toIndex)
                {
                    currentSlide = fromIndex;
                    if (activeSlides[fromIndex])
                    {
                        moveSlide(fromIndex, toIndex, e.Stroke);
                    }
                    else
                    {
                        uiOverlay.Ink.DeleteStroke(e.Stroke);
                    }
                }
                else if (tbTrashCan.Contains(end))
                {
                    // Only a real slide is deleted, at its SlideData index; an empty position is
                    // only redrawn. If no slides remain, a blank one is created so the grid never
                    // shows zero slides.
                    if (activeSlides[fromIndex])
                    { 
                        SlideData.instance.deleteSlide(fromIndex + slideOffset);
                    }

                    updateActiveSlides();
                    if (SlideData.instance.getSlideCount() == 0)
                    {
                        createNewSlide(0);
                        updateActiveSlides();
                    }
                    updateView();
                }
                    // Handling strokes outside of Slide Boundaries
                else if (!slides[fromIndex].Contains(converter.inkToPixel(e.Stroke.GetBoundingBox())))
                {
                    // The containment test uses the display rectangle. A small stroke crossing the
                    // edge is clipped to its starting slide and stored. A larger one is not
                    // stored, so the updateView below drops it from the overlay.
                    Size strokeBoundSize = converter.inkToPixel(e.Stroke.GetBoundingBox()).Size;
                    // 1.2 is an arbitrary multiplyer to account for recognition error. Any strokes that
                    // are larger than this amount (20% larger than a slide) wont be cropped.
                    if (strokeBoundSize.Height < 1.2 * slides[0].Height &&
                        strokeBoundSize.Width < 1.2 * slides[0].Width)
                    {
                        e.Stroke.Clip(converter.pixelToInk(slides[fromIndex]));
                        scaleInkToNorm(fromIndex, e.Stroke);
                    }
                    updateView();
                }
                    // Normal Slide Strokes
                else
                {
                    // Strokes the recognizer accepts are tinted blue on screen and then stored
                    // like any other ink.
                    if (bpRecognizer.checkStroke(e.Stroke, uiOverlay.Ink.Strokes, -1))
                    {
                        e.Stroke.DrawingAttributes.Color = Color.Blue;
                    }
                    scaleInkToNorm(fromIndex, e.Stroke);
                }
            }
                // Moving Slides
            else
            {
                // The stroke starts in one slide and ends in another, so the source slide is
                // dragged onto that slide.
                currentSlide = fromIndex;
                if (activeSlides[fromIndex])
                {
                    moveSlide(fromIndex, toIndex, e.Stroke);
                }
                else
                {
                    uiOverlay.Ink.DeleteStroke(e.Stroke);
                }
            }
            slideLayout.Invalidate();
        }
        #endregion
        
        #region Make Mode Slide Manipulation
        /// <summary>
        /// Moves the slide at grid position from so it lands before or after slide to, depending on
        /// which half of to the stroke ended in; ending left of to's centre sets offset 1, which
        /// means insert before it. Example: from 0 to 2 ending in the left half gives SlideData
        /// target 1, the right half gives 2; from 3 to 1 gives 1 or 2. A stroke ending in the gap
        /// right of to is always right of centre, so the slide lands after to.
        /// </summary>
        private void moveSlide(int from, int to, Stroke stroke)
        {
            int offset = 0;
            if (converter.inkToPixel(stroke.GetPoint(stroke.GetPoints().Length - 1).X) <
                    slides[to].X + slides[to].Width / 2)
            {
                offset = 1;
            }

            // Empty positions up to the target are filled first so both indexes exist in
            // SlideData.
            if (!activeSlides[from] || !activeSlides[to])
            {
                for (int i = 0; i <= Math.Max(from, to) - offset; i++)
                {
                    if (!activeSlides[i])
                    {
                        createNewSlide(i);
                    }
                }
            }
            if (from < to)
            {
                SlideData.instance.moveSlide(from + slideOffset, to - offset + slideOffset);
            }
            else
            {
                SlideData.instance.moveSlide(from + slideOffset, to + (1 - offset) + slideOffset);
            }
            updateView();
        }

        /// <summary>
        /// The selection is cleared before the mode changes so no selection carries into the new
        /// mode.
        /// </summary>
        public void changePenMode(InkOverlayEditingMode mode)
        {
            uiOverlay.Selection = uiOverlay.Ink.CreateStrokes();
            uiOverlay.EditingMode = mode;
        }

        /// <summary>
        /// Recolours note-ink strokes in every slide and in the recycler's slides. Only stored
        /// strokes change; the overlay copies take the new colour the next time updateView rebuilds
        /// them from SlideData.
        /// </summary>
        public void colorNoteInk(Color c)
        {
            for (int j = 0; j < SlideData.instance.getSlideCount(); j++)
            {
                Strokes strokes = SlideData.instance.getSlide(j).slideInk.ink.Strokes;
                for (int i = 0; i < strokes.Count; i++)
                {
                    if (strokes[i].ExtendedProperties.DoesPropertyExist(Brainstorm.noteInk))
                    {
                        strokes[i].DrawingAttributes.Color = c;
                    }
                }
            }

            for (int j = 0; j < SlideData.instance.recycler.Count; j++)
            {
                Strokes strokes = SlideData.instance.recycler[j].slideInk.ink.Strokes;
                for (int i = 0; i < strokes.Count; i++)
                {
                    if (strokes[i].ExtendedProperties.DoesPropertyExist(Brainstorm.noteInk))
                    {
                        strokes[i].DrawingAttributes.Color = c;
                    }
                }
            }
        }

        /// <summary>
        /// Moves the view up one row. It returns false at the top, so the caller discards the tap
        /// stroke.
        /// </summary>
        private bool scrollUp()
        {
            if (slideOffset - slidesPerRow >= 0)
            {
                slideOffset -= slidesPerRow;
                updateActiveSlides();
                updateView();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Moves the view down a row only while the new first position still has a slide: with 9
        /// slides, offset 4 can become 8 (8 &lt; 9) but not 12. Otherwise it returns false.
        /// </summary>
        private bool scrollDown()
        {
            if (slideOffset + slidesPerRow < SlideData.instance.getSlideCount())
            {
                slideOffset += slidesPerRow;
                updateActiveSlides();
                updateView();
                return true;
            }
            return false;
        }
        #endregion


        #region Selection Hanlding
        /// <summary>
        /// Snapshot of the last selection, taken on the selecting stroke and again after each edit.
        /// </summary>
        private Ink originalSelectionInk = new Ink();
        /// <summary>
        /// Grid position of each selected stroke's start point, in selection order, filled by
        /// cloneSelection.
        /// </summary>
        private List<Int32> originSlides = new List<int>();
        /// <summary>
        /// selectionClone previews where the strokes will end up, clipped to their slides.
        /// selectionCloneClone is a near-invisible copy scaled to the raw resize rectangle, used to
        /// test whether each stroke still fits its slide.
        /// </summary>
        private Strokes selectionClone;
        private Strokes selectionCloneClone;
        /// <summary>
        /// Last bounding box of the moving selection in ink units, used to turn each move event
        /// into a delta.
        /// </summary>
        private Rectangle originBound;
        private bool selectionCloned = false;
        /// <summary>
        /// Index of the stroke flagged red because the resize pushed it out of its slide, or -1.
        /// </summary>
        private int red = -1;

        /// <summary>
        /// Runs once per move or resize gesture, on its first event. It records the start bounds
        /// and origin slides and builds both clone sets in selection order, so their indexes match
        /// the selection. It also dims the real selection: Transparency runs from 0 opaque to 255
        /// invisible, so 200 dims and 250 nearly hides.
        /// </summary>
        private void cloneSelection()
        {
            if (selectionCloned) return;

            selectionClone = uiOverlay.Ink.CreateStrokes();
            selectionCloneClone = uiOverlay.Ink.CreateStrokes();

            originBound = uiOverlay.Selection.GetBoundingBox();
            foreach (Stroke s in uiOverlay.Selection)
            {
                originSlides.Add(startSlide(s));

                Point[] pts = s.GetPoints();
                Stroke cloneStroke = uiOverlay.Ink.CreateStroke(pts);
                MakeMode.copyStrokeProperties(s, cloneStroke);
                selectionClone.Add(cloneStroke);
                
                Stroke cloneStrokeCopy = uiOverlay.Ink.CreateStroke(pts);
                cloneStrokeCopy.DrawingAttributes.Transparency = 250;
                selectionCloneClone.Add(cloneStrokeCopy);

                s.DrawingAttributes.Transparency = 200;
            }
            selectionCloned = true;
            slideLayout.Invalidate();
        }

        /// <summary>
        /// Ends the gesture preview. It restores the opacity of the selected strokes, deletes both
        /// clone sets and forgets the origin slides, so the next gesture clones afresh.
        /// </summary>
        private void killSelectionClone()
        {
            if (!selectionCloned) return;

            red = -1;
            foreach (Stroke s in uiOverlay.Selection)
            {
                s.DrawingAttributes.Transparency = 0;
            }

            uiOverlay.Ink.DeleteStrokes(selectionClone);
            uiOverlay.Ink.DeleteStrokes(selectionCloneClone);
            originSlides.Clear();
            selectionCloned = false;    
            slideLayout.Invalidate();
        }

        /// <summary>
        /// Previews a resize. The test copy is scaled to the new rectangle, and each stroke's box
        /// must stay inside the slide where it started. While a stroke is flagged red, nothing
        /// changes until that stroke fits again. Otherwise the first stroke that falls out is
        /// flagged and the preview stops. When all fit, the preview is scaled, its colours
        /// restored, and each stroke squeezed into the part of its box inside its slide.
        /// </summary>
        private void uiOverlay_SelectionResizing(object sender, InkOverlaySelectionResizingEventArgs e)
        {
            if (!selectionCloned)
            {
                cloneSelection();
            }

            Rectangle origBound = selectionClone.GetBoundingBox();
            selectionCloneClone.ScaleToRectangle(converter.pixelToInk(e.NewPixelRect));
                        
            bool shouldGo = true;
            if (red != -1)
            {
                Stroke cloneStroke = selectionCloneClone[red];
                if (!slides[originSlides[red]].Contains(converter.inkToPixel(cloneStroke.GetBoundingBox())))
                {
                    shouldGo = false;
                }
            }

            if (shouldGo)
            {
                for (int i = 0; i < selectionCloneClone.Count; i++)
                {
                    Stroke originStroke = selectionClone[i];
                    Stroke cloneStroke = selectionCloneClone[i];

                    if (!slides[originSlides[i]].Contains(converter.inkToPixel(cloneStroke.GetBoundingBox())))
                    {
                        if (red == -1)
                        {
                            red = i;
                            originStroke.DrawingAttributes.Color = Color.Red;
                        }
                        shouldGo = false;
                        break;
                    }
                }
            }

            if (shouldGo)
            {
                red = -1;
                selectionClone.ScaleToRectangle(converter.pixelToInk(e.NewPixelRect));
                for (int i = 0; i < selectionClone.Count; i++)
                {
                    Stroke strokeClone = selectionClone[i];

                    strokeClone.DrawingAttributes.Color = uiOverlay.Selection[i].DrawingAttributes.Color;
                    strokeClone.DrawingAttributes.Transparency = 0;
                    Rectangle strokeOrigin = strokeClone.GetBoundingBox();
                    strokeOrigin.Intersect(converter.pixelToInk(slides[originSlides[i]]));
                    strokeClone.ScaleToRectangle(strokeOrigin);

                }
            } 
            else
            {
                // On a rejected step, the test copy is rebuilt from the preview's current points
                // so it matches the last accepted shape.
                uiOverlay.Ink.DeleteStrokes(selectionCloneClone);

                selectionCloneClone = uiOverlay.Ink.CreateStrokes();
                foreach (Stroke s in selectionClone)
                {
                    Stroke newStroke = uiOverlay.Ink.CreateStroke(s.GetPoints());
                    newStroke.DrawingAttributes.Transparency = 250;
                    selectionCloneClone.Add(newStroke);
                }
                
            }
            slideLayout.Invalidate();
        }

        /// <summary>
        /// Shifts the preview by how far the selection's corner moved since the last event, in ink
        /// units. Example: a previous X of 1000 and a new rectangle at 1500 ink give deltaX 500;
        /// originBound then becomes the new rectangle.
        /// </summary>
        private void uiOverlay_SelectionMoving(object sender, InkOverlaySelectionMovingEventArgs e)
        {
            if (!selectionCloned)
            {
                cloneSelection();
            }

            float deltaX = converter.pixelToInk(e.NewPixelRect.X) - originBound.X;
            float deltaY = converter.pixelToInk(e.NewPixelRect.Y) - originBound.Y;
            selectionClone.Move(deltaX, deltaY);

            originBound = converter.pixelToInk(e.NewPixelRect);
            slideLayout.Invalidate();
        }

        /// <summary>
        /// Both finished-gesture handlers pass the selection's bounding rectangle from before the
        /// edit.
        /// </summary>
        private void uiOverlay_SelectionResized(object sender, InkOverlaySelectionResizedEventArgs e)
        {
            editNormStrokes(e.OldSelectionBoundingRect, RESIZE);
        }

        private void uiOverlay_SelectionMoved(object sender, InkOverlaySelectionMovedEventArgs e)
        {
            editNormStrokes(e.OldSelectionBoundingRect, MOVE);
        }

        /// <summary>
        /// Writes a finished move or resize back to normalizedUiOverlay and SlideData. Each
        /// selected stroke is paired by index with originalSelectionInk to find the slide it came
        /// from, and getStrokeNum finds its stored copy. The snapshot is refreshed at the end so
        /// the next edit starts from the new positions.
        /// </summary>
        private void editNormStrokes(Rectangle oldBound, int action)
        {
            Rectangle newBound = uiOverlay.Selection.GetBoundingBox();

            if (action == MOVE)
            {
                // A move that leaves any stroke not wholly inside one slide is undone: the
                // selection is scaled back to its old rectangle and nothing is written.
                foreach (Stroke s in uiOverlay.Selection)
                {
                    if (!inSlide(s))
                    {
                        uiOverlay.Enabled = false;
                        uiOverlay.Selection.ScaleToRectangle(oldBound);
                        uiOverlay.Enabled = true;
                        killSelectionClone();
                        return;
                    }
                }
            }

            if (action == RESIZE)
            {
                // For a resize, the old normalized copies are removed and the clipped preview
                // becomes the selection. The old strokes go into selectionClone, so
                // killSelectionClone deletes them from the overlay.
                Strokes selection = uiOverlay.Selection;
                Strokes normSelection = normalizedUiOverlay.CreateStrokes();
                for (int i = 0; i < selection.Count; i++)
                {
                    normSelection.Add(normalizedUiOverlay.Strokes[uiOverlay.Ink.Strokes.IndexOf(selection[i])]);
                }
                normalizedUiOverlay.DeleteStrokes(normSelection);

                if (red != -1) selectionClone[red].DrawingAttributes.Color = uiOverlay.Selection[red].DrawingAttributes.Color;
                uiOverlay.Selection = selectionClone;
                selectionClone = selection;
            }
            killSelectionClone();

            for (int i = 0; i < uiOverlay.Selection.Count; i++)
            {
                int originSlide = startSlide(originalSelectionInk.Strokes[i]);
                Stroke origStroke = uiOverlay.Selection[i];
                int strokeInSlideIndex = getStrokeNum(originalSelectionInk.Strokes[i], originSlide);

                Stroke strokeInSlide = SlideData.instance.getSlide(originSlide + slideOffset).slideInk.ink.Strokes[strokeInSlideIndex];
                if (action == RESIZE)
                {
                    // The stored stroke is replaced by the resized shape. Its points are divided
                    // by the scale for the normalized copy, then moved by minus the slide origin
                    // to become slide-relative.
                    Stroke normSlideStroke = normalizedUiOverlay.CreateStroke(origStroke.GetPoints());
                    normSlideStroke.ExtendedProperties.Add(noteInk, "noteInk");
                    normSlideStroke.Scale(1 / xScale, 1 / yScale);

                    SlideData.instance.getSlide(originSlide + slideOffset).slideInk.ink.DeleteStroke(strokeInSlide);
                    strokeInSlide = SlideData.instance.getSlide(originSlide + slideOffset).slideInk.ink.CreateStroke(normSlideStroke.GetPoints());
                    strokeInSlide.ExtendedProperties.Add(noteInk, "noteInk");
                    strokeInSlide.Move(
                        -1 * converter.pixelToInk(normalizedSlides[originSlide].X),
                        -1 * converter.pixelToInk(normalizedSlides[originSlide].Y));
                }
                else if (action == MOVE)
                {
                    // The target slide is the first slide any point of the moved stroke lands in;
                    // if that position is empty, a slide is created there.
                    int newSlide = findStartSlide(origStroke);
                    if (!activeSlides[newSlide])
                    {
                        createNewSlide(newSlide);
                    }

                    // Move deltas are divided by the scale to get normalized units. The stored
                    // copy is slide-relative, so the difference between the two slides' origins is
                    // subtracted: moving 300 ink right at scale 1 into the next slide also
                    // subtracts that slide's extra X origin.
                    float deltaX = (newBound.X - oldBound.X) / xScale;
                    float deltaY = (newBound.Y - oldBound.Y) / yScale;
                    Stroke normCloneStroke = normalizedUiOverlay.Strokes[uiOverlay.Ink.Strokes.IndexOf(origStroke)];
                    normCloneStroke.Move(deltaX, deltaY);

                    deltaX = deltaX - converter.pixelToInk(normalizedSlides[newSlide].X - normalizedSlides[originSlide].X);
                    deltaY = deltaY - converter.pixelToInk(normalizedSlides[newSlide].Y - normalizedSlides[originSlide].Y);

                    // When the stroke crosses slides, it is recreated in the target slide's ink
                    // with its old points and note mark, before the shared move.
                    if (originSlide != newSlide)
                    {
                        Point[] pts = strokeInSlide.GetPoints();
                        SlideData.instance.getSlide(originSlide + slideOffset).slideInk.ink.DeleteStroke(strokeInSlide);
                        strokeInSlide = SlideData.instance.getSlide(newSlide + slideOffset).slideInk.ink.CreateStroke(pts);
                        strokeInSlide.ExtendedProperties.Add(noteInk, "noteInk");
                    }

                    strokeInSlide.Move(deltaX, deltaY);
                }
                else
                {
                    throw new ArgumentException("Unrecognized Action");
                }
            }
            if (uiOverlay.Selection.Count > 0)
            {
                originalSelectionInk.DeleteStrokes();
                originalSelectionInk.AddStrokesAtRectangle(uiOverlay.Selection, uiOverlay.Selection.GetBoundingBox());
            }
            slideLayout.Invalidate();
        }
        #endregion

        #region Stroke Deletion
        /// <summary>
        /// Mirrors eraser deletions into SlideData so updateView does not bring the strokes back.
        /// </summary>
        private void uiOverlay_StrokesDeleting(object sender, InkOverlayStrokesDeletingEventArgs e)
        {
            foreach (Stroke s in e.StrokesToDelete)
            {
                deleteStroke(s);
            }
            slideLayout.Invalidate();
        }

        /// <summary>
        /// Finds the stored copy of an overlay stroke in the slide under its first point and
        /// deletes it.
        /// </summary>
        private void deleteStroke(Stroke s)
        {
            int slide = startSlide(s);

            Strokes strokes = SlideData.instance.getSlide(slide + slideOffset).slideInk.ink.Strokes;
            int k = getStrokeNum(s, slide);
            SlideData.instance.getSlide(slide + slideOffset).slideInk.ink.DeleteStroke(SlideData.instance.getSlide(slide + slideOffset).slideInk.ink.Strokes[k]);
        }
        #endregion

        /// <summary>
        /// Checks whether the last two strokes form a double tap. The first tap needs at least 0.5
        /// s since the stroke before it, the second must follow within 0.5 s, both pixel boxes must
        /// be at most 6 by 6, and their corners at most 6 pixels apart. Example: strokes at 0, 0.7
        /// and 1.0 s pass the timing, and boxes at (100,100) and (103,104) are 5 pixels apart, so
        /// it returns true. The overlay must hold at least two strokes.
        /// </summary>
        public bool doubleTapGesture()
        {
            if (timeStamp2 < timeStamp3.AddSeconds(DOUBLE_TAP_WAIT_TIME) ||
                timeStamp1 > timeStamp2.AddSeconds(DOUBLE_TAP_DURATION_TIME))
            {
                return false;
            }

            Rectangle t1 = converter.inkToPixel(uiOverlay.Ink.Strokes[uiOverlay.Ink.Strokes.Count - 1].GetBoundingBox());
            Rectangle t2 = converter.inkToPixel(uiOverlay.Ink.Strokes[uiOverlay.Ink.Strokes.Count - 2].GetBoundingBox());
            Size sizeDiff1 = t1.Size - DOUBLE_TAP_MAX_SIZE;
            Size sizeDiff2 = t2.Size - DOUBLE_TAP_MAX_SIZE;
            if (sizeDiff1.Width > 0 || sizeDiff1.Height > 0 || sizeDiff2.Width > 0 || sizeDiff2.Height > 0)
            {
                return false;
            }

            if (Math.Sqrt(Math.Pow(t1.X - t2.X, 2) + Math.Pow(t1.Y - t2.Y, 2)) > DOUBLE_TAP_MAX_DISTANCE)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// In select mode, taps make selections rather than strokes, so the system double tap opens
        /// the slide under it instead, creating it and any earlier empty positions first.
        /// </summary>
        private void uiOverlay_SystemGesture(object sender, InkCollectorSystemGestureEventArgs e)
        {
            if (e.Id == SystemGesture.DoubleTap && uiOverlay.EditingMode == InkOverlayEditingMode.Select)
            {
                int slide = slideAt(converter.inkToPixel(e.Point));
                
                if (slide >= 0)
                {
                    if (!activeSlides[slide])
                    {
                        for (int i = 0; i <= slide; i++)
                        {
                            if (!activeSlides[i])
                            {
                                createNewSlide(i);
                            }
                        }
                    }
                    MainWindow.getInstance().toMakeModeSlide(slide + slideOffset);
                }
            }
        }

        /// <summary>
        /// Runs title and bullet detection, sets regionChecking and opens slide 0 in make mode. The
        /// detection lists are cleared only after that call returns, so they hold the results
        /// throughout it.
        /// </summary>
        public void checkTemplates()
        {
            checkTitles();
            checkBullets();

            regionChecking = true;
            MainWindow.getInstance().toMakeModeSlide(0);
            detectedTitles.Clear();
            detectedPictures.Clear();
            detectedBullets.Clear();
        }

        /// <summary>
        /// Finds title lines across every slide in SlideData. A candidate is an unprocessed
        /// note-ink stroke that is flat (less than 400 ink units plus pen width high) and wider
        /// than half a displayed slide; each one is marked processed. The other strokes of that
        /// slide lying wholly at or above the line's top, with Y growing downward, are copied into
        /// a title. Example: a line with top 3000 takes a stroke spanning Y 2500 to 2990 but not
        /// one reaching 3010.
        /// </summary>
        private void checkTitles()
        {
            List<potentialTitles> titleStrokes = new List<potentialTitles>();
            for (int i = 0; i < SlideData.instance.getSlideCount(); i++)
            {
                foreach (Stroke s in SlideData.instance.getSlide(i).slideInk.ink.Strokes)
                {
                    int size = 400 + (int)s.DrawingAttributes.Width;
                    if (s.GetBoundingBox().Height < size && 
                        converter.inkToPixel(s.GetBoundingBox().Width) > slides[0].Width / 2 && // Holds Title Dimensions
                        !s.ExtendedProperties.DoesPropertyExist(processedTemplate)
                        && s.ExtendedProperties.DoesPropertyExist(noteInk))
                    {
                        potentialTitles pt;
                        pt.container = s;
                        pt.slideNum = i;
                        titleStrokes.Add(pt);
                        s.ExtendedProperties.Add(processedTemplate, "processedTemplate");
                    }
                }
            }

            foreach (potentialTitles pTitle in titleStrokes)
            {
                title newTitle = new title();
                foreach (Stroke s in SlideData.instance.getSlide(pTitle.slideNum).slideInk.ink.Strokes)
                {
                    if (s.Id != pTitle.container.Id)
                    {
                        bool contained = true;
                        foreach (Point p in s.GetPoints())
                        {
                            if (p.Y > pTitle.container.GetBoundingBox().Top)
                            {
                                contained = false;
                                break;
                            }
                        }
                        if (contained)
                        {
                            if (newTitle.contained == null)
                            {
                                newTitle.contained = new Ink();
                            }
                            newTitle.contained.CreateStroke(s.GetPoints());
                            newTitle.slideNum = pTitle.slideNum;
                        }
                    }
                }
                // A line with nothing above it adds no title.
                if (newTitle.contained != null)
                {
                    detectedTitles.Add(newTitle);
                }
            }
        }

        /// <summary>
        /// Splits each slide's note ink with the default recognizer's divider. For each drawing
        /// unit, it adds the slide's picture entry once per stroke, until it reaches a stroke in
        /// that unit already marked processed.
        /// </summary>
        private void checkDrawings()
        {
            for (int i = 0; i < SlideData.instance.getSlideCount(); i++)
            {
                Recognizers recon = new Recognizers();
                Recognizer defaultRecon = recon.GetDefaultRecognizer();
                RecognizerContext context = defaultRecon.CreateRecognizerContext();

                Ink tempInk = new Ink();
                foreach (Stroke s in SlideData.instance.getSlide(i).slideInk.ink.Strokes)
                {
                    if (s.ExtendedProperties.DoesPropertyExist(noteInk))
                    {
                        tempInk.Strokes.Add(s);
                    }
                }

                Divider divider = new Divider(tempInk.Strokes, context);
                DivisionResult result = divider.Divide();
                DivisionUnits unit = result.ResultByType(InkDivisionType.Drawing);
                picture newPicture = new picture();
                newPicture.divisionUnits = unit;
                newPicture.slideNum = i;
                if (unit != null)
                {
                    foreach (DivisionUnit curUnit in unit)
                    {
                        if (curUnit.DivisionType == InkDivisionType.Drawing)
                        {
                            foreach (Stroke s in curUnit.Strokes)
                            {
                                if (s.ExtendedProperties.DoesPropertyExist(processedTemplate))
                                {
                                    break;
                                }
                                detectedPictures.Add(newPicture);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scans the visible overlay strokes. Those the recognizer accepts are tinted blue,
        /// converted to coordinates relative to the displayed slide, and grouped per SlideData
        /// index into detectedBullets, either added to the existing entry for that slide or
        /// starting a new one.
        /// </summary>
        private void checkBullets()
        {
            
            foreach (Stroke s in uiOverlay.Ink.Strokes)
            {
                int index = startSlide(s);
                if (bpRecognizer.checkStroke(s, uiOverlay.Ink.Strokes, -1))
                {
                    // Set true once an existing entry for this slide has taken the stroke.
                    bool newSlide = false;
                    s.DrawingAttributes.Color = Color.Blue;
                    Point[] pts = s.GetPoints();

                    for (int k = 0; k < pts.Length; k++)
                    {
                        pts[k].X -= converter.pixelToInk(slides[index].X);
                        pts[k].Y -= converter.pixelToInk(slides[index].Y);
                    }
                    // The mark is kept on the stored stroke, which the view is rebuilt from, so a
                    // bullet is found once.
                    Stroke stored = SlideData.instance.getSlide(index + slideOffset).slideInk.ink.Strokes[getStrokeNum(s, index)];
                    if (stored.ExtendedProperties.DoesPropertyExist(processedTemplate))
                        continue;
                    stored.ExtendedProperties.Add(processedTemplate, "processedTemplate");
                    for (int y = 0; y < detectedBullets.Count; y++)
                    {
                        if (detectedBullets[y].slideNum == index + slideOffset)
                        {
                            detectedBullets[y].bullets.CreateStroke(pts);
                            newSlide = true;
                        }
                    }

                    if (!newSlide)
                    {
                        bullet newBullet = new bullet();
                        newBullet.bullets = new Ink();
                        newBullet.bullets.CreateStroke(pts);
                        newBullet.slideNum = index + slideOffset;
                        detectedBullets.Add(newBullet);
                    }
                }
            }
        }
        #region Internal Helper Functions

        /// <summary>
        /// Marks the first positions active while a slide exists at position plus slideOffset, and
        /// the rest inactive. Example: 14 slides with offset 4 give 10 active positions and 2 empty
        /// ones.
        /// </summary>
        public void updateActiveSlides()
        {
            int i;
            int slideCount = SlideData.instance.getSlideCount();
            for (i = 0; i + slideOffset < slideCount && i < SLIDES_DISPLAYED; i++)
            {
                activeSlides[i] = true;
            }

            for (; i < SLIDES_DISPLAYED; i++)
            {
                activeSlides[i] = false;
            }
        }

        /// <summary>
        /// Rebuilds both overlay ink sets from SlideData. Each visible slide's note strokes are
        /// shifted by the slide's initial-size origin into normalizedUiOverlay, then copied into
        /// uiOverlay scaled by the current factors. Only points and colour carry over, and any
        /// stroke not stored in SlideData disappears from the screen here. The selection is cleared
        /// first.
        /// </summary>
        public void updateView()
        {
            normalizedUiOverlay.DeleteStrokes();
            for (int i = 0; i < slides.Length; i++)
            {
                if (activeSlides[i])
                {
                    Strokes strokes = SlideData.instance.getSlide(i + slideOffset).slideInk.ink.Strokes;
                    for (int j = 0; j < strokes.Count; j++)
                    {
                        if (strokes[j].ExtendedProperties.DoesPropertyExist(noteInk))
                        {
                            Point[] pts = strokes[j].GetPoints();
                            for (int k = 0; k < pts.Length; k++)
                            {
                                pts[k].Offset(converter.pixelToInk(normalizedSlides[i].Location));
                            }
                            normalizedUiOverlay.CreateStroke(pts).DrawingAttributes.Color = strokes[j].DrawingAttributes.Color;
                        }
                    }
                }
            }

            uiOverlay.Selection = uiOverlay.Ink.CreateStrokes();
            uiOverlay.Ink.DeleteStrokes();
            foreach (Stroke s in normalizedUiOverlay.Strokes)
            {
                Stroke newStroke = uiOverlay.Ink.CreateStroke(s.GetPoints());
                newStroke.DrawingAttributes.Color = s.DrawingAttributes.Color;
                if (xScale != 0 && yScale != 0)
                    newStroke.Scale(xScale, yScale);
            }
            slideLayout.Invalidate();
        }

        /// <summary>
        /// Stores a new overlay stroke. Its points divided by the current scale give the
        /// initial-size copy added to normalizedUiOverlay, and those minus the slide's initial
        /// origin give the slide-relative copy added to SlideData. Example: at xScale 2 a point at
        /// X 4000 becomes 2000, then 2000 minus the origin in ink units. Both copies get s's
        /// drawing attributes and the note mark, and the integer casts truncate.
        /// </summary>
        private void scaleInkToNorm(int inkIndex, Stroke s)
        {
            Point[] pts = s.GetPoints();
            for (int i = 0; i < pts.Length; i++)
            {
                pts[i].X = (int)(pts[i].X / xScale);
                pts[i].Y = (int)(pts[i].Y / yScale);
            }


            Stroke toNorm = normalizedUiOverlay.CreateStroke(pts);
            toNorm.DrawingAttributes = s.DrawingAttributes;
            toNorm.ExtendedProperties.Add(noteInk, "NoteInk");

            for (int i = 0; i < pts.Length; i++)
            {
                pts[i].X = pts[i].X - converter.pixelToInk(normalizedSlides[inkIndex].X);
                pts[i].Y = pts[i].Y - converter.pixelToInk(normalizedSlides[inkIndex].Y);
            }
            Stroke newStroke = SlideData.instance.getSlide(inkIndex + slideOffset).slideInk.ink.CreateStroke(pts);
            newStroke.DrawingAttributes = s.DrawingAttributes;
            newStroke.ExtendedProperties.Add(noteInk, "NoteInk");
        }

        /// <summary>
        /// Creates slides from index downward through the run of empty positions ending there,
        /// stopping at the first active position or after position 0, and marks them active.
        /// </summary>
        private void createNewSlide(int index)
        {
            for (int i = index; i >= 0 && !activeSlides[i]; i--)
            {
                SlideData.instance.newSlide(i + slideOffset);
                activeSlides[i] = true;
            }
        }
        /// <summary>
        /// Finds which stored stroke of a slide matches an overlay stroke. Its points are scaled to
        /// initial size and made relative to the slide origin, then compared with each stored
        /// stroke of equal point count; every point must be within 100 ink units on each axis.
        /// Returns the first matching index, or -1. If the match is not exact, s's points are
        /// rewritten from the computed coordinates moved back by the slide origin.
        /// </summary>
        public int getStrokeNum(Stroke s, int slideNum)
        {
            Point[] pts = s.GetPoints();

            float xAmt = converter.pixelToInk((float)normalizedSlides[slideNum].X);
            float yAmt = converter.pixelToInk((float)normalizedSlides[slideNum].Y);
            for (int i = 0; i < pts.Length; i++)
            {
                pts[i].X = (int)(pts[i].X/xScale - xAmt);
                pts[i].Y = (int)(pts[i].Y/yScale - yAmt);
            }

            Strokes ss = SlideData.instance.getSlide(slideNum + slideOffset).slideInk.ink.Strokes;
            // Find the matching stroke. Note: if two strokes match exactly, the first stroke will be the one that is returned.
            for (int i = 0; i < ss.Count; i++)
            {
                Point[] ssPts = ss[i].GetPoints();
                bool sameStroke = ssPts.Length == pts.Length;
                int range = 100;
                bool adjusted = false;
                for (int j = 0; sameStroke && j < ssPts.Length; j++)
                {
                    int deltaX = Math.Abs(ssPts[j].X - pts[j].X);
                    int deltaY = Math.Abs(ssPts[j].Y - pts[j].Y);
                    adjusted = adjusted || deltaX + deltaY != 0;
                    if (deltaX > range || deltaY > range)
                    {
                        sameStroke = false;
                        break;
                    }
                }
                if (sameStroke)
                {
                    if(adjusted)
                    {
                        s.SetPoints(pts);
                        s.Move(xAmt, yAmt);
                    }
                }

                if (sameStroke)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Same hit test as slideAt, but against the initial-size layout.
        /// </summary>
        public int normSlideAt(Point p)
        {
            for (int i = 0; i < normalizedSlides.Length; i++)
            {
                if (normalizedSlides[i].Contains(p))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the first displayed slide containing the pixel point, or -1.
        /// </summary>
        public int slideAt(Point p)
        {
            for (int i = 0; i < slides.Length; i++)
            {
                if (slides[i].Contains(p))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns i when the point lies in the gap between slides i and i+1 and within slide i's
        /// height. At a row end, slide i+1 starts the next row further left, so no point qualifies
        /// and only gaps within a row count. Example: with slide 0 ending at x 220 and slide 1
        /// starting at 250, x 221 to 249 gives 0.
        /// </summary>
        private int betweenSlideAt(Point p)
        {
            for (int i = 0; i < slides.Length - 1; i++)
            {
                if (p.Y >= slides[i].Top && p.Y <= slides[i].Bottom &&
                    p.X > slides[i].Right && p.X < slides[i+1].Left)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Uses only the stroke's first point, mapped to pixels; endSlide uses its last point.
        /// </summary>
        public int startSlide(Stroke stroke)
        {
            return slideAt(converter.inkToPixel(stroke.GetPoint(0)));
        }

        public int endSlide(Stroke stroke)
        {
            return slideAt(converter.inkToPixel(stroke.GetPoint(stroke.GetPoints().Length - 1)));
        }

        /// <summary>
        /// Only the offset changes; activeSlides and the view keep the old offset until
        /// updateActiveSlides and updateView run.
        /// </summary>
        public void setSlideOffset(int offset)
        {
            slideOffset = offset;
        }


        /// <summary>
        /// True only if the whole pixel bounding box lies inside a single slide.
        /// </summary>
        public bool inSlide(Stroke s)
        {
            Rectangle bound = converter.inkToPixel(s.GetBoundingBox());

            foreach (Rectangle r in slides)
            {
                 if (r.Contains(bound)) return true;
            }
            return false;
        }

        /// <summary>
        /// Unlike startSlide, this tries each point in order, so a stroke starting in a gap still
        /// maps to the first slide it enters; returns -1 if none.
        /// </summary>
        public int findStartSlide(Stroke s)
        {
            int slideToRet = -1;
            Point[] pts = s.GetPoints();
            foreach (Point p in pts)
            {
                slideToRet = slideAt(converter.inkToPixel(p));
                if (slideToRet != -1) break;
            }
            return slideToRet;
        }

        #endregion

        #region Member Vars
        public InkOverlay InkOverlay
        {
            get { return this.uiOverlay; }
        }
        public Panel SlideLayout
        {
            get { return this.slideLayout; }
            set { slideLayout = value; }
        }

        #endregion
    }
}
