/*
 * Holds reference shape metrics, labeled "Dash" or "Star", parsed from two embedded text
 * resources, plus any added at run time. The constructor registers the object as the shared
 * instance and then loads both sample sets. addMetric appends entries, and removeMetrics drops
 * those flagged as training. Loaded samples keep their flag false, so they survive removal.
 * Metrics exposes the live list, not a copy.
 */
using System;
using System.Collections.Generic;

namespace ValroRia
{
    [Serializable]
    public struct weights
    {
        public double boundingBox;
        public double strokeMargin;
        public double numIntersection;
        public double density;
        public double start;
    }
    [Serializable]
    struct referenceBPMetrics
    {
        public int boundingBoxWidth;
        public int boundingBoxHeight;
        public int strokeMargin;
        public int numIntersection;
        public double density;
        public double intersectDist;
        public string name;
        public weights BPWeights;
        public bool training;
    }
    [Serializable]
    class BPMetric
    {
        /// <summary>
        /// Returned by getInstance; it is null until a constructor or setInstance runs, and then
        /// holds whichever object ran last.
        /// </summary>
        private static BPMetric instance;
        private List<referenceBPMetrics> metrics = new List<referenceBPMetrics>();
        public BPMetric()
        {
            instance = this;
            LoadBPSamples(Resource1.BPDash, "Dash");
            LoadBPSamples(Resource1.BPStar, "Star");
        }
        public void setInstance()
        {
            instance = this;
        }

        public List<referenceBPMetrics> Metrics
        {
            get { return metrics; }
        }

        public void removeMetrics()
        {
            for (int i = 0; i < metrics.Count; i++ )
            {
                if (metrics[i].training)
                {
                    metrics.Remove(metrics[i]);
                    // Stepping back one index makes the loop check the element that shifted into
                    // the removed slot; without it, consecutive training entries would be skipped.
                    i--;
                }
            }
        }

        public void addMetric(referenceBPMetrics m)
        {
            metrics.Add(m);
        }
        public static BPMetric getInstance()
        {
            return instance;
        }
        private void LoadBPSamples(string bp, string name)
        {
            string[] lines = bp.Split('\n');
            weights w;
            w.boundingBox = double.Parse(lines[0]);
            w.strokeMargin = double.Parse(lines[1]);
            w.numIntersection = double.Parse(lines[2]);
            w.density = double.Parse(lines[3]);
            w.start = double.Parse(lines[4]);
            string[] data;
            // Each sample is a group of five label:value lines after the five weight lines. The
            // bound ignores the final line, such as an empty one after a trailing newline. With 16
            // lines, groups start at 5 and 10.
            for (int i = 5; i < lines.Length - 1; i+=5)
            {
                string line = lines[i];
                referenceBPMetrics p;
                data = line.Split(':');
                p.boundingBoxHeight = Int32.Parse(data[1]);
                line = lines[i + 1];
                data = line.Split(':');
                p.boundingBoxWidth = Int32.Parse(data[1]);
                line = lines[i + 2];
                data = line.Split(':');
                p.strokeMargin =Int32.Parse(data[1]);
                line = lines[i + 3];
                data = line.Split(':');
                p.density = Double.Parse(data[1]);
                line = lines[i + 4];
                data = line.Split(':');
                p.numIntersection = Int32.Parse(data[1]);
                // All samples from one resource share the same weights.
                p.BPWeights = w;
                p.name = name;
                p.intersectDist = 200;
                p.training = false;
                metrics.Add(p);
            }
        }
    }
}
