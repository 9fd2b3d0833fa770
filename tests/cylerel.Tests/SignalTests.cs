/*
 * Checks Signal's sample-by-sample operators, including which sample rate and Offset the result
 * carries, and its peak and RMS normalisation. The tests also cover what each returns and how it
 * treats all-zero data.
 */
using System;
using Xunit;

namespace cylerel.Tests
{
    public class SignalTests
    {
        [Fact]
        public void Operators_WorkSampleBySample_AndAZeroDivisorGivesZero()
        {
            Signal x = new Signal(new float[] { 1, 2, 3, 4 }, 100);
            Signal y = new Signal(new float[] { 2, 0, 1, 4 }, 50);
            x.Offset = 7;

            // Sample rates 100 and 50 differ, yet the operators still combine the data sample by
            // sample.
            Assert.Equal(new float[] { 3, 2, 4, 8 }, (x + y).Data);
            Assert.Equal(new float[] { -1, 2, 2, 0 }, (x - y).Data);
            Assert.Equal(new float[] { 2, 0, 3, 16 }, (x * y).Data);
            Assert.Equal(new float[] { 0.5f, 1, 1.5f, 2 }, (x / 2).Data);
            Signal quotient = x / y;
            // 2 / 0 gives 0 instead of infinity. The quotient keeps x's Offset and sample rate, as
            // x * 3 does, while x + y comes back with Offset 0.
            Assert.Equal(new float[] { 0.5f, 0, 3, 1 }, quotient.Data);
            Assert.Equal(7u, quotient.Offset);
            Assert.Equal(100f, quotient.SampleRate);
            Assert.Equal(7u, (x * 3).Offset);
            Assert.Equal(0u, (x + y).Offset);
        }

        [Fact]
        public void Normalize_ScalesToThePeak_AndLeavesSilenceAlone()
        {
            Signal signal = new Signal(new float[] { 0.5f, -2, 1 }, 100);
            Signal silence = new Signal(3, 100);

            // The peak |-2| = 2 is returned and every sample is divided by it. Silence returns 0
            // and is left as zeros.
            Assert.Equal(2f, signal.Normalize());
            Assert.Equal(new float[] { 0.25f, -1, 0.5f }, signal.Data);
            Assert.Equal(0f, silence.Normalize());
            Assert.Equal(new float[3], silence.Data);
        }

        [Fact]
        public void NormalizeRMS_ReachesTheTargetLevel()
        {
            Signal signal = new Signal(new float[] { 0.5f, -0.5f, 0.5f, -0.5f }, 100);

            Assert.Equal(0.5f, signal.CalculateRMSLevel());
            // The RMS is 0.5, so reaching 0.25 takes gain 0.5, which is the value returned.
            // Silence returns 1 and is left untouched.
            Assert.Equal(0.5f, signal.NormalizeRMS(0.25f));
            Assert.Equal(0.25f, signal.CalculateRMSLevel());

            Signal silence = new Signal(new float[3], 100);
            Assert.Equal(1f, silence.NormalizeRMS(0.25f));
            Assert.Equal(new float[3], silence.Data);
        }
    }
}
