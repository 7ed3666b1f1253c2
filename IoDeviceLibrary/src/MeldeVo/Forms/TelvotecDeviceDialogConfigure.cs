/*
 * Edits a unit's network configuration and sends it in one UpdateConfiguration call.
 * HandleDeviceChanged fills the boxes from the unit whenever the base dialog's device changes.
 * ApplyChanges trims and validates the entries, skips the call when nothing differs, and on
 * success records ChangesApplied and whether the IP address changed. OK closes the dialog only
 * when ApplyChanges returns true, so invalid input or a refused update leaves it open.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using CommonLibrary;
using CommonLibrary.Devices;
using ObneVex.Devices;

namespace MeldeVo.Forms
{
    /// <summary>
    /// Configures the network settings of a Telvotec unit (name, address, mask, gateway and
    /// address mode) through its UpdateConfiguration. The main window reads ChangesApplied and,
    /// when the address changed, RemoveSelectedDeviceFromList: the list entry then no longer
    /// reaches the unit.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TelvotecDeviceDialogConfigure : TelvotecDeviceDialog
    {
        private const string className = "TelvotecDeviceDialogConfigure";

        private TextBox textBoxDeviceName;
        private TextBox textBoxIpAddress;
        private TextBox textBoxSubnetMask;
        private TextBox textBoxGatewayIpAddress;
        private CheckBox checkBoxDhcp;
        private Button buttonOk;
        private Button buttonCancel;

        public TelvotecDeviceDialogConfigure()
        {
            string methodName = "::TelvotecDeviceDialogConfigure";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            InitializeComponent();
        }

        /// <summary>
        /// True once the entries were sent to the unit.
        /// </summary>
        public bool ChangesApplied { get; private set; }

        /// <summary>
        /// True when the applied configuration gave the unit another IP address.
        /// </summary>
        public bool RemoveSelectedDeviceFromList { get; private set; }

        /// <summary>
        /// The unit as a network unit that takes a new configuration; null for other units.
        /// </summary>
        protected ITelvotecNetworkDevice TelvotecNetworkDevice
        {
            // Null when the device is not a network unit; the boxes are then emptied and
            // ApplyChanges returns false without a message.
            get { return Device as ITelvotecNetworkDevice; }
        }

        protected override void HandleDeviceChanged()
        {
            string methodName = "::HandleDeviceChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            ITelvotecNetworkDevice device = TelvotecNetworkDevice;
            textBoxDeviceName.Text = device != null ? device.DeviceName : string.Empty;
            textBoxIpAddress.Text = device != null ? device.RemoteIpAddress : string.Empty;
            textBoxSubnetMask.Text = device != null ? device.SubnetMask : string.Empty;
            textBoxGatewayIpAddress.Text = device != null ? device.IpGatewayAddress : string.Empty;
            // Only the DHCP mode checks the box; with no network device every box is cleared and
            // the box is unchecked.
            checkBoxDhcp.Checked = device != null && device.DhcpConfiguration == AddressConfigurationType.DHCP;

            base.HandleDeviceChanged();
        }

        /// <summary>
        /// Checks the entries and, when any differs from the unit's, applies them. False (and a
        /// message) when an address entry is not valid.
        /// </summary>
        public bool ApplyChanges()
        {
            string methodName = "::ApplyChanges";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            ITelvotecNetworkDevice device = TelvotecNetworkDevice;
            if (device == null)
            {
                return false;
            }

            // Every unchecked state maps to Static.
            AddressConfigurationType dhcpConfiguration = checkBoxDhcp.Checked ? AddressConfigurationType.DHCP : AddressConfigurationType.Static;
            string ipAddress = textBoxIpAddress.Text.Trim();
            string subnetMask = textBoxSubnetMask.Text.Trim();
            string gatewayIpAddress = textBoxGatewayIpAddress.Text.Trim();
            string deviceName = textBoxDeviceName.Text.Trim();

            IPAddress address;
            // All three addresses must parse, even with DHCP checked. The first entry that fails
            // stops the check and is quoted in the message; the parsed values are discarded, and
            // the trimmed text itself is what gets compared and sent.
            foreach (string entry in new string[] { ipAddress, subnetMask, gatewayIpAddress })
            {
                if (!IPAddress.TryParse(entry, out address))
                {
                    ShowMessageDialog("Not a valid IP address: " + entry, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }

            // The comparison is on exact trimmed text, so an untouched form returns true without
            // sending anything or setting ChangesApplied, while any textual difference counts as a
            // change.
            if (deviceName == device.DeviceName &&
                ipAddress == device.RemoteIpAddress &&
                subnetMask == device.SubnetMask &&
                gatewayIpAddress == device.IpGatewayAddress &&
                dhcpConfiguration == device.DhcpConfiguration)
            {
                return true;
            }

            bool ipAddressChanged = ipAddress != device.RemoteIpAddress;
            try
            {
                device.UpdateConfiguration(ipAddress, subnetMask, deviceName, gatewayIpAddress, dhcpConfiguration);
            }
            catch (Exception ex)
            {
                // The unit refuses while the part that takes the configuration is not connected.
                ShowErrorDialog(ex.Message);
                // A refused update sets neither flag, and OK keeps the dialog open.
                return false;
            }
            // The flags are set only after a successful send; a later successful apply overwrites
            // RemoveSelectedDeviceFromList with its own result, while ChangesApplied stays true.
            ChangesApplied = true;
            RemoveSelectedDeviceFromList = ipAddressChanged;
            return true;
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            string methodName = "::buttonOk_Click";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // OK is also the AcceptButton, so pressing Enter takes this same validate-and-send
            // path.
            if (!ApplyChanges())
            {
                return;
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Adds one label and text box row at a 28-pixel pitch; row 3 puts its box at y = 12 + 3 ×
        /// 28 = 96, which leaves y = 126 free for the DHCP check box below it.
        /// </summary>
        private TextBox addRow(int row, string name, string text)
        {
            Label label = new Label();
            label.Text = text;
            label.AutoSize = true;
            label.Location = new Point(12, 15 + row * 28);
            TextBox textBox = new TextBox();
            textBox.Name = name;
            textBox.Location = new Point(130, 12 + row * 28);
            textBox.Size = new Size(160, 20);
            PanelMain.Controls.Add(label);
            PanelMain.Controls.Add(textBox);
            return textBox;
        }

        /// <summary>
        /// The rows are created in display order before the check box and buttons, which keeps the
        /// tab order top to bottom.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.textBoxDeviceName = addRow(0, "textBoxDeviceName", CommonControls.StringResourceManager.GetString("StringDeviceName"));
            this.textBoxIpAddress = addRow(1, "textBoxIpAddress", CommonControls.StringResourceManager.Instance.IpAddress);
            this.textBoxSubnetMask = addRow(2, "textBoxSubnetMask", CommonControls.StringResourceManager.GetString("StringSubnetMask"));
            this.textBoxGatewayIpAddress = addRow(3, "textBoxGatewayIpAddress", CommonControls.StringResourceManager.GetString("StringGatewayIpAddress"));
            this.checkBoxDhcp = new CheckBox();
            this.checkBoxDhcp.Name = "checkBoxDhcp";
            this.checkBoxDhcp.Text = "DHCP";
            this.checkBoxDhcp.AutoSize = true;
            this.checkBoxDhcp.Location = new Point(130, 126);
            this.buttonOk = new Button();
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Text = CommonControls.StringResourceManager.Instance.OK;
            this.buttonOk.Location = new Point(134, 158);
            this.buttonOk.Click += new EventHandler(buttonOk_Click);
            this.buttonCancel = new Button();
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Text = CommonControls.StringResourceManager.Instance.Cancel;
            this.buttonCancel.Location = new Point(215, 158);
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.PanelMain.Controls.Add(this.checkBoxDhcp);
            this.PanelMain.Controls.Add(this.buttonOk);
            this.PanelMain.Controls.Add(this.buttonCancel);
            this.AcceptButton = this.buttonOk;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(304, 192);
            this.Name = className;
            this.Text = CommonControls.StringResourceManager.GetString("StringConfigure");
            this.ResumeLayout(false);
        }
    }
}
