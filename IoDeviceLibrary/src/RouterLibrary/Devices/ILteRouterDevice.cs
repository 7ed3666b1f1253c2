/*
 * Router contract with an LTE interface: availability, interface print and info fields, a scan-all
 * flag and a read-only list of scan results.
 */
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using RouterLibrary.Protocol.MikroTik;

namespace RouterLibrary.Devices
{
    [ComVisible(false)]
    public interface ILteRouterDevice : IRouterDevice
    {
        bool LteAvailable { get; }

        LteInterfacePrintFieldsType LteInterfacePrintFields { get; }

        bool LteScanAll { get; }

        ReadOnlyCollection<LteInterfaceScanFieldsType> LteInterfaceScans { get; }

        LteInterfaceInfoFieldsType LteInterfaceInfo { get; }
    }
}
