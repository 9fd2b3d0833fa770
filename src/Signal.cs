using System;
using System.Xml.Serialization;
using cylerel;
using cylerel.DSP;
using cylerel.Files;

namespace cylerel
{
	/// <summary>
	/// Class that represents internal signal format as an array of floats containing samples data and other fundamental properties such as sample rate.
	/// </summary>
	public class Signal
	{
		#region Private members

		/// <summary>
		/// Sample data member.
		/// </summary>
		private float[] m_data = null;

		/// <summary>
		/// Sample rate data member.
		/// </summary>
		private float m_sampleRate = 0;

		/// <summary>
		/// Start offset in sample of the signal, non-zero if the signal is part of the larger signal.
		/// </summary>
		private uint m_offset = 0;

		
		#endregion

		#region Constructors

		/// <summary>
		/// Default constructor resulting in zero-length signal.
		/// </summary>
		public Signal()
			: this(0)
		{
		}

		/// <summary>
		/// Creates a signal with specific length.
		/// </summary>
		/// <param name="length">Length of the signal.</param>
		public Signal(uint length)
		{
			// Samples start at zero, and the sample rate stays 0 until set.
			m_data = new float[length];
		}

		/// <summary>
		/// Creates a signal with specific length and specified sample rate.
		/// </summary>
		/// <param name="length">Length of the signal.</param>
		/// <param name="sampleRate">Sample rate of the signal.</param>
		public Signal(uint length, float sampleRate)
		{
			m_data = new float[length];
			m_sampleRate = sampleRate;
		}

		/// <summary>
		/// Crates a signal with specified data.
		/// </summary>
		/// <param name="data">Signal data.</param>
		/// <param name="sampleRate">Sample rate.</param>
		public Signal(float[] data, float sampleRate)
		{
			// Keeps the caller's array, so changes made through either reference show in both.
			m_data = data;
			m_sampleRate = sampleRate;
		}
		
		/// <summary>
		/// Creates a signal from single wave file.
		/// </summary>
		/// <param name="waveFile">Wave file from which signal is created.</param>
		/// <param name="channel">Desired channel for that signal, starting from 0.</param>
		public Signal(WaveFile waveFile, int channel)
		{
			m_data = waveFile.GetChannelData(channel);
			m_sampleRate = waveFile.SampleRate;
		}

		/// <summary>
		/// Crates a signal from single wave file.
		/// </summary>
		/// <param name="waveFile">Wave file from which signal is created.</param>
		/// <param name="channel">Desired channel for that signal, starting from 0.</param>
		/// <param name="startOffset">First sample to copy.</param>
		/// <param name="endOffset">Last sample to copy.</param>
		public Signal(WaveFile waveFile, int channel, uint startOffset, uint endOffset)
		{
			float[] data = waveFile.GetChannelData(channel);
			// Both ends are inclusive. Example: start 10 and end 19 copy 10 samples.
			m_data = new float[endOffset - startOffset + 1];
			for (uint i = startOffset; i <= endOffset; i++)
			{
				m_data[i - startOffset] = data[i];
			}
			m_sampleRate = waveFile.SampleRate;
		}

		/// <summary>
		/// Creates a deep copy of the supplied signal.
		/// </summary>
		/// <param name="other">Original signal to copy data from.</param>
		public Signal(Signal other)
		{
			// Copies the samples, so the new signal shares no array with other.
			m_data = new float[other.Length];
			Array.Copy(other.Data, m_data, m_data.Length);
			m_sampleRate = other.SampleRate;
			m_offset = other.Offset;
		}

		#endregion

		#region Operators
		/// <summary>
		/// Overloaded operator for signal addition.
		/// </summary>
		/// <param name="x">First signal addition.</param>
		/// <param name="y">Second signal addition.</param>
		/// <returns>The result is a signal with length equal to the length of the first signal.</returns>
		public static Signal operator +(Signal x, Signal y)
		{
			// Length and sample rate come from x, and y must be at least as long or indexing
			// throws. The result offset stays 0.
			Signal res = new Signal(x.Length, x.SampleRate);

			for (int i = 0; i < x.Length; i++)
			{
				res.Data[i] = x.Data[i] + y.Data[i];
			}

			return res;
		}

		/// <summary>
		/// Overloaded operator for signal subtraction.
		/// </summary>
		/// <param name="x">First signal subtraction.</param>
		/// <param name="y">Second signal subtraction.</param>
		/// <returns>The result is a signal with length equal to the length of the first signal.</returns>
		public static Signal operator -(Signal x, Signal y)
		{
			// Length and sample rate come from x, and y must be at least as long or indexing
			// throws. The result offset stays 0.
			Signal res = new Signal(x.Length, x.SampleRate);

			for (int i = 0; i < x.Length; i++)
			{
				res.Data[i] = x.Data[i] - y.Data[i];
			}

			return res;
		}

		/// <summary>
		/// Overloaded operator for signal multiplication by scalar.
		/// </summary>
		/// <param name="x">First signal multiplication.</param>
		/// <param name="s">Second signal multiplication.</param>
		/// <returns>Scaled signal, preserves the sample rate, offset and length of the original signal.</returns>
		public static Signal operator *(Signal x, float s)
		{
			Signal r = new Signal(x.Length, x.SampleRate);

			for (int i = 0; i < x.Length; i++)
			{
				r.Data[i] = x.Data[i] * s;
			}
			r.Offset = x.Offset;

			return r;
		}

		/// <summary>
		/// Overloaded operator for signal multiplication by another signal.
		/// </summary>
		/// <param name="x">First signal multiplication.</param>
		/// <param name="y">Second signal multiplication.</param>
		/// <returns>Multiplied signal, preserves the sample rate, offset and length of the first signal.</returns>
		public static Signal operator *(Signal x, Signal y)
		{
			Signal r = new Signal(x.Length, x.SampleRate);

			for (int i = 0; i < x.Length; i++)
			{
				r.Data[i] = x.Data[i] * y.Data[i];
			}
			r.Offset = x.Offset;

			return r;
		}

		/// <summary>
		/// Overloaded operator for signal divison by scalar.
		/// </summary>
		/// <param name="x">Dividend signal.</param>
		/// <param name="s">Divisor signal.</param>
		/// <returns>Quotient signal preserving the offset, sample rate and length of the original signal.</returns>
		public static Signal operator /(Signal x, float s)
		{
			Signal r = new Signal(x.Length, x.SampleRate);

			for (int i = 0; i < x.Length; i++)
			{
				// A divisor of 0 yields infinities or NaN, following float division.
				r.Data[i] = x.Data[i] / s;
			}

			r.Offset = x.Offset;

			return r;
		}

		/// <summary>
		/// Overloaded operator for signal division by another signal.
		/// </summary>
		/// <param name="x">Dividend signal.</param>
		/// <param name="y">Divisor signal.</param>
		/// <returns>Quotient signal preserving the offset, sample rate and length of the first signal; samples with a zero divisor are 0.</returns>
		public static Signal operator /(Signal x, Signal y)
		{
			Signal r = new Signal(x.Length, x.SampleRate);

			for (int i = 0; i < x.Length; i++)
			{
				// Zero divisors give 0 instead of infinity or NaN.
				if (y.Data[i] == 0)
				{
					r.Data[i] = 0;
				}
				else
				{
					r.Data[i] = x.Data[i] / y.Data[i];
				}
			}

			r.Offset = x.Offset;

			return r;
		}
		#endregion
		#region Public properties
		/// <summary>
		/// Gets or sets the length of the signal array.
		/// </summary>
		public uint Length
		{
			get
			{
				return (uint)m_data.Length;
			}
			set
			{
				// A different length allocates a new zeroed array and discards every sample.
				// Setting the same length keeps them.
				if (value != (uint)(m_data.Length))
				{
					m_data = new float[value];
				}
			}
		}

		/// <summary>
		/// Gets the signal data
		/// </summary>
		public float[] Data
		{
			get
			{
				// Returns the live array, so writes to it change this signal.
				return m_data;
			}
		}

		/// <summary>
		/// Overloaded operator to access the signal members with [i].
		/// </summary>
		/// <param name="index">Index of the signal member.</param>
		/// <returns>Signal value at specifed index.</returns>
		public float this[ int index ]
		{
			get
			{
				return m_data[index];
			}
			set
			{
				m_data[index] = value;
			}
		}

		/// <summary>
		/// Gets/sets the sample rate of the signal.
		/// </summary>
		public float SampleRate
		{
			get
			{
				return m_sampleRate;
			}
			set
			{
				m_sampleRate = value;
			}
		}

		/// <summary>
		/// Gets/sets the offset of the signal.
		/// </summary>
		public uint Offset
		{
			get
			{
				return m_offset;
			}
			set
			{
				m_offset = value;
			}
		}
		#endregion
		#region Public methods
		/// <summary>
		/// Normalizes the sample data between -1 and 1 based on its maximum absolute sample value.
		/// </summary>
		/// <returns>The maximum absolute sample value before normalization.</returns>
		public float Normalize()
		{
			float max = 0;
			int i;

			for (i = 0; i < m_data.Length; i++)
			{
				if (Math.Abs(m_data[i]) > max)
				{
					max = Math.Abs(m_data[i]);
				}
			}

			// An all-zero signal is left unchanged and 0 is returned.
			if (max != 0)
			{
				for (i = 0; i < m_data.Length; i++)
				{
					m_data[i] /= max;
				}
			}

			return max;
		}

		/// <summary>
		/// Scales every sample so the RMS reaches targetRMSLevel and returns the factor used.
		/// Example: RMS 0.5 with target 0.25 gives 0.5. A silent signal is left unchanged and 1 is
		/// returned.
		/// </summary>
		public float NormalizeRMS( float targetRMSLevel )
		{
			float level = this.CalculateRMSLevel();
			float ratio = level != 0 ? targetRMSLevel / level : 1f;

			for ( int i=0; i < this.m_data.Length; i++ )
			{
				this.m_data[i] *= ratio;
			}

			return ratio; 
		}

        /// <summary>
        /// Calculates the RMS level of the signal.
        /// </summary>
        /// <returns>RMS level of the signal.</returns>
        public float CalculateRMSLevel()
        {
            float average = 0;
            for (int i = 0; i < m_data.Length; i++)
            {
				average += m_data[i] * m_data[i];
            }
			// An empty signal computes 0/0, which gives NaN. Example: samples 1 and -1 give an RMS
			// of 1.
			average /= m_data.Length;
			return (float)Math.Sqrt(average);
        }
		#endregion
	}
}
