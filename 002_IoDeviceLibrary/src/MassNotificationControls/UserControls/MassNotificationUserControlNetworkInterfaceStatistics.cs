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
    /// Shows the statistics a network mass notification unit reports for one of its network
    /// interfaces (NicIndex), one row a statistic.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class MassNotificationUserControlNetworkInterfaceStatistics : DeviceUserControlDataGridView
    {
        private const string className = "MassNotificationUserControlNetworkInterfaceStatistics";

        private static readonly PropertyInfo[] statistics = typeof(IPv4InterfaceStatistics).GetProperties();

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Advanced)]
        public IMassNotificationDevice MassNotifier
        {
            get { return Device as IMassNotificationDevice; }
            set { Device = value; }
        }

        /// <summary>
        /// The unit's interface this control shows (zero based).
        /// </summary>
        [DefaultValue(0), Category("Values")]
        public int NicIndex { get; set; }

        public MassNotificationUserControlNetworkInterfaceStatistics()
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

            if (device.NetworkInterfaceStatistics == null || NicIndex >= device.NetworkInterfaceStatistics.Count || device.NetworkInterfaceStatistics[NicIndex] == null)
            {
                return;
            }
            IPv4InterfaceStatistics nic = device.NetworkInterfaceStatistics[NicIndex];
            for (int row = 0; row < statistics.Length; row++)
            {
                SetDataGridViewRowValue(row, Convert.ToString(statistics[row].GetValue(nic, null), CultureInfo.CurrentCulture));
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
