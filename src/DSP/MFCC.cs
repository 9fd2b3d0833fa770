using System;

namespace cylerel.DSP
{

    /// <summary>
    /// A port of the HTK HCopy MFCC routine.
    /// </summary>
    public class MFCC
    {
        /** Lowest filter bin index */
        private int m_lowIndex;

        /** Highest filter bin index */
        private int m_highIndex;

        /** Number of bands */
        private int m_numBands;

        /** Min frequency*/
        private float m_lowFreq;

        /** Max frequency*/
        private float m_highFreq;

        /** Spectrum */
        private Spectrum m_spectrum;

        /** The Mel bands */
        private int[] m_melBand;

        /** The filter weights */
        private float[] m_filterWeights;

        /**
         * Calculates the MFCC based on the magnitude spectrum of the sound and
         * returns the coefficients
         *
         * @param data the sound data array of float values
         * @param bands the number of filter bands to use
         * @param lowFreq the lowest frequency sampled
         * @param highFreq the highest frequency sampled
         * @param srate the sample rate
         * @param power the power function
         * @return the coefficients
         **/
        public float[] CalculateCoefficients(float[] data, int bands, float lowFreq,
                                   float highFreq, float srate, float power)
        {
            m_numBands = bands;
            m_lowFreq = lowFreq;
            m_highFreq = highFreq;
            // Size and bin width come from this spectrum, so it must be set before the filters are
            // built.
            m_spectrum = Fourier.MagnitudeSpectrum(data);
            m_spectrum.SampleRate = srate;

            // Filters are rebuilt on every call because they depend on the spectrum size and
            // sample rate.
            CreateMelTriangularFilters();
            float[] melCoeffs = SpectrumToMelSpectrum(m_spectrum.Magnitudes, power);
            return  MelSpectrumToMelCepstrum(melCoeffs);
        }


        /**
           * Creates the triangular frequency filters. Note the following :
           * [0] = lowIndex to highIndex = 1, zero elsewhere
           *
           * @params melBand int Mel frequency bin index
           * @params filterWeights float fractional weight int mel frequency bin
           */
        private void CreateMelTriangularFilters()
        {
            //lowest wrap frequency
            float lowWrapFreq = Converter.HertzToMel(m_lowFreq);

            //highest wrap frequency
            float highWrapFreq = Converter.HertzToMel(m_highFreq) - lowWrapFreq;

            //length of the magnitude spectrum
            int len = (int)m_spectrum.Size;

            //fft bin width in hertz: len bins span 0 Hz to Nyquist
            float fftBinWidth = m_spectrum.SampleRate / (2 * (len - 1));

            //lowest triangular filter bin index
            m_lowIndex = (int)(m_lowFreq / fftBinWidth + 1.5f);

            if (m_lowIndex < 1)
            {
                m_lowIndex = 1;
            }

            //highest triangular filter bin index
            m_highIndex = (int)(m_highFreq / fftBinWidth - 0.5f);

            if (m_highIndex >= len)
            {
                m_highIndex = len - 1;
            }

            //Create a mel warped triangular filter bank;
            int lim = m_numBands + 1;

            //numBands Mel distance triangular filter bank points
            float[] melPts = new float[lim];

            //Mel filter bank spacing
            for (int i = 0; i < lim; i++)
            {
                // lim points spaced evenly in mel. The last one equals the high mel edge, and the
                // low edge itself is not one of the points.
                melPts[i] = ((i + 1) / (float)(lim)) * highWrapFreq + lowWrapFreq;
            }

            //FFT sample index to Mel distance lookup table
            m_melBand = new int[len];
            float f;
            int id = 0;

            //the function is sampled len times
            for (int i = 0; i < len; i++)
            {
                if (i < m_lowIndex || i > m_highIndex)
                {
                    m_melBand[i] = -1;
                    continue;
                }

                f = Converter.HertzToMel(i * fftBinWidth);

                //ith frequency line in hertz
                while (melPts[id] < f && id < lim)
                { //critical band
                    id++;
                }

                m_melBand[i] = id - 1;
            }

            // FFT sample index to Mel filter weight lookup table
            m_filterWeights = new float[len];

            for (int i = 0; i < len; i++)
            {
                id = m_melBand[i];
                if (i < m_lowIndex || i > m_highIndex)
                {
                    m_filterWeights[i] = 0.0f;
                }
                else if (id >= 0)
                {
                    // The weight falls from 1 to 0 across the band. The rest of the bin (1 -
                    // weight) goes to the next band in SpectrumToMelSpectrum, giving overlapping
                    // triangles.
                    m_filterWeights[i] = ((melPts[id + 1] - Converter.HertzToMel(i * fftBinWidth)) / (melPts[id + 1] - melPts[id]));
                }
                else
                {
                    // Bins below the first point rise only into band 0, through the remainder that
                    // SpectrumToMelSpectrum adds.
                    m_filterWeights[i] = ((melPts[0] - Converter.HertzToMel(i * fftBinWidth)) / (melPts[0] - lowWrapFreq));
                }
            }
        }

        /**
         * Performs critical band or mel warping using and sums the spectral
         * components to produce filter outputs
         *
         */
        private float[] SpectrumToMelSpectrum(float[] specMag, float power)
        {
            float prod;

            //numBands MEL warped triangular filter bank break points
            float[] melCoeffs = new float[m_numBands];

            for (int i = m_lowIndex; i <= m_highIndex; i++)
            {
                float sqr = specMag[i];

                // Skips Pow for the plain magnitude case; power 2 gives a power spectrum.
                if (power != 1.0f)
                {
                    sqr = (float)Math.Pow(sqr, power);
                }

                int id = m_melBand[i];
                prod = m_filterWeights[i] * sqr;

                if (id >= 0)
                {
                    //triangular filter bank to freq. domain|
                    melCoeffs[id] += prod;
                }

                // The complementary share goes to the next band, except past the last band.
                if (id + 1 < m_numBands)
                {
                    melCoeffs[id + 1] += (sqr - prod);
                }
            }
            return melCoeffs;
        }

        /**
         * Performs a type II DCT which follows HTKs MFCC computation.
         *
         * @params melCoeffs the computed Mel triangular filter banks
         * @return the cepstral coefficients
         */
        private float[] MelSpectrumToMelCepstrum(float[] melCoeffs)
        {
            int N = melCoeffs.Length;

            float[] mfccCoeffs = new float[N];
            int len = melCoeffs.Length;
            // Clamps energies below 1 so the log never goes below 0 or hits log(0).
            float floor = 1.0f;
            float[] newSpec = new float[len];
            float piALen;
            float sqrt2LenDiv;
            float argM;

            for (int i = 0; i < len; i++)
            {
                if (melCoeffs[i] < floor)
                {
                    newSpec[i] = (float)Math.Log10(floor);
                }
                else
                {
                    newSpec[i] = (float)Math.Log10(melCoeffs[i]);
                }
            }

            piALen = (float)Math.PI / len;
            sqrt2LenDiv = (float)Math.Sqrt(2.0 / len);
            argM = 0.0f;

            //Type II DCT as dictated by Davis-Mermelstein/HTK
            for (int m = 1; m < N; m++)
            {
                argM = m * piALen;
                mfccCoeffs[m] = 0;
                for (int n = 0; n < len; n++)
                { //DCT
                    // n + 1 - 0.5 = n + 0.5, the half-sample shift of DCT-II.
                    mfccCoeffs[m] += newSpec[n] *
                                    (float)Math.Cos((argM) * (float)(n + 1 - 0.5));
                }
                mfccCoeffs[m] *= sqrt2LenDiv;
            }

            // Zeroth DCT coefficient
            for (int n = 0; n < len; n++)
            {
                // c0 is the scaled sum of log energies, using the same sqrt(2/N) factor as the
                // other terms.
                mfccCoeffs[0] += newSpec[n];
            }

            mfccCoeffs[0] *= sqrt2LenDiv;

            //note the mfcc object has no energy information
            return mfccCoeffs;
        }
    }
}
