using System;
using cylerel.Files;
using System.Xml;

namespace cylerel.Modelling.Probabililty_Distributions
{
	[Serializable]
	[ProbabilityDistributionParameters("BetaParameters")]
	public class BetaParameters : DistributionParameters
	{
		float m_alpha;
		float m_beta;

		//--
		//-- C O N S T R U C T O R S
		//--

		public BetaParameters() {}
		public BetaParameters(float alpha, float beta) { m_alpha = alpha; m_beta = beta; }

		//--
		//-- A C C E S S O R S
		//--
		
		public float Alpha 
		{
			get{return m_alpha;}
			set{m_alpha = value;}
		}

		public float Beta
		{
			get { return m_beta; }
			set { m_beta = value; }
		}


		//--
		//-- M E T H O D S
		//--
		#region DistributionParameters Members

		public override void ReadXml(XmlReader reader)
		{
			// Write and read both use the current culture, so values read back correctly only
			// under the same decimal separator; a value that does not parse throws.
			m_alpha = Convert.ToSingle(reader["Alpha"]);
			m_beta = Convert.ToSingle(reader["Beta"]);
			// Moves past this element, so a document that holds it reads on after it.
			reader.Skip();
		}

		public override void WriteXml(XmlWriter writer)
		{
			writer.WriteAttributeString("type", this.GetType().ToString());

			writer.WriteAttributeString("Alpha", this.Alpha.ToString());
			writer.WriteAttributeString("Beta", this.Beta.ToString());
		}

		public override void Write(ref EndianBinaryWriter writer)
		{
			// The layout is alpha then beta, followed by alignment to 4 bytes. Any reader must use
			// the same order.
			writer.Write(m_alpha);
			writer.Write(m_beta);

			writer.AlignToWord(4);
		}

		#endregion
	}
}
