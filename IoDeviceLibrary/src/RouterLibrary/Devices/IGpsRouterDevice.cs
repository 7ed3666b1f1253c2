/*
 * Router contract with GPS: an availability flag plus the GPS print and monitor field sets.
 */
using System.Runtime.InteropServices;
using RouterLibrary.Protocol.MikroTik;

namespace RouterLibrary.Devices
{
    [ComVisible(false)]
    public interface IGpsRouterDevice : IRouterDevice
    {
        bool GpsAvailable { get; }

        SystemGpsPrintFieldsType GpsPrintFields { get; }

        SystemGpsMonitorFieldsType GpsMonitorFields { get; }
    }
}
