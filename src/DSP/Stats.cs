/*
 * Computes summary statistics over a float array with static methods. Variance feeds
 * StandardDeviation, and Skewness and Kurtosis standardize each sample with it and Mean.
 */
using System;

namespace cylerel.DSP
{
    public class Stats
    {

        /// <summary>
        /// Private, so the class is never instantiated and only holds static methods.
        /// </summary>
        private Stats()
        {
        }

        public static float Mean(ref float[] data)
        {
            float retVal = 0;
            int n = data.Length;
            for (int i = 0; i < n; i++)
                retVal = retVal + data[i];

            // An empty array gives 0/0 in float arithmetic, so the result is NaN.
            retVal = retVal / n;

            return retVal;
        }

        public static float Variance(ref float[] data)
        {
            float retVal = 0;
            float m = Mean(ref data);
            int n = data.Length;

            for (int i = 0; i < n; i++)
                retVal = retVal + (float) Math.Pow((data[i] - m), 2);

            // Divides by n-1, giving the sample variance; a single-element array yields NaN.
            retVal = retVal / (n-1);

            return retVal;
        }

        public static float StandardDeviation(ref float[] data)
        {
            return (float) Math.Sqrt( Variance(ref data));
        }

        public static float AverageDeviation(ref float[] data)
        {
            float retVal = 0;
            float m = Mean(ref data);
            int n = data.Length;

            for (int i = 0; i < n; i++)
                retVal = retVal + Math.Abs((data[i] - m));

            retVal = retVal / n;

            return retVal;
        }

        public static float Skewness(ref float[] data)
        {
            float retVal = 0;
            float m = Mean(ref data);
            float sigma = StandardDeviation(ref data);
            int n = data.Length;
            for (int i = 0; i < n; i++)
                retVal = retVal + (float) Math.Pow( ((data[i] - m) / (sigma)), 3.0);

            // Deviations are scaled by the n-1 standard deviation but averaged over n; constant
            // data makes sigma 0 and the result NaN.
            retVal = retVal / n;

            return retVal;
        }

        public static float Kurtosis(ref float[] data)
        {
            float retVal = 0;
            float m = Mean(ref data);
            float sigma = StandardDeviation(ref data);
            int n = data.Length;
            for (int i = 0; i < n; i++)
                retVal = retVal + (float) Math.Pow( ((data[i] - m) / (sigma)), 4.0);

            // Subtracting 3 gives excess kurtosis.
            retVal = retVal / n - 3;

            return retVal;
        }

        public static int ZeroCrossings(ref float[] data)
        {
            int retVal = 0;
            // Math.Sign returns 0 for zero samples, so touching zero counts twice: [1, 0, -1] and
            // [1, 0, 1] both yield 2.
            for (int i = 0; i < data.Length - 1; i++)
                if (Math.Sign(data[i]) != Math.Sign(data[i + 1]))
                    retVal++;
            return retVal;
        }

        public static int MeanCrossings(ref float[] data)
        {
            int retVal = 0;
            // Counts sign changes of each sample minus the mean, treating zero as ZeroCrossings
            // does.
            float m = Mean(ref data);

            for (int i = 0; i < data.Length - 1; i++)
                if (Math.Sign(data[i] - m) != Math.Sign(data[i + 1] - m))
                    retVal++;

            return retVal;
        }
    }
}
