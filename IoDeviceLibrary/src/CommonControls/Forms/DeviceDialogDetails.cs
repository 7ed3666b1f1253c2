/*
 * Shows a device's property lines, one per line, in a read-only text box. The text is rebuilt from
 * the device's ToStringArray each time the device is swapped or one of its properties changes.
 */
using System;
using System.Windows.Forms;

namespace CommonControls.Forms
{
    /// <summary>
    /// A window with the details of a device: its property lines (ToStringArray), refreshed when
    /// the device changes.
    /// </summary>
    public class DeviceDialogDetails : DeviceDialog
    {
        private readonly TextBox textBoxDetails = new TextBox();

        public DeviceDialogDetails()
        {
            textBoxDetails.Multiline = true;
            textBoxDetails.ReadOnly = true;
            textBoxDetails.ScrollBars = ScrollBars.Both;
            // Wrapping is off so each property stays on its own line, and the box scrolls sideways
            // instead.
            textBoxDetails.WordWrap = false;
            textBoxDetails.Dock = DockStyle.Fill;
            textBoxDetails.Name = "textBoxDetails";
            PanelMain.Controls.Add(textBoxDetails);
            Text = StringResourceManager.Instance.Details;
        }

        /// <summary>
        /// The details shown.
        /// </summary>
        public string Details
        {
            get { return textBoxDetails.Text; }
        }

        protected override void HandleDeviceChanged()
        {
            base.HandleDeviceChanged();
            // The base handling runs first, then the text is rebuilt for the new device.
            showDetails();
        }

        protected override void HandleDevicePropertyChanged()
        {
            base.HandleDevicePropertyChanged();
            // The whole text is rebuilt on any property change, not only the changed line.
            showDetails();
        }

        private void showDetails()
        {
            // With no device, or when the device returns null, the box is cleared.
            string[] lines = Device != null ? Device.ToStringArray() : null;
            textBoxDetails.Text = lines == null ? string.Empty : string.Join(Environment.NewLine, lines);
        }
    }
}
