using System;
using System.Collections.Generic;

namespace cylerel.Tests
{
    /// <summary>
    /// Compares floats within a tolerance, for Assert.Equal on arrays.
    /// </summary>
    internal class FloatComparer : IEqualityComparer<float>
    {
        private readonly float m_tolerance;

        public FloatComparer(float tolerance)
        {
            m_tolerance = tolerance;
        }

        public bool Equals(float x, float y)
        {
            return Math.Abs(x - y) <= m_tolerance;
        }

        public int GetHashCode(float obj)
        {
            return 0;
        }
    }

    /// <summary>
    /// Compares doubles within a tolerance, for Assert.Equal on arrays.
    /// </summary>
    internal class DoubleComparer : IEqualityComparer<double>
    {
        private readonly double m_tolerance;

        public DoubleComparer(double tolerance)
        {
            m_tolerance = tolerance;
        }

        public bool Equals(double x, double y)
        {
            return Math.Abs(x - y) <= m_tolerance;
        }

        public int GetHashCode(double obj)
        {
            return 0;
        }
    }
}
