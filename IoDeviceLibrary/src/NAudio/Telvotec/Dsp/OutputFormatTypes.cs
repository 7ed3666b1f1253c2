using System.Runtime.InteropServices;

namespace NAudio.Telvotec.Dsp
{
    /// <summary>
    /// The formats the normalizer writes its output file in.
    /// </summary>
    [ComVisible(false)]
    public enum OutputFormatTypes
    {
        SameAsInput,
        Pcm8000Hz16bitMono,
        Pcm24000Hz16bitMono,
        Pcm44100Hz16bitStereo,
        Pcm48000Hz16bitStereo,
        Mp3,
    }
}
