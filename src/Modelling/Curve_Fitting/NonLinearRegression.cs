/*
 * Repeatedly steps an iterative solver on a curve model until chi-square stops changing by more
 * than an epsilon or an iteration limit is reached. LMInvoker uses a LevenbergMarquardt stepper
 * with the chosen decomposition. If that stepper throws SingularException, it restarts with
 * singular value decomposition. GNInvoker runs a GaussNewton stepper for a fixed number of steps.
 */
using System;

namespace cylerel.Modelling.Curve_Fitting
{
    public class NonLinearRegression
    {
        private int m_numIterations = 0;
        private double m_chiSquareEpsilon = 0;
        private Decomposition m_decomposition = Decomposition.LUDecomposition;
        private double m_chiSquare = 0;

        public NonLinearRegression(double chiSquareEpsilon, int numIterations, Decomposition decomposition)
        {
            m_chiSquareEpsilon = chiSquareEpsilon;
            m_numIterations = numIterations;
            m_decomposition = decomposition;
        }

        public void LMInvoker(ICurveFit model)
        {
            double pastChiSquare = 0.0;
            try//Can throw singular exception.
            {
                LevenbergMarquardt LM = new LevenbergMarquardt(model, 3, m_decomposition);
                for (int i = 0; i < m_numIterations; i++)
                {
                    m_chiSquare = LM.Iterate();

                    // The stop test starts only once i > 1, so at least three steps run before an
                    // early exit.
                    if (i > 1)
                    {
                        if (Math.Abs(pastChiSquare - m_chiSquare) < m_chiSquareEpsilon)
                            break;
                    }
                    pastChiSquare = m_chiSquare;     
                }
            }
            catch (SingularException)//If singular, use SVD.
            {
                // The fallback keeps pastChiSquare from the failed run and restarts with a fresh
                // stepper.
                LevenbergMarquardt LM = new LevenbergMarquardt(model, 3, Decomposition.SingularValueDecomposition);
                // The fallback ignores m_numIterations and is capped at 500 steps.
                for (int i = 0; i < 500; i++)
                {
                    m_chiSquare = LM.Iterate();

                    if (i > 1)
                    {
                        if (Math.Abs(pastChiSquare - m_chiSquare) < m_chiSquareEpsilon)
                            break;
                    }
                    pastChiSquare = m_chiSquare;     
                }
            }
        }

        public void GNInvoker(ICurveFit model)
        {
              // No convergence test is made here; all m_numIterations steps always run.
              GaussNewton GN = new GaussNewton(model, 3);
              for (int i = 0; i < m_numIterations; i++)
              {
                  m_chiSquare = GN.Iterate();
              } 
        }
    }
    /// <summary>
    /// LMInvoker catches this type to switch to the singular value decomposition fallback.
    /// </summary>
    public class SingularException : Exception
    {
        public SingularException(string message) : base(message) { }
    }
}
