using CommonLibrary.Devices;

namespace RouterLibrary.Devices
{
    /// <summary>
    /// A satellite terminal driven by commands over its control port (ViasatTerminal).
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public interface ISatelliteTerminal : IControlInterfaceDevice
    {
    }

    /// <summary>
    /// A satellite terminal reached over the network (ViasatTerminalNetworkDevice).
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public interface ISatelliteTerminalNetworkDevice : ISatelliteTerminal, INetworkControlDevice
    {
    }
}
