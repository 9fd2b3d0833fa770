using System;

namespace cylerel.Modelling.Curve_Fitting
{
    /// <summary>
    /// Numerical partial derivatives of a regression function by finite differences.
    /// </summary>
    public class Derivatives
    {
        private int m_numPoints;

        /// <summary>
        /// Creates the derivative calculator.
        /// </summary>
        /// <param name="numPoints">Points of the difference formula: 2 for a forward difference
        /// from the value already known, 3 or more for a central difference.</param>
        public Derivatives(int numPoints)
        {
            m_numPoints = numPoints;
        }

        /// <summary>
        /// Computes the partial derivative of f with respect to p at p's current value, which is
        /// restored afterwards.
        /// </summary>
        /// <param name="f">The function, which reads p.</param>
        /// <param name="p">The parameter to differentiate by.</param>
        /// <param name="order">Order of the derivative, 1 or 2.</param>
        /// <param name="fValue">The value of f at p's current value.</param>
        /// <returns>The partial derivative.</returns>
        public double ComputePartialDerivative(RegressionFunctionDelegate f, Parameter p, int order, double fValue)
        {
            double value = p.Value;
            double step = 1e-6 * Math.Abs(value);
            if (step == 0.0)
            {
                step = 1e-6;
            }

            p.Value = value + step;
            double fPlus = f();
            p.Value = value - step;
            double fMinus = f();
            p.Value = value;

            if (order == 2)
            {
                return (fPlus - 2.0 * fValue + fMinus) / (step * step);
            }
            if (m_numPoints < 3)
            {
                return (fPlus - fValue) / step;
            }
            return (fPlus - fMinus) / (2.0 * step);
        }
    }
}
