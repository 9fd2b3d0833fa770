using cylerel;

namespace evriNia.DSP
{
    /// <summary>
    /// Static entry point for resampling a Signal to another sample rate.
    /// </summary>
    public class Resampler
    {
        public static void Resample(cylerel.Signal signal, double newSampleRate, long precision)
        {
        }
    }
}
