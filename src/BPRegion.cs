/*
 * Models a tree of bullet-point regions on a slide: each node holds its rectangle, its bullet
 * rectangle, its child regions and Next/Prev links that follow the flat bullet order. A root is
 * built with the first constructor and gains children through createContainer or addSubregion.
 * Each child added or removed through addSubregion or removeSubregion grows or shrinks the height
 * and bullet count of every ancestor by whole line heights. Whole subtrees can be moved, resized
 * or scaled, and getRegions and getRegionContaining walk the tree to collect rectangles or to find
 * the deepest region under a point.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace ValroRia
{
    [Serializable()]
    public class BPRegion
    {
        /// <summary>
        /// Grows and shrinks by lineHeight per bullet through addLine and removeLine; its position
        /// changes only through moveRegion and scaleRegion.
        /// </summary>
        public Rectangle bounds;
        /// <summary>
        /// Copy of bounds, taken whenever getRegionContaining matches this region.
        /// </summary>
        public Rectangle moveBounds;
        /// <summary>
        /// Null only for a root; several branches below test parent, or Parent.Parent, to tell the
        /// root's own children apart.
        /// </summary>
        private BPRegion parent;
        private BPRegion next;
        private BPRegion previous;
        public List<BPRegion> subregions;
        /// <summary>
        /// Index path from the root: the root holds [0], a child added to the root at index 2 holds
        /// [0, 2], and a createContainer child holds its parent's path plus a trailing 0.
        /// </summary>
        public List<int> ID; 
        /// <summary>
        /// Starts at 1 to count this region's own line; addLine and removeLine adjust it together
        /// with bounds.Height.
        /// </summary>
        public int numBullets = 1;
        /// <summary>
        /// Defaults only; the root constructor takes the global values and the child constructor
        /// copies them from the parent.
        /// </summary>
        public int lineHeight = 1100;
        public int indentWidth = 900;
        public int leftMargin;
        public int slideNum;
        public Rectangle bulletPoint;
        /// <summary>
        /// Set by createContainer and cleared when removeSubregion leaves a nested region with a
        /// single child.
        /// </summary>
        public bool isContainer;
        /// <summary>
        /// The root keeps the default 0; createContainer and addSubregion set each child to its
        /// parent's depth plus one.
        /// </summary>
        public int indentDepth;

        /// <summary>
        /// Builds a root: no parent or links, ID [0], and indent and line height taken from the
        /// caller.
        /// </summary>
        public BPRegion(Rectangle bounds, Rectangle bullet, int leftMargin, int slideNumber, int globalIndent, int globalLineHeight)
        {
            this.bounds = bounds;
            this.leftMargin = leftMargin;
            slideNum = slideNumber;
            bulletPoint = bullet;

            subregions = new List<BPRegion>();
            indentWidth = globalIndent;
            lineHeight = globalLineHeight;
            ID = new List<int>();
            ID.Add(0);
        }

        /// <summary>
        /// Builds a child that copies the parent's ID without appending its own index, so the
        /// caller must extend the ID. previous is stored in the field directly and does not go
        /// through the Prev setter's walk. The parent must not be null.
        /// </summary>
        public BPRegion(BPRegion parent, BPRegion previous, Rectangle bounds, Rectangle bullet, int leftMargin, int slideNumber)
        {
            this.parent = parent;
            this.previous = previous;
            // The first child created under a root that has no children yet gets no previous
            // region.
            if (Parent.Parent == null && Parent.subregions.Count == 0)
            {
                    this.previous = null;
            }
            next = null;
            this.bounds = bounds;
            this.leftMargin = leftMargin;
            slideNum = slideNumber;
            bulletPoint = bullet;

            subregions = new List<BPRegion>();
            indentWidth = parent.indentWidth;
            lineHeight = parent.lineHeight;
            ID = new List<int>();
            foreach (int a in parent.ID)
            {
                ID.Add(a);
            }
        }

        public BPRegion Parent
        {
            get
            {
                return parent;
            }
            set
            {
                parent = value;
            }
        }

        public BPRegion Next
        {
            get
            {
                return next;
            }
            set
            {
                next = value;
            }
        }

        public BPRegion Prev
        {
            get
            {
                return previous;
            }
            set
            {
                previous = value;
                // Climbs from the given node through its ancestors until it reaches this region's
                // depth or this region's parent. For example, a depth-3 node given to a depth-2
                // region is replaced by its depth-2 ancestor. The walk depends on indentDepth and
                // parent already being set.
                while (previous != null && (previous.indentDepth != this.indentDepth && previous != parent))
                {
                    previous = previous.Parent;
                }
            }
        }

        public int Slide
        {
            get
            {
                return slideNum;
            }
        }

        /// <summary>
        /// Appends to the caller's list and returns that same list; with getChildren false only
        /// this region's own rectangles are added.
        /// </summary>
        public List<Rectangle> getRegions(List<Rectangle> drawRegions, bool getChildren)
        {
            drawRegions.Add(bounds);
            // The root also adds a copy of its bounds that is taller by one and a half lines; with
            // lineHeight 1100 the copy is 1650 taller.
            if (parent == null)
            {
                Rectangle temp = new Rectangle(bounds.X, bounds.Y, bounds.Width, bounds.Height + (int)(1.5 * lineHeight));
                drawRegions.Add(temp);
            }

            for (int regionIndex = 0; regionIndex < subregions.Count; regionIndex++)
            {
                BPRegion child = subregions[regionIndex];
                if (getChildren)
                {
                    drawRegions = child.getRegions(drawRegions, getChildren);
                }
            }

            return drawRegions;
        }

        /// <summary>
        /// Descends through the last child at each level to a leaf, giving the last bullet in this
        /// subtree's flat order; getFirstChild mirrors it through first children.
        /// </summary>
        public BPRegion getLastChild()
        {
            if (subregions.Count > 0)
            {
                return subregions[subregions.Count - 1].getLastChild();
            }
            return this;
        }

        public BPRegion getFirstChild()
        {
            if (subregions.Count > 0)
            {
                return subregions[0].getFirstChild();
            }
            return this;
        }

        public BPRegion findPrevious()
        {
            // Returns the last child when there are two or more children, or when a root has
            // exactly one; otherwise returns the region itself.
            if (subregions.Count > 1 || (subregions.Count == 1 && parent == null))
            {
                return subregions[subregions.Count - 1];
            }

            return this;
        }

        public void createContainer()
        {
            // Acts only on an empty region. It adds one child with the same bounds and bullet, and
            // it does not call addLine, so heights stay unchanged.
            if (subregions.Count == 0)
            {
                BPRegion child = new BPRegion(this, findPrevious(), bounds, bulletPoint, leftMargin, slideNum);
                subregions.Add(child);
                isContainer = true;
                child.indentDepth = this.indentDepth + 1;
                child.ID.Add(0);
            }
        }

        public void addSubregion(BPRegion child, int index)
        {
            // The depth is set before any Prev assignment because the Prev setter compares depths.
            child.indentDepth = this.indentDepth + 1;
            child.ID = new List<int>();
            foreach (int a in ID)
            {
                child.ID.Add(a);
            }
            // An index of -1 means append, so the child's last ID entry is the current child
            // count.
            int b = ((index == -1) ? subregions.Count : index);
            child.ID.Add(b);
            
            // Parent is set before Prev because the setter stops at the parent, and old links are
            // cleared first.
            child.Parent = this;
            child.Prev = null;
            child.Next = null;

            // Appending reads the last existing child, so the region must already hold at least
            // one subregion.
            if (index == -1)
            {
                child.Prev = subregions[subregions.Count - 1];
                // When a nested region holds exactly one child, the new child's Prev is the region
                // itself and no Next link is rewritten.
                if (subregions.Count == 1 && this.indentDepth >= 1)
                {
                    child.Prev = this;
                }
                else
                {
                    // The previous sibling and its deepest last descendant both point on to the
                    // new child, so the flat order runs through the nested bullets.
                    child.Prev.Next = child;
                    child.Prev.getLastChild().Next = child;
                }
                // The appended child continues to whatever follows this region.
                child.Next = next;
                subregions.Add(child);
            }
            else
            {
                subregions.Insert(index, child);
                // For an insert at index 1 in the root, the sibling at 0 gets Prev null and the
                // child gets that sibling. In a nested region, index 1 makes the region itself the
                // child's Prev. Index 0 leaves Prev null. Index 3 points the sibling at 2 back to
                // the sibling at 1.
                if (index > 1 || (index != 0 && this.indentDepth == 0))
                {
                    subregions[index - 1].Prev = ((index > 2 || (index == 2 && this.indentDepth == 0)) ? subregions[index - 2] : this);
                    if (index == 1 && this.indentDepth == 0)
                    {
                        subregions[index - 1].Prev = null;
                    }
                    child.Prev = subregions[index - 1];
                    subregions[index - 1].Next = child;
                    // As on append, the flat order continues from the previous sibling's last
                    // nested bullet.
                    subregions[index - 1].getLastChild().Next = child;
                }
                else if (index == 1 && this.indentDepth >= 1)
                {
                    child.Prev = this;
                }
                else
                {
                    child.Prev = null;
                }
                // A following sibling is relinked back to the child; a child inserted last
                // continues to this region's own next.
                if (index < subregions.Count - 1)
                {
                    child.Next = subregions[index + 1];
                    subregions[index + 1].Prev = child;
                }
                else
                {
                    child.Next = next;
                }
            }

            // Adds one line per grandchild when the child has two or more, otherwise one line. A
            // child with 3 subregions and lineHeight 1100 adds 3300 here and to every ancestor.
            for (int a = (child.subregions.Count > 1 ? child.subregions.Count : 1), c = 0; c < a; c++)
            {
                addLine();
            }
        }

        /// <summary>
        /// Recurses up to the root, so every ancestor grows by the same height and bullet count.
        /// </summary>
        private void addLine()
        {
            bounds.Height += lineHeight;
            numBullets++;
            if (parent != null)
            {
                parent.addLine();
            }
        }

        public void removeSubregion(BPRegion child)
        {
            // The previous bullet and its deepest last descendant now skip the removed child. This
            // is not done when the child's Prev is this region.
            if (child.Prev != null && child.Prev != this)
            {
                child.Prev.getLastChild().Next = child.Next;
                child.Prev.Next = child.Next;
            }
            // Only a following region at the same depth takes over the removed child's Prev,
            // through the setter.
            if (child.Next != null && child.Next.indentDepth == child.indentDepth)
            {
                child.Next.Prev = child.Prev;
            }
            subregions.Remove(child);
            // A nested region left with one child drops it and stops being a container.
            if (subregions.Count == 1 && indentDepth != 0)
            {
                isContainer = false;
                subregions.Clear();
            }
            // Uses the same count as addSubregion, so the heights return to what they were before
            // the child was added.
            for (int a = (child.subregions.Count > 1 ? child.subregions.Count : 1), b = 0; b < a; b++)
            {
                removeLine();
            }
        }

        private void removeLine()
        {
            bounds.Height -= lineHeight;
            numBullets--;
            if (parent != null)
            {
                parent.removeLine();
            }
        }

        /// <summary>
        /// Adds the deltas rather than setting a size; with resizeChildren every descendant grows
        /// by the same amounts.
        /// </summary>
        public void resizeRegion(int width, int height, bool resizeChildren)
        {
            bounds.Width += width;
            bounds.Height += height;

            if (resizeChildren)
            {
                for (int regionIndex = 0; regionIndex < subregions.Count; regionIndex++)
                {
                    BPRegion child = subregions[regionIndex];
                    child.resizeRegion(width, height, resizeChildren);
                }
            }
        }

        /// <summary>
        /// Shifts bounds, bullet and leftMargin together so that the bullet stays aligned with its
        /// text.
        /// </summary>
        public void moveRegion(int x, int y, bool moveChildren)
        {
            bounds.X += x;
            bounds.Y += y;
            bulletPoint.X += x;
            bulletPoint.Y += y;
            leftMargin += x;

            if (moveChildren)
            {
                for (int regionIndex = 0; regionIndex < subregions.Count; regionIndex++)
                {
                    BPRegion child = subregions[regionIndex];
                    child.moveRegion(x, y, moveChildren);
                }
            }
        }

        /// <summary>
        /// Multiplies and truncates toward zero, so X 901 at 0.5 becomes 450. It always recurses
        /// and also scales indentWidth and lineHeight, so later added lines use the scaled height.
        /// </summary>
        public void scaleRegion(double xScale, double yScale)
        {
            bounds.X = (int)(bounds.X * xScale);
            bounds.Y = (int)(bounds.Y * yScale);
            
            bounds.Width = (int)(bounds.Width * xScale);
            bounds.Height = (int)(bounds.Height * yScale);
            
            bulletPoint.X = (int)(bulletPoint.X * xScale);
            bulletPoint.Y = (int)(bulletPoint.Y * yScale);
            bulletPoint.Width = (int)(bulletPoint.Width * xScale);
            bulletPoint.Height = (int)(bulletPoint.Height * yScale);

            indentWidth = (int)(indentWidth * xScale);
            lineHeight = (int)(lineHeight * yScale);
            leftMargin = (int)(leftMargin * xScale);

            for (int regionIndex = 0; regionIndex < subregions.Count; regionIndex++)
            {
                BPRegion child = subregions[regionIndex];
                child.scaleRegion(xScale, yScale);
            }
        }

        /// <summary>
        /// Returns the deepest region containing the point, or null. When siblings overlap, a later
        /// match replaces an earlier one. index is this region's position among its siblings.
        /// </summary>
        public BPRegion getRegionContaining(int x, int y, int index)
        {
            BPRegion containingRegion = null;
            if (bounds.Contains(x, y))
            {
                // A childless region at index 0 under a non-root parent is never returned, so the
                // hit falls to its parent; Parent.Parent is read only in that case.
                if (!(index == 0 && subregions.Count == 0 && Parent.Parent != null))
                {
                    containingRegion = this;
                    moveBounds = new Rectangle(bounds.Location, bounds.Size);
                    // Writes the sibling index of each matched region to the console.
                    Console.Write(index + " ");
                    for (int subregionIndex = 0; subregionIndex < subregions.Count; subregionIndex++)
                    {
                        BPRegion cRegion = subregions[subregionIndex].getRegionContaining(x, y, subregionIndex);
                        if (cRegion != null)
                        {
                            containingRegion = cRegion;
                        }
                    }
                }
            }

            return containingRegion;
        }
    }
}
