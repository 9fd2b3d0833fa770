/*
 * Fits y = a + b*x in closed form by ordinary least squares. The constructor creates one observed
 * parameter and two regression slots, and wires a delegate that evaluates the line. Regress stores
 * the merged data and accumulates the sums. It then solves the two normal equations by Cramer's
 * rule and marks the model finished.
 */
namespace cylerel.Modelling.Curve_Fitting
{
    [RegressionModel("Linear Model")]
    public class LinearModel : Regression
    {
        public
            LinearModel()
        {
            this.CurveType = CurveType.Linear;
            m_numObservedParameters = 1;
            m_numRegressionParameters = 2;

            // The delegate reads the parameter properties each time it is invoked, so it always
            // evaluates with the values current at that moment.
            m_regressionFunction = new RegressionFunctionDelegate(delegate
            {
                return (double)(RegressionParameters[0]) +
                            (double)(RegressionParameters[1]) * (double)(ObservedParameters[0]);
            });
            m_regressionParameters = new Parameter[m_numRegressionParameters];
            m_observedParameters = new Parameter[m_numObservedParameters];

            // Only the observed parameters are created here; the regression slots stay null until
            // Regress fills them.
            for (int i = 0; i < m_numObservedParameters; i++)
            {
                m_observedParameters[i] = new Parameter();
            }
        }

        /// <summary>
        /// Regresses the dataset into a linear model.
        /// </summary>
        public override Regression Regress(ref double[] dataX, ref double[] dataY)
        {
            m_dataLength = dataX.Length;
            m_data = Helper.MergeArrays(ref dataX, ref dataY);

            double sumX = 0.0;
            double sumY = 0.0;
            double sumXY = 0.0;
            double sumSqrX = 0.0;

            // Row 0 of m_data is used as x and row 1 as y.
            for (int i = 0; i < m_dataLength; i++)
            {
                sumX += m_data[0, i];
                sumY += m_data[1, i];
                sumSqrX += m_data[0, i] * m_data[0, i];
                sumXY += m_data[0, i] * m_data[1, i];
            }

            // Example: x = 1,2,3 and y = 2,4,6 give n = 3, Σx = 6, Σx² = 14, Σy = 12 and Σxy = 28.
            // That makes det = 6, a = (168−168)/6 = 0 and b = (84−72)/6 = 2.
            double det = m_dataLength * sumSqrX - sumX * sumX;

            if (det != 0.0)
            {
                m_regressionParameters[0] = new Parameter((sumY * sumSqrX - sumX * sumXY) / det);
                m_regressionParameters[1] = new Parameter((m_dataLength * sumXY - sumX * sumY) / det);
            }
            else
            {
                // det is zero when every x is equal or the data is empty; both coefficients are
                // then set to zero rather than dividing by zero.
                m_regressionParameters[0] = new Parameter(0.0);
                m_regressionParameters[1] = new Parameter(0.0);
            }
            Finished = true;

            return this;
        }


        /// <summary>
        /// Returns a string representation of the LinearModel.
        /// </summary>
        /// <returns>Returns a description of the LinearModel.</returns>
        public override string ToString()
        {
            return "Linearl Model: y = a + b*x";
        }
    }
}
