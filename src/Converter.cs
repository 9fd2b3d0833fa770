using System;

namespace cylerel
{
	/// <summary>
	/// Definition of different frequency scales.
	/// </summary>
	/// <remarks>Several references used to obtain formulas used in this class:
	/// http://www.fon.hum.uva.nl/praat/manual/ExcitationPatterns_and_LoudnessPatterns.html</remarks>
	public sealed class Converter
	{
		/// <summary>
		/// All members are static, so the private constructor keeps callers from creating
		/// instances.
		/// </summary>
		private Converter() {}

		/// <summary>
		/// Convert mel scale frequency to Hertz.
		/// </summary>
		/// <param name="mel">Mel value to convert.</param>
		/// <returns>Frequency in Hertz.</returns>
		public static float MelToHertz(float mel)
		{
			// Inverse of HertzToMel. Example: 1125*ln(2) ≈ 779.8 mel gives (2-1)/0.0016 = 625 Hz.
			return (float)((Math.Exp(mel/1125.0)-1.0f))/0.0016f;
		}

		/// <summary>
		/// Convert from Hertz to Mel scale.
		/// </summary>
		/// <param name="hertz">Frequency in hertz.</param>
		/// <returns>Mel scale frequency.</returns>
		public static float HertzToMel(float hertz)
		{
			// 0 Hz maps to 0 mel, and 625 Hz maps to 1125*ln 2 ≈ 780 mel. At -625 Hz and below,
			// the log argument is no longer positive, so no finite result comes back.
			return 1125.0f*(float)Math.Log(0.0016*hertz+1);
		}

		/// <summary>
		/// Convert from bark to Hertz.
		/// </summary>
		/// <param name="bark">Bark value to convert.</param>
		/// <returns>Frequency in Hertz.</returns>
		public static float BarkToHertz(float bark)
		{
			// Inverse of HertzToBark. Example: 7 bark gives 650*sinh(1) ≈ 764 Hz.
			return 650*(float)Math.Sinh(bark/7.0);
		}

		/// <summary>
		/// Convert from hertz to bark.
		/// </summary>
		/// <param name="hertz">Frequency in Hertz.</param>
		/// <returns>Bark value.</returns>
		public static float HertzToBark(float hertz)
		{			
			// This is asinh(x) written as ln(x + sqrt(x*x + 1)), so bark = 7*asinh(Hz/650).
			// Example: 650 Hz gives 7*ln(1 + 1.414) ≈ 6.17 bark.
			float ratio = hertz/650.0f;
			return 7.0f*(float)Math.Log(ratio+Math.Sqrt(ratio*ratio+1.0));
		}
        
        /// <summary>
        /// Convert from hertz to ERB scale.
        /// </summary>
        /// <param name="hertz">Frequency in Hertz.</param>
        /// <returns>Frequency value in ERB.</returns>
        public static float Hertz2ERB(float hertz)
        {
            // Example: 229 Hz gives 21.4*log10(2) ≈ 6.44 ERB. Frequencies at or below -229 Hz give
            // no finite result.
            return 21.4f * (float)Math.Log10(1.0 + hertz / 229.0);
        }

		/// <summary>
		/// Convert from ERB to hertz.
		/// </summary>
		/// <param name="erb">ERB value to be converted.</param>
		/// <returns>Frequency in Hertz.</returns>
        public static float ERBToHertz(float erb)
        {
            // Inverse of Hertz2ERB, so 6.44 ERB gives back about 229 Hz.
            return (float)(Math.Pow(10.0, erb / 21.4) - 1.0) * 229.0f;

        }

		/// <summary>
		/// Convert from ratio to cents.
		/// </summary>
		/// <param name="ratio">Ratio value to convert.</param>
		/// <returns>Cents.</returns>
		public static int RatioToCents(float ratio)
		{
			// 3986.3137 is 1200/log10(2), so a ratio of 2 gives 1200 cents. Rounds to the nearest
			// cent, so 1.5 (701.96 cents) gives 702.
			return (int)Math.Round(3986.313714*Math.Log10(ratio));
		}

		/// <summary>
		/// Convert from cents to ratio.
		/// </summary>
		/// <param name="cents">Cents value to convert.</param>
		/// <returns>Ratio.</returns>
		public static float CentsToRatio(int cents)
		{
			// Inverse of RatioToCents, computed as 10^(cents/3986.3). Example: 1200 cents gives a
			// ratio of about 2.
			return (float)Math.Exp((cents/3986.313417)*Math.Log(10));
		}

		/// <summary>
		/// Convert from MIDI note to Hertz.
		/// </summary>
		/// <param name="note">MIDI note.</param>
		/// <returns>Frequency in Hertz.</returns>
		public static float MidiToHertz(int note)
		{
            // Each semitone multiplies the frequency by 2^(1/12), and note 0 is 8.1758 Hz.
            // Example: note 69 gives 8.1758*2^(69/12) ≈ 440 Hz.
            double semitoneRatio = Math.Pow(2, 1.0 / 12.0);
            return 8.1757989156f * (float)Math.Pow(semitoneRatio, note);
		}

        /// <summary>
        /// Convert from frequency to MIDI number.
        /// </summary>
        /// <param name="freq">Note frequency.</param>
        /// <returns>MIDI note number</returns>
        public static int HertzToMidi(float freq)
        {
            float base_freq = 8.175798915644f;

            // 1.05946309436 is 2^(1/12), so this counts semitones above 8.1758 Hz. Example: 440 Hz
            // gives 69.0.
            float number = (float)(Math.Log((double)freq / base_freq) / (Math.Log(1.05946309436)));

            // Adding 0.5 and then truncating rounds to the nearest note for positive values. Below
            // note 0, truncation goes toward zero instead.
            return (int)(number + 0.5f);
        }

        /// <summary>
        /// Convert from dB SPL to sone.
        /// </summary>
        /// <param name="dBSPL">dB SPL value.</param>
        /// <returns>Sones.</returns>
        public static float DBSPLToSone(float dBSPL)
        {
            // Both branches give 1 sone at 40 dB SPL. Above that, every 10 dB doubles the value,
            // so 60 dB gives 4 sones. Below it, (dB/40)^2.642 applies, so 20 dB gives about 0.16.
            // Negative dB SPL gives NaN from Math.Pow.
            if (dBSPL >= 40.0f)
                return (float)Math.Pow(2.0, (dBSPL - 40.0) / 10.0);
            else
                return (float)Math.Pow((dBSPL / 40.0f), 2.642);
        }

        /// <summary>
        /// Convert sones to dBA.
        /// </summary>
        /// <param name="sones">Value in sones.</param>
        /// <returns>dBA value.</returns>
        public static float SoneTodBA(float sones)
        {
            // 1 sone gives 28 dBA, and each doubling of sones adds 33.22*log10(2) ≈ 10 dB. Zero
            // sones gives negative infinity.
            return 33.22f * (float)Math.Log10(sones) + 28;
        }

        /// <summary>
        /// Convert from dB value to linear value.
        /// </summary>
        /// <param name="dB">dB value.</param>
        /// <returns>Linear value in ranges (0,1)</returns>
        public static float DBToLinear(float dB)
        {
            // -96 dB and below count as silence and return exactly 0, the same floor LinearToDB
            // returns.
            if (dB <= -96.0f)
                return 0.0f;
            // Multiplying by 0.05 is dividing by 20. Example: -6 dB gives about 0.501 and 0 dB
            // gives 1; positive dB give values above 1.
            return (float)Math.Pow(10.0f, (dB * 0.05f));
        }

        /// <summary>
        /// Convert from linear value to dB value.
        /// </summary>
        /// <param name="linear">Linear value.</param>
        /// <returns>Value in dB ( with respect to -96 dB).</returns>
        public static float LinearToDB(float linear)
        { 
            // Zero and negative values have no logarithm, so they return the -96 dB floor.
            // Example: 0.5 gives about -6.02 dB.
            if (linear > 0.0f)
                return (float)(20.0 * Math.Log10(linear));
            else
                return -96.0f;
        }

        /// <summary>
        /// Merges multiple channels into a single mono signal.
        /// </summary>
        /// <param name="data">Multi-channel interlieved data.</param>
        /// <param name="channels">Number of channels.</param>
        /// <returns>Mono signal data.</returns>
        public static float[] MultiChannelToMono(float[] data, int channels)
        {
            // Trailing samples that don't fill a whole frame are dropped. A channel count of 0
            // throws DivideByZeroException.
            int monoDataLength = data.Length/channels;

            float[] monoData = new float[monoDataLength];
            for (int i = 0; i < monoDataLength; i++)
            {
                monoData[i] = 0.0f;
                for (int j = 0; j < channels; j++)
                {
                    // Channels are summed, not averaged; the peak normalisation below sets the
                    // final scale.
                    monoData[i] += data[i * channels + j];
                }
            }

			float max = 0.0f;
			for(int i=0; i<monoData.Length; i++)
			{
				if(Math.Abs(monoData[i])>max)
				{
					max = Math.Abs(monoData[i]);
				}
			}
			// An all-zero mix is returned as is. Otherwise the largest absolute sample becomes 1,
			// so summed frames 0.5 and -2 become 0.25 and -1.
			if(max!=0.0f)
			{
				for(int i=0; i<monoData.Length; i++)
				{
					monoData[i]/=max;
				}
			}

            return monoData;
        }

        /*
         * Interleaves the channel buffers into a single buffer.
         */
        public static float[] Interleave(System.Collections.Generic.List<float[]> channels)
        {
            if (channels == null)
            {
                throw new Exception("The array of channels is null.");
            }

            // Every channel length is compared against channels[0], which serves as the reference.
            for (int i = 1; i < channels.Count; i++)
            {
                if (channels[i] == null)
                {
                    throw new Exception("At least one the channels is null.");
                }
                if (channels[i].Length != channels[0].Length)
                {
                    throw new Exception("All the channels don't have the same size.");
                }
            }

            uint dataLength = (uint)(channels[0].Length);
            uint numChannels = (uint)channels.Count;
            float[] data = new float[dataLength * numChannels];

            for (int i = 0; i < dataLength; i++)
            {
                for (int j = 0; j < numChannels; j++)
                {
                    // Output is frame-major: sample i of channel j goes to i*numChannels + j. With
                    // 2 channels this gives L0 R0 L1 R1.
                    data[i * numChannels + j] = channels[j][i];
                }
            }

            return data;
        }

        /*
         * Splits the interleaved buffer data into separate channel buffers.
         */
        public static System.Collections.Generic.List<float[]> Desinterleave(float[] data, uint numChannels)
        {
            // A numChannels of 0 throws DivideByZeroException at this check.
            if ((data.Length % numChannels) != 0)
                throw new Exception("The size of the data is not compatible with the number of channels.");

            uint length = (uint)(data.Length) / numChannels;
            System.Collections.Generic.List<float[]> channels = new System.Collections.Generic.List<float[]>();
            for (int j = 0; j < numChannels; j++)
            {
                channels.Add(new float[length]);
            }

            for (int i = 0; i < length; i++)
            {
                for (int j = 0; j < numChannels; j++)
                {
                    // Inverse of Interleave: element i*numChannels + j is sample i of channel j.
                    channels[j][i] = data[(uint)i*numChannels+j];
                }
            }

            return channels;
        }

        /// <summary>
        /// Returns N centre frequencies spaced evenly on an ERB-like scale, in increasing order.
        /// Example: N = 1 gives just highFreq.
        /// </summary>
        public static float[] GetERBFrequencies(float lowFreq, float highFreq, uint N)
        {
            // earQ*minBandwidth ≈ 228.8 Hz is the offset added before taking logarithms, which
            // makes the spacing uniform.
            float earQ = 9.26449f;
            float minBandwidth = 24.7f;

            float[] erbFrequencies = new float[N];

            for (uint i = 0; i < N; i++)
            {
                // Filling from the end sorts the result ascending. Index N-1 holds highFreq (i =
                // 0), and index 0 holds the step closest to lowFreq. It stays above lowFreq
                // because i never reaches N.
                int index = (int)(N - 1 - i);
                erbFrequencies[index] = -(earQ * minBandwidth) + (float)Math.Exp(i * (-Math.Log(highFreq + earQ * minBandwidth) + Math.Log(lowFreq + earQ * minBandwidth)) / N) * (highFreq + earQ * minBandwidth);
            }

            return erbFrequencies;
        }
	}
}
