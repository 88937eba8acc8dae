/*
 * Pairs a bitmap with a rectangle, serializable as one value.
 */
using System;
using System.Drawing;

namespace ValroRia
{
    [Serializable]
    public struct SlideImg
    {
        public Bitmap img;
        public Rectangle rect;
    }
}
