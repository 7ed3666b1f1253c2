using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using PanTiltControls.UserControls;
using PanTiltLibrary.Devices;
using Stubs.PanTiltLibrary;
using Xunit;

namespace GalteRex.Tests.PanTiltLibrary
{
    /// <summary>
    /// The pan-tilt controls' tests share this: a control bound to a MOXA device that talks to the
    /// pan-tilt stand-in, shown on a form on the tests' one UI thread.
    /// </summary>
    internal static class PanTiltControlHost
    {
        /// <summary>Pumps the UI thread's messages until condition holds; fails the test after five seconds.</summary>
        public static void WaitFor(Func<bool> condition, [CallerLineNumber] int line = 0)
        {
            DateTime end = DateTime.Now.AddMilliseconds(5000);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out at line " + line);
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Runs body on the UI thread with a MOXA device connected to a started stand-in; body
        /// closes the device when done (Dispose ends the rest).
        /// </summary>
        public static void WithDevice(Action<TelvotecPanTiltStandIn, MoxaDevice> body)
        {
            global::GalteRex.Tests.CommonControls.UiThread.Run(() =>
            {
                using (TelvotecPanTiltStandIn standIn = new TelvotecPanTiltStandIn())
                using (MoxaDevice device = new MoxaDevice())
                {
                    standIn.Start();
                    device.Connect("127.0.0.1", standIn.Port);
                    WaitFor(() => device.StartupComplete);
                    body(standIn, device);
                }
            });
        }

        /// <summary>Runs body with a connected device and control shown on a form, on the UI thread.</summary>
        public static void WithControl<T>(Action<TelvotecPanTiltStandIn, MoxaDevice, T> body) where T : Control, IPanTiltUserControl, new()
        {
            WithDevice((standIn, device) =>
            {
                using (Form form = new Form())
                using (T control = new T())
                {
                    control.Dock = DockStyle.Fill;
                    form.Controls.Add(control);
                    form.Show();
                    control.PanTilt = device;
                    body(standIn, device, control);
                    device.Close("test done");
                }
            });
        }
    }
}
