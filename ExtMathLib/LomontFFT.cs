using System;

namespace ExtMathLib
{
    public static class LomontFFT
    {
        /// <summary>
        /// Radix-2 FFT of the n real samples data[0..n), n a power of two; in place, data[k]
        /// becomes the magnitude |X_k|.
        /// </summary>
        public static void FFT(double[] data, int n)
        {
            var im = new double[n];
            FFT(data, im, n);
            for (int k = 0; k < n; k++)
                data[k] = Math.Sqrt(data[k] * data[k] + im[k] * im[k]);
        }

        /// <summary>
        /// Radix-2 FFT of the n complex samples re[k] + i im[k], n a power of two, in place.
        /// </summary>
        public static void FFT(double[] re, double[] im, int n)
        {
            for (int i = 0, j = 0; i < n; i++)
            {
                if (i < j)
                {
                    double t = re[i]; re[i] = re[j]; re[j] = t;
                    t = im[i]; im[i] = im[j]; im[j] = t;
                }
                // j runs through i's bit-reversed values.
                int bit = n >> 1;
                for (; bit > 0 && (j & bit) != 0; bit >>= 1)
                    j ^= bit;
                j |= bit;
            }

            for (int len = 2; len <= n; len <<= 1)
            {
                double angle = -2 * Math.PI / len;
                for (int start = 0; start < n; start += len)
                    for (int k = 0; k < len / 2; k++)
                    {
                        double wr = Math.Cos(angle * k), wi = Math.Sin(angle * k);
                        int a = start + k, b = a + len / 2;
                        double tr = re[b] * wr - im[b] * wi, ti = re[b] * wi + im[b] * wr;
                        re[b] = re[a] - tr;
                        im[b] = im[a] - ti;
                        re[a] += tr;
                        im[a] += ti;
                    }
            }
        }
    }
}
