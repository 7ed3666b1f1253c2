using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace RouterControls.Forms
{
    /// <summary>
    /// A window that shows some of a device's state as lines of text. It follows the device's property changes while it is open; derived dialogs write the lines.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public abstract class DeviceStatusTextDialog<TDevice> : Form
        where TDevice : class, INotifyPropertyChanged
    {
        private readonly TextBox textBoxStatus;
        private TDevice device;

        protected DeviceStatusTextDialog(string text)
        {
            Text = text;
            ClientSize = new Size(420, 260);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            textBoxStatus = new TextBox { Multiline = true, ReadOnly = true, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Vertical };
            Controls.Add(textBoxStatus);
        }

        /// <summary>
        /// The device shown; the derived dialog's device property reads and sets it.
        /// </summary>
        protected TDevice StatusDevice
        {
            get { return device; }
            set
            {
                if (device != null)
                {
                    device.PropertyChanged -= device_PropertyChanged;
                }
                device = value;
                if (device != null)
                {
                    device.PropertyChanged += device_PropertyChanged;
                }
                updateStatus();
            }
        }

        /// <summary>
        /// Writes the lines for the device (never null).
        /// </summary>
        protected abstract void AppendStatus(StringBuilder text, TDevice device);

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            StatusDevice = null;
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
            TDevice shown = device;
            if (shown == null)
            {
                textBoxStatus.Text = string.Empty;
                return;
            }
            StringBuilder text = new StringBuilder();
            AppendStatus(text, shown);
            textBoxStatus.Text = text.ToString();
        }
    }
}
