using System;
using cylerel;

namespace evriNia.DSP
{
    /// <summary>
    /// Static entry point for resampling a Signal to another sample rate.
    /// </summary>
    public class Resampler
    {
        /// <summary>
        /// Resamples the signal in place by band-limited (windowed-sinc) interpolation. Going down,
        /// the sinc's cutoff drops to the new Nyquist frequency so nothing aliases.
        /// </summary>
        /// <param name="signal">The signal whose samples and sample rate are replaced</param>
        /// <param name="newSampleRate">The new sample rate in Hz</param>
        /// <param name="precision">Input samples taken on each side of an output sample</param>
        public static void Resample(cylerel.Signal signal, double newSampleRate, long precision)
        {
            float[] input = signal.Data;
            double ratio = newSampleRate / signal.SampleRate;
            // Cutoff as a fraction of the input Nyquist frequency.
            double cutoff = Math.Min(1.0, ratio);
            long length = (long)(input.Length * ratio);
            float[] output = new float[length];

            for (long n = 0; n < length; n++)
            {
                // Position of the output sample on the input's time axis.
                double t = n / ratio;
                long centre = (long)Math.Floor(t);
                double sum = 0.0;
                for (long k = Math.Max(0, centre - precision + 1); k <= centre + precision && k < input.Length; k++)
                {
                    double x = t - k;
                    double sinc = x == 0.0 ? 1.0 : Math.Sin(Math.PI * cutoff * x) / (Math.PI * cutoff * x);
                    // Hann window over the 2 * precision taps.
                    double window = 0.5 + 0.5 * Math.Cos(Math.PI * x / precision);
                    sum += input[k] * cutoff * sinc * window;
                }
                output[n] = (float)sum;
            }

            signal.Length = (uint)length;
            Array.Copy(output, signal.Data, length);
            signal.SampleRate = (float)newSampleRate;
        }
    }
}
