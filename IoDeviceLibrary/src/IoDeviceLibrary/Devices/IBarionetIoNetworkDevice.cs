/*
 * Combines the Barionet I/O contract with a network socket device and adds a settable interval for
 * data statistics timing.
 */
using CommonLibrary.Devices;
using CommonLibrary.Protocol;
using System.Xml.Serialization;

namespace IoDeviceLibrary.Devices
{
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public interface IBarionetIoNetworkDevice : IBarionetIoDevice, INetworkSocketDevice
    {
        double DataStatsTimerInterval { get; set; }
    }
}
