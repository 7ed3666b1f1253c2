using System.Windows.Forms;
using CommonControls.UserControls;
using CommonLibrary.Devices;

namespace CommonControls.Forms
{
    /// <summary>
    /// A window with the message console of a control device.
    /// </summary>
    public class ControlDeviceDialogMessageConsole : FormBase
    {
        private readonly ControlDeviceUserControlMessageConsole console = new ControlDeviceUserControlMessageConsole();

        public ControlDeviceDialogMessageConsole()
        {
            console.Dock = DockStyle.Fill;
            PanelMain.Controls.Add(console);
            ClientSize = console.Size;
            Name = "ControlDeviceDialogMessageConsole";
        }

        public ICommunicationsDevice Device
        {
            get { return console.Device; }
            set
            {
                console.Device = value;
                Text = value == null ? string.Empty : value.DeviceName;
            }
        }
    }

    /// <summary>
    /// A window that shows rows of XML output (e.g. the alerts received) in a grid.
    /// </summary>
    public class FormXmlOutputDataGrid : FormBase
    {
        private readonly DataGridView dataGridView = new DataGridView();

        public FormXmlOutputDataGrid()
        {
            dataGridView.Dock = DockStyle.Fill;
            dataGridView.ReadOnly = true;
            dataGridView.AllowUserToAddRows = false;
            PanelMain.Controls.Add(dataGridView);
            Name = "FormXmlOutputDataGrid";
        }

        public DataGridView DataGridView
        {
            get { return dataGridView; }
        }
    }
}
