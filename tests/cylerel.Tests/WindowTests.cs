/*
 * Checks Window.CreateWindow for shape and parameter handling, and Window.ApplyWindow for in-place
 * scaling, against values worked out by hand.
 */
using System;
using cylerel.DSP;
using Xunit;

namespace cylerel.Tests
{
    public class WindowTests
    {
        [Fact]
        public void CreateWindow_EveryType_IsSymmetricAndPeaksAtTheCentre()
        {
            foreach (Window.WindowType type in Enum.GetValues(typeof(Window.WindowType)))
            {
                // An odd length of 65 gives a single centre sample at index 32, with index i
                // mirrored at 64 - i.
                float[] window = Window.CreateWindow(type, 65);

                Assert.Equal(65, window.Length);
                for (int i = 0; i < 65; i++)
                {
                    Assert.True(float.IsFinite(window[i]), type.ToString());
                    Assert.Equal(window[i], window[64 - i], 4);
                    Assert.True(window[i] <= window[32] + 1e-6f, type.ToString());
                }
            }
        }

        [Fact]
        public void CreateWindow_TakesOneParameterForParameterisedTypesOnly()
        {
            // Hamming at length 5 is 0.54 - 0.46 cos(2 pi n / 4), giving 0.08, 0.54, 1, 0.54,
            // 0.08.
            Assert.Equal(new float[] { 0.08f, 0.54f, 1f, 0.54f, 0.08f }, Window.CreateWindow(Window.WindowType.Hamming, 5), new ToleranceComparer(1e-6));
            float[] gaussian = Window.CreateWindow(Window.WindowType.Gaussian, 5, 2f);
            // Parameter 2 puts exp(-2) at the edge, and with no parameter the edge is expected at
            // exp(-0.5).
            Assert.Equal((float)Math.Exp(-2), gaussian[0], 6);
            float[] evenGaussian = Window.CreateWindow(Window.WindowType.Gaussian, 4, 2f);
            Assert.Equal(evenGaussian[0], evenGaussian[3]);
            Assert.Equal(evenGaussian[1], evenGaussian[2]);
            Assert.Equal((float)Math.Exp(-2), evenGaussian[0], 6);
            Assert.Equal((float)Math.Exp(-0.5), Window.CreateWindow(Window.WindowType.Gaussian, 5)[0], 6);
            // An unused parameter for Hamming, or a second one for Gaussian, is expected to give
            // null.
            Assert.Null(Window.CreateWindow(Window.WindowType.Hamming, 5, 2f));
            Assert.Null(Window.CreateWindow(Window.WindowType.Gaussian, 5, 1f, 2f));
        }

        [Fact]
        public void ApplyWindow_ScalesTheSignalInPlace()
        {
            float[] signal = { 2, 2, 2, 2, 2 };

            Window.ApplyWindow(signal, Window.WindowType.Bartlett);

            // Bartlett at length 5 is 0, 0.5, 1, 0.5, 0, so each 2 is scaled to match.
            Assert.Equal(new float[] { 0, 1, 2, 1, 0 }, signal);
            Assert.Throws<NullReferenceException>(() => Window.ApplyWindow(signal, Window.WindowType.Bartlett, 1f));
        }
    }
}
