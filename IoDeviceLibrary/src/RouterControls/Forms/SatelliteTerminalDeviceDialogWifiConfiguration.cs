using System.Text;

using RouterLibrary.Devices;

namespace RouterControls.Forms
{
    /// <summary>
    /// Shows the Wi-Fi configuration a satellite terminal reports. It follows the device's property changes while it is open.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class SatelliteTerminalDeviceDialogWifiConfiguration : DeviceStatusTextDialog<ViasatTerminalNetworkDevice>
    {
        public ViasatTerminalNetworkDevice SatelliteTerminal
        {
            get { return StatusDevice; }
            set { StatusDevice = value; }
        }

        public SatelliteTerminalDeviceDialogWifiConfiguration()
            : base("Wi-Fi Configuration")
        {
        }

        protected override void AppendStatus(StringBuilder text, ViasatTerminalNetworkDevice device)
        {
            text.AppendLine("Wi-Fi configuration: " + device.WiFiConfiguration);
        }
    }
}
