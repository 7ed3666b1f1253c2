using System.Windows.Forms;
using global::RouterControls.UserControls;
using global::RouterLibrary.Devices;
using Stubs.RouterLibrary;
using Xunit;

namespace GalteRex.Tests.RouterLibrary
{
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
                device.MikroTikLoginUsername = "admin";
                device.MikroTikLoginPassword = string.Empty;

                global::GalteRex.Tests.CommonControls.UiThread.Run(() =>
                {
                    using (Form form = new Form())
                    using (RouterUserControlStatus status = new RouterUserControlStatus { Dock = DockStyle.Fill })
                    {
                        form.Controls.Add(status);
                        form.Show();
                        status.Router = device;
                        device.Connect("127.0.0.1", router.ApiPort);

                        Assert.True(global::GalteRex.Tests.CommonControls.UiThread.Poll(() => status.BoardName == "RB750"));
                        Assert.Equal("4C:5E:0C:11:22:33", status.MacAddress);
                        Assert.Equal("5.9", status.Version);
                        Assert.Equal("MikroTik", status.Platform);
                        form.Close();
                    }
                });
            }
        }
    }
}
