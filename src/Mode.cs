using System;

namespace cylerel
{
	/// <summary>
	/// One vibration mode given by frequency, damping and amplitude. IComparable orders modes by
	/// amplitude, largest first.
	/// </summary>
	public class Mode : IComparable
	{
		#region Public members

		/// <summary>
		/// RMS amplitude of the mode.
		/// </summary>
		private float m_amplitude;

		/// <summary>
		/// Frequency of the mode.
		/// </summary>
		private float m_frequency;

		/// <summary>
		/// Damping of the mode.
		/// </summary>
		private float m_damping;
		
		/// <summary>
		/// Amplitude envelope for this mode (only for sine modeling).
		/// </summary>
		private Envelope m_envelope;

		#endregion
		#region Public properties

		/// <summary>
		/// Gets or sets amplitude of the mode.
		/// </summary>
		public float Amplitude
		{
			get
			{
				return m_amplitude;
			}

			set
			{
				m_amplitude = value;
			}
		}

		/// <summary>
		/// Gets or sets the frequency in Hertz.
		/// </summary>
		public float Frequency
		{
			get
			{
				return m_frequency;
			}

			set
			{
				m_frequency = value;
			}
		}

		/// <summary>
		/// Gets or sets the damping factor of the mode.
		/// </summary>
		public float Damping
		{
			get
			{
				return m_damping;
			}

			set
			{
				m_damping = value;
			}
		}

		/// <summary>
		/// Gets or sets the amplitude envelope linked to the mode.
		/// </summary>
		public Envelope Envelope
		{
			get
			{
				return m_envelope;
			}

			set
			{
				m_envelope = value;
			}
		}

		#endregion

		#region Public methods

		/// <summary>
		///  Initializes the mode with specified frequency, damping and amplitude.
		/// </summary>
		/// <param name="frequency">Frequency of the mode.</param>
		/// <param name="damping">Damping of the mode.</param>
		/// <param name="amplitude">Amplitude of the mode.</param>
		public Mode(float frequency, float damping, float amplitude )
		{
			m_frequency = frequency;
			m_damping = damping;
			m_amplitude = amplitude;
			// No envelope is attached until the Envelope property is set.
			m_envelope = null;
		}

		/// <summary>
		/// Converts the mode to its string representation.
		/// </summary>
		/// <returns>String representation of the mode.</returns>
		public override string ToString()
		{
			return "Frequency = " + m_frequency.ToString()+" - Damping = "+m_damping.ToString()+" - Amplitude = "+m_amplitude.ToString();
		}
		#endregion

		#region IComparable Members

		/// <summary>
		/// Implements comparison of two modes.
		/// </summary>
		/// <param name="obj">Another mode reference.</param>
		/// <returns>Returns 1 if this mode has lower amplitude, -1 if the supplied mode has lower amplitude and 0 if the amplitudes are the same.</returns>
		public int CompareTo(object obj)
		{
			// Subtracting this amplitude from the other's sorts modes in descending order.
			// Example: amplitudes 1,3,2 sort to 3,2,1. A non-Mode argument throws
			// InvalidCastException.
			return Math.Sign(((Mode)obj).m_amplitude-m_amplitude);
		}

		#endregion
	}
}
