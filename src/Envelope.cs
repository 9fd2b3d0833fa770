using System;
using System.Collections.Generic;

namespace cylerel
{
	/// <summary>
	/// Class that implements envelope for DSP purposes.
	/// </summary>
	public class Envelope
	{
		/// <summary>
		/// One breakpoint: an offset along the envelope, its amplitude, and an optional attached
		/// object.
		/// </summary>
		public class EnvelopePoint
		{
			#region Public properties
			/// <summary>
			/// Gets or sets the time offset of the envelope point.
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
			/// Gets or sets the amplitude of the envelope point.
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
			/// Gets/sets an object connected to the envelope point, useful for various purposes such as calculations.
			/// </summary>
			public object Data
			{
				get
				{
					return m_data;
				}

				set
				{
					m_data = value;
				}
			}

			#endregion

			#region Private members
			/// <summary>
			/// Offset of the envelope point.
			/// </summary>
			private float m_offset;

			/// <summary>
			/// Amplitude of the envelope point.
			/// </summary>
			private float m_amplitude;

			/// <summary>
			/// Data reference connected to the envelope point, can be null.
			/// </summary>
			private object m_data;
			#endregion

			#region Public methods
			/// <summary>
			/// Default constructor that initializes the envelope point to 0 offset and 0 amplitude.
			/// </summary>
			public EnvelopePoint()
			{
				m_offset = 0;
				m_amplitude = 0;
				m_data = null;
			}

			/// <summary>
			/// Initializes the envelope point with the specified amplitude and offset.
			/// </summary>
			/// <param name="offset">Offset of the envelope point.</param>
			/// <param name="amplitude">Amplitude of the envelope point.</param>
			public EnvelopePoint(float offset, float amplitude)
			{
				m_offset = offset;
				m_amplitude = amplitude;
				m_data = null;
			}

			/// <summary>
			/// Initializes the envelope point with the specified amplitude and offset and attaches some data to it.
			/// </summary>
			/// <param name="offset">Offset of the envelope point.</param>
			/// <param name="amplitude">Amplitude of the envelope point.</param>
			/// <param name="data">Data object to be attached.</param>
			public EnvelopePoint(float offset, float amplitude, object data)
			{
				m_offset = offset;
				m_amplitude = amplitude;
				m_data = data;
			}

			/// <summary>
			/// Converts the envelope point to a string.
			/// </summary>
			/// <returns>String representation of the point (offset, amplitude and data).</returns>
			public override string ToString()
			{
				return string.Format("Offset: {0}; Amp: {1}; Data: {2}", Offset, Amplitude, Data);
			}
			#endregion
		}

		#region Public properties
		/// <summary>
		/// Gets or sets the list of points in the envelopes.
		/// </summary>
		public List<EnvelopePoint> Points
		{
			get
			{
				return m_points;
			}

			set
			{
				// Validate runs before the assignment, so a rejected list leaves the current
				// points unchanged.
				this.Validate(value);
				m_points = value;
			}
		}

		#endregion

		#region Private variables
		/// <summary>
		/// List of envelope points.
		/// </summary>
		private List<EnvelopePoint> m_points = new List<EnvelopePoint>();
		#endregion
		#region Public methods
		/// <summary>
		/// Default constructor, initializing the envelope with an empty list of points.
		/// </summary>
		public Envelope()
		{
		}

		/// <summary>
		/// Initializes the envelope with the supplied points.
		/// </summary>
		/// <param name="points">List of points, sorted by increasing offsets and starting at offset 0.</param>
		public Envelope( List<EnvelopePoint> points )
		{
			// Lists are stored by reference after validation, so later edits to the caller's list
			// change this envelope.
			this.Validate(points);
			m_points = points;
		}

		/// <summary>
		/// Normalizes the envelope amplitude and length to [0,1] range based on its maximum amplitude and length.
		/// </summary>
		public void Normalize()
		{
			float maxAmp = this.GetMaxAmplitude();
			// The length is the last point's offset, because points are kept in increasing offset
			// order.
			float totalLength = m_points[m_points.Count - 1].Offset;

			for (int i = 0; i < this.Points.Count; i++)
			{
				// When the length or the peak amplitude is zero, nothing is scaled. Example:
				// offsets 0,2,4 with amplitudes 1,-3,2 become 0,0.5,1 with 0.33,-1,0.67.
				if ( totalLength != 0 && maxAmp != 0)
				{
					this.Points[i].Offset /= totalLength;
					this.Points[i].Amplitude /= maxAmp;
				}
			}
		}

		/// <summary>
		/// Calculates the envelope amplitude at the specified point.
		/// </summary>
		/// <param name="offset">Offset on the envelope.</param>
		/// <returns>Amplitude at the specified time offset, or 0 if the offset is outside of the range.</returns>
		public float GetAmplitude( float offset )
		{
			// Outside [0, length] the envelope reads as 0.
			if ( offset < 0 || offset > this.GetLength())
			{
				return 0;
			}

			// Offset 0 is answered here because the loop below only starts when offset exceeds a
			// point's offset.
			if ( offset == 0 )
			{
				return m_points[0].Amplitude;
			}

			int index = 0;
			// Walks to the first point at or after offset and interpolates linearly from the
			// previous one. Example: points (0,0) and (4,1) give 0.25 at offset 1. The range check
			// above keeps index inside the list.
			while ( offset > m_points[index].Offset )
			{
				index ++;
				if ( offset <= m_points[index].Offset)
				{
					return m_points[index-1].Amplitude + (m_points[index].Amplitude-m_points[index-1].Amplitude)*(offset-m_points[index-1].Offset)/(m_points[index].Offset-m_points[index-1].Offset);
				}
			}

			return 0;
		}

		/// <summary>
		/// Calculates the maximal amplitude of the envelope.
		/// </summary>
		/// <returns>Maximal amplitude of the envelope.</returns>
		public float GetMaxAmplitude()
		{
			// Absolute amplitudes are compared starting from 0, so an empty list or all-zero
			// amplitudes give 0.
			float max = 0;
			foreach (EnvelopePoint current in m_points)
			{
				if (Math.Abs(current.Amplitude) > max )
				{
					max = Math.Abs(current.Amplitude);
				}
			}

			return max;
		}

		/// <summary>
		/// Gets the length of the envelope.
		/// </summary>
		/// <returns>Length of the envelope.</returns>
		public float GetLength()
		{
			// With no points, indexing at Count - 1 throws ArgumentOutOfRangeException.
			return m_points[m_points.Count - 1].Offset;
		}

		/// <summary>
		/// Scales the offsets and amplitudes of the envelope points by the specified factors.
		/// </summary>
		/// <param name="offsetScale">Offset scale.</param>
		/// <param name="amplitudeScale">Amplitude scale.</param>
		public void Scale( float offsetScale, float amplitudeScale )
		{
			// Increasing offset order is kept only for a positive offsetScale; zero and negative
			// factors are applied as given.
			foreach ( EnvelopePoint current in m_points)
			{
				current.Offset = current.Offset * offsetScale;
				current.Amplitude = current.Amplitude * amplitudeScale;
			}
		}

		/// <summary>
		/// Validates the correctness of the supplied list of points. 
		/// </summary>
		/// <param name="points">List of points to be validated.</param>
		/// <remarks>Throws exceptions in in cases of failure and returns silently if successful.</remarks>

		private void Validate( List<EnvelopePoint> points )
		{
			if ( points == null )
			{
				throw new Exception("There are no points in this envelope");
			}

			// Points must start at offset 0. An empty list fails on this index.
			if ( points[0].Offset != 0 )
			{
				throw new Exception("The first point of an envelope must have an offset of 0.");
			}
			// Starting at -1 lets the first point at 0 pass. Every later offset must be strictly
			// greater, so duplicate offsets are rejected.
			float last = -1;
			foreach ( EnvelopePoint current in points )
			{
				if ( current.Offset >= 0 && current.Offset > last )
				{
					last = current.Offset;
				}
				else
				{
					throw new Exception("The envelope is not valid because the points are not sorted by increasing offsets.");
				}
			}
		}
		#endregion
	}
}
