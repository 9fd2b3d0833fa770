/*
 * Class attribute holding a distribution's name string in a public readonly field.
 */
using System;

namespace cylerel.Modelling.Probabililty_Distributions
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ProbabilityDistributionAttribute : Attribute
	{
		public readonly string m_name;

		public ProbabilityDistributionAttribute(string name) 
		{ 
			m_name = name; 
		}
	}
}
