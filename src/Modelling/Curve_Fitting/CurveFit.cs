/*
 * Declares CurveType, the type that ICurveFit.CurveType reports, and DerivativeStepType, which
 * names a relative or an absolute step.
 */
namespace cylerel.Modelling.Curve_Fitting
{
    /// <summary>
    /// Types of curves.
    /// </summary>
    public enum CurveType
    {
        /// <summary>
        /// As the first member, with value zero, Unknown is the default of any CurveType field that
        /// is never set.
        /// </summary>
        Unknown,
        Weibull,
        Exponential,
        VaporPressure,
        Sinusoidal,
        Polynomial,
        Linear
    }

    public enum DerivativeStepType
    {
        Relative,
        Absolute
    }

}
