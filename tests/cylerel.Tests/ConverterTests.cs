/*
 * Checks the unit conversions through round trips and fixed points. These cover mel, Bark and ERB
 * against hertz, MIDI note 69 at 440 Hz, and decibels with a -96 dB floor. They also cover cents
 * rounded to whole numbers, summing channels to a peak-normalized mono signal, and interleaving
 * with its inverse and its input checks.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace cylerel.Tests
{
    public class ConverterTests
    {
        [Fact]
        public void Scales_RoundTrip()
        {
            Assert.Equal(625f, Converter.MelToHertz(Converter.HertzToMel(625f)), 2);
            Assert.Equal(764f, Converter.BarkToHertz(Converter.HertzToBark(764f)), 2);
            Assert.Equal(229f, Converter.ERBToHertz(Converter.Hertz2ERB(229f)), 2);
            Assert.Equal(440f, Converter.MidiToHertz(69), 2);
            Assert.Equal(69, Converter.HertzToMidi(440f));
            Assert.Equal(-6f, Converter.LinearToDB(Converter.DBToLinear(-6f)), 4);
            // Zero maps to -96 dB rather than minus infinity, and -96 dB maps back to exactly 0.
            Assert.Equal(-96f, Converter.LinearToDB(0f));
            Assert.Equal(0f, Converter.DBToLinear(-96f));
        }

        [Fact]
        public void Cents_RoundToTheNearestCent_AndRoundTrip()
        {
            // 1200 · log2(1.5) ≈ 701.96, which rounds to 702.
            Assert.Equal(702, Converter.RatioToCents(1.5f));
            Assert.Equal(1200, Converter.RatioToCents(2f));
            // Every whole cent across two octaves must survive the trip through a ratio.
            for (int cents = -1200; cents <= 1200; cents++)
            {
                Assert.Equal(cents, Converter.RatioToCents(Converter.CentsToRatio(cents)));
            }
        }

        [Fact]
        public void MultiChannelToMono_SumsFramesAndNormalizesToThePeak()
        {
            // The trailing 3 is not a whole two-channel frame and is dropped. The frames sum to
            // 0.5 and -2, and dividing by the peak 2 gives 0.25 and -1.
            float[] mono = Converter.MultiChannelToMono(new float[] { 0.25f, 0.25f, -1f, -1f, 3f }, 2);

            Assert.Equal(new float[] { 0.25f, -1f }, mono);
        }

        [Fact]
        public void Interleave_ThenDesinterleave_GivesTheChannelsBack()
        {
            List<float[]> channels = new List<float[]> { new float[] { 1, 2, 3 }, new float[] { -1, -2, -3 } };

            float[] data = Converter.Interleave(channels);

            // Samples go frame by frame, channel 0 first.
            Assert.Equal(new float[] { 1, -1, 2, -2, 3, -3 }, data);
            List<float[]> back = Converter.Desinterleave(data, 2);
            Assert.Equal(channels[0], back[0]);
            Assert.Equal(channels[1], back[1]);
        }

        [Fact]
        public void Interleave_AndDesinterleave_RejectMismatchedInput()
        {
            // The rejected inputs are a null list, a null channel, channels of unequal length, and
            // a length not divisible by the channel count.
            Assert.Throws<Exception>(() => Converter.Interleave(null));
            Assert.Throws<Exception>(() => Converter.Interleave(new List<float[]> { new float[2], null }));
            Assert.Throws<Exception>(() => Converter.Interleave(new List<float[]> { new float[2], new float[3] }));
            Assert.Throws<Exception>(() => Converter.Desinterleave(new float[5], 2));
        }
    }
}
