/*
 * Checks the Fourier routines against direct sums or known tones. The complex, interleaved and
 * short-time FFTs are matched against an unscaled positive-exponent DFT, and a real
 * forward-then-inverse pair is checked. The magnitude spectrum and Goertzel are checked at a
 * sine's bin, and the DCT and DST against their sums. The Hilbert transform of a cosine and the
 * peak band of both constant-Q routines are also checked. Transforms overwrite their arrays, so
 * inputs are cloned first.
 */
using System;
using System.Linq;
using cylerel.DSP;
using Xunit;

namespace cylerel.Tests
{
    public class FourierTests
    {
        [Fact]
        public void FFT_OnComplexAndInterleavedData_GivesTheUnscaledPositiveExponentTransform()
        {
            const int n = 64;
            Random random = new Random(1);
            Complex[] complex = new Complex[n];
            float[] interleaved = new float[2 * n];
            for (int i = 0; i < n; i++)
            {
                complex[i] = new Complex((float)random.NextDouble() - 0.5f, (float)random.NextDouble() - 0.5f);
                interleaved[2 * i] = complex[i].Re;
                interleaved[2 * i + 1] = complex[i].Im;
            }
            float[] stft = (float[])interleaved.Clone();
            Complex[] input = (Complex[])complex.Clone();

            Fourier.FFT(complex, n, TransformDirection.Forward);
            Fourier.FFT(interleaved, n, TransformDirection.Forward);
            Fourier.ShortTimeFourierTransform(stft, n, TransformDirection.Forward);

            for (int k = 0; k < n; k++)
            {
                double re = 0, im = 0;
                for (int j = 0; j < n; j++)
                {
                    // The angle enters with a plus sign, so each term is x_j · e^{+2πijk/n}, with
                    // no 1/n factor.
                    double angle = 2 * Math.PI * j * k / n;
                    re += input[j].Re * Math.Cos(angle) - input[j].Im * Math.Sin(angle);
                    im += input[j].Re * Math.Sin(angle) + input[j].Im * Math.Cos(angle);
                }
                Assert.Equal(re, complex[k].Re, 3);
                Assert.Equal(im, complex[k].Im, 3);
                Assert.Equal(complex[k].Re, interleaved[2 * k], 3);
                Assert.Equal(complex[k].Im, interleaved[2 * k + 1], 3);
                Assert.Equal(complex[k].Re, stft[2 * k], 3);
                Assert.Equal(complex[k].Im, stft[2 * k + 1], 3);
            }
        }

        [Fact]
        public void RealFFT_ForwardThenInverse_GivesTheInputTimesHalfN()
        {
            float[] data = Tones.Sine(3, 32, 32, 1, 0.3);
            float[] copy = (float[])data.Clone();

            // The real forward-then-inverse pair scales by n / 2 = 16 rather than returning the
            // input.
            Fourier.RealFFT(copy, 32, TransformDirection.Forward);
            Fourier.RealFFT(copy, 32, TransformDirection.Backwards);

            for (int i = 0; i < 32; i++)
            {
                Assert.Equal(data[i] * 16, copy[i], 3);
            }
        }

        [Fact]
        public void MagnitudeSpectrum_AndGoertzel_FindASineAtItsBin()
        {
            float[] data = Tones.Sine(8, 64, 64);

            Spectrum spectrum = Fourier.MagnitudeSpectrum(data);

            // 64 real samples give bins 0 to 32.
            Assert.Equal(33, spectrum.Magnitudes.Length);
            for (int k = 0; k < 33; k++)
            {
                // Exactly 8 cycles fit, so a unit sine puts 64 / 2 = 32 in bin 8 and nothing
                // elsewhere.
                Assert.Equal(k == 8 ? 32f : 0f, spectrum.Magnitudes[k], 3);
            }
            // At an 8000 Hz rate, 1000 Hz is bin 1000 · 64 / 8000 = 8. The result 1024 is 32², the
            // squared magnitude. At 2000 Hz, bin 16 is empty.
            Assert.Equal(1024f, Fourier.Goertzel(ref data, 1000f, 8000f), 1);
            Assert.Equal(0f, Fourier.Goertzel(ref data, 2000f, 8000f), 1);
        }

        [Fact]
        public void DCTransform_AndDST_MatchTheirSums()
        {
            float[] data = { 1, -2, 0.5f, 3, 0, -1, 2, 0.25f };

            float[] dct = Fourier.DCTransform(data);
            float[] dst = Fourier.DST(data);

            for (int i = 0; i < data.Length; i++)
            {
                double c = 0, s = 0;
                for (int j = 0; j < data.Length; j++)
                {
                    // These transforms use cos(πij/N) and sin(πij/N), without the half-sample
                    // shift.
                    c += data[j] * Math.Cos(Math.PI * i * j / data.Length);
                    s += data[j] * Math.Sin(Math.PI * i * j / data.Length);
                }
                Assert.Equal(c, dct[i], 4);
                Assert.Equal(s, dst[i], 4);
            }
        }

        [Fact]
        public void Hilbert_OfACosine_IsTheSine()
        {
            // A phase of π/2 turns the sine into a cosine.
            float[] cosine = Tones.Sine(4, 64, 64, 1, Math.PI / 2);
            float[] sine = Tones.Sine(4, 64, 64);

            float[] hilbert = Fourier.Hilbert(ref cosine);

            for (int i = 0; i < 64; i++)
            {
                Assert.Equal(sine[i], hilbert[i], 3);
            }
        }

        [Fact]
        public void ConstantQ_AndConstantQSpectrum_PeakAtTheSinesBand()
        {
            // 12 bands an octave from 110 Hz, so 220 Hz is band 12 and 880 Hz band 36.
            Fourier fourier = (Fourier)Activator.CreateInstance(typeof(Fourier), true);
            foreach (int band in new[] { 12, 36 })
            {
                double frequency = 110 * Math.Pow(2, band / 12.0);

                // ConstantQ gets 2048 samples and ConstantQSpectrum gets 8192.
                float[] energies = fourier.ConstantQ(Tones.Sine(frequency, 8000, 2048), 12, 110, 1760, 8000);
                float[] spectrum = Fourier.ConstantQSpectrum(Tones.Sine(frequency, 8000, 8192), 12, 110, 1760, 8000);

                Assert.Equal(band, Array.IndexOf(energies, energies.Max()));
                float[] magnitudes = new float[spectrum.Length / 2];
                for (int k = 0; k < magnitudes.Length; k++)
                {
                    // The spectrum holds real and imaginary parts in pairs, so each band's
                    // magnitude is the length of its pair.
                    magnitudes[k] = (float)Math.Sqrt(spectrum[2 * k] * spectrum[2 * k] + spectrum[2 * k + 1] * spectrum[2 * k + 1]);
                }
                Assert.Equal(band, Array.IndexOf(magnitudes, magnitudes.Max()));
            }
        }
    }
}
