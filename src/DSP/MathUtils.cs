using System;

namespace cylerel.DSP
{
    /// <summary>
    /// Math constants and helpers shared by the DSP routines.
    /// </summary>
    public static class MathUtils
    {
        /// <summary>
        /// Pi in single precision.
        /// </summary>
        public const float PI = (float)Math.PI;

        /// <summary>
        /// Two times pi.
        /// </summary>
        public const double TwoPi = 2.0 * Math.PI;

        /// <summary>
        /// Squares a value.
        /// </summary>
        public static float Sqr(float x)
        {
            return x * x;
        }

        /// <summary>
        /// Base 2 logarithm of an exact power of two, e.g. 1024 gives 10.
        /// </summary>
        public static int Log2(int n)
        {
            int bits = 0;
            while ((n >>= 1) > 0)
            {
                bits++;
            }
            return bits;
        }

        /// <summary>
        /// Two raised to the given power, e.g. 10 gives 1024.
        /// </summary>
        public static int Pow2(int power)
        {
            return 1 << power;
        }

        /// <summary>
        /// The smallest power of two at or above n, never below 2: 1000 gives 1024 and 1024 stays
        /// 1024.
        /// </summary>
        public static int NextPowerOf2(int n)
        {
            int power = 2;
            while (power < n)
            {
                power <<= 1;
            }
            return power;
        }

        /// <summary>
        /// The largest power of two at or below n, e.g. 40 gives 32.
        /// </summary>
        public static int PreviousPowerOf2(int n)
        {
            return Pow2(Log2(n));
        }

        /// <summary>
        /// Replaces data by a new array of the given length holding data at its start and zeros
        /// after it.
        /// </summary>
        public static void ZeroPad(ref float[] data, int length)
        {
            float[] padded = new float[length];
            Array.Copy(data, padded, Math.Min(data.Length, length));
            data = padded;
        }

        /// <summary>
        /// Replaces data by a new array holding its first length values.
        /// </summary>
        public static void Truncate(ref float[] data, int length)
        {
            ZeroPad(ref data, length);
        }
    }
}
