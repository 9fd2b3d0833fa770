using System;
using System.Linq;

namespace cylerel.DSP
{
    /// <summary>
    /// Linear-prediction helpers. All analysis state is held in static fields, so concurrent calls
    /// to Analyze or FindRoots share and overwrite each other's buffers.
    /// </summary>
    public class LPC
    {
        /// <summary>
        /// Action CheckRoots takes on poles with modulus above 1; any value above NoAction turns
        /// the check on.
        /// </summary>
        public enum StabilityCheck
        {
            NoAction,
            MovePolesInsideUnitCircle,
            MovePolesOntoUnitCircles
        }

        struct lpcData
        {
            public float[] corr;
            public float[] Zs;
            public float[,] R;
            public int order;
            public int len;
        };

        /// <summary>
        /// Shared scratch for the first Analyze overload; Predict reads Zs from here, so it must
        /// run after Analyze has sized it.
        /// </summary>
        static lpcData m_lpcData;
        /// <summary>
        /// Solves the normal equations by explicit inversion of the order-by-order autocorrelation
        /// matrix. coefs and residue must already hold at least order and x.Length elements, and x
        /// must be longer than order.
        /// </summary>
        public static void Analyze(float[] x, uint order, ref float[] coefs, ref float power, ref float pitch, ref float[] residue)
        {
            int i;
            int j;

            int length = x.Length;

            m_lpcData.corr = new float[length];
            m_lpcData.len = length;
            m_lpcData.R = new float[order, order];
            m_lpcData.Zs = new float[order];
            m_lpcData.order = (int)order;

            // Autocorrelate fills corr before R is built from it and returns a lag in samples, or
            // 0 when no clear period is found.
            pitch = Autocorrelate(x, m_lpcData.corr);
            
            // compute R 
            for (i = 1; i <= order; i++)
            {
                for (j = 1; j <= order; j++)
                {
                    // Toeplitz fill: element (i,j) is the autocorrelation at lag |i-j|, so the
                    // diagonal is corr[0].
                    m_lpcData.R[i - 1,j-1] = m_lpcData.corr[Math.Abs(i-j)];
                }
            }

            // After this call R holds the inverse, so coefs = R^-1 * corr[1..order].
            Invert(ref m_lpcData.R);

            for(i=0;i<order;i++)
            {
                coefs[i] = 0.0f;
                for(j=0;j<order;j++)
                    coefs[i] += m_lpcData.R[i, j] * m_lpcData.corr[1 + j];
            }

            // The value returned as power is the RMS of the residual over the predicted samples.
            power = Predict(ref x, ref coefs, (int)order, ref residue);
        }

        /// <summary>
        /// Runs the predictor over x. The first order samples cannot be predicted, so their residue
        /// stays 0.
        /// </summary>
        static float Predict(ref float[] x, ref float[] coefs, int order,
                              ref float[] residue)
        {

            int i, j;
            int length = x.Length;
            float rms = 0.0f;
            for (i = 0; i < order; i++)
            {
                // Seeds the delay line newest-first: Zs[0] = x[order-1], Zs[order-1] = x[0].
                m_lpcData.Zs[i] = x[order - i - 1] ;
            }
            float sum;
            float error;

            // Zero or negative when x is no longer than order, which leaves the loop empty and
            // makes the final division meaningless.
            int passes = length - order;

            for (i = 0; i < length; i++)
                residue[i] = 0.0f;

            for (i = order; i < passes + order; i++)
            {
                sum = 0.0f;
                for (j = 0; j < order; j++)
                {
                    sum = sum + m_lpcData.Zs[j] * coefs[j];
                }
                // Shifts the delay line one place before x[i] becomes the newest tap for the next
                // prediction.
                for (j = order - 1; j > 0; j--)
                {
                    m_lpcData.Zs[j] = m_lpcData.Zs[j - 1];
                }
                m_lpcData.Zs[0] = x[i];
                error = x[i] - sum;
                rms += error * error;
                residue[i] = error;
            }

            // normalize RMS 
            return  (float)Math.Sqrt(rms / passes);
        }


        /// <summary>
        /// Writes raw autocorrelation into y, then returns a pitch lag.
        /// </summary>
        static float Autocorrelate(float[] x, float[] y)
        {
            int m = x.Length;
            for (int k = 0; k < m; k++)
            {
                float sum = 0;
                for (int i = 0; i < m - k; i++)
                {
                    sum = sum + x[i] * x[i + k];
                }
                y[k] = sum;
            }


            float norm = y[0];
            // Skips the first 2% of lags, then walks down to the first local minimum, so the peak
            // search below starts past the zero-lag lobe. Example: m = 1000 starts at lag 20.
            int j = (int)(m * 0.02);
            while (j < m && y[j] < norm)
            {
                norm = y[j];
                j++;
            }
            norm = 0;
            // Only lags below m/2 are searched for the peak.
            for (int i = j; i < m / 2; i++)
            {
                if (y[i] > norm)
                {
                    j = i;
                    norm = y[i];
                }
            }

            float oneOverM = 1.0f / m;
            for (int i = 0; i < m; i++)
            {
                // Biased taper: lag i is scaled by (m-i)/m, so y[0] is unchanged and later lags
                // shrink linearly.
                y[i] *= (m - i) * oneOverM;
            }

            // Rejects lags above m/4, among them j == m when the walk-down ran to the end, then
            // weak periodicity (peak under 40% of lag-0 energy), returning 0 for unvoiced frames.
            if (j > m / (4.0f))
                j = 0;
            if (y[j] / y[0] < 0.4)
                j = 0;


            return j;
        }

        /// <summary>
        /// Runs from the end backwards so each x[i-1] is still the unfiltered sample when it is
        /// used; x[0] is left unchanged.
        /// </summary>
        public static void Preemphasis(float[] x, float alpha)
        {
            int n = x.Length;
            for (int i = n - 1; i > 0; i--)
            {
                x[i] = x[i] - alpha * x[i - 1];
            }
        }

        /// <summary>
        /// Also runs backwards, so each output mixes two original input samples rather than a
        /// recursive output.
        /// </summary>
        public static void Deemphasis(float[] x, float alpha)
        {
            int n = x.Length;
            for (int i = n - 1; i > 0; i--)
            {
                x[i] = (alpha) * x[i] + (1 - alpha) * x[i - 1];
            }
        }

        /// <summary>
        /// Gauss-Jordan inversion in place. The return value is always 0; a singular matrix gives
        /// no error code.
        /// </summary>
        static int Invert(ref float[,] m)
        {
            int error = 0;
            uint i, j, k;
            float tmp;
            int rows = m.GetLength(0);
            int cols = m.GetLength(1);

            float[,] wk = new float[rows, cols];



            /* first set wk to the identity matrix */

            for (i = 0; i < rows; i++)               /* rows */
            {
                for (j = 0; j < cols; j++)            /* columns */
                {
                    if (i == j)
                    {
                        wk[i, j] = 1.0f;
                    }
                    else
                    {
                        wk[i, j] = 0.0f;
                    }
                }
            }

            for (k = 0; k < rows; k++)
            {
                // A zero pivot is patched by adding all rows from k down into row k, with the same
                // steps applied to wk to keep the two consistent.
                if (m[k, k] == 0.0f)
                {

                    /* add the following rows to row k */
                    for (i = k; i < rows; i++)
                    {
                        for (j = 0; j < cols; j++)
                        {
                            m[k, j] += m[i, j];
                            wk[k, j] += wk[i, j];
                        }
                    }
                }

                // Each remaining row is scaled so its entry in column k becomes 1; this is what
                // makes the plain subtraction below eliminate that column.
                for (i = k; i < rows; i++)
                {
                    tmp = m[i, k];
                    if (tmp != 0.0f)
                    {
                        for (j = 0; j < cols; j++)
                        {
                            m[i, j] /= tmp;
                            wk[i, j] /= tmp;
                        }
                    }
                }

                /* make it an upper triangular matrix */
                if (k != rows - 1)
                {
                    for (i = (k + 1); i < rows; i++)
                    {
                        tmp = m[i, k];
                        if (tmp != 0.0f)
                        {
                            for (j = 0; j < cols; j++)
                            {
                                m[i, j] -= m[k, j];
                                wk[i, j] -= wk[k, j];
                            }
                        }
                    }
                }
            }

            /* next make it identity matrix except that diagonal has not
            necessarily 1's.
            */
            for (k = 1; k < rows; k++)
            {
                for (i = 0; i < k; i++)
                {
                    tmp = m[i, k];
                    for (j = 0; j < cols; j++)          /* add to the ith row */
                    {
                        m[i, j] -= (tmp) * m[k, j];
                        wk[i, j] -= (tmp) * wk[k, j];
                    }
                }
            }

            /* wk now holds the inverse of the original matrix */
            /* change the input matrix */
            for (i = 0; i < rows; i++)
            {
                for (j = 0; j < cols; j++)
                {
                    m[i, j] = wk[i, j];
                }
            }
            return error;
        }


        /*-----------------------------------------------------------------------*/
        public static float Analyze(float[] x, int N, float[] b, int M, StabilityCheck checkStability)
        {
            float[] reflection = new float[M + 2];
            float[] rxx = new float[M + 2];

            /* Calculate the autocorrelations to r[M + 1] */
            for (int i = 0; i <= M + 1; ++i)
            {
                rxx[i] = 0.0f;
                for (int j = 0; j < N - i; j++)
                    rxx[i] += x[j] * x[i + j];
            }

           
            b[0] = 1.0f;
            // Silent input gives all-zero predictor coefficients instead of a division by zero.
            if (rxx[0] != 0.0)
                b[1] = reflection[0] = (-rxx[1]) / rxx[0];
            else
                b[1] = reflection[0] = 0.0f;


            for (int i = 2; i <= M; i++)
                b[i] = 0.0f;
            // Error energy after the first-order step: r0 + r1*k1 = r0*(1 - k1^2).
            float e = rxx[0] + rxx[1] * reflection[0];

            for (int i = 1; i < M; ++i)
            {
                float sum = 0.0f;

                for (int j = 0; j <= i; j++)
                    sum += rxx[i - j + 1] * b[j];

                if (e != 0.0f)
                    reflection[i] = (-sum) / e;
                else
                    reflection[i] = 0.0f;

                /*
                 * Update only half of the b's, remainder are mirror image
                 */
                for (int j = 1; j <= ((i + 1) / 2); j++)
                {
                    float aj = b[j] + reflection[i] * b[i - j + 1];
                    b[i - j + 1] += reflection[i] * b[j];
                    b[j] = aj;
                }
                b[i + 1] = reflection[i];

                // Error shrinks by the factor (1 - k_i^2) at each order.
                e += reflection[i] * sum;

            }

            if (checkStability > 0)
                CheckRoots(b, M, checkStability);

            return e;
        }

        /*-----------------------------------------------------------------------*/
        public static float GetMagnitudeAtFrequency(float omega, float a0, float[] coef, int M)
        {
            if (a0 == 0.0f) return (0.0f);
            float cosomega = (float)Math.Cos(omega);
            float sinomega = (float)Math.Sin(omega);
            float cosnomega, cosnm1omega;
            float sinnomega, sinnm1omega;
            float nums, denoms;

            sinnm1omega = sinnomega = denoms = 0.0f;
            cosnm1omega = cosnomega = nums = 1.0f;

            int i = 1;

            // cos(nw) and sin(nw) are built by angle addition rather than calling Cos/Sin once per
            // term.
            while ((i <= M))
            {
                cosnm1omega = cosnomega;
                sinnm1omega = sinnomega;
                cosnomega = cosnm1omega * cosomega - sinnm1omega * sinomega;
                sinnomega = sinnm1omega * cosomega + cosnm1omega * sinomega;
                nums += coef[i] * cosnomega;
                denoms += coef[i] * sinnomega;
                i++;
            }
            if ((nums == 0.0f) && (denoms == 0.0))
                return 0.0f;
            return (float)Math.Sqrt((a0 / (nums * nums + denoms * denoms)));

        }

        /*-----------------------------------------------------------------------*/
        private static void CheckRoots(float[] coef, int M, StabilityCheck S)
        {
            Complex[] A = new Complex[M + 1];
            Complex[] R = new Complex[M + 1];
            Complex cone;

            /* Set up reversed denom */
            for (int i = 0; i <= M; i++)
            {
                // Coefficients are stored reversed because FindRoots takes a[0] as the constant
                // term.
                A[M - i].Re = coef[i];
                A[i].Im = 0.0f;
            }

            FindRoots(A, R, M);
            cone = new Complex(1.0f, 0.0f);

            // For each one that is unstable, get conjugate reciprocal 
            for (int i = 0; i < M; i++)
            {
                float mag = R[i].GetModulus();
                if (mag > 1.0f)
                {
                    if (S == StabilityCheck.MovePolesInsideUnitCircle)
                    {
                        // 1/conj(z) keeps the angle and inverts the modulus, so a root at 2 moves
                        // to 0.5.
                        R[i] = cone / R[i].GetConjugate();
                    }
                    else if(S == StabilityCheck.MovePolesOntoUnitCircles)
                    {
                        R[i].Re /= mag;
                        R[i].Im /= mag;
                    }
                }
            }


            /* Multiply out M reciprocal roots */
            A[0] = -R[0];
            A[1] = cone;
            for (int i = 1; i < M; i++)
            {
                A[i + 1] = cone;
                for (int k = i; k > 0; k--)
                {
                    A[k] = A[k - 1] - R[i] * A[k];
                }
                A[0] = -R[i] * A[0];
            }

            for (int i = 0; i < M; i++)
            {
                coef[M - i] = A[i].Re;
            }
        }

        /// <summary>
        /// ad is reused between calls while the degree is unchanged.
        /// </summary>
        private static int LM = 0; // Last degree 
        private static Complex[] ad;

        /*------------------------------------------------------------------------*/
        private static void FindRoots(Complex[] a, Complex[] r, int M)
        {
            /* Returns all M roots of polynomial a[0..M] in r[0..M-1] */
            float eps = 0.000001f;
            if (M != LM)
            {
                ad = new Complex[M + 1];
                LM = M;
            }
            for (int j = 0; j <= M; j++) ad[j] = a[j];


            // Finds each root from the deflated polynomial starting at 0, then divides that root
            // out synthetically.
            for (int m = M; m > 0; m--)
            {
                Complex rad = new Complex(0.0f, 0.0f);
                rad = Laguerre(ad, m, rad, eps, 0);

                // Drops a tiny imaginary part so that nearly real roots are treated as real.
                if (Math.Abs(rad.Im) <= 2.0f * eps * Math.Abs(rad.Re))
                    rad.Im = 0.0f;

                r[m - 1] = rad;
                Complex b = ad[m];
                for (int j = m - 1; j >= 0; j--)
                {
                    Complex t = ad[j];
                    ad[j] = b;
                    b = rad * b + t;
                }
            }

            // Polishes each root against the full, undeflated polynomial to remove the error that
            // deflation accumulates.
            for (int j = 0; j < M; j++)
                r[j] = Laguerre(a, M, r[j], eps, 1);

            // Sorts the roots by real part. The reconstruction in CheckRoots does not depend on
            // this order.
            for (int j = 0; j < M - 1; j++)
                for (int k = j + 1; k < M; k++)
                    if (r[k].Re < r[j].Re)
                    {
                        Complex temp = r[j];
                        r[j] = r[k];
                        r[k] = temp;
                    }
        }


        /*-----------------------------------------------------------------------*/
        private static Complex Laguerre(Complex[] a, int M, Complex x, float eps, int P)
        {
            /*
             * Uses Laguerre's method to evaluate the complex root of a complex
             * polynomial A which is M-th degree with M + 1 complex coefficents
             * once a starting point is chosen. eps is the desired fractional
             * accuracy. x is the current estimate of the root being found. If
             * we're "polishing" x is the resulting root. Adapted from:
             * "Numerical Recipes" in C, Pg 236.
             */
            Complex dx, x1, b, d, f, g, h, sq, gp, gm, g2, MP;
            float abx;
            float abp;
            float epss = 0.00000001f;
            /* max number of iterations */
            int MT = 100;

            /*
             * In root polish mode we stop once the step size has stopped
             * decreasing after the first iterations.
             */
            abp = x.GetModulus();

            int its = 0; /* starting count of iterations */

            for (int i = 0; i < MT; i++)
            {
                b = a[M];
                d = new Complex(0.0f, 0.0f);
                f = new Complex(0.0f, 0.0f);

                for (int j = M - 1; j >= 0; j--)
                {
                    /*
                     * Horners method for both A(x) and then first two
                     * derivatives
                     */
                    f = x * f + d;
                    d = x * d + b;
                    b = x * b + a[j];
                }

                /* is the value small (then we have a root) */
                if (b.GetModulus() <= epss)
                {
                    dx = new Complex(0.0f, 0.0f);
                }
                else if (d.GetModulus() <= epss && f.GetModulus() <= epss)
                {
                    MP = b / a[M];
                    dx = new Complex((float)Math.Pow(MP.GetModulus(), 1.0f / M), 0.0f);
                }
                else
                {  /* b is still to big keep looking for root */

                    g = d / b;  /* d and b are complex variables */
                    g2 = g * g;
                    h = g2 - 2.0f * f / b;

                    sq = (M - 1) * (M * h - g2);
                    sq = sq.GetSquareRoot();

                    gp = g + sq; /* complex add */
                    gm = g - sq; /* complex subtraction */

                    // Uses the larger denominator, giving the smaller and more stable step.
                    if (gp.GetModulus() < gm.GetModulus()) gp = gm;
                    MP = new Complex(M, 0.0f);

                    dx = MP / gp;
                }
                x1 = x - dx;
                if (x1.Re == x.Re && x1.Im == x.Im) return (x);
                /*
                 * if value didn't change after a subtraction must be as good
                 * as we can get
                 */

                x = x1;
                /* adopt the new estimate as the better estimate */

                if (P != 0)
                {
                    its++;

                    /* check to see if the error is still improving. */
                    abx = dx.GetModulus();

                    // In polish mode, stops after 10 steps once the step size stops shrinking.
                    if ((its > 9) && (abx >= abp)) return (x);

                    abp = abx;

                }
                else
                {
                    if (dx.GetModulus() <= eps * x.GetModulus()) return (x);
                }
            }
            return x;       // we can't do better than this
        }


    }
}
