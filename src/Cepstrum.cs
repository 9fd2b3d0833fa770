using evriNia.DSP;
using cylerel.DSP;

namespace cylerel
{
	/// <summary>
	/// Cepstrum frame represents a frame of the whole cepstrogram.
	/// </summary>
	public class Cepstrum
	{
		#region Public members

		/// <summary>
		/// Magnitudes of MFCC coefficients.
		/// </summary>
		private float[] m_magnitudes = null;

		/// <summary>
		/// Low frequency boundary in Hertz.
		/// </summary>
		private float m_lowFreq = 0;

		#endregion

		#region Public properties
		/// <summary>
		/// Gets/set the Nyquist range - the range of frequencies in sample rate.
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
		/// Gets/sets the low frequency boundary - useful for MFCC calculation.
		/// </summary>
		public float LowFrequency
		{
			get
			{
				return m_lowFreq;
			}

			set
			{
				m_lowFreq = value;
			}
		}

		/// <summary>
		/// Gets/sets the high frequency boundary - useful for MFCC calculation.
		/// </summary>
		public float HighFrequency
		{
			get
			{
				return m_highFreq;
			}

			set
			{
				m_highFreq = value;
			}
		}

		/// <summary>
		/// The power of warping function - useful for MFCC calculation.
		/// </summary>
		public float Power
		{
			get
			{
				return m_power;
			}

			set
			{
				m_power = value;
			}
		}

		/// <summary>
		/// Gets/sets the number of MFCC coefficients.
		/// </summary>
		public uint NumCoeffs
		{
			get
			{
				return m_numCoeffs;
			}

			set
			{
				m_numCoeffs = value;
			}
		}

		/// <summary>
		/// Gets the MFCC coefficient magnitudes.
		/// </summary>
		public float[] Magnitudes
		{
			// Returns the live array, so Cepstrogram.Normalize and other callers change this frame
			// in place.
			get
			{
				return m_magnitudes;
			}
		}

		#endregion
		#region Private members

		private float m_highFreq = 8000;
		private float m_sampleRate = 44100;
		private float m_power = 1;
		private uint m_numCoeffs = 20;

		#endregion
		#region Public methods

		/// <summary>
		/// Default constructor.
		/// </summary>
		public Cepstrum()
			: this(0)
		{
		}

		/// <summary>
		/// Cepstrum frame constructor.
		/// </summary>
		/// <param name="size">Size of the cepstrum frame.</param>
		/// <remarks>Use the MFCC calculations functions to generate the MFCC coefficients (magnitudes).</remarks>
		public Cepstrum( uint size )
		{
			// Coefficients start at zero; the frequency, rate and power fields keep their
			// defaults.
			m_magnitudes = new float[size];
		}

		/// <summary>
		/// Initializes the cepstrum from the specified data using the specified parameters.
		/// </summary>
		/// <param name="data">Data used to initialize the cepstrum.</param>
		/// <param name="numCoeffs">The number of MFCC coefficients to extract.</param>
		/// <param name="lowFreq">The low bounding frequency for MFCC coefficients.</param>
		/// <param name="highFreq">The high bounding frequency for MFCC coefficients.</param>
		/// <param name="sampleRate">The sample rate used in Hz.</param>
		/// <param name="power">The power of the warping function.</param>
		/// <remarks>To create cepstrograms, look at the cepstrogram class for a cepstrogram creation constructor.</remarks>
		public Cepstrum(float[] data, uint numCoeffs, float lowFreq, float highFreq, float sampleRate, float power)
		{
			// Coefficients are computed once, from the whole data array passed in, which is the
			// windowed frame when called from Cepstrogram.
			MFCC mfcc = new MFCC();
			m_magnitudes = mfcc.CalculateCoefficients(data, (int)numCoeffs, lowFreq, highFreq, sampleRate, power);
			// These values only record how Magnitudes was produced; changing them later does not
			// recompute the coefficients.
			m_sampleRate = sampleRate;
			m_numCoeffs = numCoeffs;
			m_lowFreq = lowFreq;
			m_highFreq = highFreq;
			m_power = power;
		}

		/// <summary>
		/// Normalizes the magnitudes by dividing them by the maximum magnitude.
		/// </summary>
		public void Normalize()
		{
			// Divides by the largest absolute value. Example: [2, -4, 1] becomes [0.5, -1, 0.25].
			float max = 0;

			for (int i = 0; i < m_magnitudes.Length; i++)
			{
				if (System.Math.Abs(m_magnitudes[i]) > max)
				{
					max = System.Math.Abs(m_magnitudes[i]);
				}					
			}

			// An all-zero frame is left unchanged.
			if (max == 0)
				return;

			for (int i = 0; i < m_magnitudes.Length; i++)
			{
				m_magnitudes[i] = m_magnitudes[i] / max;
			}
		}
		#endregion
	}
}
