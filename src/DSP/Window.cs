using System;

namespace cylerel.DSP
{
    /// <summary>
    /// Provides static methods to create window functions.
    /// </summary>
	public class Window
	{
        /// <summary>
        /// Only static members are used, so no instance is ever created.
        /// </summary>
        private Window(){}

        #region window functions

        /// <summary>
        /// Generates Bartlett window of the given length.
        /// </summary>
        /// <param name="length">Length of a window in samples</param>
        /// <returns>Bartlett window data</returns>
        public static float[] Bartlett(uint length)
        {
            float[] window = new float[length];

            uint halfwidth;
            float a;

            halfwidth = length / 2;
            // The rising slope is 2 / (length - 1); for length 5, a = 0.5 and the window is 0,
            // 0.5, 1, 0.5, 0. Length should be at least 2.
            a = 2.0f / (length - 1.0f);

            for (uint i = 0; i < halfwidth; ++i)
            {
                window[i] = a * i;
            }
            for (uint i = halfwidth; i < length; ++i)
            {
                window[i] = 2.0f - a * i;
            }
            return window;
        }

        /// <summary>
        /// Generates Blackman window of the given length.
        /// </summary>
        /// <param name="length">Length of the window in samples</param>
        /// <returns>Blackman window data</returns>
        public static float[] Blackman(uint length)
        {
            float[] window = new float[length];

            double inc;
            double arg;

            // The cosine spans one full period over length - 1 steps, so both ends come out near
            // zero.
            inc = 2.0 * Math.PI / (length - 1.0);

            for (uint i = 0; i < length; ++i)
            {
                arg = inc * i;
                window[i] = 0.42f - 0.5f * (float)Math.Cos(arg) + 0.08f * (float)Math.Cos(arg + arg);
            }
            return window;
        }

        /// <summary>
        /// Generates Blackman-Harris window of the given length.
        /// </summary>
        /// <param name="length">Length of the window in samples</param>
        /// <returns>Blackman-Harris window data</returns>
        public static float[] BlackmanHarris(uint length)
        {
            float[] window = new float[length];
            // For length 0 this unsigned value wraps round; length should be at least 2.
            uint last = length - 1;

            for (uint i = 0; i < length; ++i)
            {
                float arg = (float)(2.0 * Math.PI * i / last);
                window[i] = (float)(0.35875 - 0.48829 * Math.Cos(arg) + 0.14128 * Math.Cos(2.0 * arg) - 0.01168 * Math.Cos(3.0 * arg));
            }
            return window;
        }

        /// <summary>
        /// Generates Blackman-Nuttall window of the given length.
        /// </summary>
        /// <param name="length">Length of the window in samples</param>
        /// <returns>Blackman-Nuttall window data</returns>
        public static float[] BlackmanNuttall(uint length)
        {
            float[] window = new float[length];
            uint last = length - 1;

            for (uint i = 0; i < length; ++i)
            {
                float arg = (float)(2.0 * Math.PI * i / last);
                window[i] = (float)(0.3635819 - 0.4891775 * Math.Cos(arg) + 0.1365995 * Math.Cos(2.0 * arg) - 0.0106411 * Math.Cos(3.0 * arg));
            }
            return window;
        }

        /// <summary>
        /// Generates cosine-tapered window of a given length.
        /// </summary>
        /// <param name="length">Length of the window in samples</param>
        /// <param name="alpha">Amount of cosine-derived edge shaping</param>
        /// <returns>Cosine-Tapered window data</returns>
        public static float[] CosineTapered(uint length, float alpha)
        {
            float[] window = new float[length];

            // half is integer-divided and n is the taper length at each end; for length 100 and
            // alpha 0.5, half = 49 and n = 25.
            uint half = (length - 1) / 2;
            uint n = (uint)(alpha * length / 2.0);
            float r;

            for (uint i = 0; i < n; ++i)
            {
                r = (i - alpha * half) / (alpha * half);
                window[i] = 0.5f * (1.0f + (float)Math.Cos(Math.PI * r));
                // Each taper value is mirrored to the other end, so the window is symmetric.
                window[length - i - 1] = window[i];
            }
            // The middle part between the two tapers stays at full gain.
            for (uint i = n; i < length - n; ++i)
            {
                window[i] = 1.0f;
            }
            return window;
        }

        /// <summary>
        /// Generates flat-top window of the given length.
        /// </summary>
        /// <param name="length">Length of the window in samples</param>
        /// <returns>Flat-Top window data</returns>
        public static float[] FlatTop(uint length)
        {
            float[] window = new float[length];

            uint last = length - 1;
            for (uint i = 0; i < length; ++i)
            {
                float arg = (float)(2.0 * Math.PI * i / last);
                // These weights give a peak of 1 + 1.93 + 1.29 + 0.388 + 0.032 = 4.64 at the
                // centre, so this window is not scaled to 1.
                window[i] = (float)(1.0 - 1.93 * Math.Cos(arg) + 1.29 * Math.Cos(2.0 * arg) - 0.388 * Math.Cos(3.0 * arg) + 0.032 * Math.Cos(4.0 * arg));
            }
            return window;
        }

        /// <summary>
        /// Generates Gaussian window of the given length.
        /// </summary>
        /// <param name="length">Length of the window in samples</param>
        /// <param name="alpha">Decay coefficient</param>
        /// <returns>Gaussian window data</returns>
        public static float[] Gaussian(uint length, float alpha)
        {
            float[] window = new float[length];

            // half is (length - 1) / 2 without rounding, so arg runs from -1 to 1 for every length;
            // for length 5, half = 2 and the edge values are exp(-alpha).
            float half = (length - 1) / 2.0f;
            float arg;

            for (int i = 0; i < length; ++i)
            {
                arg = (i - half) / half;
                window[i] = (float)Math.Exp(-alpha * arg * arg);
            }
            return window;
        }

        /// <summary>
        /// Generates half-sine window of the given length.
        /// </summary>
        /// <param name="length">Length of the window in samples</param>
        /// <returns>Half-Sine window data</returns>
        public static float[] HalfSine(uint length)
        {
            float[] window = new float[length];
            
            double a; 
            a = Math.PI / (length - 1); 
            for ( uint i = 0; i < length; ++i)
            {
                window[i] = (float)Math.Sin(i * a);
            }
            return window;

        }

        /// <summary>
        /// Generates cubed half-sine window of the given length.
        /// </summary>
        /// <param name="length">Length of the window in samples</param>
        /// <returns>Half-Sine Cubed window data</returns>
        public static float[] HalfSineCubed(uint length)
        {
            float[] window = new float[length];
            double a;

            a = Math.PI / (length - 1);
            for (uint i = 0; i < length; ++i)
            {
                window[i] = (float)Math.Sin(i * a);
                // Cubes the sine in place: sin times sin squared.
                window[i] *= window[i] * window[i];
            }
            return window;
        }

        /// <summary>
        /// Generates Hamming window of the given length.
        /// </summary>
        /// <param name="length">Length of the window in samples</param>
        /// <returns>Hamming window data</returns>
        public static float[] Hamming(uint length)
        {
            float[] window = new float[length];

            double a = 2.0 * Math.PI / (length - 1);
            for (uint i = 0; i < length; ++i)
            {
                window[i] = 0.54f - 0.46f * (float)Math.Cos(i * a);
            }
            return window;
        }

        /// <summary>
        /// Generates Hanning window of the given length.
        /// </summary>
        /// <param name="length">Length of the window in samples</param>
        /// <returns>Hanning window data</returns>
        public static float[] Hanning(uint length)
        {
            float[] window = new float[length];
            double a = 2.0 * Math.PI / (length - 1);
            for (uint i = 0; i < length; ++i)
            {
                window[i] = 0.5f * (1.0f - (float)Math.Cos(i * a));
            }
            return window;
        }

        /// <summary>
        /// Generates Kaiser window of the given length.
        /// </summary>
        /// <param name="length">Length of the window in samples</param>
        /// <param name="alpha">Triangular shape</param>
        /// <returns>Kaiser window data</returns>
        public static float[] Kaiser(uint length, float alpha)
        {
            float[] window = new float[length];
            
            float v = 0.0f;
            float i0 = 0.0f;
            float s = 1.0f;
            float ds = 1.0f;
            float temp = 1.0f;
            float eps = 1.0E-14f;
            
            float alpha2 = alpha / 2.0f;
            
            // This series sums I0(alpha), the value every sample is divided by; it stops once
            // adding a term no longer changes the float sum.
            while (temp < -eps || temp > eps)
            {
                ++i0;
                ds *= alpha2 / i0;
                s += ds * ds;
                temp = v - s;
                v = s;
            }
            
            const float twodiv = 2.0f;
            float half = (length - 1) / twodiv;
            float arg;
            float sum;

            for (uint i = 0; i < length; ++i)
            {
                arg = (i - half) / half;
                // The argument shrinks to zero at the edges, so the edge value is 1 / I0(alpha)
                // and the centre value is 1.
                alpha2 = alpha * (float)Math.Sqrt(1 - arg * arg);
                
                // Each sample restarts the series from its first term.
                v = i0 = 0.0f;
                temp = sum = ds = 1.0f;
                
                alpha2 /= twodiv;
                
                while (temp < -eps || temp > eps) {
                    ++i0;
                    ds *= alpha2 / i0;
                    sum += ds * ds;
                    temp = v - sum;
                    v = sum;
                }
                // Dividing by the sum at the full argument scales the centre sample to 1.
                window[i] = sum / s;
            }
            return window;
        }

        /// <summary>
        /// Generates Lanczos window of the given length.
        /// </summary>
        /// <param name="length">Length of the window in samples</param>
        /// <returns>Lanczos window data</returns>
        public static float[] Lanczos(uint length)
        {
            float[] window = new float[length];

            // t runs from -half to +half, so the sinc is centred on the middle sample.
            float half = ((float)length - 1) / 2;
            float t = -half;
            float arg;
            
            for (uint i = 0; i < length; ++i)
            {
                arg = (float)(Math.PI * t / half);
                // The centre sample of an odd length gives arg = 0, where sin(x) / x is taken as
                // its limit 1.
                window[i] = (arg != 0.0f) ? (float)Math.Sin(arg) / arg : 1.0f;
                t++;
            }

            return window;
        }

        /// <summary>
        /// Generates Nuttall window of the given length.
        /// </summary>
        /// <param name="length">Length of the window in samples</param>
        /// <returns>Nuttall window data</returns>
        public static float[] Nuttall(uint length)
        {
            float[] window = new float[length];
            
            float arg;
            float last = length - 1;
           
            for (uint i = 0; i < length; ++i)
            {
                arg = (float)(2.0 * Math.PI * i / last);
                window[i] = (float)(0.355768 - 0.487396 * Math.Cos(arg) + 0.144232 * Math.Cos(2.0 * arg) - 0.012604 * Math.Cos(3.0 * arg));
           
            }
            return window;

        }

        /// <summary>
        /// Generates Parzen window of the given length.
        /// </summary>
        /// <param name="length">Length of the window in samples</param>
        /// <returns>Parzen window data</returns>
        public static float[] Parzen(uint length)
        {
            // Parzen returns exactly the Triangular window.
            return Window.Triangular(length);
        }

        /// <summary>
        /// Generates rectangular window of the given length.
        /// </summary>
        /// <param name="length">Length of the window in samples</param>
        /// <returns>Rectangular window data</returns>
        public static float[] Rectangular(uint length)
        {
            float[] window = new float[length];
            for (uint i = 0; i < length; ++i)
            {
                window[i] = 1.0f;
            }

            return window;
        }

        /// <summary>
        /// Generates trapezoidal window of the given length.
        /// </summary>
        /// <param name="length">Length of the window in samples</param>
        /// <returns>Trapezoidal window data</returns>
        public static float[] Trapezoid(uint length)
        {
            float[] window = new float[length];

            uint first, last, i;
            float a;

            // For length 8, first = 2, last = 6 and a = 4 / 7, giving a quarter-length ramp at
            // each end.
            first = length / 4;
            last = 3 * length / 4;
            a = 4.0f / (length - 1);

            for (i = 0; i < first; ++i)
            {
                window[i] = a * i;
            }
            for (i = first; i < last; ++i)
            {
                window[i] = 1.0f;
            }
            for (i = last; i < length; ++i)
            {
                window[i] = 4.0f - a * i;
            }
            return window;
        }

        /// <summary>
        /// Generates triangular window of the given length.
        /// </summary>
        /// <param name="length">Length of the window in samples</param>
        /// <returns>Triangular window data</returns>
        public static float[] Triangular(uint length)
        {
            float[] window = new float[length];
            
            uint last = length - 1;
            // Dividing by length + 1 keeps both ends above zero; for length 3 the window is 0.5,
            // 1, 0.5.
            uint lplus1 = length + 1u;
            
            for (uint i = 0; i < length; ++i)
            {
                window[i] = 1.0f - Math.Abs(((float)(2 * i) - last) / lplus1);
            }
            
            return window;

        }

        /// <summary>
        /// Generates Tukey window of the given length.
        /// </summary>
        /// <param name="length">Length of the window in samples</param>
        /// <param name="alpha">Amount of cosine-derived edge shaping</param>
        /// <returns>Tukey window data</returns>
        public static float[] Tukey(uint length, float alpha)
        {
            // Tukey returns exactly the cosine-tapered window.
            return Window.CosineTapered(length, alpha);
        }

        /// <summary>
        /// Generates Welch window of the given length.
        /// </summary>
        /// <param name="length">Length of the window in samples</param>
        /// <returns>Welch window data</returns>
        public static float[] Welch(uint length)
        {
            float[] window = new float[length];
            
            uint last, i;
            float arg;
            
            last = length - 1;
            for (i = 0; i < length; ++i)
            {
                // arg runs from -1 to 1, so both ends are 0 and the centre of an odd length is 1.
                arg = ((float)(2 * i) - last) / (last);
                window[i] = 1.0f - arg * arg;
            }
            return window;
        }
        #endregion

        #region window functions with parameters
        /// <summary>
        ///  Creates a window data of the given window type and length with additional parameters.
        /// </summary>
        /// <param name="type">Type of the window</param>
        /// <param name="length">Length of the window in samples</param>
        /// <param name="parameters">Additional parameters</param>
        /// <returns>Window data</returns>
        public static float[] CreateWindow(WindowType type, uint length, params float[] parameters)
        {
            // With no parameters the parameterised windows use 0.5; one parameter is accepted only
            // by those four types, and any other combination returns null.
            if (parameters.Length == 0)
            {
                switch (type)
                {
                    case WindowType.Bartlett:
                        return Bartlett(length);
                    case WindowType.Blackman:
                        return Blackman(length);
                    case WindowType.BlackmanHarris:
                        return BlackmanHarris(length);
                    case WindowType.BlackmanNuttall:
                        return BlackmanNuttall(length);
                    case WindowType.FlatTop:
                        return FlatTop(length);
                    case WindowType.HalfSine:
                        return HalfSine(length);
                    case WindowType.HalfSineCubed:
                        return HalfSineCubed(length);
                    case WindowType.Hamming:
                        return Hamming(length);
                    case WindowType.Hanning:
                        return Hanning(length);
                    case WindowType.Lanczos:
                        return Lanczos(length);
                    case WindowType.Nuttall:
                        return Nuttall(length);
                    case WindowType.Parzen:
                        return Parzen(length);
                    case WindowType.Rectangular:
                        return Rectangular(length);
                    case WindowType.Trapezoid:
                        return Trapezoid(length);
                    case WindowType.Triangular:
                        return Triangular(length);
                    case WindowType.Welch:
                        return Welch(length);
                    case WindowType.CosineTapered:
                        return CosineTapered(length, 0.5f);
                    case WindowType.Gaussian:
                        return Gaussian(length, 0.5f);
                    case WindowType.Kaiser:
                        return Kaiser(length, 0.5f);
                    case WindowType.Tukey:
                        return Tukey(length, 0.5f);
                }
            }
            else if (parameters.Length == 1)
            {
                switch (type)
                {
                    case WindowType.CosineTapered:
                        return CosineTapered(length, parameters[0]);
                    case WindowType.Gaussian:
                        return Gaussian(length, parameters[0]);
                    case WindowType.Kaiser:
                        return Kaiser(length, parameters[0]);
                    case WindowType.Tukey:
                        return Tukey(length, parameters[0]);
                }
            }
            return null;
        }

        /// <summary>
        /// Applies given window to the signal data.
        /// </summary>
        /// <param name="signal">Signal data to be winowed</param>
        /// <param name="type">Window type</param>
        /// <param name="parameters">Additional parameters, if needed</param>
        public static void ApplyWindow(float[] signal, WindowType type, params float[] parameters)
        {
            // A null window from an unmatched type or parameter count makes the loop throw; the
            // signal is scaled in place.
            float[] window = Window.CreateWindow(type, (uint)signal.Length, parameters);
            for (uint i = 0; i < signal.Length; ++i)
            {
                signal[i] *= window[i];
            }
        }
        #endregion

        /// <summary>
        /// Type of a window.
        /// </summary>
        public enum WindowType
        {
            /// <summary>
            /// Bartlett window type
            /// </summary>
            Bartlett,
            /// <summary>
            /// Blackman window type
            /// </summary>
            Blackman,
            /// <summary>
            /// Blackman-Harris window type.
            /// </summary>
            BlackmanHarris,
            /// <summary>
            /// Blackman-Nuttall window type
            /// </summary>
            BlackmanNuttall,
            /// <summary>
            /// Cosine-Tapered window type
            /// </summary>
            CosineTapered,
            /// <summary>
            /// Flat-Top window type
            /// </summary>
            FlatTop,
            /// <summary>
            /// Gaussian window type
            /// </summary>
            Gaussian,
            /// <summary>
            /// Half-Sine window type
            /// </summary>
            HalfSine,
            /// <summary>
            /// Half-Sine Cubed window type
            /// </summary>
            HalfSineCubed,
            /// <summary>
            /// Hamming window type
            /// </summary>
            Hamming,
            /// <summary>
            /// Hanning window type
            /// </summary>
            Hanning,
            /// <summary>
            /// Kaiser window type
            /// </summary>
            Kaiser,
            /// <summary>
            /// Lanczos window type
            /// </summary>
            Lanczos,
            /// <summary>
            /// Nuttall window type
            /// </summary>
            Nuttall,
            /// <summary>
            /// Parzen window type
            /// </summary>
            Parzen,
            /// <summary>
            /// Rectanguar window type
            /// </summary>
            Rectangular,
            /// <summary>
            /// Trapezoid window type
            /// </summary>
            Trapezoid,
            /// <summary>
            /// Triangular window type
            /// </summary>
            Triangular,
            /// <summary>
            /// Tukey window type
            /// </summary>
            Tukey,
            /// <summary>
            /// Welch window type
            /// </summary>
            Welch
        }
	}
}
