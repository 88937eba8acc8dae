// Stand-in for Microsoft.Ink, the Tablet PC ink library: the ink data, its strokes in order,
// saving and loading in the stand-in's own binary format, and an in-process ink clipboard.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace Microsoft.Ink
{
    public class Ink
    {
        private readonly List<Stroke> strokes = new List<Stroke>();
        private int nextId = 1;

        /// <summary>The stand-in's clipboard: copies of the strokes last copied or cut, shared by every ink.</summary>
        private static Ink clipboard;

        /// <summary>A new collection at each call, holding the same Stroke objects.</summary>
        public Strokes Strokes
        {
            get { return new Strokes(strokes); }
        }

        /// <summary>Appends a stroke with a new Id and default drawing attributes.</summary>
        public Stroke CreateStroke(Point[] points)
        {
            Stroke s = new Stroke(nextId++, points);
            strokes.Add(s);
            return s;
        }

        public Strokes CreateStrokes()
        {
            return new Strokes(new Stroke[0]);
        }

        public void DeleteStroke(Stroke stroke)
        {
            strokes.Remove(stroke);
        }

        public void DeleteStrokes()
        {
            strokes.Clear();
        }

        public void DeleteStrokes(Strokes strokesToDelete)
        {
            foreach (Stroke s in strokesToDelete)
                strokes.Remove(s);
        }

        /// <summary>Copies every stroke deeply, keeping the Ids.</summary>
        public Ink Clone()
        {
            Ink copy = new Ink();
            foreach (Stroke s in strokes)
                copy.strokes.Add(s.Copy(s.Id));
            copy.nextId = nextId;
            return copy;
        }

        /// <summary>Adds copies of the strokes, with new Ids, scaled to fit the rectangle.</summary>
        public void AddStrokesAtRectangle(Strokes source, Rectangle destination)
        {
            Strokes.MapOnto(AddCopies(source).Items, destination);
        }

        private Strokes AddCopies(Strokes source)
        {
            Strokes added = CreateStrokes();
            foreach (Stroke s in source)
            {
                Stroke copy = s.Copy(nextId++);
                strokes.Add(copy);
                added.Add(copy);
            }
            return added;
        }

        public void ClipboardCopy(Strokes source, InkClipboardFormats format, InkClipboardModes mode)
        {
            Ink held = new Ink();
            held.AddCopies(source);
            clipboard = held;
            if (mode == InkClipboardModes.Cut)
                DeleteStrokes(source);
        }

        public bool CanPaste()
        {
            return clipboard != null && clipboard.strokes.Count > 0;
        }

        /// <summary>Adds copies of the clipboard's strokes with their box's top-left corner at the point.</summary>
        public Strokes ClipboardPaste(Point destination)
        {
            if (!CanPaste())
                return CreateStrokes();
            Strokes pasted = AddCopies(clipboard.Strokes);
            Rectangle box = pasted.GetBoundingBox();
            pasted.Move(destination.X - box.X, destination.Y - box.Y);
            return pasted;
        }

        /// <summary>
        /// Every stroke's Id, points, drawing attributes and extended properties (Guid keys; string,
        /// bool and number values), in the stand-in's own format.
        /// </summary>
        public byte[] Save(PersistenceFormat format, CompressionMode compression)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter w = new BinaryWriter(stream);
            w.Write(nextId);
            w.Write(strokes.Count);
            foreach (Stroke s in strokes)
            {
                w.Write(s.Id);
                Point[] pts = s.GetPoints();
                w.Write(pts.Length);
                foreach (Point p in pts)
                {
                    w.Write(p.X);
                    w.Write(p.Y);
                }
                DrawingAttributes da = s.DrawingAttributes;
                w.Write(da.Color.ToArgb());
                w.Write(da.Width);
                w.Write(da.Transparency);
                w.Write(da.AntiAliased);
                w.Write(s.ExtendedProperties.Count);
                foreach (ExtendedProperty p in s.ExtendedProperties)
                {
                    w.Write(p.Id.ToByteArray());
                    WriteValue(w, p.Data);
                }
            }
            w.Flush();
            return stream.ToArray();
        }

        /// <summary>Replaces this ink's strokes with those saved in the bytes.</summary>
        public void Load(byte[] data)
        {
            BinaryReader r = new BinaryReader(new MemoryStream(data));
            strokes.Clear();
            nextId = r.ReadInt32();
            int count = r.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                int id = r.ReadInt32();
                Point[] pts = new Point[r.ReadInt32()];
                for (int j = 0; j < pts.Length; j++)
                    pts[j] = new Point(r.ReadInt32(), r.ReadInt32());
                Stroke s = new Stroke(id, pts);
                s.DrawingAttributes.Color = Color.FromArgb(r.ReadInt32());
                s.DrawingAttributes.Width = r.ReadSingle();
                s.DrawingAttributes.Transparency = r.ReadByte();
                s.DrawingAttributes.AntiAliased = r.ReadBoolean();
                int props = r.ReadInt32();
                for (int j = 0; j < props; j++)
                {
                    Guid key = new Guid(r.ReadBytes(16));
                    s.ExtendedProperties.Add(key, ReadValue(r));
                }
                strokes.Add(s);
            }
        }

        private static void WriteValue(BinaryWriter w, object value)
        {
            if (value is string) { w.Write((byte)0); w.Write((string)value); }
            else if (value is bool) { w.Write((byte)1); w.Write((bool)value); }
            else if (value is int) { w.Write((byte)2); w.Write((int)value); }
            else if (value is long) { w.Write((byte)3); w.Write((long)value); }
            else if (value is float) { w.Write((byte)4); w.Write((float)value); }
            else if (value is double) { w.Write((byte)5); w.Write((double)value); }
            else throw new ArgumentException("Extended property values are strings, booleans or numbers.");
        }

        private static object ReadValue(BinaryReader r)
        {
            switch (r.ReadByte())
            {
                case 0: return r.ReadString();
                case 1: return r.ReadBoolean();
                case 2: return r.ReadInt32();
                case 3: return r.ReadInt64();
                case 4: return r.ReadSingle();
                default: return r.ReadDouble();
            }
        }
    }
}
