using System;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using PanTiltControls.UserControls;
using PanTiltLibrary.Devices;
using Stubs.PanTiltLibrary;
using Xunit;

namespace GalteRex.Tests.PanTiltLibrary
{
    /// <summary>
    /// The debug, debug-misc and advanced-flow controls bound to the MOXA device talking to the
    /// pan-tilt stand-in.
    /// </summary>
    public class MoxaDebugControlTests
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

        private static T find<T>(Control control, string name) where T : Control
        {
            return (T)control.Controls.Find(name, true)[0];
        }

        /// <summary>A click as the user makes it (CheckBox has no PerformClick).</summary>
        private static void click(Control control)
        {
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });
        }

        /// <summary>Runs body with a connected device and control shown on a form, on the UI thread.</summary>
        private static void withControl<T>(Action<TelvotecPanTiltStandIn, MoxaDevice, T> body) where T : PanTiltUserControl, new()
        {
            global::GalteRex.Tests.CommonControls.UiThread.Run(() =>
            {
                using (TelvotecPanTiltStandIn standIn = new TelvotecPanTiltStandIn())
                using (MoxaDevice device = new MoxaDevice())
                using (Form form = new Form())
                using (T control = new T())
                {
                    standIn.Start();
                    device.Connect("127.0.0.1", standIn.Port);
                    waitFor(() => device.StartupComplete);
                    control.Dock = DockStyle.Fill;
                    form.Controls.Add(control);
                    form.Show();
                    control.PanTilt = device;
                    body(standIn, device, control);
                    device.Close("test done");
                }
            });
        }

        [Fact]
        public void DebugSendsRawDriveCommandsAndGraphsCurrents()
        {
            withControl<MoxaUserControlDebug>((standIn, device, debug) =>
            {
                standIn.PanDriveCurrent = 1.25;
                waitFor(() => find<Button>(debug, "buttonSend").Enabled);
                // Drive health is offered for AMC drives only; the stand-in has ELMO drives.
                Assert.False(find<Control>(debug, "groupBoxDriveHealth").Enabled);

                find<RadioButton>(debug, "radioButtonPanDrive").Checked = true;
                find<TextBox>(debug, "textBoxCommand").Text = "IQ";
                find<Button>(debug, "buttonSend").PerformClick();
                waitFor(() => find<TextBox>(debug, "textBoxResponse").Text == "IQ;;;1.25");
                Assert.Equal(1.25, device.PanDriveCurrent);

                // The graph window switches current monitoring on.
                find<Button>(debug, "buttonGraph").PerformClick();
                Assert.True(device.MonitorPanDriveCurrent && device.MonitorTiltDriveCurrent);
            });
        }

        [Fact]
        public void DebugMiscInvertsTheMount()
        {
            withControl<MoxaUserControlDebugMisc>((standIn, device, misc) =>
            {
                CheckBox invert = find<CheckBox>(misc, "checkBoxInvertMount");
                waitFor(() => invert.Enabled);
                Assert.False(find<Button>(misc, "buttonFindLimitSwitches").Enabled);

                click(invert);
                waitFor(() => standIn.Inverted && invert.Checked);
                click(invert);
                waitFor(() => !standIn.Inverted && !invert.Checked);
            });
        }

        [Fact]
        public void AdvancedFlowShowsSerialNumberAndVersion()
        {
            withControl<MoxaUserControlAdvancedFlow>((standIn, device, flow) =>
            {
                waitFor(() => find<TextBox>(flow, "textBoxSerialNumber").Text == "SIM00001");
                Assert.Equal("Rev_4.2C", find<TextBox>(flow, "textBoxVersion").Text);
                Assert.True(find<Button>(flow, "buttonTelnet").Enabled);

                flow.PanTilt = null;
                waitFor(() => !find<Button>(flow, "buttonTelnet").Enabled);
            });
        }
    }
}
