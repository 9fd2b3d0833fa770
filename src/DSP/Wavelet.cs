using System;

namespace cylerel.DSP
{
    /// <summary>
    /// Class representing a wavelet. Currently only Daubechies wavelets are supported.
    /// </summary>
    public class Wavelet
    {
        /// <summary>
        /// A structure that represents a wavelet filter.
        /// </summary>
        struct WaveletFilter
        {
            /// <summary>
            /// Number of filter coefficients.
            /// </summary>
            public uint ncof;
            /// <summary>
            /// Allows for treatment of inhomogeneous (off-diagonal) equations, as required for wavelet transforms with free boundary conditions.
            /// </summary>
            public int ioff;
            /// <summary>
            /// Allows for treatment of inhomogeneous (off-diagonal) equations, as required for wavelet transforms with free boundary conditions.
            /// </summary>
            public int joff;
            /// <summary>
            /// Array of ncof wavelet low-pass filter coefficients.
            /// </summary>
            public double[] cc;
            /// <summary>
            /// Array of n wavelet high-pass filter coefficients.
            /// </summary>
            public double[] cr;
        }

        /// <summary>
        /// Built once by the constructor and read by every transform step; the transforms never
        /// change it.
        /// </summary>
        private WaveletFilter m_wfilt;
        
        /// <summary>
        /// Creates an instance of a wavelet.
        /// </summary>
        /// <param name="type">Type of the wavelet to create</param>
        /// <param name="n">Number of coefficients for the wavelet</param>
        public Wavelet(WaveletType type, uint n)
        {
            double ri;
            int k;

            // Only Daubechies fills cc and cr, so any other type leaves them null and the loop
            // below throws.
            if (type == WaveletType.Daubechies)
            {
                double[][] Daubechies = {Wavelet.Daubechies2, Wavelet.Daubechies4, Wavelet.Daubechies6, Wavelet.Daubechies8, Wavelet.Daubechies10,
    Wavelet.Daubechies12, Wavelet.Daubechies14, Wavelet.Daubechies16, Wavelet.Daubechies18, Wavelet.Daubechies20};
                // The table is picked by n / 2 - 1, so n = 4 takes Daubechies4 at index 1; n must
                // be even and from 2 to 20, or the lookup or the loop below goes out of range.
                m_wfilt.cc = Daubechies[n / 2 - 1];
                m_wfilt.cr = new double[n];
            }

            m_wfilt.ncof = n;
            // The sign starts negative and flips each step, so the high-pass filter is the
            // low-pass one reversed with alternating signs; for n = 2 this gives cr[1] = -cc[0]
            // and cr[0] = cc[1].
            ri = -1.0f;
            for (k = 0; k < n; k++)
            {
                m_wfilt.cr[m_wfilt.ncof - 1 - k] = ri * m_wfilt.cc[k];
                ri = -ri;
            }
            // Both offsets centre the filter on the sample pair, and they are negative; for n = 4
            // they are -2.
            m_wfilt.ioff = m_wfilt.joff = -(int)(n >> 1);
        }

			/// <summary>
        /// Low-pass filter coefficients.
        /// </summary>
        public double[] LowpassCoefficients
        {
            // Returns the array the transform uses, so writing into it changes this instance's
            // filter.
            get
            {
                return m_wfilt.cc;
            }
        }

        /// <summary>
        /// High-pass filter coefficients.
        /// </summary>
        public double[] HighpassCoefficients
        {
            // Returns the array the transform uses, so writing into it changes this instance's
            // filter.
            get
            {
                return m_wfilt.cr;
            }
        }

        /// <summary>
        /// Performs a discrete wavelet transform on the specified data.
        /// </summary>
        /// <param name="data">Signal data to process</param>
        /// <param name="n">Length of the signal. Must be a power of 2.</param>
        /// <param name="direction">Direction of the transform</param>
        public void WaveletTransform(ref float[] data, uint n, TransformDirection direction)
        {
            //	Applies a discrete wavelet transform to input data vector a[0..n-1], using the wavelet
            //	filter of this instance.  The number n must be an integral power of 2.  The direction argument selects the
            //	transform direction (forward/backward).  At the end of a forward transform, the smooth
            //	coefficients lie in a[0..(n>>1)-1] and the detail (wavelet) coefficients in a[n>>1..n-1].  Note that
            //	a partial transform can be done by input a small n.

            uint t;

            // With fewer than two samples there is no pair to split into smooth and detail parts.
            if (n < 2)
            {
                return;
            }

            // Each forward pass halves the length and works only on the smooth part at the front;
            // n = 8 runs steps of 8, 4 and 2.
            if (direction == TransformDirection.Forward)
            {
                //	Apply fllters, then downsample.
                for (t = n; t >= 2; t >>= 1)
                {
                    WaveletTransformStep(ref data, t, direction);
                }
            }
            else
            {
                // Insert zeros, then apply filters.
                for (t = 2; t <= n; t <<= 1)
                {
                    // The inverse must run the step sizes in the reverse order, 2, 4, up to n, to
                    // undo the forward passes.
                    WaveletTransformStep(ref data, t, direction);
                }
            }
        }

        /// <summary>
        /// Applies a daub4 wavelet coefficients to signal
        /// </summary>
        /// <param name="a">Signal data to process</param>
        /// <param name="n">Length of the “signal.” Must be a power of 2.</param>
        /// <param name="direction">Direction of the transform</param>
        private void daub4(ref float[] a, uint n, TransformDirection direction)
        {
            //  Applies a partial Daubechies 4-coefficient wavelet transform to input data vector a[0..n-1].
            //  The number n must be an integral power of 2.  The dir argument selects the transform direction
            //  (-1 or 1).  At the end of a forward transform, the smooth coefficients lie in a[0..(n>>1) - 1] and the
            //  detail (wavelet) coefficients in a[n>>1..n-1].  Note that a partial transform can be done by input-
            //  ting a small.

            double c0, c1, c2, c3;
            // nh is the half length where detail coefficients start; nd is one past it.
            uint j, k, nd, nh;

            if (n < 2)
            {
                return;
            }

            // These are the same four values as the Daubechies4 table below, kept inline so this
            // routine needs no filter.
            c0 = 0.4829629131445341;
            c1 = 0.8365163037378079;
            c2 = 0.2241438680420134;
            c3 = -0.1294095225512604;
            double[] wksp = new double[n];

            nh = n >> 1;
            nd = nh + 1;
            if (direction == TransformDirection.Forward)
            {
                // The bound k < n - 3 keeps all four taps inside the buffer; the last pair below
                // wraps round to a[0] and a[1], making the transform periodic. n should be at
                // least 4.
                for (j = k = 0; k < n - 3; j++, k += 2)
                {
                    wksp[j] = c0 * a[k] + c1 * a[k + 1] + c2 * a[k + 2] + c3 * a[k + 3];
                    wksp[j + nh] = c3 * a[k] - c2 * a[k + 1] + c1 * a[k + 2] - c0 * a[k + 3];
                }
                wksp[j] = c0 * a[n - 2] + c1 * a[n - 1] + c2 * a[0] + c3 * a[1];
                wksp[j + nh] = c3 * a[n - 2] -c2 * a[n - 1] + c1 * a[0] - c0 * a[1];
            }
            else
            {
                // The inverse writes output pairs; the first pair wraps the end of each half round
                // to the start.
                wksp[0] = c2 * a[nh - 1] + c1 * a[n - 1] + c0 * a[0] + c3 * a[nd - 1];
                wksp[1] = c3 * a[nh - 1] - c0 * a[n - 1] + c1 * a[0] - c2 * a[nd - 1];
                for (j = 0, k = 2; j < nh - 1; j++)
                {
                    
                    wksp[k++] = c2 * a[j] + c1 * a[j + nh] + c0 * a[j + 1] + c3 * a[j + nd];
                    wksp[k++] = c3 * a[j] - c0 * a[j + nh] + c1 * a[j + 1] - c2 * a[j + nd];
                }
            }
            // Results go to a scratch buffer first because every output reads several inputs that
            // an in-place write would overwrite.
            for (j = 0; j < n; j++)
            {
                a[j] = (float)wksp[j];
            }
        }

        /// <summary>
        /// Performs a discrete wavelet transform on the specified data (one step).
        /// </summary>
        /// <param name="a">Signal data to process.</param>
        /// <param name="n">Size of the signal data. Must be a power of 2.</param>
        /// <param name="direction">Transform direction.</param>
        private void WaveletTransformStep(ref float[] a, uint n, TransformDirection direction)
        {
//	    This routine applies the orthogonal wavelet filter whose coefficients are stored
//in m_wfilt, to the data sequence a[0..n-1], with n an integer power of
//2.
            if (n < 2)
            {
                return;
            }
            // Scratch output; the inputs must stay unchanged until all filter sums are done.
            double[] b = new double[n];
            // Adding ncof * n makes i plus the negative offset non-negative before the mask; for n
            // = 8 and ncof = 4 this is 32 - 2 = 30 at i = 0.
            uint nmod = m_wfilt.ncof * n;
            // Masking with n - 1 is the same as taking the index modulo n only when n is a power
            // of 2, which gives the periodic wrap.
            uint n1 = n - 1;
            uint nh = n >> 1;

            for (uint i = 0; i < n; i++)
            {
                b[i] = 0.0;
            }

            uint ii, ni, j, jf, jr;
            if (direction == TransformDirection.Forward)
            {
                ii = 0;
                for (uint i = 0; i < n; i += 2)
                {
                    ni = (uint)(i + nmod + m_wfilt.ioff);
                    jf = (uint)(i + nmod + m_wfilt.joff);
                    for (uint k = 0; k < m_wfilt.ncof; k++)
                    {
                        jr = n1 & (ni + k);                       
                        j = n1 & (jf + k);
                        // Smooth coefficients fill the first half of b and detail coefficients the
                        // second half.
                        b[ii] += m_wfilt.cc[k] * a[j];
                        b[ii + nh] += m_wfilt.cr[k] * a[jr];                        
                    }
                    ii++;
                }
            }
            else
            {
                ii = 0;
                for (uint i = 0; i < n; i+=2)
                {
                    // The smooth and detail values for this pair are read once, before the inner
                    // loop scatters them.
                    float ai = a[ii];
                    float ai1 = a[ii + nh];

                    //	Transpose of the forward transform
                    ni = (uint)(i + nmod + m_wfilt.ioff);
                    jf = (uint)(i + nmod + m_wfilt.joff);
                    for (uint k = 0; k < m_wfilt.ncof; k++)
                    {
                        jr = n1 & (ni + k);
                        j = n1 & (jf + k);
                        // The inverse is the transpose of the forward step: each coefficient is
                        // spread back over ncof outputs and summed.
                        b[jr] += m_wfilt.cc[k] * ai;
                        b[j] += m_wfilt.cr[k] * ai1;
                    }
                    ii++;
                }
            }

            // The float copy back rounds the double sums.
            for (uint i = 0; i < n; i++)
            {
                a[i] = (float)b[i];
            }
        }


        /// <summary>
        /// The constructor picks these tables by index n / 2 - 1, so they must stay in this order
        /// with these lengths.
        /// </summary>
        static double[] Daubechies2 = new double[2] {  
	0.7071067811865476, 
	0.7071067811865476
};
        static double[] Daubechies4 = new double[4] {  
  	0.48296291314453416,
	0.8365163037378079,
	0.2241438680420134,
 	-0.12940952255126037
};
        static double[] Daubechies6 = new double[6] { 
	0.33267055295008263,
 	0.8068915093110925,
 	0.45987750211849154,
 	-0.13501102001025458,
	-0.08544127388202666,
 	0.03522629188570953
};
        static double[] Daubechies8 = new double[8] {  
	0.2303778133088965,
 	0.7148465705529157,
 	0.6308807679298589,
 	-0.027983769416859854,
	-0.18703481171909309,
	0.030841381835560764,
 	0.0328830116668852,
 	-0.010597401785069032
};
        static double[] Daubechies10 = new double[10] {  
  	0.16010239797419293,
 	0.6038292697971896,
 	0.7243085284377729,
 	0.13842814590132074,
 	-0.24229488706638203,
 	-0.032244869584638375,
	0.07757149384004572,
	-0.006241490212798274,
 	-0.012580751999081999,
	0.0033357252854737712
};
        static double[] Daubechies12 = new double[12] { 
	0.11154074335010947,
 	0.49462389039845306,
 	0.7511339080210954,
 	0.31525035170919763,
 	-0.22626469396543983,
 	-0.12976686756726194,
	0.09750160558732304, 
	0.027522865530305727,
 	-0.03158203931748603, 
	0.0005538422011614961,
 	0.004777257510945511, 
	-0.0010773010853084796
};
        static double[] Daubechies14 = new double[14]{ 
	0.07785205408500918,
 	0.3965393194819173,
 	0.7291320908462351,
 	0.4697822874051931,
 	-0.14390600392856498, 
	-0.22403618499387498,
	0.07130921926683026,
 	0.08061260915108308, 
	-0.03802993693501441,
 	-0.01657454163066688, 
	0.01255099855609984,
 	0.0004295779729213665,
 	-0.0018016407040474908, 
	0.00035371379997452024
};
        static double[] Daubechies16 = new double[16] {  
	0.05441584224310401, 
	0.31287159091429995, 
	0.6756307362972898, 
	0.5853546836542067,
 	-0.015829105256349306, 
	-0.2840155429615469,
	 0.0004724845739132828, 
	0.12874742662047847,
 	-0.017369301001807547, 
	-0.044088253930794755,
 	 0.013981027917398282,
  	0.008746094047405777,
 	-0.004870352993451574, 
	-0.00039174037337694705, 
	 0.0006754494064505693,
 	-0.00011747678412476953
};
        static double[] Daubechies18 = new double[18] { 
	0.038077947363878345,
 	0.24383467461259034,
 	0.6048231236901112,
 	0.6572880780513005,
 	0.13319738582500756, 
	-0.2932737832791749,
	-0.09684078322297646,
 	0.14854074933810638, 
	0.03072568147933338,
	-0.06763282906132997, 
	0.00025094711483145197, 
	0.022361662123679096, 
	-0.004723204757751397,
	-0.00428150368246343, 
	0.0018476468830562265,
	0.00023038576352319597, 
	-0.0002519631889427101,  
	3.93473203162716e-05
};
        static double[] Daubechies20 = new double[20]{ 
  	0.026670057900555554,
 	0.1881768000776915, 
	0.5272011889317256, 
	0.6884590394536035, 
	0.2811723436605775,
	-0.24984642432731538,
 	-0.19594627437737705,  
	0.12736934033579325,
 	0.09305736460357235,
 	-0.07139414716639708, 
	-0.029457536821875813,
 	0.033212674059341, 
	0.0036065535669561697, 
	-0.010733175483330575,
 	0.001395351747052901,
 	0.001992405295185056,
 	-0.0006858566949597116, 
	-0.00011646685512928545, 
	9.358867032006959e-05,
 	-1.3264202894521244e-05
};

        /// <summary>
        /// Type of a wavelet
        /// </summary>
        public enum WaveletType
        {
            /// <summary>
            /// Daubechies wavelet
            /// </summary>
            Daubechies,
            /// <summary>
            /// Coiflet wavelet
            /// </summary>
            Coiflet,
            /// <summary>
            /// This type has no filter, so building a Wavelet with it throws.
            /// </summary>
            CDF,
            Haar
        }

    }
}
