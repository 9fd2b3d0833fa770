using System;
using System.Linq;
using cylerel.DSP;

namespace cylerel
{
	/// <summary>
	/// A spectrogram is just a collection of spectrum.
	/// </summary>
	public class Spectrogram
	{
		//---------------------------------------------------------------------------
		//--                                                                       --
		//--							      PROPERTIES             				 --
		//--                                                                       --
		//---------------------------------------------------------------------------

		private Spectrum[] m_frames;

		public Spectrum[] Frames
		{
			get { return m_frames; }
			set { m_frames = value; }
		}

		private float m_sampleRate						= 44100;
		public float SampleRate							
		{
			get { return m_sampleRate; }
			set { m_sampleRate = value;}
		}

		private uint m_windowSlide						= 1024;
		public uint WindowSlide							
		{
			get { return m_windowSlide; }
			set { m_windowSlide = value;}
		}
		//---------------------------------------------------------------------------
		//--                                                                       --
		//--							      C O N S T R U C T O R                  --
		//--                                                                       --
		//---------------------------------------------------------------------------

		/// <summary>
		/// Public constructor that does nothing
		/// </summary>
		public Spectrogram()
		{

		}

		/// <summary>
		/// Constructor with pre sizing parameters. 
		/// Creates 'numFrames' of size 'numBins'
		/// </summary>
		/// <param name="numFrames"></param>
		/// <param name="numBins"></param>
		public Spectrogram(int numFrames, int numBins)
		{
			m_frames		= new Spectrum[numFrames];

			//create new spectra
			for(int i=0;i<numFrames;i++)
			{
				m_frames[i]	= new Spectrum(numBins);
			}
		}

		/// <summary>
		/// Generates a spectrogram from the data
		/// </summary>
		/// <param name="data"></param>
		/// <param name="numBins"></param>
		/// <param name="slide"></param>
		/// <param name="window"></param>
		public Spectrogram(float[] data, int numBins, uint slide, cylerel.DSP.Window.WindowType type, float sampleRate)
		{
			// Frame count rounds up so trailing samples shorter than one slide still get a frame;
			// e.g. 10000 samples with slide 1024 give 10 frames (9.77 rounded up).
			uint numFrames				= (uint)Math.Ceiling(data.Length/((float)slide));

			m_frames					= new Spectrum[numFrames];
			
			uint totalLength			= 0;
			for(uint i=0;i<numFrames;i++)
			{
				//prepare data storage for each window
				float[] data_W			= new float[numBins];

				//copy data to each window

				for(int k=0;k<numBins;k++)
				{
					// Windows that run past the end of the data are zero-filled, so every frame
					// holds numBins samples whatever the data length.
					if(k + totalLength < data.Length)
						data_W[k]		= data[(totalLength + k)];
					else
						data_W[k]		= 0;
				}
				
				//window the data
				DSP.Window.ApplyWindow(data_W,type);

				//get the spectrum
				m_frames[i]				= cylerel.DSP.Fourier.MagnitudeSpectrum(data_W);
				m_frames[i].SampleRate	= sampleRate;
				// Offset is the index of the frame's first sample in data, i.e. i * slide.
				m_frames[i].Offset		= totalLength;

				//add offset
				totalLength				+= slide;
			}

			m_windowSlide				= slide;
			m_sampleRate				= sampleRate;
		}

		public void Normalize()
		{
			//normalize all frames wrt eachother WARNING: expensive.
			int numFrames = m_frames.Length;
			// The bin count comes from the first frame, so all frames are taken to be the same
			// length, and an empty Frames array throws here.
			int numBins = m_frames[0].Magnitudes.Length;
			// max starts at 0, so frames holding only negative magnitudes (such as log-scale dB)
			// leave max at 0 and nothing is scaled.
			float max = 0;
			for (Int32 i = 0; i < numFrames; i++)
			{
				for (Int32 j = 0; j < numBins; j++)
				{
					if (m_frames[i].Magnitudes[j] > max)
						max = m_frames[i].Magnitudes[j];
				}
			}

			//don't normalize if we're getting 0 out.
			if (max == 0)
				return;

			//finally, normalize:
			for (int i = 0; i < numFrames; i++)
			{
				for (int j = 0; j < numBins; j++)
				{
					m_frames[i].Magnitudes[j] /= max; //normalize
				}
			}
		}

		public float Compare(ref Spectrogram otherSpectrogram, DSP.ISpectralDistance spectralDistance)
		{
			// Spectrograms with different frame counts are not compared frame by frame; 0 is
			// returned instead.
			if (otherSpectrogram.Frames.Length != Frames.Length)
				return 0.0f;

			float val = 0.0f;
			for (int i = 0; i < Frames.Length; i++)
			{
				val += Frames[i].Compare(ref otherSpectrogram.Frames[i],spectralDistance);
			}

			// The result is the mean per-frame distance, so it does not grow with the number of
			// frames. With no frames on either side this is 0/0, which gives NaN.
			val /= Frames.Length;

			return val;
		}
	}
}
