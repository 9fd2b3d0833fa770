using System;

namespace cylerel.Modelling.Probabililty_Distributions
{
	/// <summary>
	/// Class representing the beta distribution
	/// </summary>
	[Serializable]
	[ProbabilityDistribution("Beta")]
	public class Beta : IContinuousDistribution
	{
		//--
		//-- C O N S T R U C T O R
		//--
		public override string ToString()
		{
			return "Beta: f(x,a,b)=x^(a-1)*(1-x)^(b-1)/B(a,b)";
		}

		//--
		//-- D I S T R I B U T I O N   P R O P E R T I E S
		//--
		#region IContinuousDistribution Members

		public DistributionType DistributionType
		{
			get { return DistributionType.Beta; }
		}

		/// <summary>
		/// Returns the density at x, which is meaningful for x in [0, 1]. The parameters must be
		/// BetaParameters; any other type makes p null and the next line throws.
		/// </summary>
		public float GenerateNext(float x, DistributionParameters parameters)
		{
			BetaParameters p = parameters as BetaParameters;
			float alpha = p.Alpha;
			float beta = p.Beta;
			double ba = ProbabilityHelperFunctions.Beta(alpha, beta);

			return (float)((Math.Pow(x, (alpha - 1)) * Math.Pow(1 - x, (beta - 1))) / ba);
		}

		public float[] GenerateRandom(int numPoints, DistributionParameters parameters)
		{
			float[] ret = new float[numPoints];

			for (int i = 0; i < numPoints; i++)
			{
				ret[i] = GenerateNextRandom(parameters);
			}

			return ret;
		}


		public float GenerateNextRandom(DistributionParameters parameters)
		{
			//generates 1 value from beta distribution
			//must be given 2 legit numbers
			BetaParameters p = parameters as BetaParameters;
			float alpha = p.Alpha;
			float beta = p.Beta;
			// Y1 / (Y1 + Y2) with gamma variates gives a beta sample. Alpha and beta are truncated
			// to int, so 2.7 acts as 2 and values below 1 make Gamma throw.
			float y1 = Gamma((int)alpha, 1);
			float y2 = Gamma((int)beta, 1);
			return (y1 / (y1 + y2));

		}

		public float NextInterval(float frequency, DistributionParameters parameters)
		{
			float s = GenerateNextRandom(parameters);

			BetaParameters p = parameters as BetaParameters;

			// Divides the sample by α/(α+β), the distribution mean for these parameters, then by
			// frequency.
			return (s / (p.Alpha / (p.Alpha + p.Beta))) / frequency;
		}

		/// <summary>
		/// Each instance seeds its own Random from the clock, so instances created close together
		/// can produce identical sequences.
		/// </summary>
		private Random rand = new Random();

		/// <summary>
		/// Sums r exponential variates with rate alpha, which gives an Erlang(r, alpha) sample.
		/// </summary>
		public float Gamma(int r, float alpha)
		{
			if (r <= 0)
				throw new ArgumentOutOfRangeException("r", r, "r must be > zero!");
			if (alpha <= 0)
				throw new ArgumentOutOfRangeException("alpha", alpha, "alpha must be > zero!");

			double prod = 0;
			for (int j = 0; j < r; j++)
				prod += -Math.Log(rand.NextDouble()) / alpha;

			return (float)prod;
		}

		public void Estimate(ref float[] data, out DistributionParameters parameters)
		{
			float mean = ProbabilityHelperFunctions.Mean(ref data);
			float variance = ProbabilityHelperFunctions.Variance(ref data);

			// Method of moments; e.g. mean 0.5 and variance 0.05 give alpha = beta = 2. Zero
			// variance divides by zero.
			float alpha = (mean * (mean * (1 - mean) - variance) / variance);
			float beta = ((1 - mean) * (mean * (1 - mean) - variance) / variance);

			parameters = new BetaParameters(alpha, beta);
		}

		#endregion
	}

}
