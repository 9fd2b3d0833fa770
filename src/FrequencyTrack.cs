using System;
using System.Collections.Generic;

namespace cylerel
{
	/// <summary>
	/// Class that represents a series of values (offset, magnitude, frequency) used for evolution of a freuqency.
	/// </summary>
	public class FrequencyTrack
	{
		/// <summary>
		/// Records which scale the magnitudes are in; nothing in this class converts between
		/// scales.
		/// </summary>
		public enum MagnitudeScale
		{
			Linear,
			Logarithmic
		}
		
		#region Public variables and properties

		

		/// <summary>
		/// One analysis point of a track: time offset, frequency, magnitude and width.
		/// </summary>
		public class FrequencyTrackPoint
		{
			#region Public properties

			/// <summary>
			/// Gets or sets the offset of the frequency track point.
			/// </summary>
			public float Offset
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

			/// <summary>
			/// Gets or sets the magnitude of the frequency track point.
			/// </summary>
			public float Magnitude
			{
				get
				{
					return m_magnitude;
				}

				set
				{
					m_magnitude = value;
				}
			}

			/// <summary>
			/// Gets or sets the frequency of the frequency track point.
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
			/// Gets/sets the bandwidth or width of the frequency track point.
			/// </summary>
			public float Width
			{
				get
				{
					return m_width;
				}

				set
				{
					m_width = value;
				}
			}
			#endregion
			#region Private variables
			/// <summary>
			/// Offset of the point.
			/// </summary>
			private float m_offset;

			/// <summary>
			/// Magnitude of the point.
			/// </summary>
			private float m_magnitude;

			/// <summary>
			/// Frequency of the point.
			/// </summary>
			private float m_frequency;

			/// <summary>
			/// Width of the point.
			/// </summary>
			private float m_width;

			#endregion

			#region Ctrs
			public FrequencyTrackPoint()
			{
				m_offset = 0;
				m_magnitude = 0;
				m_frequency = 0;
				m_width = 0;
			}

			/// <summary>
			/// Argument order is offset, frequency, magnitude, width, which differs from the field
			/// order.
			/// </summary>
			public FrequencyTrackPoint( float offset, float frequency, float magnitude, float width)
			{
				m_offset = offset;
				m_magnitude = magnitude;
				m_frequency = frequency;
				m_width = width;
			}
			#endregion
			public override string ToString()
			{
				return string.Format("Freq: {0}; Mag: {1}; Width {2}; Offset {3}", Frequency, Magnitude, Width, Offset);
			}
		}
		#endregion

		#region Public properties
		/// <summary>
		/// Gets the length of the track in points.
		/// </summary>
		public int Length
		{
			// Counts points, not the time span; use EndOffset - StartOffset for the span.
			get
			{
				return m_points.Count;
			}
		}

		/// <summary>
		/// Gets or sets the magnitude scale (linear or logarithmic).
		/// </summary>
		public MagnitudeScale Scale
		{
			get
			{
				return m_magnitudeScale;
			}

			set
			{
				m_magnitudeScale = value;
			}
		}

		/// <summary>
		/// Gets the start offset of the track.
		/// </summary>
		public float StartOffset
		{
			get
			{
				// An empty track reports 0 for start, end and average instead of throwing.
				if (m_points.Count == 0) 
				{
					return 0;
				}

				return m_points[0].Offset;
			}			
		}
		
		/// <summary>
		/// Gets the end offset of the track.
		/// </summary>
		public float EndOffset
		{
			get
			{
				if ( m_points.Count == 0 )
				{
					return 0;
				}

				return m_points[m_points.Count - 1].Offset;
			}
		}

		/// <summary>
		/// Gets the track average frequency.
		/// </summary>
		public float AverageFreq
		{
			get
			{
				if (m_points.Count == 0)
				{
					return 0;
				}

				float res = 0;
				foreach ( FrequencyTrackPoint current in m_points)
				{
					res += current.Frequency;
				}
				res /= m_points.Count;

				return res;
			}
		}

		/// <summary>
		/// Gets the track point with specified index
		/// </summary>
		/// <param name="index">Index of the point.</param>
		/// <returns>Returns the TrackPoint in case the index is valid, otherwise returns null.</returns>
		public FrequencyTrackPoint GetPoint( int index )
		{
			// Out-of-range indices give null rather than an exception.
			if ( index < 0 || index >= m_points.Count)
			{
				return null;
			}

			return m_points[index];
		}
		#endregion
		#region Private variables
		private List<FrequencyTrackPoint> m_points = new List<FrequencyTrackPoint>();
		private MagnitudeScale m_magnitudeScale;

		#endregion
		#region Public methods

		/// <summary>
		/// Default constructor.
		/// </summary>
		public FrequencyTrack()
		{
		}

		/// <summary>
		/// Adds the track point at some offset in the track.
		/// </summary>
		/// <param name="offset">The offset to add the point to.</param>
		/// <param name="frequency">Frequency of the point.</param>
		/// <param name="magnitude">Magnitude of the point.</param>
		/// <param name="width">Width of the point.</param>
		public void AddPoint( uint offset, float frequency, float magnitude, float width )
		{
			// The uint offset becomes a float, so offsets above 2^24 can round onto their
			// neighbours.
			AddPoint(new FrequencyTrackPoint(offset, frequency, magnitude, width) );
			
		}

		/// <summary>
		/// Adds a track point to this track.
		/// </summary>
		/// <param name="frequencyTrackPoint">The reference to track point.</param>
		/// <remarks>This function will add the track point to the list of points sorted by their offset increasingly.</remarks>
		public void AddPoint( FrequencyTrackPoint frequencyTrackPoint )
		{
			int insertIndex = 0;
			// Appending in time order is the fast path. A point equal to the last offset goes
			// after it.
			if (m_points.Count == 0 || m_points.Count > 0 && m_points[m_points.Count - 1].Offset <= frequencyTrackPoint.Offset)
			{
				m_points.Add(frequencyTrackPoint);
				return;
			}

			if ( m_points[0].Offset > frequencyTrackPoint.Offset)
			{
				insertIndex = 0;
			}
			else
			{
				// Inserts before the first point with a greater offset, so ties keep insertion
				// order. Example: offsets 0,10,20 with a new 10 give index 2.
				for (int i = 1; i < m_points.Count; i++)
				{
					if (frequencyTrackPoint.Offset >= m_points[i - 1].Offset && frequencyTrackPoint.Offset < m_points[i].Offset)
					{
						insertIndex = i;
						break;
					}
				}
			}
			m_points.Insert(insertIndex, frequencyTrackPoint);
		}

		/// <summary>
		/// Removes the point from given index.
		/// </summary>
		/// <param name="index">The index of the point.</param>
		public void RemovePoint( int index )
		{
			// Out-of-range indices are ignored silently.
			if (index < 0 || index >= m_points.Count)
			{
				return;
			}

			m_points.RemoveAt(index);
		}
		
		/// <summary>
		/// Removes the supplied point from the track points.
		/// </summary>
		/// <param name="frequencyTrackPoint">The reference to the frequency track point to remove from the track.</param>
		public void RemovePoint(FrequencyTrackPoint frequencyTrackPoint)
		{
			// Removal is by reference, since FrequencyTrackPoint does not override Equals. A copy
			// with equal values is not removed.
			m_points.Remove(frequencyTrackPoint);
		}

		/// <summary>
		/// Calculates the index of the track point closes to the supplied offset.
		/// </summary>
		/// <param name="offset">The offset to calculate the closest point.</param>
		/// <returns>Returns the index of the closest point, or -1.</returns>
		public int GetClosestFrame( float offset )
		{
			if ( m_points.Count == 0)
			{
				return -1;
			}

			// Offsets before the first point or after the last clamp to those ends.
			if ( offset <= m_points[0].Offset)
			{
				return 0;
			}
			
			if (offset >= m_points[m_points.Count-1].Offset)
			{
				return m_points.Count - 1;
			}

			// Returns the nearer of the two points around offset. Example: points at 0 and 10 with
			// offset 1 give index 0.
			for (int i = 1; i < this.Length; i++)
			{
				if ( offset <= m_points[i].Offset )
				{
					return m_points[i].Offset - offset < offset - m_points[i - 1].Offset ? i : i - 1;
				}
			}

			return -1;
		}


		/// <summary>
		/// Smooths the frequencies with a moving average over n points.
		/// </summary>
		public void SmoothFrequencies( int n )
		{
			// Tracks with n or fewer points are left unchanged.
			if (m_points.Count <= n)
			{
				return;
			}

			// freqs keeps the last n original frequencies, which are read before each write-back.
			// This way smoothed values never feed into later averages.
			List<float> freqs = new List<float>(n);
			float sum = 0;

			for (int i = 0; i < m_points.Count; i++)
			{
				if (i < n)
				{
					freqs.Add(m_points[i].Frequency);

					sum += m_points[i].Frequency;
					// The first n points average over the values available so far. Example: 2,4,6
					// with n = 3 become 2,3,4.
					m_points[i].Frequency = sum / ((i + 1));
				}
				else
				{
					// Slides the window: drop the oldest value, shift left, append the current
					// original. Example: continuing with 8 gives sum 12 - 2 + 8 = 18, which writes
					// 6.
					sum = sum - freqs[0];
					
					for (int j = 0; j < n-1; j++)
					{
						freqs[j] = freqs[j + 1];
					}
					freqs[n - 1] = m_points[i].Frequency;

					sum = sum + m_points[i].Frequency;
					m_points[i].Frequency = sum / n;
				}
			}
		}

		/// <summary>
		/// Smooths the magnitudes with a moving average over n points.
		/// </summary>
		public void SmoothMagnitudes(int n)
		{
			// Same trailing moving average as SmoothFrequencies, applied to magnitudes.
			if (m_points.Count <= n)
			{
				return;
			}

			List<float> mags = new List<float>(n);
			float sum = 0;

			for (int i = 0; i < m_points.Count; i++)
			{
				if (i < n)
				{
					mags.Add(m_points[i].Magnitude);

					sum += m_points[i].Magnitude;
					m_points[i].Magnitude = sum / ((i + 1));
				}
				else
				{
					sum = sum - mags[0];

					for (int j = 0; j < n - 1; j++)
					{
						mags[j] = mags[j + 1];
					}
					mags[n - 1] = m_points[i].Magnitude;

					sum = sum + m_points[i].Magnitude;
					m_points[i].Magnitude = sum / n;
				}
			}
		}

		/// <summary>
		/// Smooths the widths with a moving average over n points.
		/// </summary>
		public void SmoothWidths(int n)
		{
			// Same trailing moving average as SmoothFrequencies, applied to widths.
			if (m_points.Count <= n)
			{
				return;
			}

			List<float> widths = new List<float>(n);
			float sum = 0;

			for (int i = 0; i < m_points.Count; i++)
			{
				if (i < n)
				{
					widths.Add(m_points[i].Width);

					sum += m_points[i].Width;
					m_points[i].Width = sum / ((i + 1));
				}
				else
				{
					sum = sum - widths[0];

					for (int j = 0; j < n - 1; j++)
					{
						widths[j] = widths[j + 1];
					}
					widths[n - 1] = m_points[i].Width;

					sum = sum + m_points[i].Width;
					m_points[i].Width = sum / n;
				}
			}
		}

		/// <summary>
		/// Converts the track to its string representation.
		/// </summary>
		/// <returns>String with the length, start and end offset of the track.</returns>
		public override string ToString()
		{
			return string.Format("Length = {0}; Start = {1}; End = {2}", this.Length, this.StartOffset, this.EndOffset);
		}
		#endregion
	}
}
