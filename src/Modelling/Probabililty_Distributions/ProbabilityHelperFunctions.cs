/*
 * Single-precision statistics shared by the distributions: mean, sample variance and standard
 * deviation, plus the gamma and beta functions.
 */
using System;


namespace cylerel.Modelling.Probabililty_Distributions
{
	/// <summary>
	/// Description of ProbabilityHelperFunctions.
	/// </summary>
	public static class ProbabilityHelperFunctions
	{
		public static Single Mean(ref Single[] data)
		{
			Int32 n = data.Length;
			Single sum = 0.0f;
			
			for (Int32 i = 0; i < n; i++)
			{
				sum += data[i];
			}

			// An empty array gives 0 / 0, which is NaN.
			return sum / n;
		}

		public static Single Variance(ref Single[] data)
		{
			Int32 n = data.Length;
			Single sum = 0.0f;
			Single mean = Mean(ref data);
			
			for (Int32 i = 0; i < n; i++)
			{
				sum += (data[i] - mean) * (data[i] - mean);
			}
			
			// Dividing by n - 1 gives the sample variance; a single value yields 0 / 0, which is
			// NaN.
			return sum / (n - 1);
		}
		
		public static Single StandardDeviation(ref Single[] data)
		{
			return (Single)Math.Sqrt(Variance(ref data));
		}

		public static Single Gamma(Single x)
		{
			Single[] p = new Single[] { 1.0f, 676.5204f, -1259.1392f, 771.3234f, -176.615036f, 12.507343f, -0.13857109f, 9.984369E-06f, 1.5056327E-07f };

			// Below 0.5 the reflection formula Γ(x)Γ(1−x) = π/sin(πx) moves the argument to 1 − x,
			// which is above 0.5, so the recursion stops after one step.
			if (x < 0.5)
			{
				return (Single)Math.PI / ((Single)Math.Sin(Math.PI * x) * Gamma(1.0f - x));
			}

			x -= 1.0f;
			Single a = p[0];
			for (Int32 i = 1; i < 9; i++)
			{
				a += p[i] / (x + 1.0f * i);
			}

			Single t = x + 7.5f;
			return (Single)(Math.Sqrt(2.0f * Math.PI) * Math.Pow(t, x + 0.5) * Math.Exp(-t) * a);
		}

		public static Single Beta(Single x, Single y)
		{
			// Beta(x, y) = Γ(x)Γ(y)/Γ(x+y); for example, Beta(2, 3) = 1·2/24 = 1/12.
			return Gamma(x) * Gamma(y) / Gamma(x + y);
		}
	}
}
