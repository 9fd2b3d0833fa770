namespace cylerel.DSP
{
    /// <summary>
    /// Static convolution routines; the private constructor prevents instances.
    /// </summary>
    public class Convolution
    {
        private Convolution() { }

        /// <summary>
        /// Convolution using length of N*M time domain function evaluations.
        /// </summary>
        /// <param name="a">The first time based signal.</param>
        /// <param name="b">The second time based signal.</param>
        /// <returns>Returns the convolution of the signal.</returns>
        public static float[] Convolve(float[] a, float[] b)
        {
            // With both inputs empty the size is -1 and the allocation throws; with one empty the
            // result is all zeros.
            float[] C = new float[a.Length + b.Length - 1];
            // Convolution is commutative, so the swap leaves the result unchanged and makes a the
            // shorter input in the bounds below.
            if (a.Length > b.Length)
            {
                float[] temp = a;
                a = b;
                b = temp;
            }

            for (int i = 0; i < C.Length; i++)
            {
                C[i] = 0.0f;
                // j is kept where both b[j] and a[i - j] exist: from i - (a.Length - 1) up to
                // min(i, b.Length - 1).
                int start = 0;
                if (i > (a.Length - 1))
                    start = i - a.Length + 1;
                int end = i;
                if (end > (b.Length - 1))
                    end = b.Length - 1;

                for (int j = start; j <= end; j++)
                    C[i] += b[j] * a[i - j];
                
            }
            return C;
        }

        /// <summary>
        /// Convolution using the FFT algorithm, using the overlap-add method. Found at
        /// http://www.dspguide.com/ch18/2.htm 
        /// </summary>
        /// <param name="h">The smaller array, to be padded to a power of 2. Usually a filter of some sorts.</param>
        /// <param name="x">The longer data, serving for the overlap-add procedures.</param>
        /// <returns>Returns the convolution of the signal.</returns>
        public static float[] ConvolveUsingFFT(float[] h, float[] x)
        {
            float[] y = new float[h.Length + x.Length - 1];
            int M = h.Length;
            int Mm1 = M - 1;
            // An M-sample block convolved with M taps gives 2M - 1 values, and N at least that
            // avoids circular wrap; e.g. M 100 gives 199, then 256.
            int N = MathUtils.NextPowerOf2(((2 * M) - 1));

            MathUtils.ZeroPad(ref h, N);
            Fourier.RealFFT(h, N, TransformDirection.Forward); //h now contains the DFT

            // Forward, forward and inverse leave a gain of N/2, which this scaling undoes.
            for (int i = 0; i < N; i++)
                h[i] *= 2.0f / N;

            float[] Xk = new float[N];
            // Carries the M - 1 tail samples of one block into the next.
            float[] Yk = new float[Mm1];
            bool lastBlock = false;
            int j = 0;
            int l = 0;
            int position = 0;
            while( !lastBlock )
            {
                float[] temp = new float[N];
                position = 0;
                for (; j < x.Length && position < M; )
                    temp[position++] = x[j++];

                    // A short block means x is used up; it is still processed, and then the loop
                    // ends.
                    if(position != M)
                        lastBlock = true;

                Fourier.RealFFT(temp, N, TransformDirection.Forward);
                cmult(Xk, h, temp, N);  //X*H
                Fourier.RealFFT(Xk, N, TransformDirection.Backwards);

                for( int i = 0; i < Mm1; i++)
                {
                    Xk[i] += Yk[i];
                    Yk[i] = Xk[M + i];
                }
                
                for (int i = 0; i < position; i++ )
                {
                    y[l++] = Xk[i];
                }
            }

            for( int i = 0; i < Mm1; i++)
            {
                y[l++] = Xk[i + position];
            }

            return y;
        }

        private static void cmult(float[] c, float[] a, float[] b, int N)
        {
            // Slots 0 and 1 hold the real DC and Nyquist values, so they multiply as plain reals;
            // the remaining slots are complex pairs.
            c[0] = a[0] * b[0];
            c[1] = a[1] * b[1];
            int j = 2;
            int k = 3;
            while (j < N)
            {
                c[j] = a[j] * b[j] - a[k] * b[k];
                c[k] = a[j] * b[k] + a[k] * b[j];

                j += 2;
                k += 2;
            }
        }
    }
}
