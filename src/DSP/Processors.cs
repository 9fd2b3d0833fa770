namespace cylerel.DSP
{
    /// <summary>
    /// Provides methods to perform various kinds of operations on sound buffers.
    /// These methods can be used to create tools such as normalizers, croppers, etc.
    /// </summary>
    public class Processors
    {
        /// <summary>
        /// Defines the behavior for normalization.
        /// </summary>
        public enum ChannelsMode
        {
            /// <summary>
            /// One gain for all channels, set by the loudest channel.
            /// </summary>
            Linked,
            /// <summary>
            /// A separate gain for each channel.
            /// </summary>
            Unlinked
        }

        /// <summary>
        /// Normalize a multi-channel sound buffer by RMS level.
        /// </summary>
        /// <param name="data">The data to be processed</param>
        /// <param name="channels">The number of channels of the data</param>
        /// <param name="mode">Linked or unlinked channels normalization</param>
        /// <param name="level">Normalization level in linear values</param>
        /// <returns>The normalized data</returns>
        public static float[] Normalize(float[] data,
                                        uint channels,
                                        ChannelsMode mode,
                                        float level)
        {
            if (data == null)
            {
                throw new System.Exception("The signal is null.");
            }

            // Frames per channel. Integer division drops trailing samples that do not fill a whole
            // frame, so they are absent from the result. A channels value of 0 throws
            // DivideByZeroException here.
            uint length = (uint)data.Length / channels;
            float[] channelRMS = new float[channels];

            float maxRMS = 0F;
            for (uint ch = 0; ch < channels; ch++)
            {
                float sumSqr = 0F;
                for (uint s = 0; s < length; s++)
                {
                    float val = data[s * channels + ch];
                    sumSqr += val * val;
                }
                // RMS over this channel's samples only, read at a stride of channels.
                channelRMS[ch] = (float)System.Math.Sqrt(sumSqr / length);
                if (channelRMS[ch] > maxRMS) maxRMS = channelRMS[ch];
            }

            // Default linked channels mode
            float[] normalized = new float[length * channels];
            // Linked mode uses one gain for every channel, so the balance between channels is kept
            // and the loudest channel lands at level. Example: RMS 0.1 and 0.05 with level 0.5
            // gives gain 5, so the channels end at 0.5 and 0.25.
            if (mode == ChannelsMode.Linked)
            {
                // A silent buffer has nothing to scale and keeps gain 1.
                float coefficient = maxRMS > 0 ? level / maxRMS : 1f;
                for (uint s = 0; s < length * channels; s++)
                {
                    normalized[s] = data[s] * coefficient;
                }
            }
            else
            {
                // Unlinked mode scales each channel on its own, so every channel ends with RMS
                // equal to level and the original balance is not kept; a silent channel keeps
                // gain 1.
                for (uint ch = 0; ch < channels; ch++)
                {
                    float coefficient = channelRMS[ch] > 0 ? level / channelRMS[ch] : 1f;
                    for (uint s = 0; s < length; s++)
                    {
                        normalized[s * channels + ch] = data[s * channels + ch] * coefficient;
                    }
                }
            }

            return normalized;
        }

        /// <summary>
        /// Defines the behavior for cropping.
        /// </summary>
        public enum CroppingMode
        {
            /// <summary>
            /// Trim cropLeft and cropRight seconds from the two ends.
            /// </summary>
            RemoveFixedAmounts,
            /// <summary>
            /// Trim the excess over maxDuration, half from each end; cropLeft and cropRight are
            /// overwritten.
            /// </summary>
            EnsureGivenDuration
        }

        /// <summary>
        /// Remove sections from the beginning and the end of a signal.
        /// The goal of the process is to ensure a minimal duration,
        /// a specific duration and/or to remove X ms at the beginning and X ms at the end of the signal.
        /// The mode defines the processing algorithm.
        /// </summary>
        /// <param name="signal">The signal to process</param>
        /// <param name="mode">Define the processing algorithm</param>
        /// <param name="cropLeft">Amount to crop at the beginning of the signal</param>
        /// <param name="cropRight">Amount to crop at the end of the signal</param>
        /// <param name="maxDuration">Maximum duration of the signal</param>
        /// <returns>The cropped signal</returns>
        public static Signal Crop(Signal signal,
                                  CroppingMode mode,
                                  float cropLeft,
                                  float cropRight,
                                  float maxDuration)
        {
            if (signal == null)
            {
                throw new System.Exception("The signal is null.");
            }

            float originalDuration = signal.Data.Length / signal.SampleRate;

            // Equality passes and crops nothing, while RemoveFixedAmounts requires the signal to
            // be strictly longer than both amounts together.
            if (mode == CroppingMode.EnsureGivenDuration && maxDuration > originalDuration)
            {
                throw new System.Exception("The new duration must be shorter than the signal's original duration.");
            }
            else if (mode == CroppingMode.RemoveFixedAmounts && originalDuration <= cropLeft + cropRight)
            {
                throw new System.Exception("The signal is shorter than the total duration to remove.");
            }

            if (mode == CroppingMode.EnsureGivenDuration)
            {
                // Split the excess evenly. Example: 10 s trimmed to 8 s removes 1 s at each end,
                // which is 48000 samples per side at 48 kHz.
                cropLeft = (originalDuration - maxDuration) / 2;
                cropRight = cropLeft;
            }

            // Casting to int truncates, so fractional sample counts round down and slightly less
            // than requested may be removed.
            int crop = (int)(cropLeft * signal.SampleRate);
            int cropEnd = (int)(cropRight * signal.SampleRate);
            int croppedLength = (int)(signal.Length - crop - cropEnd);
            float[] croppedData = new float[croppedLength];

            for (uint s = 0; s < croppedLength; s++)
            {
                // The source index is offset by the leading crop; the trailing cropEnd samples are
                // never copied.
                croppedData[s] = signal.Data[crop + s];
            }

            return new Signal(croppedData, signal.SampleRate);
        }

        /// <summary>
        /// Remove sections from the beginning and the end of a multi-channel sound buffer.
        /// </summary>
        /// <param name="data">The data to process</param>
        /// <param name="channels">The number of channels of the data</param>
        /// <param name="sampleRate">The sample rate of the data in Hz</param>
        /// <param name="mode">Defines the processing algorithm</param>
        /// <param name="cropLeft">Amount to crop at the beginning of the data</param>
        /// <param name="cropRight">Amount to crop at the end of the data</param>
        /// <param name="maxDuration">Maximum duration of the data</param>
        /// <returns>The cropped data</returns>
        public static float[] Crop(float[] data,
                                   uint channels,
                                   float sampleRate,
                                   CroppingMode mode,
                                   float cropLeft,
                                   float cropRight,
                                   float maxDuration)
        {
            if (data == null)
            {
                throw new System.Exception("The signal is null.");
            }

            // Set up variables
            uint frames = (uint)data.Length / channels;
            // Durations are measured in frames, so per channel rather than over the total sample
            // count.
            float originalDuration = frames / sampleRate;

            // Test if duration must be shorter than original
            if (mode == CroppingMode.EnsureGivenDuration && maxDuration > originalDuration)
            {
                throw new System.Exception("The new duration must be shorter than the signal's original duration.");
            }
            else if (mode == CroppingMode.RemoveFixedAmounts && originalDuration <= cropLeft + cropRight)
            {
                throw new System.Exception("The signal is shorter than the total duration to remove.");
            }

            // Define cropping amounts
            if (mode == CroppingMode.EnsureGivenDuration)
            {
                cropLeft = (originalDuration - maxDuration) / 2;
                cropRight = cropLeft;
            }
            // Amounts are in frames; each removed frame drops one sample from every channel.
            int crop = (int)(cropLeft * sampleRate);
            int cropEnd = (int)(cropRight * sampleRate);
            int croppedFrames = (int)(frames - crop - cropEnd);
            float[] croppedData = new float[croppedFrames * channels];

            // Iterate over all channels
            for (uint s = 0; s < croppedFrames; s++)
            {
                for (uint ch = 0; ch < channels; ch++)
                {
                    // Frames are copied whole, keeping the interleaved channel order.
                    croppedData[s * channels + ch] = data[(crop + s) * channels + ch];
                }
            }

            return croppedData;
        }

        /// <summary>
        /// Defines the shape of fade curves
        /// </summary>
        public enum LevelCurve
        {
            /// <summary>
            /// Gain equals the position rate.
            /// </summary>
            Linear,
            /// <summary>
            /// Gain is e^(4(rate-1)), rising from about 0.018 at rate 0 to 1 at rate 1.
            /// </summary>
            Exponential,
            /// <summary>
            /// Gain is sin(pi/2 * rate), rising fast at first and flattening toward 1.
            /// </summary>
            HalfSine
        }

        /// <summary>
        /// Applies fade-in and fade-out effects to a signal.
        /// </summary>
        /// <param name="signal">The signal to process</param>
        /// <param name="durationIn">The fade-in duration in seconds</param>
        /// <param name="durationOut">The fade-out duration in seconds</param>
        /// <param name="curveIn">The shape of the fade-in curve</param>
        /// <param name="curveOut">The shape of the fade-out curve</param>
        /// <returns>The processed signal</returns>
        public static Signal Fade(Signal signal,
                                  float durationIn,
                                  float durationOut,
                                  LevelCurve curveIn,
                                  LevelCurve curveOut)
        {
            if (signal == null)
            {
                throw new System.Exception("The signal is null.");
            }
            if (durationIn < 0f || durationOut < 0f)
            {
                throw new System.Exception("Durations must be greater or equal to 0.");
            }

            float originalDuration = signal.Data.Length / signal.SampleRate;

            // A fade as long as the whole signal is accepted. The two fades are not checked
            // against each other; where they overlap, a sample gets both gains multiplied
            // together.
            if (durationIn > originalDuration || durationOut > originalDuration)
            {
                throw new System.Exception("Fade-in/out durations must be shorter than the duration of the signal.");
            }

            Signal res = new Signal(signal);
            // Fade lengths in samples, truncated. Example: 0.01 s at 44100 Hz gives 441 samples.
            uint lengthIn = (uint)(durationIn * signal.SampleRate);
            uint lengthOut = (uint)(durationOut * signal.SampleRate);

            // Apply fade-in
            for (uint s = 0; s < lengthIn; s++)
            {
                // rate runs from 0 at the first sample to exactly 1 at the last faded sample; a
                // one-sample fade gets rate 0.
                float rate = (float)s / System.Math.Max(lengthIn - 1, 1);
                switch (curveIn)
                {
                    case LevelCurve.Linear:
                        res.Data[s] *= rate;
                        break;
                    case LevelCurve.Exponential:
                        res.Data[s] *= (float)(System.Math.Exp(4f * rate) / System.Math.Exp(4));
                        break;
                    case LevelCurve.HalfSine:
                        res.Data[s] *= (float)System.Math.Sin(System.Math.PI / 2 * rate);
                        break;
                }
            }

            // Apply fade-out
            for (uint s = 0; s < lengthOut; s++)
            {
                float rate = (float)s / System.Math.Max(lengthOut - 1, 1);
                // Counts back from the last sample, so the final sample gets rate 0 and the gain
                // rises toward the interior; the same curves thus mirror into a fade-out.
                uint index = signal.Length - 1 - s;
                switch (curveOut)
                {
                    case LevelCurve.Linear:
                        res.Data[index] *= rate;
                        break;
                    case LevelCurve.Exponential:
                        res.Data[index] *= (float)(System.Math.Exp(4f * rate) / System.Math.Exp(4));
                        break;
                    case LevelCurve.HalfSine:
                        res.Data[index] *= (float)System.Math.Sin(System.Math.PI / 2 * rate);
                        break;
                }
            }

            return res;
        }

        /// <summary>
        /// Applies fade-in and fade-out effects to a multi-channel sound buffer.
        /// </summary>
        /// <param name="data">The data to process</param>
        /// <param name="channels">The number of channels of the data</param>
        /// <param name="sampleRate">The sample rate of the data in Hz</param>
        /// <param name="durationIn">The fade-in duration in seconds</param>
        /// <param name="durationOut">The fade-out duration in seconds</param>
        /// <param name="curveIn">The shape of the fade-in curve</param>
        /// <param name="curveOut">The shape of the fade-out curve</param>
        /// <returns>The processed data</returns>
        public static float[] Fade(float[] data,
                                   uint channels,
                                   float sampleRate,
                                   float durationIn,
                                   float durationOut,
                                   LevelCurve curveIn,
                                   LevelCurve curveOut)
        {
            if (data == null)
            {
                throw new System.Exception("The signal is null.");
            }
            if (durationIn < 0f || durationOut < 0f)
            {
                throw new System.Exception("Durations must be greater or equal to 0.");
            }

            uint frames = (uint)data.Length / channels;
            float originalDuration = frames / sampleRate;

            if (durationIn > originalDuration || durationOut > originalDuration)
            {
                throw new System.Exception("Fade-in/out durations must be shorter than the duration of the signal.");
            }

            float[] res = new float[data.Length];
            // Work on a copy so the caller's buffer is left unchanged.
            System.Array.Copy(data, res, data.Length);
            uint lengthIn = (uint)(durationIn * sampleRate);
            uint lengthOut = (uint)(durationOut * sampleRate);

            // Fade-in
            for (uint s = 0; s < lengthIn; s++)
            {
                // One gain per frame, applied to every channel of that frame so the channels fade
                // together.
                float rate = (float)s / System.Math.Max(lengthIn - 1, 1);
                switch (curveIn)
                {
                    case LevelCurve.Linear:
                        for (uint ch = 0; ch < channels; ch++)
                        {
                            res[s * channels + ch] *= rate;
                        }
                        break;
                    case LevelCurve.Exponential:
                        for (uint ch = 0; ch < channels; ch++)
                        {
                            res[s * channels + ch] *= (float)(System.Math.Exp(4f * rate) / System.Math.Exp(4));
                        }
                        break;
                    case LevelCurve.HalfSine:
                        for (uint ch = 0; ch < channels; ch++)
                        {
                            res[s * channels + ch] *= (float)System.Math.Sin(System.Math.PI / 2 * rate);
                        }
                        break;
                }
            }

            // Fade-out
            for (uint s = 0; s < lengthOut; s++)
            {
                float rate = (float)s / System.Math.Max(lengthOut - 1, 1);
                // Frame index counted back from the last frame.
                uint index = frames - 1 - s;
                switch (curveOut)
                {
                    case LevelCurve.Linear:
                        for (uint ch = 0; ch < channels; ch++)
                        {
                            res[index * channels + ch] *= rate;
                        }
                        break;
                    case LevelCurve.Exponential:
                        for (uint ch = 0; ch < channels; ch++)
                        {
                            res[index * channels + ch] *= (float)(System.Math.Exp(4f * rate) / System.Math.Exp(4));
                        }
                        break;
                    case LevelCurve.HalfSine:
                        for (uint ch = 0; ch < channels; ch++)
                        {
                            res[index * channels + ch] *= (float)System.Math.Sin(System.Math.PI / 2 * rate);
                        }
                        break;
                }
            }

            return res;
        }

        /// <summary>
        /// Defines the behavior for padding.
        /// </summary>
        public enum PaddingMode
        {
            /// <summary>
            /// Pad so the result reaches minDuration, half at each end; padLeft and padRight are
            /// overwritten.
            /// </summary>
            EnforceMinDuration,
            /// <summary>
            /// Add padLeft and padRight seconds of silence.
            /// </summary>
            AddFixedSilence
        }

        /// <summary>
        /// Add silence at the beginning and the end of a signal.
        /// The goal of the process is to ensure a minimum signal duration or
        /// to add a certain amount of silence (ex: 10 ms) at the beginning and then the end of the signal.
        /// The mode specifies which algorithm to use.
        /// </summary>
        /// <param name="signal">The signal to process</param>
        /// <param name="mode">Defines the processing algorithm</param>
        /// <param name="minDuration">Minimum duration</param>
        /// <param name="padLeft">Amount of silence to add at the beginning of the signal</param>
        /// <param name="padRight">Amount of silence to add at the end of the signal</param>
        /// <returns>The padded signal</returns>
        public static Signal PadWithSilence(Signal signal,
                                           PaddingMode mode,
                                           float minDuration,
                                           float padLeft,
                                           float padRight)
        {
            if (signal == null)
            {
                throw new System.Exception("The signal is null.");
            }

            float originalDuration = signal.Data.Length / signal.SampleRate;

            // Equality passes and pads nothing.
            if (mode == PaddingMode.EnforceMinDuration && minDuration < originalDuration)
            {
                throw new System.Exception("The new duration must be longer than the signal's original duration.");
            }
            // Checked before EnforceMinDuration overwrites them, so these must be non-negative in
            // either mode.
            if (padLeft < 0 || padRight < 0)
            {
                throw new System.Exception("padLeft and padRight must be positive.");
            }

            if (mode == PaddingMode.EnforceMinDuration)
            {
                // Example: 2 s raised to 3 s pads 0.5 s at each end.
                padLeft = (minDuration - originalDuration) / 2;
                padRight = padLeft;
            }

            uint padLeftSamples = (uint)(padLeft * signal.SampleRate);
            uint padRightSamples = (uint)(padRight * signal.SampleRate);
            // New float arrays are zero-filled, so the padding is silence without explicit writes;
            // only the original samples are copied, shifted right by padLeftSamples.
            float[] paddedData = new float[signal.Length + padLeftSamples + padRightSamples];
            for (int s = 0; s < signal.Data.Length; s++)
            {
                paddedData[s + padLeftSamples] = signal.Data[s];
            }

            return new Signal(paddedData, signal.SampleRate);
        }

        /// <summary>
        /// Add silence at the beginning and the end of a multi-channel sound buffer.
        /// </summary>
        /// <param name="data">The data to process</param>
        /// <param name="channels">The number of channels of the data</param>
        /// <param name="sampleRate">The sample rate of the data in Hz</param>
        /// <param name="mode">Defines the processing algorithm</param>
        /// <param name="minDuration">Minimum duration</param>
        /// <param name="padLeft">Amount of silence to add at the beginning of the data</param>
        /// <param name="padRight">Amount of silence to add at the end of the data</param>
        /// <returns>The padded data</returns>
        public static float[] PadWithSilence(float[] data,
                                             uint channels,
                                             float sampleRate,
                                             PaddingMode mode,
                                             float minDuration,
                                             float padLeft,
                                             float padRight)
        {
            if (data == null)
            {
                throw new System.Exception("The signal is null.");
            }

            // Set up variables
            uint frames = (uint)data.Length / channels;
            float originalDuration = frames / sampleRate;

            // Test if duration must be longer than original
            if (mode == PaddingMode.EnforceMinDuration && minDuration < originalDuration)
            {
                throw new System.Exception("The new duration must be longer than the signal's original duration.");
            }
            if (padLeft < 0 || padRight < 0)
            {
                throw new System.Exception("padLeft and padRight must be positive.");
            }

            // Convert pad amounts to samples
            if (mode == PaddingMode.EnforceMinDuration)
            {
                padLeft = (minDuration - originalDuration) / 2;
                padRight = padLeft;
            }
            // Pad amounts are in frames; each padded frame adds one zero per channel.
            uint padLeftSamples = (uint)(padLeft * sampleRate);
            uint padRightSamples = (uint)(padRight * sampleRate);

            // Iterate over all channels
            float[] paddedData = new float[(frames + padLeftSamples + padRightSamples) * channels];
            for (uint s = 0; s < frames; s++)
            {
                for (uint ch = 0; ch < channels; ch++)
                {
                    paddedData[(s + padLeftSamples) * channels + ch] = data[s * channels + ch];
                }
            }

            return paddedData;
        }

        /// <summary>
        /// Remove sections from a signal which are quieter than a specified threshold.
        /// </summary>
        /// <param name="signal">The signal to process</param>
        /// <param name="threshold">The threshold under which parts should be removed (in [0 ; -96] dB)</param>
        /// <param name="minDuration">Minimum duration to trigger removal in seconds</param>
        /// <param name="analysisWindowDuration">The duration of the windows in seconds used to calculate the levels</param>
        /// <returns>The processed sound buffer</returns>
        public static Signal RemoveQuietParts(Signal signal,
                                              float threshold,
                                              float minDuration,
                                              float analysisWindowDuration)
        {
            if (signal == null)
            {
                throw new System.Exception("The signal is null.");
            }
            // Accepts -96 to 0 dB inclusive.
            if (threshold > 0f || threshold < -96f)
            {
                throw new System.Exception("The threshold must be in the range 0 to -96 dB.");
            }
            if (analysisWindowDuration < 1E-3)
            {
                throw new System.Exception("The analysis window should be at least 1 ms long.");
            }

            // Half the analysis window in samples. The window for sample s spans s-margin to
            // s+margin, clipped at the buffer edges. Example: 10 ms at 48000 Hz gives margin 240,
            // a window of 481 samples away from the edges.
            int margin = ((int)(analysisWindowDuration * signal.SampleRate)) / 2;
            // markers doubles as the keep map: 0 means drop the sample, any non-zero value means
            // keep it.
            float[] markers = new float[signal.Data.Length];
            float previousSumSqr = 0f;
            uint windowLength = 0;

            // Sample loop
            // We also use this loop to remove sample being to remove since the beginning
            // This means that below the threshold crossing can overlap between loops
            float val = 0f;
            uint minSamples = (uint)(minDuration * signal.SampleRate);
            int cutBegin = 0;
            int newLength = signal.Data.Length;
            for (int s = 0; s < markers.Length; s++)
            {
                int start = s - margin;
                int end = s + margin;

                // Compute power of current window
                float sumSqr = 0f;
                // The first window is summed in full; later windows update the running sum by one
                // sample at each side instead of summing again.
                if (s == 0)
                {
                    for (int w = 0; w <= end && w < signal.Data.Length; w++)
                    {
                        val = signal.Data[w];
                        sumSqr += val * val;
                        windowLength++;
                    }
                }
                else
                {
                    // Slide the window: remove the sample leaving on the left and add the one
                    // entering on the right, only while those edges lie inside the buffer.
                    // windowLength tracks how many samples the clipped window holds.
                    sumSqr = previousSumSqr;
                    if (start > 0)
                    {
                        val = signal.Data[start - 1];
                        sumSqr -= val * val;
                        windowLength--;
                    }
                    if (end < signal.Data.Length)
                    {
                        val = signal.Data[end];
                        sumSqr += val * val;
                        windowLength++;
                    }
                }

                // Compute blocks to remove
                markers[s] = (float)System.Math.Sqrt(sumSqr / windowLength);
                previousSumSqr = sumSqr;
                // Digital silence has an RMS of exactly 0, which LinearToDB reads as -96 dB: where
                // that is not below the threshold the sample is kept, so its marker must not be 0.
                if (markers[s] == 0f && Converter.LinearToDB(0f) >= threshold) markers[s] = 1f;
                // The level is the RMS of a centred window, so samples within about margin of a
                // loud passage are usually kept, leaving a short lead-in and tail around sound.
                if (Converter.LinearToDB(markers[s]) < threshold)
                {
                    markers[s] = 0f;
                    // Only the first quiet sample of a run sets cutBegin, because only there is
                    // the previous marker non-zero.
                    if (s == 0 || markers[s - 1] != 0f)
                    {
                        cutBegin = s;
                    }
                }
                else if (s != 0 && markers[s - 1] == 0f)
                {
                    // A loud sample closes the quiet run from cutBegin to s-1. Runs of at least
                    // minSamples are dropped and counted off newLength; shorter runs are set back
                    // to 1 so they are kept.
                    if (s - cutBegin >= minSamples)
                    {
                        newLength -= s - cutBegin;
                    }
                    else
                    {
                        for (int m = cutBegin; m < s; m++)
                        {
                            markers[m] = 1f;
                        }
                    }
                }
            }
            // Handle cut at the very end
            if (markers[signal.Data.Length - 1] == 0f)
            {
                // A quiet run that reaches the end is never closed inside the loop, so it is
                // measured against minSamples here.
                if (signal.Data.Length - cutBegin >= minSamples)
                {
                    newLength -= signal.Data.Length - cutBegin;
                }
                else
                {
                    for (int m = cutBegin; m < signal.Data.Length; m++)
                    {
                        markers[m] = 1f;
                    }
                }
            }

            // Create new signal
            float[] trimmedData = new float[newLength];
            int index = 0;
            // newLength must equal the count of non-zero markers for trimmedData to be filled
            // exactly.
            for (int s = 0; s < markers.Length; s++)
            {
                if (markers[s] != 0f)
                {
                    trimmedData[index++] = signal.Data[s];
                }
            }

            return new Signal(trimmedData, signal.SampleRate);
        }

        /// <summary>
        /// Remove sections from a multi-channel sound buffer which are quieter than a specified threshold.
        /// </summary>
        /// <param name="data">The data to process</param>
        /// <param name="channels">The number of channels of the data</param>
        /// <param name="sampleRate">The sample rate of the data in Hz</param>
        /// <param name="threshold">The threshold under which parts should be removed (in [0 ; -96] dB)</param>
        /// <param name="minDuration">Minimum duration to trigger removal in seconds</param>
        /// <param name="analysisWindowDuration">The duration of the windows in seconds used to calculate the levels</param>
        /// <returns>The processed sound buffer</returns>
        public static float[] RemoveQuietParts(float[] data,
                                              uint channels,
                                              float sampleRate,
                                              float threshold,
                                              float minDuration,
                                              float analysisWindowDuration)
        {
            if (data == null)
            {
                throw new System.Exception("The signal is null.");
            }
            if (threshold > 0f || threshold < -96f)
            {
                throw new System.Exception("The threshold must be in the range 0 to -96 dB.");
            }
            if (analysisWindowDuration < 1E-3)
            {
                throw new System.Exception("The analysis window should be at least 1 ms long.");
            }

            int margin = ((int)(analysisWindowDuration * sampleRate)) / 2;
            // Frame count; markers hold one entry per frame, so a frame is kept or dropped across
            // all channels together.
            uint frames = (uint)(data.Length / channels);
            float[] markers = new float[frames];
            float previousSumSqr = 0f;
            uint windowLength = 0;

            // Sample loop
            // We also use this loop to remove sample being to remove since the beginning
            // This means that below the threshold crossing can overlap between loops
            float val = 0f;
            uint minSamples = (uint)(minDuration * sampleRate);
            int cutBegin = 0;
            int newFrames = (int)frames;
            for (int s = 0; s < markers.Length; s++)
            {
                int start = s - margin;
                int end = s + margin;

                // Compute window power
                float sumSqr = 0f;
                if (s == 0)
                {
                    for (int w = 0; w <= end && w < frames; w++)
                    {
                        // The window sums every channel, and windowLength counts samples, not
                        // frames, so the level is the RMS over all channels combined.
                        for (int ch = 0; ch < channels; ch++)
                        {
                            val = data[w * channels + ch];
                            sumSqr += val * val;
                            windowLength++;
                        }
                    }
                }
                else
                {
                    sumSqr = previousSumSqr;
                    if (start > 0)
                    {
                        for (int ch = 0; ch < channels; ch++)
                        {
                            val = data[(start - 1) * channels + ch];
                            sumSqr -= val * val;
                            windowLength--;
                        }
                    }
                    if (end < frames)
                    {
                        for (int ch = 0; ch < channels; ch++)
                        {
                            val = data[end * channels + ch];
                            sumSqr += val * val;
                            windowLength++;
                        }
                    }
                }

                // Compute blocks to be removed
                markers[s] = (float)System.Math.Sqrt(sumSqr / windowLength);
                previousSumSqr = sumSqr;
                // Digital silence has an RMS of exactly 0, which LinearToDB reads as -96 dB: where
                // that is not below the threshold the sample is kept, so its marker must not be 0.
                if (markers[s] == 0f && Converter.LinearToDB(0f) >= threshold) markers[s] = 1f;
                if (Converter.LinearToDB(markers[s]) < threshold)
                {
                    markers[s] = 0f;
                    if (s == 0 || markers[s - 1] != 0f)
                    {
                        cutBegin = s;
                    }
                }
                else if (s != 0 && markers[s - 1] == 0f)
                {
                    if (s - cutBegin >= minSamples)
                    {
                        // The output holds newFrames * channels samples.
                        newFrames -= s - cutBegin;
                    }
                    else
                    {
                        for (int m = cutBegin; m < s; m++)
                        {
                            markers[m] = 1f;
                        }
                    }
                }
            }
            // Handle cut at the very end
            if (markers[frames - 1] == 0f)
            {
                if (frames - cutBegin >= minSamples)
                {
                    newFrames -= (int)(frames - cutBegin);
                }
                else
                {
                    for (int m = cutBegin; m < frames; m++)
                    {
                        markers[m] = 1f;
                    }
                }
            }

            // Create new sound buffer
            float[] trimmedData = new float[newFrames * channels];
            int index = 0;
            for (int s = 0; s < markers.Length; s++)
            {
                if (markers[s] != 0f)
                {
                    for (int ch = 0; ch < channels; ch++)
                    {
                        // Kept frames are copied whole, preserving the channel interleave.
                        trimmedData[index++] = data[s * channels + ch];
                    }
                }
            }

            return trimmedData;
        }
    }
}
