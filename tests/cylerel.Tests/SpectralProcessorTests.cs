/*
 * Feeds whole buffers through SpectralProcessor.Process with a 1024-sample FFT frame at 8 kHz.
 * Shift fills an output array of the same length. A factor of 1 must reproduce the input delayed
 * by one frame at about 0.9 of its level, and a factor of 2 must move a 440 Hz tone to 880 Hz.
 */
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
            // The fixed seed makes the noise, and so the test, repeatable.
            Random random = new Random(1);
            float[] input = new float[8192];
            for (int i = 0; i < input.Length; i++)
            {
                input[i] = (float)(random.NextDouble() * 2 - 1);
            }

            float[] output = Shift(1, input);

            // Noise does not repeat, so the best lag is the real delay: fftFrameSize samples.
            int bestLag = 0;
            double best = 0, outputEnergy = 0, inputEnergy = 0;
            // Lags go up to 2048, and i starts at 3000, so i - lag never drops below 952 and stays
            // inside the input.
            for (int lag = 0; lag <= 2048; lag++)
            {
                double product = 0;
                for (int i = 3000; i < 7000; i++)
                {
                    product += output[i] * input[i - lag];
                }
                if (product > best)
                {
                    best = product;
                    bestLag = lag;
                }
            }
            for (int i = 3000; i < 7000; i++)
            {
                outputEnergy += output[i] * output[i];
                inputEnergy += input[i - bestLag] * input[i - bestLag];
            }
            Assert.Equal(1024, bestLag);
            // A normalised correlation above 0.99 means the delayed output has the input's shape.
            // The next assertion checks the level ratio, about 0.9.
            Assert.True(best / Math.Sqrt(outputEnergy * inputEnergy) > 0.99);
            Assert.Equal(0.9, Math.Sqrt(outputEnergy / inputEnergy), 1);
        }

        [Fact]
        public void Process_FactorTwo_DoublesTheFrequency()
        {
            float[] output = Shift(2, Tones.Sine(440, 8000, 8192));
            float[] steady = new float[1024];
            // These samples, 4096 to 5119, are taken well after the start, away from the first
            // frames.
            Array.Copy(output, 4096, steady, 0, 1024);

            // The 880 Hz Goertzel output must exceed the 440 Hz output by more than 100 times.
            Assert.True(Fourier.Goertzel(ref steady, 880, 8000) > 100 * Fourier.Goertzel(ref steady, 440, 8000));
        }
    }
}
