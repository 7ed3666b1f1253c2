using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using NAudio.Telvotec.Dsp;
using NAudio.Wave;
using Xunit;

namespace GalteRex.Tests.NAudio
{
    public class FormatConversionTests
    {
        /// <summary>
        /// Job: convert an audio file's format. The normalizer's resampler stage converts a
        /// 44.1 kHz stereo file to its output format (8 kHz 16-bit mono) through NAudio's
        /// WaveFormatConversionStream (resampleAcm, which the stage takes where the OS major
        /// version is below 6; above it takes the DMO resampler, a COM object Mono cannot make).
        /// The converted file holds the same tone, one second long.
        /// </summary>
        [Fact]
        public void ResamplerConvertsAWaveFileToTheOutputFormat()
        {
            string input = Path.Combine(Path.GetTempPath(), "galterex-44k-" + Guid.NewGuid() + ".wav");
            string output = Path.Combine(Path.GetTempPath(), "galterex-8k-" + Guid.NewGuid() + ".wav");
            try
            {
                using (WaveFileWriter writer = new WaveFileWriter(input, new WaveFormat(44100, 16, 2)))
                {
                    for (int i = 0; i < 44100; i++)
                    {
                        float sample = (float)(0.5 * Math.Sin(2 * Math.PI * 440 * i / 44100));
                        writer.WriteSample(sample);
                        writer.WriteSample(sample);
                    }
                }

                Normalizer normalizer = new Normalizer { OutputFormat = OutputFormatTypes.Pcm8000Hz16bitMono };
                MethodInfo resampleAcm = typeof(Normalizer).GetMethod("resampleAcm", BindingFlags.Instance | BindingFlags.NonPublic);
                Assert.Equal(output, resampleAcm.Invoke(normalizer, new object[] { new BackgroundWorker(), input, output }));

                using (WaveFileReader reader = new WaveFileReader(output))
                {
                    Assert.Equal(8000, reader.WaveFormat.SampleRate);
                    Assert.Equal(16, reader.WaveFormat.BitsPerSample);
                    Assert.Equal(1, reader.WaveFormat.Channels);
                    Assert.InRange(reader.SampleCount, 7990, 8000);
                    ISampleProvider samples = reader.ToSampleProvider();
                    float[] buffer = new float[8000];
                    int read = samples.Read(buffer, 0, buffer.Length);
                    for (int k = 0; k < read; k++)
                    {
                        double expected = 0.5 * Math.Sin(2 * Math.PI * 440 * k / 8000);
                        Assert.InRange(buffer[k], expected - 0.005, expected + 0.005);
                    }
                }
            }
            finally
            {
                File.Delete(input);
                File.Delete(output);
            }
        }
    }
}
