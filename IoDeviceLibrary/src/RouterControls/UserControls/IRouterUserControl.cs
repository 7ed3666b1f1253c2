/*
 * Contracts for UI controls bound to a router and to a satellite terminal. Each exposes a settable
 * device reference on top of IDeviceUserControl.
 */
using CommonControls.UserControls;
using RouterLibrary.Devices;
using System.Runtime.InteropServices;

namespace RouterControls.UserControls
{
    [ComVisible(false)]
    public interface IRouterUserControl : IDeviceUserControl
    {
        MikroTikRouterDevice Router { get; set; }
    }

    [ComVisible(false)]
    public interface ISatelliteTerminalUserControl : IDeviceUserControl
    {
        ViasatTerminalNetworkDevice SatelliteTerminal { get; set; }
    }
}
