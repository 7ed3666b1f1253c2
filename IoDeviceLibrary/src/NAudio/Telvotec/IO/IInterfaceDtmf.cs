using System.Runtime.InteropServices;

namespace NAudio.Telvotec.IO
{
    /// <summary>
    /// The DTMF audio interface (InterfaceDtmf); a channel the DTMF devices can drive.
    /// </summary>
    [ComVisible(false)]
    public interface IInterfaceDtmf : IInterfaceDtmfControl
    {
    }
}
