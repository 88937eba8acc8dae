/*
 * Shows a recycle bin control whose click toggles a scrolling column of thumbnail labels, one for
 * each slide in SlideData.instance.recycler, with each thumbnail painted from the slide's ink.
 * Hovering the up or down arrow starts scrolltimer, which slides the column one slot at a time.
 * Dragging a thumbnail and dropping it reorders the recycler in the same way, and reordertimer
 * animates the labels that make room. Dropping near the bottom of the panel restores the slide to
 * the slide dock and opens it. Both timers share totalslideshift and upshift, and a nonzero shift
 * blocks new drags and new scroll starts.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace ValroRia
{
    class RecycleDock
    {
        /// <summary>
        /// The position of a label in this list is its slide's index in the recycler; painting and
        /// moving depend on that match.
        /// </summary>
        private LinkedList<Label> myslidelabels = new LinkedList<Label>();
        /// <summary>
        /// Holds the most recently constructed dock, which getInstance returns.
        /// </summary>
        private static RecycleDock instance;
        private Panel outerpanel;
        private Label recycleLabel;
        private Timer reordertimer = new Timer();
        private Timer scrolltimer = new Timer();
        private Label uparrowlabel, downarrowlabel;
        /// <summary>
        /// Means opposite directions for the two timers: during a scroll, true moves labels down;
        /// during a reorder, true moves labels up.
        /// </summary>
        private bool upshift;
        /// <summary>
        /// Pixels left in the current animation; one slot is slideheight plus slidespacing, 64
        /// pixels.
        /// </summary>
        private int totalslideshift;
        private int slidespacing = 4; //4
        private int slidewidth, slideleft;
        private int slideheight;
        private int slidestarttop;
        private Label labeltomove;
        private bool movelabel;
        private Point startLabelLocation;
        private Point startCursorPosition;
        /// <summary>
        /// Inclusive range of list positions that reordertimer shifts.
        /// </summary>
        private int firstIndexToShift = -1;
        private int lastIndexToShift = -1;
        /// <summary>
        /// Set when a label is dropped near the bottom, so that the reorder's last tick restores
        /// that slide.
        /// </summary>
        private bool deleteslideatend = false;
        private Color arrowoff = Color.FromArgb(162, 162, 162);
        private Color arrowon = Color.LightCyan;
        private Dock dock = null;
        private bool isvisible;

        public RecycleDock(Panel panel, Dock dock)
        {
            instance = this;
            outerpanel = panel;
            this.dock = dock;
            slideheight = 60;
            // A 60-pixel height gives a 78-pixel width.
            slidewidth = (int)(1.3 * (double)slideheight);
            slidespacing = 4;
            slideleft = slidespacing;

            recycleLabel = new Label();
            recycleLabel.Height = 40;
            recycleLabel.Width = 106;
            recycleLabel.Top = 30;
            recycleLabel.Left = 4;
            recycleLabel.ForeColor = Color.White;
            recycleLabel.BackColor = Color.Green;
            recycleLabel.BorderStyle = BorderStyle.FixedSingle;
            recycleLabel.Image = Resource1.Trash;
            recycleLabel.ImageAlign = ContentAlignment.MiddleLeft;
            recycleLabel.Text = "Recycle Bin";
            recycleLabel.TextAlign = ContentAlignment.MiddleRight;
            recycleLabel.MouseClick += new MouseEventHandler(recycleLabel_MouseClick);
            outerpanel.Controls.Add(recycleLabel);

            uparrowlabel = new Label();
            uparrowlabel.Left = recycleLabel.Left;
            uparrowlabel.Top = recycleLabel.Top + recycleLabel.Height;
            uparrowlabel.Width = recycleLabel.Width;
            uparrowlabel.Height = 16;
            uparrowlabel.BackColor = arrowoff;
            uparrowlabel.Image = Resource1.ArrowU;
            uparrowlabel.ImageAlign = ContentAlignment.MiddleCenter;
            uparrowlabel.MouseEnter += new EventHandler(uparrowlabel_MouseEnter);
            uparrowlabel.MouseLeave += new EventHandler(uparrowlabel_MouseLeave);
            outerpanel.Controls.Add(uparrowlabel);

            downarrowlabel = new Label();
            downarrowlabel.Left = recycleLabel.Left;
            // Leaves room for exactly three slots: 70 + 16 + 16 + 180 puts the down arrow at 282.
            downarrowlabel.Top = uparrowlabel.Top + uparrowlabel.Height + 4 * slidespacing + 3 * slideheight;
            downarrowlabel.Width = recycleLabel.Width;
            downarrowlabel.Height = uparrowlabel.Height;
            downarrowlabel.BackColor = arrowoff;
            downarrowlabel.Image = Resource1.ArrowD;
            downarrowlabel.ImageAlign = ContentAlignment.MiddleCenter;
            downarrowlabel.MouseEnter += new EventHandler(downarrowlabel_MouseEnter);
            downarrowlabel.MouseLeave += new EventHandler(downarrowlabel_MouseLeave);
            outerpanel.Controls.Add(downarrowlabel);

            // 70 + 16 + 4 makes the first slot start at 90.
            slidestarttop = uparrowlabel.Top + uparrowlabel.Height + slidespacing;

            reordertimer.Interval = 30;
            reordertimer.Enabled = false;
            reordertimer.Tick += new EventHandler(reordertimer_Tick);

            scrolltimer.Interval = 30;
            scrolltimer.Enabled = false;
            scrolltimer.Tick += new EventHandler(scrolltimer_Tick);

            setxcoord(slidespacing);
            // isvisible is still false here, so the bin starts with its thumbnails and arrows
            // hidden.
            setVisible(isvisible);
        }

        void downarrowlabel_MouseLeave(object sender, EventArgs e)
        {
            ((Label)sender).BackColor = arrowoff;
            ((Label)sender).Image = Resource1.ArrowD;
        }

        void downarrowlabel_MouseEnter(object sender, EventArgs e)
        {
            ((Label)sender).BackColor = arrowon;
            ((Label)sender).Image = Resource1.ArrowD2;

            // Does nothing when there are no labels, a shift is running, or the last label already
            // fits above the arrow; otherwise it scrolls one slot.
            if (myslidelabels.Count == 0 || totalslideshift > 0 || ((myslidelabels.Last.Value.Top + slidespacing + slideheight <= downarrowlabel.Top))) { return; }
            if (!scrolltimer.Enabled)
            {
                upshift = false;
                totalslideshift = slideheight + slidespacing;
                scrolltimer.Enabled = true;
            }
        }

        void uparrowlabel_MouseLeave(object sender, EventArgs e)
        {
            ((Label)sender).BackColor = arrowoff;
            ((Label)sender).Image = Resource1.ArrowU;
        }

        void uparrowlabel_MouseEnter(object sender, EventArgs e)
        {
            ((Label)sender).BackColor = arrowon;
            ((Label)sender).Image = Resource1.ArrowU2;

            // Does nothing once the first label is back at the first slot.
            if (myslidelabels.Count == 0 || totalslideshift > 0 || myslidelabels.First.Value.Top == slidestarttop) { return; }
            if (!scrolltimer.Enabled)
            {
                upshift = true;
                totalslideshift = slideheight + slidespacing;
                scrolltimer.Enabled = true;
            }
        }


        void scrolltimer_Tick(object sender, EventArgs e)
        {
            // Pauses while the application has no active form.
            if (Form.ActiveForm == null) { return; }
            int speed = 8;
            
            // At 8 pixels per 30 ms tick, a 64-pixel slot takes 8 ticks.
            if (totalslideshift <= speed)
            {
                speed = totalslideshift;
            }

            totalslideshift -= Math.Abs(speed);
            // The up arrow moves labels down to reveal earlier slides; the down arrow moves them
            // up.
            if (!upshift) { speed *= -1; }

            foreach (Label lbl in myslidelabels)
            {
                lbl.Top += speed;
                if (inVisibleRange(lbl)) { lbl.Visible = true; }
                else { lbl.Visible = false; }
            }

            if (totalslideshift == 0)
            {
                scrolltimer.Enabled = false;
                Point cursor = Cursor.Position;
                // Converts the screen cursor into panel coordinates using the form location, the
                // panel offset and a fixed 23-pixel offset.
                Point coord = new Point(cursor.X - Form.ActiveForm.Location.X - outerpanel.Left, Cursor.Position.Y - Form.ActiveForm.Location.Y - outerpanel.Top - 23);
                // While the cursor still rests on an arrow, another slot is scrolled unless the
                // column has reached that end.
                if (pointinlabel(coord, uparrowlabel) || pointinlabel(coord, downarrowlabel))
                {
                    if ((upshift && myslidelabels.First.Value.Top == slidestarttop) || (!upshift && (myslidelabels.Last.Value.Top + slidespacing + slideheight <= downarrowlabel.Top))) { return; }
                    totalslideshift = slideheight + slidespacing;
                    scrolltimer.Enabled = true;
                }
            }
        }

        private static bool pointinlabel(Point point, Label lbl)
        {
            // Both edges count as inside.
            if (point.X < lbl.Left || point.X > lbl.Left + lbl.Width) { return false; }
            return (point.Y >= lbl.Top && point.Y <= lbl.Top + lbl.Height);
        }

        public void setxcoord(int xcoord)
        {
            recycleLabel.Left = xcoord;
            // Centers the thumbnails under the bin label: (106 - 78) / 2 = 14, so an xcoord of 4
            // gives 18.
            slideleft = (int)((recycleLabel.Width - slidewidth) / 2d + xcoord);
            uparrowlabel.Left = recycleLabel.Left;
            downarrowlabel.Left = recycleLabel.Left;
            foreach (Label lbl in myslidelabels)
            {
                lbl.Left = slideleft;
            }
        }

        public int getWidth()
        {
            return recycleLabel.Width;
        }

        private bool inVisibleRange(Label lbl)
        {
            // A label counts as in range only if its whole slot lies between the first slot and
            // the down arrow. With start 90 and arrow 282, tops 90, 154 and 218 pass and 282
            // fails.
            return (lbl.Top >= slidestarttop && lbl.Top + slideheight + slidespacing <= downarrowlabel.Top) ? true : false;
        }

        private void recycleLabel_MouseClick(object sender, MouseEventArgs e)
        {
            setVisible(!isvisible);
        }

        public void setVisible(bool v)
        {
            // The flag follows every call, so a bin shown from outside hides on the next click.
            isvisible = v;
            foreach (Label lbl in myslidelabels)
            {
                // Labels outside the range stay hidden even while the bin is shown.
                lbl.Visible = inVisibleRange(lbl) ? v : false;
            }
            uparrowlabel.Visible = v;
            downarrowlabel.Visible = v;
        }

        public void reloadSlides()
        {
            // Disposes every label and rebuilds one per recycler entry, which restores the
            // label-to-index match after the data changes.
            int limit = myslidelabels.Count;
            for (int i = 0; i < limit; i++)
            {
                Label lbl = myslidelabels.First.Value;
                outerpanel.Controls.Remove(lbl);
                lbl.Dispose();
                myslidelabels.RemoveFirst();
            }
            for (int i = 0; i < SlideData.instance.recycler.Count; i++)
            {
                newSlideAtEnd();
            }
        }

        public static RecycleDock getInstance()
        {
            return instance;
        }

        /// <summary>
        /// Restacking from the new start top also drops any scroll offset; the arrows keep their
        /// places.
        /// </summary>
        public void resizeWindow(Panel container)
        {
            // The labels are stacked one slot apart from the first slot.
            slidestarttop = container.Height - 95;
            int top = slidestarttop;
            foreach (Label lbl in myslidelabels)
            {
                lbl.Top = top;
                top += slideheight + slidespacing;
            }
        }

        private void reordertimer_Tick(object sender, EventArgs e)
        {
            // At 16 pixels per tick, a 64-pixel slot takes 4 ticks; upshift makes the labels move
            // up.
            int speed = 16;

            if (totalslideshift <= speed)
            {
                speed = totalslideshift;
            }

            totalslideshift -= Math.Abs(speed);
            if (upshift) { speed *= -1; }

            bool update = false;
            int counter = 0;

            // Moves only the labels whose list positions fall within the inclusive shift range.
            foreach (Label lbl in myslidelabels)
            {
                if (counter == firstIndexToShift) { update = true; }
                if (update) { lbl.Top += speed; }
                if (counter == lastIndexToShift) { update = false; }
                counter++;
            }

            if (totalslideshift == 0)
            {
                // moveRecycledSlide has already put the dropped slide last in the recycler, so
                // unRecycle of the last index restores it. The dock then gains it, the labels are
                // rebuilt and the slide is opened.
                if (deleteslideatend)
                {
                    myslidelabels.RemoveLast();
                    SlideData.instance.unRecycle(SlideData.instance.recycler.Count - 1);
                    dock.undeleted = true;
                    dock.newSlideAtEnd(false);
                    reloadSlides();
                    MakeMode.getInstance().loadSlide(SlideData.instance.getSlideCount() - 1);
                }
                reordertimer.Enabled = false;
            }
        }

        private void label_MouseDown(object sender, MouseEventArgs e)
        {
            // Presses during an animation are ignored; the other labels are sent back so the
            // dragged one draws above them.
            if (totalslideshift > 0) { return; }
            Label lbl = (Label)sender;
            foreach (Label l in myslidelabels)
            {
                if (l != lbl) { l.SendToBack(); }
            }
            labeltomove = lbl;
            startLabelLocation = lbl.Location;
            startCursorPosition = Cursor.Position;
            movelabel = true;
            MakeMode.getInstance().SendToBack();
        }

        private int getIndexOfLabel(Label indexlabel)
        {
            int counter = 0;
            foreach (Label lbl in myslidelabels)
            {
                if (lbl == indexlabel) { return counter; }
                counter++;
            }
            return -1;
        }

        private Label getLabelOfIndex(int index)
        {
            foreach (Label lbl in myslidelabels)
            {
                if (index == 0) { return lbl; }
                index--;
            }
            return null;
        }

        private void label_MouseUp(object sender, MouseEventArgs e)
        {
            if (!movelabel) { return; }
            movelabel = false;
            // Taken before the list is reordered, so it is the dragged label's old index.
            int startIndex = getIndexOfLabel(labeltomove);

            // A drop within 250 pixels of the panel bottom restores the slide.
            if ((outerpanel.Height - ((Label)sender).Top < 250))
            {
                outerpanel.Controls.Remove((Label)sender);
                // Placing the label 1 pixel below the last label's top, or below its own start
                // when it is already last, makes the reinsertion below put it at the end.
                if ((Label)sender == myslidelabels.Last.Value)
                {
                    ((Label)sender).Top = startLabelLocation.Y + 1;
                }
                else
                {
                    ((Label)sender).Top = myslidelabels.Last.Value.Top + 1;
                }
                deleteslideatend = true;
            }
            else
            {
                deleteslideatend = false;
            }

            // With a single label the slide is restored at once, with no animation.
            if (deleteslideatend && myslidelabels.Count == 1)
            {
                myslidelabels.Clear();
                SlideData.instance.unRecycle(0);
                dock.undeleted = true;
                dock.newSlideAtEnd(false);
                MakeMode.getInstance().loadSlide(SlideData.instance.getSlideCount() - 1);
                return;
            }

            // The label is reinserted before the first other label whose top is at or below the
            // drop point. A drop at 150 between labels at 90 and 154 goes before the 154 label;
            // with no such label it goes last.
            Label o = null;
            foreach (Label l in myslidelabels)
            {
                if (l != labeltomove && labeltomove.Top <= l.Top)
                {
                    o = l;
                    break;
                }
            }
            myslidelabels.Remove(labeltomove);
            if (o == null) { myslidelabels.AddLast(labeltomove); }
            else { myslidelabels.AddBefore(myslidelabels.Find(o), labeltomove); }

            int endIndex = getIndexOfLabel(labeltomove);
            labeltomove.Left = startLabelLocation.X;

            if (endIndex == startIndex && !deleteslideatend)
            {
                labeltomove.Top = startLabelLocation.Y;
                return;
            }

            // Moves the recycler entry to match, so list positions keep matching recycler indices.
            SlideData.instance.moveRecycledSlide(startIndex, endIndex);

            // A label dragged downward takes the top of the label now just before it, and the
            // labels it passed slide up one slot; an upward drag mirrors this.
            upshift = labeltomove.Top > startLabelLocation.Y;

            firstIndexToShift = -1;
            lastIndexToShift = -1;

            if (upshift)
            {
                labeltomove.Top = getLabelOfIndex(endIndex - 1).Top;
                firstIndexToShift = startIndex;
                lastIndexToShift = endIndex - 1;
            }
            else
            {
                labeltomove.Top = getLabelOfIndex(endIndex + 1).Top;
                firstIndexToShift = endIndex + 1;
                lastIndexToShift = startIndex;
            }

            totalslideshift = slideheight + slidespacing;
            reordertimer.Enabled = true;
        }

        public void newSlideAtEnd()
        {
            // A new label goes one slot below the last label, or at the first slot when there are
            // none, and is shown only when it is in range and the bin is visible.
            Label lbl = new Label();
            lbl.Height = slideheight;
            lbl.Width = slidewidth;
            lbl.Name = "bornat " + myslidelabels.Count;
            lbl.BackColor = Color.Gray;
            if (myslidelabels.Count > 0) { lbl.Top = myslidelabels.Last.Value.Top + slidespacing + slideheight; }
            else { lbl.Top = slidestarttop; }
            lbl.Left = slideleft;
            lbl.BorderStyle = BorderStyle.FixedSingle;
            lbl.MouseDown += new MouseEventHandler(label_MouseDown);
            lbl.MouseUp += new MouseEventHandler(label_MouseUp);
            lbl.MouseMove += new MouseEventHandler(label_MouseMove);
            lbl.Paint += new PaintEventHandler(label_Paint);
            lbl.Visible = (inVisibleRange(lbl) && isvisible) ? true : false;
            myslidelabels.AddLast(lbl);
            outerpanel.Controls.Add(lbl);
            // The arrows and the bin label are brought to the front so that labels scrolled under
            // them are covered.
            uparrowlabel.BringToFront();
            downarrowlabel.BringToFront();
            recycleLabel.BringToFront();
            // Every label repaints, since each label looks up its slide by its list position.
            refreshInk();
        }

        private void refreshInk()
        {
            foreach (Label lbl in myslidelabels)
            {
                lbl.Invalidate();
            }
        }

        void label_Paint(object sender, PaintEventArgs e)
        {
            // Finds the label's list position, which is its recycler index, and draws that slide's
            // strokes scaled from 800 by 600 into the thumbnail: 78/800 = 0.0975 across and 60/600
            // = 0.1 down.
            Microsoft.Ink.Renderer r = new Microsoft.Ink.Renderer();
            int recyclerIndex = 0;
            foreach (Label lbl in myslidelabels)
            {
                if (lbl == (Label)sender) { break; }
                recyclerIndex++;
            }
            // A label already taken out of the bin can still be sent a paint; it has no slide.
            if (recyclerIndex >= SlideData.instance.recycler.Count) { return; }
            Microsoft.Ink.Ink specificslideink = SlideData.instance.recycler[recyclerIndex].slideInk.ink;
            float scalingx = ((float)slidewidth / 800.0f);
            float scalingy = ((float)slideheight / 600.0f);
            r.Scale(scalingx, scalingy);
            r.Draw(e.Graphics, specificslideink.Strokes);
        }


        void label_MouseMove(object sender, MouseEventArgs e)
        {
            // The label follows the cursor by its screen offset from where the press began.
            if (movelabel)
            {
                labeltomove.Left = startLabelLocation.X + (Cursor.Position.X - startCursorPosition.X);
                labeltomove.Top = startLabelLocation.Y + (Cursor.Position.Y - startCursorPosition.Y);
            }
        }
    }
}
