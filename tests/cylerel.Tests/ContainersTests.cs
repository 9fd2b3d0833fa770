/*
 * Checks the envelope, frequency track, signal peak and mode containers through their public
 * members. The envelope tests cover point validation, interpolation, normalizing and scaling, and
 * the track tests cover sorted insertion, nearest-frame lookup and trailing smoothing. SignalPeaks
 * is checked for a minimum and maximum per bucket, with zeros when the range is reversed, and
 * modes for their sort order and text form. Assert.Throws<Exception> in xUnit passes only on that
 * exact type, not on a subclass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace cylerel.Tests
{
    public class ContainersTests
    {
        /// <summary>
        /// The flat list alternates offset and amplitude, so it needs an even count: (0, 1, 2, 2)
        /// gives the points (0, 1) and (2, 2).
        /// </summary>
        private static List<Envelope.EnvelopePoint> Points(params float[] offsetsAndAmplitudes)
        {
            List<Envelope.EnvelopePoint> points = new List<Envelope.EnvelopePoint>();
            for (int i = 0; i < offsetsAndAmplitudes.Length; i += 2)
            {
                points.Add(new Envelope.EnvelopePoint(offsetsAndAmplitudes[i], offsetsAndAmplitudes[i + 1]));
            }
            return points;
        }

        [Fact]
        public void Envelope_RejectsPointsThatDoNotStartAtZeroOrRise()
        {
            // Valid, because the first offset is 0 and the offsets rise.
            Envelope envelope = new Envelope(Points(0, 1, 2, 2));

            // The four rejected cases are a null list, a first offset of 1, a repeated offset of 2
            // that does not strictly rise, and a fall from 3 to 1 set through the Points setter.
            Assert.Throws<Exception>(() => new Envelope(null));
            Assert.Throws<Exception>(() => new Envelope(Points(1, 1, 2, 2)));
            Assert.Throws<Exception>(() => new Envelope(Points(0, 1, 2, 2, 2, 3)));
            Assert.Throws<Exception>(() => envelope.Points = Points(0, 1, 3, 2, 1, 0));
            // The rejected assignment leaves the earlier two points in place.
            Assert.Equal(2, envelope.Points.Count);
        }

        [Fact]
        public void Envelope_InterpolatesNormalizesAndScales()
        {
            Envelope envelope = new Envelope(Points(0, 1, 2, -3, 4, 2));

            Assert.Equal(1f, envelope.GetAmplitude(0));
            // Offset 1 lies halfway between 1 and -3, so the linear value is -1. Offset 3 lies
            // halfway between -3 and 2, giving -0.5.
            Assert.Equal(-1f, envelope.GetAmplitude(1));
            Assert.Equal(-0.5f, envelope.GetAmplitude(3));
            // Past the last offset, 4, or before 0, the amplitude is 0.
            Assert.Equal(0f, envelope.GetAmplitude(5));
            Assert.Equal(0f, envelope.GetAmplitude(-1));
            // The maximum is taken by absolute value, so the -3 point gives 3.
            Assert.Equal(3f, envelope.GetMaxAmplitude());

            // Offsets are divided by the length 4, giving 0, 0.5 and 1, and amplitudes by the peak
            // 3.
            envelope.Normalize();
            Assert.Equal(new float[] { 0, 0.5f, 1 }, envelope.Points.ConvertAll(p => p.Offset));
            Assert.Equal(new float[] { 1 / 3f, -1, 2 / 3f }, envelope.Points.ConvertAll(p => p.Amplitude));

            // Scaling to length 4 with a factor of 3 undoes the normalizing. The tolerance absorbs
            // float rounding of the thirds.
            envelope.Scale(4, 3);
            Assert.Equal(4f, envelope.GetLength());
            Assert.Equal(new float[] { 1, -3, 2 }, envelope.Points.ConvertAll(p => p.Amplitude), new ToleranceComparer(1e-6));
        }

        [Fact]
        public void FrequencyTrack_KeepsPointsSorted_AndFindsTheClosest()
        {
            FrequencyTrack track = new FrequencyTrack();
            // On an empty track the lookup gives -1.
            Assert.Equal(-1, track.GetClosestFrame(3));
            track.AddPoint(10, 200, 1, 1);
            track.AddPoint(0, 100, 1, 1);
            track.AddPoint(20, 300, 1, 1);
            track.AddPoint(10, 250, 1, 1);

            // Points are kept sorted by frame whatever the insertion order, and the second point
            // at frame 10 (250) lands after the first (200).
            Assert.Equal(new float[] { 100, 200, 250, 300 }, new[] { 0, 1, 2, 3 }.Select(i => track.GetPoint(i).Frequency));
            Assert.Equal(0, track.GetClosestFrame(1));
            // Frame 14 is 4 from frame 10 and 6 from frame 20, and the answer is index 2, the
            // later of the two frame-10 points.
            Assert.Equal(2, track.GetClosestFrame(14));
            Assert.Equal(3, track.GetClosestFrame(19));
            // Frames outside the track snap to the first or the last index.
            Assert.Equal(0, track.GetClosestFrame(-5));
            Assert.Equal(3, track.GetClosestFrame(50));
            Assert.Null(track.GetPoint(4));
        }

        [Fact]
        public void FrequencyTrack_SmoothsWithATrailingAverage()
        {
            FrequencyTrack track = new FrequencyTrack();
            FrequencyTrack shortTrack = new FrequencyTrack();
            float[] frequencies = { 2, 4, 6, 8, 10 };
            for (uint i = 0; i < frequencies.Length; i++)
            {
                track.AddPoint(i, frequencies[i], frequencies[i], frequencies[i]);
                if (i < 3)
                {
                    shortTrack.AddPoint(i, frequencies[i], 0, 0);
                }
            }

            // With a window of 3, each point takes the mean of itself and up to two points before
            // it: 2, (2 + 4) / 2 = 3, (2 + 4 + 6) / 3 = 4, (4 + 6 + 8) / 3 = 6 and (6 + 8 + 10) /
            // 3 = 8.
            track.SmoothFrequencies(3);
            track.SmoothMagnitudes(3);
            track.SmoothWidths(3);
            shortTrack.SmoothFrequencies(3);

            float[] expected = { 2, 3, 4, 6, 8 };
            for (int i = 0; i < expected.Length; i++)
            {
                Assert.Equal(expected[i], track.GetPoint(i).Frequency);
                Assert.Equal(expected[i], track.GetPoint(i).Magnitude);
                Assert.Equal(expected[i], track.GetPoint(i).Width);
            }
            // A track of three points with a window of 3 keeps 6 here rather than the mean of 4,
            // so a track this short is left unsmoothed.
            Assert.Equal(6f, shortTrack.GetPoint(2).Frequency);
        }

        [Fact]
        public void SignalPeaks_TakeMinAndMaxPerBucket_OrZerosForBadInput()
        {
            Signal signal = new Signal(new float[] { 1, -1, 2, -2, 3, -3, 4, -4 }, 8);
            uint start = 2, end = 6;
            uint badStart = 6, badEnd = 2;

            // Four buckets over 8 samples take two samples each, so (1, -1) gives min -1 and max
            // 1, and so on.
            SignalPeaks whole = new SignalPeaks(signal, 4);
            // The range 2 to 6 in two buckets covers samples 2 to 5, so the end is exclusive: (2,
            // -2) and (3, -3).
            SignalPeaks part = new SignalPeaks(signal, 2, ref start, ref end);
            // When start is past end, the result is zeros, one per requested bucket.
            SignalPeaks bad = new SignalPeaks(signal, 3, ref badStart, ref badEnd);

            Assert.Equal(new float[] { -1, -2, -3, -4 }, whole.Min);
            Assert.Equal(new float[] { 1, 2, 3, 4 }, whole.Max);
            Assert.Equal(new float[] { -2, -3 }, part.Min);
            Assert.Equal(new float[] { 2, 3 }, part.Max);
            Assert.Equal(new float[3], bad.Min);
            Assert.Equal(new float[3], bad.Max);
            Assert.Equal(new float[2], new SignalPeaks(new Signal(new float[8], 4), 2, ref start, ref end).Max);
        }

        [Fact]
        public void Modes_SortByDescendingAmplitude()
        {
            // From the text form, the arguments are frequency, damping and amplitude.
            Mode[] modes = { new Mode(100, 0, 1), new Mode(200, 0, 3), new Mode(300, 0, 2) };

            // Sorting uses the modes' own comparison, which puts the highest amplitude first.
            Array.Sort(modes);

            Assert.Equal(new float[] { 3, 2, 1 }, Array.ConvertAll(modes, m => m.Amplitude));
            Assert.Equal("Frequency = 200 - Damping = 0 - Amplitude = 3", $"{modes[0]}");
        }
    }
}
