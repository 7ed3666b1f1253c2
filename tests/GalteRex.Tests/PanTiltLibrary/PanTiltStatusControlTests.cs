using System;
using System.Threading;
using System.Windows.Forms;
using PanTiltControls.UserControls;
using PanTiltLibrary.Devices;
using Stubs.PanTiltLibrary;
using Xunit;

namespace GalteRex.Tests.PanTiltLibrary
{
    /// <summary>
    /// The status control bound to the MOXA device shows what the stand-in head reports.
    /// </summary>
    public class PanTiltStatusControlTests
    {
        private const int TIMEOUT = 5000;

        private static void waitFor(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddMilliseconds(TIMEOUT);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        [Fact]
        public void StatusShowsSerialNumberVersionAndErrorState()
        {
            // WinForms work runs on the tests' one UI thread.
            global::GalteRex.Tests.CommonControls.UiThread.Run(() =>
            {
                using (TelvotecPanTiltStandIn standIn = new TelvotecPanTiltStandIn())
                using (MoxaDevice device = new MoxaDevice())
                using (Form form = new Form())
                using (PanTiltUserControlStatus status = new PanTiltUserControlStatus())
                {
                    standIn.Start();
                    device.Connect("127.0.0.1", standIn.Port);
                    waitFor(() => device.StartupComplete);

                    status.Dock = DockStyle.Fill;
                    form.Controls.Add(status);
                    form.Show();
                    status.PanTilt = device;
                    waitFor(() => status.SerialNumber == "SIM00001");
                    Assert.Equal("Rev_4.2C", status.Version);
                    Assert.Equal(global::CommonControls.StringResourceManager.Instance.None, status.ErrorState);
                    device.Close("test done");
                }
            });
        }
    }
}
