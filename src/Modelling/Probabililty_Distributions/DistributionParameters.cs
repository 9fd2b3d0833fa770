/*
 * Base type for the parameter sets that distributions estimate; its XML and binary hooks do
 * nothing here, and none of them writes BinFactor.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using cylerel.Files;


namespace cylerel.Modelling.Probabililty_Distributions
{
	/// <summary>
	/// Description of Parameters.
	/// </summary>
	[Serializable]
	public class DistributionParameters : IXmlSerializable
	{
		public Int32 BinFactor
		{
			get { return m_binFactor; }
			set { m_binFactor = value; }
		}
		private Int32 m_binFactor;

		#region IXmlSerializable interface implementation

		/// <summary>
		/// Returning null is what IXmlSerializable implementations are expected to do.
		/// </summary>
		public XmlSchema GetSchema()
		{
			return null;
		}

		public virtual void ReadXml(XmlReader reader)
		{
		}

		public virtual void WriteXml(XmlWriter writer)
		{
		}
		#endregion

		public virtual void Write(ref EndianBinaryWriter writer)
		{
		}
	}
}
