using System.Text;

using RouterLibrary.Devices;

namespace RouterControls.Forms
{
    /// <summary>
    /// Shows the GPS location a satellite terminal reports. It follows the device's property changes while it is open.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class SatelliteTerminalDeviceDialogGpsLocationInformation : DeviceStatusTextDialog<ViasatTerminalNetworkDevice>
    {
        public ViasatTerminalNetworkDevice SatelliteTerminal
        {
            get { return StatusDevice; }
            set { StatusDevice = value; }
        }

        public SatelliteTerminalDeviceDialogGpsLocationInformation()
            : base("GPS Location Information")
        {
        }

        protected override void AppendStatus(StringBuilder text, ViasatTerminalNetworkDevice device)
        {
            text.AppendLine("GPS location: " + device.GpsLocationInformation);
        }
    }
}
