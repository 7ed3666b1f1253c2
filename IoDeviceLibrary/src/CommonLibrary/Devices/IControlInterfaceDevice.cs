using System.Runtime.InteropServices;

namespace CommonLibrary.Devices
{
    /// <summary>
    /// A device driven by commands over an interface port (ControlInterfaceDevice).
    /// </summary>
    [ComVisible(false)]
    public interface IControlInterfaceDevice : IControlDevice
    {
    }
}
