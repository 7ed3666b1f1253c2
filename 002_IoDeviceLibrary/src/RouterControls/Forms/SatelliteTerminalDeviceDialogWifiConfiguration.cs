using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using RouterLibrary.Devices;

namespace RouterControls.Forms
{
    /// <summary>
    /// Shows the Wi-Fi configuration a satellite terminal reports. It follows the device's property changes while it is open.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class SatelliteTerminalDeviceDialogWifiConfiguration : Form
    {
        private readonly TextBox textBoxStatus;
        private ViasatTerminalNetworkDevice satelliteTerminal;

        public ViasatTerminalNetworkDevice SatelliteTerminal
        {
            get { return satelliteTerminal; }
            set
            {
                if (satelliteTerminal != null)
                {
                    satelliteTerminal.PropertyChanged -= device_PropertyChanged;
                }
                satelliteTerminal = value;
                if (satelliteTerminal != null)
                {
                    satelliteTerminal.PropertyChanged += device_PropertyChanged;
                }
                updateStatus();
            }
        }

        public SatelliteTerminalDeviceDialogWifiConfiguration()
        {
            Text = "Wi-Fi Configuration";
            ClientSize = new Size(420, 260);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            textBoxStatus = new TextBox { Multiline = true, ReadOnly = true, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Vertical };
            Controls.Add(textBoxStatus);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            SatelliteTerminal = null;
            base.OnFormClosed(e);
        }

        private void device_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (IsDisposed)
            {
                return;
            }
            if (InvokeRequired)
            {
                BeginInvoke(new Action(updateStatus));
                return;
            }
            updateStatus();
        }

        private void updateStatus()
        {
            ViasatTerminalNetworkDevice device = satelliteTerminal;
            if (device == null)
            {
                textBoxStatus.Text = string.Empty;
                return;
            }
            StringBuilder text = new StringBuilder();
            text.AppendLine("Wi-Fi configuration: " + device.WiFiConfiguration);
            textBoxStatus.Text = text.ToString();
        }
    }
}
