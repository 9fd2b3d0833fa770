using System;
using System.Collections.Generic;
using System.Reflection;


namespace cylerel.Modelling.Probabililty_Distributions
{
	/// <summary>
	/// Description of DistributionFinder.
	/// </summary>
	[Serializable]
	public class DistributionFinder
	{
		/// <summary>
		/// Builds one instance of every type in this assembly that carries
		/// ProbabilityDistributionAttribute, using its parameterless constructor, and returns the
		/// Pearson coefficient of the best-fitting one.
		/// </summary>
		public Single Estimate(ref Single[] data, out IDistribution distribution, out DistributionParameters parameters)
		{
			List<Type> types = this.GetDistributionsList();
			List<IDistribution> distributions = new List<IDistribution>();

			foreach (var t in types)
			{
				var constructors = t.GetConstructors();
				object[] constructorArgument = null;
				IDistribution d = null;
				foreach (var c in constructors)
				{
					if (c.GetParameters().Length == 0)
					{
						d = c.Invoke(constructorArgument) as IDistribution;
						break;
					}
				}

				distributions.Add(d);
			}

			return Estimate(ref data, distributions, out distribution, out parameters);
		}

		/// <summary>
		/// Fits each candidate to the data and compares a histogram of the data with the fitted
		/// curve. The candidate with the highest Pearson coefficient wins. On a tie the earlier
		/// candidate wins, because the comparison is strict.
		/// </summary>
		public Single Estimate(ref Single[] data, List<IDistribution> distributions, out IDistribution distribution, out DistributionParameters parameters)
		{
			// Fewer than eleven samples returns NaN with null outputs. GenerateHistograms uses
			// Length / 5 bins, so eleven samples already give only two bins.
			if (data == null || data.Rank == 0 || data.Length <= 10)
			{
				distribution = null;
				parameters = null;
				return Single.NaN;
			}

			Single[] coefficients = new Single[distributions.Count];
		
			DistributionParameters[] pars = new DistributionParameters[distributions.Count];
			for (int i = 0; i < distributions.Count; i++)
			{
				distributions[i].Estimate(ref data, out parameters);
				pars[i] = parameters;
				
				Single[] yDataHistogram;
				Single[] yEstimated;
				GenerateHistograms(ref data, distributions[i], parameters, out yDataHistogram, out yEstimated);
				
				coefficients[i] = this.PearsonCoefficient(ref yDataHistogram, ref yEstimated);
			}
			
			//Find the maximum coefficient
			Single max = -1;
			// Because max starts at -1, index 0 is kept when every coefficient is -1 or lower.
			int maxIndex = 0;
			for (int i = 0; i < distributions.Count; i++)
			{
				if (coefficients[i] > max)
				{
					max = coefficients[i];
					maxIndex = i;
				}
			}
			
			distribution = distributions[maxIndex];
			parameters = pars[maxIndex];
			
			return max;
		}

		/// <summary>
		/// Uses fixed bin counts, 20 for discrete and 50 for continuous. Any exception returns -1.
		/// </summary>
		public Single CompareDataAndEstimated(ref Single[] data, IDistribution distribution, DistributionParameters parameters)
		{
			var coeff = -1f;
			try
			{
				// now we attempt to draw the curve our parameters have created...
				// make a histogram of the data...
				Int32 bins;
				Single[] yDataHistogram;

				if (distribution is IDiscreteDistribution)
				{
					bins = 20;
					// for discrete distributions we can make the bins the bin factor...
					yDataHistogram = this.HistogramData(ref data, bins);
				}
				else
				{
					bins = 50;
					yDataHistogram = this.HistogramData(ref data, ArrayMin(ref data), ArrayMax(ref data), bins);
				}

				Single[] yEstimated = this.Generate(ref data, bins, distribution, parameters);

				// normalise the data to match the estimated
				this.Normalise(ref yDataHistogram, ref yEstimated);

				// now we calculate the Pearson coefficient...
				coeff = PearsonCoefficient(ref yDataHistogram, ref yEstimated);
			}
			catch
			{
				coeff = -1f;
			}
			return coeff;
		}

		public void GenerateHistograms(ref Single[] data, IDistribution distribution, DistributionParameters parameters, out Single[] histData, out Single[] histEstimated)
		{
			try
			{
				// now we attempt to draw the curve our parameters have created...
				// make a histogram of the data...
				Int32 bins;


				if (distribution is IDiscreteDistribution)
				{
					// Bin count scales with sample size: 100 samples give 20 bins.
					bins = data.Length / 5;
					// for discrete distributions we can make the bins the bin factor...
					histData = this.HistogramData(ref data, bins);
				}
				else
				{
					bins = data.Length / 5;
					histData = this.HistogramData(ref data, this.ArrayMin(ref data), this.ArrayMax(ref data), bins);
				}

				histEstimated = this.Generate(ref data, bins, distribution, parameters);

				// normalise the data to match the estimated
				this.Normalise(ref histData, ref histEstimated);
			}
			catch
			{
				// On any exception both outputs are null, so callers must check before use.
				histData = null;
				histEstimated = null;
			}
		}

		/// <summary>
		/// For continuous distributions, evaluates the density at the centres of bins spanning
		/// floor(min) to ceil(max). For example, data from 0.3 to 9.6 in 10 bins gives centres 0.5,
		/// 1.5 … 9.5. Discrete distributions are evaluated at 0 … bins-1. An exception leaves the
		/// remaining entries at zero.
		/// </summary>
		public Single[] Generate(ref Single[] data, Int32 bins, IDistribution distribution, DistributionParameters parameters)
		{
			Single[] generated = new Single[bins];

			try
			{
				if (distribution is IDiscreteDistribution)
				{
					for (Int32 i = 0; i < bins; i++)
					{
						generated[i] = (distribution as IDiscreteDistribution).GenerateNext(i, parameters);
					}
				}
				else
				{
					Single max = (Single)Math.Ceiling(ArrayMax(ref data));
					Single min = (Single)Math.Floor(ArrayMin(ref data));

					for (Int32 i = 0; i < bins; i++)
					{
						Single binCentre = min + (i + 0.5f) * (max - min) / bins;
						generated[i] = (distribution as IContinuousDistribution).GenerateNext(binCentre, parameters);
					}
				}
			}
			catch
			{
			}

			return generated;
		}

		/// <summary>
		/// Without data, continuous distributions are also evaluated at the integer points 0 …
		/// bins-1.
		/// </summary>
		public Single[] Generate(Int32 bins, IDistribution distribution, DistributionParameters parameters)
		{
			Single[] generated = new Single[bins];

			try
			{
				if (distribution is IDiscreteDistribution)
				{
					for (Int32 i = 0; i < bins; i++)
					{
						generated[i] = (distribution as IDiscreteDistribution).GenerateNext(i, parameters);
					}
				}
				else
				{
					for (Int32 i = 0; i < bins; i++)
					{
						generated[i] = (distribution as IContinuousDistribution).GenerateNext(i, parameters);
					}
				}
			}
			catch
			{
			}

			return generated;
		}

		/// <summary>
		/// Generates a histogram from the data.
		/// </summary>
		/// <param name="min">Minimum value to bin.</param>
		/// <param name="max">Maximum value to bin.</param>
		/// <param name="nBins">Number of bins.</param>
		/// <returns>An array of values showing histogram data.</returns>
		public Single[] HistogramData(ref Single[] data, Single min, Single max, Int32 nBins)
		{
			List<Single> histogram = new List<Single>();

			// Bins are half-open, lower edge included, but the last one also holds max. With min 0,
			// max 8 and 4 bins they are [0,2), [2,4), [4,6) and [6,8].
			Single binSize = (max - min) / nBins;
			for (Int32 i = 1; i < nBins + 1; i++)
			{
				Int32 vals = 0;

				for (Int32 j = 0; j < data.Length; j++)
				{
					if (data[j] >= min + (i - 1) * binSize && (data[j] < min + i * binSize || (i == nBins && data[j] <= max)))
					{
						vals++;
					}
				}

				histogram.Add(vals);
			}

			return histogram.ToArray();
		}

		/// <summary>
		/// Scales every value by the smallest non-zero magnitude, capped at 1, rounds to a whole
		/// unit, then counts the units 0 … nBins-1. For example, 0.5 and 1.5 with a minimum of 0.5
		/// become units 1 and 3. Negative units are never counted.
		/// </summary>
		public Single[] HistogramData(ref Single[] data, Int32 nBins)
		{
			List<Single> histogram = new List<Single>();

			Single min = 1;
			Single[] d = new Single[data.Length];
			for (Int32 i = 0; i < data.Length; i++)
			{
				if (data[i] != 0)
				{
					min = Math.Min(min, Math.Abs(data[i]));
				}
			}

			for (Int32 i = 0; i < data.Length; i++)
			{
				d[i] = data[i] / min;
				// Math.Round rounds midpoints to even, so 2.5 counts as unit 2.
				d[i] = (Single)Math.Round(d[i], 0);
			}

			for (Int32 i = 0; i < nBins; i++)
			{
				Int32 vals = 0;
				for (Int32 j = 0; j < d.Length; j++)
				{
					if (d[j] == i)
					{
						vals++;
					}
				}

				histogram.Add(vals);
			}

			return histogram.ToArray();
		}

		/// <summary>
		/// Only the executing assembly is scanned. The attribute must match exactly, so derived
		/// attribute types are ignored. A reflection failure returns whatever was gathered before
		/// it.
		/// </summary>
		public List<Type> GetDistributionsList()
		{
			List<Type> result = new List<Type>();

			try
			{
				foreach (Type t in Assembly.GetExecutingAssembly().GetTypes())
				{
					foreach (var attr in t.GetCustomAttributes(true))
					{
						if (attr.GetType() == typeof(ProbabilityDistributionAttribute))
						{
							result.Add(t);
						}
					}
				}
			}
			catch
			{
			}

			return result;
		}

		public List<Type> GetDistributionParametersList()
		{
			List<Type> result = new List<Type>();

			try
			{
				foreach (Type t in Assembly.GetExecutingAssembly().GetTypes())
				{
					foreach (var attr in t.GetCustomAttributes(true))
					{
						if (attr.GetType() == typeof(ProbabilityDistributionParametersAttribute))
						{
							result.Add(t);
						}
					}
				}
			}
			catch
			{
			}

			return result;
		}

		/// <summary>
		/// For every point in the histogram estimations, multiply by a coefficient so that the data remains logical.
		/// </summary>
		/// <param name="yData">Our RAW data histogram.</param>
		/// <param name="yEstimated">Our estimated histogram.</param>
		public void Normalise(ref Single[] yData, ref Single[] yEstimated)
		{
			// Scales the estimate so its peak equals the data's peak. For example, a data peak of
			// 12 and an estimated peak of 0.3 give c = 40. The loop runs over yData's length, so
			// both arrays must be the same length.
			Single c = this.ArrayMax(ref yData) / this.ArrayMax(ref yEstimated);
			for (Int32 i = 0; i < yData.Length; i++)
			{
				yEstimated[i] *= c;
			}
		}

		private void TweakCoefficients(Double tweakPercent)
		{
		}

		/// <summary>
		/// Sample correlation, using n-1 to match Variance. Returns 0 for fewer than two points and
		/// -1 when the result is NaN, as when either array is constant.
		/// </summary>
		private Single PearsonCoefficient(ref Single[] x, ref Single[] y)
		{
			/*
		Calculates the Pearson Coefficient of two arrays
			 */
			Single r = 0;
			try
			{
				UInt32 n = (UInt32)x.Length;
				UInt32 i;

				Single meanX = ProbabilityHelperFunctions.Mean(ref x);
				Single meanY = ProbabilityHelperFunctions.Mean(ref y);

				Single xySum = 0;

				if (n <= 1)
				{
					return r;
				}

				//work out the sum of (x-meanx)(y-meany)
				for (i = 0; i < n; i++)
				{
					xySum += (x[i] - meanX) * (y[i] - meanY);
				}
				r = xySum / ((n - 1) * ProbabilityHelperFunctions.StandardDeviation(ref x) * ProbabilityHelperFunctions.StandardDeviation(ref y));

				if (Single.IsNaN(r))
				{
					r = -1;
				}
			}
			catch
			{
			}

			return r;
		}

		public Single ArrayMax(ref Single[] array)
		{
			// An empty array throws here.
			Single max = array[0];

			for (Int32 i = 1; i < array.Length; i++)
			{
				max = Math.Max(max, array[i]);
			}
			return max;
		}

		public Single ArrayMin(ref Single[] array)
		{
			Single min = array[0];

			for (Int32 i = 1; i < array.Length; i++)
			{
				min = Math.Min(min, array[i]);
			}
			return min;
		}
	}
}
