/*
 * Shows every slide as a thumbnail label in a horizontal strip inside a host panel, in the same
 * order as the SlideData slides. Hovering enlarges a thumbnail around its centre. Dragging it
 * sideways reorders the slides, and dragging it far enough up deletes the slide. Two arrow panels
 * and a scroll timer slide the strip one slot at a time, and a reorder timer moves the neighbours
 * into the gap left by a drop. totalslideshift holds the pixels left in the running animation, and
 * most entry points do nothing while it is non-zero. The scroll-wheel methods let ScrollWheelPanel
 * step the selection without the mouse.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.Ink;

namespace ValroRia
{
    class Dock
    {
        /// <summary>
        /// Set by each constructor call, so it points at the most recently built dock;
        /// ScrollWheelPanel reaches the dock only through this field.
        /// </summary>
        public static Dock instance;
        #region drag variables
        /// <summary>
        /// In scrolltimer_Tick, true moves the labels right (dist stays positive). In
        /// reordertimer_Tick, true moves them left (dist is negated). label_MouseUp uses the same
        /// flag for the reorder animation.
        /// </summary>
        private bool leftshift; //direction of the slide shift
        private int slidewidth;
        /// <summary>
        /// Pixels still to move in the current scroll or reorder animation; it counts down to 0,
        /// and each tick moves at most 16 of them.
        /// </summary>
        private int totalslideshift;
        private int slideheight;
        private int slidetop;
        private int slidestartleft;

        private int slidespacing = 4; //spacing between slides
        private int slidewidthbig;
        private int slideheightbig;
        /// <summary>
        /// With the sizes set in the constructor: (150 - 104) / 2 = 23 and (118 - 80) / 2 = 19.
        /// These are the offsets that keep an enlarged label centred on its normal slot.
        /// </summary>
        private int bigshiftx; //growth
        private int bigshifty;
        
        /// <summary>
        /// Position n in this list is slide n in SlideData; label_Paint, getIndexOfLabel and the
        /// moveSlide call all depend on this.
        /// </summary>
        private LinkedList<Label> myslidelabels = new LinkedList<Label>(); //the sildes (thumbnails) in the dock
        private Panel outerpanel; //dock panel

        private Label labeltomove; //slide that will be repositioned
        /// <summary>
        /// True from a press on a label until its release; label_MouseMove drags only while it is
        /// set.
        /// </summary>
        private bool movelabel; //flag slide move is in progress

        private Point startLabelLocation; // initial label location
        private Point startCursorPosition; // initial cursor coordinates

        private Timer scrolltimer = new Timer();

        private Timer reordertimer = new Timer();

        private Panel leftarrowpanel;
        private Panel rightarrowpanel;
        private Color arrowoff = Color.FromArgb(162, 162, 162); //arrow color (silvery?)
        private Color arrowon = Color.LightCyan;
        private Color arrowdown = Color.LightCyan;

        private int arrowwidth = 30;

        /// <summary>
        /// Set in label_MouseUp. When true, the dropped label is reordered to the end, and
        /// reordertimer_Tick removes it and its slide once the animation finishes.
        /// </summary>
        private bool deleteslideatend; //becomes true if dragging irregardless of mouse button, and is released outside the dock
        private RecycleDock rd;
        #endregion
        /// <summary>
        /// Index of the highlighted label, kept in step by setlabelcolors; it is -1 when the label
        /// passed there is not in the list.
        /// </summary>
        private int selectedSlide;
        public Dock(Panel panel)
        {
            // The arrow panels must exist before slidestartleft is computed from
            // leftarrowpanel.Left. newSlideAtEnd(true) also needs SlideData.instance and MakeMode
            // to exist already.
            instance = this;
            Color arrowcolor = arrowoff;
            leftarrowpanel = makepanel(arrowwidth, arrowcolor,panel.Height-105,5);
            rightarrowpanel = makepanel(arrowwidth, arrowcolor, panel.Height-105, panel.Width-arrowwidth-5);
            leftarrowpanel.MouseLeave += new EventHandler(leftarrowpanel_MouseLeave);
            leftarrowpanel.MouseEnter += new EventHandler(leftarrowpanel_MouseEnter);
            rightarrowpanel.MouseLeave += new EventHandler(rightarrowpanel_MouseLeave);
            rightarrowpanel.MouseEnter += new EventHandler(rightarrowpanel_MouseEnter);
            leftarrowpanel.BackgroundImage = ValroRia.Resource1.ArrowL;
            leftarrowpanel.BackgroundImageLayout = ImageLayout.Center;
            rightarrowpanel.BackgroundImage = ValroRia.Resource1.ArrowR;
            rightarrowpanel.BackgroundImageLayout = ImageLayout.Center;
            outerpanel = panel;
            panel.Controls.Add(leftarrowpanel);
            panel.Controls.Add(rightarrowpanel);
            slideheight = 80;
            // (int)(1.3 * 80) = 104 px wide, so one slot with spacing takes 104 + 4 = 108 px.
            slidewidth = (int)(1.3 * slideheight);
            slideheightbig = 118;
            slidewidthbig = 150;
            bigshiftx = (slidewidthbig - slidewidth) / 2;
            bigshifty = (slideheightbig - slideheight) / 2;
            // 80 + 15 puts the label top 95 px above the panel bottom, the same offset
            // resizeWindow uses.
            slidetop = panel.Height - (slideheight + 15);
            slidespacing = 4;
            // The first slot starts just right of the left arrow: 5 + 30 + 4 = 39 with the values
            // above.
            slidestartleft = leftarrowpanel.Left+arrowwidth+slidespacing;
            // newSlideAtEnd may enable scrolltimer, but the next lines disable it again and only
            // then attach its Tick handler.
            newSlideAtEnd(true);
            scrolltimer.Interval = 30;
            scrolltimer.Enabled = false;
            scrolltimer.Tick += new EventHandler(scrolltimer_Tick);
            reordertimer.Interval = 30;
            reordertimer.Enabled = false;
            reordertimer.Tick += new EventHandler(reordertimer_Tick);
        }
        public void registerRecycleDock(RecycleDock rd)
        {
            this.rd = rd;
        }
        public void reloadSlides()
        {
           
            // The count is read once, because RemoveFirst shrinks the list on each pass. Each
            // label leaves the panel before it is disposed.
            int dist = myslidelabels.Count;
            for (int j = 0; j < dist; j++)
            {
                Label temp = myslidelabels.First.Value;
                outerpanel.Controls.Remove(temp);
                temp.Dispose();
                myslidelabels.RemoveFirst();
            }
            for (int j = 0; j < SlideData.instance.getSlideCount(); j++)
                newSlideAtEnd(false);
            setlabelcolors(myslidelabels.First.Value);
        }
        public static Dock getInstance()
        {
            return instance;
        }
        public void refreshInk()
        {
            foreach (Label l in myslidelabels)
            {
                // Invalidating a label makes label_Paint redraw its slide's ink.
                l.Invalidate();
            }
        }
        public void resizeWindow(Panel container)
        {
            leftarrowpanel.Top = container.Height - 105;
            rightarrowpanel.Top = container.Height - 105;
            rightarrowpanel.Left = container.Width - arrowwidth - 5;
            // 95 matches slideheight + 15 from the constructor; every label goes back to its
            // normal top.
            slidetop = container.Height - 95;
            foreach (Label l in myslidelabels)
                l.Top = container.Height - 95;
        }

        #region events
        void reordertimer_Tick(object sender, EventArgs e)
        {
            // Moves 16 px per tick, and the last tick moves only what is left: one 108 px slot
            // takes six ticks of 16 and one of 12.
            int dist = 16;
            if (totalslideshift <= dist)
                dist = totalslideshift;
            totalslideshift -= Math.Abs(dist);
            if(leftshift)
                dist *= -1;

            bool shift = false;
            int j = 0;
            foreach (Label l in myslidelabels)
            {
                // Only labels from firstIndexToShift to lastIndexToShift, inclusive, move;
                // label_MouseUp sets this range to the slots the dropped label passed over.
                if (j == firstIndexToShift)
                    shift = true;
                if (shift)
                    l.Left += dist;
                if (j == lastIndexToShift)
                    shift = false;
                j++;
            }
            if (totalslideshift == 0)
            {
                // The deleted label was reordered to the end and its slide moved to the last
                // index, so both ends are trimmed here. The recycle dock is then told about the
                // slide.
                if (deleteslideatend)
                {
                    myslidelabels.Last.Value.Dispose();
                    myslidelabels.RemoveLast();
                    SlideData.instance.deleteSlide(SlideData.instance.getSlideCount() - 1);
                    rd.newSlideAtEnd();
                }
                reordertimer.Enabled = false;
            }
        }
        void scrolltimer_Tick(object sender, EventArgs e)
        {
            // The cursor conversion below needs the active form's location, so nothing moves while
            // the application is not in front.
            if (Form.ActiveForm == null)
                return;
            int dist=16; //how fast, ie 2*16 px per second
            if (totalslideshift <= dist)
                dist = totalslideshift;
            totalslideshift -= Math.Abs(dist);
            // The dragged label does not scroll with the strip; midshiftamount records how far the
            // strip moved under it, so label_MouseUp can compare positions in strip terms.
            if (!leftshift)
                dist *= -1;
            
            foreach (Label l in myslidelabels)
            {
                if (l != labeltomove)
                    l.Left += dist;
                else
                    midshiftamount += dist;

            }
            
            if (totalslideshift == 0)
            {
                Point cursorpos = Cursor.Position;
                // Converts screen coordinates to panel coordinates by subtracting the form and
                // panel offsets, so the result can be compared with the arrow panel bounds.
                Point cursor = new Point(cursorpos.X - Form.ActiveForm.Location.X - outerpanel.Left, Cursor.Position.Y - Form.ActiveForm.Location.Y - outerpanel.Top);
                if (pointinpanel(cursor, leftarrowpanel) || pointinpanel(cursor, rightarrowpanel) ||
                    (labeltomove != null && labeltomove.Left >= rightarrowpanel.Left - 50) || (labeltomove != null && labeltomove.Left <= leftarrowpanel.Left - 50))
                {
                    // Another slot is queued only while slides stay hidden on the side being
                    // revealed; otherwise the timer stops once the current slot is finished.
                    if ((!leftshift && myslidelabels.Last.Value.Left + slidespacing + slidewidth >= rightarrowpanel.Left)
                        || (leftshift && myslidelabels.First.Value.Left < slidestartleft))
                    {
                        totalslideshift = slidespacing + slidewidth;
                    }
                    else
                    {
                        scrolltimer.Enabled = false;
                    }
                }
                else
                    scrolltimer.Enabled = false;
                
            }
        }

        private bool pointinpanel(Point point, Panel panel)//checks if a point is inside a panel
        {
            // Edges count as inside.
            return point.X >= panel.Left && point.X <= panel.Left + panel.Width && point.Y >= panel.Top && point.Y <= panel.Top + panel.Height;
        }

        void label_MouseDown(object sender, MouseEventArgs e)
        {
            // Presses are ignored while an animation runs, so the label positions read below are
            // settled.
            if (totalslideshift > 0)
                return;
           
            Label l = (Label)sender;
            // The pressed label stays on top while it is dragged over the others.
            foreach (Label temp in myslidelabels)
                if (temp != l) //if the label is not l
                    temp.SendToBack();
            
            setlabelcolors(l);
            labeltomove = l;
            startLabelLocation = l.Location;
            // The label is enlarged under the cursor, so adding the grow offsets stores its
            // normal-size slot position.
            startLabelLocation.X += bigshiftx;
            startLabelLocation.Y += bigshifty;
            startCursorPosition = Cursor.Position;
            movelabel = true;
            MakeMode.getInstance().SendToBack();
        }

        private int getIndexOfLabel(Label indexlabel)
        {
            // Walks the list by reference; returns -1 when the label is not in it.
            int sum = 0;
            foreach (Label l in myslidelabels)
            {
                if (l == indexlabel) //pointer equality
                    return sum;
                sum += 1;
            }
            return -1;
        }
        public Label getLabelOfIndex(int index)
        {
            foreach (Label l in myslidelabels)
            {
                if (index == 0) //if at the index
                    return l;
                // Returns null when the index is past the end, and also when it is negative,
                // because it never reaches 0.
                index--;
            }
            return null;
        }

        void label_MouseUp(object sender, MouseEventArgs e)
        {
            // A release that did not start with a press on a label does nothing.
            if (!movelabel)
                return;
            movelabel = false;
            // A scroll step interrupted by the release is finished at once by jumping the
            // remaining pixels, in the same direction the scroll timer would have used.
            if (totalslideshift != 0)
            {
                scrolltimer.Enabled = false;
                if (leftshift)
                {
                    foreach (Label l in myslidelabels)
                        if (l != labeltomove)
                            l.Left += totalslideshift;
                }
                else
                {
                    foreach (Label l in myslidelabels)
                        if (l != labeltomove)
                            l.Left -= totalslideshift;
                    
                }
                totalslideshift = 0;
            }
            ((Label)sender).Top -= bigshifty;
            // Index before reordering; it is also the SlideData index of the dragged slide.
            int originaldragindex = getIndexOfLabel(labeltomove);
            // The label counts as deleted when its top is at least 250 px above the panel bottom;
            // a resting label is about 95 px above it.
            if ((outerpanel.Height - ((Label)sender).Top) >= 250)
            {
                outerpanel.Controls.Remove((Label)sender);
                // The label is placed 1 px right of the last slot, so the reorder below finds no
                // label to its right and appends it to the end.
                if ((Label)sender == myslidelabels.Last.Value)
                    ((Label)sender).Left = startLabelLocation.X + 1;
                else
                    ((Label)sender).Left = myslidelabels.Last.Value.Left + 1;
                deleteslideatend = true;
            }
            else
                deleteslideatend = false;

            if (deleteslideatend)
            {
                // After a delete, the slide to the left is shown; if the first slide was deleted,
                // the second one is shown instead.
                if (originaldragindex > 0)
                {
                    MakeMode.getInstance().loadSlide(originaldragindex - 1);
                    setlabelcolors(getLabelOfIndex(originaldragindex - 1));
                }
                else
                {
                    if (myslidelabels.Count > 1)
            {
                        MakeMode.getInstance().loadSlide(1);
                        setlabelcolors(getLabelOfIndex(1));
            }
                    else
            {
                        // Deleting the only slide rebuilds the dock from nothing: the data slide
                        // is removed and a fresh empty slide is created and loaded.
                        myslidelabels.Clear();
                        SlideData.instance.deleteSlide(0);
                        rd.reloadSlides();
                        newSlideAtEnd(true);
                        MakeMode.getInstance().loadSlide(0);
                        outerpanel.Refresh();
                        return;
                    }
                }
            }
            else //if unchanged
            {
                MakeMode.getInstance().loadSlide(originaldragindex);
                setlabelcolors(labeltomove);
            }

            outerpanel.Invalidate();
            // The new position is before the first other label whose Left is at or right of the
            // dropped label's Left; if there is none, it goes to the end.
            Label labelright = null;
            foreach (Label l in myslidelabels)
                if (l != labeltomove && labeltomove.Left <= l.Left)
                {
                    labelright = l;
                    break;
                }
            
            //switch the order of the slides in the run-time order/dock
            myslidelabels.Remove(labeltomove);
            if (labelright == null)
                myslidelabels.AddLast(labeltomove);
            else
                myslidelabels.AddBefore(myslidelabels.Find(labelright), labeltomove);
            
            int newindextoload = getIndexOfLabel(labeltomove);
            startLabelLocation.Y -= bigshifty;
            labeltomove.Top = startLabelLocation.Y;
            // Dropped back into its own slot: the label is snapped to the slot, minus bigshiftx
            // because it is still enlarged under the cursor, and no animation runs.
            if (newindextoload == originaldragindex && !deleteslideatend)
            {
                if (newindextoload == 0)
                    labeltomove.Left = slidestartleft - bigshiftx;
                else
                    labeltomove.Left = getLabelOfIndex(newindextoload - 1).Left + slidewidth + slidespacing - bigshiftx;
                midshiftamount = 0;
                labeltomove = null;
                return;
            }
            else
            {
                SlideData.instance.moveSlide(originaldragindex, newindextoload);
                
                // Compares the drop position with the start slot, adjusted for any scroll during
                // the drag, to decide which way the neighbours must move.
                if (labeltomove.Left <= startLabelLocation.X + midshiftamount)
                    leftshift = false;
                else
                    leftshift = true;
                firstIndexToShift = -1;
                lastIndexToShift = -1;
                // Example, dragging index 1 to index 3: the label takes the x of the label now at
                // index 2, and labels 1 to 2 slide left by one slot. Dragging 3 to 1 takes the x
                // at index 2, and labels 2 to 3 slide right.
                if (leftshift)
                {
                    labeltomove.Left = getLabelOfIndex(newindextoload - 1).Left;
                    firstIndexToShift = originaldragindex;
                    lastIndexToShift = newindextoload - 1;
                }
                else
                {
                    labeltomove.Left = getLabelOfIndex(newindextoload + 1).Left;
                    firstIndexToShift = newindextoload + 1;
                    lastIndexToShift = originaldragindex;
                }

                if (!deleteslideatend)
                {
                    MakeMode.getInstance().loadSlide(newindextoload);
                    setlabelcolors(labeltomove);
                }
                else if (originaldragindex == 0)
                {
                    // The next slide, loaded above at index 1, is at index 0 now the deleted one
                    // has moved to the end.
                    MakeMode.getInstance().loadSlide(0);
                    setlabelcolors(getLabelOfIndex(0));
                }
                // The gap closes by one slot; reordertimer_Tick does the moving and, for a delete,
                // the final removal.
                totalslideshift = slidewidth + slidespacing;
                reordertimer.Enabled = true;
            }
            // Cleared so the next drag starts with no leftover scroll offset.
            midshiftamount = 0;
            labeltomove = null;
            outerpanel.Invalidate();
            ((Label)sender).Left -= bigshiftx;
        }
        private void rightarrowpanel_MouseLeave(object sender, EventArgs e)
        {
            Panel p = (Panel)sender;
            // The normal right-arrow image is restored; the highlighted one is set in
            // rightarrowpanel_MouseEnter.
            p.BackColor = arrowoff;
            p.BackgroundImage = ValroRia.Resource1.ArrowR;
        }

        private void leftarrowpanel_MouseLeave(object sender, EventArgs e)
        {
            Panel p = (Panel)sender;
            // The normal left-arrow image is restored; the highlighted one is set in
            // leftarrowpanel_MouseEnter.
            p.BackColor = arrowoff;
            p.BackgroundImage = ValroRia.Resource1.ArrowL;
        }
        #endregion


        //EVENTS
        private void label_MouseLeave(object sender, EventArgs e)
        {
            Label l = (Label)sender;
            l.SendToBack();
            // Shrinks only an enlarged label, moving it back by the grow offsets so it stays
            // centred; repeated leaves do not shift it further.
            if (l.Width != slidewidth)
            {
                l.Left += (bigshiftx);
                l.Top += bigshifty;
                l.Width = slidewidth;
                l.Height = slideheight; 
                
            }
        }

        private void label_MouseEnter(object sender, EventArgs e)
        {
            Label l = (Label)sender;
            
            l.BringToFront();
            // The arrows are raised above the enlarged label so it cannot cover them.
            leftarrowpanel.BringToFront();
            rightarrowpanel.BringToFront();
            // Grows by 46 x 38 px and moves up and left by 23 x 19, so the label grows around its
            // centre.
            if (l.Width != slidewidthbig)
            {
                l.Width = slidewidthbig;
                l.Height = slideheightbig;
                l.Left -= (bigshiftx);
                l.Top -= bigshifty;
            }
        }
        public void scrollWheelSelect(bool moveright)
        {
            // Acts only between scrollWheelMode(true) and scrollWheelMode(false), and never during
            // an animation.
            if (!inscrollwheelmode)
                return;
            if (totalslideshift != 0)
                return;
            // The old label is shrunk unless the step would be clamped at either end, in which
            // case the same label stays selected and enlarged.
            if (selectedSlide >= 0 && selectedSlide < myslidelabels.Count) //a valid index
                if (selectedSlide != 0 || moveright) //not the farthest down and left
                    if (selectedSlide != myslidelabels.Count - 1 || !moveright) //not the farthest down and right
                        label_MouseLeave(getLabelOfIndex(selectedSlide), null); //undo the highlight from the last point
            if (moveright)
            {
                //this is the equivalent to moving the other direction because the ordering of the slides shift on screen
                selectedSlide+=1; //move through the slides
                // Clamped to the last slide. When the new selection is off-screen, the whole strip
                // moves one 108 px slot left.
                if (selectedSlide>myslidelabels.Count-1)
                    selectedSlide = myslidelabels.Count - 1;
                if (outOfRange(getLabelOfIndex(selectedSlide)))
                {
                    foreach (Label l in myslidelabels)
                        l.Left -= (slidewidth + slidespacing);
                }
            }
            else
            {
                //this is the equivalent to moving the other direction because the ordering of the slides shift on screen
                selectedSlide-=1; //moves through the slides
                // Clamped to the first slide. When the new selection is off-screen, the whole
                // strip moves one slot right.
                if (selectedSlide < 0)
                    selectedSlide = 0;
                if (outOfRange(getLabelOfIndex(selectedSlide)))
                {
                    foreach (Label l in myslidelabels)
                        l.Left += (slidewidth + slidespacing);
                }
            }
            //highlight the next slide
           setlabelcolors(getLabelOfIndex(selectedSlide)); 
            label_MouseEnter(getLabelOfIndex(selectedSlide), null);
            
        }
        private bool outOfRange(Label lbl)
        {
            // An enlarged label is measured at its normal-size slot by adding back bigshiftx.
            int lbpos = lbl.Left;
            if (lbl.Width > slidewidth)
                lbpos += bigshiftx;
            // Off-screen means left of the first slot, or with its right edge plus spacing past
            // the right arrow.
            return lbpos < slidestartleft || lbpos + slidespacing + slidewidth > rightarrowpanel.Left;
        }
       
        public void scrollWheelMode(bool enter)
        {
            if (enter)
            {
                // When the remembered selection is scrolled away, the first label at or right of
                // the first slot is selected instead. If no label qualifies, wheel mode stays off.
                if (outOfRange(getLabelOfIndex(selectedSlide)))
                { //find the first available on-panel slide
                    Label firstvis = null;
                    foreach (Label l in myslidelabels)
                        if (l.Left >= slidestartleft)
                        {
                            firstvis = l;
                            break;
                        }
                    if (firstvis != null)
                    {
                        setlabelcolors(firstvis);
                        label_MouseEnter(firstvis, null);
                        inscrollwheelmode = true;
                    }
                }
                else
                {
                    setlabelcolors(getLabelOfIndex(selectedSlide));
                    label_MouseEnter(getLabelOfIndex(selectedSlide), null);
                    inscrollwheelmode = true;
                }
            }
            else
            {
                // Leaving wheel mode shrinks every label and loads the selected slide into the
                // editor.
                inscrollwheelmode = false;
                foreach (Label l in myslidelabels)
                    label_MouseLeave(l, null);
                setlabelcolors(getLabelOfIndex(selectedSlide));
                if (selectedSlide >= 0 && selectedSlide < myslidelabels.Count)
                    MakeMode.getInstance().loadSlide(selectedSlide);
            }
        }
        private void label_Paint(object sender, PaintEventArgs e)
        {
            Renderer renderer = new Renderer();
            int i = 0;
            foreach (Label l in myslidelabels)
            {
                // The label's list position gives the index of the slide whose ink it draws.
                if (l == (Label)sender)
                    break;
                i++;
            }
            Ink copy = SlideData.instance.getSlide(i).slideInk.ink;
            // Ink is scaled from an 800 x 600 area to the label size: about 0.13 x 0.133 for a 104
            // x 80 thumbnail, and 0.1875 x 0.197 when enlarged.
            float scaleX = ((float)((Label)sender).Width) / (float)800;
            float scaleY = ((float)((Label)sender).Height) / (float)600;
            renderer.Scale(scaleX, scaleY);
            renderer.Draw(e.Graphics, copy.Strokes);
        }

        private void label_MouseMove(object sender, MouseEventArgs e)
        {
            if (movelabel)
            {
                // The label follows the cursor's offset from where the press happened, drawn at
                // its enlarged position.
                labeltomove.Left = (startLabelLocation.X + (Cursor.Position.X - startCursorPosition.X)) - bigshiftx;
                labeltomove.Top = (startLabelLocation.Y + (Cursor.Position.Y - startCursorPosition.Y)) - bigshifty;
                // Reaching the right arrow starts a one-slot scroll, only when slides are hidden
                // past the right edge and the dragged label is not itself the last one.
                if (labeltomove.Left + labeltomove.Width >= rightarrowpanel.Left && totalslideshift == 0 
                    && myslidelabels.Last.Value.Left + slidewidth > rightarrowpanel.Left && myslidelabels.Last.Value != labeltomove)
                {
                    leftshift = false;
                    totalslideshift = slidewidth + slidespacing;
                    scrolltimer.Enabled = true;
                }
                // The same rule on the left: the scroll starts only when the first label is
                // scrolled out and is not the one being dragged.
                if (labeltomove.Left <= leftarrowpanel.Left + leftarrowpanel.Width && totalslideshift == 0 
                    && myslidelabels.First.Value.Left < slidestartleft && myslidelabels.First.Value != labeltomove)
                {
                    leftshift = true;
                    totalslideshift = slidewidth + slidespacing;
                    scrolltimer.Enabled = true;
                }
            }
        }
        /// <summary>
        /// Inclusive label index range moved by reordertimer_Tick.
        /// </summary>
        int firstIndexToShift = -1;
        int lastIndexToShift = -1;
        /// <summary>
        /// Pixels the strip scrolled under the dragged label during the current drag; reset after
        /// every release.
        /// </summary>
        int midshiftamount = 0;
        public void shifttovisible(int index)
        {
           // An off-screen label is brought to the first slot by moving the whole strip left by
           // index slots; for example, index 5 moves it 5 * 108 = 540 px.
           if (outOfRange(getLabelOfIndex(index)))
            {
                int shiftamount = slidewidth + slidespacing;
                foreach (Label l in myslidelabels)
                    l.Left -= (shiftamount * index);
            }
        }
        public void setlabelcolors(Label highlight) //color the dock to indicate selection
        {
            // Also records the selection; a label not in the list gives -1 and every label turns
            // gray.
            selectedSlide = getIndexOfLabel(highlight);//sets the slide number
            Color light = Color.White;
            Color dark = Color.Gray;
            foreach (Label l in myslidelabels)
                if (l == highlight)
                    l.BackColor = light;
                else
                    l.BackColor = dark;
        }
        /// <summary>
        /// Only width, position and colour are set here; the arrow height comes from whatever the
        /// Panel has by default.
        /// </summary>
        private Panel makepanel(int arrowwidth, Color arrowcolor,int top,int left)
        {
            
            Panel arrow = new Panel();
            arrow.Width = arrowwidth;
            arrow.Top = top;
            arrow.Left = left;
            arrow.BackColor = arrowcolor;
            return arrow;
        }

        private void leftarrowpanel_MouseEnter(object sender, EventArgs e)
        {
            Panel p = (Panel)sender;
            p.BackColor = arrowon;
            p.BackgroundImage = ValroRia.Resource1.ArrowL2;
            // No scroll starts when the first label already sits in the first slot; otherwise
            // scrolltimer repeats slots while the cursor stays on the arrow.
            if (totalslideshift > 0 || myslidelabels.First.Value.Left == slidestartleft)
                return;
            if (!scrolltimer.Enabled)
            {
                leftshift = true;
                totalslideshift = slidewidth + slidespacing;
                scrolltimer.Enabled = true;
            }
        }

        private void rightarrowpanel_MouseEnter(object sender, EventArgs e)
        {
            Panel p = (Panel)sender;
            p.BackColor = arrowon;
            p.BackgroundImage = ValroRia.Resource1.ArrowR2;
            // No scroll starts when the last label already fits left of the right arrow.
            if (totalslideshift > 0 || myslidelabels.Last.Value.Left + slidespacing + slidewidth < rightarrowpanel.Left)
                return;
            if (!scrolltimer.Enabled)
            {
                leftshift = false;
                totalslideshift = slidewidth + slidespacing;
                scrolltimer.Enabled = true;
            }
        }
        public void newSlideAtEnd(bool createdinmakemode)
        {
            // New labels are refused mid-animation, so the placement from the last label's Left is
            // not read while it is moving.
            if (totalslideshift != 0)
                return;
            // True adds a SlideData slide and loads it; false only builds a label for a slide that
            // already exists, as reloadSlides does.
            if (createdinmakemode)
            {
                SlideData.instance.newSlide(SlideData.instance.getSlideCount());
                MakeMode.getInstance().loadSlide(SlideData.instance.getSlideCount() - 1);
            }

            Label newslide = new Label();
            newslide.BackColor = Color.White;
            newslide.Height = slideheight;
            newslide.Width = slidewidth;
            // A new label goes one slot right of the last label, or in the first slot when the
            // strip is empty.
            newslide.Name = "bornat " + myslidelabels.Count;

            if (myslidelabels.Count > 0)
            {
                newslide.Left = myslidelabels.Last.Value.Left + slidespacing + slidewidth;
            }
            else
            {
                newslide.Left = slidestartleft;
            }
            newslide.Top = slidetop;
            newslide.BorderStyle = BorderStyle.FixedSingle;
            newslide.MouseEnter += new EventHandler(label_MouseEnter);
            newslide.MouseLeave += new EventHandler(label_MouseLeave);
            newslide.MouseDown += new MouseEventHandler(label_MouseDown);
            newslide.MouseUp += new MouseEventHandler(label_MouseUp);
            newslide.MouseMove += new MouseEventHandler(label_MouseMove);
            newslide.Paint += new PaintEventHandler(label_Paint);

            myslidelabels.AddLast(newslide);
            outerpanel.Controls.Add(newslide);
            newslide.BringToFront();
            leftarrowpanel.BringToFront();
            rightarrowpanel.BringToFront();

            setlabelcolors(newslide);

            // The scroll adds one slot for each step from the last label's Left down to one slot
            // left of the right arrow. For example, with the arrow at 800 and the last label at
            // 900, 900 and 792 both qualify, so the strip scrolls 216 px left.
            if (createdinmakemode || undeleted)
            {
                //scroll the dock so the new slide is visible
                undeleted = false;
                leftshift = false;
                totalslideshift = 0;
                int step = slidespacing + slidewidth;
                for (int left = myslidelabels.Last.Value.Left; left >= rightarrowpanel.Left - step; left -= step)
                    totalslideshift += step;
                scrolltimer.Enabled = true;
            }
        }

        bool inscrollwheelmode = false;
        /// <summary>
        /// Read once by the next newSlideAtEnd call, which then scrolls to the new slide and clears
        /// the flag.
        /// </summary>
        public bool undeleted;
    }
}
