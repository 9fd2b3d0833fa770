using System;

namespace cylerel.Tests
{
    internal static class Tones
    {
        /// <summary>
        /// amplitude * sin(2 pi frequency i / sampleRate + phase) for i from 0 to length - 1.
        /// </summary>
        public static float[] Sine(double frequency, double sampleRate, int length, double amplitude = 1, double phase = 0)
        {
            float[] data = new float[length];
            for (int i = 0; i < length; i++)
            {
                data[i] = (float)(amplitude * Math.Sin(2 * Math.PI * frequency * i / sampleRate + phase));
            }
            return data;
        }
    }
}
