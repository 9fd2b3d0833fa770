/*
 * Normal distribution with mean Mu and standard deviation Sigma: it evaluates the density, draws
 * random values by the polar method, turns a draw into an interval, and estimates the parameters
 * from the sample mean and standard deviation.
 */
using System;


namespace cylerel.Modelling.Probabililty_Distributions
{
	/// <summary>
	/// Description of Gauss.
	/// </summary>
	[Serializable]
	[ProbabilityDistribution("Gauss")]
	public class Gauss : IContinuousDistribution
	{
		private Random rand = new Random();
		public override string ToString()
		{
			return "Gauss: f(x,mu,s)=1/(s*Sqrt(2*Pi))*Exp(-(x-m)^2/(2*s^2))";
		}

		#region IContinuousDistribution interface implementation

		public DistributionType DistributionType
		{
			get { return DistributionType.Gauss; }
		}

		public Single GenerateNext(Single x, DistributionParameters parameters)
		{
			GaussParameters p = parameters as GaussParameters;
			Single exp;
			Single s = p.Sigma;
			Single m = p.Mu;

			// At x = Mu the exponent is zero, so the density equals con; Sigma 1 gives about
			// 0.399.
			Single con = 1 / s / (Single)Math.Sqrt(2 * Math.PI);
			exp = (x - m) * (x - m) / (2 * (s * s));
			return (con * (Single)Math.Exp(-exp));
		}
		#endregion

		#region IDistribution interface implementation
		/// <summary>
		/// Returns the next random entry in the distribution, with Parameters.
		/// </summary>
		/// <param name="parameters">Parameters parameter to be passed to the Sequence.</param>
		public Single GenerateNextRandom(DistributionParameters parameters)
		{
			GaussParameters p = parameters as GaussParameters;
			Single mean = p.Mu;
			Single sigma = p.Sigma;
			Double u1 = 0.0;
			Double u2 = 0.0;
			Double sum = 0.0;
			Double multiplier = 0.0;
			// sum starts at 0, so the loop runs at least once. It repeats for points outside the
			// unit circle, and for a point at the origin, where Log(sum) would be undefined.
			while (sum >= 1.0 || sum == 0.0)
			{
				u1 = 2 * rand.NextDouble() - 1;
				u2 = 2 * rand.NextDouble() - 1;
				sum = u1 * u1 + u2 * u2;
			}
			multiplier = Math.Sqrt((-2 * Math.Log(sum)) / sum);
			// Only the u1 half of the pair is used. Scaling by sigma and shifting by mean turns
			// the standard normal value into the wanted one.
			return (Single)(u1 * multiplier * sigma + mean);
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
			GaussParameters p = parameters as GaussParameters;
			// Dividing by Mu gives a value with mean 1, so the result averages 1/frequency.
			return d / p.Mu / frequency;
		}

		public void Estimate(ref Single[] data, out DistributionParameters parameters)
		{
			Single mean = ProbabilityHelperFunctions.Mean(ref data);
			Single stdev = ProbabilityHelperFunctions.StandardDeviation(ref data);
			
			// StandardDeviation divides by n - 1, so Sigma is the sample estimate.
			parameters = new GaussParameters(mean, stdev);
		}
	}
}
