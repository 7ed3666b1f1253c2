/*
 * Collects a network device's name, IP address and control port in three text boxes and, on OK,
 * turns them into a discovery response. The constructor builds the controls through
 * InitializeComponent, which adds each labelled row with addRow. Pressing OK or Enter runs
 * ApplyEntries, which checks address and port and shows an error, keeping the dialog open, on
 * failure. Otherwise it sets NetworkDevice before closing. Cancel or Escape closes without running
 * ApplyEntries.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Net;
using System.Windows.Forms;
using CommonLibrary.Protocol;

namespace CommonControls.Forms
{
    /// <summary>
    /// Asks for a network device that discovery did not find: its name, IP address and control
    /// port. With OK, NetworkDevice describes it (as a discovery response, from which the device
    /// manager makes the device).
    /// </summary>
    public class DialogAddNewNetworkDevice : DialogBase
    {
        private TextBox textBoxDeviceName;
        private TextBox textBoxIpAddress;
        private TextBox textBoxControlPort;
        private Button buttonOk;
        private Button buttonCancel;

        public DialogAddNewNetworkDevice()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The device entered; null until the dialog was closed with valid entries.
        /// </summary>
        public IDiscoveryResponse NetworkDevice { get; private set; }

        public string DeviceName
        {
            get { return textBoxDeviceName.Text; }
            set { textBoxDeviceName.Text = value; }
        }

        public string IpAddress
        {
            get { return textBoxIpAddress.Text; }
            set { textBoxIpAddress.Text = value; }
        }

        public int ControlPort
        {
            get
            {
                int port;
                // Text that is not a whole number, including empty text, reads as 0, which
                // ApplyEntries then rejects as a port.
                return int.TryParse(textBoxControlPort.Text, NumberStyles.Integer, CultureInfo.InvariantCulture, out port) ? port : 0;
            }
            set { textBoxControlPort.Text = value.ToString(CultureInfo.InvariantCulture); }
        }

        /// <summary>
        /// Takes the entries; false (and a message) when the address or port is not valid.
        /// </summary>
        public bool ApplyEntries()
        {
            IPAddress address;
            // Surrounding spaces are ignored for parsing, but the error message shows the text as
            // typed.
            if (!IPAddress.TryParse(IpAddress.Trim(), out address))
            {
                ShowMessageDialog("Not a valid IP address: " + IpAddress, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            // Only 1 through IPEndPoint.MaxPort (65535) pass; for example 70000, or the 0 from
            // unparsable text, fails here.
            if (ControlPort <= 0 || ControlPort > IPEndPoint.MaxPort)
            {
                ShowMessageDialog("Not a valid port: " + textBoxControlPort.Text, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            // The address is stored in the parsed address's own text form rather than as typed,
            // and the name is trimmed.
            DiscoveryResponse response = new DiscoveryResponse(address.ToString(), DeviceName.Trim(), string.Empty);
            response.ControlPort = ControlPort;
            NetworkDevice = response;
            return true;
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            // Invalid entries return before DialogResult is set, so the dialog stays open for
            // correction.
            if (!ApplyEntries())
                return;

            DialogResult = DialogResult.OK;
            Close();
        }

        private TextBox addRow(int row, string text)
        {
            Label label = new Label();
            label.Text = text;
            label.AutoSize = true;
            // Rows are 28 pixels apart and each label sits 3 pixels below its text box; row 2 puts
            // the box at y 68 and the label at 71.
            label.Location = new Point(12, 15 + row * 28);
            TextBox textBox = new TextBox();
            textBox.Location = new Point(110, 12 + row * 28);
            textBox.Size = new Size(160, 20);
            PanelMain.Controls.Add(label);
            PanelMain.Controls.Add(textBox);
            return textBox;
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.textBoxDeviceName = addRow(0, StringResourceManager.Instance.Device);
            this.textBoxIpAddress = addRow(1, StringResourceManager.Instance.IpAddress);
            this.textBoxControlPort = addRow(2, StringResourceManager.Instance.ControlPort);
            this.buttonOk = new Button();
            this.buttonOk.Text = StringResourceManager.Instance.OK;
            this.buttonOk.Location = new Point(114, 100);
            this.buttonOk.Click += new EventHandler(buttonOk_Click);
            this.buttonCancel = new Button();
            this.buttonCancel.Text = StringResourceManager.Instance.Cancel;
            this.buttonCancel.Location = new Point(195, 100);
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.PanelMain.Controls.Add(this.buttonOk);
            this.PanelMain.Controls.Add(this.buttonCancel);
            this.AcceptButton = this.buttonOk;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(284, 135);
            this.Name = "DialogAddNewNetworkDevice";
            this.Text = StringResourceManager.Instance.AddNew;
            this.ResumeLayout(false);
        }
    }
}
