/*
 * Checks summary statistics, crossing counts and RMS level against hand-worked values for small
 * arrays.
 */
using System;
using cylerel.DSP;
using Xunit;

namespace cylerel.Tests
{
    public class StatsTests
    {
        [Fact]
        public void Moments_OfASmallArray()
        {
            float[] data = { 1, 2, 3, 4, 10 };

            Assert.Equal(4f, Stats.Mean(ref data));
            // Deviations from mean 4 are -3, -2, -1, 0, 6; their squares sum to 50, and 50 / (5 -
            // 1) = 12.5.
            Assert.Equal(12.5f, Stats.Variance(ref data), 5);
            Assert.Equal((float)Math.Sqrt(12.5), Stats.StandardDeviation(ref data), 5);
            Assert.Equal(2.4f, Stats.AverageDeviation(ref data), 5);
            Assert.Equal(180 / Math.Pow(12.5, 1.5) / 5, Stats.Skewness(ref data), 4);
            Assert.Equal(1394 / 156.25 / 5 - 3, Stats.Kurtosis(ref data), 4);
        }

        [Fact]
        public void Crossings_CountSignChanges()
        {
            float[] data = { 1, -1, 2, 0, -3 };
            float[] ramp = { 1, 2, 3, 4, 10 };

            // All four adjacent pairs count, zero included; the ramp minus its mean changes sign
            // at -1 to 0 and at 0 to 6.
            Assert.Equal(4, Stats.ZeroCrossings(ref data));
            Assert.Equal(0, Stats.ZeroCrossings(ref ramp));
            Assert.Equal(2, Stats.MeanCrossings(ref ramp));
        }

        [Fact]
        public void Level_RMS_OfABuffer()
        {
            float[] data = { 3, -4 };
            float[] empty = new float[0];

            // (9 + 16) / 2 = 12.5 under the root.
            Assert.Equal((float)Math.Sqrt(12.5), Level.RMS(ref data), 5);
            Assert.True(float.IsNaN(Level.RMS(ref empty)));
        }
    }
}
