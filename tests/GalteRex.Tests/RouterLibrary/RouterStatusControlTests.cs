/*
 * Checks two status user controls against devices talking to simulators on 127.0.0.1. Each test
 * builds the simulator and the device outside the UI thread, then does all form work inside
 * UiThread.Run, where the control is created, shown, bound to the device and polled. UiThread.Poll
 * waits until the control reflects what the device has read. Then the remaining values are
 * asserted directly.
 */
using System.Linq;
using System.Windows.Forms;
using global::RouterControls.Forms;
using global::RouterControls.UserControls;
using global::RouterLibrary.Devices;
using Stubs.RouterLibrary;
using Xunit;

namespace GalteRex.Tests.RouterLibrary
{
    /// <summary>
    /// xUnit never runs tests of the same named collection in parallel, so these forms cannot
    /// overlap with the other tests in "CommonControls UI".
    /// </summary>
    [Collection("CommonControls UI")]
    public class RouterStatusControlTests
    {
        /// <summary>
        /// Job: show a MikroTik router's status: once the router has logged in and read its
        /// resources, the status control's grid shows its MAC address, version and board.
        /// </summary>
        [Fact]
        public void StatusControl_ShowsRouterStatus()
        {
            using (MikroTikRouterSimulator router = new MikroTikRouterSimulator())
            using (MikroTikRouterDevice device = new MikroTikRouterDevice())
            {
                // The login values are set before Connect because the router device logs in during
                // its startup.
                device.MikroTikLoginUsername = "admin";
                device.MikroTikLoginPassword = string.Empty;
                // 4294967296 is 2^32, one more than the largest 32-bit unsigned value
                // (4294967295). The TotalMemory check below therefore only passes if the control
                // keeps the full 64-bit value.
                router.Menus["/system/resource"][0]["total-memory"] = "4294967296";

                global::GalteRex.Tests.CommonControls.UiThread.Run(() =>
                {
                    using (Form form = new Form())
                    using (RouterUserControlStatus status = new RouterUserControlStatus { Dock = DockStyle.Fill })
                    {
                        form.Controls.Add(status);
                        form.Show();
                        // The control gets the device before Connect, so everything it shows comes
                        // from the connection made on the next line.
                        status.Router = device;
                        device.Connect("127.0.0.1", router.ApiPort);

                        // The poll waits for the board name. The other properties are read once,
                        // after it appears.
                        Assert.True(global::GalteRex.Tests.CommonControls.UiThread.Poll(() => status.BoardName == "RB750"));
                        Assert.Equal("4C:5E:0C:11:22:33", status.MacAddress);
                        Assert.Equal("5.9", status.Version);
                        Assert.Equal("MikroTik", status.Platform);
                        Assert.Equal(4294967296L, status.TotalMemory);
                        // Closing the form inside Run lets the using blocks dispose the control
                        // and form on the UI thread before the simulator is torn down.
                        form.Close();
                    }
                });
            }
        }

        /// <summary>
        /// Job: a satellite terminal's GPS and Wi-Fi windows: once the terminal is connected, each
        /// button opens its window, and after the user closes it the button opens it again.
        /// </summary>
        [Fact]
        public void SatelliteTerminalStatusControl_ReopensClosedGpsAndWifiWindows()
        {
            using (ViasatTerminalSimulator terminal = new ViasatTerminalSimulator())
            using (ViasatTerminalNetworkDevice device = new ViasatTerminalNetworkDevice())
            {
                device.RemoteIpAddress = "127.0.0.1";
                // The terminal's address and port are set as properties, and Connect is then
                // called without arguments.
                device.RemotePort = terminal.Port;

                global::GalteRex.Tests.CommonControls.UiThread.Run(() =>
                {
                    using (Form form = new Form())
                    using (SatelliteTerminalUserControlStatus status = new SatelliteTerminalUserControlStatus { Dock = DockStyle.Fill })
                    {
                        form.Controls.Add(status);
                        form.Show();
                        status.SatelliteTerminal = device;
                        device.Connect();

                        // With searchAllChildren true, Find looks through nested containers.
                        // Single fails the test unless exactly one control has that name.
                        Button gps = (Button)status.Controls.Find("buttonGps", true).Single();
                        Button wifi = (Button)status.Controls.Find("buttonWiFi", true).Single();
                        Assert.True(global::GalteRex.Tests.CommonControls.UiThread.Poll(() => gps.Enabled && wifi.Enabled, 10));

                        foreach (Button button in new[] { gps, wifi })
                        {
                            button.PerformClick();
                            // Single requires exactly one GPS or Wi-Fi dialog to be open. That
                            // only holds because the previous iteration closed its window.
                            Form window = Application.OpenForms.Cast<Form>().Single(f => f is SatelliteTerminalDeviceDialogGpsLocationInformation || f is SatelliteTerminalDeviceDialogWifiConfiguration);
                            window.Close();
                            // The test waits until the closed window is disposed and gone from
                            // OpenForms. Otherwise the lookup by type after the second click could
                            // find the old instance.
                            Assert.True(global::GalteRex.Tests.CommonControls.UiThread.Poll(() => window.IsDisposed && !Application.OpenForms.Cast<Form>().Contains(window)));

                            button.PerformClick();
                            // The match is on the exact type of the first window, so a GPS click
                            // can only be satisfied by a GPS dialog.
                            Form reopened = Application.OpenForms.Cast<Form>().SingleOrDefault(f => f.GetType() == window.GetType());
                            Assert.NotNull(reopened);
                            Assert.True(reopened.Visible);
                            reopened.Close();
                        }
                        form.Close();
                    }
                });
            }
        }
    }
}
