using System;
using System.Reflection;
using NAudio.Telvotec.AudioIo;
using NAudio.Telvotec.Dsp;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;
using Xunit;

namespace GalteRex.Tests.NAudio
{
    [Collection("Audio input manager")]
    public class DtmfDetectorTests
    {
        /// <summary>
        /// The tone sequence of the keys made by the code's own DtmfGenerator, after delayBySamples
        /// of quiet line, scaled by gain and with noise (of full scale) added, recorded 16-bit at
        /// 8 kHz, in whole 20 ms buffers.
        /// </summary>
        private static byte[] record(DtmfKeys[] keys, int delayBySamples, float gain, double noise)
        {
            DtmfGenerator generator = new DtmfGenerator();
            foreach (DtmfKeys key in keys)
            {
                generator.AddDtmfKey(key);
            }
            int samples = delayBySamples + keys.Length * 8000 * (DtmfGenerator.TONE_MILLISECONDS + DtmfGenerator.PAUSE_MILLISECONDS) / 1000;
            float[] line = new float[(samples + 159) / 160 * 160];
            new OffsetSampleProvider(generator) { DelayBySamples = delayBySamples }.Read(line, 0, line.Length);
            Random random = new Random(1);
            byte[] recorded = new byte[line.Length * 2];
            for (int i = 0; i < line.Length; i++)
            {
                BitConverter.GetBytes((short)((gain * line[i] + (random.NextDouble() - 0.5) * noise) * short.MaxValue)).CopyTo(recorded, 2 * i);
            }
            return recorded;
        }

        /// <summary>
        /// Hands the recording to the audio input manager the detector listens to, buffer by
        /// buffer as its wave-in would (there is no sound card), and returns the keys heard.
        /// </summary>
        private static string detect(DtmfDetector detector, byte[] recorded)
        {
            // The first buffer starts an FFT block, as after the manager's StartRecording on a
            // machine with a sound card (here it returns before, having no input to record).
            typeof(AudioInputDeviceManager).GetField("fftBuffer", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(AudioInputDeviceManager.Instance, null);
            MethodInfo waveInDataAvailable = typeof(AudioInputDeviceManager).GetMethod("waveIn_DataAvailable", BindingFlags.Instance | BindingFlags.NonPublic);
            for (int offset = 0; offset < recorded.Length; offset += 320)
            {
                byte[] buffer = new byte[320];
                Array.Copy(recorded, offset, buffer, 0, 320);
                waveInDataAvailable.Invoke(AudioInputDeviceManager.Instance, new object[] { null, new WaveInEventArgs(buffer, buffer.Length) });
            }
            return detector.DtmfKeyDetected;
        }

        private static string detect(byte[] recorded)
        {
            DtmfDetector detector = new DtmfDetector();
            try
            {
                detector.StartRecording();
                return detect(detector, recorded);
            }
            finally
            {
                detector.StopRecording();
            }
        }

        private static readonly DtmfKeys[] digits = { DtmfKeys.Key1, DtmfKeys.Key5, DtmfKeys.Key9, DtmfKeys.KeyStar, DtmfKeys.Key0, DtmfKeys.KeyPound, DtmfKeys.KeyD };

        /// <summary>
        /// Job: the DTMF detector hears the digits of a tone sequence, recorded by the audio input
        /// manager it listens to. The line is quiet for 100 ms before the first digit, with a real
        /// line's faint noise.
        /// </summary>
        [Fact]
        public void DtmfDetector_DetectsTheGeneratedDigits()
        {
            byte[] recorded = record(digits, 800, 1, 0.0006);
            DtmfDetector detector = new DtmfDetector();
            try
            {
                detector.StartRecording();
                Assert.True(detector.IsActive);
                Assert.Equal("Key1, Key5, Key9, KeyStar, Key0, KeyPound, KeyD, ", detect(detector, recorded));
            }
            finally
            {
                detector.StopRecording();
            }
            Assert.False(detector.IsActive);
        }

        /// <summary>
        /// A detector disposed while another listens to the same audio input manager hears no more,
        /// and the other still hears the key.
        /// </summary>
        [Fact]
        public void DtmfDetector_DisposedWhileAnotherListensHearsNoMore()
        {
            DtmfDetector disposed = new DtmfDetector();
            DtmfDetector listening = new DtmfDetector();
            try
            {
                disposed.StartRecording();
                listening.StartRecording();
                disposed.Dispose();
                Assert.Equal("Key5, ", detect(listening, record(new[] { DtmfKeys.Key5 }, 800, 1, 0.0006)));
                Assert.Equal(string.Empty, disposed.DtmfKeyDetected);
                Assert.False(disposed.IsActive);
            }
            finally
            {
                listening.StopRecording();
            }
        }

        /// <summary>
        /// A digitally silent line (every sample 0, so every FFT bin 0) is no key: the pauses
        /// between the digits arm the detector for the next one.
        /// </summary>
        [Fact]
        public void DtmfDetector_HearsDigitsBetweenSilentPauses()
        {
            Assert.Equal("Key1, Key5, Key9, KeyStar, Key0, KeyPound, KeyD, ", detect(record(digits, 800, 1, 0)));
        }

        /// <summary>
        /// A key is read by its tones' level, whatever their phase in the analysed blocks: a key
        /// starting 88 samples into a block is not taken for another, nor a quiet key (some 50 dB
        /// below full scale, well above the threshold) starting 40 samples in missed.
        /// </summary>
        [Theory]
        [InlineData(DtmfKeys.KeyA, 800 + 88, 1f)]
        [InlineData(DtmfKeys.Key1, 800 + 40, 0.01f)]
        public void DtmfDetector_ReadsAKeyWhateverItsPhase(DtmfKeys key, int delayBySamples, float gain)
        {
            Assert.Equal(key + ", ", detect(record(new[] { key }, delayBySamples, gain, 0.0006)));
        }
    }
}
