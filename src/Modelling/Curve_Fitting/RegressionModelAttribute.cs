using System;

namespace cylerel.Modelling.Curve_Fitting
{
    /// <summary>
    /// Tags a regression model class with a name such as "Linear Model", so Helper.GetModelsList
    /// can find it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class RegressionModelAttribute : Attribute
    {
        public readonly string m_name;

        public RegressionModelAttribute(string name)
        {
            m_name = name;
        }
    }
}
