/*
 * Fits y = a − b*exp(−c*x^d) with iterative nonlinear least squares. The constructor wires four
 * regression parameters and one observed parameter into an evaluating delegate. Regress merges the
 * data and derives starting values from the maximum y and from the first and last points. It then
 * hands the model to NonLinearRegression's LMInvoker and marks it finished.
 */
using System;
using System.Linq;

namespace cylerel.Modelling.Curve_Fitting
{
    [Serializable]
    [RegressionModel("Weibull Model")]
    public class WeibullModel : Regression
    {
        /// <summary>
        /// Returns the name of this Regression model.
        /// </summary>
        /// <returns>Returns a string representation of this regression model.</returns>
        public override string ToString()
        {
            return "Weibull Model: y = a - b*exp(-cx/d)";
        }

        public WeibullModel() 
        {
            this.CurveType = CurveType.Weibull;
            m_numObservedParameters = 1;
            m_numRegressionParameters = 4;

            // The delegate reads the fields directly at call time, so the solver's updated values
            // are used on each evaluation.
            m_regressionFunction = new RegressionFunctionDelegate(delegate
            {
                return (double)(m_regressionParameters[0]) -
                    (double)(m_regressionParameters[1]) * Math.Exp(-(double)(m_regressionParameters[2]) *
                    Math.Pow((double)(m_observedParameters[0]), (double)(m_regressionParameters[3])));
            });
            m_regressionParameters = new Parameter[m_numRegressionParameters];
            m_observedParameters = new Parameter[m_numObservedParameters];

            for (int i = 0; i < m_numObservedParameters; i++)
            {
                m_observedParameters[i] = new Parameter();
            }
        }

        /// <summary>
        /// The defaults are a chi-square epsilon of 1e-8, at most 500 iterations and LU
        /// decomposition.
        /// </summary>
        public override Regression Regress(ref double[] dataX, ref double[] dataY)
        {
            return Regress(ref dataX, ref dataY, 0.00000001, 500, Decomposition.LUDecomposition);
        }
        public Regression Regress(ref double[] dataX, ref double[] dataY, double chiSquareEpsilon, int numIterations, Decomposition decomposition)
        {
            m_dataLength = dataX.Length;
            m_data = Helper.MergeArrays(ref dataX, ref dataY);//Merge data for ease of regressions.

            double max = Helper.Max(ref dataY);

            //intial code for estimating the values
            m_regressionParameters[0] = new Parameter(max * 1.1);
            m_regressionParameters[1] = new Parameter(max / 1.1);
            // The first log is taken of the gap (1.1·max − y)/max at the first point. The second
            // log is taken of the ratio between that log at the last point and the same log at the
            // first point. The exponent c is the ratio's log divided by ln(xLast/xFirst).
            double logF_XL = Math.Log((1.1 * max - dataY[0]) / max);
            double logF_XU = Math.Log(Math.Abs(Math.Log((1.1 * max - dataY[dataY.Length - 1]) / max) / logF_XL));
            double logXU = Math.Log(dataX[dataX.Length - 1] / dataX[0]);
            // Example: max = 10, y from 2 to 10 and x from 1 to 10 give logF_XL = ln 0.9 ≈ −0.105.
            // The ratio is ln 0.1/ln 0.9 ≈ 21.85, so c ≈ 3.084/2.303 ≈ 1.339 and a ≈ 0.105. The
            // first x must be nonzero for these starting values to be finite.
            double c = logF_XU / logXU;// rate of change
            double a = Math.Abs(logF_XL / Math.Pow(dataX[0], c));
            // The local a becomes the rate parameter in slot 2, and c becomes the exponent in slot
            // 3.
            m_regressionParameters[2] = new Parameter(a);
            m_regressionParameters[3] = new Parameter(c);

            NonLinearRegression nonLinearRegression = new NonLinearRegression(chiSquareEpsilon, numIterations, decomposition);
            nonLinearRegression.LMInvoker(this);
            Finished = true;
            return this;
        }


    }
}
