using System.Collections.Generic;
using System.Diagnostics;
using CommonLibrary;

namespace NAudio.Telvotec.Dsp
{
    /// <summary>
    /// Builds a DTMF tone sequence: each key added becomes its row and column tone pair.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class DtmfGenerator
    {
        private const string className = "DtmfGenerator";

        private static readonly double[] rowFrequencies = { 697, 770, 852, 941 };
        private static readonly double[] columnFrequencies = { 1209, 1336, 1477, 1633 };

        private readonly List<double[]> toneSequence = new List<double[]>();

        /// <summary>
        /// Appends the key's tone pair (low, high frequency in Hz) to the sequence.
        /// </summary>
        public void AddDtmfKey(DtmfKeys key)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + "::AddDtmfKey: " + key);
            int index = (int)key;
            toneSequence.Add(new double[] { rowFrequencies[index / 4], columnFrequencies[index % 4] });
        }
    }
}
