// Stand-in for the SlideViewer library, which writes the .csd document format and which no
// registry serves. Every class is serialisable and keeps what it is given; the program writes
// the document with BinaryFormatter.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using Microsoft.Ink;

[assembly: InternalsVisibleTo("ValroRia.Tests")]

namespace SlideViewer
{
    /// <summary>
    /// A CSDDocument holds an LxpDocument of title, author and version data and, once SetInfo is
    /// called, a PresentationDeck whose slides and overlays are keyed by index, a later set
    /// replacing an earlier one; an overlay's InkScribble holds the ink as saved bytes.
    /// </summary>
    [Serializable]
    public enum SlideMode
    {
        Default,
        Instructor
    }

    [Serializable]
    public class PresentationDeck
    {
        internal readonly string fileName;
        internal readonly string path;
        internal readonly Guid deckGuid = Guid.NewGuid();
        internal readonly Dictionary<int, Slide> slides = new Dictionary<int, Slide>();
        internal readonly Dictionary<int, SlideOverlay> overlays = new Dictionary<int, SlideOverlay>();

        public PresentationDeck(string fileName, string path)
        {
            this.fileName = fileName;
            this.path = path;
        }

        public Guid DeckGuid
        {
            get { return deckGuid; }
        }

        public void SetSlide(int index, Slide slide)
        {
            slides[index] = slide;
        }

        public void SetOverlay(int index, SlideOverlay overlay)
        {
            overlays[index] = overlay;
        }
    }

    [Serializable]
    public class LxpDocument
    {
        internal readonly string author;
        internal readonly string description;
        internal readonly string id;
        internal readonly string title;
        internal readonly int version;
        internal readonly PresentationDeck deck;

        public LxpDocument(string author, string description, string id, string title, int version, PresentationDeck deck)
        {
            this.author = author;
            this.description = description;
            this.id = id;
            this.title = title;
            this.version = version;
            this.deck = deck;
        }
    }

    [Serializable]
    public class CSDDocument
    {
        internal readonly LxpDocument info;
        internal PresentationDeck deck;

        public CSDDocument(LxpDocument info)
        {
            this.info = info;
        }

        public void SetInfo(PresentationDeck deck)
        {
            this.deck = deck;
        }
    }

    [Serializable]
    public class Slide
    {
        internal readonly Dictionary<SlideMode, Bitmap> images = new Dictionary<SlideMode, Bitmap>();

        /// <summary>Keeps one image for each mode.</summary>
        public void SetImage(SlideMode mode, Bitmap image)
        {
            images[mode] = image;
        }
    }

    [Serializable]
    public class SlideOverlay
    {
        public InkScribble UserScribble;
    }

    /// <summary>Keeps the ink as the bytes of Ink.Save, since Ink itself is not serialisable.</summary>
    [Serializable]
    public class InkScribble
    {
        internal readonly byte[] ink;

        public InkScribble(Ink ink)
        {
            this.ink = ink.Save(PersistenceFormat.InkSerializedFormat, CompressionMode.Default);
        }
    }
}
