using System;

namespace cylerel.DSP
{
    /// <summary>
    /// A complex number with single precision real and imaginary parts.
    /// </summary>
    public struct Complex
    {
        /// <summary>
        /// Real part.
        /// </summary>
        public float Re;

        /// <summary>
        /// Imaginary part.
        /// </summary>
        public float Im;

        /// <summary>
        /// Creates a complex number from its real and imaginary parts.
        /// </summary>
        /// <param name="re">Real part.</param>
        /// <param name="im">Imaginary part.</param>
        public Complex(float re, float im)
        {
            Re = re;
            Im = im;
        }

        /// <summary>
        /// Gets the modulus (absolute value).
        /// </summary>
        /// <returns>The modulus.</returns>
        public float GetModulus()
        {
            return (float)Math.Sqrt((double)Re * Re + (double)Im * Im);
        }

        /// <summary>
        /// Gets the complex conjugate.
        /// </summary>
        /// <returns>The conjugate.</returns>
        public Complex GetConjugate()
        {
            return new Complex(Re, -Im);
        }

        /// <summary>
        /// Gets the principal square root, the one with a non-negative real part.
        /// </summary>
        /// <returns>The principal square root.</returns>
        public Complex GetSquareRoot()
        {
            double modulus = GetModulus();
            float re = (float)Math.Sqrt((modulus + Re) / 2);
            float im = (float)Math.Sqrt((modulus - Re) / 2);
            return new Complex(re, Im < 0 ? -im : im);
        }

        public static Complex operator +(Complex a, Complex b)
        {
            return new Complex(a.Re + b.Re, a.Im + b.Im);
        }

        public static Complex operator -(Complex a, Complex b)
        {
            return new Complex(a.Re - b.Re, a.Im - b.Im);
        }

        public static Complex operator -(Complex a)
        {
            return new Complex(-a.Re, -a.Im);
        }

        public static Complex operator *(Complex a, Complex b)
        {
            return new Complex(a.Re * b.Re - a.Im * b.Im, a.Re * b.Im + a.Im * b.Re);
        }

        public static Complex operator *(float s, Complex a)
        {
            return new Complex(s * a.Re, s * a.Im);
        }

        public static Complex operator /(Complex a, Complex b)
        {
            float denominator = b.Re * b.Re + b.Im * b.Im;
            return new Complex((a.Re * b.Re + a.Im * b.Im) / denominator, (a.Im * b.Re - a.Re * b.Im) / denominator);
        }
    }
}
