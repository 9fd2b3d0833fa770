using System;

namespace cylerel.Modelling.Curve_Fitting
{
    /// <summary>
    /// Provides methods and parameters to fit data into a curve.
    /// </summary>
    public interface ICurveFit
    {
        /// <summary>
        /// Gets or sets the regresssion function parameters.
        /// </summary>
        Parameter[] RegressionParameters
        { set; get; }

        /// <summary>
        /// Gets or sets the observed function parameters.
        /// </summary>
        Parameter[] ObservedParameters
        { set; get; }

        /// <summary>
        /// Gets or sets curvefit delegate for the curve fit.
        /// </summary>
        RegressionFunctionDelegate RegressionDelegate
        {set; get;}

        /// <summary>
        /// Gets or sets data for the curve fit.
        /// </summary>
        double[,] Data
        { set; get;}

        /// <summary>
        /// Gets or sets data length. 
        /// </summary>
        int DataLength
        { set; get; }

        /// <summary>
        /// Gets or sets value indicating, whether curve fitting has finished.
        /// </summary>
        bool Finished
        { set; get; }

        /// <summary>
        /// Type of the curve for the fit.
        /// </summary>
        CurveType CurveType
        { get; }
    }

    /// <summary>
    /// The delegate takes no arguments, so it must get its inputs from state it captures, such as
    /// the fit's Data and parameters.
    /// </summary>
    public delegate double RegressionFunctionDelegate();

}
