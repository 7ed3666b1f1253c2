using System;
using System.Diagnostics;
using System.Windows.Forms;
using MassNotificationLibrary.Protocol.Telvotec;

namespace MassNotificationControls.Forms
{
    /// <summary>
    /// Non-modal dialog with the unit's digital I/O alerts: one row an alert, with its state.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class MassNotificationDialogDetailedStatusDio : MassNotificationDialog
    {
        private const string className = "MassNotificationDialogDetailedStatusDio";

        private DataGridView dataGridViewDio;

        public MassNotificationDialogDetailedStatusDio()
        {
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, EventIDs.AdministrativeShell, className + "::MassNotificationDialogDetailedStatusDio");

            InitializeComponent();

            foreach (DioAlertsValueType alert in Enum.GetValues(typeof(DioAlertsValueType)))
            {
                dataGridViewDio.Rows.Add(new object[] { alert.ToString().Replace('_', ' '), string.Empty });
            }
        }

        protected override void HandleDevicePropertyChanged()
        {
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, EventIDs.AdministrativeShell, className + "::HandleDevicePropertyChanged");

            base.HandleDevicePropertyChanged();

            if (!MassNotifierConnected || MassNotifier.StatusDetails == null || MassNotifier.StatusDetails.DioAlerts == null)
            {
                return;
            }
            DioAlertsValueType alerts = MassNotifier.StatusDetails.DioAlerts.DioFlags;
            Array values = Enum.GetValues(typeof(DioAlertsValueType));
            for (int row = 0; row < values.Length; row++)
            {
                DioAlertsValueType alert = (DioAlertsValueType)values.GetValue(row);
                dataGridViewDio.Rows[row].Cells[1].Value = ((alerts & alert) == alert).ToString();
            }
        }

        private void InitializeComponent()
        {
            this.dataGridViewDio = new DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewDio)).BeginInit();
            this.PanelMain.SuspendLayout();
            this.SuspendLayout();
            this.dataGridViewDio.AllowUserToAddRows = false;
            this.dataGridViewDio.AllowUserToDeleteRows = false;
            this.dataGridViewDio.ReadOnly = true;
            this.dataGridViewDio.RowHeadersVisible = false;
            this.dataGridViewDio.ColumnHeadersVisible = false;
            this.dataGridViewDio.Dock = DockStyle.Fill;
            this.dataGridViewDio.Name = "dataGridViewDio";
            this.dataGridViewDio.Columns.Add("ColumnName", string.Empty);
            this.dataGridViewDio.Columns.Add("ColumnValue", string.Empty);
            this.dataGridViewDio.Columns[1].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.PanelMain.Controls.Add(this.dataGridViewDio);
            this.ClientSize = new System.Drawing.Size(284, 230);
            this.Name = className;
            this.Text = CommonControls.StringResourceManager.Instance.DetailedStatus;
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewDio)).EndInit();
            this.PanelMain.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
