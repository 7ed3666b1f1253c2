using System;
using System.Collections.Generic;
using System.Diagnostics;
using CommonLibrary;
using NAudio.Wave;

namespace NAudio.Telvotec.Dsp
{
    /// <summary>
    /// Builds a DTMF tone sequence: each key added becomes its row and column tone pair, played
    /// (Read) for TONE_MILLISECONDS each followed by PAUSE_MILLISECONDS of silence, 8 kHz mono.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class DtmfGenerator : ISampleProvider
    {
        private const string className = "DtmfGenerator";

        public const int TONE_MILLISECONDS = 100;
        public const int PAUSE_MILLISECONDS = 100;
        private const float TONE_AMPLITUDE = 0.25f;

        internal static readonly double[] rowFrequencies = { 697, 770, 852, 941 };
        internal static readonly double[] columnFrequencies = { 1209, 1336, 1477, 1633 };

        private readonly List<double[]> toneSequence = new List<double[]>();
        private readonly WaveFormat waveFormat = WaveFormat.CreateIeeeFloatWaveFormat(8000, 1);
        private long position;

        public WaveFormat WaveFormat
        {
            get { return waveFormat; }
        }

        /// <summary>
        /// Appends the key's tone pair (low, high frequency in Hz) to the sequence.
        /// </summary>
        public void AddDtmfKey(DtmfKeys key)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + "::AddDtmfKey: " + key);
            int index = (int)key;
            toneSequence.Add(new double[] { rowFrequencies[index / 4], columnFrequencies[index % 4] });
        }

        /// <summary>
        /// The next samples of the sequence; 0 once every key has been played.
        /// </summary>
        public int Read(float[] buffer, int offset, int count)
        {
            int rate = waveFormat.SampleRate;
            long toneSamples = rate * TONE_MILLISECONDS / 1000;
            long keySamples = toneSamples + rate * PAUSE_MILLISECONDS / 1000;
            int read = 0;
            while (read < count && position < keySamples * toneSequence.Count)
            {
                double[] tone = toneSequence[(int)(position / keySamples)];
                long n = position % keySamples;
                buffer[offset + read] = n >= toneSamples ? 0f : (float)(TONE_AMPLITUDE *
                    (Math.Sin(2 * Math.PI * tone[0] * n / rate) + Math.Sin(2 * Math.PI * tone[1] * n / rate)));
                position++;
                read++;
            }
            return read;
        }
    }
}
