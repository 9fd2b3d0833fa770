/*
 * Checks the LPC routines against hand-worked results. The stable-pole theory builds a signal from
 * ImpulseResponse and expects Analyze to recover the filter's coefficients, with or without pole
 * stabilisation. The other tests cover the inversion overload that returns coefficients, residual,
 * RMS power and pitch, the all-pole magnitude response, and the two emphasis filters, each with
 * small inputs whose results can be traced by hand.
 */
using System;
using cylerel.DSP;
using Xunit;

namespace cylerel.Tests
{
    public class LPCTests
    {
        /// <summary>
        /// The impulse response of the all-pole filter 1 / (1 + a1 z^-1 + ...), whose
        /// autocorrelation gives back a.
        /// </summary>
        private static float[] ImpulseResponse(double[] a, int length)
        {
            float[] x = new float[length];
            for (int n = 0; n < length; n++)
            {
                double value = n == 0 ? 1 : 0;
                // The k <= n bound keeps x[n - k] inside the array and a[0] is never read, so it
                // is taken as 1. For a = {1, 0, 0.81} the output runs 1, 0, -0.81, 0, 0.6561.
                for (int k = 1; k < a.Length && k <= n; k++)
                {
                    value -= a[k] * x[n - k];
                }
                x[n] = (float)value;
            }
            return x;
        }

        [Theory]
        [InlineData(2)]
        [InlineData(4)]
        public void Analyze_StablePoles_AreLeftWhereTheyAre(int order)
        {
            // Poles 0.9 at +-90°: 1 + 0.81 z^-2; for order 4 also 0.8 at +-45°:
            // (1 + 0.81 z^-2)(1 - 1.6 cos 45° z^-1 + 0.64 z^-2).
            double c = 1.6 * Math.Cos(Math.PI / 4);
            // For order 4 the coefficients are the product of the two quadratics written out: the
            // z^-2 term is 0.64 + 0.81 and the z^-3 term is -0.81 c.
            double[] a = order == 2 ? new[] { 1, 0, 0.81 } : new[] { 1, -c, 0.64 + 0.81, -0.81 * c, 0.81 * 0.64 };
            // With pole radius at most 0.9, the response has decayed to almost nothing by 400
            // samples, so cutting it short barely changes its autocorrelation.
            float[] x = ImpulseResponse(a, 400);
            float[] plain = new float[order + 1];
            float[] moved = new float[order + 1];

            float error = LPC.Analyze(x, x.Length, plain, order, LPC.StabilityCheck.NoAction);
            // These poles already lie inside the unit circle, so the stabilising mode has nothing
            // to move and must match the plain result to three decimals.
            LPC.Analyze(x, x.Length, moved, order, LPC.StabilityCheck.MovePolesInsideUnitCircle);

            Assert.True(error > 0);
            for (int i = 0; i <= order; i++)
            {
                Assert.Equal(a[i], plain[i], 3);
                Assert.Equal(plain[i], moved[i], 3);
            }
        }

        [Fact]
        public void Analyze_ByInversion_GivesCoefficientsAndResidualRMS()
        {
            float[] x = { 1, 2, 3, 4 };
            float[] coefs = new float[1];
            float[] residue = new float[4];
            float power = 0, pitch = 0;

            // The order is 1 on x = {1, 2, 3, 4}. The residual after the first sample is x[n] -
            // 0.5 x[n-1]: 2 - 0.5 = 1.5, 3 - 1 = 2 and 4 - 1.5 = 2.5. The first sample has no
            // predecessor and stays 0. Power is the RMS over those three: (2.25 + 4 + 6.25) / 3 =
            // 12.5 / 3.
            LPC.Analyze(x, 1, ref coefs, ref power, ref pitch, ref residue);

            // Lag 0 is 30 and lag 1 is 20, tapered by 3/4.
            Assert.Equal(0.5f, coefs[0], 5);
            Assert.Equal(new float[] { 0, 1.5f, 2, 2.5f }, residue);
            Assert.Equal((float)Math.Sqrt(12.5 / 3), power, 5);
            Assert.Equal(0f, pitch);

            // A constant frame's autocorrelation falls all the way, so no pitch is found.
            float[] constant = new float[100];
            Array.Fill(constant, 1f);
            residue = new float[100];
            LPC.Analyze(constant, 1, ref coefs, ref power, ref pitch, ref residue);
            Assert.Equal(0f, pitch);
        }

        [Fact]
        public void GetMagnitudeAtFrequency_IsTheAllPoleResponse()
        {
            float[] coef = { 1, -0.5f };

            // With coef {1, -0.5}, the denominator is |1 - 0.5| = 0.5 at frequency 0, giving 2,
            // and |1 + 0.5| = 1.5 at pi, giving 2/3. A zero second argument scales the result to
            // 0.
            Assert.Equal(2f, LPC.GetMagnitudeAtFrequency(0, 1, coef, 1), 5);
            Assert.Equal(2f / 3, LPC.GetMagnitudeAtFrequency((float)Math.PI, 1, coef, 1), 5);
            Assert.Equal(0f, LPC.GetMagnitudeAtFrequency(0, 0, coef, 1));
        }

        [Fact]
        public void Preemphasis_AndDeemphasis_MixNeighbouringInputSamples()
        {
            float[] pre = { 1, 1, 1 };
            float[] de = { 1, 3, 5 };

            LPC.Preemphasis(pre, 0.5f);
            LPC.Deemphasis(de, 0.5f);

            // Both outputs use only the original inputs. Preemphasis gives 1 - 0.5 * 1 = 0.5.
            // Deemphasis with 0.5 averages each sample with its input neighbour, (1 + 3) / 2 = 2
            // and (3 + 5) / 2 = 4. The first sample is left as it was in both.
            Assert.Equal(new float[] { 1, 0.5f, 0.5f }, pre);
            Assert.Equal(new float[] { 1, 2, 4 }, de);
        }
    }
}
