using System.Runtime.InteropServices;

namespace NAudio.Telvotec.AudioIo
{
    /// <summary>
    /// Companding applied to 16 bit samples before they are streamed.
    /// </summary>
    [ComVisible(false)]
    public enum CompandingType
    {
        none,
        a_law,
        μ_law
    }
}
