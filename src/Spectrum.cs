using System;
using System.Collections.Generic;
using System.Linq;
using cylerel.DSP;
using cylerel.Modelling.Curve_Fitting;

namespace cylerel
{
	/// <summary>
	/// Class representing a spectrum.  The spectrum stores an array of magnitude and phase
	/// values, and has functionality for converting to logarithmic scale, etc.
	/// </summary>
	public class Spectrum
	{
		//---------------------------------------------------------------------------
		//--                                                                       --
		//--							      O B J E C T S			                 --
		//--                                                                       --
		//---------------------------------------------------------------------------

		public struct SpectralPeak
		{
			/// <summary>
			/// Magnitude (in linear scale)
			/// </summary>
			public float magnitude;
			/// <summary>
			/// Frequency in Hz
			/// </summary>
			public float frequency;
			/// <summary>
			/// Phase in rad
			/// </summary>
			public float phase;
			/// <summary>
			/// Position in bins
			/// </summary>
			public float binPos;
			/// <summary>
			/// Number of bins this peak is valid for.
			/// </summary>
			public float binWidth;

			public override string ToString()
			{
				return "(" + frequency.ToString("N3") + "," + magnitude.ToString("N3") + ")";
			}
		};
		
		public enum SpectrumType
		{
			Magnitude,
			Power
		};

		public enum SpectrumScale
		{
			Linear,
			Logarithmic
		};

		public enum PeakPickingMethod
		{
			FirstPeaks,
			HighestPeaks
		};

		//---------------------------------------------------------------------------
		//--                                                                       --
		//--							      PROPERTIES             				 --
		//--                                                                       --
		//---------------------------------------------------------------------------
		#region Properties

		float[] m_magnitudes;
		float[] m_phases;

		float m_sampleRate;
		uint m_offset;

		SpectrumType m_type;
		SpectrumScale m_scale;

		#endregion Properties

		//---------------------------------------------------------------------------
		//--                                                                       --
		//--							      C O N S T R U C T O R                  --
		//--                                                                       --
		//---------------------------------------------------------------------------

		public Spectrum() : this(0) {}

		public Spectrum(int size)
		{
			m_magnitudes = new float[size];
			m_phases = new float[size];
		}

		public Spectrum(float[] magnitudes, float[] phases)
		{
			m_magnitudes = magnitudes;
			m_phases = phases;
		}

		public Spectrum(float[] data)
		{
			// The input is zero-padded to the next power of two before the transform; e.g. 1000
			// samples become 1024.
			MathUtils.ZeroPad(ref data,MathUtils.NextPowerOf2(data.Length));

			Spectrum toCopy = Fourier.MagnitudeSpectrum(data);

			// The computed spectrum's arrays are taken over by reference, not copied.
			m_magnitudes = toCopy.Magnitudes;
			m_phases = toCopy.m_phases;
		}

		//---------------------------------------------------------------------------
		//--                                                                       --
		//--							      M E T H O D S			                 --
		//--                                                                       --
		//---------------------------------------------------------------------------
	
		#region Operators

		public static Spectrum operator +(Spectrum x,Spectrum y)
		{
			// The result length follows x, so y must have at least as many bins. The scale and
			// sample rate are taken from x only, and y is assumed to be on the same scale.
			Spectrum p = new Spectrum(x.Magnitudes.Length);
			for (int i = 0; i < x.Magnitudes.Length; i++)
			{
				// In log scale the bins are converted to linear, summed and converted back, so dB
				// values are never added directly.
				if (x.Scale == SpectrumScale.Logarithmic)
					p.Magnitudes[i] = Converter.LinearToDB(Converter.DBToLinear(x.Magnitudes[i]) + Converter.DBToLinear(y.Magnitudes[i]));
				else
					p.Magnitudes[i] = x.Magnitudes[i] + y.Magnitudes[i];

				p.Phases[i] = x.Phases[i] + y.Phases[i];
			}

			p.m_type = x.m_type;
			p.m_scale = x.m_scale;
			// Offset is not carried over, so the result has offset 0.
			p.m_sampleRate = x.m_sampleRate;

			return p;
		}

		public static Spectrum operator -(Spectrum x, Spectrum y)
		{
			Spectrum p = new Spectrum(x.Magnitudes.Length);
			for (int i = 0; i < x.Magnitudes.Length; i++)
			{
				if (x.Scale == SpectrumScale.Logarithmic)
					p.Magnitudes[i] = Converter.LinearToDB(Converter.DBToLinear(x.Magnitudes[i]) - Converter.DBToLinear(y.Magnitudes[i]));
				else
					p.Magnitudes[i] = x.Magnitudes[i] - y.Magnitudes[i];

				p.Phases[i] = x.Phases[i] - y.Phases[i];
			}

			p.m_type = x.m_type;
			p.m_scale = x.m_scale;
			p.m_sampleRate = x.m_sampleRate;

			return p;
		}

		public static Spectrum operator *(Spectrum x, float s)
		{
			// p gets copies of x's arrays, so x is left unchanged.
			Spectrum p = new Spectrum((float[])x.m_magnitudes.Clone(), (float[])x.m_phases.Clone());
			for (int i = 0; i < x.m_magnitudes.Length; i++)
			{
				p.m_magnitudes[i] *= s;
			}

			p.m_type = x.m_type;
			p.m_scale = x.m_scale;
			p.m_sampleRate = x.m_sampleRate;

			return p;
		}

		public static Spectrum operator *(Spectrum x, Spectrum y)
		{
			Spectrum p = new Spectrum((float[])x.m_magnitudes.Clone(), (float[])x.m_phases.Clone());
			for (int i = 0; i < x.m_magnitudes.Length; i++)
			{
					p.m_magnitudes[i] *= y.m_magnitudes[i];
			}

			p.m_type = x.m_type;
			p.m_scale = x.m_scale;
			p.m_sampleRate = x.m_sampleRate;

			return p;
		}

		public static Spectrum operator /(Spectrum x, float s)
		{
			Spectrum p = new Spectrum((float[])x.m_magnitudes.Clone(), (float[])x.m_phases.Clone());
			for (int i = 0; i < x.m_magnitudes.Length; i++)
			{
				p.m_magnitudes[i] /= s;
			}

			p.m_type = x.m_type;
			p.m_scale = x.m_scale;
			p.m_sampleRate = x.m_sampleRate;

			return p;
		}

		public static Spectrum operator /(Spectrum x, Spectrum y)
		{
			Spectrum p = new Spectrum((float[])x.m_magnitudes.Clone(), (float[])x.m_phases.Clone());
			for (int i = 0; i < x.m_magnitudes.Length; i++)
			{
				// A zero bin in y yields 0 rather than infinity or NaN.
				if (y.m_magnitudes[i] == 0)
					p.m_magnitudes[i] = 0;
				else
					p.m_magnitudes[i] /= y.m_magnitudes[i];
			}

			p.m_type = x.m_type;
			p.m_scale = x.m_scale;
			p.m_sampleRate = x.m_sampleRate;
			return p;
		}
		
		#endregion Operators

		#region Properties/Accessors/iterators

		/// <summary>
		/// Property defining the spectrum length
		/// </summary>
		public uint Size							
		{ 
			get 
			{ 
				return (uint)m_magnitudes.Length; 
			}

			set
			{
				// A new length replaces both arrays with zeroed ones and discards the previous
				// values. Setting the current length keeps the data.
				if (value != m_magnitudes.Length)
				{
					m_magnitudes = new float[value];
					m_phases = new float[value];
				}
			}
		}

		public float SampleRate
		{
			get { return m_sampleRate; }
			set { m_sampleRate = value; }
		}

		/// <summary>
		/// Returns the magnitudes array.
		/// </summary>
		public float[] Magnitudes					
		{ 
			get 
			{ 
				return m_magnitudes; 
			} 
		}

		/// <summary>
		/// Returns the phases array
		/// </summary>
		public float[] Phases							
		{ 
			get 
			{ 
				return m_phases; 
			} 
		}

		/// <summary>
		/// Type of the spectrum
		/// </summary>
		public SpectrumType Type					
		{ 
			get 
			{ 
				return m_type;
			} 
		}

		/// <summary>
		/// Scale of the spectrum
		/// </summary>
		public SpectrumScale Scale					
		{ 
			get 
			{ 
				return m_scale; 
			} 
		}

		/// <summary>
		/// Offset of the spectras
		/// </summary>
		public uint Offset							
		{
			get { return m_offset; }
			set { m_offset = value; }
		}

		#endregion properties/accessors/iterators

		#region methods

		/// <summary>
		/// Calculates the log scale of this spectrum
		/// </summary>
		public void ToLogScale()
		{
			//we need to normalize for our conversion:
			float max = 0;
			// Values are divided by the maximum first, so the highest bin maps to 0 dB and the
			// result is relative. ToLinearScale afterwards does not restore the original level.
			for (uint i = 0; i < m_magnitudes.Length; i++)
			{
				if (m_magnitudes[i] > max)
					max = m_magnitudes[i];
			}

			for (uint i = 0; i < m_magnitudes.Length; i++)
			{
				if (max != 0)
					m_magnitudes[i] = Converter.LinearToDB(m_magnitudes[i] / max);
				else
					m_magnitudes[i] = -96.0f;
			}

			m_scale = SpectrumScale.Logarithmic;
		}

		/// <summary>
		/// Calculates the linear scale of the current spectrum
		/// </summary>
		public void ToLinearScale()
		{
			//calculate the magnitude spectrum
			for (uint i = 0; i < m_magnitudes.Length; i++)
			{
				// The current scale is not checked, so calling this on a linear spectrum converts
				// it again.
				m_magnitudes[i] = Converter.DBToLinear(m_magnitudes[i]);
			}

			m_scale = SpectrumScale.Linear;
		}

		/// <summary>
		/// Calculates the power spectrum of this spectrum
		/// </summary>
		public void ToPowerSpectrum()
		{
			//calculate the power spectrum
			for (uint i = 0; i < m_magnitudes.Length; i++)
			{
				// Squares in place without checking m_type, so a second call gives the fourth
				// power.
				m_magnitudes[i] *= m_magnitudes[i];
			}
			m_type = SpectrumType.Power;
		}


		/// <summary>
		/// Gives the step of each frequency on the frequency axis
		/// </summary>
		/// <returns></returns>
		public float GetBinFrequencyRange()
		{
			// Bins are taken to span 0 Hz to Nyquist inclusive, so N bins have N-1 steps; e.g. 513
			// bins at 44100 Hz give 22050/512 ≈ 43.07 Hz.
			return (m_sampleRate / 2) / (m_magnitudes.Length-1);
		}

		/// <summary>
		/// Gets the bin for the given frequency
		/// </summary>
		/// <param name="frequency"></param>
		/// <returns></returns>
		public int GetFrequencyBin(float frequency)
		{
			// The cast truncates, so a frequency maps to the bin at or below it; e.g. 100 Hz with
			// 513 bins at 44100 Hz gives 2.32, which becomes bin 2.
			return (int)(frequency * (m_magnitudes.Length-1) / (m_sampleRate/2));
		}

		public float GetBinCenterFrequency(int bin)
		{
			// Adds half a step to the bin start; e.g. bin 2 with 43.07 Hz steps gives 107.67 Hz.
			return (bin * GetBinFrequencyRange()) + GetBinFrequencyRange() / 2;
		}

		/// <summary>
		/// returns the magnitude this frequency belongs to
		/// </summary>
		/// <param name="frequency"></param>
		/// <returns></returns>
		public float GetMagnitude(float frequency)
		{
			int bin = GetFrequencyBin(frequency);

			// There is no range check: a frequency above sampleRate/2 or below 0 indexes outside
			// the array and throws.
			return m_magnitudes[bin];
		}

		/// <summary>
		/// gets the phase for the given frequency
		/// </summary>
		/// <param name="frequency"></param>
		/// <returns></returns>
		public float GetPhase(float frequency)
		{
			int bin = GetFrequencyBin(frequency);

			return m_phases[bin];
		}

		public bool IsNormalized()
		{
			// A null or empty spectrum never counts as normalised.
			if (m_magnitudes == null || m_magnitudes.Length == 0)
				return false;

			//check if is antilog
			if (m_scale == SpectrumScale.Linear)
			{
				for (int i = 0; i < m_magnitudes.Length; i++)
				{
					if (m_magnitudes[i] < 0 || m_magnitudes[i] > 1)
						return false;
				}
			}
			//if is log scale
			else
			{
				for (int i = 0; i < m_magnitudes.Length; i++)
				{
					// The -96..0 dB range matches the floor and peak that ToLogScale produces.
					if (m_magnitudes[i] < -96 || m_magnitudes[i] > 0)
						return false;
				}
			}

			return true;
		}

		public void Normalize()
		{
			//store the current scale so we can switch back later if needed
			bool antiLog = false;
			if (m_scale == SpectrumScale.Logarithmic)
			{
				antiLog = true;
				// The maximum is searched in linear values, so log spectra are converted first.
				ToLinearScale();
			}

			//find max value
			float max = float.MinValue;
			for (int i = 0; i < m_magnitudes.Length; i++)
			{
				if (m_magnitudes[i] > max)
					max = m_magnitudes[i];
			}

			// A zero maximum leaves the magnitudes unscaled, which avoids dividing by zero.
			if (max == 0)
				return;

			//divide the whole spectrum by the max value to get a normalized values
			for (int i = 0; i < m_magnitudes.Length; i++)
			{
				m_magnitudes[i] /= max;
			}

			//back to original scale
			if (antiLog)
				ToLogScale();
		}


		/// <summary>
		/// Scans each three-bin window (p, m, n) for a local maximum above magThreshold and refines
		/// it by parabolic interpolation. The scan stops at the first peak above maxFreq, and the
		/// list is then cut to maxPeaks by position or by height.
		/// </summary>
		public List<SpectralPeak> GetPeaks(float magThreshold, float maxFreq, int maxPeaks, PeakPickingMethod method)
		{
			List<SpectralPeak> peaks = new List<SpectralPeak>();
			int len = m_magnitudes.Length;
			int numPeaks = 0;
			int i = 0;

			float p, m, n;

			int curBinWidth = 0; //width of the current peak
			// The loop stops two bins short so i + 2 stays in range. The first and last bins can
			// never be a peak centre.
			while (i < len - 2) //need two adjacent values to init
			{
				p = m_magnitudes[i];
				m = m_magnitudes[i + 1];
				n = m_magnitudes[i + 2];

				// A flat run of three equal bins is skipped and the width counter restarts at 1.
				if ((m == p) && (p == n))
				{
					if (numPeaks > 0 && peaks[numPeaks - 1].binWidth == 0)
					{
						SpectralPeak previousPeak = peaks[numPeaks - 1];
						previousPeak.binWidth = curBinWidth; 
						peaks[numPeaks - 1] = previousPeak;
					}
					curBinWidth = 1;
					i++;
					continue;
				}
				//downard moving, no peak. keep searching
				if (m <= p && m <= n)
				{
					if (numPeaks > 0 && peaks[numPeaks - 1].binWidth == 0)
					{
						SpectralPeak previousPeak = peaks[numPeaks - 1];
						previousPeak.binWidth = curBinWidth; 
						peaks[numPeaks - 1] = previousPeak;
					}
					curBinWidth = 0;
				}

				float pos = 0;
				float f = 0;


				//finally, if it's a peak, use parabola fitting to estimate amplitude, frequency & phase.
				if ((m >= p) && (m >= n) && (m > magThreshold))
				{
					//make sure that the peak has ended
					int centreBin = i + 1;
					if (numPeaks > 0 && peaks[numPeaks - 1].binWidth == 0)
					{
						SpectralPeak previousPeak = peaks[numPeaks - 1];
						int previousPeakBinPos = (int)((previousPeak.frequency * 2 * (len - 1)) / m_sampleRate);
						int previousPeakBinWidth = curBinWidth - (int)((centreBin - previousPeakBinPos) / 2.0);
						previousPeak.binWidth = previousPeakBinWidth;
						peaks[numPeaks - 1] = previousPeak;
						curBinWidth = (int)((centreBin - previousPeakBinPos) / 2.0);
					}

					if ((m == p) && m > n && numPeaks > 0) //catches flat peaks (duplicates)
					{
						SpectralPeak previousPeak = peaks[numPeaks - 1];
						pos = previousPeak.binPos + ((i + 1) - previousPeak.binPos) / 2.0f; //maintain position, just update bin no.
						f = (pos * m_sampleRate / 2) / (len - 1);
						previousPeak.frequency = f;
						previousPeak.magnitude = GetMagnitude(f);
						previousPeak.phase = GetPhase(f);
						previousPeak.binWidth = (int)(centreBin - previousPeak.binPos);
						previousPeak.binPos = pos;
						peaks[numPeaks - 1] = previousPeak;
					}
					else
					{
						// This is the vertex of the parabola through p, m, n, in bins from the
						// centre bin. The denominator cannot be 0 here, because with m >= p and m
						// >= n it is 0 only when p = m = n, which the check above skips. E.g. p=1,
						// m=2, n=1.5 give offset 0.167 and magnitude 2.021.
						float offset = 0.5f * ((p - n) / (p - (2.0f * m) + n));

						//position of peak in bin
						pos = centreBin + offset;
						//adjust position
						f = (pos * m_sampleRate / 2) / (len - 1);

						//amplitude of peak
						float mag = m - 0.25f * (p - n) * offset;

						//phase estimation
						float v1, v2;
						// Phase is interpolated between the centre bin and the neighbour on the
						// side the offset points to.
						if (offset >= 0)
						{
							v1 = m_phases[i + 1];
							v2 = m_phases[i + 2];
						}
						else
						{
							v1 = m_phases[i];
							v2 = m_phases[i + 1];
						}

						//wrap phases
						if (Math.Abs(v2 - v1) > Math.PI)
						{
							// When the two phases differ by more than π, 2π is added to the
							// negative one so the interpolation does not cross the wrap. The
							// result may therefore lie outside [-π, π].
							if (v2 > 0)
								v1 += (float)MathUtils.TwoPi;
							else
								v2 += (float)MathUtils.TwoPi;
						}	

						float phase;
						// For a negative offset the interpolation starts at bin i; e.g. offset
						// -0.25 lands 0.75 of the way from bin i to i + 1.
						if (offset >= 0)
							phase = v1 + (offset * (v2 - v1));
						else
							phase = v1 + ((1 + offset) * (v2 - v1));

						//max this peak
						if (f > maxFreq)
							break;

						//add to peaks array
						SpectralPeak peak = new SpectralPeak();
						peak.frequency = f;
						peak.magnitude = mag;
						peak.phase = phase;
						peak.binPos = pos;
						// binWidth 0 marks a peak whose width is still open; the checks above look
						// for it.
						peak.binWidth = 0;
						peaks.Add(peak);

						numPeaks++;
					}
				}

				curBinWidth++;
				i++;
			}

			if (numPeaks > 0 && peaks[numPeaks - 1].binWidth == 0)
			{
				int previousPeakBin = (int)((peaks[numPeaks - 1].frequency * 2 * len) / m_sampleRate);
				int previousPeakBinWidth = curBinWidth - (int)((i - previousPeakBin) / 2.0);
				SpectralPeak previousPeak = peaks[numPeaks - 1];
				previousPeak.binWidth = previousPeakBinWidth;
				peaks[numPeaks - 1] = previousPeak;
				curBinWidth = (int)((i - previousPeakBin) / 2.0);
			}

			//list we will return
			List<SpectralPeak> returnPeaks = new List<SpectralPeak>();

			//choose the method
			switch (method)
			{
				case PeakPickingMethod.FirstPeaks:
					//easiest: truncate the array based on max peak
					if (peaks.Count > maxPeaks)
					{
						// Peaks are found in ascending bin order, so this keeps the
						// lowest-frequency maxPeaks. A negative maxPeaks throws here.
						peaks.RemoveRange(maxPeaks,peaks.Count - maxPeaks);
					}

					returnPeaks = peaks;
					break;
				case PeakPickingMethod.HighestPeaks:
					//find the peaks with the highest amplitudes (O squared!)
					if (peaks.Count <= maxPeaks)
						returnPeaks = peaks;
					else if (peaks.Count > maxPeaks)
					{
						// returnPeaks is kept sorted by ascending magnitude with the smallest at
						// index 0, which is evicted once the count exceeds maxPeaks. The result is
						// therefore ordered by magnitude, not by frequency.
						foreach (SpectralPeak p1 in peaks)
						{
							//if the arraylist is empty set it at 0.
							if (returnPeaks.Count == 0)
								returnPeaks.Add(p1);
							else if (returnPeaks.Count < maxPeaks || p1.magnitude > returnPeaks[0].magnitude)
							{
								//now insert the peak in sequence

								//find position
								for (i = 0; (i < returnPeaks.Count) && (p1.magnitude > returnPeaks[i].magnitude); i++)
								{ }

								//add
								returnPeaks.Insert(i, p1);

								if (returnPeaks.Count > maxPeaks)
									returnPeaks.RemoveAt(0);
							}
						}
					}
					break;

				default:break;

			}

			return returnPeaks;
		}

		public float[] GetFreqOfAmpCloseToPeak(float amp, Spectrum.SpectralPeak peak,SpectrumScale ampScale)
		{
			//get ~3db window

			int peakBin = GetFrequencyBin(peak.frequency);
			// The target is 3 dB below the peak magnitude, in the dB convention of Converter.
			float targetAmp = Converter.DBToLinear(Converter.LinearToDB(peak.magnitude)-3);
			
			int lowerBin = peakBin-1;
			int higherBin = peakBin+1;

			//checkfor end bounds
			if (lowerBin < 0)
			{
				if (m_magnitudes[peakBin + 1] > m_magnitudes[peakBin]) //there is an increase
					lowerBin = 0;
			}

			//finally, find the whole peak curve
			for (int i = peakBin; i > 0; i--)
			{
				// Walks down from the peak to the first local minimum. i + 1 must be a valid bin,
				// so the peak may not sit in the last bin.
				if (m_magnitudes[i - 1] > m_magnitudes[i] && m_magnitudes[i + 1] > m_magnitudes[i]) //local minimum
				{
					lowerBin = i;
					break;
				}
			}

			for (int i = (lowerBin+1); i < (m_magnitudes.Length-1); i++)
			{
				if (m_magnitudes[i - 1] > m_magnitudes[i] && m_magnitudes[i + 1] > m_magnitudes[i])
				{
					higherBin = i;
					break;
				}
			}

			//if their difference is less than 2, return null
			if (higherBin - lowerBin < 2)
				return null;

			//first get a curve model
			//we take 3 points 

			double[] x = new double[3];
			double[] y = new double[3];
			x[0] = GetBinCenterFrequency(lowerBin);
			x[1] = peak.frequency;
			x[2] = GetBinCenterFrequency(higherBin);

			y[0] = m_magnitudes[lowerBin];
			y[1] = peak.magnitude;
			y[2] = m_magnitudes[higherBin];

			PolynomialModel poly = new PolynomialModel();

			// A second-order fit through exactly three points is the parabola through them.
			poly.Regress(ref x,ref y,2);

			//now track along the polynomial for our target amp, starting at the peak
			float fittedAmp = 0;
			float halfWidth = 0;
			// Steps 1 Hz at a time up to 20000 Hz. halfWidth receives the frequency offset at which
			// fittedAmp first reaches targetAmp.
			for (float i = peak.frequency; i < 20000; i++)
			{
				poly.FittedValue(i, ref fittedAmp);

				if (fittedAmp <= targetAmp)
				{
					halfWidth = i - peak.frequency;
					break;
				}
			}

			//check if halfWidth is 0, halfWidth is the offset from the center
			if (halfWidth == 0)
				return null;

			// The half-width is mirrored on both sides, so the band is symmetric; e.g. a peak at
			// 1000 Hz with halfWidth 25 gives {975, 1025}.
			return new float[] { peak.frequency-halfWidth,peak.frequency+halfWidth };
		}

		/// <summary>
		/// Returns the lowest frequency where the magnitudes rise through threshold, linearly
		/// interpolated between bin centres. It returns 0 when bin 0 already reaches threshold, and
		/// also when no crossing exists.
		/// </summary>
		public float GetMinExtent(float threshold)
		{
			float delta = 0.0f;
			Int32 numBins = m_magnitudes.Length;

			// first interpolation point below threshold
			if (m_magnitudes[0] >= threshold)
				return 0;

			for (Int32 i = 1; i < numBins; ++i)
			{
				if (m_magnitudes[i - 1] < threshold && m_magnitudes[i] >= threshold)
				{
					// E.g. bins of 0.2 and 0.6 with threshold 0.5 place the crossing 0.75 of the
					// way from centre i - 1 to centre i.
					delta = (GetBinCenterFrequency(i) - GetBinCenterFrequency(i - 1)) * ((threshold - m_magnitudes[i - 1]) / (m_magnitudes[i] - m_magnitudes[i - 1]));
					delta += GetBinCenterFrequency(i - 1);
					return delta;
				}
			}

			return delta;
		}

		/// <summary>
		/// Scans down from the top bin. It returns sampleRate / 2 when the last bin reaches
		/// threshold and 0 when no crossing is found.
		/// </summary>
		public float GetMaxExtent(float threshold)
		{
			float delta = 0.0f;
			Int32 numBins = m_magnitudes.Length;

			// first interpolation point above threshold
			if (m_magnitudes[numBins - 1] >= threshold)
				return m_sampleRate / 2;

			for (Int32 i = numBins - 2; i >= 0; --i)
			{
				if (m_magnitudes[i] >= threshold && m_magnitudes[i + 1] < threshold)
				{
					delta = (GetBinCenterFrequency(i+1) - GetBinCenterFrequency(i)) * ((m_magnitudes[i] - threshold) / (m_magnitudes[i] - m_magnitudes[i+1]));
					delta += GetBinCenterFrequency(i);
					return delta;
				}
			}

			return delta;
		}

		public float Compare(ref Spectrum otherSpectrum, ISpectralDistance spectralDistance)
		{
			return spectralDistance.Calculate(this, otherSpectrum);
		}

		#region Internal interpolation methods

		private void Spline(float[] x, float[] y, ref float[] y2)
		{
			int n = x.Length;
			float p, qn, sig, un;
			float[] u = new float[n];

			y2[0] = u[0] = 0.0f;

			for (Int32 i = 1; i < n - 1; ++i)
			{
				sig = (x[i] - x[(i - 1)]) / (x[(i + 1)] - x[(i - 1)]);

				p = sig * y2[(i - 1)] + 2.0f;
				y2[i] = (sig - 1.0f) / p;
				u[i] = (y[(i + 1)] - y[i]) / (x[(i + 1)] - x[i]) - (y[i] - y[(i - 1)]) / (x[i] - x[(i - 1)]);
				u[i] = (6.0f * u[i] / (x[(i + 1)] - x[(i - 1)]) - sig * u[(i - 1)]) / p;
			}
			// Boundary Conditions
			qn = un = 0.0f;
			y2[(n - 1)] = (un - qn * u[(n - 2)]) / (qn * y2[(n - 2)] + 1.0f);

			for (Int32 i = n - 2; i > 0; i--)
				y2[i] = y2[i] * y2[(i + 1)] + u[i];
		}

		private void Splint(float[] xa, float[] ya, float[] y2a, float x, ref float y)
		{
			Int32 n = xa.Length;
			y = float.MaxValue;

			Int32 k, klo, khi;
			klo = 0;
			khi = n - 1;
			while (khi - klo > 1)
			{
				k = (khi + klo) >> 1;
				if (xa[k] > x)
					khi = k;
				else
					klo = k;
			}

			float h, a, b;
			h = xa[khi] - xa[klo];
			if (h == 0)
				return;

			a = (xa[khi] - x) / h;
			b = (x - xa[klo]) / h;
			y = a * ya[klo] + b * ya[khi] + ((a * a * a - a) * y2a[klo] + (b * b * b - b) * y2a[khi]) * (h * h) / 6.0f;
		}
		#endregion
		#endregion		
	};
}
