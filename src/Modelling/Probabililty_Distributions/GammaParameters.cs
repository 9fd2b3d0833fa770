using System;
using cylerel.Files;
using System.Xml;


namespace cylerel.Modelling.Probabililty_Distributions
{
	/// <summary>
	/// Description of GammaParameters.
	/// </summary>
	/// <remarks>
	/// There are two parameters here: r and alpha - they correspond to the r and beta parameters in the wiki article (http://en.wikipedia.org/wiki/Gamma_distribution).
	/// </remarks>
	[Serializable]
	[ProbabilityDistributionParameters("GammaParameters")]
	public   class GammaParameters : DistributionParameters
	{
		public GammaParameters()
		{
		}
		
		public GammaParameters(Single r, Single alpha)
		{
			this.m_r = r;
			this.m_alpha = alpha;
		}
		
		public Single R
		{
			get { return this.m_r; }
			set { this.m_r = value; }
		}
		private Single m_r;
		
		public Single Alpha
		{
			get { return this.m_alpha; }
			set { this.m_alpha = value; }
		}
		private Single m_alpha;
		
		#region IXmlSerializable interface implementation
		/// <summary>
		/// A missing attribute reads as 0, since Convert.ToSingle treats a null string as zero. A
		/// value that does not parse throws. Values use the current culture on both write and read.
		/// </summary>
		public override void ReadXml(XmlReader reader)
		{
			this.m_r = Convert.ToSingle(reader["R"]);
			this.m_alpha = Convert.ToSingle(reader["Alpha"]);
			// Moves past this element, so a document that holds it reads on after it.
			reader.Skip();
		}
		
		public override void WriteXml(XmlWriter writer)
		{
			// The type attribute is written but not read back by ReadXml.
			writer.WriteAttributeString("type", this.GetType().ToString());
			
			writer.WriteAttributeString("R", this.R.ToString());
			writer.WriteAttributeString("Alpha", this.Alpha.ToString());
		}
		#endregion
		/// <summary>
		/// Binary field order is R then Alpha; a reader must use the same order.
		/// </summary>
		public override void Write(ref EndianBinaryWriter writer)
		{
			writer.Write(this.m_r);
			writer.Write(this.m_alpha);
			
			writer.AlignToWord(4);
		}
	}
}
