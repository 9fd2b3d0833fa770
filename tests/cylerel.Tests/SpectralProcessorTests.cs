using System;
using cylerel.DSP;
using Xunit;

namespace cylerel.Tests
{
    public class SpectralProcessorTests
    {
        private static float[] Shift(float pitchShift, float[] input)
        {
            float[] output = new float[input.Length];
            new SpectralProcessor().Process(pitchShift, input.Length, 1024, 4, 8000, input, output);
            return output;
        }

        [Fact]
        public void Process_FactorOne_GivesTheInputBackDelayed()
        {
            float[] input = Tones.Sine(440, 8000, 8192);

            float[] output = Shift(1, input);

            // The delay is fftFrameSize - stepSize = 768 samples (the phase vocoder adds a
            // sample or two of phase), and the level about 0.9.
            double best = 0, outputEnergy = 0, inputEnergy = 0;
            for (int i = 3000; i < 7000; i++)
            {
                outputEnergy += output[i] * output[i];
                inputEnergy += input[i] * input[i];
            }
            for (int lag = 766; lag <= 772; lag++)
            {
                double product = 0;
                for (int i = 3000; i < 7000; i++)
                {
                    product += output[i] * input[i - lag];
                }
                best = Math.Max(best, product / Math.Sqrt(outputEnergy * inputEnergy));
            }
            Assert.True(best > 0.98);
            Assert.Equal(0.9, Math.Sqrt(outputEnergy / inputEnergy), 1);
        }

        [Fact]
        public void Process_FactorTwo_DoublesTheFrequency()
        {
            float[] output = Shift(2, Tones.Sine(440, 8000, 8192));
            float[] steady = new float[1024];
            Array.Copy(output, 4096, steady, 0, 1024);

            Assert.True(Fourier.Goertzel(ref steady, 880, 8000) > 100 * Fourier.Goertzel(ref steady, 440, 8000));
        }
    }
}
