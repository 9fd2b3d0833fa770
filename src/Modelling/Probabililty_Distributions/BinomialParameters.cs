using System;
using cylerel.Files;
using System.Xml;

namespace cylerel.Modelling.Probabililty_Distributions
{
	[Serializable]
	[ProbabilityDistributionParameters("BinomialParameters")]
	public class BinomialParameters : DistributionParameters
	{
		int m_n;
		float m_p;

		//--
		//-- C O N S T R U C T O R S
		//--

		public BinomialParameters() {}
		public BinomialParameters(int n, float p) { m_n = n; m_p = p; }

		//--
		//-- A C C E S S O R S
		//--

		public int N 
		{
			get{return m_n;} 
			set{m_n = value;}
		}

		public float P 
		{ 
			get{return m_p;} 
			set{m_p = value;}
		}

		//--
		//-- M E T H O D S
		//--

		public override void ReadXml(XmlReader reader)
		{
			// Write and read both use the current culture; a value that does not parse throws.
			m_n = Convert.ToInt32(reader["N"]);
			m_p = Convert.ToSingle(reader["P"]);
			// Moves past this element, so a document that holds it reads on after it.
			reader.Skip();
		}

		public override void WriteXml(XmlWriter writer)
		{
			writer.WriteAttributeString("type", this.GetType().ToString());
			writer.WriteAttributeString("N", this.N.ToString());
			writer.WriteAttributeString("P", this.P.ToString());
		}

		public override void Write(ref EndianBinaryWriter writer)
		{
			// The layout is a 4-byte int N then float P, followed by alignment to 4 bytes. Any
			// reader must use the same order.
			writer.Write(m_n);
			writer.Write(m_p);

			writer.AlignToWord(4);
		}
	}
}
