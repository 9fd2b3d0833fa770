/*
 * Runs a Daubechies wavelet transform forward and back over 16 random samples and expects the
 * input restored within float rounding.
 */
using System;
using cylerel.DSP;
using Xunit;

namespace cylerel.Tests
{
    public class WaveletTests
    {
        [Fact]
        public void Daubechies_ForwardThenInverse_GivesTheInputBack()
        {
            // A fixed seed keeps the samples, drawn from [-0.5, 0.5), the same on every run.
            Random random = new Random(4);
            float[] input = new float[16];
            for (int i = 0; i < input.Length; i++) input[i] = (float)random.NextDouble() - 0.5f;
            float[] data = (float[])input.Clone();
            Wavelet wavelet = new Wavelet(Wavelet.WaveletType.Daubechies, 4);

            wavelet.WaveletTransform(ref data, 16, TransformDirection.Forward);
            Assert.NotEqual(input, data);
            wavelet.WaveletTransform(ref data, 16, TransformDirection.Backwards);

            Assert.Equal(input, data, new ToleranceComparer(1e-5));
        }
    }
}
