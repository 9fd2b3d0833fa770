using System;

namespace cylerel.Modelling.Probabililty_Distributions
{
    /// <summary>
    /// Provides methods to create a distribution parameters and to calculate other parameters, such as a wait time until the next signal event (e.g. beat).
    /// </summary>
    public interface IDistribution
    {
        /// <summary>
        /// Distribution type.
        /// </summary>
        DistributionType DistributionType
        {
            // Read-only, so each implementation fixes its own distribution type.
            get;
        }

        /// <summary>
        /// Creates distribution parameters, estimated on the given histogram data.
        /// </summary>
        /// <param name="data">Histogram data</param>
        /// <param name="parameters">Distribution parameters, estimated on the given data</param>
        void Estimate(ref float[] data, out DistributionParameters parameters);

        /// <summary>
        /// Generates a randow sequence of data, using distribution parameters.
        /// </summary>
        /// <param name="numPoints">Number of random data points</param>
        /// <param name="parameters">Distribution parameters</param>
        /// <returns>Random sequence</returns>
        float[] GenerateRandom(int numPoints, DistributionParameters parameters);
        /// <summary>
        /// Generates a next random value, using distribution parameters.
        /// </summary>
        /// <param name="parameters">Distribution parameters.</param>
        /// <returns>Next random value.</returns>
        float GenerateNextRandom(DistributionParameters parameters);
        /// <summary>
        /// Calculates the next interval at the given frequency, using distribution parameters.
        /// </summary>
        /// <param name="frequency">Frequency.</param>
        /// <param name="parameters">Distribution parameters.</param>
        /// <returns>The next interval (e.g. wait time until the next beat).</returns>
        float NextInterval(float frequency, DistributionParameters parameters);
    }

    /// <summary>
    /// Types of distribution.
    /// </summary>
    public enum DistributionType
    {
        /// <summary>
        /// Beta is the first member, so it is the default value of DistributionType; a
        /// DistributionType field that was never set reads as Beta. Continuous and discrete forms
        /// are told apart by the interface, IContinuousDistribution or IDiscreteDistribution, and
        /// by the type of x that GenerateNext takes, not by this enum.
        /// </summary>
        Beta,
        Binomial,
        Gamma,
        Gauss,
        Poisson
    }

    /// <summary>
    /// Provides methods to create a distribution parameters and to calculate other parameters, such as a wait time until the next signal event (e.g. beat), with continous distributions.
    /// </summary>
    public interface IContinuousDistribution : IDistribution
    {
        /// <summary>
        /// Generates a next random value, using the given distribution parameters and x.
        /// </summary>
        /// <param name="x">Point of the distribution X axis.</param>
        /// <param name="parameters">Distribution parameters.</param>
        /// <returns>Next random value.</returns>
        float GenerateNext(float x, DistributionParameters parameters);
    }


    /// <summary>
    /// Provides methods to create a distribution parameters and to calculate other parameters, such as a wait time until the next signal event (e.g. beat), with discrete distributions.
    /// </summary>
    public interface IDiscreteDistribution : IDistribution
    {
        /// <summary>
        /// Generates a next random value, using the given distribution parameters and x.
        /// </summary>
        /// <param name="x">Point of the distribution X axis.</param>
        /// <param name="parameters">Distribution parameters.</param>
        /// <returns>Next random value.</returns>
        float GenerateNext(int x, DistributionParameters parameters);
    }
}
