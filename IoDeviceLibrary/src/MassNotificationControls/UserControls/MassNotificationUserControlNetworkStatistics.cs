using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using CommonControls.UserControls;
using CommonLibrary;
using MassNotificationLibrary.Devices;

namespace MassNotificationControls.UserControls
{
    /// <summary>
    /// Shows one set of statistics a network mass notification unit reports, one row a property of
    /// the statistics type; the derived control says which set (GetStatistics).
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public abstract class MassNotificationUserControlNetworkStatistics : DeviceUserControlDataGridView
    {
        private readonly string className;
        private readonly PropertyInfo[] statistics;

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Advanced)]
        public IMassNotificationDevice MassNotifier
        {
            get { return Device as IMassNotificationDevice; }
            set { Device = value; }
        }

        /// <summary>
        /// className names the derived control in traces; statisticsType is the type whose
        /// properties are the rows.
        /// </summary>
        protected MassNotificationUserControlNetworkStatistics(string className, Type statisticsType)
        {
            this.className = className;
            statistics = statisticsType.GetProperties();
            InitializeDataGridView();
        }

        /// <summary>
        /// The statistics to show, of the type given to the constructor; null while the unit has
        /// reported none.
        /// </summary>
        protected abstract object GetStatistics(ITelvotecMassNotificationNetworkDevice device);

        protected override void HandleDevicePropertyChanged(string propertyName)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, EventIDs.AdministrativeShell, className + "::HandleDevicePropertyChanged");

            base.HandleDevicePropertyChanged(propertyName);

            ITelvotecMassNotificationNetworkDevice device = MassNotifier as ITelvotecMassNotificationNetworkDevice;
            if (device == null || device.NotConnected)
            {
                InitializeDataGridView();
                Disable();
                return;
            }
            Enable();

            object values = GetStatistics(device);
            if (values == null)
            {
                return;
            }
            for (int row = 0; row < statistics.Length; row++)
            {
                SetDataGridViewRowValue(row, Convert.ToString(statistics[row].GetValue(values, null), CultureInfo.CurrentCulture));
            }
        }

        protected override void InitializeDataGridView()
        {
            DataGridViewMain.Rows.Clear();
            foreach (PropertyInfo statistic in statistics)
            {
                DataGridViewMain.Rows.Add(new object[] { statistic.Name, string.Empty });
            }
        }
    }
}
