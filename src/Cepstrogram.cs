using System;
using cylerel.DSP;
using cylerel;


namespace cylerel
{
	/// <summary>
	/// MFCC frames over a signal, one frame starting every slide samples. The properties record the
	/// parameters the frames were computed with.
	/// </summary>
	public class Cepstrogram
	{

		#region Public members
		/// <summary>
		/// Cepstrum frames that are making this cepstrogram. All the frames have to have the same size.
		/// </summary>
		private Cepstrum[] m_frames = null;
		
		/// <summary>
		/// Gets/sets the cepstum frames that are making this cepstrogram.
		/// </summary>
		public Cepstrum[] Frames
		{
			get
			{
				return m_frames;
			}
			set
			{
				m_frames = value;
			}
		}
		
		#endregion

		#region Public properties
		/// <summary>
		/// Gets/set the sample rate of the file.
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
		/// Gets or sets the low frequency used in the MFCC calculation.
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
		/// Gets or sets the high frequency that is used in the MFCC calculation.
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
		/// Gets or sets the power that is used in the MFCC calculation.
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
		/// Gets or sets the size in samples of the sliding window.
		/// </summary>
		/// <remarks>Default is 1024.</remarks>
		public uint WindowSlide
		{
			get
			{
				return m_windowSlide;
			}

			set
			{
				m_windowSlide = value;
			}
		}

		/// <summary>
		/// Gets or sets the number of MFCC coefficients.
		/// </summary>
		/// <remarks>Default is 20.</remarks>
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
		/// Gets or sets the size of the FFT window.
		/// </summary>
		/// <remarks>Default size is 2048.</remarks>
		public uint FFTSize
		{
			get
			{
				return m_fftSize;
			}

			set
			{
				m_fftSize = value;
			}
		}

		#endregion

		#region Private members

		private float m_power = 1.0f;
		private uint m_windowSlide = 1024;
		private uint m_fftSize = 2048;
		private uint m_numCoeffs = 20;
		private float m_lowFreq = 100;
		private float m_highFreq = 8000;
		private float m_sampleRate = 44100;

		#endregion

		#region Public methods

		/// <summary>
		/// Default constructor.
		/// </summary>
		public Cepstrogram()
		{
		}

		/// <summary>
		/// Initializes the number of frames and the number of coefficients per frame.
		/// </summary>
		/// <param name="numFrames">Number of frames.</param>
		/// <param name="numCoeffs">Number of coefficients per frame.</param>
		public Cepstrogram( uint numFrames, uint numCoeffs )
		{
            // Each frame starts as a zero-filled array of numCoeffs coefficients.
            m_frames = new Cepstrum[numFrames];
            for (uint i = 0; i < numFrames; i++)
            {
                m_frames[i] = new Cepstrum(numCoeffs);
            }
		}
		
		/// <summary>
		/// Initializes the cepstrogram from the data.
		/// </summary>
		/// <param name="data">Data used to initialize the cepstrogram.</param>
		/// <param name="fftSize">The size of the FFT window.</param>
		/// <param name="numCoeffs">The number of MFCC coefficients per frame.</param>
		/// <param name="lowFreq">The low bounding frequency for MFCC coefficients.</param>
		/// <param name="highFreq">The high bounding frequency for MFCC coefficients.</param>
		/// <param name="power">The power of the warping function.</param>
		/// <param name="slide">The slide of the window in samples.</param>
		/// <param name="type">The type of window applied to each frame.</param>
		/// <param name="sampleRate">The sample rate used in Hz.</param>
		public Cepstrogram(float[] data, uint fftSize, uint numCoeffs, float lowFreq, float highFreq, float power, uint slide, Window.WindowType type, float sampleRate)
		{

			// One frame starts every slide samples until the data is used up. Example: 5000
			// samples with slide 1024 give ceil(4.88) = 5 frames.
			uint frames =(uint)(Math.Ceiling((float)(data.Length)/slide));
			m_frames = new Cepstrum[frames];

			uint start = 0;
			// This single buffer is reused for every frame; each pass rewrites every element
			// before windowing.
			float[] frameData = new float[fftSize];

			for(uint i=0; i<frames; i++)
			{
				for(int j=0; j<fftSize; j++)
				{
					// Frames that run past the end of data are zero-padded to fftSize. Frames
					// overlap when fftSize exceeds slide (2048 over 1024 by default).
					if(j+start<data.Length)
					{
						frameData[j] = data[start+j];
					}
					else
					{
						frameData[j] = 0;
					}
				}

				Window.ApplyWindow(frameData, type, new float[0]);
				m_frames[i] = new Cepstrum(frameData, numCoeffs, lowFreq, highFreq, sampleRate, power);
				start+=slide;
			}

			// Parameters are stored after the frames exist. Changing these properties later does
			// not recompute any frame.
			m_windowSlide = slide;
			m_sampleRate = sampleRate;
			m_numCoeffs = numCoeffs;
			m_lowFreq = lowFreq;
			m_highFreq = highFreq;
			m_power = power;
			m_fftSize = fftSize;

		}

		/// <summary>
		/// Normalizes the magnitudes of all frames based on the minimum and maximum magnitudes of the cepstrogram.
		/// </summary>
		public void Normalize( )
		{
			// Min and max are taken over all frames together, so every frame ends up on one shared
			// [0,1] scale. Example: a range of -2..6 maps 2 to 0.5.
			float min = float.MaxValue;
			float max = float.MinValue;
			foreach (Cepstrum current in m_frames)
			{
				for (int i = 0; i < current.Magnitudes.Length; i++)
				{
					if ( current.Magnitudes[i] < min)
					{
						min = current.Magnitudes[i];
					}
					if ( current.Magnitudes[i] > max)
					{
						max = current.Magnitudes[i];
					}
				}
			}
			
			foreach (Cepstrum current in m_frames)
			{
				for (int i = 0; i < current.Magnitudes.Length; i++)
				{
					// Equal magnitudes everywhere leave no range, and all map to 0.
					current.Magnitudes[i] = max > min ? (current.Magnitudes[i]-min)/(max-min) : 0;
				}
			}
		}
		#endregion
	}
}
