// Stand-in for Microsoft.Ink, the Tablet PC ink library: handwriting recognition and ink
// division. The stand-in has no recogniser: a plain stand-in whose Divide() finds no units.
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Ink
{
    /// <summary>
    /// Recognizers hands out a Recognizer whose context a Divider takes; the Divider's constructor
    /// ignores both arguments, so every result enumerates empty.
    /// </summary>
    public class Recognizers
    {
        public Recognizer GetDefaultRecognizer()
        {
            return new Recognizer();
        }
    }

    public class Recognizer
    {
        public RecognizerContext CreateRecognizerContext()
        {
            return new RecognizerContext();
        }
    }

    public class RecognizerContext
    {
    }

    public class Divider
    {
        public Divider(Strokes strokes, RecognizerContext context)
        {
        }

        public DivisionResult Divide()
        {
            return new DivisionResult();
        }
    }

    public class DivisionResult
    {
        public DivisionUnits ResultByType(InkDivisionType divisionType)
        {
            return new DivisionUnits();
        }
    }

    public class DivisionUnits : IEnumerable
    {
        private readonly List<DivisionUnit> units = new List<DivisionUnit>();

        public IEnumerator GetEnumerator()
        {
            return units.GetEnumerator();
        }
    }

    public class DivisionUnit
    {
        public InkDivisionType DivisionType
        {
            get { return InkDivisionType.Drawing; }
        }

        public Strokes Strokes
        {
            get { return new Strokes(new Stroke[0]); }
        }
    }
}
