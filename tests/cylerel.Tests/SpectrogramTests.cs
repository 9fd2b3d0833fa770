/*
 * Builds spectrograms of a 440 Hz sine at 8 kHz with 256-sample Hanning frames that start every
 * 200 samples. The tests check how many frames there are and their offsets and sizes, that
 * Normalize scales every frame by one shared peak, and that Compare averages the per-frame
 * distances only when the frame counts match.
 */
using System;
using cylerel.DSP;
using Xunit;

namespace cylerel.Tests
{
    public class SpectrogramTests
    {
        private static Spectrogram Of(int length, float amplitude)
        {
            return new Spectrogram(Tones.Sine(440, 8000, length, amplitude), 256, 200, Window.WindowType.Hanning, 8000);
        }

        [Fact]
        public void Spectrogram_HasAFramePerSlide_WithItsOffset()
        {
            Spectrogram spectrogram = Of(1000, 1);

            // One frame starts at each multiple of 200 below 1000, at 0, 200, 400, 600 and 800.
            // Each frame has 256 / 2 + 1 = 129 magnitudes.
            Assert.Equal(5, spectrogram.Frames.Length);
            for (int i = 0; i < 5; i++)
            {
                Assert.Equal((uint)(i * 200), spectrogram.Frames[i].Offset);
                Assert.Equal(129, spectrogram.Frames[i].Magnitudes.Length);
                Assert.Equal(8000f, spectrogram.Frames[i].SampleRate);
            }
        }

        [Fact]
        public void Normalize_ScalesAllFramesByTheOnePeak()
        {
            Spectrogram spectrogram = Of(1000, 3);
            // Bin 14 holds the tone, since 440 / 8000 * 256 ≈ 14.1. Keeping this ratio shows that
            // all frames were divided by the same value.
            float before = spectrogram.Frames[4].Magnitudes[14] / spectrogram.Frames[0].Magnitudes[14];

            spectrogram.Normalize();

            float max = 0;
            foreach (Spectrum frame in spectrogram.Frames)
            {
                foreach (float magnitude in frame.Magnitudes)
                {
                    max = Math.Max(max, magnitude);
                }
            }
            Assert.Equal(1f, max);
            Assert.Equal(before, spectrogram.Frames[4].Magnitudes[14] / spectrogram.Frames[0].Magnitudes[14], 4);
        }

        [Fact]
        public void Compare_IsTheMeanFrameDistance_OrZeroForOtherFrameCounts()
        {
            Spectrogram a = Of(1000, 1);
            Spectrogram b = Of(1000, 2);
            Spectrogram shorter = Of(600, 2);
            AbsoluteDistance distance = new AbsoluteDistance();
            float expected = 0;
            for (int i = 0; i < 5; i++)
            {
                // The expected value is the mean of the five per-frame distances.
                expected += a.Frames[i].Compare(ref b.Frames[i], distance) / 5;
            }

            Assert.True(expected > 0);
            Assert.Equal(expected, a.Compare(ref b, distance), 3);
            // 600 samples give only 3 frames against 5, so Compare returns 0.
            Assert.Equal(0f, a.Compare(ref shorter, distance));
        }
    }
}
