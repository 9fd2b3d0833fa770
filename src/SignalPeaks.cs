using System;

namespace cylerel
{
	/// <summary>
	/// This class holds peak values (maximum and minimum) for a signal.
	/// </summary>
    [Serializable]
	public class SignalPeaks
	{
		#region Public properties
		/// <summary>
		/// Gets/sets the array of minimum values of the signal.
		/// </summary>
		public float[] Min
		{
			get
			{
				return m_min;
			}

			set
			{
				m_min = value;
			}
		}

		/// <summary>
		/// Gets/sets the array of maximum values of the signal.
		/// </summary>
		public float[] Max
		{
			get
			{
				return m_max;
			}

			set
			{
				m_max = value;
			}
		}
		#endregion

		#region Constructors

		/// <summary>
		/// Default constructor.
		/// </summary>
		public SignalPeaks()
		{
		}

		/// <summary>
		/// Constructor with number of peaks.
		/// </summary>
		/// <param name="numPeaks">The number of peaks to extract.</param>
        public SignalPeaks(uint numPeaks)
        {
            m_min = new float[numPeaks];
            m_max = new float[numPeaks];
        }

		/// <summary>
		/// Constructor with number of peaks.
		/// </summary>
		/// <param name="signal">Signal from which to extract the peaks.</param>
		/// <param name="numPeaks">The number of peaks to extract.</param>
		public SignalPeaks( Signal signal, uint numPeaks )
		{
			// Start 0 with end equal to the length selects the whole signal.
			uint startSample = 0;
			uint endSample = signal.Length;
			
			// On invalid input, zero-filled arrays of numPeaks are used, so Min and Max are never
			// null after this constructor.
			if (!InitFromSignalRange(new Signal[]{signal}, numPeaks, ref startSample, ref endSample))
			{
				m_min = new float[numPeaks];
				m_max = new float[numPeaks];
			}
		}
        /// <summary>
        /// Constructor with start and end sample.
        /// </summary>
        /// <param name="signal">Signal from which to extract the peaks.</param>
        /// <param name="numPeaks">The number of peaks to extract.</param>
        /// <param name="offsetStart">The sample to start signal peak calculation.</param>
        /// <param name="offsetEnd">The last sample to calculate the signal peak.</param>
        public SignalPeaks(Signal signal, uint numPeaks, ref uint offsetStart, ref uint offsetEnd)
        {
            // The offsets are ref because InitFromSignalRange can move them to the range actually
            // covered, and callers read them back.
            if (!InitFromSignalRange(new Signal[] { signal }, numPeaks, ref offsetStart, ref offsetEnd))
            {
                m_min = new float[numPeaks];
                m_max = new float[numPeaks];                
            }
        }

		/// <summary>
		/// Constructor extracting the peaks over several signals of equal length and sample rate.
		/// </summary>
		/// <param name="signals">Signals from which to extract the peaks.</param>
		/// <param name="numPeaks">The number of peaks to extract.</param>
		/// <param name="offsetStart">The sample to start signal peak calculation.</param>
		/// <param name="offsetEnd">The last sample to calculate the signal peak.</param>
		public SignalPeaks(Signal[] signals, uint numPeaks, ref uint offsetStart, ref uint offsetEnd)
		{
			if (!InitFromSignalRange(signals, numPeaks, ref offsetStart, ref offsetEnd))
			{
				m_min = new float[numPeaks];
				m_max = new float[numPeaks];
			}
		}

		#endregion
		#region Private members

		/// <summary>
		/// Minimum values of the signal.
		/// </summary>
		private float[] m_min = null;

		/// <summary>
		/// Maximum values of the signal.
		/// </summary>
		private float[] m_max = null;
		#endregion
		#region Private methods
		/// <summary>
		/// Fills Min and Max with one (min, max) pair per bucket, combined over all signals.
		/// Returns false before allocating anything when the input is invalid.
		/// </summary>
		private bool InitFromSignalRange( Signal[] signals, uint numPeaks, ref uint offsetStart, ref uint offsetEnd )
		{
			if (signals == null || signals.Length == 0 || numPeaks == 0 || offsetStart > signals[0].Length || offsetEnd > signals[0].Length || offsetStart > offsetEnd)
			{
				return false;
			}

			foreach ( Signal currentSignal in signals)
			{
				if ( currentSignal == null )
				{
					return false;
				}

				// Every pair of signals is compared, so all must share sample rate and length, and
				// a null anywhere fails.
				foreach ( Signal otherSignal in signals)
				{
					if ( otherSignal == null )
					{
						return false;
					}

					if ( currentSignal.SampleRate != otherSignal.SampleRate )
					{
						return false;
					}

					if ( currentSignal.Length != otherSignal.Length)
					{
						return false;
					}
				}
			}
			
			if ( offsetStart > 0 && offsetStart == offsetEnd )
			{
				return false;
			}

			// A range of 0,0 means the whole signal.
			if ( offsetStart == 0 && offsetEnd == 0 )
			{
				offsetEnd = signals[0].Length;
			}

			uint peaks = numPeaks;
			uint samplesPerPeak = 0;
			uint packetOffset = 0;			
			// With fewer samples than peaks, each sample becomes one peak. Example: range 100..110
			// with 64 peaks gives 10 peaks.
			if ( offsetEnd - offsetStart < peaks)
			{
				peaks = offsetEnd - offsetStart;
				m_min = new float[peaks];
				m_max = new float[peaks];
				samplesPerPeak = 1;
				packetOffset = offsetStart;
			}
			else
			{
				m_min = new float[peaks];
				m_max = new float[peaks];
				// Bucket size is ceil(length/peaks). Example: 1000 samples and 300 peaks give 4
				// samples per peak, so the last buckets run past the end.
				samplesPerPeak = (uint)Math.Ceiling((float)(signals[0].Length )/ peaks);

				if ( offsetStart != 0 || offsetEnd != signals[0].Length)
				{
					samplesPerPeak = (uint)Math.Ceiling((float)(offsetEnd - offsetStart) / numPeaks);
					// Start is snapped down to a multiple of the bucket size, and the adjusted
					// range is written back. Example: start 1030 with 25 samples per peak becomes
					// 1025.
					packetOffset = offsetStart / samplesPerPeak * samplesPerPeak;
					offsetStart = packetOffset;
					offsetEnd = offsetStart + samplesPerPeak * numPeaks;
					if (offsetEnd > signals[0].Length)
					{
						offsetEnd = signals[0].Length;
					}
				}
			}

			
			for (uint i = 0; i < peaks; i++)
			{
				// Min and max start at the opposite extremes so the first value read sets both.
				float min = float.MaxValue;
				float max = float.MinValue;

				float val = 0;

				for (uint j = 0; j < samplesPerPeak; j++)
				{
					foreach (Signal channel in signals)
					{
						// Past the end of a signal, val keeps the previous value read, so trailing
						// buckets repeat it instead of throwing.
						if (packetOffset < channel.Data.Length)
						{
							val = channel.Data[packetOffset];
						}

						if (val > max)
						{
							max = val;
						}

						if (val < min)
						{
							min = val;
						}
					}
					packetOffset++;
				}


				m_min[i] = min;
				m_max[i] = max;
			}

			return true;
		}
		#endregion
	}
}
