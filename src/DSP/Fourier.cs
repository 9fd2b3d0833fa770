using System;
using System.Collections.Generic;
using System.Linq;

namespace cylerel.DSP
{
    /// <summary>
    /// Transform routines are static and share static lookup caches; the instance fields serve only
    /// the constant-Q feature path.
    /// </summary>
    public class Fourier
    {
        #region Variables
        private double[] fftOut;
        private double[] cqtOut;
        private double[] CQT;
        private double[] DCT;
        private double loEdge;
        private double hiEdge;
        private double[] output;

        private int constantQ;
        private int chromagram;
        private int cepstrum;

        private int fftN;
        private int outN;
        private int cqtN;
        private int dctN;
        #endregion

        #region Constant Q Methods
        internal float[] ConstantQ(float[] data, int binsPerOctave, float minFreq, float maxFreq, float srate)
        {
            // The band layout and the FFT length come from the arguments.
            constantQ = binsPerOctave;
            loEdge = minFreq;
            hiEdge = maxFreq;
            fftN = data.Length;
            outN = (data.Length / 2) + 1;
            fftOut = new double[outN * 2];
            // makeLogFreqMap reads outN, so outN has to be set before this call.
            makeLogFreqMap(srate);
            cqtOut = new double[cqtN];
            
            if (chromagram != 0)
            {
                // The chromagram folds the bands in extractFeatures and needs no table here.
            }
            else if (cepstrum != 0)
            {
                // makeDCT needs cqtN, which makeLogFreqMap sets just above.
                makeDCT();
            }
            Fourier.RealFFT(data, data.Length, TransformDirection.Forward);

            // Interleaved real and imaginary parts of outN bins; the last pair stays zero.
            output = new double[outN * 2];
            for (int i = 0; i < data.Length; ++i)
                output[i] = data[i];

            extractFeatures();
            

            return Array.ConvertAll(cqtOut, x => (float)x);
        }

        private void makeLogFreqMap(double sampleRate)
        {
            double bandsPerOctave = constantQ;
            // Ratio between neighbouring band centres, 2^(1/constantQ).
            double bandRatio = Math.Pow(2, (1 / bandsPerOctave));
            // Counts how many such steps fit between loEdge and hiEdge; e.g. constantQ 12 with
            // hiEdge = 4·loEdge gives log(4)/log(2^(1/12)) = 24 bands.
            cqtN = (int)(Math.Floor(Math.Log(hiEdge / loEdge) / Math.Log(bandRatio)));
            double[] freqs = new double[outN];
            double fftLength = fftN;
            for( int i = 0; i < outN; i++ )
            {
                // Centre frequency of FFT bin i; e.g. sampleRate 44100, fftN 1024 and i = 10 give
                // about 430.7 Hz.
                freqs[i] = i * sampleRate / (float)fftLength;
            }

            double[] logfreqs = new double[cqtN];
            double[] bw = new double[cqtN];
            for( int i = 0; i < cqtN; i++)
            {
                // loEdge·2^(i/constantQ), so every constantQ bands span one octave.
                logfreqs[i] = loEdge * Math.Exp(Math.Log(2) * i / bandsPerOctave);
                // Bandwidth grows with frequency but is never narrower than one FFT bin spacing.
                bw[i] = Math.Max(logfreqs[i] * (bandRatio - 1), sampleRate / (float)fftLength);
            }

            double w = 0.5475; //magic            
            double[] l2norm = new double[cqtN];
            // Row-major: cqtN rows of outN weights, and band i starts at i·outN.
            CQT = new double[cqtN * outN];
            for( int i = 0; i < cqtN; i++)
            {
                l2norm[i] = 0.0;
                double inverseWidth = 1 / (w * bw[i]);
                for( int j = 0; j < outN; j++ )
                {
                    // Gaussian weight of FFT bin j for band i, with a width proportional to that
                    // band's bandwidth.
                    double x = (logfreqs[i] - freqs[j]) * inverseWidth;
                    x = Math.Exp(-0.5 * x * x);
                    CQT[(i * outN) + j] = x;
                    l2norm[i] += x * x;
                }
                l2norm[i] = 2 * Math.Sqrt(l2norm[i]);
            }

            // Dividing by twice the row's L2 norm leaves every row with an L2 norm of 0.5.
            for( int i = 0; i < cqtN; i++)
            {
                double inverseNorm = 1 / l2norm[i];
                for( int j = 0; j < outN; j++ )
                {
                    CQT[(i * outN) + j] *= inverseNorm;
                }
            }
        }

        private void makeDCT()
        {
            // sqrt(2/cqtN) scaling of a DCT-II; with row 0 further scaled by sqrt(2)/2 below, the
            // rows form an orthonormal basis.
            double coef = 1 / Math.Sqrt(cqtN / 2.0);
            dctN = cepstrum;
            // dctN + 3 rows of cqtN entries; extractFeatures reads only from row 3 onward.
            DCT = new double[cqtN * (dctN + 3)];
            for ( int i = 0; i < (dctN + 3); i++)
            {
                for( int j = 0; j < (cqtN); j++)
                {
                    DCT[i * cqtN + j] = coef * Math.Cos((float)(i) * (2 * j + 1) * Math.PI / 2/ cqtN);
                }
            }

            // Only the first cqtN entries, i.e. the constant row 0, get the extra factor.
            for( int i = 0; i < cqtN; i++)
            {
                DCT[i] *= (Math.Sqrt(2) / 2);
            }
        }

        private void extractFeatures()
        {            
            int k;
            for( int j = 0; j < outN; j++)
            {
                double real = output[j * 2];
                double img = output[(j * 2) + 1];
                // Squared magnitude per bin; phase is dropped.
                fftOut[j] = (real * real) + (img * img);
            }

            for( int i = 0; i < cqtN; i++ )
            {
                // Band i weighs the power spectrum with row i of CQT.
                cqtOut[i] = 0.0;
                for( int j = 0; j < outN; j++)
                {
                    cqtOut[i] += (CQT[i * outN + j] * fftOut[j]);
                }
            }

            if (chromagram != 0 )
            {
                k = 0;
                // Folds bands a whole number of octaves apart onto the first constantQ entries;
                // e.g. constantQ 12 adds bands i+12, i+24, … into entry i.
                for( int i = 0; i < constantQ; i++)
                {
                    // l starts at 1 to count band i itself, so the division gives the mean over
                    // all folded bands.
                    int l = 1;
                    for( int j = (constantQ + k); j < cqtN; j += constantQ)
                    {
                        // Only entries below constantQ are written, so the bands read here still
                        // hold unfolded values.
                        cqtOut[i] += cqtOut[j];
                        l++;
                    }
                    cqtOut[i] /= l;
                    // Math.Log10 of a zero sum gives negative infinity.
                    cqtOut[i] = Math.Log10(cqtOut[i]);
                    k++;
                }
                return;
            }else if(cepstrum != 0)
            {
                double[] x = new double[cqtN];
                for( int i = 0; i < cqtN; i++)
                {
                    // Log band energies; the cepstral coefficients are the DCT of these.
                    x[i] = Math.Log10(cqtOut[i]);
                }

                for( int i = 0; i < dctN; i++)
                {
                    cqtOut[i] = 0.0;
                    for( int j = 0; j < cqtN; j++)
                    {
                        // The offset cqtN·3 skips DCT rows 0 to 2, so coefficient i uses cosine
                        // row i + 3.
                        cqtOut[i] += x[j] * DCT[(cqtN * 3) + (i * cqtN) + j]; 
                    }
                }
                return;
            }

            for( int i = 0; i < cqtN; i++)
            {
                cqtOut[i] = Math.Log10(cqtOut[i]);
            }
        }
        #endregion

        #region Constant Q Variables

        private const int MaxLength = 65536;
        private const int MinLength = 1;
        private const int MaxBits = 16;
        private const int MinBits = 0;
        private static int[][] m_reversedBits = new int[MaxBits][];
        private static int m_lookupTableLength = -1;
        private static Double[,][] m_uRLookup;
        private static Double[,][] m_uILookup;
        private static float[,][] m_uRLookupF;
        private static float[,][] m_uILookupF;
        private static float m_sampleRate;
        private static float m_minFreq;
        private static float m_maxFreq;
        private static int m_binsPerOctave;
        private static int m_spectrumSize;
        private static float m_Q;
        private static uint m_K;
        private static List<SparseKernelCell> m_sparseKernel;
        private struct SparseKernelCell
        {
            public uint I;
            public uint J;
            public Double Real;
            public Double Imag;
        }
        #endregion

        #region Constant Q Methods
        internal static float[] ConstantQSpectrum(float[] data, int binsPerOctave, float minFreq, float maxFreq, float srate)
        {
            m_sampleRate = srate;
            m_minFreq = minFreq;
            m_maxFreq = maxFreq;
            m_binsPerOctave = binsPerOctave;
            m_sparseKernel = new List<SparseKernelCell>();
            // Quality factor for bands 2^(1/b) apart: centre frequency over bandwidth; 12 bins per
            // octave give about 16.82.
            m_Q = (1.0f / (float)(Math.Pow(2.0, 1.0/(binsPerOctave)) - 1.0f));
            // Bins needed to cover minFreq to maxFreq; e.g. 12 bins per octave over 55–1760 Hz (5
            // octaves) gives 60.
            m_K = (uint)Math.Ceiling((m_binsPerOctave * Math.Log(maxFreq/minFreq))/ Math.Log(2));
            // The longest kernel, at minFreq, spans Q·srate/minFreq samples; e.g. Q 16.82, 44100
            // Hz and 55 Hz give 13485 before MathUtils.NextPowerOf2.
            m_spectrumSize = MathUtils.NextPowerOf2((int)(Math.Ceiling((m_Q * m_sampleRate) / m_minFreq)));

            // The input is brought to 2·m_spectrumSize samples so the FFT below and the kernel
            // offsets refer to the same positions.
            if (data.Length >= (m_spectrumSize * 2))
            {
                MathUtils.Truncate(ref data, m_spectrumSize * 2);
            } else
            {
                MathUtils.ZeroPad(ref data, m_spectrumSize * 2);
            }

            Fourier.RealFFT(data, m_spectrumSize *2, TransformDirection.Forward);
            // All kernel inputs are static fields reassigned above, so the kernel is rebuilt on
            // every call.
            BuildSparseKernel(0.00054);
            return ConstantQTransform(data);
        }

        private static void BuildSparseKernel(double threshold)
        {
            float[] tempKernel;
            // Comparing squared magnitudes against threshold² avoids a square root per entry.
            double thresholdSqr = threshold * threshold;
            for( int k = (int)m_K - 1; k >= 0; --k )
            {
                tempKernel = new float[4 * m_spectrumSize];
                // Window length for bin k, halving per octave; at most Q·srate/minFreq, so it fits
                // in the m_spectrumSize complex slots that ConstantQSpectrum sizes for it.
                uint windowLength = (uint)Math.Ceiling(m_Q * m_sampleRate / (m_minFreq * Math.Pow(2, (double)k / m_binsPerOctave)));
                {
                    uint i = 0;
                    for( ; i < windowLength; i ++ )
                    {
                        // Q full cycles over the window, which puts the kernel's centre at
                        // minFreq·2^(k/b); the sine is negated because the forward FFT uses
                        // e^(+i…), so the kernel lands in the positive bins the data's real FFT holds.
                        double arg = MathUtils.TwoPi * m_Q * i / windowLength;
                        double cosarg = Math.Cos(arg);
                        double sinarg = -Math.Sin(arg);
                        // Hamming window divided by its length, so long and short kernels have
                        // comparable gain.
                        double window = (0.54 - 0.46 * Math.Cos(MathUtils.TwoPi * i / windowLength)) / windowLength;
                        tempKernel[2 * i] = (float)(window * cosarg);
                        tempKernel[2 * i + 1] = (float)(window * sinarg);
                    }
                }
                
                // Complex FFT of 2·m_spectrumSize points, the length of the data's real FFT, so
                // kernel and data bins are both srate/(2·m_spectrumSize) wide; slots past the
                // window stay zero.
                FFT(tempKernel, 2 * m_spectrumSize, TransformDirection.Forward);

                // Only the first m_spectrumSize bins, the ones the data's real FFT holds, are read.
                for( uint i = 0; i < 2*m_spectrumSize; i += 2 )
                {
                    // Entries at or below the threshold are dropped and act as zero in the
                    // transform.
                    if( MathUtils.Sqr(tempKernel[i]) + MathUtils.Sqr(tempKernel[i+1]) > thresholdSqr)
                    {
                        SparseKernelCell cell;
                        cell.I = i;
                        cell.J = (uint)k;
                        // Stored conjugated and scaled by 1/m_spectrumSize.
                        cell.Real = (tempKernel[i]) / m_spectrumSize;
                        cell.Imag = (-tempKernel[i+1]) / m_spectrumSize;
                        m_sparseKernel.Add(cell);
                    }
                }
            }
        }

        private static float[] ConstantQTransform(float[] fftData)
        {
            float[] constantQData = new float[2 * m_K];
            foreach( SparseKernelCell cell in m_sparseKernel )
            {
                uint j = cell.J;
                uint i = cell.I;
                double re = cell.Real;
                double im = cell.Imag;

                // Real and imaginary parts at the cell's offset.
                double dataRe = fftData[i];
                double dataIm = fftData[i + 1];

                // Accumulates the complex product of kernel cell and spectrum entry into bin j's
                // real and imaginary slots.
                constantQData[2 * j] += (float)((re*dataRe) - (im*dataIm));
                constantQData[2 * j + 1] += (float)((re*dataIm) + (im*dataRe));
            }
            return constantQData;
        }

        private Fourier()
        {
        }
        #endregion

        #region Fourier Transforms
        #region Discrete Transforms
        /// <summary>
        /// Compute the discrete cosine transform (DCT) using
        /// a direct O(N^2) method. Use when N &lt;= 256. 
        /// </summary>
        /// <param name="data">Data for input and output. Length should be a power of 2.</param>
        /// <returns></returns>
        public static float[] DCTransform(float[] data)
        {
            float[] output = new float[data.Length];

            for (int i = 0; i < data.Length; i++)
            {
                output[i] = 0;
                // output[i] = Σ data[j]·cos(π·i·j/N); nothing in the loop depends on N being a
                // power of 2, and empty input returns an empty array.
                double t = i * Math.PI / data.Length;
                for (int j = 0; j < data.Length; j++)
                {
                    output[i] += data[j] * (float)Math.Cos(t * j);
                }
            }
            return output;
        }

        /// <summary>
        /// Compute the discrete sine transform (DST) using
        /// a direct O(N^2) method. Use when N &lt;= 256.
        /// </summary>
        /// <param name="data">Data for input and output. Length should be a power of 2.</param>
        /// <returns></returns>
        public static float[] DST(float[] data)
        {
            float[] output = new float[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                output[i] = 0;
                // Row 0 is always zero, since sin(0) = 0.
                double t = i * Math.PI / data.Length;
                for (int j = 0; j < data.Length; j++)
                {
                    output[i] += data[j] * (float)Math.Sin(t * j);
                }
            }
            return output;
        }
        #endregion

        #region Fast Fourier Transform
        /// <summary>
        /// Compute FFT, using the Danielson-Lanczos algorithm,
        /// with Value Reordering and Iterative calculation. O(Nlog(N)) complexity.
        /// Only recommended for N > 256. 
        /// </summary>
        /// <param name="fftBuffer">A buffer where fftBuffer[i] is real, and fftBuffer[i+1] is imaginary.</param>
        /// <param name="fftFrameSize">The length of the data to be transformed.</param>
        /// <param name="direction">The Transform Direction.</param>
        public static void FFT(float[] fftBuffer, long fftFrameSize, TransformDirection direction)
        {
            float wr, wi, arg, temp;
            float tr, ti, ur, ui;
            long i, bitm, j, le, le2, k;
            long dir = 0;
            if (direction == TransformDirection.Forward)
            {
                dir = 1;
            }
            else
            {
                dir = -1;
            }

            // Bit-reversal pass; i and j are float offsets, twice the complex index. The first and
            // last pairs map to themselves, hence the bounds.
            for (i = 2; i < 2 * fftFrameSize - 2; i += 2)
            {
                // bitm starts at 2 to skip the real/imaginary bit, so j comes out already doubled.
                for (bitm = 2, j = 0; bitm < 2 * fftFrameSize; bitm <<= 1)
                {
                    if ((i & bitm) != 0L)
                        j++;
                    j <<= 1;
                }

                // Swapping only when i < j moves each pair once; a second swap would undo it.
                if (i < j)
                {
                    temp = fftBuffer[i];
                    fftBuffer[i] = fftBuffer[j];
                    fftBuffer[j] = temp;
                    temp = fftBuffer[i + 1];
                    fftBuffer[i + 1] = fftBuffer[j + 1];
                    fftBuffer[j + 1] = temp;
                }
            }

            // Number of stages, log2 rounded; fftFrameSize must be a power of 2 for the reversal
            // to be a permutation, and the buffer must hold 2·fftFrameSize floats.
            long max = (long)((Math.Log(fftFrameSize) / Math.Log(2.0)) + .5);

            for (k = 0, le = 2; k < max; k++)
            {
                // le is the span in floats of one butterfly group (4, 8, 16, …) and le2 is half of
                // it.
                le <<= 1;
                le2 = le >> 1;
                ur = 1.0f;
                ui = 0.0f;
                // le2 >> 1 is half the group's complex point count, so arg is 2π over that count.
                arg = MathUtils.PI / (le2 >> 1);
                wr = (float)(Math.Cos(arg));
                // dir only flips the sign of the twiddle's imaginary part; neither direction
                // scales the result.
                wi = (float)(dir * Math.Sin(arg));
                for (j = 0; j < le2; j += 2)
                {
                    for (i = j; i < 2 * fftFrameSize; i += le)
                    {
                        tr = fftBuffer[i + le2] * ur - fftBuffer[i + le2 + 1] * ui;
                        ti = fftBuffer[i + le2] * ui + fftBuffer[i + le2 + 1] * ur;
                        fftBuffer[i + le2] = fftBuffer[i] - tr;
                        fftBuffer[i + le2 + 1] = fftBuffer[i + 1] - ti;
                        fftBuffer[i] += tr;
                        fftBuffer[i + 1] += ti;
                    }
                    // The twiddle is advanced by complex multiplication, so float rounding error
                    // builds up within long stages.
                    tr = ur * wr - ui * wi;
                    ui = ur * wi + ui * wr;
                    ur = tr;
                }
            }
        }

        /// <summary>
        /// Short Time Fourier Transform, using Daniellson-Lanczos algorithm.
        /// Reordering + Canonical data pattern.
        /// </summary>
        /// <param name="data">Data for input and output. Should be 2 * length long.</param>
        /// <param name="length">The length of the transform.</param>
        /// <param name="direction">The Transform Direction.</param>
        public static void ShortTimeFourierTransform(float[] data, int length, TransformDirection direction)
        {
            // Twiddle tables are static and only grow; tables built for a longer length also serve
            // shorter ones, since stage entries don't depend on the length.
            SyncLookupTableLength(length);
            int bits = MathUtils.Log2(length);
            // Reordering is sized from data.Length / 2 while the butterflies use length, so data
            // must hold exactly 2·length floats.
            ReorderArray(data);

            int lengthOfSubSequence = 1;
            // Chooses the positive-angle (0) or negative-angle (1) tables.
            int index = direction == TransformDirection.Forward ? 0 : 1;
            for (int stage = 1; stage <= bits; stage++)
            {
                int previousSubSequenceLength = lengthOfSubSequence;
                lengthOfSubSequence <<= 1;
                float[] realLookup = m_uRLookupF[stage, index];
                float[] imaginaryLookup = m_uILookupF[stage, index];
                for(int a = 0; a < previousSubSequenceLength; a++)
                {
                    float u_re = realLookup[a];
                    float u_im = imaginaryLookup[a];
                    for(int i = a; i < length; i += lengthOfSubSequence)
                    {
                        // Complex index doubled gives the float offset in the interleaved buffer;
                        // no scaling is applied.
                        int left  =   i  << 1;
                        int right = (i + previousSubSequenceLength) << 1;
                        float data_re = data[right];
                        float data_im = data[right + 1];
                        float t_re = data_re * u_re - data_im * u_im;
                        float t_im = data_re * u_im + data_im * u_re;
                        data_re = data[left];
                        data_im = data[left + 1];
                        data[left] = data_re + t_re;
                        data[left + 1] = data_im + t_im;
                        data[right] = data_re - t_re;
                        data[right + 1] = data_im - t_im;

                    }
                }
            }
        }

        /// <summary>
        /// Compute the Real FFT of a function. Can save computation in half compared to the
        /// complex FFT. 
        /// </summary>
        /// <param name="data">Data for input and output.</param>
        /// <param name="N">Length of the FFT.</param>
        /// <param name="direction">The Transform Direction.</param>
        public static void RealFFT(float[] data, int N, TransformDirection direction)
        {
            float c1 = 0.5f, c2;
            // θ = 2π/N; N/2 is integer division, so N is expected to be even.
            float theta = MathUtils.PI / (N / 2);
            if (direction == TransformDirection.Forward)
            {
                c2 = -0.5f;
                

                // Complex FFT of N/2 points, reading even samples as real and odd ones as
                // imaginary parts; the loop below separates the two.
                Fourier.FFT(data, (N / 2), direction);
            }
            else
            {
                c2 = 0.5f;
                theta = -theta;
            }

            // wpr = -2·sin²(θ/2) = cos θ - 1; advancing the twiddle by this difference keeps more
            // precision than using cos θ directly.
            float wtemp = (float)Math.Sin(0.5f * theta);
            float wpr = -2.0f * wtemp * wtemp;
            float wpi = (float)Math.Sin(theta);
            float wr = 1.0f + wpr;
            float wi = wpi;
            // Bin i and bin N/2 - i are rewritten from the same four inputs, so both are computed
            // before either is stored.
            for (int i = 1; i < N / 4; i++)
            {
                int i1 = 2 * i;
                int i2 = N - 2 * i;
                float h1r = c1 * (data[i1] + data[i2]);
                float h1i = c1 * (data[i1 + 1] - data[i2 + 1]);
                float h2r = -c2 * (data[i1 + 1] + data[i2 + 1]);
                float h2i = c2 * (data[i1] - data[i2]);
                data[i1] = h1r + wr * h2r - wi * h2i;
                data[i1 + 1] = h1i + wr * h2i + wi * h2r;
                data[i2] = h1r - wr * h2r + wi * h2i;
                data[i2 + 1] = -h1i + wr * h2i + wi * h2r;
                wtemp  = wr;
                wr = wtemp * wpr - wi * wpi + wr;
                wi = wi * wpr + wtemp * wpi + wi;
            }
            if (direction == TransformDirection.Forward)
            {
                // Forward output packs the real DC value into data[0] and the real Nyquist value
                // into data[1].
                float tmp = data[0];
                data[0] = tmp + data[1];
                data[1] = tmp - data[1];
            }
            else
            {
                // Inverse expects that same packing; the complex FFT underneath applies no
                // scaling.
                float tmp = data[0];
                data[0] = c1 * (tmp + data[1]);
                data[1] = c1 * (tmp - data[1]);
                FFT(data, (N / 2), TransformDirection.Backwards);
            }
        }

        /// <summary>
        /// Compute FFT, using the Danielson-Lanczos algorithm,
        /// with Value Reordering and Iterative calculation. O(Nlog(N)) complexity.
        /// Only recommended for N > 256. 
        /// </summary>
        /// <param name="data">Data for input and output.</param>
        /// <param name="length">The length of the data to be transformed.</param>
        /// <param name="direction">The Transform Direction.</param>
        public static void FFT(Complex[] data, int length, TransformDirection direction)
        {
            SyncLookupTableLength(length);
            int bits = MathUtils.Log2(length);
            ReorderArray(data);

            int lengthOfSubSequence = 1;
            int index = direction == TransformDirection.Forward ? 0 : 1;
            for (int stage = 1; stage <= bits; stage++)
            {
                int previousSubSequenceLength = lengthOfSubSequence;
                lengthOfSubSequence <<= 1;
                float[] realLookup = m_uRLookupF[stage, index];
                float[] imaginaryLookup = m_uILookupF[stage, index];
                for(int a = 0; a < previousSubSequenceLength; a++)
                {
                    float u_re = realLookup[a];
                    float u_im = imaginaryLookup[a];
                    for(int i = a; i < length; i += lengthOfSubSequence)
                    {
                        int left = i;
                        int right = left + previousSubSequenceLength;

                        float data_re = data[right].Re;
                        float data_im = data[right].Im;
                        float t_re = data_re * u_re - data_im * u_im;
                        float t_im = data_re * u_im + data_im * u_re;
                        data_re = data[left].Re;
                        data_im = data[left].Im;
                        data[left].Re = data_re + t_re;
                        data[left].Im = data_im + t_im;
                        data[right].Re = data_re - t_re;
                        data[right].Im = data_im - t_im;
                    }
                }
            }
        }

        /// <summary>
        /// Computes the magnitude spectrum of the data.
        /// </summary>
        /// <param name="data">Data containing the time domain signal.</param>
        /// <returns></returns>
        public static Spectrum MagnitudeSpectrum(float[] data)
        {
            int length = data.Length;
            float[] real = new float[length];
            for (int i = 0; i < length; i++)
                real[i] = data[i];
            

            // Works on a copy, so the caller's array keeps its time samples.
            Fourier.RealFFT(real, length, TransformDirection.Forward);

            Spectrum spectrum = new Spectrum(length / 2 + 1);
            // Bins 0 and length/2 come packed in real[0] and real[1], so they are set after the
            // loop with phase 0; e.g. length 8 gives 5 bins with the loop covering 1 to 3.
            for (int i = 1; i < length / 2; i++)
            {
                float x = real[i * 2];
                float y = real[i * 2 + 1];
                spectrum.Magnitudes[i] = (float)Math.Sqrt(MathUtils.Sqr(x) + MathUtils.Sqr(y));
                spectrum.Phases[i] = (float)Math.Atan2(y, x);
            }
            spectrum.Magnitudes[0] = Math.Abs(real[0]);
            spectrum.Phases[0] = 0;
            spectrum.Magnitudes[length / 2] = Math.Abs(real[1]);
            spectrum.Phases[length / 2] = 0;

            return spectrum;
        }
        #endregion

        #region FFT Helpers
        private static void Swap(ref float a, ref float b)
        {
            float temp = a;
            a = b;
            b = temp;
        }

        private static void Swap(ref Complex a, ref Complex b)
        {
            Complex temp = a;
            a = b;
            b = temp;
        }
        
        private static int[] GetReversedBits(int numberOfBits)
        {
            // Cached per bit count in slot numberOfBits - 1, so numberOfBits must be 1 to 16, i.e.
            // lengths 2 to 65536.
            if( m_reversedBits[numberOfBits - 1] == null)
            {
                int maxBits = MathUtils.Pow2(numberOfBits);
                int[] bitsArray = new int[maxBits];
                for( int i = 0; i < maxBits; i++ )
                {
                    int oldBits = i;
                    int newBits = 0;
                    for(int j = 0; j < numberOfBits; j++)
                    {
                        // e.g. with 3 bits, 1 (001) maps to 4 (100) and 6 (110) to 3 (011).
                        newBits = (newBits << 1) | (oldBits & 1);
                        oldBits >>= 1;
                    }
                    bitsArray[i] = newBits;
                }
                m_reversedBits[numberOfBits - 1] = bitsArray;
            }
            return m_reversedBits[numberOfBits - 1];
        }
        #endregion

        #region Misc helpers
        private static void ReorderArray(float[] data)
        {
            //     00 01 10 11 becomes
            //     ------------
            //     00 10 01 11
            int reverse = data.Length / 2;
            // data is interleaved, so each complex pair is swapped as a unit.
            int[] bits = GetReversedBits(MathUtils.Log2(reverse));

            for( int i = 0; i < reverse; i++ )
            {
                int swapPosition = bits[i];
                if( swapPosition > i )
                {
                    Swap(ref data[i << 1], ref data[swapPosition << 1]);
                    Swap(ref data[(i << 1) + 1], ref data[(swapPosition << 1) + 1]);
                }
            }
        }

        private static void ReorderArray(Complex[] data)
        {
            int length = data.Length;
            int[] bits = GetReversedBits(MathUtils.Log2(length));
            for (int i = 0; i < length; i++)
            {
                int swapPosition = bits[i];
                if (swapPosition > i)
                {
                    Complex temp = data[i];
                    data[i] = data[swapPosition];
                    data[swapPosition] = temp;
                }
            }
        }

        private static int ReverseBits(int bits, int n)
        {
            int reversed = 0;
            for( int i = 0; i < n; i++ )
            {
                reversed = (reversed << 1) | (bits & 1);
                bits >>= 1;
            }
            return reversed;
        }

        private static void SyncLookupTableLength(int length)
        {
            if (length > m_lookupTableLength)
            {
                // Builds ceil(log2(length)) stages, but records the requested length rather than
                // the power of 2.
                InitializeComplexRotations((int)Math.Ceiling(Math.Log(length, 2.0)));
                m_lookupTableLength = length;
            }
        }

        private static void ClearLookupTables()
        {
            m_uRLookup = null;
            m_uILookup = null;
            m_uRLookupF = null;
            m_uILookupF = null;
            m_lookupTableLength = -1;
        }

        /// <summary>
        /// Creates the lookup tables for all the complex roots of unity, for the FFT calculations.
        /// </summary>
        private static void InitializeComplexRotations(int levels)
        {
            // Row 0 stays null because stages start at 1; column 0 holds e^(+iπa/previous) and
            // column 1 e^(-iπa/previous).
            m_uRLookup = new double[levels + 1, 2][];
            m_uILookup = new double[levels + 1, 2][];
            m_uRLookupF = new float[levels + 1, 2][];
            m_uILookupF = new float[levels + 1, 2][];
            int length = 1;
            for( int stage = 1; stage <= levels; stage++)
            {
                int previous = length;
                length <<= 1;

                //temporary variables because of the recursive calculation
                double rr = 1, ri = 0;
                // Stage s needs the 2^(s-1) roots e^(iπa/2^(s-1)); e.g. stage 2 gives (1, 0) and
                // (0, 1).
                double ar = Math.PI / previous * 1;
                double cr = Math.Cos(ar);
                double cs = Math.Sin(ar);
                m_uRLookup[stage, 0] = new double[previous];
                m_uILookup[stage, 0] = new double[previous];
                m_uRLookupF[stage, 0] = new float[previous];
                m_uILookupF[stage, 0] = new float[previous];

                for( int i = 0;  i < previous; i++)
                {
                    m_uRLookupF[stage, 0][i] = (float)(m_uRLookup[stage, 0][i] = rr);
                    m_uILookupF[stage, 0][i] = (float)(m_uILookup[stage, 0][i] = ri);

                    // Each root comes from the previous one by rotation, not a fresh cos/sin, so
                    // error grows with a.
                    double old_re = rr * cs + ri * cr;
                    rr = rr * cr - ri * cs;
                    ri = old_re;
                }

                double rrr = 1, rri = 0;
                double arg = Math.PI / previous * -1;
                double cnr = Math.Cos(arg);
                double cns = Math.Sin(arg);
                m_uRLookup[stage, 1] = new double[previous];
                m_uILookup[stage, 1] = new double[previous];
                m_uRLookupF[stage, 1] = new float[previous];
                m_uILookupF[stage, 1] = new float[previous];

                for(int i = 0; i < previous; i++)
                {
                    m_uRLookupF[stage, 1][i] = (float)(m_uRLookup[stage, 1][i] = rrr);
                    m_uILookupF[stage, 1][i] = (float)(m_uILookup[stage, 1][i] = rri);

                    double old_re = rrr * cns + rri * cnr;
                    rrr = rrr * cnr - rri * cns;
                    rri = old_re;
                }
            }
        }
        #endregion

        #region Extras
        /// <summary>
        /// Goertzel's algorithm: An O(N) computation of a single frequency.
        /// Used for pitch detection.
        /// As of this moment, only implemented for a block of data. Unsure how it
        /// can be implemented recursively in an efficient manner. Added to this
        /// implementation is that if the frequency is not exactly on the bin, the next bin is used.
        /// </summary>
        /// <param name="data">The signal data to be analyzed. Length of data is N.</param>
        /// <param name="freq">The exact frequency to be seeked.</param>
        /// <param name="srate">The sample rate of the original data.</param>
        /// <returns></returns>
        public static float Goertzel(ref float[] data, float freq, float srate)
        {
            int N = data.Length;
            // Adding 0.5 before the cast rounds to the nearest bin for non-negative values; e.g. N
            // 256 and srate 8000: 1010 Hz gives 32.82, bin 32, and 1020 Hz gives 33.14, bin 33.
            int k = (int)(0.5 + N * freq / srate);  //floor
            float w = 2 * MathUtils.PI * k / N;
            float cos = (float)Math.Cos(w);
            float coef = 2.0f * cos;
            float Q1 = 0;
            float Q2 = 0;
            for( int i = 0; i < N; i++ )
            {
                // Second-order recursion; only the last two states are kept.
                float Q0 = coef * Q1 - Q2 + data[i];
                Q2 = Q1;
                Q1 = Q0;
            }
            // Squared magnitude of bin k; the phase is not recovered.
            float power = Q1 * Q1 + Q2 * Q2 - Q1 * Q2*coef;
            return power;
        }

        /// <summary>
        /// Computes the Hilbert Transform of the time signal.
        /// </summary>
        /// <param name="data">The data representing the time signal.</param>
        /// <returns>Returns the discrete version of the Hilbert Transform.</returns>
        public static float[] Hilbert(ref float[] data)
        {
            // Interleaved complex buffer of data.Length points; data.Length must be a power of 2
            // for the transform.
            float[] HD = new float[data.Length * 2];
            float[] HT;
            for (int i = 0; i < data.Length; i++)
            {
                HD[2 * i] = data[i];
                HD[2 * i + 1] = 0;
            }

            Fourier.ShortTimeFourierTransform(HD, data.Length, TransformDirection.Forward);
            // In float offsets, the first data.Length entries are bins 0 to N/2 - 1; doubling them
            // and zeroing the rest keeps only the lower half of the bins.
            for (int i = 0; i < data.Length; i++)
            {
                HD[i] *= 2;
            }
            for (int i = data.Length; i < data.Length * 2; i++)
            {
                HD[i] = 0;
            }
            Fourier.ShortTimeFourierTransform(HD, data.Length, TransformDirection.Backwards);
            HT = new float[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                // Minus the imaginary part of the inverse, divided by N because the transform is
                // unscaled; the forward transform uses e^(+i...), so the bins kept are the negative
                // frequencies.
                HT[i] = -HD[2 * i + 1] / data.Length;
            }
            return HT;
        }

        /// <summary>
        /// Zoom FFT -- creates a zoomed-in region of interest. See Matlab:
        /// http://www.mathworks.com/help/signal/examples/using-the-czt-and-zoomfft.html
        /// A Chirp-Z transform would be most appropriate, but the Zoom can be thought of
        /// as a special implementation of the CZT where the region is bounded by specific
        /// frequencies. As of now, specifying the amount of bins in the result is O(N^2), after
        /// something is figured out, it can be lowered to O(N*lg(N)).
        /// </summary>
        /// <param name="x">The data for the time signal.</param>
        /// <param name="numBins">The number of bins for the final result.</param>
        /// <param name="f1">Low Bound on frequency.</param>
        /// <param name="f2">High Bound on frequency.</param>
        /// <param name="srate">Sample Rate of the original XDF.</param>
        /// <returns>A series of complex numbers containing the zoomed in spectrum.</returns>
        internal static Complex[] ZoomFFT(ref float[] x, uint numBins, float f1, float f2, float srate)
        {
            // Mixing by the band centre moves fo to 0 Hz so a lowpass can isolate the band.
            float fo = (f1 + f2) / 2;
            float[] xreal = new float[x.Length];
            float[] ximg = new float[x.Length];
            for (uint i = 0; i < x.Length; i++)
            {
                xreal[i] = x[i] * (float)Math.Cos(2 * Math.PI * i * fo / srate);
                ximg[i] = -x[i] * (float)Math.Sin(2 * Math.PI * i * fo / srate);
            }

            float filterBand = (f2 - f1) / 2;
            // Cutoff is half the bandwidth as a fraction of srate, with 501 taps.
            double[] b = FIR.DesignLowpass(filterBand / srate, 501, Window.WindowType.Blackman);

            FIR filter = new FIR();
            filter.BCoeffs = b;
            filter.Process(xreal);
            // Cleared so the imaginary channel doesn't start from the real channel's filter state.
            filter.ClearHistory();
            filter.Process(ximg);

            float bandwidth = filterBand * 2;
            // Decimation step; e.g. srate 8000 and a 900–1100 Hz band give 8000/200 = 40 before
            // MathUtils.PreviousPowerOf2. f2 must exceed f1.
            int numSamples = (int)(Math.Floor(srate / bandwidth));
            numSamples = MathUtils.PreviousPowerOf2(numSamples);
            Complex[] final = new Complex[numBins];
            // (numBins - 1)·numSamples must stay below x.Length, and numBins must be a power of 2
            // for the FFT.
            for (uint i = 0; i < numBins; i++)
            {
                final[i].Re = xreal[i * numSamples];
                final[i].Im = ximg[i * numSamples];
            }
            Fourier.FFT(final, (int)numBins, TransformDirection.Forward);

            return final;
        }

        /// <summary>
        /// Zoom FFT -- creates a zoomed-in region of interest. See Matlab:
        /// http://www.mathworks.com/help/signal/examples/using-the-czt-and-zoomfft.html
        /// A Chirp-Z transform would be most appropriate, but the Zoom can be thought of
        /// as a special implementation of the CZT where the region is bounded by specific
        /// frequencies. As of now, specifying *all* the frequencies, such that the total number of
        /// bins is x.Length, yields a O(x.Length * lg(x.Length) ). However, it has some checks that
        /// make a block srate/bandwidth * lg(srate/bandwidth) if it is too large, in that it becomes similar
        /// to figuring out multiple blocks for an FFT when one cannot load all of the data. Will be
        /// tested further for precision, since it computes within a bunch of blocks a single FFT. 
        /// </summary>
        /// <param name="x">The data for the time signal.</param>
        /// <param name="f1">Low Bound on frequency.</param>
        /// <param name="f2">High Bound on frequency.</param>
        /// <param name="srate">Sample Rate of the original XDF.</param>
        /// <returns>A series of complex numbers containing the zoomed in spectrum.</returns>
        internal static Complex[] ZoomFFT(ref float[] x, float f1, float f2, float srate)
        {
            float fo = (f1 + f2) / 2;
            float[] xreal = new float[x.Length];
            float[] ximg = new float[x.Length];
            for (uint i = 0; i < x.Length; i++)
            {
                xreal[i] = x[i] * (float)Math.Cos(2 * Math.PI * i * fo / srate);
                ximg[i] = -x[i] * (float)Math.Sin(2 * Math.PI * i * fo / srate);
            }

            float filterBand = (f2 - f1) / 2;
            double[] b = FIR.DesignLowpass(filterBand / srate, 501, Window.WindowType.Blackman);

            FIR filter = new FIR();
            filter.BCoeffs = b;
            filter.Process(xreal);
            filter.ClearHistory();
            filter.Process(ximg);

            float bandwidth = filterBand * 2;
            int numSamples = (int)(Math.Floor(srate / bandwidth));
            numSamples = MathUtils.PreviousPowerOf2(numSamples);
            // e.g. 4096 samples with a step of 32 give 128 bins; the FFT needs this count to be a
            // power of 2.
            uint numBins = (uint)(x.Length / numSamples);
            Complex[] final = new Complex[numBins];
            for (uint i = 0; i < numBins; i++)
            {
                final[i].Re = xreal[i * numSamples];
                final[i].Im = ximg[i * numSamples];
            }
            Fourier.FFT(final, (int)numBins, TransformDirection.Forward);

            return final;
        }
        #endregion
    }
    #endregion
}
