using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using RouterLibrary.Devices;

namespace RouterControls.Forms
{
    /// <summary>
    /// Shows the LTE state of a router: whether LTE is there, the LTE interface and its info, and the cells found by the scan. It follows the device's property changes while it is open.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class RouterDeviceDialogLteStatus : Form
    {
        private readonly TextBox textBoxStatus;
        private MikroTikRouterDevice router;

        public MikroTikRouterDevice Router
        {
            get { return router; }
            set
            {
                if (router != null)
                {
                    router.PropertyChanged -= device_PropertyChanged;
                }
                router = value;
                if (router != null)
                {
                    router.PropertyChanged += device_PropertyChanged;
                }
                updateStatus();
            }
        }

        public RouterDeviceDialogLteStatus()
        {
            Text = "LTE Status";
            ClientSize = new Size(420, 260);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            textBoxStatus = new TextBox { Multiline = true, ReadOnly = true, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Vertical };
            Controls.Add(textBoxStatus);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            Router = null;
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
            MikroTikRouterDevice device = router;
            if (device == null)
            {
                textBoxStatus.Text = string.Empty;
                return;
            }
            StringBuilder text = new StringBuilder();
            text.AppendLine("LTE available: " + device.LteAvailable);
            text.AppendLine("Interface: " + device.LteInterfacePrintFields);
            text.AppendLine("Info: " + device.LteInterfaceInfo);
            foreach (object scan in device.LteInterfaceScans)
            {
                text.AppendLine("Scan: " + scan);
            }
            textBoxStatus.Text = text.ToString();
        }
    }
}
