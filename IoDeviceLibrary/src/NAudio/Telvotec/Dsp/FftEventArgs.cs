using System;
using System.Runtime.InteropServices;
using NAudio.Dsp;

namespace NAudio.Telvotec.Dsp
{
    /// <summary>
    /// One block of audio through the forward FFT: Result holds FftLength bins (Hamming windowed,
    /// scaled by 1/FftLength), bin i standing for i * SampleRate / FftLength Hz.
    /// </summary>
    [ComVisible(false)]
    public class FftEventArgs : EventArgs
    {
        public Complex[] Result { get; private set; }

        public FftEventArgs(Complex[] result)
        {
            Result = result;
        }
    }
}
