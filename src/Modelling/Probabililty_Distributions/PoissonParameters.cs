using System;
using cylerel.Files;
using System.Xml;


namespace cylerel.Modelling.Probabililty_Distributions
{
	/// <summary>
	/// Description of PoissonParameters.
	/// </summary>
	[Serializable]
	[ProbabilityDistributionParameters("PoissonParameters")]
	public class PoissonParameters : DistributionParameters
	{
		public PoissonParameters()
		{
		}
		
		public PoissonParameters(Single lambda)
		{
			this.m_lambda = lambda;
		}
		
		public Single Lambda
		{
			get { return this.m_lambda; }
			set { this.m_lambda = value; }
		}
		private Single m_lambda;
		
		#region IXmlSerializable interface implementation
		/// <summary>
		/// A missing Lambda attribute reads as 0. A value that does not parse throws. Parsing uses
		/// the current culture.
		/// </summary>
		public override void ReadXml(XmlReader reader)
		{
			this.m_lambda = Convert.ToSingle(reader["Lambda"]);
			// Moves past this element, so a document that holds it reads on after it.
			reader.Skip();
		}
		
		public override void WriteXml(XmlWriter writer)
		{
			writer.WriteAttributeString("type", this.GetType().ToString());
			writer.WriteAttributeString("Lambda", this.Lambda.ToString());
		}
		#endregion

		/// <summary>
		/// A single value followed by alignment padding.
		/// </summary>
		public override void Write(ref EndianBinaryWriter writer)
		{
			writer.Write(this.m_lambda);
			writer.AlignToWord(4);
		}
	}
}
