using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using global::GalteRex.Tests.CommonControls;
using global::GalteRex.Tests.IoDeviceLibrary;
using global::MassNotificationControls.Forms;
using global::MassNotificationControls.UserControls;
using global::MassNotificationLibrary.Simulators;
using global::MeldeVo.Forms;
using global::ObneVex.Devices;
using global::CommonLibrary.Devices;
using global::IoDeviceControls.UserControls;
using global::IoDeviceLibrary.Devices;
using global::RouterControls.UserControls;
using Stubs.IoDeviceLibrary;
using Stubs.RouterLibrary;
using Xunit;

namespace GalteRex.Tests.MeldeVo
{
    /// <summary>
    /// The unit's status dialog as the main window opens it, for an Edge unit whose notifier talks
    /// to the mass-notification simulator on 127.0.0.1.
    /// </summary>
    [Collection("CommonControls UI")]
    public class StatusDialogRowTests
    {
        /// <summary>
        /// Job: clicking the notifier's row opens the notifier's detailed status, and clicking the
        /// DIO row there opens the DIO flags dialog, both showing the unit's notifier.
        /// </summary>
        [Fact]
        public void NotifierRowOpensTheDetailedStatusWhoseDioRowOpensTheDioFlags()
        {
            int port = TestWait.FreePort();
            using (TelvotecMassNotificationSimulatorNetwork simulator = new TelvotecMassNotificationSimulatorNetwork())
            using (TelvotecMnsDeviceGen2 unit = new TelvotecMnsDeviceGen2())
            {
                simulator.Connect("127.0.0.1", port);
                unit.MassNotifier.RemoteIpAddress = "127.0.0.1";
                unit.MassNotifier.RemotePort = port;
                unit.Connect();
                TestWait.For(() => !unit.NotConnected);
                UiThread.Run(() =>
                {
                    using (TelvotecDeviceDialogStatus dialog = new TelvotecDeviceDialogStatus())
                    {
                        dialog.Telvotec = unit;
                        dialog.Show();
                        click(dialog, "Mass Notifier");
                        MassNotificationDialogDetailedStatus details = Application.OpenForms.OfType<MassNotificationDialogDetailedStatus>().SingleOrDefault();
                        Assert.NotNull(details);
                        Assert.Same(unit.MassNotifier, details.MassNotifier);
                        // The simulator's unit is healthy: no amplifier or driver is faulted.
                        MassNotificationUserControlDetailedStatus detailed = descendants(details).OfType<MassNotificationUserControlDetailedStatus>().Single();
                        Assert.True(UiThread.Poll(() => detailed.AmplifierStatus == global::CommonControls.StringResourceManager.Instance.None && detailed.DriverStatus == global::CommonControls.StringResourceManager.Instance.None),
                            "faults shown: " + detailed.AmplifierStatus + " / " + detailed.DriverStatus);

                        click(details, "DIO state");
                        MassNotificationDialogDetailedStatusDio dio = Application.OpenForms.OfType<MassNotificationDialogDetailedStatusDio>().SingleOrDefault();
                        Assert.NotNull(dio);
                        Assert.Same(unit.MassNotifier, dio.MassNotifier);
                        dialog.Close();
                    }
                });
                unit.Close("test done");
                simulator.Close("test done");
            }
        }

        /// <summary>
        /// Job: on a TELVOTEC_IO unit (a router and a Barionet on their stand-ins), clicking the
        /// router's row opens the router's status filled at once, and clicking the I/O device's
        /// row opens the status of the unit's Barionet, each view titled by the device it shows.
        /// </summary>
        [Fact]
        public void IoUnitRowsOpenTheRoutersAndTheIoDevicesStatus()
        {
            using (MikroTikRouterSimulator router = new MikroTikRouterSimulator())
            using (BarionetStandIn barionetStandIn = new BarionetStandIn(relays: 2, digitalOutputs: 0, digitalInputs: 2, analogInputs: 0))
            using (TelvotecIoDevice unit = new TelvotecIoDevice())
            {
                unit.AddDevice(DeviceTypes.MikroTik_Router);
                unit.AddDevice(DeviceTypes.Barix_Barionet);
                unit.Router.RemoteIpAddress = "127.0.0.1";
                unit.Router.RemotePort = router.ApiPort;
                router.UserName = unit.Router.MikroTikLoginUsername;
                router.Password = unit.Router.MikroTikLoginPassword;
                BarionetIoNetworkDevice barionet = (BarionetIoNetworkDevice)unit.IoDevice;
                barionet.RemoteIpAddress = "127.0.0.1";
                barionet.RemotePort = barionetStandIn.Port;
                unit.Connect();
                TestWait.For(() => unit.Router.StartupComplete && barionet.StartupComplete, 15000);
                UiThread.Run(() =>
                {
                    using (TelvotecDeviceDialogStatus dialog = new TelvotecDeviceDialogStatus())
                    {
                        dialog.Telvotec = unit;
                        dialog.Show();
                        click(dialog, "Router");
                        RouterUserControlStatus routerStatus = Application.OpenForms.Cast<Form>().SelectMany(descendants).OfType<RouterUserControlStatus>().Single();
                        Assert.Equal("RB750", routerStatus.BoardName);
                        Assert.Equal("MikroTik Router", routerStatus.FindForm().Text);

                        // The row reads "I/O Device" until the unit's next change relabels it.
                        click(dialog, rowNames(dialog).Contains("I/O Device") ? "I/O Device" : global::CommonControls.StringResourceManager.Instance.IoDevice);
                        IoDeviceUserControlStatus ioStatus = Application.OpenForms.Cast<Form>().SelectMany(descendants).OfType<IoDeviceUserControlStatus>().Single();
                        Assert.Same(barionet, ioStatus.IoDevice);
                        Assert.Equal("Barix Barionet I/O Device", ioStatus.FindForm().Text);
                        dialog.Close();
                    }
                });
                unit.Close("test done");
            }
        }

        private static System.Collections.Generic.IEnumerable<object> rowNames(Form form)
        {
            return descendants(form).OfType<DataGridView>().First().Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value);
        }

        /// <summary>Clicks the first cell of the status grid's row whose name is the given one.</summary>
        private static void click(Form form, string rowName)
        {
            DataGridView grid = descendants(form).OfType<DataGridView>().First();
            DataGridViewRow row = grid.Rows.Cast<DataGridViewRow>().First(r => rowName.Equals(r.Cells[0].Value));
            typeof(DataGridView).GetMethod("OnCellClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(grid, new object[] { new DataGridViewCellEventArgs(0, row.Index) });
            Application.DoEvents();
        }

        private static System.Collections.Generic.IEnumerable<Control> descendants(Control control)
        {
            foreach (Control child in control.Controls)
            {
                yield return child;
                foreach (Control grandChild in descendants(child))
                    yield return grandChild;
            }
        }
    }
}
