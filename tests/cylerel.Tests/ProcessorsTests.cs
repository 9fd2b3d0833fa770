/*
 * Exercises the Processors routines in both forms. One form takes a Signal; the other takes an
 * interleaved buffer with a channel count and sample rate. Stereo turns a mono expectation into
 * the matching two-channel one, so each buffer result can be checked against its Signal
 * counterpart. Low sample rates such as 8 Hz make one sample stand for a round fraction of a
 * second, so durations map straight to sample counts. Assert.Throws<Exception> passes only for an
 * exception of exactly type Exception, not a subclass.
 */
using System;
using cylerel.DSP;
using Xunit;

namespace cylerel.Tests
{
    public class ProcessorsTests
    {
        /// <summary>
        /// At the 8 Hz rate it is used with, these 8 samples last 1 s and each sample is 0.125 s.
        /// </summary>
        private static readonly float[] Ramp = { 0, 1, 2, 3, 4, 5, 6, 7 };

        /// <summary>
        /// Two channels: the samples, then the same samples negated.
        /// </summary>
        private static float[] Stereo(float[] samples)
        {
            float[] data = new float[samples.Length * 2];
            for (int i = 0; i < samples.Length; i++)
            {
                data[2 * i] = samples[i];
                // Frame i occupies slots 2i and 2i + 1. Negating the second channel keeps the two
                // channels apart, so a routine that mixed them up would give different values.
                data[2 * i + 1] = -samples[i];
            }
            return data;
        }

        [Fact]
        public void Normalize_LinkedKeepsTheBalance_UnlinkedLevelsEachChannel()
        {
            float[] data = { 0.1f, 0.05f, -0.1f, -0.05f };

            // Channel 0 is {0.1, -0.1} and channel 1 is {0.05, -0.05}. Linked mode uses the common
            // peak 0.1, so both channels get gain 5 toward the 0.5 target. Unlinked mode gives
            // each channel its own gain, 5 and 10.
            float[] linked = Processors.Normalize(data, 2, Processors.ChannelsMode.Linked, 0.5f);
            float[] unlinked = Processors.Normalize(data, 2, Processors.ChannelsMode.Unlinked, 0.5f);

            Assert.Equal(new float[] { 0.5f, 0.25f, -0.5f, -0.25f }, linked, new ToleranceComparer(1e-6));
            Assert.Equal(new float[] { 0.5f, 0.5f, -0.5f, -0.5f }, unlinked, new ToleranceComparer(1e-6));
            // A silent channel stays silent.
            Assert.Equal(new float[] { 0.5f, 0, -0.5f, 0 }, Processors.Normalize(new float[] { 0.1f, 0, -0.1f, 0 }, 2, Processors.ChannelsMode.Unlinked, 0.5f), new ToleranceComparer(1e-6));
            Assert.Throws<Exception>(() => Processors.Normalize(null, 2, Processors.ChannelsMode.Linked, 0.5f));
        }

        [Fact]
        public void Crop_RemovesFixedAmountsOrTrimsToADuration()
        {
            Signal signal = new Signal(Ramp, 8);

            // At 8 Hz, removing 0.25 s takes 2 samples from the start and 0.5 s takes 4 from the
            // end, which leaves {2, 3}. Keeping 0.5 s keeps 4 samples, and the expected {2, 3, 4,
            // 5} drops 2 from each end.
            Assert.Equal(new float[] { 2, 3 }, Processors.Crop(signal, Processors.CroppingMode.RemoveFixedAmounts, 0.25f, 0.5f, 0).Data);
            Assert.Equal(new float[] { 2, 3, 4, 5 }, Processors.Crop(signal, Processors.CroppingMode.EnsureGivenDuration, 0, 0, 0.5f).Data);
            Assert.Equal(Stereo(new float[] { 2, 3 }), Processors.Crop(Stereo(Ramp), 2, 8, Processors.CroppingMode.RemoveFixedAmounts, 0.25f, 0.5f, 0));
            Assert.Equal(Stereo(new float[] { 2, 3, 4, 5 }), Processors.Crop(Stereo(Ramp), 2, 8, Processors.CroppingMode.EnsureGivenDuration, 0, 0, 0.5f));
            // Asking for 2 s from a 1 s signal throws, and so does removing 0.5 s + 0.5 s, which
            // would consume the whole signal.
            Assert.Throws<Exception>(() => Processors.Crop(signal, Processors.CroppingMode.EnsureGivenDuration, 0, 0, 2f));
            Assert.Throws<Exception>(() => Processors.Crop(signal, Processors.CroppingMode.RemoveFixedAmounts, 0.5f, 0.5f, 0));
            Assert.Throws<Exception>(() => Processors.Crop(Stereo(Ramp), 2, 8, Processors.CroppingMode.RemoveFixedAmounts, 0.5f, 0.5f, 0));
            Assert.Throws<Exception>(() => Processors.Crop((Signal)null, Processors.CroppingMode.RemoveFixedAmounts, 0, 0, 0));
        }

        [Fact]
        public void Fade_ShapesBothEnds()
        {
            Signal signal = new Signal(new float[] { 1, 1, 1, 1, 1, 1, 1, 1 }, 8);
            // The expected first sample of the two-sample exponential fade-in: it starts at e^-4,
            // not at 0.
            float e = (float)Math.Exp(-4);

            // The 0.5 s linear fade-in covers 4 samples: 0, 1/3, 2/3, 1. The 0.25 s half-sine
            // fade-out covers 2 samples, 1 then 0. The buffer call swaps the lengths: 2
            // exponential samples in and 4 linear samples out.
            Signal faded = Processors.Fade(signal, 0.5f, 0.25f, Processors.LevelCurve.Linear, Processors.LevelCurve.HalfSine);
            float[] buffer = Processors.Fade(Stereo(signal.Data), 2, 8, 0.25f, 0.5f, Processors.LevelCurve.Exponential, Processors.LevelCurve.Linear);

            Assert.Equal(new float[] { 0, 1 / 3f, 2 / 3f, 1, 1, 1, 1, 0 }, faded.Data, new ToleranceComparer(1e-6));
            // Fade returns a new signal, so the source's first sample is still 1.
            Assert.Equal(1f, signal[0]);
            Assert.Equal(Stereo(new float[] { e, 1, 1, 1, 1, 2 / 3f, 1 / 3f, 0 }), buffer, new ToleranceComparer(1e-6));
            // A negative fade length, or one longer than the 1 s signal, is rejected in both
            // forms.
            Assert.Throws<Exception>(() => Processors.Fade(signal, -0.1f, 0, Processors.LevelCurve.Linear, Processors.LevelCurve.Linear));
            Assert.Throws<Exception>(() => Processors.Fade(signal, 0, 2f, Processors.LevelCurve.Linear, Processors.LevelCurve.Linear));
            Assert.Throws<Exception>(() => Processors.Fade(Stereo(signal.Data), 2, 8, 2f, 0, Processors.LevelCurve.Linear, Processors.LevelCurve.Linear));
        }

        [Fact]
        public void PadWithSilence_AddsFixedSilenceOrReachesAMinimumDuration()
        {
            Signal signal = new Signal(new float[] { 1, 2, 3, 4 }, 8);

            // The signal is 4 samples at 8 Hz. The fixed silences of 0.25 s and 0.125 s add 2
            // zeros before and 1 after. The minimum of 1 s needs 8 samples, so the 4 missing ones
            // are split 2 and 2.
            Assert.Equal(new float[] { 0, 0, 1, 2, 3, 4, 0 }, Processors.PadWithSilence(signal, Processors.PaddingMode.AddFixedSilence, 0, 0.25f, 0.125f).Data);
            Assert.Equal(new float[] { 0, 0, 1, 2, 3, 4, 0, 0 }, Processors.PadWithSilence(signal, Processors.PaddingMode.EnforceMinDuration, 1f, 0, 0).Data);
            Assert.Equal(Stereo(new float[] { 0, 1, 2, 3, 4, 0, 0 }), Processors.PadWithSilence(Stereo(signal.Data), 2, 8, Processors.PaddingMode.AddFixedSilence, 0, 0.125f, 0.25f));
            Assert.Equal(Stereo(new float[] { 0, 0, 1, 2, 3, 4, 0, 0 }), Processors.PadWithSilence(Stereo(signal.Data), 2, 8, Processors.PaddingMode.EnforceMinDuration, 1f, 0, 0));
            // A minimum of 0.25 s, below the signal's 0.5 s, throws, and so does a negative
            // silence length at either end.
            Assert.Throws<Exception>(() => Processors.PadWithSilence(signal, Processors.PaddingMode.EnforceMinDuration, 0.25f, 0, 0));
            Assert.Throws<Exception>(() => Processors.PadWithSilence(signal, Processors.PaddingMode.AddFixedSilence, 0, -1f, 0));
            Assert.Throws<Exception>(() => Processors.PadWithSilence(Stereo(signal.Data), 2, 8, Processors.PaddingMode.AddFixedSilence, 0, 0, -1f));
        }

        /// <summary>
        /// quiet samples at -66 dB, then a 440 Hz tone, then the given number of quiet samples,
        /// at 8 kHz.
        /// </summary>
        private static float[] QuietToneQuiet(int lead, int tone, int tail)
        {
            float[] data = new float[lead + tone + tail];
            for (int i = 0; i < data.Length; i++)
            {
                // The quiet level is a constant 0.0005, not zero. Any zero in a result must
                // therefore have been inserted, and a kept quiet sample can be told apart from the
                // tone.
                data[i] = i >= lead && i < lead + tone ? 0.5f * (float)Math.Sin(2 * Math.PI * 440 * i / 8000) : 0.0005f;
            }
            return data;
        }

        [Fact]
        public void RemoveQuietParts_DropsLongQuietRunsAndKeepsShortTails()
        {
            // At 8 kHz the 2000-sample runs last 0.25 s, longer than the 0.1 s argument. The
            // 100-sample tail lasts 12.5 ms, which is shorter.
            float[] data = QuietToneQuiet(2000, 2000, 2000);
            float[] shortTail = QuietToneQuiet(2000, 2000, 100);

            float[] trimmed = Processors.RemoveQuietParts(new Signal(data, 8000), -40, 0.1f, 0.01f).Data;
            float[] kept = Processors.RemoveQuietParts(new Signal(shortTail, 8000), -40, 0.1f, 0.01f).Data;
            float[] stereo = Processors.RemoveQuietParts(Stereo(data), 2, 8000, -40, 0.1f, 0.01f);
            float[] stereoKept = Processors.RemoveQuietParts(Stereo(shortTail), 2, 8000, -40, 0.1f, 0.01f);

            // Every sample kept is an input sample: the tone with a few quiet samples around it,
            // and no zero that the input never had.
            Assert.InRange(trimmed.Length, 2000, 2100);
            // The kept length allows the 2000 tone samples plus at most 100 quiet ones.
            Assert.DoesNotContain(0f, trimmed);
            Assert.Equal(0.0005f, trimmed[trimmed.Length - 1]);
            Assert.Equal(Stereo(trimmed), stereo);
            // The short tail is kept whole, to its last sample.
            Assert.Equal(shortTail[(shortTail.Length - 200)..], kept[(kept.Length - 200)..]);
            Assert.Equal(Stereo(kept), stereoKept);
        }

        [Fact]
        public void RemoveQuietParts_KeepsDigitalSilenceAtMinus96dB()
        {
            float[] data = new float[8000];
            // Exact zeros surround a 4000-sample tone that starts at sample 2000.
            Array.Copy(Tones.Sine(440, 8000, 4000, 0.5), 0, data, 2000, 4000);

            // At -96 dB nothing counts as quiet, so the data comes back unchanged, zeros included.
            // At -60 dB both 2000-sample zero runs go. The stereo lengths are doubled because they
            // count interleaved values.
            Assert.Equal(data, Processors.RemoveQuietParts(new Signal(data, 8000), -96, 0.1f, 0.01f).Data);
            Assert.Equal(Stereo(data), Processors.RemoveQuietParts(Stereo(data), 2, 8000, -96, 0.1f, 0.01f));
            Assert.InRange(Processors.RemoveQuietParts(new Signal(data, 8000), -60, 0.1f, 0.01f).Data.Length, 4000, 4100);
            Assert.InRange(Processors.RemoveQuietParts(Stereo(data), 2, 8000, -60, 0.1f, 0.01f).Length, 8000, 8200);
        }

        [Fact]
        public void RemoveQuietParts_RejectsABadThresholdOrWindow()
        {
            Signal signal = new Signal(new float[100], 8000);

            // The rejected cases are a threshold above 0 dB, one below -96 dB, and a window of
            // 0.0005 s, which is 4 samples at 8 kHz.
            Assert.Throws<Exception>(() => Processors.RemoveQuietParts(signal, 1, 0.1f, 0.01f));
            Assert.Throws<Exception>(() => Processors.RemoveQuietParts(signal, -97, 0.1f, 0.01f));
            Assert.Throws<Exception>(() => Processors.RemoveQuietParts(signal, -40, 0.1f, 0.0005f));
            Assert.Throws<Exception>(() => Processors.RemoveQuietParts(new float[100], 1, 8000, 1, 0.1f, 0.01f));
        }
    }
}
