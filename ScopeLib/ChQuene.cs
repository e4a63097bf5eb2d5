using System;
using System.Globalization;
using System.IO;

namespace ScopeLib
{
    public delegate void DrawScreenHandler(object sender, EventArgs e);

    /// <summary>
    /// One channel's samples: X is the time in ms, Y the value. Samples are only appended, so a
    /// reader on another thread sees every point below Length.
    /// </summary>
    public class ChQuene
    {
        private double[] x = new double[1024];
        private double[] y = new double[1024];
        private int length;

        public string ChName = string.Empty;
        public int ChIndex;
        public int LostNum;
        public double SamplingTime;     //ms
        /// <summary>
        /// Set by a stop condition: the channel takes no more samples until Clear.
        /// </summary>
        public bool IsStopped;

        internal double[] XData { get { return x; } }
        /// <summary>
        /// The backing array, at least Length long; the FFT works on it in place.
        /// </summary>
        public double[] YData { get { return y; } }
        public int Length { get { return length; } }

        public void Add(double X, double Y)
        {
            if (IsStopped)
                return;
            if (length == x.Length)
            {
                double[] nx = new double[length * 2], ny = new double[length * 2];
                Array.Copy(x, nx, length);
                Array.Copy(y, ny, length);
                x = nx;
                y = ny;
            }
            x[length] = X;
            y[length] = Y;
            length++;
        }

        /// <summary>
        /// Drops the samples from index from on.
        /// </summary>
        public void Remove(int from)
        {
            if (from >= 0 && from < length)
                length = from;
        }

        public void Clear()
        {
            length = 0;
            LostNum = 0;
            IsStopped = false;
        }

        public void CopyInfo(ChQuene to)
        {
            to.ChName = ChName;
            to.ChIndex = ChIndex;
            to.SamplingTime = SamplingTime;
        }

        /// <summary>
        /// Reads back a file written by ScopeScreen.SaveAsTextFile.
        /// </summary>
        public void ReadFile(string path)
        {
            string[] lines = File.ReadAllLines(path);
            Clear();
            ChName = lines[0].Substring("Name:".Length);
            LostNum = Convert.ToInt32(lines[1].Substring("Lost Number:".Length));
            ChIndex = Convert.ToInt32(lines[2].Substring(lines[2].IndexOf("Index:") + "Index:".Length));
            for (int i = 3; i < lines.Length; i++)
            {
                string[] xy = lines[i].Split(',');
                if (xy.Length == 2)
                    Add(Convert.ToDouble(xy[0], CultureInfo.InvariantCulture), Convert.ToDouble(xy[1], CultureInfo.InvariantCulture));
            }
            if (length > 1)
                SamplingTime = x[1] - x[0];
        }
    }
}
