/*
 * Gamma distribution with shape R and rate Alpha: it evaluates the density at a point, draws
 * random values, turns a draw into an interval for a frequency, and estimates both parameters from
 * data by moments. Every method casts its parameters to GammaParameters, and R is truncated to a
 * whole number wherever it is used.
 */
using System;


namespace cylerel.Modelling.Probabililty_Distributions
{
	/// <summary>
	/// Description of Gamma.
	/// </summary>
	[Serializable]
	[ProbabilityDistribution("Gamma")]
	public class Gamma : IContinuousDistribution
	{
		private Random rand = new Random();

		public override string ToString()
		{
			return "Gamma: f(x,r,a)=a^r/G(r)*x^(r-1)*Exp(-a*x)";
		}

		#region IContinuousDistribution interface implementation
		public DistributionType DistributionType
		{
			get { return DistributionType.Gamma; }
		}

		public Single GenerateNext(Single x, DistributionParameters parameters)
		{
			GammaParameters p = parameters as GammaParameters;
			// Truncation means R = 2.7 is evaluated as shape 2.
			Int32 r = (Int32)p.R;
			Single alpha = p.Alpha;
			return (Single)(Math.Pow(alpha, r) * Math.Pow(x, r - 1) * Math.Exp(-alpha * x) / ProbabilityHelperFunctions.Gamma(r));
		}

		public Single[] GenerateRandom(Int32 numPoints, DistributionParameters parameters)
		{
			Single[] r = new Single[numPoints];

			for (Int32 i = 0; i < numPoints; i++)
			{
				r[i] = this.GenerateNextRandom(parameters);
			}

			return r;
		}
		#endregion

		#region IDistribution interface implementation

		/// <summary>
		/// Returns the next random entry in the distribution, with Parameters.
		/// </summary>
		/// <param name="parameters">Parameters parameter to be passed to the Sequence.</param>
		public Single GenerateNextRandom(DistributionParameters parameters)
		{
			GammaParameters p = parameters as GammaParameters;
			Int32 k = (Int32)p.R;
			Single alpha = p.Alpha;

			if (k <= 0)
			{
				throw new ArgumentOutOfRangeException("r", k, "r must be > zero!");
			}

			if (alpha <= 0.0)
			{
				throw new ArgumentOutOfRangeException("alpha", alpha, "alpha must be > zero!");
			}

			Double Z = 0.0;
			// Each -ln(U)/alpha is exponential with mean 1/alpha, and summing k of them gives a
			// gamma value with whole shape k; k = 3 and alpha = 2 give mean 1.5.
			for (Int32 i = 0; i < k; i++)
			{
				Z += ((-Math.Log(rand.NextDouble())) / alpha);
			}

			return (Single)Z;
		}

		public Single NextInterval(Single frequency, DistributionParameters parameters)
		{
			Single d = this.GenerateNextRandom(parameters);
			GammaParameters p = parameters as GammaParameters;
			// A draw has mean R/Alpha when R is whole, so scaling by Alpha/R/frequency makes the
			// result average 1/frequency.
			return d * p.Alpha / p.R / frequency;
		}

		public void Estimate(ref Single[] data, out DistributionParameters parameters)
		{
			Single mean = ProbabilityHelperFunctions.Mean(ref data);
			Single variance = ProbabilityHelperFunctions.Variance(ref data);
			// Moments give mean = r/alpha and variance = r/alpha², so mean 4 and variance 2 give
			// alpha 2 and r 8.
			Single alpha = mean / variance;
			Single r = mean * mean / variance;

			parameters = new GammaParameters(r, alpha);
		}
		#endregion
	}
}
