// Stand-in for Microsoft.Ink, the Tablet PC ink library: how a stroke is drawn.
using System.Drawing;

namespace Microsoft.Ink
{
    public class DrawingAttributes
    {
        /// <summary>Black by default.</summary>
        public Color Color = Color.Black;
        /// <summary>Pen width in ink units (HIMETRIC, 2540 to the inch).</summary>
        public float Width = 53f;
        /// <summary>0 is opaque, 255 invisible.</summary>
        public byte Transparency;
        public bool AntiAliased = true;

        public DrawingAttributes Clone()
        {
            return (DrawingAttributes)MemberwiseClone();
        }

        internal void CopyFrom(DrawingAttributes other)
        {
            Color = other.Color;
            Width = other.Width;
            Transparency = other.Transparency;
            AntiAliased = other.AntiAliased;
        }
    }
}
