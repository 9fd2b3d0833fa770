/*
 * Checks the cepstrum types with three tests that share no state. A 1 kHz tone must give 20 finite
 * coefficients whose inverse cosine transform peaks in the tone's mel band. Normalize on a
 * hand-filled frame must divide every value by the largest absolute one. A cepstrogram of a 440 Hz
 * tone must give one frame per slide, with its values spread over exactly 0 to 1 once normalized.
 */
using System;
using cylerel.DSP;
using Xunit;

namespace cylerel.Tests
{
    public class CepstrumTests
    {
        [Fact]
        public void Cepstrum_OfATone_PutsItsEnergyInTheToneMelBand()
        {
            Cepstrum cepstrum = new Cepstrum(Tones.Sine(1000, 44100, 2048, 100), 20, 100, 8000, 44100, 1);

            Assert.Equal(20, cepstrum.Magnitudes.Length);
            Assert.All(cepstrum.Magnitudes, c => Assert.True(float.IsFinite(c)));
            // The coefficients are a DCT-II of the log band energies; undoing it (the constant
            // term aside) gives the band with the most energy. 1 kHz lies mostly in band 6 of
            // 20 mel bands from 100 to 8000 Hz.
            int loudest = -1;
            // Starting at the lowest double means the first band always becomes the first
            // candidate.
            double loudestLevel = double.MinValue;
            for (int n = 0; n < 20; n++)
            {
                double level = 0;
                for (int m = 1; m < 20; m++)
                {
                    // cos(π m (n + 0.5) / 20) is the DCT-II basis at band n, so this sum over
                    // coefficients is the inverse transform, up to scale, of the log energy of
                    // band n.
                    level += cepstrum.Magnitudes[m] * Math.Cos(Math.PI * m * (n + 0.5) / 20);
                }
                if (level > loudestLevel)
                {
                    loudestLevel = level;
                    loudest = n;
                }
            }
            Assert.Equal(6, loudest);
        }

        [Fact]
        public void Normalize_DividesByTheLargestMagnitude()
        {
            // Three coefficients, set by hand below, so the expected result can be worked out
            // exactly.
            Cepstrum cepstrum = new Cepstrum(3);
            cepstrum.Magnitudes[0] = 2;
            cepstrum.Magnitudes[1] = -4;
            cepstrum.Magnitudes[2] = 1;

            // The largest absolute value is 4 and the sign is kept: 2 / 4 = 0.5, -4 / 4 = -1, 1 /
            // 4 = 0.25.
            cepstrum.Normalize();

            Assert.Equal(new float[] { 0.5f, -1, 0.25f }, cepstrum.Magnitudes);
        }

        [Fact]
        public void Cepstrogram_HasAFramePerSlide_AndNormalizesToZeroOne()
        {
            float[] data = Tones.Sine(440, 16000, 5000, 100);

            // Both 1024 arguments give five frames for 5000 samples, which is ceil(5000 / 1024),
            // so the last partial block still makes a frame.
            Cepstrogram cepstrogram = new Cepstrogram(data, 1024, 13, 100, 8000, 1, 1024, Window.WindowType.Hamming, 16000);
            cepstrogram.Normalize();

            Assert.Equal(5, cepstrogram.Frames.Length);
            // Minimum and maximum are taken over all frames together, so the 0 to 1 range is
            // checked for the whole cepstrogram, not for each frame.
            float min = float.MaxValue, max = float.MinValue;
            foreach (Cepstrum frame in cepstrogram.Frames)
            {
                Assert.Equal(13, frame.Magnitudes.Length);
                foreach (float value in frame.Magnitudes)
                {
                    min = Math.Min(min, value);
                    max = Math.Max(max, value);
                }
            }
            Assert.Equal(0f, min);
            Assert.Equal(1f, max);
        }
    }
}
