/*
 * Displays a device's name, MAC address, IP address, control port and stream port in read-only
 * label-and-box rows placed by addRow. The text properties pass straight through to their boxes.
 * The port properties write invariant-culture numbers and read them back through readPort, so a
 * box that holds no integer reads as 0.
 */
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace CommonControls.UserControls
{
    /// <summary>
    /// Shows the network properties of a device or discovery response, read-only: name, MAC
    /// address, IP address, control port and stream port.
    /// </summary>
    public class UserControlNetworkDevicePropertiesReadOnly : UserControlBase
    {
        private readonly TextBox textBoxDeviceName = new TextBox();
        private readonly TextBox textBoxMacAddress = new TextBox();
        private readonly TextBox textBoxIpAddress = new TextBox();
        private readonly TextBox textBoxControlPort = new TextBox();
        private readonly TextBox textBoxStreamPort = new TextBox();

        /// <summary>
        /// Rows are added while layout is suspended, so they are laid out once at ResumeLayout; the
        /// height of 134 fits the last row, whose box spans y 107 to 127.
        /// </summary>
        public UserControlNetworkDevicePropertiesReadOnly()
        {
            SuspendLayout();
            addRow(0, StringResourceManager.Instance.Device, textBoxDeviceName);
            addRow(1, StringResourceManager.Instance.MACAddress, textBoxMacAddress);
            addRow(2, StringResourceManager.Instance.IpAddress, textBoxIpAddress);
            addRow(3, StringResourceManager.Instance.ControlPort, textBoxControlPort);
            addRow(4, StringResourceManager.Instance.Stream, textBoxStreamPort);
            Size = new Size(230, 134);
            ResumeLayout(false);
        }

        public string DeviceName { get { return textBoxDeviceName.Text; } set { textBoxDeviceName.Text = value; } }
        public string MacAddress { get { return textBoxMacAddress.Text; } set { textBoxMacAddress.Text = value; } }
        public string IpAddress { get { return textBoxIpAddress.Text; } set { textBoxIpAddress.Text = value; } }
        public int ControlPort { get { return readPort(textBoxControlPort); } set { textBoxControlPort.Text = value.ToString(CultureInfo.InvariantCulture); } }
        public int StreamPort { get { return readPort(textBoxStreamPort); } set { textBoxStreamPort.Text = value.ToString(CultureInfo.InvariantCulture); } }

        /// <summary>
        /// Greys out the stream port (devices whose stream port is not shown).
        /// </summary>
        public void DisableStreamPort()
        {
            SetControlEnableState(textBoxStreamPort, false);
        }

        /// <summary>
        /// Empties every field.
        /// </summary>
        public void Clear()
        {
            foreach (TextBox textBox in new[] { textBoxDeviceName, textBoxMacAddress, textBoxIpAddress, textBoxControlPort, textBoxStreamPort })
                textBox.Text = string.Empty;
        }

        /// <summary>
        /// Parses with the same invariant culture the port setters use. Empty text, letters or a
        /// number beyond the int range make TryParse fail and give 0, while "8080" gives 8080.
        /// </summary>
        private static int readPort(TextBox textBox)
        {
            int port;
            return int.TryParse(textBox.Text, NumberStyles.Integer, CultureInfo.InvariantCulture, out port) ? port : 0;
        }

        /// <summary>
        /// Row n puts its box at y 3 + 26n and its label 3 pixels lower. Row 2, for example, has
        /// its box at y 55 and its label at y 58, and each box spans x 90 to 225.
        /// </summary>
        private void addRow(int row, string text, TextBox textBox)
        {
            Label label = new Label();
            label.Text = text;
            label.AutoSize = true;
            label.Location = new Point(3, 6 + row * 26);
            textBox.ReadOnly = true;
            textBox.Location = new Point(90, 3 + row * 26);
            textBox.Size = new Size(135, 20);
            Controls.Add(label);
            Controls.Add(textBox);
        }
    }
}
