using System;
using System.IO;

namespace cylerel.Files
{
    /// <summary>
    /// Writes binary values to a stream in the chosen byte order.
    /// </summary>
    public class EndianBinaryWriter
    {
        private Stream m_stream;
        private Endianness m_endianness;

        /// <summary>
        /// Creates a writer over the stream.
        /// </summary>
        /// <param name="stream">Stream to write to</param>
        /// <param name="endianness">Byte order of the written values</param>
        public EndianBinaryWriter(Stream stream, Endianness endianness)
        {
            m_stream = stream;
            m_endianness = endianness;
        }

        /// <summary>
        /// Writes a 4-byte float.
        /// </summary>
        public void Write(float value)
        {
            WriteBytes(BitConverter.GetBytes(value));
        }

        /// <summary>
        /// Writes a 4-byte integer.
        /// </summary>
        public void Write(int value)
        {
            WriteBytes(BitConverter.GetBytes(value));
        }

        /// <summary>
        /// Pads the stream with zero bytes up to the next multiple of size.
        /// </summary>
        /// <param name="size">Word size in bytes</param>
        public void AlignToWord(int size)
        {
            while (m_stream.Position % size != 0)
            {
                m_stream.WriteByte(0);
            }
        }

        private void WriteBytes(byte[] bytes)
        {
            // BitConverter gives the machine's order; reverse it when the other one is wanted.
            if (BitConverter.IsLittleEndian != (m_endianness == Endianness.LittleEndian))
            {
                Array.Reverse(bytes);
            }
            m_stream.Write(bytes, 0, bytes.Length);
        }
    }
}
