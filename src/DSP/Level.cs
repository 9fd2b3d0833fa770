using System;

namespace cylerel.DSP
{
    /// <summary>
    /// Compute the RMS level of a signal.
    /// </summary>
    public class Level
    {
        /// <summary>
        /// Compute RMS level of the specified sound buffer.
        /// </summary>
        /// <param name="data">The sound buffer to process</param>
        /// <returns>The RMS level in linear values</returns>
        public static float RMS(ref float[] data)
        {
            float sum = 0f;
            for (uint s = 0; s < data.Length; s++)
            {
                sum += MathUtils.Sqr(data[s]);
            }

            // For an empty buffer this is 0f / 0, which in float arithmetic is NaN, so NaN is
            // returned.
            return (float)System.Math.Sqrt(sum / data.Length);
        }
    }
}
