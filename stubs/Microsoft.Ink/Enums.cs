// Stand-in for Microsoft.Ink, the Tablet PC ink library, which no registry serves and which
// does not run on Linux. Only the enum values the program names are here.
using System;

namespace Microsoft.Ink
{
    public enum PersistenceFormat
    {
        InkSerializedFormat
    }

    public enum CompressionMode
    {
        Default,
        Maximum
    }

    [Flags]
    public enum InkClipboardFormats
    {
        Default = 1
    }

    public enum InkClipboardModes
    {
        Copy,
        Cut
    }

    public enum InkOverlayEditingMode
    {
        Ink,
        Delete,
        Select
    }

    public enum SystemGesture
    {
        Tap,
        DoubleTap
    }

    public enum InkDivisionType
    {
        Drawing
    }
}
