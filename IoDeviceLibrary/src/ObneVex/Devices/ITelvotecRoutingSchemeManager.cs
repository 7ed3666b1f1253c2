/*
 * Sets a numbered digital output or relay on or off, reaching the target through a multicast
 * endpoint.
 */
using CommonLibrary.BaseTypes;
using System.Runtime.InteropServices;

namespace ObneVex.Devices
{
    [ComVisible(false)]
    public interface ITelvotecRoutingSchemeManager
    {
        void SetDigitalOutput(NetworkDeviceEndPoint multicastEndpoint, int outputNumber, bool value);
        void SetRelay(NetworkDeviceEndPoint multicastEndpoint, int relayNumber, bool value);
    }
}
