using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using CommonLibrary;
using CommonLibrary.Devices;

namespace CommonControls.UserControls
{
    /// <summary>
    /// Base of the device status controls: a grid of rows "name | value" (DataGridViewMain) that
    /// shows a device's properties. Rows are read and written by index; a row can be marked as
    /// error or warning. The control follows the device's connection state (DataGridViewState)
    /// and refreshes on every PropertyChanged of the device, on the UI thread.
    /// </summary>
    public class DeviceUserControlDataGridView : DeviceUserControl
    {
        private const string className = "DeviceUserControlDataGridView";
        private const int VALUE_COLUMN = 1;

        /// <summary>
        /// No_Device: no device is set; otherwise the device's connection.
        /// </summary>
        public enum DataGridViewStateType
        {
            No_Device,
            Not_Connected,
            Connected
        }

        protected DataGridView DataGridViewMain;
        protected DataGridViewTextBoxColumn Column1;
        protected DataGridViewTextBoxColumn Column2;

        private DataGridViewStateType dataGridViewState = DataGridViewStateType.No_Device;

        public DeviceUserControlDataGridView()
        {
            ErrorColor = Color.Red;
            WarningColor = Color.Yellow;
            DefaultColor = Color.White;
            initializeComponent();
        }

        public Color ErrorColor { get; set; }
        public Color WarningColor { get; set; }
        public Color DefaultColor { get; set; }

        [Browsable(false)]
        public DataGridViewStateType DataGridViewState
        {
            get { return dataGridViewState; }
        }

        #region Virtual Methods
        /// <summary>
        /// Builds the rows for the new device and shows its values.
        /// </summary>
        protected override void HandleDeviceChanged()
        {
            const string methodName = "::HandleDeviceChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonControlsEventId.ProgramTrace, className + methodName);

            InitializeDataGridView();
            base.HandleDeviceChanged();
        }

        /// <summary>
        /// Follows the device's connection state.
        /// </summary>
        protected override void HandleDevicePropertyChanged(string propertyName)
        {
            UpdateDataGridViewState();
        }

        /// <summary>
        /// Re-reads DataGridViewState from the device.
        /// </summary>
        protected void UpdateDataGridViewState()
        {
            DataGridViewStateType state = Device == null ? DataGridViewStateType.No_Device
                : Device.ConnectionState == ConnectionStateType.Connected ? DataGridViewStateType.Connected
                : DataGridViewStateType.Not_Connected;

            if (state != dataGridViewState)
            {
                dataGridViewState = state;
                OnDataGridViewStateChanged();
            }
        }

        protected virtual void InitializeDataGridView()
        {
            DataGridViewMain.Rows.Clear();
        }

        protected virtual void OnDataGridViewStateChanged()
        {
        }
        #endregion

        #region Rows
        protected string GetDataGridViewRowValue(int row)
        {
            DataGridViewCell cell = valueCell(row);
            object value = cell == null ? null : cell.Value;
            return value == null ? string.Empty : value.ToString();
        }

        protected int GetDataGridViewRowInt(int row)
        {
            int value;
            return int.TryParse(GetDataGridViewRowValue(row), NumberStyles.Integer, CultureInfo.CurrentCulture, out value) ? value : 0;
        }

        protected double GetDataGridViewRowDouble(int row)
        {
            double value;
            return double.TryParse(GetDataGridViewRowValue(row), NumberStyles.Float, CultureInfo.CurrentCulture, out value) ? value : 0;
        }

        protected bool GetDataGridViewRowBoolean(int row)
        {
            bool value;
            return bool.TryParse(GetDataGridViewRowValue(row), out value) && value;
        }

        /// <summary>
        /// Writes a row's value; rows that do not exist are skipped.
        /// </summary>
        protected void SetDataGridViewRowValue(int row, string value)
        {
            DataGridViewCell cell = valueCell(row);
            if (cell != null && !object.Equals(cell.Value, value))
                cell.Value = value;
        }

        /// <summary>
        /// Writes the cell of a row in the given column; cells that do not exist are skipped.
        /// </summary>
        protected void SetDataGridViewRowValue(int row, int column, string value)
        {
            if (row < 0 || row >= DataGridViewMain.RowCount || column < 0 || column >= DataGridViewMain.ColumnCount)
                return;
            DataGridViewCell cell = DataGridViewMain.Rows[row].Cells[column];
            if (!object.Equals(cell.Value, value))
                cell.Value = value;
        }

        protected void SetDataGridViewRowErrorState(int row)
        {
            setRowColor(row, ErrorColor);
        }

        protected void SetDataGridViewRowWarningState(int row)
        {
            setRowColor(row, WarningColor);
        }

        protected void ClearDataGridViewRowErrorState(int row)
        {
            setRowColor(row, DefaultColor);
        }

        /// <summary>
        /// Fits the grid's height to its rows.
        /// </summary>
        protected void AutoSizeDataGridViewHeight()
        {
            int height = DataGridViewMain.ColumnHeadersVisible ? DataGridViewMain.ColumnHeadersHeight : 0;
            foreach (DataGridViewRow row in DataGridViewMain.Rows)
                height += row.Height;
            DataGridViewMain.Height = height + 2;
        }

        /// <summary>
        /// Fits the columns' widths to their contents.
        /// </summary>
        protected void AutoSizeDataGridViewColumnWidth()
        {
            DataGridViewMain.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);
        }

        private void setRowColor(int row, Color color)
        {
            DataGridViewCell cell = valueCell(row);
            if (cell != null)
                cell.Style.BackColor = color;
        }

        /// <summary>
        /// The value cell of a field: one field a row in a two-column grid; in a four-column grid
        /// (label, value, label, value) fields pair up, even ones in column 1, odd ones in column 3.
        /// </summary>
        private DataGridViewCell valueCell(int field)
        {
            bool paired = DataGridViewMain.ColumnCount >= 4;
            int row = paired ? field / 2 : field;
            if (field < 0 || row >= DataGridViewMain.RowCount)
                return null;
            return DataGridViewMain.Rows[row].Cells[paired ? VALUE_COLUMN + (field % 2) * 2 : VALUE_COLUMN];
        }
        #endregion

        private void initializeComponent()
        {
            this.DataGridViewMain = new DataGridView();
            ((ISupportInitialize)this.DataGridViewMain).BeginInit();
            this.PanelMain.SuspendLayout();
            this.SuspendLayout();

            this.DataGridViewMain.AllowUserToAddRows = false;
            this.DataGridViewMain.AllowUserToDeleteRows = false;
            this.DataGridViewMain.ReadOnly = true;
            this.DataGridViewMain.RowHeadersVisible = false;
            this.DataGridViewMain.ColumnHeadersVisible = false;
            this.DataGridViewMain.Dock = DockStyle.Top;
            this.DataGridViewMain.Name = "DataGridViewMain";
            this.Column1 = new DataGridViewTextBoxColumn();
            this.Column1.Name = "Column1";
            this.Column1.HeaderText = string.Empty;
            this.Column2 = new DataGridViewTextBoxColumn();
            this.Column2.Name = "Column2";
            this.Column2.HeaderText = string.Empty;
            this.DataGridViewMain.Columns.AddRange(new DataGridViewColumn[] { this.Column1, this.Column2 });
            this.DataGridViewMain.Columns[1].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

            this.PanelMain.Controls.Add(this.DataGridViewMain);

            ((ISupportInitialize)this.DataGridViewMain).EndInit();
            this.PanelMain.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
