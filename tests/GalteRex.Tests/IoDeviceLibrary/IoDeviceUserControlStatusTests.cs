using System.Windows.Forms;
using global::IoDeviceControls.UserControls;
using global::IoDeviceLibrary.Devices;
using GalteRex.Tests.CommonControls;
using Stubs.IoDeviceLibrary;
using Xunit;

namespace GalteRex.Tests.IoDeviceLibrary
{
    [Collection("CommonControls UI")]
    public class IoDeviceUserControlStatusTests
    {
        [Fact]
        public void StatusControlShowsTheSerialPortServersSettings()
        {
            UiThread.Run(() =>
            {
                using (var standIn = new LantronixStandIn())
                using (var device = new LantronixTelnetDevice())
                using (var form = new Form())
                using (var control = new IoDeviceUserControlStatus())
                {
                    control.Dock = DockStyle.Fill;
                    form.Controls.Add(control);
                    form.Show();
                    // The control is bound before Connect, so the values reach it only as the
                    // device reads them; that is why the MAC is polled for rather than read once.
                    control.IoDevice = device;

                    device.RemoteIpAddress = "127.0.0.1";
                    device.RemotePort = standIn.Port;
                    device.Connect();

                    Assert.True(UiThread.Poll(() => control.MacAddress == "00-20-4A-00-00-01", 10));
                    Assert.Equal("127.0.0.1", control.InternalIpAddress);
                    // The netmask comes through in the device's three-digit octet form, e.g. "000"
                    // for a zero octet.
                    Assert.Equal("255.255.255.000", control.Netmask);
                }
            });
        }
    }
}
