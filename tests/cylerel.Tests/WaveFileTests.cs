/*
 * Builds small RIFF/WAVE files byte by byte in temporary files, then reads them through WaveFile
 * and checks the result codes, format text and per-channel samples it reports. Reading goes
 * through ReadHeader then ReadData, or ReadAll for both, and ReadData before a header is read
 * gives HeaderNotRead. Round trips write the read samples back at several bit depths and compare
 * them with the original. Malformed inputs each map to one expected Result value.
 */
using System;
using System.IO;
using System.Text;
using cylerel.Files;
using Xunit;

namespace cylerel.Tests
{
    public class WaveFileTests
    {
        /// <summary>
        /// Writes a RIFF/WAVE file by hand: an unknown chunk, the fmt chunk, then the data chunk
        /// (left out when data is null) whose declared size may exceed the bytes given.
        /// </summary>
        internal static string WriteWave(ushort format, ushort bits, ushort channels, uint sampleRate, byte[] data, int declaredDataSize = -1)
        {
            // GetTempFileName already creates the file, and File.Create truncates it.
            string path = Path.GetTempFileName();
            using (BinaryWriter writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write(Encoding.ASCII.GetBytes("RIFF"));
                // The RIFF size is left at zero, and the reads below are still expected to
                // succeed.
                writer.Write(0);
                // The WAVE form type runs straight into the id of a LIST chunk that the reader has
                // to skip.
                writer.Write(Encoding.ASCII.GetBytes("WAVELIST"));
                writer.Write(3);
                // Three declared bytes plus one pad byte, since RIFF chunks start on even offsets.
                writer.Write(new byte[] { 1, 2, 3, 0 });
                writer.Write(Encoding.ASCII.GetBytes("fmt "));
                writer.Write(16);
                writer.Write(format);
                writer.Write(channels);
                writer.Write(sampleRate);
                // Byte rate and block align, e.g. 8000 * 2 * 16 / 8 = 32000 and 2 * 16 / 8 = 4 for
                // the stereo file.
                writer.Write(sampleRate * channels * bits / 8);
                writer.Write((ushort)(channels * bits / 8));
                writer.Write(bits);
                if (data != null)
                {
                    writer.Write(Encoding.ASCII.GetBytes("data"));
                    // A declared size above data.Length leaves the chunk short of what the header
                    // promises.
                    writer.Write(declaredDataSize < 0 ? data.Length : declaredDataSize);
                    writer.Write(data);
                }
            }
            return path;
        }

        /// <summary>
        /// A 16-bit stereo file of 10 frames: left i * 1000, right -i * 1000, then the extremes.
        /// </summary>
        internal static string WriteStereo16()
        {
            // Interleaved left/right pairs: 24 shorts make 12 frames, ten ramp frames and then two
            // frames of opposite extremes.
            short[] samples = new short[24];
            for (int i = 0; i < 10; i++)
            {
                samples[2 * i] = (short)(i * 1000);
                samples[2 * i + 1] = (short)(-i * 1000);
            }
            samples[20] = short.MaxValue;
            samples[21] = short.MinValue;
            samples[22] = short.MinValue;
            samples[23] = short.MaxValue;
            byte[] data = new byte[samples.Length * 2];
            Buffer.BlockCopy(samples, 0, data, 0, data.Length);
            return WriteWave(1, 16, 2, 8000, data);
        }

        [Fact]
        public void ReadAll_StereoFile_SignalTakesTheChosenChannelAndRange()
        {
            WaveFile waveFile = new WaveFile(WriteStereo16());

            Assert.Equal(Result.Success, waveFile.ReadAll());
            Assert.Equal(8000u, waveFile.SampleRate);
            Assert.Equal("WAVE PCM 16-bit, 2 channels, 8000 Hz", waveFile.GetFormatDescription());
            Signal right = new Signal(waveFile, 1);
            Assert.Equal(12u, right.Length);
            Assert.Equal(8000f, right.SampleRate);
            // Samples are expected scaled by 1/32768, so frame 3 reads -3000 / 32768 on the right
            // and +3000 / 32768 on the left.
            Assert.Equal(-3000 / 32768f, right[3]);
            Assert.Equal(3000 / 32768f, waveFile.GetChannelData(0)[3]);
            Signal range = new Signal(waveFile, 1, 2, 4);
            // Arguments 2 and 4 are expected to yield frames 2 through 4 inclusive.
            Assert.Equal(new[] { -2000 / 32768f, -3000 / 32768f, -4000 / 32768f }, range.Data);
        }

        [Theory]
        [InlineData(8)]
        [InlineData(16)]
        [InlineData(24)]
        [InlineData(32)]
        public void Write_ReadsBackWithinOneStepOfTheDepth(ushort bitDepth)
        {
            WaveFile waveFile = new WaveFile(WriteStereo16());
            waveFile.ReadAll();
            string path = Path.GetTempFileName();

            Assert.Equal(Result.Success, waveFile.Write(path, bitDepth));
            WaveFile copy = new WaveFile(path);
            Assert.Equal(Result.Success, copy.ReadAll());
            Assert.Equal("WAVE PCM " + bitDepth + "-bit, 2 channels, 8000 Hz", copy.GetFormatDescription());
            // One quantisation step over a full scale of 2, e.g. 2^-15 for 16 bits and 2^-7 for 8
            // bits.
            float step = (float)Math.Pow(2, 1 - bitDepth);
            for (int ch = 0; ch < 2; ch++)
            {
                for (int s = 0; s < 12; s++)
                {
                    Assert.InRange(copy.GetChannelData(ch)[s] - waveFile.GetChannelData(ch)[s], -step, step);
                }
            }
        }

        [Fact]
        public void ReadAll_Float32File_KeepsTheSamples()
        {
            byte[] data = new byte[8];
            BitConverter.GetBytes(0.25f).CopyTo(data, 0);
            BitConverter.GetBytes(-1f).CopyTo(data, 4);
            WaveFile waveFile = new WaveFile(WriteWave(3, 32, 1, 44100, data));

            Assert.Equal(Result.Success, waveFile.ReadAll());
            // Format 3 is IEEE float, whose samples are expected back unchanged.
            Assert.Equal(new[] { 0.25f, -1f }, waveFile.GetChannelData(0));
            Assert.Equal("WAVE IEEE float 32-bit, 1 channels, 44100 Hz", waveFile.GetFormatDescription());
        }

        [Fact]
        public void Read_BadFiles_GiveTheirResultCodes()
        {
            string text = Path.GetTempFileName();
            File.WriteAllText(text, "not a wave file at all");
            string headerOnly = Path.GetTempFileName();
            File.WriteAllBytes(headerOnly, Encoding.ASCII.GetBytes("RIFF\0\0\0\0WAVE"));

            Assert.Equal(Result.FileDoesNotExist, new WaveFile(text + ".missing").ReadAll());
            Assert.Equal(Result.WrongFileType, new WaveFile(text).ReadHeader());
            // The header stops after WAVE with no fmt chunk.
            Assert.Equal(Result.HeaderNotRead, new WaveFile(headerOnly).ReadHeader());
            // 64-bit float and 12-bit PCM are both expected to be rejected when the header is
            // read.
            Assert.Equal(Result.UnsupportedFormat, new WaveFile(WriteWave(3, 64, 1, 8000, new byte[8])).ReadHeader());
            Assert.Equal(Result.UnsupportedFormat, new WaveFile(WriteWave(1, 12, 1, 8000, new byte[8])).ReadHeader());
            Assert.Equal(Result.HeaderNotRead, new WaveFile(WriteStereo16()).ReadData());
            Assert.Equal(Result.NoData, new WaveFile(WriteWave(1, 16, 1, 8000, null)).ReadAll());
            // The data chunk claims 8 bytes but only 4 follow.
            Assert.Equal(Result.CanNotReadData, new WaveFile(WriteWave(1, 16, 1, 8000, new byte[4], 8)).ReadAll());
        }

        [Fact]
        public void Write_WithoutDataOrAtABadDepth_Fails()
        {
            WaveFile waveFile = new WaveFile(WriteStereo16());
            string path = Path.GetTempFileName();

            // Writing before anything is read gives NoData.
            Assert.Equal(Result.NoData, waveFile.Write(path, 16));
            waveFile.ReadAll();
            Assert.Equal(Result.UnsupportedFormat, waveFile.Write(path, 12));
            // The temp path is a file, so a path beneath it cannot be created.
            Assert.Equal(Result.CanNotCreateFile, waveFile.Write(Path.Combine(path, "no", "such.wav"), 16));
        }
    }
}
