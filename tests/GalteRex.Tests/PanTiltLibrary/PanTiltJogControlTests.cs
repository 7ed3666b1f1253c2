using System;
using System.Threading;
using System.Windows.Forms;
using PanTiltControls.UserControls;
using Xunit;

namespace GalteRex.Tests.PanTiltLibrary
{
    /// <summary>
    /// The jog control bound to the MOXA device jogs the stand-in head from its buttons and keys.
    /// </summary>
    [Collection("CommonControls UI")]
    public class PanTiltJogControlTests
    {
        /// <summary>Hands a key message to the control the way its form passes key previews on.</summary>
        private class JogControl : PanTiltUserControlJog
        {
            public void Key(Keys key, bool down)
            {
                Message message = Message.Create(Handle, down ? 0x0100 : 0x0101, (IntPtr)key, IntPtr.Zero);
                ProcessKeyPreview(ref message);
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
            PanTiltControlHost.WithControl<JogControl>((standIn, device, jog) =>
            {
                PanTiltControlHost.WaitFor(() => button(jog, "buttonJogRight").Enabled);

                button(jog, "buttonJogRight").PerformClick();
                PanTiltControlHost.WaitFor(() => standIn.JogPan > 0 && standIn.JogTilt == 0);
                // The stop button is enabled once the control has seen the head moving.
                PanTiltControlHost.WaitFor(() => button(jog, "buttonStop").Enabled);
                button(jog, "buttonStop").PerformClick();
                PanTiltControlHost.WaitFor(() => standIn.ImmediateStops == 1 && !standIn.Moving);
                PanTiltControlHost.WaitFor(() => device.JogPercent.Pan == 0.0f && !device.MoveStatus);
                settle();

                jog.Key(Keys.W, true);
                PanTiltControlHost.WaitFor(() => standIn.JogTilt > 0);
                PanTiltControlHost.WaitFor(() => device.JogPercent.Tilt > 0.0f);
                settle();
                jog.Key(Keys.W, false);
                PanTiltControlHost.WaitFor(() => standIn.JogTilt == 0);
                PanTiltControlHost.WaitFor(() => device.JogPercent.Tilt == 0.0f);
                settle();

                jog.Key(Keys.Left, true);
                PanTiltControlHost.WaitFor(() => standIn.JogPan < 0);
                PanTiltControlHost.WaitFor(() => device.JogPercent.Pan < 0.0f);
                settle();
                jog.Key(Keys.Left, false);
                PanTiltControlHost.WaitFor(() => standIn.JogPan == 0);

                // Other keys do nothing; while a tour runs the keys are ignored.
                jog.Key(Keys.Q, true);
                device.TourIsRunning = true;
                jog.Key(Keys.D, true);
                Thread.Sleep(200);
                Assert.Equal(0, standIn.JogPan);
                device.TourIsRunning = false;
            });
        }
    }
}
