using System;
using MathNet.Numerics;

namespace cylerel.Modelling.Curve_Fitting
{
    [Serializable]
    [RegressionModel("Polynomial Model")]
    public class PolynomialModel : Regression
    {
        /// <summary>
        /// Fits y = a0 + a1*x + ... + an*x^n; parameter i is ai.
        /// </summary>
        public PolynomialModel()
        {
            this.CurveType = CurveType.Polynomial;
            m_numObservedParameters = 1;

            m_regressionFunction = new RegressionFunctionDelegate(delegate
            {
                // Horner's scheme from the highest order down.
                double x = (double)(ObservedParameters[0]);
                double y = 0.0;
                for (int i = m_numRegressionParameters - 1; i >= 0; i--)
                {
                    y = y * x + (double)(RegressionParameters[i]);
                }
                return y;
            });
            m_observedParameters = new Parameter[m_numObservedParameters];

            for (int i = 0; i < m_numObservedParameters; i++)
            {
                m_observedParameters[i] = new Parameter();
            }
        }

        /// <summary>
        /// Regresses the dataset into a second order polynomial.
        /// </summary>
        public override Regression Regress(ref double[] dataX, ref double[] dataY)
        {
            return Regress(ref dataX, ref dataY, 2);
        }

        /// <summary>
        /// Regresses the dataset into a polynomial of the given order by least squares.
        /// </summary>
        /// <param name="dataX">X dataset array.</param>
        /// <param name="dataY">Y dataset array.</param>
        /// <param name="order">Order of the polynomial.</param>
        /// <returns>Returns a polynomial model fit to the curve.</returns>
        public Regression Regress(ref double[] dataX, ref double[] dataY, int order)
        {
            m_dataLength = dataX.Length;
            m_data = Helper.MergeArrays(ref dataX, ref dataY);
            m_numRegressionParameters = order + 1;

            double[] coefficients = Fit.Polynomial(dataX, dataY, order);
            m_regressionParameters = new Parameter[m_numRegressionParameters];
            for (int i = 0; i < m_numRegressionParameters; i++)
            {
                m_regressionParameters[i] = new Parameter(coefficients[i]);
            }
            Finished = true;
            return this;
        }

        /// <summary>
        /// Gets the fitted value at x.
        /// </summary>
        /// <param name="x">The x value.</param>
        /// <param name="y">Receives the fitted value.</param>
        public void FittedValue(double x, ref float y)
        {
            m_observedParameters[0].Value = x;
            y = (float)m_regressionFunction();
        }
    }
}
