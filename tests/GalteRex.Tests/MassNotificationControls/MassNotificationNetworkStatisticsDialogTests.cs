using System;
using System.Linq;
using System.Windows.Forms;
using global::MassNotificationControls.Forms;
using global::MassNotificationControls.UserControls;
using global::MassNotificationLibrary.Devices;
using global::MassNotificationLibrary.Simulators;
using GalteRex.Tests.IoDeviceLibrary;
using Xunit;

namespace GalteRex.Tests.MassNotificationControls
{
    /// <summary>
    /// The mass notification dialogs and controls bound to a network unit that talks over TCP on
    /// 127.0.0.1 to the library's network simulator.
    /// </summary>
    [Collection("CommonControls UI")]
    public class MassNotificationNetworkStatisticsDialogTests : IDisposable
    {
        private readonly TelvotecMassNotificationSimulatorNetwork simulator;
        private readonly TelvotecMassNotificationNetworkDevice device;

        public MassNotificationNetworkStatisticsDialogTests()
        {
            int port = TestWait.FreePort();

            simulator = new TelvotecMassNotificationSimulatorNetwork();
            simulator.Connect("127.0.0.1", port);
            device = new TelvotecMassNotificationNetworkDevice();
            device.Connect("127.0.0.1", port);
            Assert.True(TestWait.Until(() => device.StartupComplete));
        }

        public void Dispose()
        {
            device.Close("test done");
            device.Dispose();
            simulator.Close("test done");
            simulator.Dispose();
        }

        /// <summary>
        /// The value cell of the row whose name cell reads name, in the first grid under control.
        /// </summary>
        internal static string RowValue(Control control, string name)
        {
            DataGridView grid = control as DataGridView;
            if (grid == null)
            {
                foreach (Control child in control.Controls)
                {
                    string value = RowValue(child, name);
                    if (value != null)
                        return value;
                }
                return null;
            }
            // Four-column grids pair their fields: name, value, name, value.
            for (int column = 0; column + 1 < grid.ColumnCount; column += 2)
            {
                DataGridViewRow row = grid.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => name.Equals(r.Cells[column].Value));
                if (row != null)
                    return row.Cells[column + 1].Value == null ? null : row.Cells[column + 1].Value.ToString();
            }
            return null;
        }

        /// <summary>
        /// Job: the network-statistics dialog shows a unit's state: once shown for a connected
        /// unit it polls the unit, and its global tab shows the statistics the unit reports; an
        /// interface the unit reports gets a tab of its own showing that interface's counters.
        /// </summary>
        [Fact]
        public void NetworkStatisticsDialog_ShowsTheUnitsStatistics()
        {
            global::GalteRex.Tests.CommonControls.UiThread.Run(() =>
            {
                using (MassNotificationDialogDetailedStatusNetworkStatistics dialog = new MassNotificationDialogDetailedStatusNetworkStatistics())
                {
                    dialog.MassNotifier = device;
                    dialog.Show();

                    Assert.True(global::GalteRex.Tests.CommonControls.UiThread.Poll(() => device.NetworkGlobalStatistics != null
                        && RowValue(dialog, "DefaultTtl") == device.NetworkGlobalStatistics.DefaultTtl.ToString()));
                    Assert.Equal(device.NetworkGlobalStatistics.NumberOfInterfaces.ToString(), RowValue(dialog, "NumberOfInterfaces"));

                    device.QueryNetworkInterfaceStatistics(0);
                    Assert.True(global::GalteRex.Tests.CommonControls.UiThread.Poll(() => dialog.Controls.Find("tabPage1", true).Length == 1));
                    TabPage nic = (TabPage)dialog.Controls.Find("tabPage1", true)[0];
                    Assert.IsType<MassNotificationUserControlNetworkInterfaceStatistics>(nic.Controls[0]);
                    Assert.True(global::GalteRex.Tests.CommonControls.UiThread.Poll(() =>
                        RowValue(nic, "OutputQueueLength") == device.NetworkInterfaceStatistics[0].OutputQueueLength.ToString()));
                    dialog.Close();
                }
            });
        }
    }
}
