using System;
using System.Windows.Forms;

namespace MassNotificationControls.Forms
{
    /// <summary>
    /// Non-modal dialog whose panel holds one read-only grid: one row a name, with its value. The
    /// base of the status dialogs; those with a row a bit of a [Flags] enum fill it with
    /// AddFlagRows and ShowFlags.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class MassNotificationDialogGrid : MassNotificationDialog
    {
        private DataGridView dataGridViewValues;

        /// <summary>
        /// Adds a row: the name and an empty value.
        /// </summary>
        protected void AddRow(string name)
        {
            dataGridViewValues.Rows.Add(new object[] { name, string.Empty });
        }

        protected void SetRowValue(int row, object value)
        {
            dataGridViewValues.Rows[row].Cells[1].Value = value;
        }

        /// <summary>
        /// Adds a row for each value of the [Flags] enum flagsType, named after it with '_' shown
        /// as ' '.
        /// </summary>
        protected void AddFlagRows(Type flagsType)
        {
            foreach (Enum flag in Enum.GetValues(flagsType))
            {
                AddRow(flag.ToString().Replace('_', ' '));
            }
        }

        /// <summary>
        /// Shows for each row added by AddFlagRows whether flags holds its flag: all of the flag's
        /// bits set, or, for a flag of value 0, no bit set at all.
        /// </summary>
        protected void ShowFlags(Enum flags)
        {
            ulong setBits = Convert.ToUInt64(flags);
            Array values = Enum.GetValues(flags.GetType());
            for (int row = 0; row < values.Length; row++)
            {
                ulong flag = Convert.ToUInt64(values.GetValue(row));
                SetRowValue(row, ((flag == 0) ? (setBits == 0) : ((setBits & flag) == flag)).ToString());
            }
        }

        /// <summary>
        /// Builds the grid, named gridName, in the panel, and names the dialog name.
        /// </summary>
        protected void InitializeGrid(string name, string gridName, int clientHeight)
        {
            this.dataGridViewValues = new DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewValues)).BeginInit();
            this.PanelMain.SuspendLayout();
            this.SuspendLayout();
            this.dataGridViewValues.AllowUserToAddRows = false;
            this.dataGridViewValues.AllowUserToDeleteRows = false;
            this.dataGridViewValues.ReadOnly = true;
            this.dataGridViewValues.RowHeadersVisible = false;
            this.dataGridViewValues.ColumnHeadersVisible = false;
            this.dataGridViewValues.Dock = DockStyle.Fill;
            this.dataGridViewValues.Name = gridName;
            this.dataGridViewValues.Columns.Add("ColumnName", string.Empty);
            this.dataGridViewValues.Columns.Add("ColumnValue", string.Empty);
            this.dataGridViewValues.Columns[1].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.PanelMain.Controls.Add(this.dataGridViewValues);
            this.ClientSize = new System.Drawing.Size(284, clientHeight);
            this.Name = name;
            this.Text = CommonControls.StringResourceManager.Instance.DetailedStatus;
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewValues)).EndInit();
            this.PanelMain.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
