using System;
using System.Reflection;
using System.Windows.Forms;
using PanTiltControls.UserControls;
using Xunit;

namespace GalteRex.Tests.PanTiltLibrary
{
    /// <summary>
    /// The debug, debug-misc and advanced-flow controls bound to the MOXA device talking to the
    /// pan-tilt stand-in.
    /// </summary>
    [Collection("CommonControls UI")]
    public class MoxaDebugControlTests
    {
        private static T find<T>(Control control, string name) where T : Control
        {
            return (T)control.Controls.Find(name, true)[0];
        }

        /// <summary>A click as the user makes it (CheckBox has no PerformClick).</summary>
        private static void click(Control control)
        {
            // Reflection calls the protected OnClick so the control's Click handlers run as they
            // would for a real click.
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });
        }

        [Fact]
        public void DebugSendsRawDriveCommandsAndGraphsCurrents()
        {
            PanTiltControlHost.WithControl<MoxaUserControlDebug>((standIn, device, debug) =>
            {
                standIn.PanDriveCurrent = 1.25;
                // Send becomes enabled once the control has seen the device ready, so sending
                // before this would not reach the drive.
                PanTiltControlHost.WaitFor(() => find<Button>(debug, "buttonSend").Enabled);
                // Drive health is offered for AMC drives only; the stand-in has ELMO drives.
                Assert.False(find<Control>(debug, "groupBoxDriveHealth").Enabled);

                find<RadioButton>(debug, "radioButtonPanDrive").Checked = true;
                find<TextBox>(debug, "textBoxCommand").Text = "IQ";
                find<Button>(debug, "buttonSend").PerformClick();
                PanTiltControlHost.WaitFor(() => find<TextBox>(debug, "textBoxResponse").Text == "IQ;;;1.25");
                Assert.Equal(1.25, device.PanDriveCurrent);

                // The graph window switches current monitoring on.
                find<Button>(debug, "buttonGraph").PerformClick();
                Assert.True(device.MonitorPanDriveCurrent && device.MonitorTiltDriveCurrent);
            });
        }

        [Fact]
        public void DebugMiscInvertsTheMount()
        {
            PanTiltControlHost.WithControl<MoxaUserControlDebugMisc>((standIn, device, misc) =>
            {
                CheckBox invert = find<CheckBox>(misc, "checkBoxInvertMount");
                PanTiltControlHost.WaitFor(() => invert.Enabled);
                // The limit-switch search stays disabled even while the invert box is usable.
                Assert.False(find<Button>(misc, "buttonFindLimitSwitches").Enabled);

                click(invert);
                PanTiltControlHost.WaitFor(() => standIn.Inverted && invert.Checked);
                click(invert);
                PanTiltControlHost.WaitFor(() => !standIn.Inverted && !invert.Checked);
            });
        }

        [Fact]
        public void AdvancedFlowShowsSerialNumberAndVersion()
        {
            PanTiltControlHost.WithControl<MoxaUserControlAdvancedFlow>((standIn, device, flow) =>
            {
                PanTiltControlHost.WaitFor(() => find<TextBox>(flow, "textBoxSerialNumber").Text == "SIM00001");
                Assert.Equal("Rev_4.2C", find<TextBox>(flow, "textBoxVersion").Text);
                Assert.True(find<Button>(flow, "buttonTelnet").Enabled);

                // Unbinding the device disables the telnet button.
                flow.PanTilt = null;
                PanTiltControlHost.WaitFor(() => !find<Button>(flow, "buttonTelnet").Enabled);
            });
        }
    }
}
