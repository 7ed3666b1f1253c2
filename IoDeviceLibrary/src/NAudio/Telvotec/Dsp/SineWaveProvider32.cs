/*
 * Generates a sine tone as 32-bit float samples, filling each requested buffer from a sample
 * counter that carries over between Read calls.
 */
using System;
using NAudio.Wave;
using System.Runtime.InteropServices;

namespace NAudio.Telvotec.Dsp
{
    [ComVisible(false)]
    public class SineWaveProvider32 : WaveProvider32
    {
        int sample;

        public SineWaveProvider32()
        {
            Frequency = 1000;
            Amplitude = 0.25f; // let's not hurt our ears            
        }

        public float Frequency { get; set; }
        public float Amplitude { get; set; }

        public override int Read(float[] buffer, int offset, int sampleCount)
        {
            int sampleRate = WaveFormat.SampleRate;
            for (int n = 0; n < sampleCount; n++)
            {
                double sine = Amplitude * Math.Sin((2 * Math.PI * sample * Frequency) / sampleRate);
                buffer[n + offset] = (float)sine;
                sample++;
                // Wrapping at one second keeps the index small, but the phase stays continuous
                // only when Frequency is a whole number of hertz.
                if (sample >= sampleRate) sample = 0;
            }
            return sampleCount;
        }
    }
}
