/*
 * Tests Spectrum end to end. It covers construction with padding, the arithmetic operators,
 * conversion between scales relative to the peak, and normalisation. It also covers peak picking
 * by position or height, the band around a peak, interpolated extents, and comparison through an
 * ISpectralDistance. AbsoluteDistance is the distance the tests pass in, and TwoTones builds a
 * windowed spectrum whose peaks fall exactly on bins.
 */
using System;
using System.Collections.Generic;
using cylerel.DSP;
using Xunit;

namespace cylerel.Tests
{
    /// <summary>
    /// The distance a caller hands in: the sum of absolute magnitude differences.
    /// </summary>
    internal class AbsoluteDistance : ISpectralDistance
    {
        /// <summary>
        /// Sums |m1 - m2| over spectrum1's magnitudes, which requires spectrum2 to have at least as
        /// many.
        /// </summary>
        public float Calculate(Spectrum spectrum1, Spectrum spectrum2)
        {
            float sum = 0;
            for (int i = 0; i < spectrum1.Magnitudes.Length; i++)
            {
                sum += Math.Abs(spectrum1.Magnitudes[i] - spectrum2.Magnitudes[i]);
            }
            return sum;
        }
    }

    public class SpectrumTests
    {
        /// <summary>
        /// The Hann-windowed magnitude spectrum of 1000 Hz at amplitude 0.5 and 2500 Hz at 1,
        /// 1024 samples at 8 kHz.
        /// </summary>
        internal static Spectrum TwoTones()
        {
            float[] data = new float[1024];
            for (int i = 0; i < data.Length; i++)
            {
                // At 8 kHz with 1024 samples, 1000 Hz falls on bin 128 and 2500 Hz on bin 320.
                data[i] = (float)(0.5 * Math.Sin(2 * Math.PI * 1000 * i / 8000) + Math.Sin(2 * Math.PI * 2500 * i / 8000));
            }
            Window.ApplyWindow(data, Window.WindowType.Hanning);
            Spectrum spectrum = Fourier.MagnitudeSpectrum(data);
            spectrum.SampleRate = 8000;
            return spectrum;
        }

        [Fact]
        public void Spectrum_FromSamples_IsPaddedToAPowerOfTwo()
        {
            // 1000 samples are padded to 1024, giving 1024 / 2 + 1 = 513 bins, the same as for
            // 1024 samples.
            Assert.Equal(513u, new Spectrum(new float[1000]).Size);
            Assert.Equal(513u, new Spectrum(new float[1024]).Size);
        }

        [Fact]
        public void Operators_AddInLinearValues_AndLeaveTheirOperandsAlone()
        {
            Spectrum a = new Spectrum(new float[] { 1, 2 }, new float[] { 0.5f, 1 });
            Spectrum b = new Spectrum(new float[] { 1, 4 }, new float[] { 0.25f, 0.5f });

            Assert.Equal(new float[] { 2, 6 }, (a + b).Magnitudes);
            Assert.Equal(new float[] { 0.75f, 1.5f }, (a + b).Phases);
            Assert.Equal(new float[] { 0, -2 }, (a - b).Magnitudes);
            Assert.Equal(new float[] { 1, 8 }, (a * b).Magnitudes);
            Assert.Equal(new float[] { 1, 0.5f }, (a / b).Magnitudes);
            Assert.Equal(new float[] { 2, 4 }, (a * 2).Magnitudes);
            Assert.Equal(new float[] { 3, 6 }, (a * 3).Magnitudes);
            Assert.Equal(new float[] { 0.5f, 1 }, (a / 2).Magnitudes);
            // Dividing by a spectrum of zeros gives 0 rather than infinity, and the next line
            // shows that a itself is unchanged.
            Assert.Equal(new float[] { 0, 0 }, (a / new Spectrum(2)).Magnitudes);
            Assert.Equal(new float[] { 1, 2 }, a.Magnitudes);

            a.ToLogScale();
            b.ToLogScale();
            Spectrum sum = a + b;
            Assert.Equal(Spectrum.SpectrumScale.Logarithmic, sum.Scale);
            // After ToLogScale both peaks sit at 0 dB, which is 1 in linear terms. Adding in
            // linear values gives 1 + 1 = 2, stored back in dB.
            Assert.Equal(Converter.LinearToDB(2f), sum.Magnitudes[1], 4);
        }

        [Fact]
        public void Scales_ConvertRelativeToThePeak()
        {
            Spectrum spectrum = new Spectrum(new float[] { 1, 2, 4 }, new float[3]);

            spectrum.ToLogScale();
            // Relative to the peak 4: 20 log10(1/4) ≈ -12.04 and 20 log10(2/4) ≈ -6.02. Converting
            // back gives {0.25, 0.5, 1}, not the original values, and the power spectrum squares
            // them.
            Assert.Equal(new float[] { -12.0412f, -6.0206f, 0 }, spectrum.Magnitudes, new ToleranceComparer(1e-3));
            Assert.True(spectrum.IsNormalized());
            spectrum.ToLinearScale();
            Assert.Equal(new float[] { 0.25f, 0.5f, 1 }, spectrum.Magnitudes, new ToleranceComparer(1e-5));
            spectrum.ToPowerSpectrum();
            Assert.Equal(new float[] { 0.0625f, 0.25f, 1 }, spectrum.Magnitudes, new ToleranceComparer(1e-5));
            Assert.Equal(Spectrum.SpectrumType.Power, spectrum.Type);
        }

        [Fact]
        public void Normalize_DividesByThePeak_InEitherScale()
        {
            Spectrum linear = new Spectrum(new float[] { 1, 2, 8 }, new float[3]);
            Spectrum log = new Spectrum(new float[] { -20, -6, 6 }, new float[3]);
            log.ToLinearScale();
            log.ToLogScale();
            Spectrum silent = new Spectrum(3);

            Assert.False(linear.IsNormalized());
            linear.Normalize();
            log.Normalize();
            silent.Normalize();

            Assert.Equal(new float[] { 0.125f, 0.25f, 1 }, linear.Magnitudes);
            Assert.True(linear.IsNormalized());
            Assert.Equal(Spectrum.SpectrumScale.Logarithmic, log.Scale);
            // The round trip left the values relative to the 6 dB peak, giving {-26, -12, 0}, and
            // normalising keeps the logarithmic scale.
            Assert.Equal(new float[] { -26, -12, 0 }, log.Magnitudes, new ToleranceComparer(1e-3));
            Assert.Equal(new float[3], silent.Magnitudes);
            // An empty spectrum does not count as normalised.
            Assert.False(new Spectrum(0).IsNormalized());
        }

        [Fact]
        public void GetPeaks_FindsTheTones_ByPositionOrByHeight()
        {
            Spectrum spectrum = TwoTones();

            // Ten peaks are allowed but only the two tones are found.
            List<Spectrum.SpectralPeak> all = spectrum.GetPeaks(20, 4000, 10, Spectrum.PeakPickingMethod.FirstPeaks);
            List<Spectrum.SpectralPeak> first = spectrum.GetPeaks(20, 4000, 1, Spectrum.PeakPickingMethod.FirstPeaks);
            List<Spectrum.SpectralPeak> highest = spectrum.GetPeaks(20, 4000, 1, Spectrum.PeakPickingMethod.HighestPeaks);
            // The 2000 Hz upper limit leaves out the 2500 Hz tone.
            List<Spectrum.SpectralPeak> belowTwoKHz = spectrum.GetPeaks(20, 2000, 10, Spectrum.PeakPickingMethod.HighestPeaks);

            Assert.Equal(2, all.Count);
            Assert.Equal(1000f, all[0].frequency, 0);
            Assert.Equal(2500f, all[1].frequency, 0);
            // Amplitude 0.5 over 1024 samples gives 0.5 * 512 = 256 at the bin, and the Hann
            // window halves that to 128.
            Assert.Equal(128f, all[0].magnitude, 0);
            Assert.All(all, peak => Assert.True(peak.binWidth > 0));
            Assert.Equal(1000f, first[0].frequency, 0);
            Assert.Equal(2500f, highest[0].frequency, 0);
            Assert.Single(belowTwoKHz);

            // Two equal maxima at bins 2 and 3 merge into the peak found first.
            Spectrum flatTop = new Spectrum(new float[] { 0, 1, 2, 2, 1, 0, 0, 0 }, new float[8]);
            flatTop.SampleRate = 14;
            // The range 0.5 to 7 with up to 10 peaks still yields the single merged peak.
            List<Spectrum.SpectralPeak> flat = flatTop.GetPeaks(0.5f, 7, 10, Spectrum.PeakPickingMethod.FirstPeaks);
            Assert.Single(flat);
            Assert.Equal(2.75f, flat[0].binPos);
            Assert.Equal(2f, flat[0].magnitude);
        }

        [Fact]
        public void GetFreqOfAmpCloseToPeak_GivesABandAroundThePeak()
        {
            float[] data = new float[1024];
            for (int i = 0; i < data.Length; i++)
            {
                // With 7.8125 Hz bins, 2505 Hz falls between bins, so the reported peak frequency
                // has to be interpolated.
                data[i] = (float)Math.Sin(2 * Math.PI * 2505 * i / 8000);
            }
            Window.ApplyWindow(data, Window.WindowType.Hamming);
            Spectrum spectrum = Fourier.MagnitudeSpectrum(data);
            spectrum.SampleRate = 8000;
            Spectrum.SpectralPeak peak = spectrum.GetPeaks(20, 4000, 1, Spectrum.PeakPickingMethod.HighestPeaks)[0];

            float[] band = spectrum.GetFreqOfAmpCloseToPeak(0, peak, Spectrum.SpectrumScale.Linear);

            Assert.InRange(peak.frequency, 2504f, 2507f);
            // The band's midpoint must match the peak frequency, and its width must lie between 8
            // and 40 Hz.
            Assert.Equal(peak.frequency, (band[0] + band[1]) / 2, 2);
            Assert.InRange(band[1] - band[0], 8f, 40f);
        }

        [Fact]
        public void Extents_InterpolateTheThresholdCrossings()
        {
            Spectrum spectrum = new Spectrum(new float[] { 0, 0.2f, 0.6f, 1, 0.6f, 0.2f, 0 }, new float[7]);
            spectrum.SampleRate = 12;

            // The magnitudes are symmetric about bin 3, and so are the expected crossings 2.25 and
            // 4.75.
            Assert.Equal(2.25f, spectrum.GetMinExtent(0.5f), 4);
            Assert.Equal(4.75f, spectrum.GetMaxExtent(0.5f), 4);
            // A threshold of 0 gives the whole range, 0 to 6. A threshold above the peak gives a
            // maximum extent of 0.
            Assert.Equal(0f, spectrum.GetMinExtent(0f));
            Assert.Equal(6f, spectrum.GetMaxExtent(0f));
            Assert.Equal(0f, spectrum.GetMaxExtent(2f));
        }

        [Fact]
        public void Compare_UsesTheDistanceTheCallerHandsIn()
        {
            Spectrum a = new Spectrum(new float[] { 1, 2 }, new float[2]);
            Spectrum b = new Spectrum(new float[] { 2, 0 }, new float[2]);

            // |1 - 2| + |2 - 0| = 3.
            Assert.Equal(3f, a.Compare(ref b, new AbsoluteDistance()));
        }
    }
}
