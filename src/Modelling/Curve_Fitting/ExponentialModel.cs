using System;

namespace cylerel.Modelling.Curve_Fitting
{
    [Serializable]
    [RegressionModel("Exponential Model")]
    public class ExponentialModel : Regression
    {
        /// <summary>
        /// Returns the name of this Regression model.
        /// </summary>
        /// <returns>Returns a string representation of this regression model.</returns>
        public override string ToString()
        {
            return "Exponential Model: y = a*e^(b*x)";
        }

        /// <summary>
        /// Fits y = a·e^(b·x). Parameter 0 is a and parameter 1 is b.
        /// </summary>
        public ExponentialModel() 
        {
            this.CurveType = CurveType.Exponential ;
            m_numObservedParameters = 1;
            m_numRegressionParameters = 2;

            m_regressionFunction = new RegressionFunctionDelegate(delegate
            {
                return (double)(RegressionParameters[0]) *
                            Math.Exp((double)(RegressionParameters[1]) * (double)(ObservedParameters[0]));
            });
            m_regressionParameters = new Parameter[m_numRegressionParameters];
            m_observedParameters = new Parameter[m_numObservedParameters];

            for (int i = 0; i < m_numObservedParameters; i++)
            {
                m_observedParameters[i] = new Parameter();
            }
        }
        /// <summary>
        /// Regresses the dataset into a Exponential model.
        /// </summary>
        /// <param name="dataX">X dataset array.</param>
        /// <param name="dataY">Y dataset array.</param>
        /// <returns>Returns an exponential model fit to the curve.</returns>
        public override Regression Regress(ref double[] dataX, ref double[] dataY)
        {
            // The defaults are chi-square epsilon 1e-8, at most 500 iterations, and LU
            // decomposition.
            return Regress(ref dataX, ref dataY, 0.00000001, 500, Decomposition.LUDecomposition);           
        }

        /// <summary>
        /// Regresses the dataset into a exponential model fit to the curve.
        /// </summary>
        /// <param name="dataX">X dataset array.</param>
        /// <param name="dataY">Y dataset array.</param>
        /// <param name="chiSquareEpsilon">Sets the precision of the regression.</param>
        /// <param name="numIterations">Maximum number of Iterations.</param>
        /// <param name="decomposition">LU or SVD Matrix Deconpsotion.</param>
        /// <returns>Returns an exponential model fit to the curve.</returns>
        public Regression Regress(ref double[] dataX, ref double[] dataY, double chiSquareEpsilon, int numIterations, Decomposition decomposition)
        {
            m_dataLength = dataX.Length;
            m_data = Helper.MergeArrays(ref dataX, ref dataY);

            //initial code for estimating the values
            double r0 = dataY[0] - dataX[0] / dataX[dataX.Length - 1] * (dataY[dataX.Length - 1] - dataY[0]);
            // With r0 = 0.5, the rate is ln(2/0.5)/1 ≈ 1.386. A zero first x leaves the first point
            // at r0, so the last point gives the rate; a zero r0 makes this start value non-finite.
            double rateOfChange = dataX[0] != 0 ? Math.Log(Math.Abs(dataY[0] / r0)) / dataX[0]
                : Math.Log(Math.Abs(dataY[dataX.Length - 1] / r0)) / dataX[dataX.Length - 1];

            m_regressionParameters[0] = new Parameter(r0);
            m_regressionParameters[1] = new Parameter(rateOfChange);


            // The refinement needs m_data and the starting parameters, so both are set before this
            // call.
            NonLinearRegression nonLinearRegression = new NonLinearRegression(chiSquareEpsilon, numIterations, decomposition);
            nonLinearRegression.LMInvoker(this);
            Finished = true;
            return this;
        }
    }
}
