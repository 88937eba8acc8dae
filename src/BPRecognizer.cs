using System;
using System.Drawing;
using Microsoft.Ink;

namespace ValroRia
{
    class BPRecognizer
    {
        private static BPRecognizer instance;
        private string lastBPName = "";

        public BPRecognizer()
        {
            instance = this;
        }

        public static BPRecognizer getInstance()
        {
            return instance;
        }

        public bool checkStroke(Stroke stroke, Strokes strokes, int slideNum)
        {
            return false;
        }

        public string getLastBPName()
        {
            return lastBPName;
        }
    }
}
