/*
 * Poisson distribution with rate Lambda: it evaluates the probability of each whole count, fills
 * an array with those probabilities, and draws random counts by inverting the running cumulative
 * sum. It also turns a draw into an interval and estimates Lambda as the mean of the data.
 */
using System;


namespace cylerel.Modelling.Probabililty_Distributions
{
	/// <summary>
	/// Description of Poisson.
	/// </summary>
	[Serializable]
	[ProbabilityDistribution("Poisson")]
	public class Poisson : IDiscreteDistribution
	{
		private Int32 numBins;
		private Random rand = new Random();

		public override string ToString()
		{
			return "Poisson: f(x,lambda)=lambda^x/x!*Exp(-lambda)";
		}

		#region IDiscreteDistribution interface implementation

		public DistributionType DistributionType
		{
			get { return DistributionType.Poisson; }
		}

		public Int32 NumBins
		{
			get { return this.numBins; }
			set { this.numBins = value; }
		}

		public Single[] Generate(Int32 length, DistributionParameters parameters)
		{
			Single[] y = new Single[length];
			for (Int32 i = 0; i < length; i++)
			{
				y[i] = this.GenerateNext(i, parameters);
			}
			
			return y;
		}

		public Single GenerateNext(Int32 x, DistributionParameters parameters)
		{
			Single lambda = (parameters as PoissonParameters).Lambda;

			// Gamma(x + 1) stands in for x!, so Lambda 2 and x 3 give e^-2 × 8 / 6, about 0.180.
			return (Single)(Math.Exp(-lambda) * Math.Pow(lambda, x) / ProbabilityHelperFunctions.Gamma(x + 1));
		}
		#endregion

		#region IDistribution interface implementation

		/// <summary>
		/// Returns the next random entry in the distribution, with Parameters.
		/// </summary>
		/// <param name="parameters">Parameters parameter to be passed to the Sequence.</param>
		public Single GenerateNextRandom(DistributionParameters parameters)
		{
			Single lambda = (parameters as PoissonParameters).Lambda;

			if (lambda < 0.0)
			{
				throw new ArgumentOutOfRangeException("lambda", lambda, "lambda must be positive!");
			}

			Int32 val = 0;
			// cumulative starts at P(0) = e^-lambda, and each step adds P(val+1) =
			// P(val)·lambda/(val+1). The first count whose cumulative sum passes U is returned.
			// Lambda 0 makes P(0) equal 1, so the result is 0.
			Double cumulative = Math.Exp(-lambda);
			Double probability = cumulative;
			Double U = rand.NextDouble();
			while (cumulative <= U)
			{
				probability *= lambda / (val + 1.0);
				cumulative += probability;
				val++;
			}

			return val;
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
		public Single NextInterval(Single frequency, DistributionParameters parameters)
		{
			Single d = this.GenerateNextRandom(parameters);
			PoissonParameters p = parameters as PoissonParameters;
			// A draw has mean Lambda, so dividing by it makes the result average 1/frequency.
			return d / frequency / p.Lambda;
		}

		public void Estimate(ref Single[] data, out DistributionParameters parameters)
		{
			// A Poisson variable's mean equals its rate, so the data mean is the moment estimate
			// of Lambda.
			Single mean = ProbabilityHelperFunctions.Mean(ref data);
			
			parameters = new PoissonParameters(mean);
		}
	}
}
