/*
 * Samples, evaluates and fits the binomial distribution, reading n and p from the
 * BinomialParameters passed to each call. GenerateNext evaluates the mass formula for x successes,
 * GenerateNextRandom counts successes over n trials, and GenerateRandom and NextInterval build on
 * that draw. Estimate fits n and p from sample data.
 */
using System;

namespace cylerel.Modelling.Probabililty_Distributions
{
	[Serializable]
	[ProbabilityDistribution("Binomial")]
	public class Binomial : IDiscreteDistribution
	{
		//--
		//-- C O N S T R U C T O R
		//--

		public override string ToString()
		{
			return "Binomial: f(x,n,p)=(n!/(x!*(n-x)!)*p^x*(1-p)^(n-x)";
		}

		//--
		//-- D I S T R I B U T I O N   P R O P E R T I E S
		//--
		#region IDiscreteDistribution implementation
		public DistributionType DistributionType
		{
			get { return cylerel.Modelling.Probabililty_Distributions.DistributionType.Binomial; }
		}

		public float GenerateNext(Int32 x, DistributionParameters parameters)
		{
			BinomialParameters p = parameters as BinomialParameters;
			int n = p.N;
			float P = p.P;
			return (float)(((ProbabilityHelperFunctions.Gamma(n + 1) * Math.Pow(P, x)) * Math.Pow(1 - P, n - x)) / ProbabilityHelperFunctions.Gamma(x + 1) / ProbabilityHelperFunctions.Gamma(n - x + 1));
		}

		private Random rand = new Random();

		public float GenerateNextRandom(DistributionParameters parameters)
		{
			BinomialParameters p = parameters as BinomialParameters;
			int n = p.N;
			float P = p.P;
			float z = 0;
			// Each of the n trials succeeds when a uniform draw falls below P; n = 10 and P = 0.3
			// give 3 on average.
			for (int i = 0; i < n; i++)
				if (rand.NextDouble() < P) z++;

			return z;
		}

		public float[] GenerateRandom(Int32 numPoints, DistributionParameters parameters)
		{
			float[] ret = new float[numPoints];

			for (int i = 0; i < numPoints; i++)
			{
				ret[i] = GenerateNextRandom(parameters);
			}

			return ret;
		}

		public float NextInterval(float frequency, DistributionParameters parameters)
		{
			float z = GenerateNextRandom(parameters);

			BinomialParameters p = parameters as BinomialParameters;

			// Dividing by the mean n*p scales the draw around 1: z = 3, n = 10, p = 0.3, frequency
			// 2 gives 0.5.
			return (z / (p.N * p.P)) / frequency;
		}

		public void Estimate(ref float[] data, out DistributionParameters parameters)
		{
			float mean = ProbabilityHelperFunctions.Mean(ref data);
			float variance = ProbabilityHelperFunctions.Variance(ref data);

			// Uses mean = n*p and variance = n*p*(1-p); mean 3 and variance 2.1 give n = 10 and p
			// = 0.3, and the int cast truncates n.
			int N = (int)((mean * mean) / (mean - variance));

			float P = 1 - (variance / mean);

			parameters = new BinomialParameters(N, P);
		}
		#endregion
	}
}
