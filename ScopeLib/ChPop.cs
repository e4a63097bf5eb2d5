/*
 * Reads a ChQuene's samples as points, moving CurrIndex forward by a step on each pop so a caller
 * can thin out a long record. ResetPop sets the step and the start: either index 0, or the sample
 * nearest a given time as found by FindNearestIndex. RemainPopCount then gives the number of pops
 * left. LastPoint keeps the last popped point, and the other properties pass the source's channel
 * details through.
 */
using System;
using ZedGraph;

namespace ScopeLib
{
    /// <summary>
    /// A read cursor over a ChQuene that pops every step-th sample from CurrIndex on.
    /// </summary>
    public class ChPop
    {
        private int step = 1;
        private PointD last;

        public ChQuene Source;
        public int CurrIndex;

        public ChPop(ChQuene source)
        {
            Source = source;
        }

        public int Count { get { return Source.Length; } }
        public PointD this[int i] { get { return new PointD(Source.XData[i], Source.YData[i]); } }
        /// <summary>
        /// Ceiling of (Count - CurrIndex) / step: with Count 10, CurrIndex 3 and step 4, (10 - 3 +
        /// 3) / 4 = 2 pops, at indexes 3 and 7.
        /// </summary>
        public int RemainPopCount { get { return CurrIndex >= Count ? 0 : (Count - CurrIndex + step - 1) / step; } }
        public PointD LastPoint { get { return last; } }
        public double SamplingTime { get { return Source.SamplingTime; } }
        public string ChName { get { return Source.ChName; } }
        public int ChIndex { get { return Source.ChIndex; } }
        public int LostNum { get { return Source.LostNum; } }

        public PointD PopXY
        {
            get
            {
                last = this[CurrIndex];
                CurrIndex += step;
                return last;
            }
        }

        public PointPair PopPoint
        {
            get
            {
                PointD p = PopXY;
                return new PointPair(p.X, p.Y);
            }
        }

        public void ResetPop()
        {
            ResetPop(1);
        }

        public void ResetPop(int step)
        {
            CurrIndex = 0;
            // A step below 1 is raised to 1, so each pop moves the cursor forward.
            this.step = Math.Max(1, step);
        }

        public void ResetPop(double fromX, int step)
        {
            ResetPop(step);
            CurrIndex = FindNearestIndex(fromX);
        }

        /// <summary>
        /// The index of the sample whose time is nearest to x; 0 for an empty source.
        /// </summary>
        public int FindNearestIndex(double x)
        {
            double[] X = Source.XData;
            int lo = 0, hi = Count - 1;
            if (hi < 0)
                return 0;
            // Lower-bound search, relying on XData rising with the index: lo ends on the first
            // sample with X >= x, or on the last sample when every X is below x.
            while (lo < hi)
            {
                int mid = (lo + hi) / 2;
                if (X[mid] < x)
                    lo = mid + 1;
                else
                    hi = mid;
            }
            // Steps back when the previous sample is strictly closer, and a tie keeps the later
            // one. With X = 0, 2, 4 and x = 2.9, lo ends at 2, and 0.9 < 1.1 moves it to 1.
            if (lo > 0 && x - X[lo - 1] < X[lo] - x)
                lo--;
            return lo;
        }
    }
}
