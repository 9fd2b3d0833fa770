using System;
using cylerel.Files;
using System.Xml;


namespace cylerel.Modelling.Probabililty_Distributions
{
	/// <summary>
	/// Description of GaussParameters.
	/// </summary>
	[Serializable]
	[ProbabilityDistributionParameters("GaussParameters")]
	public class GaussParameters : DistributionParameters
	{
		public GaussParameters()
		{
		}
		
		public GaussParameters(Single mu, Single sigma)
		{
			this.m_mu = mu;
			this.m_sigma = sigma;
		}
		
		public Single Mu
		{
			get { return this.m_mu; }
			set { this.m_mu = value; }
		}
		private Single m_mu;
		
		public Single Sigma
		{
			get { return this.m_sigma; }
			set { this.m_sigma = value; }
		}
		private Single m_sigma;
		
		#region IXmlSerializable interface implementation
		/// <summary>
		/// A missing attribute reads as 0. A value that does not parse throws. Parsing uses the
		/// current culture, as WriteXml does.
		/// </summary>
		public override void ReadXml(XmlReader reader)
		{
			this.m_mu = Convert.ToSingle(reader["Mu"]);
			this.m_sigma = Convert.ToSingle(reader["Sigma"]);
			// Moves past this element, so a document that holds it reads on after it.
			reader.Skip();
		}
		
		public override void WriteXml(XmlWriter writer)
		{
			// The type attribute is not read back by ReadXml.
			writer.WriteAttributeString("type", this.GetType().ToString());
			
			writer.WriteAttributeString("Mu", this.Mu.ToString());
			writer.WriteAttributeString("Sigma", this.Sigma.ToString());
		}

		#endregion
		/// <summary>
		/// Binary field order is Mu then Sigma; a reader must use the same order.
		/// </summary>
		public override void Write(ref EndianBinaryWriter writer)
		{
			writer.Write(this.m_mu);
			writer.Write(this.m_sigma);
			
			writer.AlignToWord(4);
		}
	}
}
