using System.Text;

using RouterLibrary.Devices;

namespace RouterControls.Forms
{
    /// <summary>
    /// Shows the GPS state of a router: whether GPS is there, its settings and the position it reports. It follows the device's property changes while it is open.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class RouterDeviceDialogGpsStatus : DeviceStatusTextDialog<MikroTikRouterDevice>
    {
        public MikroTikRouterDevice Router
        {
            get { return StatusDevice; }
            set { StatusDevice = value; }
        }

        public RouterDeviceDialogGpsStatus()
            : base("GPS Status")
        {
        }

        protected override void AppendStatus(StringBuilder text, MikroTikRouterDevice device)
        {
            text.AppendLine("GPS available: " + device.GpsAvailable);
            text.AppendLine("Settings: " + device.GpsPrintFields);
            text.AppendLine("Latitude: " + device.Latitude);
            text.AppendLine("Longitude: " + device.Longitude);
            text.AppendLine("Heading: " + device.Heading);
            text.AppendLine("Elevation: " + device.Elevation);
        }
    }
}
