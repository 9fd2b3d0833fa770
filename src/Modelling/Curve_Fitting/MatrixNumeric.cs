/*
 * Wraps a Math.NET dense double matrix so the curve-fitting code can create, index, transpose,
 * multiply and add matrices. Transpose and the operators return new wrappers around the Math.NET
 * results, while the indexer writes into the wrapped matrix itself. The internal constructor and
 * Matrix property let solvers pass matrices straight to Math.NET factorisations.
 */
using System;
using MathNet.Numerics.LinearAlgebra;

namespace cylerel.Modelling.Curve_Fitting
{
    /// <summary>
    /// A dense matrix of doubles for the regression solvers.
    /// </summary>
    public class MatrixNumeric
    {
        private Matrix<double> m_matrix;

        /// <summary>
        /// Creates a matrix of zeros.
        /// </summary>
        public MatrixNumeric(int rows, int cols)
        {
            m_matrix = Matrix<double>.Build.Dense(rows, cols);
        }

        internal MatrixNumeric(Matrix<double> matrix)
        {
            // Keeps the reference it is given, so writes through the indexer also change the
            // matrix the caller passed.
            m_matrix = matrix;
        }

        internal Matrix<double> Matrix
        {
            get { return m_matrix; }
        }

        public double this[int row, int col]
        {
            get { return m_matrix[row, col]; }
            set { m_matrix[row, col] = value; }
        }

        public MatrixNumeric Transpose()
        {
            return new MatrixNumeric(m_matrix.Transpose());
        }

        /// <summary>
        /// Matrix product: an r×k matrix times a k×c matrix gives an r×c result.
        /// </summary>
        public static MatrixNumeric operator *(MatrixNumeric a, MatrixNumeric b)
        {
            return new MatrixNumeric(a.m_matrix * b.m_matrix);
        }

        public static MatrixNumeric operator +(MatrixNumeric a, MatrixNumeric b)
        {
            return new MatrixNumeric(a.m_matrix + b.m_matrix);
        }
    }
}
