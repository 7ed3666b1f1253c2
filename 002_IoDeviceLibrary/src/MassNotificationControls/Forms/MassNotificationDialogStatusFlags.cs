using System;
using System.Diagnostics;
using System.Windows.Forms;
using MassNotificationLibrary.Protocol.Telvotec;

namespace MassNotificationControls.Forms
{
    /// <summary>
    /// Non-modal dialog with the unit's status flags: one row a flag, with its state.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class MassNotificationDialogStatusFlags : MassNotificationDialog
    {
        private const string className = "MassNotificationDialogStatusFlags";

        private DataGridView dataGridViewStatusFlags;

        public MassNotificationDialogStatusFlags()
        {
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, EventIDs.AdministrativeShell, className + "::MassNotificationDialogStatusFlags");

            InitializeComponent();

            foreach (StatusFlagsValueType flag in Enum.GetValues(typeof(StatusFlagsValueType)))
            {
                dataGridViewStatusFlags.Rows.Add(new object[] { flag.ToString().Replace('_', ' '), string.Empty });
            }
        }

        protected override void HandleDevicePropertyChanged()
        {
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, EventIDs.AdministrativeShell, className + "::HandleDevicePropertyChanged");

            base.HandleDevicePropertyChanged();

            if (!MassNotifierConnected || MassNotifier.Status == null || MassNotifier.Status.StatusFlags == null)
            {
                return;
            }
            StatusFlagsValueType flags = MassNotifier.Status.StatusFlags.StatusFlags;
            Array values = Enum.GetValues(typeof(StatusFlagsValueType));
            for (int row = 0; row < values.Length; row++)
            {
                StatusFlagsValueType flag = (StatusFlagsValueType)values.GetValue(row);
                dataGridViewStatusFlags.Rows[row].Cells[1].Value = ((flag == 0) ? (flags == 0) : ((flags & flag) == flag)).ToString();
            }
        }

        private void InitializeComponent()
        {
            this.dataGridViewStatusFlags = new DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewStatusFlags)).BeginInit();
            this.PanelMain.SuspendLayout();
            this.SuspendLayout();
            this.dataGridViewStatusFlags.AllowUserToAddRows = false;
            this.dataGridViewStatusFlags.AllowUserToDeleteRows = false;
            this.dataGridViewStatusFlags.ReadOnly = true;
            this.dataGridViewStatusFlags.RowHeadersVisible = false;
            this.dataGridViewStatusFlags.ColumnHeadersVisible = false;
            this.dataGridViewStatusFlags.Dock = DockStyle.Fill;
            this.dataGridViewStatusFlags.Name = "dataGridViewStatusFlags";
            this.dataGridViewStatusFlags.Columns.Add("ColumnName", string.Empty);
            this.dataGridViewStatusFlags.Columns.Add("ColumnValue", string.Empty);
            this.dataGridViewStatusFlags.Columns[1].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.PanelMain.Controls.Add(this.dataGridViewStatusFlags);
            this.ClientSize = new System.Drawing.Size(284, 230);
            this.Name = className;
            this.Text = CommonControls.StringResourceManager.Instance.DetailedStatus;
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewStatusFlags)).EndInit();
            this.PanelMain.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
