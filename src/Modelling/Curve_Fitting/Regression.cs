using System;
using MathNet.Numerics.Statistics;

namespace cylerel.Modelling.Curve_Fitting
{
    /// <summary>
    /// Base of the regression models: the models set the function, its parameters and the data,
    /// and Regress fits the parameters to the data.
    /// </summary>
    [Serializable]
    public abstract class Regression : ICurveFit
    {
        protected int m_numObservedParameters;
        protected int m_numRegressionParameters;
        protected RegressionFunctionDelegate m_regressionFunction;
        protected Parameter[] m_regressionParameters;
        protected Parameter[] m_observedParameters;
        /// <summary>
        /// One column per point: the observed variables in rows 0 to m_numObservedParameters - 1,
        /// then the y value.
        /// </summary>
        protected double[,] m_data;
        protected int m_dataLength;

        private bool m_finished = false;
        private CurveType m_curveType = CurveType.Unknown;

        public Parameter[] RegressionParameters
        {
            get { return m_regressionParameters; }
            set { m_regressionParameters = value; }
        }

        public Parameter[] ObservedParameters
        {
            get { return m_observedParameters; }
            set { m_observedParameters = value; }
        }

        public RegressionFunctionDelegate RegressionDelegate
        {
            get { return m_regressionFunction; }
            set { m_regressionFunction = value; }
        }

        public double[,] Data
        {
            get { return m_data; }
            set { m_data = value; }
        }

        public int DataLength
        {
            get { return m_dataLength; }
            set { m_dataLength = value; }
        }

        public bool Finished
        {
            get { return m_finished; }
            set { m_finished = value; }
        }

        public CurveType CurveType
        {
            get { return m_curveType; }
            protected set { m_curveType = value; }
        }

        /// <summary>
        /// Gets the Pearson correlation between the data's y values and the model's values at the
        /// data's x values.
        /// </summary>
        public double PearsonCoefficient
        {
            get
            {
                double[] observed = new double[m_dataLength];
                double[] fitted = new double[m_dataLength];
                for (int i = 0; i < m_dataLength; i++)
                {
                    for (int j = 0; j < m_numObservedParameters; j++)
                    {
                        m_observedParameters[j].Value = m_data[j, i];
                    }
                    fitted[i] = m_regressionFunction();
                    observed[i] = m_data[m_numObservedParameters, i];
                }
                return Correlation.Pearson(observed, fitted);
            }
        }

        /// <summary>
        /// Fits the model to the data.
        /// </summary>
        /// <param name="dataX">X dataset array.</param>
        /// <param name="dataY">Y dataset array.</param>
        /// <returns>Returns the fitted model.</returns>
        public abstract Regression Regress(ref double[] dataX, ref double[] dataY);
    }
}
