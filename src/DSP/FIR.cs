using System;

namespace cylerel.DSP
{
    /// <summary>
    /// Finite impulse response filter. The delay line is kept between calls to Process, so one
    /// instance filters one continuous stream.
    /// </summary>
    public class FIR
    {
        private double[] m_bCoeffs = new double[0];
        private double[] m_history = new double[0];
        private int m_historyIndex = 0;

        /// <summary>
        /// Designs a windowed-sinc lowpass filter with a DC gain of 1.
        /// </summary>
        /// <param name="cutoff">Cutoff frequency as a fraction of the sample rate (0 to 0.5)</param>
        /// <param name="taps">Number of filter coefficients</param>
        /// <param name="window">Window applied to the sinc</param>
        /// <returns>The filter coefficients</returns>
        public static double[] DesignLowpass(float cutoff, int taps, Window.WindowType window)
        {
            double[] b = new double[taps];
            float[] w = Window.CreateWindow(window, (uint)taps);
            double centre = (taps - 1) / 2.0;
            double sum = 0.0;
            for (int n = 0; n < taps; n++)
            {
                double t = n - centre;
                double sinc = t == 0 ? 2.0 * cutoff : Math.Sin(MathUtils.TwoPi * cutoff * t) / (Math.PI * t);
                b[n] = sinc * w[n];
                sum += b[n];
            }
            for (int n = 0; n < taps; n++)
            {
                b[n] /= sum;
            }
            return b;
        }

        /// <summary>
        /// Gets or sets the filter coefficients; setting them empties the delay line.
        /// </summary>
        public double[] BCoeffs
        {
            get { return m_bCoeffs; }
            set
            {
                m_bCoeffs = value;
                m_history = new double[value.Length];
                m_historyIndex = 0;
            }
        }

        /// <summary>
        /// Filters the data in place.
        /// </summary>
        /// <param name="data">The samples to filter</param>
        public void Process(float[] data)
        {
            int length = m_bCoeffs.Length;
            for (int i = 0; i < data.Length; i++)
            {
                m_history[m_historyIndex] = data[i];
                double acc = 0.0;
                int index = m_historyIndex;
                for (int k = 0; k < length; k++)
                {
                    acc += m_bCoeffs[k] * m_history[index];
                    index = index == 0 ? length - 1 : index - 1;
                }
                data[i] = (float)acc;
                m_historyIndex = (m_historyIndex + 1) % length;
            }
        }

        /// <summary>
        /// Empties the delay line.
        /// </summary>
        public void ClearHistory()
        {
            Array.Clear(m_history, 0, m_history.Length);
            m_historyIndex = 0;
        }
    }
}
