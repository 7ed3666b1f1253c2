using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Net.NetworkInformation;
using System.Reflection;
using CommonControls.UserControls;
using CommonLibrary;
using MassNotificationLibrary.Devices;

namespace MassNotificationControls.UserControls
{
    /// <summary>
    /// Shows the IP statistics a network mass notification unit reports for itself, one row a
    /// statistic.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class MassNotificationUserControlNetworkGlobalStatistics : DeviceUserControlDataGridView
    {
        private const string className = "MassNotificationUserControlNetworkGlobalStatistics";

        private static readonly PropertyInfo[] statistics = typeof(IPGlobalStatistics).GetProperties();

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Advanced)]
        public IMassNotificationDevice MassNotifier
        {
            get { return Device as IMassNotificationDevice; }
            set { Device = value; }
        }

        public MassNotificationUserControlNetworkGlobalStatistics()
        {
            InitializeDataGridView();
        }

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

            IPGlobalStatistics global = device.NetworkGlobalStatistics;
            if (global == null)
            {
                return;
            }
            for (int row = 0; row < statistics.Length; row++)
            {
                SetDataGridViewRowValue(row, Convert.ToString(statistics[row].GetValue(global, null), CultureInfo.CurrentCulture));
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
