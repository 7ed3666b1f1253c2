using System.Text;

using RouterLibrary.Devices;

namespace RouterControls.Forms
{
    /// <summary>
    /// Shows the LTE state of a router: whether LTE is there, the LTE interface and its info, and the cells found by the scan. It follows the device's property changes while it is open.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class RouterDeviceDialogLteStatus : DeviceStatusTextDialog<MikroTikRouterDevice>
    {
        public MikroTikRouterDevice Router
        {
            get { return StatusDevice; }
            set { StatusDevice = value; }
        }

        public RouterDeviceDialogLteStatus()
            : base("LTE Status")
        {
        }

        protected override void AppendStatus(StringBuilder text, MikroTikRouterDevice device)
        {
            text.AppendLine("LTE available: " + device.LteAvailable);
            text.AppendLine("Interface: " + device.LteInterfacePrintFields);
            text.AppendLine("Info: " + device.LteInterfaceInfo);
            foreach (object scan in device.LteInterfaceScans)
            {
                text.AppendLine("Scan: " + scan);
            }
        }
    }
}
