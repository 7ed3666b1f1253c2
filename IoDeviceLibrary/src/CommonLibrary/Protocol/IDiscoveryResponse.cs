/*
 * Declares a discovery response with a device name, address, ports, connection state, raw
 * parameters and message, plus equality checks against devices and other responses.
 */
using System.Runtime.InteropServices;
using CommonLibrary.Devices;

namespace CommonLibrary.Protocol
{
    [ComVisible(false)]
    public interface IDiscoveryResponse
    {
        string DeviceName { get; set; }
        string IpAddress { get; set; }
        int ControlPort { get; set; }
        int StreamPort { get; set; }
        ConnectionStateType ConnectionState { get; set; }
        /// <summary>
        /// Read-only here, unlike the name, address and port members above.
        /// </summary>
        string MacAddress { get; }
        string DeviceDescription { get; }
        string[] Params { get; }
        string Message { get; }
        bool Equals(INetworkDevice value);
        bool Equals(IDiscoveryResponse value);
    }
}
