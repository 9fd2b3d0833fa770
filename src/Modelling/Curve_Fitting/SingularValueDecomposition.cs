using System;
using MathNet.Numerics.LinearAlgebra;

namespace cylerel.Modelling.Curve_Fitting
{
    /// <summary>
    /// Solves linear systems through the singular value decomposition, which also copes with
    /// singular matrices.
    /// </summary>
    public class SingularValueDecomposition
    {
        private Matrix<double> m_pseudoInverse;

        public SingularValueDecomposition(MatrixNumeric a)
        {
            // The pseudo-inverse comes from the SVD, with negligible singular values dropped.
            m_pseudoInverse = a.Matrix.PseudoInverse();
        }

        /// <summary>
        /// Gets the least-squares solution x of a x = b, the one of least norm where there are
        /// many.
        /// </summary>
        public MatrixNumeric SolveFor(MatrixNumeric b)
        {
            return new MatrixNumeric(m_pseudoInverse * b.Matrix);
        }
    }
}
