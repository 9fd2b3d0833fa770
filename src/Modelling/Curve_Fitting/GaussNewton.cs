using System;


namespace cylerel.Modelling.Curve_Fitting
{
	/// <summary>
	/// Description of GaussNewton.
	/// </summary>
	public class GaussNewton
	{
		/// <summary>
		/// Constructor for the GaussNewton object.
		/// </summary>
		/// <param name="algorithm">The curve fit supplying the data, the observed and regression parameters and the function to be fitted.</param>
		/// <param name="nNumDerivativePoints">The number of points used by the Derivatives object.</param>
		public GaussNewton(ICurveFit algorithm, Int32 nNumDerivativePoints)
		{
			m_dData = algorithm.Data;

			m_pIndependentParameters = algorithm.ObservedParameters;
			for (Int32 i = 0; i < m_pIndependentParameters.Length; i++) m_pIndependentParameters[i].IsSolvedFor = false;

			m_pRegressionParameters = algorithm.RegressionParameters;
			m_fFunction = algorithm.RegressionDelegate;

			Int32 nNFunction = m_pRegressionParameters.Length;
			// Data has one column per point. Rows 0 … k-1 hold the k independent variables and row
			// k holds the observed value.
			Int32 nNData = algorithm.Data.GetLength(1);

			m_derDerivatives =  new Derivatives(nNumDerivativePoints);
			// The Jacobian has one row per point and one column per regression parameter.
			m_matJacobian = new MatrixNumeric(nNData, nNFunction);
			m_matResiduals = new MatrixNumeric(nNData, 1);
			m_matRegPar0 = new MatrixNumeric(nNFunction, 1);
		
			return;
		}

		/// <summary>
		/// Performs one iteration of the Gauss Newton non-linear least squares algorithm, 
		/// iteratively solving the Normal Equations matrix in order to compute the next approximation.
		/// </summary>
		/// <returns>
		/// The measure of goodness of fit - namely, the sum of the absolute deviations squared - whilst solving this iteration.
		/// </returns>
		/// <seealso cref="SingularValueDecomposition"/>
		/// <seealso cref="Derivatives"/>
		public double Iterate()
		{
			// One Gauss-Newton step. It solves JᵀJ·δ = Jᵀr by singular value decomposition and
			// adds δ to the regression parameters.
			int nDataLength = m_dData.GetLength(1);
			int nRegParLength = m_pRegressionParameters.Length;
			double dTSD = 0.0;

			//solve for the jacobian and residuals
			for (int i = 0; i < nDataLength; i++)
			{
				//set the independent variable values
				for (int j = 0; j < m_pIndependentParameters.Length; j++)
				{
					// The delegate takes no arguments and reads these Parameter objects. They must
					// therefore be set before the function call and before the derivatives, which
					// call the same delegate.
					m_pIndependentParameters[j].Value = m_dData[j, i];
				}

				//evaluate the residuals, or function value)
				double dF = m_fFunction();
				// The observed value sits in the row just after the independent variables.
				double dR = m_dData[m_pIndependentParameters.Length, i] - dF; //residuals are data - function values at given point.
				m_matResiduals[i, 0] = dR;
				dTSD += (dR * dR);

				//evaluate the partial derivatives with respect to the regression parameters
				for (int j = 0; j < nRegParLength; j++)
				{
					// dF is passed so the derivative can reuse the value already evaluated at the
					// current point.
					m_matJacobian[i, j] = m_derDerivatives.ComputePartialDerivative(m_fFunction, m_pRegressionParameters[j], 1, dF);
				}
			}

			//get the regression parameters from the regression parameter object
			for (int i = 0; i < nRegParLength; i++)
			{
				// Snapshot of the parameters before the update, needed to form the new values as
				// old + δ.
				m_matRegPar0[i, 0] = (double)m_pRegressionParameters[i];
			}

			//solve the normal equations
			MatrixNumeric matJT = m_matJacobian.Transpose();
			MatrixNumeric matFactor1 = matJT * m_matResiduals;
			MatrixNumeric matFactor2 = matJT * m_matJacobian;
			SingularValueDecomposition s = new SingularValueDecomposition(matFactor2);
			MatrixNumeric matUpdate = s.SolveFor(matFactor1);

			MatrixNumeric matY = m_matRegPar0 + matUpdate;


			//update the regression parameters in the parameter object for the next iteration
			for (int i = 0; i < nRegParLength; i++)
			{
				m_pRegressionParameters[i].Value = matY[i, 0];
			}

			// The sum of squares is measured at the parameters before this step's update. For
			// example, residuals 0.5 and -1 give 1.25.
			return dTSD;
		}

		private MatrixNumeric m_matJacobian;
		private MatrixNumeric m_matResiduals;
		private MatrixNumeric m_matRegPar0;

		private Derivatives m_derDerivatives;

		private Parameter[] m_pRegressionParameters;
		private Parameter[] m_pIndependentParameters;
		private RegressionFunctionDelegate m_fFunction;

		private double[,] m_dData;
	}
}
