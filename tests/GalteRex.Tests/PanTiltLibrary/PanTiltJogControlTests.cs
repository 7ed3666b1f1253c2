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
    /// The jog control bound to the MOXA device jogs the stand-in head from its buttons and keys.
    /// </summary>
    public class PanTiltJogControlTests
    {
        private const int TIMEOUT = 5000;

        /// <summary>Hands a key message to the control the way its form passes key previews on.</summary>
        private class JogControl : PanTiltUserControlJog
        {
            public void Key(Keys key, bool down)
            {
                Message message = Message.Create(Handle, down ? 0x0100 : 0x0101, (IntPtr)key, IntPtr.Zero);
                ProcessKeyPreview(ref message);
            }
        }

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

        /// <summary>Lets the control take in the device's latest changes (they reach it as posted messages).</summary>
        private static void settle()
        {
            DateTime end = DateTime.Now.AddMilliseconds(200);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        private static Button button(Control control, string name)
        {
            return (Button)control.Controls.Find(name, true)[0];
        }

        [Fact]
        public void ButtonsAndKeysJogTheHead()
        {
            // WinForms work runs on the tests' one UI thread.
            global::GalteRex.Tests.CommonControls.UiThread.Run(() =>
            {
                using (TelvotecPanTiltStandIn standIn = new TelvotecPanTiltStandIn())
                using (MoxaDevice device = new MoxaDevice())
                using (Form form = new Form())
                using (JogControl jog = new JogControl())
                {
                    standIn.Start();
                    device.Connect("127.0.0.1", standIn.Port);
                    waitFor(() => device.StartupComplete);

                    jog.Dock = DockStyle.Fill;
                    form.Controls.Add(jog);
                    form.Show();
                    jog.PanTilt = device;
                    waitFor(() => button(jog, "buttonJogRight").Enabled);

                    button(jog, "buttonJogRight").PerformClick();
                    waitFor(() => standIn.JogPan > 0 && standIn.JogTilt == 0);
                    // The stop button is enabled once the control has seen the head moving.
                    waitFor(() => button(jog, "buttonStop").Enabled);
                    button(jog, "buttonStop").PerformClick();
                    waitFor(() => standIn.ImmediateStops == 1 && !standIn.Moving);
                    waitFor(() => device.JogPercent.Pan == 0.0f && !device.MoveStatus);
                    settle();

                    jog.Key(Keys.W, true);
                    waitFor(() => standIn.JogTilt > 0);
                    waitFor(() => device.JogPercent.Tilt > 0.0f);
                    settle();
                    jog.Key(Keys.W, false);
                    waitFor(() => standIn.JogTilt == 0);
                    waitFor(() => device.JogPercent.Tilt == 0.0f);
                    settle();

                    jog.Key(Keys.Left, true);
                    waitFor(() => standIn.JogPan < 0);
                    waitFor(() => device.JogPercent.Pan < 0.0f);
                    settle();
                    jog.Key(Keys.Left, false);
                    waitFor(() => standIn.JogPan == 0);

                    // Other keys do nothing; while a tour runs the keys are ignored.
                    jog.Key(Keys.Q, true);
                    device.TourIsRunning = true;
                    jog.Key(Keys.D, true);
                    Thread.Sleep(200);
                    Assert.Equal(0, standIn.JogPan);
                    device.TourIsRunning = false;
                    device.Close("test done");
                }
            });
        }
    }
}
