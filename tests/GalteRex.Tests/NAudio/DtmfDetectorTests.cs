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
        /// Job: the DTMF detector hears the digits of a tone sequence made by the code's own
        /// DtmfGenerator, recorded (16-bit, 8 kHz) by the audio input manager it listens to. With
        /// no sound card the recorded buffers are handed to the manager as its wave-in would.
        /// </summary>
        [Fact]
        public void DtmfDetector_DetectsTheGeneratedDigits()
        {
            DtmfGenerator generator = new DtmfGenerator();
            DtmfKeys[] keys = { DtmfKeys.Key1, DtmfKeys.Key5, DtmfKeys.Key9, DtmfKeys.KeyStar, DtmfKeys.Key0, DtmfKeys.KeyPound, DtmfKeys.KeyD };
            foreach (DtmfKeys key in keys)
            {
                generator.AddDtmfKey(key);
            }
            // The line is quiet for 100 ms before the first digit, with a real line's faint noise.
            float[] line = new float[8000 / 10 + keys.Length * 8000 * (DtmfGenerator.TONE_MILLISECONDS + DtmfGenerator.PAUSE_MILLISECONDS) / 1000];
            new OffsetSampleProvider(generator) { DelayBy = TimeSpan.FromMilliseconds(100) }.Read(line, 0, line.Length);
            Random random = new Random(1);
            byte[] recorded = new byte[line.Length * 2];
            for (int i = 0; i < line.Length; i++)
            {
                BitConverter.GetBytes((short)((line[i] + (random.NextDouble() - 0.5) * 0.0006) * short.MaxValue)).CopyTo(recorded, 2 * i);
            }
            MethodInfo waveInDataAvailable = typeof(AudioInputDeviceManager).GetMethod("waveIn_DataAvailable", BindingFlags.Instance | BindingFlags.NonPublic);

            DtmfDetector detector = new DtmfDetector();
            try
            {
                detector.StartRecording();
                Assert.True(detector.IsActive);
                for (int offset = 0; offset < recorded.Length; offset += 320)
                {
                    byte[] buffer = new byte[320];
                    Array.Copy(recorded, offset, buffer, 0, 320);
                    waveInDataAvailable.Invoke(AudioInputDeviceManager.Instance, new object[] { null, new WaveInEventArgs(buffer, buffer.Length) });
                }
                Assert.Equal("Key1, Key5, Key9, KeyStar, Key0, KeyPound, KeyD, ", detector.DtmfKeyDetected);
            }
            finally
            {
                detector.StopRecording();
            }
            Assert.False(detector.IsActive);
        }
    }
}
