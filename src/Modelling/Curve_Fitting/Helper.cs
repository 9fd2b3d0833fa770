using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace cylerel.Modelling.Curve_Fitting
{
    /// <summary>
    /// Helpers shared by the regression models.
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// Lists the types of this assembly that carry RegressionModelAttribute.
        /// </summary>
        public static List<Type> GetModelsList()
        {
            List<Type> result = new List<Type>();
            foreach (Type t in Assembly.GetExecutingAssembly().GetTypes())
            {
                if (t.GetCustomAttributes(typeof(RegressionModelAttribute), false).Length > 0)
                {
                    result.Add(t);
                }
            }
            return result;
        }

        /// <summary>
        /// Merges the data into one array with x in row 0 and y in row 1.
        /// </summary>
        public static double[,] MergeArrays(ref double[] x, ref double[] y)
        {
            double[,] data = new double[2, x.Length];
            for (int i = 0; i < x.Length; i++)
            {
                data[0, i] = x[i];
                data[1, i] = y[i];
            }
            return data;
        }

        public static double Max(ref double[] data)
        {
            return data.Max();
        }

        public static double Mean(ref double[] data)
        {
            return data.Average();
        }

        public static double Min(ref double[] data)
        {
            return data.Min();
        }
    }
}
