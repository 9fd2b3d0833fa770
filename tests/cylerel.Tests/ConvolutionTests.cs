/*
 * Checks direct convolution against a hand-worked case, and FFT convolution against the direct
 * result on seeded random data.
 */
using System;
using cylerel.DSP;
using Xunit;

namespace cylerel.Tests
{
    public class ConvolutionTests
    {
        [Fact]
        public void Convolve_GivesTheFullConvolution()
        {
            // Full length is 3 + 3 - 1 = 5. For example, index 2 is 1·0.5 + 2·1 + 3·0 = 2.5.
            Assert.Equal(new float[] { 0, 1, 2.5f, 4, 1.5f }, Convolution.Convolve(new float[] { 1, 2, 3 }, new float[] { 0, 1, 0.5f }));
        }

        [Fact]
        public void ConvolveUsingFFT_MatchesConvolve()
        {
            // A fixed seed keeps the data, and so the test, repeatable.
            Random random = new Random(2);
            float[] h = new float[5];
            float[] x = new float[40];
            for (int i = 0; i < h.Length; i++) h[i] = (float)random.NextDouble() - 0.5f;
            for (int i = 0; i < x.Length; i++) x[i] = (float)random.NextDouble() * 10 - 5;

            float[] expected = Convolution.Convolve(h, x);
            float[] actual = Convolution.ConvolveUsingFFT((float[])h.Clone(), x);

            Assert.Equal(expected.Length, actual.Length);
            for (int i = 0; i < expected.Length; i++)
            {
                // Three decimal places leave room for float rounding in the FFT route.
                Assert.Equal(expected[i], actual[i], 3);
            }
        }
    }
}
