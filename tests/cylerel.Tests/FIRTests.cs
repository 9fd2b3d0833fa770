/*
 * Checks the FIR filter. A 101-tap Hamming lowpass with a first argument of 0.1 must pass a 0.02
 * tone at unit level and hold a 0.3 tone below -40 dB. Process filters in place and carries its
 * delay line between calls until ClearHistory empties it.
 */
using System;
using cylerel.DSP;
using Xunit;

namespace cylerel.Tests
{
    public class FIRTests
    {
        /// <summary>
        /// Skipping the first 200 samples leaves out the start-up transient while the 101 taps
        /// fill.
        /// </summary>
        private static float SteadyPeak(float[] data)
        {
            float peak = 0;
            for (int i = 200; i < data.Length; i++)
            {
                peak = Math.Max(peak, Math.Abs(data[i]));
            }
            return peak;
        }

        [Fact]
        public void DesignLowpass_PassesLowTonesAndStopsHighOnes()
        {
            FIR filter = new FIR();
            filter.BCoeffs = FIR.DesignLowpass(0.1f, 101, Window.WindowType.Hamming);
            float[] low = Tones.Sine(0.02, 1, 1000);
            float[] high = Tones.Sine(0.3, 1, 1000);

            filter.Process(low);
            // Without this, the high tone would start with the low tone's history.
            filter.ClearHistory();
            filter.Process(high);

            Assert.InRange(SteadyPeak(low), 0.99f, 1.01f);
            Assert.True(Converter.LinearToDB(SteadyPeak(high)) < -40f);
        }

        [Fact]
        public void Process_KeepsItsDelayLineUntilClearHistory()
        {
            FIR filter = new FIR();
            filter.BCoeffs = FIR.DesignLowpass(0.2f, 11, Window.WindowType.Blackman);
            float[] whole = Tones.Sine(0.05, 1, 64);
            float[] first = new float[32];
            float[] second = new float[32];
            Array.Copy(whole, first, 32);
            Array.Copy(whole, 32, second, 0, 32);
            float[] again = (float[])first.Clone();

            filter.Process(whole);
            filter.ClearHistory();
            filter.Process(first);
            filter.Process(second);
            filter.ClearHistory();
            filter.Process(again);

            // Whole index 40 is second index 8, and the values match only if the delay line
            // carried over from the first half.
            Assert.Equal(whole[40], second[8], 6);
            // After ClearHistory, the same input gives the same output as a fresh start.
            Assert.Equal(first, again);
        }
    }
}
