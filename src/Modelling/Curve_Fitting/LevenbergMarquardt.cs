using System;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Factorization;

namespace cylerel.Modelling.Curve_Fitting
{
    /// <summary>
    /// Levenberg-Marquardt non-linear least squares on the regression parameters of a curve fit.
    /// </summary>
    public class LevenbergMarquardt
    {
        private const int MaxDampingRaises = 10;

        private ICurveFit m_model;
        private Derivatives m_derivatives;
        private Decomposition m_decomposition;
        private double m_lambda = 0.001;

        /// <summary>
        /// Constructor for the LevenbergMarquardt object.
        /// </summary>
        /// <param name="model">The curve fit supplying the data, the parameters and the function.</param>
        /// <param name="numDerivativePoints">The number of points used by the Derivatives object.</param>
        /// <param name="decomposition">How the damped normal equations are solved.</param>
        public LevenbergMarquardt(ICurveFit model, int numDerivativePoints, Decomposition decomposition)
        {
            m_model = model;
            m_derivatives = new Derivatives(numDerivativePoints);
            m_decomposition = decomposition;
        }

        /// <summary>
        /// Performs one step: solves (JᵀJ + λ·diag(JᵀJ))·δ = Jᵀr and keeps δ if it lowers the sum
        /// of squared residuals, lowering λ; otherwise undoes it, raises λ and tries again, a few
        /// times at most.
        /// </summary>
        /// <returns>The sum of squared residuals at the parameters kept.</returns>
        public double Iterate()
        {
            Parameter[] parameters = m_model.RegressionParameters;
            int numParameters = parameters.Length;
            int numPoints = m_model.Data.GetLength(1);
            MatrixNumeric jacobian = new MatrixNumeric(numPoints, numParameters);
            MatrixNumeric residuals = new MatrixNumeric(numPoints, 1);
            double chiSquare = Evaluate(residuals, jacobian);

            MatrixNumeric jacobianT = jacobian.Transpose();
            MatrixNumeric normal = jacobianT * jacobian;
            MatrixNumeric gradient = jacobianT * residuals;
            double[] start = new double[numParameters];
            for (int i = 0; i < numParameters; i++)
            {
                start[i] = parameters[i].Value;
            }

            for (int attempt = 0; attempt < MaxDampingRaises; attempt++)
            {
                MatrixNumeric damped = new MatrixNumeric(normal.Matrix.Clone());
                for (int i = 0; i < numParameters; i++)
                {
                    damped[i, i] += m_lambda * normal[i, i];
                }
                MatrixNumeric step = Solve(damped, gradient);
                for (int i = 0; i < numParameters; i++)
                {
                    parameters[i].Value = start[i] + step[i, 0];
                }

                double newChiSquare = Evaluate(residuals, null);
                if (newChiSquare < chiSquare)
                {
                    m_lambda /= 10.0;
                    return newChiSquare;
                }

                for (int i = 0; i < numParameters; i++)
                {
                    parameters[i].Value = start[i];
                }
                m_lambda *= 10.0;
            }
            return chiSquare;
        }

        /// <summary>
        /// Evaluates the residuals (data minus function) and, when a matrix is given, the
        /// Jacobian of the function at the current parameters.
        /// </summary>
        /// <returns>The sum of squared residuals.</returns>
        private double Evaluate(MatrixNumeric residuals, MatrixNumeric jacobian)
        {
            double[,] data = m_model.Data;
            Parameter[] observed = m_model.ObservedParameters;
            Parameter[] parameters = m_model.RegressionParameters;
            RegressionFunctionDelegate function = m_model.RegressionDelegate;
            double sum = 0.0;
            for (int i = 0; i < data.GetLength(1); i++)
            {
                for (int j = 0; j < observed.Length; j++)
                {
                    observed[j].Value = data[j, i];
                }
                double value = function();
                double residual = data[observed.Length, i] - value;
                residuals[i, 0] = residual;
                sum += residual * residual;

                if (jacobian != null)
                {
                    for (int j = 0; j < parameters.Length; j++)
                    {
                        jacobian[i, j] = m_derivatives.ComputePartialDerivative(function, parameters[j], 1, value);
                    }
                }
            }
            return sum;
        }

        private MatrixNumeric Solve(MatrixNumeric a, MatrixNumeric b)
        {
            if (m_decomposition == Decomposition.SingularValueDecomposition)
            {
                return new SingularValueDecomposition(a).SolveFor(b);
            }

            LU<double> lu = a.Matrix.LU();
            if (lu.Determinant == 0.0)
            {
                throw new SingularException("The normal equations are singular.");
            }
            return new MatrixNumeric(lu.Solve(b.Matrix));
        }
    }
}
