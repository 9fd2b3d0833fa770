/*
 * Class attribute tagging a distribution parameter class with a name string, held in a public
 * readonly field set only by the constructor.
 */
using System;

namespace cylerel.Modelling.Probabililty_Distributions
{
	/// <summary>
	/// Attribute that identifies probability distributions
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ProbabilityDistributionParametersAttribute : Attribute
	{
		public readonly string m_name;

		public ProbabilityDistributionParametersAttribute(string name)
		{
			m_name = name;
		}
	}
}
