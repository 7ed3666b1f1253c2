/*
 * Tests for the DSP helpers. Helpers peak and samplesOf read files back through AudioFileReader as
 * floats in the range -1 to 1. The normalizer tests write a 24 kHz mono 16-bit input and run a
 * Normalizer with every stage off except the one under test. Because Start returns at once, they
 * wait up to 30 s on a ManualResetEvent set by RunWorkerCompleted, then check the error and the
 * output samples. Further tests check the sine test tone and the parsing of an MPEG frame header.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using NAudio.Telvotec.Dsp;
using NAudio.Telvotec.mp3info;
using NAudio.Wave;
using Xunit;

namespace GalteRex.Tests.NAudio
{
    public class NAudioDspTests
    {
        /// <summary>
        /// Returns the largest absolute sample value in the file, reading 4096 floats at a time; an
        /// empty file gives 0.
        /// </summary>
        private static float peak(string path)
        {
            float max = 0;
            using (AudioFileReader reader = new AudioFileReader(path))
            {
                float[] buffer = new float[4096];
                int read;
                while ((read = reader.Read(buffer, 0, buffer.Length)) > 0)
                {
                    for (int i = 0; i < read; i++) { max = Math.Max(max, Math.Abs(buffer[i])); }
                }
            }
            return max;
        }

        [Fact]
        public void NormalizerRaisesAQuietWaveFileToFullScale()
        {
            string input = Path.Combine(Path.GetTempPath(), "galterex-quiet-" + Guid.NewGuid() + ".wav");
            string output = Path.Combine(Path.GetTempPath(), "galterex-normalized-" + Guid.NewGuid() + ".wav");
            try
            {
                // One second of a 440 Hz tone at a quarter of full scale, 24 kHz mono 16-bit.
                SineWaveProvider32 tone = new SineWaveProvider32 { Frequency = 440, Amplitude = 0.25f };
                // The sine's rate and channel count match the writer's 24000 Hz mono format, so
                // 24000 samples make exactly one second.
                tone.SetWaveFormat(24000, 1);
                using (WaveFileWriter writer = new WaveFileWriter(input, new WaveFormat(24000, 16, 1)))
                {
                    float[] samples = new float[24000];
                    tone.Read(samples, 0, samples.Length);
                    writer.WriteSamples(samples, 0, samples.Length);
                }
                // The input peak is checked first, with room for 16-bit rounding, so that the
                // later gain of about 4 can be traced to the normalizer.
                Assert.InRange(peak(input), 0.24f, 0.26f);

                // The output format keeps 24 kHz mono, and every other stage is off, so only the
                // normalizer can change the level.
                Normalizer normalizer = new Normalizer
                {
                    InputFilePath = input,
                    OutputFilePath = output,
                    OutputFormat = OutputFormatTypes.Pcm24000Hz16bitMono,
                    ResamplerEnabled = false,
                    LowPassFilterEnabled = false,
                    HighPassFilterEnabled = false,
                    TrimEnabled = false,
                    CompressorEnabled = false,
                    FadeInOutEnabled = false,
                    NormalizerEnabled = true,
                    NormalizerFactor = 1.0f,
                };
                // The handler stores the completion args and signals the event; the test thread
                // blocks on it, because Start returns before the work is done.
                ManualResetEvent done = new ManualResetEvent(false);
                RunWorkerCompletedEventArgs result = null;
                normalizer.RunWorkerCompleted += (s, e) => { result = e; done.Set(); };
                normalizer.Start();

                Assert.True(done.WaitOne(30000), "the normalizer did not finish");
                // A null Error in the completion args means the work ended without an exception.
                Assert.Null(result.Error);
                Assert.True(File.Exists(output));
                // With NormalizerFactor 1.0, the 0.25 peak is scaled by about 4 to reach nearly
                // full scale; 0.95 to 1.0 allows for rounding.
                Assert.InRange(peak(output), 0.95f, 1.0f);
            }
            finally
            {
                File.Delete(input);
                File.Delete(output);
            }
        }

        private static float[] samplesOf(string path)
        {
            using (AudioFileReader reader = new AudioFileReader(path))
            {
                // AudioFileReader reports Length in bytes of its float output, 4 bytes a sample,
                // so a 2400-sample file gives Length 9600 and an array of 2400. One Read call is
                // expected to fill it.
                float[] samples = new float[(int)(reader.Length / 4)];
                reader.Read(samples, 0, samples.Length);
                return samples;
            }
        }

        /// <summary>Writes the samples as 24 kHz mono 16-bit and runs the normalizer on them.</summary>
        private static RunWorkerCompletedEventArgs process(float[] samples, string input, string output, bool normalize, bool fade)
        {
            // WriteSamples converts the floats to the writer's 16-bit format, so each value is
            // rounded to the nearest 16-bit step.
            using (WaveFileWriter writer = new WaveFileWriter(input, new WaveFormat(24000, 16, 1)))
            {
                writer.WriteSamples(samples, 0, samples.Length);
            }
            Normalizer normalizer = new Normalizer
            {
                InputFilePath = input,
                OutputFilePath = output,
                OutputFormat = OutputFormatTypes.Pcm24000Hz16bitMono,
                ResamplerEnabled = false,
                LowPassFilterEnabled = false,
                HighPassFilterEnabled = false,
                TrimEnabled = false,
                CompressorEnabled = false,
                FadeInOutEnabled = fade,
                FadeIn = 30,
                FadeOut = 30,
                NormalizerEnabled = normalize,
                NormalizerFactor = 1.0f,
            };
            ManualResetEvent done = new ManualResetEvent(false);
            RunWorkerCompletedEventArgs result = null;
            normalizer.RunWorkerCompleted += (s, e) => { result = e; done.Set(); };
            // Start returns at once; the wait below turns the background run into a blocking call
            // that returns the completion args.
            normalizer.Start();
            Assert.True(done.WaitOne(30000), "the normalizer did not finish");
            return result;
        }

        [Fact]
        public void NormalizerScalesAMonoFileByItsPeakAtAnOddSample()
        {
            string input = Path.Combine(Path.GetTempPath(), "galterex-oddpeak-" + Guid.NewGuid() + ".wav");
            string output = Path.Combine(Path.GetTempPath(), "galterex-normalized-" + Guid.NewGuid() + ".wav");
            try
            {
                // A quarter of full scale on the even samples, the peak of one half at sample 1.
                float[] samples = new float[2400];
                // Even samples hold 0.25 and odd samples -0.125, and sample 1 is raised to 0.5, so
                // the peak sits at an odd index. Normalizing scales by 2: sample 1 goes to about
                // 1.0 and sample 0 to about 0.5. If only even samples set the peak, the scale
                // would be 4 and sample 0 would reach 1.0, failing the check.
                for (int i = 0; i < samples.Length; i++) { samples[i] = (i % 2 == 0) ? 0.25f : -0.125f; }
                samples[1] = 0.5f;

                Assert.Null(process(samples, input, output, true, false).Error);
                float[] normalized = samplesOf(output);
                Assert.InRange(normalized[1], 0.95f, 1.0f);
                Assert.InRange(normalized[0], 0.45f, 0.55f);
            }
            finally
            {
                File.Delete(input);
                File.Delete(output);
            }
        }

        [Fact]
        public void FadeInOutOfASilentFileWritesTheFile()
        {
            string input = Path.Combine(Path.GetTempPath(), "galterex-silent-" + Guid.NewGuid() + ".wav");
            string output = Path.Combine(Path.GetTempPath(), "galterex-faded-" + Guid.NewGuid() + ".wav");
            try
            {
                // A file of 24000 zeros has a peak of 0; the fade stage must still write the file
                // and keep all 24000 samples.
                Assert.Null(process(new float[24000], input, output, false, true).Error);
                Assert.True(File.Exists(output));
                Assert.Equal(24000, samplesOf(output).Length);
            }
            finally
            {
                File.Delete(input);
                File.Delete(output);
            }
        }

        [Fact]
        public void SineTestToneHasItsAmplitudeAndFrequency()
        {
            // 1000 Hz at 8000 Hz is 8 samples a cycle, so the 80 samples requested cover 10 whole
            // cycles.
            SineWaveProvider32 tone = new SineWaveProvider32 { Frequency = 1000, Amplitude = 0.5f };
            tone.SetWaveFormat(8000, 1);
            float[] samples = new float[80];
            Assert.Equal(80, tone.Read(samples, 0, samples.Length));
            float max = 0;
            foreach (float s in samples) { max = Math.Max(max, Math.Abs(s)); }
            // The sampled peak may fall just short of the crest, so the lower bound is slightly
            // below the 0.5 amplitude.
            Assert.InRange(max, 0.49f, 0.5f);
            // 1 kHz at 8 kHz repeats every 8 samples.
            for (int i = 8; i < samples.Length; i++) { Assert.Equal(samples[i - 8], samples[i], 3); }
        }

        [Fact]
        public void Mp3FrameInfoIsReadFromAFrameHeader()
        {
            // MPEG-1 layer III, 128 kbit/s, 44.1 kHz, joint stereo, no padding: 417 bytes a frame.
            byte[] frame = new byte[417];
            frame[0] = 0xFF; frame[1] = 0xFB; frame[2] = 0x90; frame[3] = 0x64;
            // Three copies of the frame back to back let the reader find consecutive frames;
            // everything after the 4 header bytes is zero.
            byte[] stream = new byte[frame.Length * 3];
            for (int i = 0; i < 3; i++) { Array.Copy(frame, 0, stream, i * frame.Length, frame.Length); }

            Mp3FrameInfo info = new Mp3FrameInfo(Mp3Frame.LoadFromStream(new MemoryStream(stream)));
            Assert.Equal(44100, info.SampleRate);
            Assert.Equal(128000, info.BitRate);
            // 144 × 128000 / 44100 = 417.96, which truncates to 417 bytes when there is no
            // padding.
            Assert.Equal(417, info.FrameLength);
            Assert.Equal(MpegLayer.Layer3, info.MpegLayer);
            // MPEG-1 layer III frames carry 1152 samples each.
            Assert.Equal(1152, info.SampleCount);

            using (Mp3Reader reader = new Mp3Reader(new MemoryStream(stream)))
            {
                // FrameCount matches the three copies written into the stream.
                Assert.Equal(3, reader.FrameCount);
                Assert.Equal(128000, reader.BitRate);
            }
        }
    }
}
