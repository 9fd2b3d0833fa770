using System;

namespace cylerel.DSP
{
    /// <summary>
    /// The SpectralProcessor class aims to provide routines to perform spectral sound effects.
    /// </summary>
    public class SpectralProcessor
    {
        // Length of sound buffers
        private const uint MAX_FRAME_LENGTH = 8192;

        // Input FIFO
        private float[] gInFIFO;

        // Output FIFO
        private float[] gOutFIFO;

        // Spectra buffer
        private float[] gFFTworksp;

        // Phases
        private float[] gLastPhase;
        /// <summary>
        /// Running synthesis phase per bin, accumulated across frames and calls so the
        /// resynthesised partials stay continuous.
        /// </summary>
        private float[] gSumPhase;

        // Sound buffer
        private float[] gOutputAccum;

        // Analysis
        private float[] gAnaFreq;
        private float[] gAnaMagn;

        // Internal counter
        private long gRover;

        // Used to init the algorithm
        private bool gInit;

        private double smbAtan2(double x, double y)
        {
            double signx;
            if (x > 0) signx = 1;
            else signx = -1;

            if (x == 0) return 0;
            if (y == 0) return signx * System.Math.PI / 2;

            return System.Math.Atan2(x, y);
        }

        /// <summary>
        /// Process one sound buffer with the pitch shifter algorithm.
        /// </summary>
        /// <param name="pitchShift">Pitch shift factor (1 to apply no filtering)</param>
        /// <param name="numSampsToProcess">Size of the buffer</param>
        /// <param name="fftFrameSize">Size of the analysis window</param>
        /// <param name="osamp">Oversampling factor</param>
        /// <param name="sampleRate">Sample rate of the signal in Hz</param>
        /// <param name="indata">Input data</param>
        /// <param name="outdata">Output data</param>
        public void Process(float pitchShift,
                            long numSampsToProcess,
                            long fftFrameSize,
                            long osamp,
                            float sampleRate,
                            float[] indata,
                            float[] outdata)
        {
            double magn, phase, tmp, window, real, imag;
            double freqPerBin, expct;
            long i, k, qpd, index, inFifoLatency, stepSize, fftFrameSize2;

            /* set up some handy variables */
            fftFrameSize2 = fftFrameSize / 2;
            // Hop between frames. Example: fftFrameSize 2048 with osamp 4 gives stepSize 512, a
            // latency of 2048 samples and freqPerBin of about 21.5 Hz at 44.1 kHz.
            stepSize = fftFrameSize / osamp;
            freqPerBin = sampleRate / (double)fftFrameSize;
            // Phase that a sinusoid centred on bin 1 advances per hop; bin k expects k times this.
            expct = 2.0 * System.Math.PI * stepSize / fftFrameSize;
            inFifoLatency = fftFrameSize - stepSize;
            // Starting gRover at inFifoLatency makes gRover - inFifoLatency index gOutFIFO from 0.
            // A frame's first stepSize outputs come from input one whole frame earlier, so output
            // lags input by fftFrameSize samples.
            if (gRover == 0L)
            {
                gRover = inFifoLatency;
            }

            /* Initialization */
            if (!gInit)
            {
                // Buffers are sized once for MAX_FRAME_LENGTH, so fftFrameSize must not exceed
                // 8192. State persists across calls, so one instance serves one continuous stream.
                gInFIFO = new float[MAX_FRAME_LENGTH];
                gOutFIFO = new float[MAX_FRAME_LENGTH];
                gFFTworksp = new float[2 * MAX_FRAME_LENGTH];
                gLastPhase = new float[MAX_FRAME_LENGTH / 2 + 1];
                gSumPhase = new float[MAX_FRAME_LENGTH / 2 + 1];
                gOutputAccum = new float[2 * MAX_FRAME_LENGTH];
                gAnaFreq = new float[MAX_FRAME_LENGTH];
                gAnaMagn = new float[MAX_FRAME_LENGTH];
                gInit = true;
            }

            /* main processing loop */
            for (i = 0L; i < numSampsToProcess; i++)
            {
                /* As long as we have not yet collected enough data, just read in */
                gInFIFO[gRover] = indata[i];
                // Emits processed data from earlier frames while the input FIFO fills.
                outdata[i] = gOutFIFO[gRover - inFifoLatency];
                gRover++;

                /* now we have enough data for processing */
                if (gRover >= fftFrameSize)
                {
                    gRover = inFifoLatency;

                    /* do windowing and re,im interleave */
                    for (k = 0; k < fftFrameSize; k++)
                    {
                        // Hann window.
                        window = -.5 * System.Math.Cos(2.0 * System.Math.PI * k / fftFrameSize) + .5;
                        gFFTworksp[2 * k] = (float)(gInFIFO[k] * window);
                        gFFTworksp[2 * k + 1] = 0f;
                    }

                    /* ***************** ANALYSIS ******************* */
                    /* do transform */
                    Fourier.FFT(gFFTworksp, fftFrameSize, TransformDirection.Forward);

                    /* this is the analysis step */
                    for (k = 0; k <= fftFrameSize2; k++)
                    {
                        /* de-interlace FFT buffer */
                        real = gFFTworksp[2 * k];
                        imag = gFFTworksp[2 * k + 1];

                        /* compute magnitude and phase */
                        magn = 2.0 * System.Math.Sqrt(real * real + imag * imag);
                        phase = System.Math.Atan2(imag, real);

                        /* compute phase difference */
                        tmp = phase - gLastPhase[k];
                        // Stored for the next frame's phase difference.
                        gLastPhase[k] = (float)phase;

                        /* subtract expected phase difference */
                        tmp -= k * expct;

                        /* map delta phase into +/- Pi interval */
                        qpd = (long)(tmp / System.Math.PI);
                        // Moves an odd qpd to the next even value away from zero, so subtracting
                        // pi*qpd leaves tmp within about +/-pi.
                        if (qpd >= 0) qpd += qpd & 1;
                        else qpd -= qpd & 1;
                        tmp -= System.Math.PI * qpd;

                        /* get deviation from bin frequency from the +/- Pi interval */
                        tmp = osamp * tmp / (2.0 * System.Math.PI);

                        /* compute the k-th partials' true frequency */
                        tmp = k * freqPerBin + tmp * freqPerBin;

                        /* store magnitude and true frequency in analysis arrays */
                        gAnaMagn[k] = (float)magn;
                        gAnaFreq[k] = (float)tmp;
                    }

                    // Bins above fftFrameSize2 stay zero.
                    float[] synMagn = new float[MAX_FRAME_LENGTH];
                    float[] synFreq = new float[MAX_FRAME_LENGTH];
                    for (k = 0; k <= fftFrameSize2; k++)
                    {
                        /* this does the actual pitch shifting */
                        // Analysis bin k moves to synthesis bin k * pitchShift, its frequency
                        // scaled by pitchShift and its magnitude by 0.6.
                        index = (long)(k * pitchShift);
                        if (index <= fftFrameSize2)
                        {
                            synMagn[index] += gAnaMagn[k] * 0.6f;
                            synFreq[index] = gAnaFreq[k] * pitchShift;
                        }
                    }

                    /* ***************** SYNTHESIS ******************* */
                    /* this is the synthesis step */
                    for (k = 0; k <= fftFrameSize2; k++)
                    {
                        /* get magnitude and true frequency from synthesis arrays */
                        magn = synMagn[k];
                        tmp = synFreq[k];

                        /* subtract bin mid frequency */
                        tmp -= k * freqPerBin;

                        /* get bin deviation from freq deviation */
                        tmp /= freqPerBin;

                        /* take osamp into account */
                        tmp = 2.0 * System.Math.PI * tmp / osamp;

                        /* add the overlap phase advance back in */
                        tmp += k * expct;

                        /* accumulate delta phase to get bin phase */
                        gSumPhase[k] += (float)tmp;
                        phase = gSumPhase[k];

                        /* get real and imag part and re-interleave */
                        gFFTworksp[2 * k] = (float)(magn * System.Math.Cos(phase));
                        gFFTworksp[2 * k + 1] = (float)(magn * System.Math.Sin(phase));
                    }

                    /* zero negative frequencies */
                    for (k = fftFrameSize + 2; k < 2 * fftFrameSize; k++)
                    {
                        // Entries from fftFrameSize+2 upward hold bins above Nyquist; zeroing them
                        // leaves only positive frequencies for the inverse transform.
                        gFFTworksp[k] = 0f;
                    }

                    /* do inverse transform */
                    Fourier.FFT(gFFTworksp, fftFrameSize, TransformDirection.Backwards);

                    /* do windowing and add to output accumulator */
                    for (k = 0; k < fftFrameSize; k++)
                    {
                        window = -.5 * System.Math.Cos(2.0 * System.Math.PI * k / fftFrameSize) + .5;
                        // Dividing by fftFrameSize2*osamp compensates for the transform gain and
                        // for the osamp overlapping windows summed here.
                        gOutputAccum[k] += (float)(2.0 * window * gFFTworksp[2 * k] / (fftFrameSize2 * osamp));
                    }
                    for (k = 0; k < stepSize; k++)
                    {
                        gOutFIFO[k] = gOutputAccum[k];
                    }

                    /* shift accumulator */
                    for (uint s = 0; s < fftFrameSize; s++)
                    {
                        // Reads up to index fftFrameSize+stepSize-1, which stays inside the
                        // 2*MAX_FRAME_LENGTH accumulator.
                        gOutputAccum[s] = gOutputAccum[s + stepSize];
                    }

                    /* move input FIFO */
                    for (k = 0; k < inFifoLatency; k++)
                    {
                        // Keeps the last inFifoLatency samples, so consecutive frames overlap by
                        // fftFrameSize - stepSize.
                        gInFIFO[k] = gInFIFO[k + stepSize];
                    }
                }
            }
        }
    }
}
