using System;

namespace cylerel.Modelling.Curve_Fitting
{
    /// <summary>
    /// A value of a regression function: a fitted parameter, or an observed variable that the
    /// function reads.
    /// </summary>
    [Serializable]
    public class Parameter
    {
        private double m_value = 0.0;
        private bool m_isSolvedFor = true;

        public Parameter()
        {
        }

        public Parameter(double value)
        {
            m_value = value;
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public double Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        /// <summary>
        /// Gets or sets whether the parameter is fitted; observed variables are not.
        /// </summary>
        public bool IsSolvedFor
        {
            get { return m_isSolvedFor; }
            set { m_isSolvedFor = value; }
        }

        public static explicit operator double(Parameter parameter)
        {
            return parameter.m_value;
        }
    }
}
