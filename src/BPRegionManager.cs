/*
 * Maintains each slide's tree of bullet-point regions. It creates regions as bullets are drawn,
 * widens or shrinks them to fit the ink area, and lets the user drag one region to reorder or
 * re-indent it. Regions live in SlideData's per-slide lists. Each change to a region's rectangles
 * is paired with MakeMode calls that shift the ink (translateStrokes) or the bullet (translateBP)
 * by the same offset. A drag follows an order: selectRegion picks the region under a point,
 * moveSelectedRegion is called per step and may swap or re-indent it, and snapSelectedRegion pulls
 * the ink back to the region's settled bounds.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Microsoft.Ink;
using SlideViewer;
using System.Windows.Forms;

namespace ValroRia
{
    class BPRegionManager
    {
        /// <summary>
        /// Set by every constructor call, so getInstance returns the most recently built manager,
        /// or null before any is built.
        /// </summary>
        private static BPRegionManager instance;
        /// <summary>
        /// The region being dragged: its bounds are its settled place and its moveBounds track the
        /// drag. Null when nothing is selected.
        /// </summary>
        private BPRegion selectedRegion;
        /// <summary>
        /// Line height and indent width given to a new top-level region; scaleRegions multiplies
        /// both by the resize ratios.
        /// </summary>
        public int globalLineHeight = 1100;
        public int globalIndentWidth = 900;
        /// <summary>
        /// The last size passed to scaleRegions, used as the base for the next resize ratio.
        /// </summary>
        private int previousWidth = 640, previousHeight = 480;

        public BPRegionManager()
        {
            instance = this;
        }

        public static BPRegionManager getInstance()
        {
            return instance;
        }

        /// <summary>
        /// Threads one list through each top-level region's getRegions so every region appends to
        /// the same result; onlyOuter is passed inverted.
        /// </summary>
        public List<Rectangle> getRegions(int slideNum, bool onlyOuter)
        {
            List<Rectangle> regions = new List<Rectangle>();
            List<BPRegion> slideRegions = SlideData.instance.getSlide(slideNum).regions;
            foreach (BPRegion region in slideRegions)
            {
                regions = region.getRegions(regions, !onlyOuter);
            }
            return regions;
        }
        /// <summary>
        /// Returns true only when the stroke's bounding box intersects none of the current slide's
        /// regions, so a slide without regions yields true.
        /// </summary>
        private bool isStrokeInRegion(Stroke newStroke)
        {
            bool isInRegion = true;
            int slideNum = MakeMode.getInstance().CurrentSlide;
            List<BPRegion> slideRegions = SlideData.instance.getSlide(slideNum).regions;
            for (int i = 0; i < slideRegions.Count; i++)
            {
                if (slideRegions[i].bounds.IntersectsWith(newStroke.GetBoundingBox()))
                {
                    isInRegion = false;
                }
            }
            return isInRegion;
        }

        /// <summary>
        /// Widens each region that fully contains the stroke until 2500 units remain between the
        /// stroke's right edge and the region's, capped so the region's right edge stops 500 units
        /// inside the ink area. E.g. region X 1000 with width 8000 (right edge 9000) and stroke
        /// right edge 8000 give closeness 1000 and move 1500; with ink width 20000 the cap of 19500
        /// is not hit, so the right edge becomes 10500.
        /// </summary>
        public void isStrokeNearEnd(Rectangle strokeBounds)
        {
            int slideNum = MakeMode.getInstance().CurrentSlide;
            List<BPRegion> slideRegions = SlideData.instance.getSlide(slideNum).regions;
            for (int i = 0; i < slideRegions.Count; i++)
            {
                Rectangle r = slideRegions[i].bounds;
                if (r.Contains(strokeBounds))
                {
                    int closeness = r.X + r.Width - strokeBounds.X - strokeBounds.Width;
                    int move = 2500 - closeness;
                    //prevents stroke from going off right margin
                    move = r.X + r.Width + move > MakeMode.getInstance().getInkSize().Width - 500
                        ? MakeMode.getInstance().getInkSize().Width - 500 - r.X - r.Width : move;
                    // A closeness of 2500 or more leaves the region unchanged.
                    if (closeness < 2500)
                    {
                        BPRegion region = slideRegions[i];
                        // Only the width changes here, since the scale is 1 and the translation is
                        // 0.
                        this.transformRegion(region, 0, 0, move, 0, 1f, 1f);
                    }
                }
            }
        }
        /// <summary>
        /// Writes the label and then the numbers, separated by spaces, to the console on one line.
        /// </summary>
        private void printID(String text, List<int> ID)
        {
            Console.Write(text);
            foreach (int num in ID)
            {
                Console.Write(num + " ");
            }
            Console.WriteLine();
        }
        /// <summary>
        /// Returns true when some region of the current slide contains the point, passing each
        /// top-level region its index in the slide list. The match becomes selectedRegion for the
        /// drag methods below.
        /// </summary>
        public bool selectRegion(int x, int y)
        {
            System.Console.Write("Selected Region: ");
            int slideNum = MakeMode.getInstance().CurrentSlide;
            List<BPRegion> slideRegions = SlideData.instance.getSlide(slideNum).regions;
            selectedRegion = null;

            for (int i = 0; i < slideRegions.Count; i++)
            {
                BPRegion outerRegion = slideRegions[i];
                // Every top-level region is searched, so if several contain the point the last
                // match wins; a miss selects none.
                BPRegion chosenRegion = outerRegion.getRegionContaining(x, y, i);
                if (chosenRegion != null)
                {
                    selectedRegion = chosenRegion;
                }
            }
            return selectedRegion != null;
        }

        /// <summary>
        /// Removes the region returned by getLastChild of the slide's first top-level region from
        /// its parent. Index 0 is read unchecked, so the current slide needs at least one region.
        /// When the first region is left childless, the slide gets a fresh empty list rather than a
        /// cleared one, so earlier references to the old list keep its contents.
        /// </summary>
        public void deleteLastRegion()
        {
            List<BPRegion> slideRegions = SlideData.instance.getSlide(MakeMode.getInstance().CurrentSlide).regions;
            BPRegion mainRegion = slideRegions[0];
            BPRegion lastRegion = mainRegion.getLastChild();
            lastRegion.Parent.removeSubregion(lastRegion);
            if (mainRegion.subregions.Count == 0)
            {
                SlideData.instance.getSlide(MakeMode.getInstance().CurrentSlide).regions = new List<BPRegion>();
            }

        }

        /// <summary>
        /// Moves the ink under the drag rectangle by the offset back to the settled bounds, then
        /// resets moveBounds to match; selectedRegion must be non-null. Rectangle is a struct, so
        /// this assignment copies the bounds.
        /// </summary>
        public void snapSelectedRegion()
        {
            MakeMode.getInstance().translateStrokes(selectedRegion.moveBounds, selectedRegion.bounds.X
                - selectedRegion.moveBounds.X, selectedRegion.bounds.Y - selectedRegion.moveBounds.Y,
                1f, 1f, true);
            selectedRegion.moveBounds = selectedRegion.bounds;
        }

        public void clearSelection()
        {
            this.selectedRegion = null;
        }

        /// <summary>
        /// Returns the dragged position, not the settled bounds, or an empty rectangle when nothing
        /// is selected.
        /// </summary>
        public Rectangle getSelectedRegion()
        {
            if (selectedRegion == null)
                return new Rectangle();
            return selectedRegion.moveBounds;
        }

        /// <summary>
        /// Settled bounds of the region after the selection, or an empty rectangle when there is no
        /// selection or no next region.
        /// </summary>
        public Rectangle Next
        {
            get
            {
                if (selectedRegion == null)
                    return new Rectangle();
                if (selectedRegion.Next == null)
                    return new Rectangle();
                return selectedRegion.Next.bounds;
            }
        }
        /// <summary>
        /// Same as Next, for the region before the selection.
        /// </summary>
        public Rectangle Prev
        {
            get
            {
                if (selectedRegion == null)
                    return new Rectangle();
                if (selectedRegion.Prev == null)
                    return new Rectangle();
                return selectedRegion.Prev.bounds;
            }
        }

        /// <summary>
        /// Scales first, then moves, then resizes; callers here use it either for a pure width
        /// change or for a scale followed by a shift.
        /// </summary>
        private void transformRegion(BPRegion region, int transX, int transY,
            int width, int height, float scaleX, float scaleY)
        {
            region.scaleRegion(scaleX, scaleY);
            region.moveRegion(transX, transY, true);
            region.resizeRegion(width, height, true);
        }


        /// <summary>
        /// Turns a window resize into ratios against the previous size. A zero in either size
        /// returns before anything changes, so the computed ratios are discarded. The stored size
        /// updates before the MakeMode check, so a resize while MakeMode is absent is absorbed
        /// without scaling. E.g. 640x480 to 1280x960 gives ratios 2 and 2: all regions double, the
        /// indent becomes 1800 and the line height 2200, truncated to int.
        /// </summary>
        public void scaleRegions(int newWidth, int newHeight)
        {
            float scaleX = ((float)newWidth / (float)previousWidth);
            float scaleY = ((float)newHeight / (float)previousHeight);

            if (previousWidth == 0 || previousHeight == 0 || newWidth == 0 || newHeight == 0)
                return;

            previousHeight = newHeight;
            previousWidth = newWidth;

            if (MakeMode.getInstance() == null)
                return;
            //Resize BP regions
            scaleAllRegions(scaleX, scaleY);
            this.globalIndentWidth = (int)(globalIndentWidth * scaleX);
            this.globalLineHeight = (int)(globalLineHeight * scaleY);
        }

        /// <summary>
        /// Scales the regions of every slide, the recycle bin's too, since a slide can come back.
        /// </summary>
        public void scaleAllRegions(double scaleX, double scaleY)
        {
            foreach (Slide slide in SlideData.instance.slides.Concat(SlideData.instance.recycler))
                foreach (BPRegion region in slide.regions)
                    region.scaleRegion(scaleX, scaleY);
        }

        /// <summary>
        /// Swaps the selected region with its neighbour above (isMovingUp) or below. The neighbour,
        /// or the chain from its first child up to it when it sits at another depth, shifts toward
        /// the selected region's old place with its ink. The selected region then jumps past it and
        /// is re-linked into the tree.
        /// </summary>
        private void swapBPRegions(bool isMovingUp)
        {
            // -1 means moving up (smaller Y) and 1 means moving down.
            int upOrDown = isMovingUp ? -1 : 1;
            BPRegion nextOrPrev = isMovingUp ? this.selectedRegion.Prev : this.selectedRegion.Next;
            bool sameDepth = nextOrPrev.indentDepth == selectedRegion.indentDepth;
            BPRegion last = sameDepth ? nextOrPrev : nextOrPrev.getFirstChild(); // last region in group to move
            // The neighbour's ink moves opposite to the selected region, by one of the neighbour's
            // lines.
            MakeMode.getInstance().translateStrokes(last.bounds, 0, (-upOrDown) * nextOrPrev.lineHeight,
                1f, 1f, false);
            // Moves last and each ancestor by one of its own lines. The loop stops at the
            // neighbour's parent, which must therefore be an ancestor of last.
            do
            {
                last.moveRegion(0, (-upOrDown) * last.lineHeight, sameDepth);
                last = last.Parent;
            }
            while (last != nextOrPrev.Parent);
            // A same-depth neighbour is jumped by all of its bullets, any other by one line. E.g.
            // moving down past a same-depth neighbour with 3 bullets at line height 1100 gives a
            // yMove of 3300.
            int yMove = sameDepth ? nextOrPrev.numBullets : 1;
            yMove *= upOrDown * this.selectedRegion.lineHeight;
            this.selectedRegion.moveRegion(0, yMove, false);
            MakeMode.getInstance().translateBP(0, yMove);

            // Detached before the insert index is read, so the index counts the neighbour's
            // siblings without the selected region; moving down inserts just after the neighbour.
            this.selectedRegion.Parent.removeSubregion(this.selectedRegion);
            int myIndex = nextOrPrev.Parent.subregions.IndexOf(nextOrPrev);
            myIndex += isMovingUp ? 0 : 1;
            // Moving up counts as an outdent when the neighbour has nothing before it, or when the
            // selected region's predecessor sits at index 1 of its parent's list.
            bool outdent = (isMovingUp && nextOrPrev.Prev == null) ||
                (isMovingUp && this.selectedRegion.Prev.Parent.subregions.IndexOf(this.selectedRegion.Prev) == 1);
            if ((sameDepth) || outdent)
            {
                if (isMovingUp && this.selectedRegion.Next != null)
                {
                    this.selectedRegion.Next.Prev = this.selectedRegion.Prev;
                }
                nextOrPrev.Parent.addSubregion(this.selectedRegion, myIndex);
                // An outdent across depths shifts the region, its drag rectangle, its ink and its
                // bullet one indent left and widens it by the same amount, so its right edge stays
                // put.
                if (outdent && !sameDepth)
                {
                    this.selectedRegion.moveRegion(-selectedRegion.indentWidth, 0, false);
                    this.selectedRegion.resizeRegion(selectedRegion.indentWidth, 0, false);
                    this.selectedRegion.moveBounds.X -= selectedRegion.indentWidth;
                    MakeMode.getInstance().translateStrokes(
                        this.selectedRegion.moveBounds, - this.selectedRegion.indentWidth,
                        0, 1f, 1f, true);
                    MakeMode.getInstance().translateBP(-selectedRegion.indentWidth, 0);
                }
            }
            else
            {
                // Otherwise the region becomes a child of the neighbour. Moving up steps to the
                // neighbour's predecessor, re-links Prev/Next around the gap and appends at the
                // end; moving down inserts at position 1.
                if (isMovingUp)
                {
                    if (this.selectedRegion.Next != null)
                    {
                        this.selectedRegion.Next.Prev = this.selectedRegion.Prev;
                    }
                    nextOrPrev = nextOrPrev.Prev;
                    nextOrPrev.Next = this.selectedRegion.Prev;
                    if (nextOrPrev.Next != null)
                    {
                        nextOrPrev.Next.Prev = nextOrPrev;
                    }
                }
                nextOrPrev.createContainer();
                myIndex = isMovingUp ? nextOrPrev.subregions.Count - 1 : 0;
                nextOrPrev.addSubregion(this.selectedRegion, myIndex + 1);
            }
        }

        /// <summary>
        /// Re-indents the selected region by how far its drag rectangle has moved sideways. More
        /// than one indent right makes it the last child of its predecessor. More than one indent
        /// left, at depth 2 or deeper, places it after its old parent. E.g. with bounds X 2000 and
        /// indent 900, a moveBounds X above 2900 indents and one below 1100 outdents. Does nothing
        /// without a predecessor.
        /// </summary>
        private void indentBPRegion()
        {
            if (selectedRegion.Prev == null)
                return;

            if ((selectedRegion.moveBounds.X > selectedRegion.bounds.X + selectedRegion.indentWidth)
                && selectedRegion.Prev != selectedRegion.Parent)
            {
                selectedRegion.Parent.removeSubregion(selectedRegion);
                if (selectedRegion.Next != null)
                {
                    selectedRegion.Next.Prev = selectedRegion.Prev;
                }
                // The predecessor is made a container, and the region is shifted one indent right
                // and narrowed by one indent before being appended to it.
                selectedRegion.Prev.createContainer();

                selectedRegion.moveRegion(selectedRegion.indentWidth, 0, false);
                selectedRegion.resizeRegion(-selectedRegion.indentWidth, 0, false);
                MakeMode.getInstance().translateBP(selectedRegion.indentWidth, 0);

                selectedRegion.Prev.addSubregion(selectedRegion, selectedRegion.Prev.subregions.Count);
            }
            else if ((selectedRegion.moveBounds.X 
                < selectedRegion.bounds.X - selectedRegion.indentWidth)
                && selectedRegion.indentDepth > 1)
            {
                // Both indexes are read before removal; oldIndex + 1 places the region straight
                // after its old parent in the grandparent.
                int childIndex = selectedRegion.Parent.subregions.IndexOf(selectedRegion);
                int oldIndex = selectedRegion.Parent.Parent.subregions.IndexOf(selectedRegion.Parent); // store index 
                selectedRegion.Parent.removeSubregion(selectedRegion);

                selectedRegion.moveRegion(-selectedRegion.indentWidth, 0, false);
                selectedRegion.resizeRegion(selectedRegion.indentWidth, 0, false);
                MakeMode.getInstance().translateBP(-selectedRegion.indentWidth, 0);

                BPRegion belowSelected = this.selectedRegion.Prev;
                BPRegion oldParent = selectedRegion.Parent;
                selectedRegion.Parent.Parent.addSubregion(selectedRegion, oldIndex + 1);
                // reset links
                belowSelected.Next = this.selectedRegion;
                // Siblings that followed the region in its old parent now start at childIndex, and
                // each is removed and appended to the region as its child. i never advances, so
                // the loop ends only because removeSubregion shrinks the list. The first one moved
                // has its Prev and Next cleared.
                int i = childIndex;
                while (i < oldParent.subregions.Count)
                {
                    BPRegion temp = oldParent.subregions[i];
                    if (i == childIndex)
                    {
                        temp.Prev = null;
                        temp.Next = null;
                    }
                    oldParent.removeSubregion(temp);
                    selectedRegion.createContainer();
                    selectedRegion.addSubregion(temp, -1);
                }
            }
        }

        /// <summary>
        /// Advances the drag by (x, y); mvUp is true when the new drag top would be above the
        /// settled top. Containers, the first region dragged up and the last dragged down are
        /// refused before any ink moves. The ink and moveBounds move together, then a swap may
        /// follow. indentBPRegion checks the sideways distance on every accepted step.
        /// </summary>
        public void moveSelectedRegion(int x, int y)
        {
            bool mvUp = selectedRegion.bounds.Y - selectedRegion.moveBounds.Y - y > 0;// will move up
            BPRegion prev = selectedRegion.Prev;
            BPRegion next = selectedRegion.Next;
            if ((selectedRegion.isContainer) ||  // may not move container
                (mvUp && prev == null) || (!mvUp && next == null)) // may not move top region up or bottom down
                return;
            MakeMode.getInstance().translateStrokes(selectedRegion.moveBounds, x, y, 1f, 1f, true);
            selectedRegion.moveBounds.X += x;
            selectedRegion.moveBounds.Y += y;
            // Swaps when the drag has left the settled bounds and the neighbour is at another X.
            // For a neighbour at the same X, it swaps when the drag top passes above the
            // neighbour's top (up) or the drag bottom passes below its bottom (down).
            if ((!selectedRegion.bounds.IntersectsWith(selectedRegion.moveBounds)
                && ((mvUp && selectedRegion.bounds.X != prev.bounds.X) || 
                (!mvUp && selectedRegion.bounds.X != next.bounds.X)))
                || (mvUp && selectedRegion.bounds.X == prev.bounds.X
                && selectedRegion.moveBounds.Y < prev.bounds.Y) || 
                (!mvUp && selectedRegion.bounds.X == next.bounds.X && 
                selectedRegion.moveBounds.Y + selectedRegion.moveBounds.Height
                > next.bounds.Y + next.bounds.Height))
            {
                // switch places with the other region
                swapBPRegions(mvUp);
            }
            indentBPRegion();
        }

        /// <summary>
        /// Attaches a newly drawn bullet to the slide's region tree. A top-level region takes the
        /// bullet when its line box holds the bullet; the box starts 500 units further left, is 40
        /// wider and is 1.5 global lines taller. The bullet becomes a child at the depth its
        /// horizontal offset gives, snapped to the region's last line, and the region may grow or
        /// shrink to fit the ink area. On a slide with no regions the bullet starts the first one;
        /// a bullet outside every region of a non-empty slide changes nothing.
        /// </summary>
        public void newBulletRegion(Rectangle bulletBounds, int leftMargin, int slideNum)
        {
            bool isNew = false;
            List<BPRegion> slideRegions = SlideData.instance.getSlide(slideNum).regions;
            for (int i = 0; i < slideRegions.Count; i++)
            {
                // put the regions in a rectangle associated with one line
                Rectangle r = slideRegions[i].bounds;
                Rectangle lineBounds = new Rectangle(r.X - 500, r.Y,
                    r.Width + 40, r.Height + (int)(1.5 * globalLineHeight));
                // find next region on start a new line
                if (lineBounds.Contains(bulletBounds))
                {
                    BPRegion region = slideRegions[i].getLastChild();
                    // Integer division, e.g. a bullet 1900 units right of the region's left edge
                    // with indent width 900 gives depth 2.
                    int myDepth = (bulletBounds.X - 
                            slideRegions[i].bounds.X) / slideRegions[i].indentWidth;
                    // The loop body is empty and depth never changes. It climbs from the last
                    // child while indentDepth exceeds myDepth, stopping at the root, so the bullet
                    // joins the nearest ancestor at depth myDepth or shallower.
                    for (int depth = myDepth + 1; depth <= region.indentDepth 
                        && region.Parent != null; region = region.Parent);
                    region.createContainer();
                    BPRegion prevRegion = region.findPrevious();
                    // Centres the bullet vertically in one line, e.g. bullet Y 5000, height 300
                    // and line height 1100 give a top of 4600.
                    Rectangle newBounds = new Rectangle(
                        bulletBounds.X, 
                        bulletBounds.Y - (slideRegions[i].lineHeight
                        - bulletBounds.Height)/2,
                        region.bounds.Width,
                        slideRegions[i].lineHeight);
                    BPRegion newRegion = new BPRegion(region, prevRegion, newBounds, 
                        bulletBounds, leftMargin, MakeMode.getInstance().CurrentSlide);
                    region.addSubregion(newRegion, -1);
                    // These offsets bring the new region to the parent's left edge and onto its
                    // last line (the parent's bottom minus one line).
                    int moveX = region.bounds.X - newRegion.bounds.X;
                    int moveY = region.bounds.Y + region.bounds.Height -
                        newRegion.bounds.Y - slideRegions[i].lineHeight;

                    //Indent if needed
                    if (newRegion.bounds.X - region.bounds.X
                        >= region.indentWidth)
                    {
                        // A bullet at least one indent in gets a child one indent narrower and
                        // shifted one indent right. If half the ink width plus that indent would
                        // overrun the parent, the top-level region is widened by one indent.
                        newRegion.bounds.Width = 
                            region.bounds.Width - region.indentWidth;
                        Size inkSize = MakeMode.getInstance().getInkSize();
                        int inkWidth = inkSize.Width / 2;
                        if (region.bounds.X + inkWidth + region.indentWidth
                            > region.bounds.X + region.bounds.Width)
                        {
                            this.transformRegion(slideRegions[i], 0, 0, 
                                region.indentWidth, 0, 1f, 1f);
                        }
                        moveX += region.indentWidth;
                    }

                    //move strokes in new region
                    MakeMode.getInstance().translateStrokes(newRegion.bounds,
                        moveX + 1, moveY, 1f, 1f, false);
                    // The ink is captured at the unsnapped bounds, where the bullet was drawn, and
                    // the region then follows by the same offset.
                    newRegion.moveRegion(moveX, moveY, false);

                    //Zoom out if necessary
                    if (region.bounds.Y + region.bounds.Height >= MakeMode.getInstance().getInkSize().Height
                        - (int)(1.5f * slideRegions[i].lineHeight))
                    {
                        // Once the region's bottom comes within 1.5 lines of the ink area's
                        // bottom, the line heights cancel to 1 - 1/numBullets, e.g. 5 bullets give
                        // 0.8.
                        float scaleY = 1.0f - (float)slideRegions[i].lineHeight /
                            (float)slideRegions[i].numBullets / (float)slideRegions[i].lineHeight;
                        int yTrans, xTrans;
                        // These offsets restore the top-left corner after scaling, e.g. Y 2000 at
                        // 0.8 becomes 1600, so yTrans is 400.
                        yTrans = slideRegions[i].bounds.Y
                           - (int)(slideRegions[i].bounds.Y * scaleY);
                        xTrans = slideRegions[i].bounds.X
                            - (int)((slideRegions[i].bounds.X) * scaleY);
                        MakeMode.getInstance().translateStrokes(slideRegions[i].bounds,
                           xTrans + 1, yTrans, scaleY, scaleY, false);
                        //decrease size of region
                        this.transformRegion(slideRegions[i], xTrans, yTrans, 0, 0, scaleY, scaleY);
                    }
                    isNew = true;
                }
            }
            // The first region spans half the ink width, capped so its right edge stays 500 units
            // inside the ink area, and uses the global line height and indent width.
            if (!isNew && slideRegions.Count == 0)
            {
                Size size = MakeMode.getInstance().getInkSize();
                int inkWidth = size.Width / 2;
                inkWidth = inkWidth + bulletBounds.X > MakeMode.getInstance().getInkSize().Width - 500
                    ? MakeMode.getInstance().getInkSize().Width - bulletBounds.X - 500 : inkWidth;
                Rectangle newBounds = new Rectangle(
                    bulletBounds.X,
                    bulletBounds.Y - (this.globalLineHeight
                    - bulletBounds.Height) / 2,
                    inkWidth,
                    this.globalLineHeight
                    );
                BPRegion newRegion = new BPRegion(newBounds,
                    bulletBounds, leftMargin, MakeMode.getInstance().CurrentSlide,
                    this.globalIndentWidth, this.globalLineHeight);
                newRegion.createContainer();

                slideRegions.Add(newRegion);
            }
        }
    }
}
