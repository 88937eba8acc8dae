/*
 * Wraps an Ink object so it can take part in .NET serialization. The ink is stored as an Ink
 * Serialized Format byte array under the key "ink" and loaded back into a new Ink when read.
 */
using System;
using Microsoft.Ink;
using System.Runtime.Serialization;

namespace ValroRia
{
    [Serializable()]
    public class SerializableInk : ISerializable
    {
        public Ink ink;

        public SerializableInk(Ink i)
        {
            ink = i;
        }

        // mandatory constructor for reading from disk
        protected SerializableInk(SerializationInfo info, StreamingContext context)
        {
            ink = new Ink();
            ink.Load((byte[])info.GetValue("ink", (new byte[]{}).GetType()));
        }

        // mandatory serialization function
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Maximum compression trades save time for smaller stored data.
            byte[] bytes = ink.Save(PersistenceFormat.InkSerializedFormat, CompressionMode.Maximum);
            info.AddValue("ink", bytes);
        }
    }
}
