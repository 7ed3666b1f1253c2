using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CommonControls.Forms;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using GalteRex.Tests.CommonControls;
using MeldeVo.UserControls;
using Xunit;

namespace GalteRex.Tests.MeldeVoUi
{
    [Collection("CommonControls UI")]
    public class TelvotecNavigatorTests
    {
        private static SnmpTrapDevice device(string name, string address)
        {
            SnmpTrapDevice trapDevice = new SnmpTrapDevice(address, 162, NetworkProtocolType.UDP);
            trapDevice.DeviceName = name;
            return trapDevice;
        }

        /// <summary>
        /// Job J10: the TELVOTEC list tab, created as the main window creates it: one tile per
        /// device of the device manager, named after it, each a 4:3 picture over its name, one
        /// under the other; clicking a tile selects its device and marks that tile. A device added
        /// later gets its tile.
        /// </summary>
        [Fact]
        public void ThumbnailPanel_LaysOutOneTilePerDeviceAndSelectsOnClick()
        {
            UiThread.Run(() =>
            {
                using (DeviceManager manager = new DeviceManager())
                using (Form form = new Form())
                {
                    manager.AddDevice(device("north", "127.0.0.1"));
                    manager.AddDevice(device("south", "127.0.0.2"));
                    form.ClientSize = new System.Drawing.Size(300, 700);
                    TelvotecDeviceNavigatorThumbnailPanel panel = new TelvotecDeviceNavigatorThumbnailPanel();
                    panel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                    panel.Dock = DockStyle.Fill;
                    form.Controls.Add(panel);
                    form.Show();
                    panel.DeviceManager = manager;
                    Application.DoEvents();

                    Panel tiles = (Panel)panel.Controls.Find("thumbnailPanel", true)[0];
                    Assert.Equal(2, tiles.Controls.Count);
                    TelvotecDeviceThumbnail first = (TelvotecDeviceThumbnail)tiles.Controls[0];
                    TelvotecDeviceThumbnail second = (TelvotecDeviceThumbnail)tiles.Controls[1];
                    Assert.Equal("north", first.Controls.Find("labelName", true)[0].Text);
                    Assert.Equal("south", second.Controls.Find("labelName", true)[0].Text);

                    // 4:3 picture over an 18 pixel name, the second tile right under the first.
                    int pictureWidth = first.Width - first.Padding.Horizontal;
                    Assert.True(first.Width > 100);
                    Assert.Equal(pictureWidth * 3 / 4 + 18 + first.Padding.Vertical, first.Height);
                    Assert.Equal(first.Bottom + first.Margin.Bottom + second.Margin.Top, second.Top);
                    Control video = first.Controls.Find("videoPanel", true)[0];
                    Assert.Equal(video.Parent.Size, video.Size);

                    Assert.True(first.Selected);
                    second.Controls.Find("labelName", true)[0].GetType().GetMethod("OnClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                        .Invoke(second.Controls.Find("labelName", true)[0], new object[] { EventArgs.Empty });
                    Assert.Equal(1, manager.SelectedDeviceIndex);
                    Assert.True(second.Selected);
                    Assert.False(first.Selected);

                    manager.AddDevice(device("east", "127.0.0.3"));
                    Assert.Equal(3, tiles.Controls.Count);
                    form.Close();
                }
            });
        }

        /// <summary>
        /// Start-up splash screen: shown on its own thread as the main window starts it, it shows
        /// the last status text, also one sent before it was up, and a close ends its thread.
        /// </summary>
        [Fact]
        public void SplashScreen_ShowsStatusAndClosesOnRequest()
        {
            // On the UI thread, which pumps nothing meanwhile: as in the program, only the splash
            // screen's own thread runs a message loop while the main window starts.
            UiThread.Run(() =>
            {
                // The splash screen of a main window started before may still be open on its own
                // thread: it is not the screen looked for below.
                Form[] earlier = Application.OpenForms.OfType<FormSplashScreen>().ToArray();

                FormSplashScreen.UdpateStatusText("Loading settings");
                Thread splash = new Thread(new ThreadStart(FormSplashScreen.ShowSplashScreen));
                splash.IsBackground = true;
                splash.Start();
                Form shown = null;
                DateTime end = DateTime.UtcNow.AddSeconds(5);
                while (shown == null && DateTime.UtcNow < end)
                {
                    foreach (Form open in Application.OpenForms)
                    {
                        if (open is FormSplashScreen && !earlier.Contains(open))
                        {
                            shown = open;
                        }
                    }
                    Thread.Sleep(20);
                }
                Assert.NotNull(shown);
                Func<string> statusLabel = () => (string)shown.Invoke(new Func<string>(() => shown.Controls.Find("labelStatus", false)[0].Text));
                end = DateTime.UtcNow.AddSeconds(5);
                while (statusLabel() != "Loading settings" && DateTime.UtcNow < end)
                {
                    Thread.Sleep(20);
                }
                Assert.Equal("Loading settings", statusLabel());

                FormSplashScreen.UdpateStatusTextWithStatus("Creating connections north", TypeOfMessage.Information);
                end = DateTime.UtcNow.AddSeconds(5);
                while (statusLabel() != "Creating connections north" && DateTime.UtcNow < end)
                {
                    Thread.Sleep(20);
                }
                Assert.Equal("Creating connections north", statusLabel());

                FormSplashScreen.CloseSplashScreen();
                Assert.True(splash.Join(5000));
            });
        }
    }
}
