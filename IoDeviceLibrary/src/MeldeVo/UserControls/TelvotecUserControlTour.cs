/*
 * Shows the tour table of the bound device's tour controller in a grid and drives that controller
 * from a toolbar. Assigning Device or Telvotec rebinds the grid through HandleDeviceChanged. A
 * device that is not an ITelvotecRxDevice yields no controller, so the grid is cleared and every
 * button disabled. StartTour and StopTour change the controller and then call updateButtons, the
 * only place where button states and grid editability are set. Add, Remove and Save act on the
 * controller's table directly and leave the button states as they are.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using CommonControls.UserControls;
using CommonLibrary;
using CommonLibrary.Devices;
using ObneVex.Devices;

namespace MeldeVo.UserControls
{
    /// <summary>
    /// Edits and runs the pan-tilt tour of a Telvotec unit: the tour points in a grid, with
    /// start, stop, add, remove and save.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TelvotecUserControlTour : UserControlBase, ITelvotecUserControl
    {
        private const string className = "TelvotecUserControlTour";

        private ICommunicationsDevice device;

        private DataGridView dataGridViewTour;
        private ToolStrip toolStripTour;
        private ToolStripButton toolStripButtonStart;
        private ToolStripButton toolStripButtonStop;
        private ToolStripButton toolStripButtonAdd;
        private ToolStripButton toolStripButtonRemove;
        private ToolStripButton toolStripButtonSave;

        public TelvotecUserControlTour()
        {
            string methodName = "::TelvotecUserControlTour";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            InitializeComponent();
            // Runs after InitializeComponent because it touches the grid and buttons; with no
            // device yet it leaves the grid unbound and every button disabled.
            HandleDeviceChanged();
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public ICommunicationsDevice Device
        {
            get { return device; }
            set
            {
                // Assigning the same device again skips the rebind, so the grid is not reset.
                if (device != value)
                {
                    device = value;
                    HandleDeviceChanged();
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public ITelvotecBase Telvotec
        {
            // Yields null for a device that is not an ITelvotecBase, even though Device still
            // holds it.
            get { return Device as ITelvotecBase; }
            set { Device = value; }
        }

        /// <summary>
        /// The tour controller of the unit; null when the unit has none.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public TelvotecTourController TourController
        {
            get
            {
                // Looked up on every access rather than cached, so it always follows the current
                // Device.
                ITelvotecRxDevice telvotecRxDevice = Device as ITelvotecRxDevice;
                return telvotecRxDevice == null ? null : telvotecRxDevice.TourController;
            }
        }

        [Browsable(false)]
        public bool TourIsRunning
        {
            get { return TourController != null && TourController.TourIsRunning; }
        }

        public void StartTour()
        {
            string methodName = "::StartTour";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // An exception from the controller is shown to the user instead of propagating, and
            // updateButtons still runs afterwards so the buttons match the tour's actual state.
            try
            {
                if (TourController != null)
                {
                    TourController.StartTour();
                }
            }
            catch (Exception exception)
            {
                ShowErrorDialog(exception.Message);
            }
            updateButtons();
        }

        public void StopTour()
        {
            string methodName = "::StopTour";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            if (TourController != null)
            {
                TourController.StopTour();
            }
            updateButtons();
        }

        protected virtual void HandleDeviceChanged()
        {
            string methodName = "::HandleDeviceChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // A null DataSource empties the grid when the new device has no tour controller.
            dataGridViewTour.DataSource = TourController == null ? null : TourController.TourTable;
            updateButtons();
        }

        private void updateButtons()
        {
            // Example: with a controller whose tour is running, Start, Add and Remove are
            // disabled, Stop and Save are enabled, and the grid is read-only. With no controller,
            // every button is disabled and the grid is read-only.
            bool hasTour = TourController != null;
            bool running = TourIsRunning;
            toolStripButtonStart.Enabled = hasTour && !running;
            toolStripButtonStop.Enabled = hasTour && running;
            toolStripButtonAdd.Enabled = hasTour && !running;
            toolStripButtonRemove.Enabled = hasTour && !running;
            toolStripButtonSave.Enabled = hasTour;
            dataGridViewTour.ReadOnly = !hasTour || running;
        }

        private void toolStripButtonStart_Click(object sender, EventArgs e)
        {
            StartTour();
        }

        private void toolStripButtonStop_Click(object sender, EventArgs e)
        {
            StopTour();
        }

        private void toolStripButtonAdd_Click(object sender, EventArgs e)
        {
            if (TourController != null)
            {
                TourController.AddNewTourTableRow();
            }
        }

        private void toolStripButtonRemove_Click(object sender, EventArgs e)
        {
            // CurrentRow is null when the grid has no rows, so Remove then does nothing; otherwise
            // the grid row index is passed as the row to remove.
            if (TourController != null && dataGridViewTour.CurrentRow != null)
            {
                TourController.RemoveTourTableRow(dataGridViewTour.CurrentRow.Index);
            }
        }

        private void toolStripButtonSave_Click(object sender, EventArgs e)
        {
            if (TourController != null)
            {
                TourController.SaveTourData();
            }
        }

        /// <summary>
        /// Builds the grid and toolbar, takes each button's text from the shared string resources,
        /// and wires each button to its handler. The grid is added to PanelMain before the toolbar,
        /// so the toolbar docks first and the filled grid takes the rest of the panel.
        /// </summary>
        private void InitializeComponent()
        {
            this.dataGridViewTour = new DataGridView();
            this.toolStripTour = new ToolStrip();
            this.toolStripButtonStart = new ToolStripButton();
            this.toolStripButtonStop = new ToolStripButton();
            this.toolStripButtonAdd = new ToolStripButton();
            this.toolStripButtonRemove = new ToolStripButton();
            this.toolStripButtonSave = new ToolStripButton();
            this.PanelMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataGridViewTour
            // 
            this.dataGridViewTour.AllowUserToAddRows = false;
            this.dataGridViewTour.Dock = DockStyle.Fill;
            this.dataGridViewTour.Name = "dataGridViewTour";
            // 
            // toolStripTour
            // 
            this.toolStripTour.GripStyle = ToolStripGripStyle.Hidden;
            this.toolStripTour.Items.AddRange(new ToolStripItem[] {
                this.toolStripButtonStart, this.toolStripButtonStop, this.toolStripButtonAdd,
                this.toolStripButtonRemove, this.toolStripButtonSave });
            this.toolStripTour.Name = "toolStripTour";
            this.toolStripButtonStart.Name = "toolStripButtonStart";
            this.toolStripButtonStart.Text = CommonControls.StringResourceManager.GetString("StringStart");
            this.toolStripButtonStart.Click += new EventHandler(toolStripButtonStart_Click);
            this.toolStripButtonStop.Name = "toolStripButtonStop";
            this.toolStripButtonStop.Text = CommonControls.StringResourceManager.GetString("StringStop");
            this.toolStripButtonStop.Click += new EventHandler(toolStripButtonStop_Click);
            this.toolStripButtonAdd.Name = "toolStripButtonAdd";
            this.toolStripButtonAdd.Text = CommonControls.StringResourceManager.GetString("StringAdd");
            this.toolStripButtonAdd.Click += new EventHandler(toolStripButtonAdd_Click);
            this.toolStripButtonRemove.Name = "toolStripButtonRemove";
            this.toolStripButtonRemove.Text = CommonControls.StringResourceManager.GetString("StringRemove");
            this.toolStripButtonRemove.Click += new EventHandler(toolStripButtonRemove_Click);
            this.toolStripButtonSave.Name = "toolStripButtonSave";
            this.toolStripButtonSave.Text = CommonControls.StringResourceManager.GetString("StringSave");
            this.toolStripButtonSave.Click += new EventHandler(toolStripButtonSave_Click);
            // 
            // PanelMain
            // 
            this.PanelMain.Controls.Add(this.dataGridViewTour);
            this.PanelMain.Controls.Add(this.toolStripTour);
            // 
            // TelvotecUserControlTour
            // 
            this.Name = className;
            this.Size = new System.Drawing.Size(589, 386);
            this.PanelMain.ResumeLayout(false);
            this.PanelMain.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
