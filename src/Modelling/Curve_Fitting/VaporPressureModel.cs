using System;
using System.Linq;

namespace cylerel.Modelling.Curve_Fitting
{
    [Serializable]
    [RegressionModel("Vapor Pressure Model")]
    public class VaporPressureModel : Regression
    {  
        /// <summary>
        /// Returns the name of this Regression model.
        /// </summary>
        /// <returns>Returns a string representation of this regression model.</returns>
        public override string ToString()
        {
            return "Vapor Pressure Model: y = e^(a + b/x + c*lnx)";
        }
        /// <summary>
        /// Fits y = exp(a + b/x + c·ln x). Every x must be positive for b/x and ln x to be finite.
        /// </summary>
        public VaporPressureModel() 
        {
            this.CurveType = CurveType.VaporPressure;

            m_numObservedParameters = 1;
            m_numRegressionParameters = 3;

            m_regressionFunction = new RegressionFunctionDelegate(delegate
            {
                return Math.Exp((double)(RegressionParameters[0]) +
                (double)(RegressionParameters[1]) / (double)(ObservedParameters[0]) +
                (double)(RegressionParameters[2]) * Math.Log((double)(ObservedParameters[0])));
            });
            m_regressionParameters = new Parameter[m_numRegressionParameters];
            m_observedParameters = new Parameter[m_numObservedParameters];

            for (int i = 0; i < m_numObservedParameters; i++)
            {
                m_observedParameters[i] = new Parameter();
            }
        }

        /// <summary>
        /// Regresses to create a Vapor Pressure Model.
        /// </summary>
        /// <param name="dataX">X dataset array.</param>
        /// <param name="dataY">Y dataset array.</param>
        /// <param name="chiSquareEpsilon">Sets the precision of the regression.</param>
        /// <param name="numIterations">Maximum number of Iterations.</param>
        /// <param name="decomposition">LU or SVD Matrix Deconpsotion.</param>
        /// <returns>Returns a vapor pressure model fit to the curve.</returns>
        public Regression Regress(ref double[] dataX, ref double[] dataY, double chiSquareEpsilon, int numIterations, Decomposition decomposition)
        {

            m_dataLength = dataX.Length;
            m_data = Helper.MergeArrays(ref dataX, ref dataY);//Merge data for ease of regressions.

            double max = Helper.Max(ref dataY);
            double meanLog = 0.0;

            //initial code for estimating the values
            for (int i = 0; i < dataY.Length; i++)
            {
                // Averages ln|y|. A zero y gives negative infinity, and empty input leaves the
                // average undefined, so neither gives a finite start.
                meanLog += Math.Log(Math.Abs(dataY[i]));
            }
            meanLog /= dataY.Length;

            // Parameter 0 starts at 1, parameter 1 at −1.5 times the largest y, and parameter 2 at
            // minus the mean log of |y|. For y = 1, e and e² the mean log is 1, so parameter 2
            // starts at −1.
            m_regressionParameters[0] = new Parameter(1);
            m_regressionParameters[1] = new Parameter(-1.5 * max);
            m_regressionParameters[2] = new Parameter(-meanLog);


            // The result depends on these starting values. The solver only refines them and may
            // settle near them.
            NonLinearRegression nonLinearRegression = new NonLinearRegression(chiSquareEpsilon, numIterations, decomposition);
            nonLinearRegression.LMInvoker(this);
            Finished = true;
            return this;
     
        }

        /// <summary>
        /// Regresses to create a Vapor Pressure Model.
        /// </summary>
        /// <param name="dataX">X dataset array.</param>
        /// <param name="dataY">Y dataset array.</param>
        /// <returns>Returns a vapor pressure model fit to the curve.</returns>
        public override Regression Regress(ref double[] dataX, ref double[] dataY)
        {
           // Uses the same defaults as the other iterative models: epsilon 1e-8, 500 iterations
           // and LU decomposition.
           return  Regress(ref dataX, ref dataY, 0.00000001, 500, Decomposition.LUDecomposition);
        }
    }
}
