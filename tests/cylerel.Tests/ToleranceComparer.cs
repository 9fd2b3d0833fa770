/*
 * Lets Assert.Equal compare float or double arrays element by element, treating two values as
 * equal when they differ by at most a fixed tolerance.
 */
using System;
using System.Collections.Generic;

namespace cylerel.Tests
{
    /// <summary>
    /// Compares floats or doubles within a tolerance, for Assert.Equal on arrays.
    /// </summary>
    internal class ToleranceComparer : IEqualityComparer<float>, IEqualityComparer<double>
    {
        private readonly double m_tolerance;

        public ToleranceComparer(double tolerance)
        {
            m_tolerance = tolerance;
        }

        public bool Equals(double x, double y)
        {
            return Math.Abs(x - y) <= m_tolerance;
        }

        public bool Equals(float x, float y)
        {
            return Equals((double)x, y);
        }

        public int GetHashCode(double obj)
        {
            // Every value hashes alike, so Equals alone decides equality, which a tolerance cannot
            // keep transitive anyway.
            return 0;
        }

        public int GetHashCode(float obj)
        {
            return 0;
        }
    }
}
