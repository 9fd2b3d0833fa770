/*
 * Loads and saves RIFF/WAVE sound files. ReadHeader parses the fmt chunk into the format fields
 * and sets m_headerRead only when the format is one ReadSample can decode. ReadData then reopens
 * the file, finds the data chunk and splits its interleaved frames into one float array per
 * channel. Write stores those arrays back as integer PCM. ReadAll makes the two read calls in the
 * required order, and each read opens and closes the file on its own, so only the parsed fields
 * and m_data carry over between calls.
 */
using System;
using System.Buffers.Binary;
using System.IO;
using System.Text;

namespace cylerel.Files
{
    /// <summary>
    /// A RIFF/WAVE sound file holding integer PCM at 8, 16, 24 or 32 bits or 32-bit IEEE float.
    /// </summary>
    public class WaveFile : ISoundFile
    {
        private const ushort FormatPCM = 1;
        private const ushort FormatIEEEFloat = 3;

        private string m_fileName;
        private ushort m_format = 0;
        private ushort m_channels = 0;
        private uint m_sampleRate = 0;
        private ushort m_bitDepth = 0;
        /// <summary>
        /// Each ReadHeader call clears this first, so a failed re-read also blocks ReadData until a
        /// later read succeeds.
        /// </summary>
        private bool m_headerRead = false;

        /// <summary>
        /// Samples of each channel, scaled to [-1, 1]; null until the data has been read.
        /// </summary>
        private float[][] m_data = null;

        /// <summary>
        /// Creates a wave file object; nothing is read until ReadHeader, ReadData or ReadAll.
        /// </summary>
        /// <param name="fileName">Wave file name</param>
        public WaveFile(string fileName)
        {
            m_fileName = fileName;
        }

        /// <summary>
        /// Gets the sample rate in Hz read from the header.
        /// </summary>
        public uint SampleRate
        {
            get { return m_sampleRate; }
        }

        /// <summary>
        /// Gets the samples of one channel, starting from 0.
        /// </summary>
        /// <param name="channel">Channel index</param>
        /// <returns>The channel's samples in [-1, 1]</returns>
        public float[] GetChannelData(int channel)
        {
            // Valid only after ReadData has succeeded; before that m_data is null and indexing it
            // throws.
            return m_data[channel];
        }

        public string GetFileName()
        {
            return m_fileName;
        }

        public string GetFormatDescription()
        {
            string format = m_format == FormatIEEEFloat ? "IEEE float" : "PCM";
            // Gives e.g. "WAVE PCM 16-bit, 2 channels, 44100 Hz"; any format code other than 3 is
            // labelled PCM.
            return "WAVE " + format + " " + m_bitDepth + "-bit, " + m_channels + " channels, " + m_sampleRate + " Hz";
        }

        public Result ReadAll()
        {
            Result result = ReadHeader();
            if (result != Result.Success)
            {
                return result;
            }
            return ReadData();
        }

        public Result ReadHeader()
        {
            m_headerRead = false;
            if (!File.Exists(m_fileName))
            {
                return Result.FileDoesNotExist;
            }

            FileStream stream;
            try
            {
                stream = File.OpenRead(m_fileName);
            }
            catch (Exception)
            {
                return Result.CanNotOpenFile;
            }

            using (BinaryReader reader = new BinaryReader(stream))
            {
                // A file shorter than 12 bytes, or one without the RIFF and WAVE tags, is rejected
                // before any chunk is sought.
                if (!ReadRiffHeader(reader))
                {
                    return Result.WrongFileType;
                }

                try
                {
                    // FindChunk leaves the reader at the chunk body, and both a missing chunk (-1)
                    // and one shorter than 16 bytes give HeaderNotRead; only the first 16 body
                    // bytes are read, so any extension is skipped.
                    if (FindChunk(reader, "fmt ") < 16)
                    {
                        return Result.HeaderNotRead;
                    }
                    m_format = reader.ReadUInt16();
                    m_channels = reader.ReadUInt16();
                    m_sampleRate = reader.ReadUInt32();
                    reader.ReadUInt32(); // byte rate
                    reader.ReadUInt16(); // block align
                    m_bitDepth = reader.ReadUInt16();
                }
                catch (EndOfStreamException)
                {
                    return Result.HeaderNotRead;
                }
            }

            // Accepted pairs are integer PCM at 8, 16, 24 or 32 bits and 32-bit float; anything
            // else leaves m_headerRead false.
            bool pcm = m_format == FormatPCM && (m_bitDepth == 8 || m_bitDepth == 16 || m_bitDepth == 24 || m_bitDepth == 32);
            bool ieeeFloat = m_format == FormatIEEEFloat && m_bitDepth == 32;
            if (!pcm && !ieeeFloat)
            {
                return Result.UnsupportedFormat;
            }

            m_headerRead = true;
            return Result.Success;
        }

        public Result ReadData()
        {
            if (!m_headerRead)
            {
                return Result.HeaderNotRead;
            }

            byte[] bytes;
            // E.g. 24-bit stereo gives 3 bytes per sample and 6-byte frames.
            int bytesPerSample = m_bitDepth / 8;
            int frameSize = bytesPerSample * m_channels;
            try
            {
                using (BinaryReader reader = new BinaryReader(File.OpenRead(m_fileName)))
                {
                    // Its result is not checked here, because ReadHeader already checked the tags;
                    // the call only moves the reader past the 12-byte RIFF header.
                    ReadRiffHeader(reader);
                    long size = FindChunk(reader, "data");
                    if (size < 0)
                    {
                        return Result.NoData;
                    }
                    // Rounds the chunk size down to whole frames, e.g. 1001 bytes with 4-byte
                    // frames reads 1000.
                    int length = (int)(size / frameSize) * frameSize;
                    bytes = reader.ReadBytes(length);
                    // ReadBytes returns fewer bytes when the stream ends early, so a truncated
                    // data chunk gives CanNotReadData.
                    if (bytes.Length < length)
                    {
                        return Result.CanNotReadData;
                    }
                }
            }
            catch (IOException)
            {
                return Result.CanNotReadData;
            }

            int frames = bytes.Length / frameSize;
            m_data = new float[m_channels][];
            for (int ch = 0; ch < m_channels; ch++)
            {
                m_data[ch] = new float[frames];
                for (int s = 0; s < frames; s++)
                {
                    // Frames are interleaved: for 16-bit stereo, frame 2 of channel 1 starts at
                    // 2*4 + 1*2 = 10.
                    m_data[ch][s] = ReadSample(bytes, s * frameSize + ch * bytesPerSample);
                }
            }
            return Result.Success;
        }

        /// <summary>
        /// Always writes integer PCM with a plain 16-byte fmt chunk and the sample rate from the
        /// last header read, whatever format the data came from.
        /// </summary>
        public Result Write(string fileName, ushort bitDepth)
        {
            if (m_data == null)
            {
                return Result.NoData;
            }
            if (bitDepth != 8 && bitDepth != 16 && bitDepth != 24 && bitDepth != 32)
            {
                return Result.UnsupportedFormat;
            }

            int bytesPerSample = bitDepth / 8;
            int channels = m_data.Length;
            // ReadData gives every channel the same length, so channel 0's length is the frame
            // count.
            int frames = channels == 0 ? 0 : m_data[0].Length;
            int dataSize = frames * channels * bytesPerSample;
            // E.g. 16 bits gives 32768, the magnitude of the most negative sample.
            double fullScale = Math.Pow(2, bitDepth - 1);
            try
            {
                // BinaryWriter writes little-endian, as RIFF wants.
                using (BinaryWriter writer = new BinaryWriter(File.Create(fileName)))
                {
                    writer.Write(Encoding.ASCII.GetBytes("RIFF"));
                    // The RIFF size counts everything after this field: 4 bytes of WAVE, 24 of fmt
                    // chunk and 8 of data header make 36, plus the samples.
                    writer.Write(36 + dataSize);
                    writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
                    writer.Write(16);
                    writer.Write(FormatPCM);
                    writer.Write((ushort)channels);
                    writer.Write(m_sampleRate);
                    // Byte rate, e.g. 44100 Hz stereo 16-bit gives 44100 * 4 = 176400.
                    writer.Write(m_sampleRate * (uint)(channels * bytesPerSample));
                    writer.Write((ushort)(channels * bytesPerSample));
                    writer.Write(bitDepth);
                    writer.Write(Encoding.ASCII.GetBytes("data"));
                    writer.Write(dataSize);
                    for (int s = 0; s < frames; s++)
                    {
                        for (int ch = 0; ch < channels; ch++)
                        {
                            double value = Math.Round(m_data[ch][s] * fullScale);
                            // Clamps to the signed range of the depth, so 1.0 at 16 bits rounds to
                            // 32768 and is stored as 32767, while -1.0 stays -32768.
                            int sample = (int)Math.Max(-fullScale, Math.Min(fullScale - 1, value));
                            if (bitDepth == 8)
                            {
                                // 8-bit PCM is unsigned, centred on 128.
                                writer.Write((byte)(sample + 128));
                            }
                            else
                            {
                                for (int b = 0; b < bytesPerSample; b++)
                                {
                                    // Writes the low bytesPerSample bytes least significant first,
                                    // giving little-endian two's complement; e.g. -2 at 24 bits
                                    // becomes FE FF FF.
                                    writer.Write((byte)(sample >> (8 * b)));
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                return Result.CanNotCreateFile;
            }
            return Result.Success;
        }

        private float ReadSample(byte[] bytes, int offset)
        {
            switch (m_bitDepth)
            {
                case 8:
                    // Unsigned bytes: 0 maps to -1, 128 to 0 and 255 to 127/128.
                    return (bytes[offset] - 128) / 128f;
                case 16:
                    return BinaryPrimitives.ReadInt16LittleEndian(bytes.AsSpan(offset)) / 32768f;
                case 24:
                    // The two low bytes stay unsigned, while the top byte is cast to sbyte so the
                    // shift sign-extends; e.g. 00 00 80 gives -1 and FF FF 7F gives just under 1.
                    return (bytes[offset] | (bytes[offset + 1] << 8) | ((sbyte)bytes[offset + 2] << 16)) / 8388608f;
                default:
                    // At 32 bits the format code decides: float samples are taken as stored,
                    // integers are divided by 2^31.
                    if (m_format == FormatIEEEFloat)
                    {
                        return BinaryPrimitives.ReadSingleLittleEndian(bytes.AsSpan(offset));
                    }
                    return (float)(BinaryPrimitives.ReadInt32LittleEndian(bytes.AsSpan(offset)) / 2147483648.0);
            }
        }

        private static bool ReadRiffHeader(BinaryReader reader)
        {
            byte[] header = reader.ReadBytes(12);
            return header.Length == 12 && Encoding.ASCII.GetString(header, 0, 4) == "RIFF" && Encoding.ASCII.GetString(header, 8, 4) == "WAVE";
        }

        /// <summary>
        /// Steps over chunks until the one with the given id, and leaves the reader at its start.
        /// </summary>
        /// <returns>The chunk's size, or -1 when the file ends first.</returns>
        private static long FindChunk(BinaryReader reader, string id)
        {
            Stream stream = reader.BaseStream;
            // Stops when fewer than 8 bytes remain, since a chunk header is a 4-byte id plus a
            // 4-byte size.
            while (stream.Length - stream.Position >= 8)
            {
                string chunkId = Encoding.ASCII.GetString(reader.ReadBytes(4));
                long size = reader.ReadUInt32();
                if (chunkId == id)
                {
                    // The stream now sits at the first byte of the chunk body, where callers read
                    // next.
                    return size;
                }
                // Chunks are padded to an even size.
                stream.Seek(size + (size & 1), SeekOrigin.Current);
            }
            return -1;
        }
    }
}
