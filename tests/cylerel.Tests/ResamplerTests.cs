/*
 * Runs Resampler.Resample, which changes a Signal in place, on one-tenth-second tones at 44.1 kHz.
 * The tests check the new rate and length, that a 1 kHz tone keeps its frequency, shape and level,
 * and that a tone above the new Nyquist frequency is strongly attenuated. MiddleRMS measures only
 * the middle half.
 */
using System;
using cylerel.DSP;
using evriNia.DSP;
using Xunit;

namespace cylerel.Tests
{
    public class ResamplerTests
    {
        /// <summary>
        /// RMS of the middle half, away from the edges the interpolation can't fill.
        /// </summary>
        private static float MiddleRMS(Signal signal)
        {
            float[] middle = new float[signal.Length / 2];
            // The window starts a quarter of the way in and is half the length long.
            Array.Copy(signal.Data, signal.Length / 4, middle, 0, middle.Length);
            return Level.RMS(ref middle);
        }

        [Theory]
        [InlineData(22050)]
        [InlineData(48000)]
        public void Resample_KeepsTheTonesFrequency(double newSampleRate)
        {
            Signal signal = new Signal(Tones.Sine(1000, 44100, 4410), 44100);

            Resampler.Resample(signal, newSampleRate, 32);

            Assert.Equal((float)newSampleRate, signal.SampleRate);
            // 0.1 s at the new rate is 2205 samples for 22050 Hz and 4800 for 48000 Hz.
            Assert.Equal((uint)(newSampleRate / 10), signal.Length);
            float[] data = signal.Data;
            // 0.1 s of 1 kHz crosses zero about 200 times, and the samples follow the sine.
            Assert.InRange(Stats.ZeroCrossings(ref data), 198, 201);
            float expected = Tones.Sine(1000, newSampleRate, data.Length)[data.Length / 2];
            Assert.Equal(expected, data[data.Length / 2], 2);
            // A full-scale sine has RMS √0.5, so this checks that the level survives.
            Assert.Equal((float)Math.Sqrt(0.5), MiddleRMS(signal), 2);
        }

        [Fact]
        public void Resample_Down_AttenuatesToneAboveTheNewNyquist()
        {
            // 15 kHz is above 11025 Hz, half of the 22050 Hz target rate.
            Signal signal = new Signal(Tones.Sine(15000, 44100, 4410), 44100);

            Resampler.Resample(signal, 22050, 32);

            Assert.True(MiddleRMS(signal) < 0.05f);
        }
    }
}
