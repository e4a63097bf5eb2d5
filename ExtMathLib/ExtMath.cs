namespace ExtMathLib
{
    public static class ExtMath
    {
        /// <summary>
        /// The power of two nearest to n (the larger one on a tie); 1 for n below 2.
        /// </summary>
        public static int NearestPowerOfTwo(int n)
        {
            int p = 1;
            while (p * 2 <= n)
                p *= 2;
            return (n - p < p * 2 - n) ? p : p * 2;
        }
    }
}
