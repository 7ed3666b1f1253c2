using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using MassNotificationLibrary.Protocol.Telvotec;

namespace MassNotificationControls.Forms
{
    /// <summary>
    /// Non-modal dialog with the ADC readings of one amplifier (AmplifierNumber): one row a reading.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class MassNotificationDialogStatusAdcStatus : MassNotificationDialog
    {
        private const string className = "MassNotificationDialogStatusAdcStatus";

        private readonly List<PropertyInfo> readings = new List<PropertyInfo>();
        private DataGridView dataGridViewAdcStatus;
        private int amplifierNumber;

        /// <summary>
        /// The amplifier whose readings the dialog shows (zero based).
        /// </summary>
        public int AmplifierNumber
        {
            get { return amplifierNumber; }
            set
            {
                amplifierNumber = value;
                HandleDevicePropertyChanged();
            }
        }

        public MassNotificationDialogStatusAdcStatus()
        {
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, EventIDs.AdministrativeShell, className + "::MassNotificationDialogStatusAdcStatus");

            InitializeComponent();

            foreach (PropertyInfo reading in typeof(AdcStatusType).GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                if (reading.PropertyType == typeof(string))
                {
                    readings.Add(reading);
                    dataGridViewAdcStatus.Rows.Add(new object[] { reading.Name, string.Empty });
                }
            }
        }

        protected override void HandleDevicePropertyChanged()
        {
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, EventIDs.AdministrativeShell, className + "::HandleDevicePropertyChanged");

            base.HandleDevicePropertyChanged();

            if (!MassNotifierConnected || amplifierNumber >= MassNotifier.AmplifierDetailsList.Count)
            {
                return;
            }
            AmplifierDetailsType amplifierDetails = MassNotifier.AmplifierDetailsList[amplifierNumber] as AmplifierDetailsType;
            if (amplifierDetails == null || amplifierDetails.AdcStatus == null)
            {
                return;
            }
            for (int row = 0; row < readings.Count; row++)
            {
                dataGridViewAdcStatus.Rows[row].Cells[1].Value = readings[row].GetValue(amplifierDetails.AdcStatus, null);
            }
        }

        private void InitializeComponent()
        {
            this.dataGridViewAdcStatus = new DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewAdcStatus)).BeginInit();
            this.PanelMain.SuspendLayout();
            this.SuspendLayout();
            this.dataGridViewAdcStatus.AllowUserToAddRows = false;
            this.dataGridViewAdcStatus.AllowUserToDeleteRows = false;
            this.dataGridViewAdcStatus.ReadOnly = true;
            this.dataGridViewAdcStatus.RowHeadersVisible = false;
            this.dataGridViewAdcStatus.ColumnHeadersVisible = false;
            this.dataGridViewAdcStatus.Dock = DockStyle.Fill;
            this.dataGridViewAdcStatus.Name = "dataGridViewAdcStatus";
            this.dataGridViewAdcStatus.Columns.Add("ColumnName", string.Empty);
            this.dataGridViewAdcStatus.Columns.Add("ColumnValue", string.Empty);
            this.dataGridViewAdcStatus.Columns[1].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.PanelMain.Controls.Add(this.dataGridViewAdcStatus);
            this.ClientSize = new System.Drawing.Size(284, 262);
            this.Name = className;
            this.Text = CommonControls.StringResourceManager.Instance.DetailedStatus;
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewAdcStatus)).EndInit();
            this.PanelMain.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
