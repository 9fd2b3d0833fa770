/*
 * Command-line entry point: it reads one WAV file completely and exits with code 2 on a wrong
 * argument count or 1 when reading fails. On success it prints the file's format, then the rate,
 * length and level of a Signal built from the file. It also prints three spectral peaks from at
 * most the first 4096 samples and one cepstrum frame.
 */
using System;
using System.Collections.Generic;
using cylerel;
using cylerel.Files;

namespace cylerel.Example
{
    /// <summary>
    /// Reads a WAV file and prints its level, its three highest spectral peaks and its first MFCC
    /// frame.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.WriteLine("usage: example <file.wav>");
                // Exit code 2 marks a usage error, kept apart from 1 for a file that could not be
                // read.
                return 2;
            }

            WaveFile waveFile = new WaveFile(args[0]);
            Result result = waveFile.ReadAll();
            Console.WriteLine("Read " + waveFile.GetFileName() + ": " + result);
            if (result != Result.Success)
            {
                return 1;
            }
            Console.WriteLine(waveFile.GetFormatDescription());

            Signal signal = new Signal(waveFile, 0);
            Console.WriteLine("Sample rate: " + signal.SampleRate + " Hz");
            Console.WriteLine("Length: " + signal.Length + " samples");
            Console.WriteLine("RMS level: " + signal.CalculateRMSLevel());

            // Takes at most 4096 samples, so a shorter signal gives a shorter array rather than a
            // padded one; e.g. 1000 samples gives an array of 1000.
            float[] data = new float[Math.Min(4096, signal.Length)];
            Array.Copy(signal.Data, data, data.Length);
            Spectrum spectrum = new Spectrum(data);
            spectrum.SampleRate = signal.SampleRate;
            // Searches from 0 Hz up to half the sample rate, e.g. up to 22050 Hz for a 44100 Hz
            // file.
            List<Spectrum.SpectralPeak> peaks = spectrum.GetPeaks(0, signal.SampleRate / 2, 3, Spectrum.PeakPickingMethod.HighestPeaks);
            Console.WriteLine("Highest peaks (Hz, magnitude): " + string.Join(" ", peaks));

            // The MFCC frame is the first 1024 samples, or fewer zero-padded to that size.
            float[] frame = new float[1024];
            Array.Copy(signal.Data, frame, Math.Min(frame.Length, signal.Length));
            Cepstrum cepstrum = new Cepstrum(frame, 20, 100, signal.SampleRate / 2, signal.SampleRate, 1);
            Console.WriteLine("MFCC: " + string.Join(" ", cepstrum.Magnitudes));
            return 0;
        }
    }
}
