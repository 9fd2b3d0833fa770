using System;
using System.Linq;

namespace cylerel.Modelling.Curve_Fitting
{
    [Serializable]
    [RegressionModel("Sinusoidal Model")]
    public class SinusoidalModel : Regression
    {
        /// <summary>
        /// Returns the name of this Regression model.
        /// </summary>
        /// <returns>Returns a string representation of this regression model.</returns>
        public override string ToString()
        {
            return "Sinusoidal Model: y = a + b*cos(cx+d)";
        }
        /// <summary>
        /// Fits y = a + b·cos(c·x + d): offset, amplitude, angular frequency and phase, in that
        /// parameter order.
        /// </summary>
        public SinusoidalModel() 
       {
            this.CurveType = CurveType.Sinusoidal;
            m_numObservedParameters = 1;
            m_numRegressionParameters = 4;

            m_regressionFunction = new RegressionFunctionDelegate(delegate
            {
                return (double)(RegressionParameters[0]) +
                            (double)(RegressionParameters[1]) * Math.Cos((double)(RegressionParameters[2]) *
                            (double)(ObservedParameters[0]) + (double)(RegressionParameters[3]));
            });
            m_regressionParameters = new Parameter[m_numRegressionParameters];
            m_observedParameters = new Parameter[m_numObservedParameters];

            for (int i = 0; i < m_numObservedParameters; i++)
            {
                m_observedParameters[i] = new Parameter();
            }
        }

        /// <summary>
        /// Regresses the dataset into a regression model.
        /// </summary>
        /// <param name="dataX">X Dataset array.</param>
        /// <param name="dataY">Y Dataset array.</param>
        /// <param name="chiSquareEpsilon">Sets the precision of the regression.</param>
        /// <param name="numIterations">Maximum number of Iterations.</param>
        /// <param name="decomposition">LU or SVD Matrix Deconpsotion.</param>
        /// <returns>Returns a sinusoidal model fit to the curve.</returns>
        public Regression Regress(ref double[] dataX, ref double[] dataY, double chiSquareEpsilon, int numIterations, Decomposition decomposition)
        {

            m_dataLength = dataX.Length;
            m_data = Helper.MergeArrays(ref dataX, ref dataY); //Merge data for ease of regressions.

            double max = Helper.Max(ref dataY);
            double mean = Helper.Mean(ref dataY);
            double min = Helper.Min(ref dataY);
          
            //initial code for estimating the values
            m_regressionParameters[0] = new Parameter(mean);
            m_regressionParameters[1] = new Parameter(0.5*(max - min));           
            // The frequency and phase starts are fixed and do not depend on the data. With c =
            // 0.0013 the starting period is 2π/c ≈ 4833 x units. Data with a much shorter period
            // may converge to a poor local fit.
            m_regressionParameters[2] = new Parameter(0.0013);
            m_regressionParameters[3] = new Parameter(-0.009);
            
            // The refinement starts from these four values. The cosine makes the fit sensitive to
            // the starting frequency.
            NonLinearRegression nonLinearRegression = new NonLinearRegression(chiSquareEpsilon, numIterations, decomposition);
            nonLinearRegression.LMInvoker(this);
            Finished = true;
            return this;
        }
      
        /// <summary>
        /// Regresses the dataset into a regression model.
        /// </summary>
        /// <param name="dataX">X Dataset array.</param>
        /// <param name="dataY">Y Dataset array.</param>
        /// <returns>Returns a sinusoidal model fit to the curve.</returns>
        public override Regression Regress(ref double[] dataX, ref double[] dataY)
        {
            return Regress(ref dataX, ref dataY, 0.00000001, 500, Decomposition.LUDecomposition);
        }        
    }
}
