/*
 * Presents a debug panel for a pan-tilt unit reached through a MOXA device, which is the base
 * class's PanTilt object cast to Devices.MoxaDevice. The panel can send a raw command string to
 * the pan or tilt drive and show the reply, flip axis inversion, switch motors and brakes, open a
 * find-limits dialog, launch a telnet client, and open graph windows for drive current and drive
 * health. The base class calls HandleDeviceChanged and HandleDevicePropertyChanged, and these two
 * methods keep the controls' enabled state, the response box, the invert checkbox and the open
 * graphs in step with the device. The state these methods share is rawCommandSent, the telnet
 * Process, the two graph forms and four last-seen readings. The device's monitor flags are
 * recomputed whenever a graph opens or closes, a Record box changes, or the device changes.
 */
namespace PanTiltControls.UserControls
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Runtime.InteropServices;

    using System.Windows.Forms;
    using Cl = CommonLibrary;
    using Devices = PanTiltLibrary.Devices;
    using Telvotec = PanTiltLibrary.Protocol.Telvotec;

    /// <summary>
    /// This class defines a MoxaUserControlDebug object.
    /// </summary>
    [ComVisible(false)]
    public class MoxaUserControlDebug : PanTiltUserControl
    {
        #region Constants

        /// <summary>
        /// Prefix for every trace message, so each method's trace reads as className followed by
        /// "::" and the method name, for example "MoxaUserControlDebug::Disable".
        /// </summary>
        private const string className = "MoxaUserControlDebug";

        /// <summary>
        /// Shared by the Title DefaultValue attribute, ResetTitle and ShouldSerializeTitle. The
        /// designer sets LabelTitle to the same text, so a freshly built control does not serialize
        /// its title.
        /// </summary>
        private const string DEFAULT_TITLE = "Pan-Tilt";

        #endregion

        #region Member Variables

        /// <summary>
        /// IContainer for components.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// The raw command sent.
        /// </summary>
        private bool rawCommandSent;

        /// <summary>
        /// The telnet process.
        /// </summary>
        private Process telnetProcess;

        #endregion

        #region Construction and Destruction

        /// <summary>
        /// Initializes a new instance of the <see cref="MoxaUserControlDebug"/> class.
        /// </summary>
        public MoxaUserControlDebug()
        {
            const string methodName = className + "::MoxaUserControlDebug";
            // Each method here first writes a Verbose trace carrying its qualified name, before
            // any checks, so every call is logged even when the method returns early.
            Cl.Debugging.TRACE_EVENT(
                            TraceEventType.Verbose,
                            Cl.EventId.TraceGeneral,
                            methodName);

            // Builds the child controls first, because the later resets and every handler
            // reference controls created here.
            InitializeComponent();

            rawCommandSent = false;
            telnetProcess = null;
            formDriveCurrentGraph = null;
            formDriveHealthGraph = null;
            // NaN compares unequal to every double, so the first real reading after construction
            // always passes the "changed" test in HandleDevicePropertyChanged and becomes the
            // first plotted point.
            lastPanDriveCurrent = double.NaN;
            lastTiltDriveCurrent = double.NaN;
            lastPanDriveHealth = double.NaN;
            lastTiltDriveHealth = double.NaN;
        }

        #endregion

        /// <summary>
        /// Win32 call used by buttonTelnet_Click to raise the window of a telnet process that is
        /// already running instead of starting a second one.
        /// </summary>
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        #region Properties

        /// <summary>
        /// Designer-visible title. Reads come straight from LabelTitle, and writes go through the
        /// base SetControlText helper.
        /// </summary>
        [Category("Values")]
        [Description("LabelTitle accessor")]
        [DefaultValue(DEFAULT_TITLE)]
        public string Title
        {
            get
            {
                return LabelTitle.Text;
            }

            set
            {
                SetControlText(LabelTitle, value);
            }
        }

        /// <summary>
        /// Gets the current MOXA device; null if none.
        /// </summary>
        protected Devices.MoxaDevice Moxa
        {
            get
            {
                // The as cast yields null both when no device is set and when PanTilt is some
                // other device type, so every "Moxa == null" check below covers both cases.
                return PanTilt as Devices.MoxaDevice;
            }
        }

        #endregion

        #region Public

        /// <summary>
        /// Disables all the controls.
        /// </summary>
        public override void Disable()
        {
            const string methodName = className + "::Disable";
            Cl.Debugging.TRACE_EVENT(
                            TraceEventType.Verbose,
                            Cl.EventId.TraceGeneral,
                            methodName);

            // Walks PanelMain recursively, so the per-control rules in setControlEnableState apply
            // to each child.
            setControlEnableState(PanelMain, false);
        }

        /// <summary>
        /// Enables all the controls.
        /// </summary>
        public override void Enable()
        {
            const string methodName = className + "::Enable";
            Cl.Debugging.TRACE_EVENT(
                            TraceEventType.Verbose,
                            Cl.EventId.TraceGeneral,
                            methodName);

            // Enabling is not uniform: setControlEnableState may still leave some controls
            // disabled, depending on the device and its drive type.
            setControlEnableState(PanelMain, true);
        }

        /// <summary>
        /// Handles the device changed event.
        /// </summary>
        protected override void HandleDeviceChanged()
        {
            const string methodName = className + "::HandleDeviceChanged";
            Cl.Debugging.TRACE_EVENT(
                            TraceEventType.Verbose,
                            Cl.EventId.TraceGeneral,
                            methodName);

            // Empties any open graph so readings from the previous device are not plotted together
            // with the new device's readings.
            if (formDriveCurrentGraph != null)
            {
                formDriveCurrentGraph.Clear();
            }

            if (formDriveHealthGraph != null)
            {
                formDriveHealthGraph.Clear();
            }

            // Moxa now refers to the new device, so the monitor flags are written onto it from the
            // current graph and Record checkbox state.
            setCurrentMonitorState();
            setHealthMonitorState();
            SetControlText(textBoxResponse, string.Empty);
            // The response box is cleared and the flag reset, so replies from the new device are
            // not shown until the user sends a raw command to it.
            rawCommandSent = false;

            // Base handling runs last, after this control's own state has been reset for the new
            // device.
            base.HandleDeviceChanged();
        }

        /// <summary>
        /// Handles the device property changed event.
        /// </summary>
        /// <param name="propertyName">
        /// Name of the property.
        /// </param>
        protected override void HandleDevicePropertyChanged(
                                                string propertyName)
        {
            const string methodName = className + "::HandleDevicePropertyChanged";
            Cl.Debugging.TRACE_EVENT(
                            TraceEventType.Verbose,
                            Cl.EventId.TraceGeneral,
                            methodName);

            // With no device, or a device that is not Connected, the panel is disabled and the
            // remaining updates are skipped. Otherwise the panel is re-enabled on each property
            // change.
            if ((Moxa == null) ||
                (Moxa.ConnectionState != Cl.Devices.ConnectionStateType.Connected))
            {
                Disable();
                return;
            }
            else
            {
                Enable();
            }

            // After a first send, the device's LastRawResponse is copied into the box on every
            // property change, whichever property changed, so a later reply replaces the earlier
            // one.
            if (rawCommandSent)
            {
                SetControlText(textBoxResponse, Moxa.LastRawResponse);
            }

            // The checkbox has AutoCheck turned off, so this sync is the only place its Checked
            // value follows the device. A change fires CheckedChanged, which flips the button
            // image.
            if (checkBoxInvertMount.Checked != Moxa.InvertedStatus)
            {
                checkBoxInvertMount.Checked = Moxa.InvertedStatus;
            }

            // Points are only added while a current graph is open, even if Record keeps monitoring
            // active without a graph.
            if (formDriveCurrentGraph != null)
            {
                // A point is appended only when monitoring is on and the value differs from the
                // last one plotted. For example, pan readings of 1.2, 1.2 and 1.5 add points only
                // for the first 1.2 and for 1.5. The last values are not reset when a graph
                // closes, so a reopened graph gets its first point only when a reading differs
                // from the one before.
                if (Moxa.MonitorPanDriveCurrent &&
                    (Moxa.PanDriveCurrent != lastPanDriveCurrent))
                {
                    lastPanDriveCurrent = Moxa.PanDriveCurrent;
                    formDriveCurrentGraph.AddPanCurrent(
                                            lastPanDriveCurrent,
                                            DateTime.Now);
                }

                if (Moxa.MonitorTiltDriveCurrent &&
                    (Moxa.TiltDriveCurrent != lastTiltDriveCurrent))
                {
                    lastTiltDriveCurrent = Moxa.TiltDriveCurrent;
                    // The tilt axis follows the same rule with its own last-value field, so the
                    // two axes are tracked independently.
                    formDriveCurrentGraph.AddTiltCurrent(
                                            lastTiltDriveCurrent,
                                            DateTime.Now);
                }
            }

            // Drive health follows the same pattern as drive current, but writes to the health
            // graph form.
            if (formDriveHealthGraph != null)
            {
                if (Moxa.MonitorPanDriveHealth &&
                    (Moxa.PanDriveHealth != lastPanDriveHealth))
                {
                    lastPanDriveHealth = Moxa.PanDriveHealth;
                    // Each health point carries the reading and a timestamp. The three trailing
                    // arguments are always passed as 0 here.
                    formDriveHealthGraph.AddPanData(
                                            lastPanDriveHealth,
                                            DateTime.Now,
                                            0,
                                            0,
                                            0);
                }

                if (Moxa.MonitorTiltDriveHealth &&
                    (Moxa.TiltDriveHealth != lastTiltDriveHealth))
                {
                    lastTiltDriveHealth = Moxa.TiltDriveHealth;
                    formDriveHealthGraph.AddTiltData(
                                            lastTiltDriveHealth,
                                            DateTime.Now,
                                            0,
                                            0,
                                            0);
                }
            }
        }

        #endregion

        #region Protected

        #region Dispose

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="T:System.Windows.Forms.UserControl"/> and its child controls and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">
        /// true to release both managed and unmanaged resources; false to release only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // Designer components are released only on an explicit Dispose, not during
            // finalization.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);

            // Runs on both dispose paths, after the base class has disposed. It closes the telnet
            // handle and the graph forms and recomputes the monitor flags; the monitor setters
            // trace any exception rather than throwing it.
            dispose();
        }

        /// <summary>
        /// Designer-created child controls. The base class's LabelTitle is protected so subclasses
        /// can reach it; the others are only used inside this class.
        /// </summary>
        private System.Windows.Forms.RadioButton radioButtonTiltDrive;
        private System.Windows.Forms.RadioButton radioButtonPanDrive;
        protected System.Windows.Forms.Label LabelTitle;
        private System.Windows.Forms.Button buttonSend;
        private System.Windows.Forms.TextBox textBoxCommand;
        private System.Windows.Forms.Label labelRawCommand;
        private System.Windows.Forms.TextBox textBoxResponse;
        private System.Windows.Forms.Label labelResponse;
        private System.Windows.Forms.Button buttonFindLimitSwitches;
        private System.Windows.Forms.CheckBox checkBoxInvertMount;
        private System.Windows.Forms.Button buttonTelnet;

        #endregion

        #endregion
        private System.Windows.Forms.Button buttonGetRegisters;
        private System.Windows.Forms.Button buttonBrakesOff;
        private System.Windows.Forms.Button buttonBrakesOn;
        private System.Windows.Forms.Button buttonMotorsOff;
        private System.Windows.Forms.Button buttonMotorsOn;
        /// <summary>
        /// Null while no drive-current graph window is open. A non-null value forces current
        /// monitoring on in setCurrentMonitorState.
        /// </summary>
        private PanTiltControls.Forms.FormDriveCurrentGraph formDriveCurrentGraph;
        private System.Windows.Forms.Button buttonGraph;
        private System.Windows.Forms.GroupBox groupBoxDriveCurrent;
        private System.Windows.Forms.CheckBox checkBoxRecord;
        private System.Windows.Forms.GroupBox groupBoxDriveHealth;
        private System.Windows.Forms.CheckBox checkBoxDriveHealth;
        private System.Windows.Forms.Button buttonDriveHealth;
        private System.Windows.Forms.GroupBox groupBoxRawDriveMessage;
        /// <summary>
        /// Null while no drive-health graph window is open. A non-null value forces health
        /// monitoring on in setHealthMonitorState.
        /// </summary>
        private PanTiltControls.Forms.FormDriveHealthGraph formDriveHealthGraph;
        /// <summary>
        /// Last values sent to the graphs, used to skip unchanged readings. They start as NaN.
        /// </summary>
        private double lastPanDriveCurrent;
        private double lastTiltDriveCurrent;
        private double lastPanDriveHealth;
        private double lastTiltDriveHealth;

        #region Private

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        private void dispose()
        {
            const string methodName = className + "::dispose";
            Cl.Debugging.TRACE_EVENT(
                            TraceEventType.Verbose,
                            Cl.EventId.TraceGeneral,
                            methodName);

            // Releases the telnet handle and then each graph form. Each graph release also
            // recomputes that graph's monitor flags.
            disposeTelnetProcess();
            disposeFormDriveCurrentGraph();
            disposeFormDriveHealthGraph();
        }

        /// <summary>
        /// Disposes the form drive current graph.
        /// </summary>
        private void disposeFormDriveCurrentGraph()
        {
            const string methodName = className + "::disposeFormDriveCurrentGraph";
            Cl.Debugging.TRACE_EVENT(
                            TraceEventType.Verbose,
                            Cl.EventId.TraceGeneral,
                            methodName);

            if (formDriveCurrentGraph != null)
            {
                // Disposing the form and nulling the field together keep the "null means no graph
                // open" rule that the other methods depend on.
                formDriveCurrentGraph.Dispose();
                formDriveCurrentGraph = null;
            }

            // Runs after the field is nulled, so monitoring now depends only on the Record
            // checkbox. With Record unchecked, current monitoring turns off.
            setCurrentMonitorState();
        }

        /// <summary>
        /// Disposes the form drive health graph.
        /// </summary>
        private void disposeFormDriveHealthGraph()
        {
            const string methodName = className + "::disposeFormDriveHealthGraph";
            Cl.Debugging.TRACE_EVENT(
                            TraceEventType.Verbose,
                            Cl.EventId.TraceGeneral,
                            methodName);

            if (formDriveHealthGraph != null)
            {
                formDriveHealthGraph.Dispose();
                formDriveHealthGraph = null;
            }

            // Same as the current graph: once the form is gone, health monitoring follows the
            // drive-health Record checkbox alone.
            setHealthMonitorState();
        }

        /// <summary>
        /// Disposes the telnet process.
        /// </summary>
        private void disposeTelnetProcess()
        {
            const string methodName = className + "::disposeTelnetProcess";
            Cl.Debugging.TRACE_EVENT(
                            TraceEventType.Verbose,
                            Cl.EventId.TraceGeneral,
                            methodName);

            if (telnetProcess != null)
            {
                // Process.Dispose frees the Process object's resources but does not terminate the
                // external program. Nulling the field lets the next Telnet click start a new
                // process.
                telnetProcess.Dispose();
                telnetProcess = null;

                Cl.Debugging.TRACE_EVENT(
                                TraceEventType.Stop,
                                Cl.EventId.TraceUiControl,
                                methodName + ": telnet stopped");
            }
        }

        /// <summary>
        /// Sets the enable state of the specified control.
        /// </summary>
        /// <param name="control">
        /// TheControl control.
        /// </param>
        /// <param name="state">
        /// if set to <c>true</c> [state].
        /// </param>
        private void setControlEnableState(
                                        Control control,
                                        bool state)
        {
            const string methodName = className + "::setControlEnableState";
            Cl.Debugging.TRACE_EVENT(
                            TraceEventType.Verbose,
                            Cl.EventId.TraceGeneral,
                            methodName);

            // TabControls and Panels are recursed into; every other control, including a GroupBox,
            // is treated as a leaf. Setting a GroupBox's Enabled state in WinForms also governs
            // its children, so the group boxes need no recursion.
            if (control is TabControl)
            {
                var c = control as TabControl;
                foreach (TabPage tp in c.TabPages)
                {
                    foreach (Control o in tp.Controls)
                    {
                        setControlEnableState(o, state);
                    }
                }
            }
            else if (control is Panel)
            {
                var c = control as Panel;
                foreach (Control o in c.Controls)
                {
                    setControlEnableState(o, state);
                }
            }
            else if (Moxa == null)
            {
                SetControlEnableState(control, false);
            }
            else if (control == buttonTelnet)
            {
                SetControlEnableState(control, true);
            }
            else if (control == buttonFindLimitSwitches)
            {
                // Find Limits is usable only for AMC servo drives. With other drive types it stays
                // disabled even when the panel is enabled.
                if (Moxa.PanTiltServoDrive == Devices.PanTiltServoDriveType.Amc)
                {
                    SetControlEnableState(control, state);
                }
                else
                {
                    SetControlEnableState(control, false);
                }
            }
            else if (control == groupBoxDriveHealth)
            {
                // The drive-health group follows the same AMC-only rule, so health graphing and
                // recording are unavailable on other drive types.
                if (Moxa.PanTiltServoDrive == Devices.PanTiltServoDriveType.Amc)
                {
                    SetControlEnableState(control, state);
                }
                else
                {
                    SetControlEnableState(control, false);
                }
            }
            else
            {
                SetControlEnableState(control, state);
            }
        }

        #endregion

        #region Handlers

        /// <summary>
        /// Handles the Click event of the buttonSend control.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="System.EventArgs"/> instance containing the event data.
        /// </param>
        private void buttonSend_Click(object sender, EventArgs e)
        {
            const string methodName = className + "::buttonSend_Click";
            Cl.Debugging.TRACE_EVENT(
                            TraceEventType.Verbose,
                            Cl.EventId.TraceGeneral,
                            methodName);

            // Ignored unless a MOXA device is set and Connected, which matches the panel's enabled
            // rule.
            if ((Moxa == null) ||
                (Moxa.ConnectionState != Cl.Devices.ConnectionStateType.Connected))
            {
                return;
            }

            // Empty commands are ignored. The text is otherwise sent exactly as typed, without
            // trimming.
            if (string.IsNullOrEmpty(textBoxCommand.Text))
            {
                return;
            }

            // Pan is the fallback, but the designer starts with the tilt radio checked, so tilt is
            // the target until the user changes it.
            var driveNumber = Telvotec.PanTiltDriveNumberType.PanDrive;

            if (radioButtonTiltDrive.Checked)
            {
                driveNumber = Telvotec.PanTiltDriveNumberType.TiltDrive;
            }

            Moxa.SendRawCommandString(driveNumber, textBoxCommand.Text);
            // Setting the flag lets HandleDevicePropertyChanged start copying LastRawResponse.
            // Clearing the box removes the previous reply until a new one arrives.
            rawCommandSent = true;
            SetControlText(textBoxResponse, string.Empty);
        }

        /// <summary>
        /// Handles the KeyPress event of the textBoxCommand control.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="System.Windows.Forms.KeyPressEventArgs"/> instance containing the event data.
        /// </param>
        private void textBoxCommand_KeyPress(object sender, KeyPressEventArgs e)
        {
            const string methodName = className + "::textBoxCommand_KeyPress";
            Cl.Debugging.TRACE_EVENT(
                            TraceEventType.Verbose,
                            Cl.EventId.TraceGeneral,
                            methodName);

            // Enter in the command box behaves like clicking Send. Passing null EventArgs is
            // harmless because buttonSend_Click never reads them.
            if (e.KeyChar == '\r')
            {
                buttonSend_Click(sender, null);
            }
        }

        /// <summary>
        /// Handles the Click event of the checkBoxInvertMount control.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="System.EventArgs"/> instance containing the event data.
        /// </param>
        private void checkBoxInvertMount_Click(object sender, EventArgs e)
        {
            const string methodName = className + "::checkBoxInvertMount_Click";
            Cl.Debugging.TRACE_EVENT(
                            TraceEventType.Verbose,
                            Cl.EventId.TraceGeneral,
                            methodName);

            if ((Moxa == null) ||
                (Moxa.ConnectionState != Cl.Devices.ConnectionStateType.Connected))
            {
                return;
            }

            // Because AutoCheck is off, clicking does not toggle the box. The handler asks the
            // device for the opposite of its current InvertedStatus, and the box changes only when
            // HandleDevicePropertyChanged sees the new status.
            Moxa.SetPanAndTiltAxisInversion(!Moxa.InvertedStatus);
        }

        /// <summary>
        /// Handles the CheckedChanged event of the checkBoxInvertMount control.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="System.EventArgs"/> instance containing the event data.
        /// </param>
        private void checkBoxInvertMount_CheckedChanged(
                                            object sender,
                                            EventArgs e)
        {
            const string methodName =
                className + "::checkBoxInvertMount_CheckedChanged";
            Cl.Debugging.TRACE_EVENT(
                            TraceEventType.Verbose,
                            Cl.EventId.TraceGeneral,
                            methodName);

            // Rotates the shared button image in place by 180 degrees on every Checked change, so
            // the picture shows the mount's orientation. Two changes bring it back to its starting
            // orientation.
            checkBoxInvertMount.Image.RotateFlip(RotateFlipType.Rotate180FlipNone);
        }

        /// <summary>
        /// Handles the Click event of the buttonFindLimitSwitches control.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="System.EventArgs"/> instance containing the event data.
        /// </param>
        private void buttonFindLimitSwitches_Click(
                                            object sender,
                                            EventArgs e)
        {
            const string methodName = className + "::buttonFindLimitSwitches_Click";
            Cl.Debugging.TRACE_EVENT(
                            TraceEventType.Verbose,
                            Cl.EventId.TraceGeneral,
                            methodName);

            if ((Moxa == null) ||
                (Moxa.ConnectionState !=
                                    Cl.Devices.ConnectionStateType.Connected))
            {
                return;
            }

            // Modal dialog bound to the current device. The using block disposes the form once
            // ShowDialog returns.
            using (var form = new Forms.PanTiltFormFindLimits())
            {
                form.PanTilt = Moxa;
                SetChildFormStartPosition(form);
                form.ShowDialog();
            }
        }

        /// <summary>
        /// Handles the Click event of the buttonTelnet control.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="System.EventArgs"/> instance containing the event data.
        /// </param>
        private void buttonTelnet_Click(object sender, EventArgs e)
        {
            const string methodName = className + "::buttonTelnet_Click";
            Cl.Debugging.TRACE_EVENT(
                            TraceEventType.Verbose,
                            Cl.EventId.TraceGeneral,
                            methodName);

            // No connection check here, only a device check, which matches the Telnet button's
            // enable rule. A missing device is logged as a warning.
            if (Moxa == null)
            {
                Cl.Debugging.TRACE_EVENT(
                                TraceEventType.Warning,
                                Cl.EventId.LogUserControl,
                                methodName + ": Moxa == null");
                return;
            }

            // Address and port are validated before launching, and a warning dialog is shown on
            // failure. The check is made on RemotePort, while the telnet arguments below use
            // TelnetPort.
            if (!Cl.CommonUtilities.IsValidIpVersion4Address(Moxa.RemoteIpAddress))
            {
                ShowWarningDialog(
                        "Invalid pan-tilt IP address: " + Moxa.RemoteIpAddress);
                return;
            }

            if (!Cl.CommonUtilities.IsValidPort(Moxa.RemotePort))
            {
                ShowWarningDialog(
                    "Invalid pan-tilt port: " + Moxa.RemotePort.ToString());
                return;
            }

            // Only one telnet session is tracked at a time. A second click raises the existing
            // window instead of starting another process.
            if (telnetProcess != null)
            {
                SetForegroundWindow(telnetProcess.MainWindowHandle);
            }
            else
            {
                // 64-bit computers cannot find telnet, so explicitly check for
                // 64-bit version.
                string commandString = @"C:\windows\sysnative\telnet.exe";
                // The sysnative alias exists only for 32-bit processes on 64-bit Windows, where it
                // maps to the real 64-bit system folder. If the file is not found there, the bare
                // name is resolved through the normal search path.
                if (!File.Exists(commandString))
                {
                    commandString = @"telnet.exe"; // assume 32-bit computer
                }

                try
                {
                    var telnetStartInfo = new ProcessStartInfo();
                    // Telnet is given the device's remote IP address and telnet port as two
                    // space-separated arguments.
                    telnetStartInfo.Arguments =
                            Moxa.RemoteIpAddress + " " + Moxa.TelnetPort.ToString();
                    telnetStartInfo.FileName = commandString;

                    telnetProcess = new Process();
                    // Exited is raised only when EnableRaisingEvents is true. Without it,
                    // telnetProcess would stay set after the window closes and the next click
                    // would try to raise a dead window.
                    telnetProcess.EnableRaisingEvents = true;
                    telnetProcess.StartInfo = telnetStartInfo;
                    telnetProcess.Exited += telnetProcess_Exited;

                    // Start throws if the executable cannot be found or launched, which sends
                    // control to the catch below.
                    telnetProcess.Start();

                    Cl.Debugging.TRACE_EVENT(
                                TraceEventType.Start,
                                Cl.EventId.TraceUiControl,
                                methodName + ": telnet started");
                }
                catch (Exception exception)
                {
                    // The message names the executable path that was tried, so a failed lookup of
                    // the 64-bit path or of the bare name can be told apart in the log and the
                    // dialog.
                    string reason = exception.Message + ": " + commandString;
                    Cl.Debugging.TRACE_EVENT(
                                    TraceEventType.Error,
                                    Cl.EventId.LogUserControl,
                                    methodName + ": " + reason);
                    string text = "Telnet Error";
                    MessageBoxIcon icon = MessageBoxIcon.Exclamation;
                    MessageBoxButtons dialogButtons = MessageBoxButtons.OK;

                    ShowMessageDialog(
                                    reason,
                                    text,
                                    dialogButtons,
                                    icon);

                    // Releases the half-built Process and nulls the field, so the next click tries
                    // a fresh launch rather than raising a window that does not exist.
                    disposeTelnetProcess();
                }
            }
        }

        /// <summary>
        /// Handles the Exited event of the telnetProcess control.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="System.EventArgs"/> instance containing the event data.
        /// </param>
        private void telnetProcess_Exited(object sender, EventArgs e)
        {
            const string methodName = className + "::telnetProcess_Exited";
            Cl.Debugging.TRACE_EVENT(
                            TraceEventType.Verbose,
                            Cl.EventId.TraceGeneral,
                            methodName);

            // When the telnet program exits, the field is cleared and the next Telnet click starts
            // a new session.
            disposeTelnetProcess();
        }

        /// <summary>
        /// Handles the Click event of the buttonGetRegisters control.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="System.EventArgs"/> instance containing the event data.
        /// </param>
        private void buttonGetRegisters_Click(object sender, EventArgs e)
        {
            const string methodName = className + "::buttonGetRegisters_Click";
            Cl.Debugging.TRACE_EVENT(
                            TraceEventType.Verbose,
                            Cl.EventId.TraceGeneral,
                            methodName);

            if ((Moxa == null) ||
                (Moxa.ConnectionState != Cl.Devices.ConnectionStateType.Connected))
            {
                return;
            }

            // Only sends the request; any reply reaches this panel later through the device's
            // property-change path.
            Moxa.GetRegisters();
        }

        /// <summary>
        /// Handles the Click event of the buttonMotorsOn control.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="System.EventArgs"/> instance containing the event data.
        /// </param>
        private void buttonMotorsOn_Click(object sender, EventArgs e)
        {
            const string methodName = className + "::buttonMotorsOn_Click";
            Cl.Debugging.TRACE_EVENT(
                            TraceEventType.Verbose,
                            Cl.EventId.TraceGeneral,
                            methodName);

            if ((Moxa == null) ||
                (Moxa.ConnectionState != Cl.Devices.ConnectionStateType.Connected))
            {
                return;
            }

            // Sets both axes' motors together; the two motor buttons differ only in the value
            // passed.
            Moxa.SetPanAndTiltMotorState(true);
        }

        /// <summary>
        /// Handles the Click event of the buttonMotorsOff control.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="System.EventArgs"/> instance containing the event data.
        /// </param>
        private void buttonMotorsOff_Click(object sender, EventArgs e)
        {
            const string methodName = className + "::buttonMotorsOff_Click";
            Cl.Debugging.TRACE_EVENT(
                            TraceEventType.Verbose,
                            Cl.EventId.TraceGeneral,
                            methodName);

            if ((Moxa == null) ||
                (Moxa.ConnectionState != Cl.Devices.ConnectionStateType.Connected))
            {
                return;
            }

            Moxa.SetPanAndTiltMotorState(false);
        }

        /// <summary>
        /// Handles the Click event of the buttonBrakesOn control.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="System.EventArgs"/> instance containing the event data.
        /// </param>
        private void buttonBrakesOn_Click(object sender, EventArgs e)
        {
            const string methodName = className + "::buttonBrakesOn_Click";
            Cl.Debugging.TRACE_EVENT(
                            TraceEventType.Verbose,
                            Cl.EventId.TraceGeneral,
                            methodName);

            if ((Moxa == null) ||
                (Moxa.ConnectionState != Cl.Devices.ConnectionStateType.Connected))
            {
                return;
            }

            // Sets both axes' brakes together; the two brake buttons differ only in the value
            // passed.
            Moxa.SetPanAndTiltBrakeState(true);
        }

        /// <summary>
        /// Handles the Click event of the buttonBrakesOff control.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="System.EventArgs"/> instance containing the event data.
        /// </param>
        private void buttonBrakesOff_Click(object sender, EventArgs e)
        {
            const string methodName = className + "::buttonBrakesOff_Click";
            Cl.Debugging.TRACE_EVENT(
                            TraceEventType.Verbose,
                            Cl.EventId.TraceGeneral,
                            methodName);

            if ((Moxa == null) ||
                (Moxa.ConnectionState != Cl.Devices.ConnectionStateType.Connected))
            {
                return;
            }

            Moxa.SetPanAndTiltBrakeState(false);
        }

        /// <summary>
        /// Handles the Click event of the buttonGraph control.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="System.EventArgs"/> instance containing the event data.
        /// </param>
        private void buttonDriveCurrents_Click(object sender, EventArgs e)
        {
            const string methodName = className + "::buttonDriveCurrents_Click";
            Cl.Debugging.TRACE_EVENT(
                            TraceEventType.Verbose,
                            Cl.EventId.TraceGeneral,
                            methodName);

            if ((Moxa == null) ||
                (Moxa.ConnectionState != Cl.Devices.ConnectionStateType.Connected))
            {
                return;
            }

            // Single instance: the graph form is created on the first click, and later clicks
            // while it is open only bring it to the front.
            if (formDriveCurrentGraph == null)
            {
                formDriveCurrentGraph = new Forms.FormDriveCurrentGraph();
                // Subscribing to FormClosed lets a user-closed window be disposed and nulled, so
                // the next click creates a new graph.
                formDriveCurrentGraph.FormClosed +=
                        formDriveCurrentGraph_FormClosed;

                SetChildFormStartPosition(formDriveCurrentGraph);
                // Monitoring is switched on at once so readings start reaching
                // HandleDevicePropertyChanged. This matches what setCurrentMonitorState would
                // compute now that the field is non-null.
                Moxa.MonitorPanDriveCurrent = true;
                Moxa.MonitorTiltDriveCurrent = true;

                formDriveCurrentGraph.Show();
            }
            else
            {
                formDriveCurrentGraph.BringToFront();
            }
        }

        /// <summary>
        /// Handles the FormClosed event of the formDriveCurrentGraph control.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="System.Windows.Forms.FormClosedEventArgs"/> instance containing the event data.
        /// </param>
        private void formDriveCurrentGraph_FormClosed(
                                        object sender,
                                        FormClosedEventArgs e)
        {
            const string methodName = className + "::formDriveCurrentGraph_FormClosed";
            Cl.Debugging.TRACE_EVENT(
                            TraceEventType.Verbose,
                            Cl.EventId.TraceGeneral,
                            methodName);

            // After the window closes, the form is disposed and the field nulled, and current
            // monitoring falls back to the Record checkbox.
            disposeFormDriveCurrentGraph();
        }

        /// <summary>
        /// Handles the CheckedChanged event of the checkBoxRecord control.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="System.EventArgs"/> instance containing the event data.
        /// </param>
        private void checkBoxRecord_CheckedChanged(
                                        object sender,
                                        EventArgs e)
        {
            const string methodName = className + "::checkBoxRecord_CheckedChanged";
            Cl.Debugging.TRACE_EVENT(
                            TraceEventType.Verbose,
                            Cl.EventId.TraceGeneral,
                            methodName);

            // Recording without a graph is expressed only as the device's monitor flags, so
            // toggling Record just recomputes them.
            setCurrentMonitorState();
        }

        /// <summary>
        /// Sets the state of the current monitor.
        /// </summary>
        private void setCurrentMonitorState()
        {
            const string methodName = className + "::setCurrentMonitorState";
            Cl.Debugging.TRACE_EVENT(
                            TraceEventType.Verbose,
                            Cl.EventId.TraceGeneral,
                            methodName);

            try
            {
                // Result table: graph open gives true whatever the checkbox says; no graph gives
                // the Record checkbox value. For example, with a graph open and Record unchecked
                // the result is true, and closing the graph turns it into false.
                bool state = false;
                if (formDriveCurrentGraph != null)
                {
                    state = true;
                }
                else
                {
                    state = checkBoxRecord.Checked;
                }

                // With no MOXA device there is nowhere to store the flags, so the computed state
                // is discarded. Both axes always get the same value.
                if (Moxa != null)
                {
                    Moxa.MonitorPanDriveCurrent = state;
                    Moxa.MonitorTiltDriveCurrent = state;
                }
            }
            catch (Exception exception)
            {
                // Any exception while reading the checkbox or writing the device is traced at
                // Critical level and not rethrown, so the callers, including dispose and the
                // FormClosed handlers, keep running.
                Cl.Debugging.TRACE_EVENT(
                                    TraceEventType.Critical,
                                    Cl.EventId.TraceGeneral,
                                    methodName + ": " + exception.ToString());
            }
        }

        /// <summary>
        /// Handles the Click event of the buttonDriveHealth control.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="System.EventArgs"/> instance containing the event data.
        /// </param>
        private void buttonDriveHealth_Click(object sender, EventArgs e)
        {
            const string methodName = className + "::buttonDriveHealth_Click";
            Cl.Debugging.TRACE_EVENT(
                            TraceEventType.Verbose,
                            Cl.EventId.TraceGeneral,
                            methodName);

            if ((Moxa == null) ||
                (Moxa.ConnectionState != Cl.Devices.ConnectionStateType.Connected))
            {
                return;
            }

            // Same single-instance pattern as the current graph: create, subscribe to FormClosed,
            // turn health monitoring on for both axes, then show the form.
            if (formDriveHealthGraph == null)
            {
                formDriveHealthGraph = new Forms.FormDriveHealthGraph();
                formDriveHealthGraph.FormClosed +=
                        formDriveHealthGraph_FormClosed;

                SetChildFormStartPosition(formDriveHealthGraph);
                Moxa.MonitorPanDriveHealth = true;
                Moxa.MonitorTiltDriveHealth = true;

                formDriveHealthGraph.Show();
            }
            else
            {
                formDriveHealthGraph.BringToFront();
            }
        }

        /// <summary>
        /// Handles the FormClosed event of the formDriveHealthGraph control.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="System.Windows.Forms.FormClosedEventArgs"/> instance containing the event data.
        /// </param>
        private void formDriveHealthGraph_FormClosed(
                                        object sender,
                                        FormClosedEventArgs e)
        {
            const string methodName = className + "::formDriveHealthGraph_FormClosed";
            Cl.Debugging.TRACE_EVENT(
                            TraceEventType.Verbose,
                            Cl.EventId.TraceGeneral,
                            methodName);

            // After the window closes, the form is disposed and the field nulled, and health
            // monitoring falls back to the drive-health Record checkbox.
            disposeFormDriveHealthGraph();
        }

        /// <summary>
        /// Handles the CheckedChanged event of the checkBoxDriveHealth control.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="System.EventArgs"/> instance containing the event data.
        /// </param>
        private void checkBoxDriveHealth_CheckedChanged(
                                        object sender,
                                        EventArgs e)
        {
            const string methodName = className + "::checkBoxDriveHealth_CheckedChanged";
            Cl.Debugging.TRACE_EVENT(
                            TraceEventType.Verbose,
                            Cl.EventId.TraceGeneral,
                            methodName);

            // Recomputes the health monitor flags from the open graph and the checkbox, the same
            // way the current-monitoring checkbox does.
            setHealthMonitorState();
        }

        /// <summary>
        /// Sets the state of the health monitor.
        /// </summary>
        private void setHealthMonitorState()
        {
            const string methodName = className + "::setHealthMonitorState";
            Cl.Debugging.TRACE_EVENT(
                            TraceEventType.Verbose,
                            Cl.EventId.TraceGeneral,
                            methodName);

            try
            {
                // Same rule as setCurrentMonitorState, applied to health: an open health graph
                // forces monitoring on, and otherwise the drive-health checkbox decides.
                bool state = false;
                if (formDriveHealthGraph != null)
                {
                    state = true;
                }
                else
                {
                    state = checkBoxDriveHealth.Checked;
                }

                if (Moxa != null)
                {
                    Moxa.MonitorPanDriveHealth = state;
                    Moxa.MonitorTiltDriveHealth = state;
                }
            }
            catch (Exception exception)
            {
                // Failures are traced at Critical level and swallowed, the same way as in
                // setCurrentMonitorState.
                Cl.Debugging.TRACE_EVENT(
                                    TraceEventType.Critical,
                                    Cl.EventId.TraceGeneral,
                                    methodName + ": " + exception.ToString());
            }
        }

        #endregion
        #region Empty

        /// <summary>
        /// Resets the titles.
        /// </summary>
        public void ResetTitle()
        {
            // Designer reset hook, matched to the Title property by name. Restores the default
            // text through the Title setter.
            Title = DEFAULT_TITLE;
        }

        /// <summary>
        /// Determines whether [serialize titles].
        /// </summary>
        /// <returns>
        /// <c>true</c> if [serialize titles]; otherwise, <c>false</c>
        /// </returns>
        public bool ShouldSerializeTitle()
        {
            // Designer serialization hook: the title is written out only when it differs from
            // DEFAULT_TITLE, so the default stays implicit.
            return Title != DEFAULT_TITLE;
        }

        #endregion
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.radioButtonTiltDrive = new System.Windows.Forms.RadioButton();
            this.radioButtonPanDrive = new System.Windows.Forms.RadioButton();
            this.LabelTitle = new System.Windows.Forms.Label();
            this.buttonSend = new System.Windows.Forms.Button();
            this.textBoxCommand = new System.Windows.Forms.TextBox();
            this.labelRawCommand = new System.Windows.Forms.Label();
            this.textBoxResponse = new System.Windows.Forms.TextBox();
            this.labelResponse = new System.Windows.Forms.Label();
            this.buttonFindLimitSwitches = new System.Windows.Forms.Button();
            this.checkBoxInvertMount = new System.Windows.Forms.CheckBox();
            this.groupBoxDriveCurrent = new System.Windows.Forms.GroupBox();
            this.checkBoxRecord = new System.Windows.Forms.CheckBox();
            this.buttonGraph = new System.Windows.Forms.Button();
            this.buttonGetRegisters = new System.Windows.Forms.Button();
            this.buttonTelnet = new System.Windows.Forms.Button();
            this.buttonMotorsOn = new System.Windows.Forms.Button();
            this.buttonMotorsOff = new System.Windows.Forms.Button();
            this.buttonBrakesOff = new System.Windows.Forms.Button();
            this.buttonBrakesOn = new System.Windows.Forms.Button();
            this.groupBoxRawDriveMessage = new System.Windows.Forms.GroupBox();
            this.groupBoxDriveHealth = new System.Windows.Forms.GroupBox();
            this.checkBoxDriveHealth = new System.Windows.Forms.CheckBox();
            this.buttonDriveHealth = new System.Windows.Forms.Button();
            this.PanelMain.SuspendLayout();
            this.groupBoxDriveCurrent.SuspendLayout();
            this.groupBoxRawDriveMessage.SuspendLayout();
            this.groupBoxDriveHealth.SuspendLayout();
            this.SuspendLayout();
            // 
            // PanelMain
            // 
            this.PanelMain.Controls.Add(this.groupBoxDriveHealth);
            this.PanelMain.Controls.Add(this.groupBoxDriveCurrent);
            this.PanelMain.Controls.Add(this.groupBoxRawDriveMessage);
            this.PanelMain.Controls.Add(this.buttonGetRegisters);
            this.PanelMain.Controls.Add(this.buttonBrakesOff);
            this.PanelMain.Controls.Add(this.buttonTelnet);
            this.PanelMain.Controls.Add(this.buttonBrakesOn);
            this.PanelMain.Controls.Add(this.checkBoxInvertMount);
            this.PanelMain.Controls.Add(this.buttonFindLimitSwitches);
            this.PanelMain.Controls.Add(this.buttonMotorsOff);
            this.PanelMain.Controls.Add(this.buttonMotorsOn);
            this.PanelMain.Controls.Add(this.LabelTitle);
            this.PanelMain.Size = new System.Drawing.Size(444, 154);
            // 
            // radioButtonTiltDrive
            // 
            this.radioButtonTiltDrive.AutoSize = true;
            this.radioButtonTiltDrive.Checked = true;
            this.radioButtonTiltDrive.Location = new System.Drawing.Point(169, 64);
            this.radioButtonTiltDrive.Name = "radioButtonTiltDrive";
            this.radioButtonTiltDrive.Size = new System.Drawing.Size(61, 17);
            this.radioButtonTiltDrive.TabIndex = 6;
            this.radioButtonTiltDrive.TabStop = true;
            this.radioButtonTiltDrive.Text = "tilt drive";
            this.radioButtonTiltDrive.UseVisualStyleBackColor = true;
            // 
            // radioButtonPanDrive
            // 
            this.radioButtonPanDrive.AutoSize = true;
            this.radioButtonPanDrive.Location = new System.Drawing.Point(94, 64);
            this.radioButtonPanDrive.Name = "radioButtonPanDrive";
            this.radioButtonPanDrive.Size = new System.Drawing.Size(69, 17);
            this.radioButtonPanDrive.TabIndex = 5;
            this.radioButtonPanDrive.Text = "pan drive";
            this.radioButtonPanDrive.UseVisualStyleBackColor = true;
            // 
            // LabelTitle
            // 
            this.LabelTitle.AutoSize = true;
            this.LabelTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelTitle.Location = new System.Drawing.Point(2, 0);
            this.LabelTitle.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LabelTitle.Name = "LabelTitle";
            this.LabelTitle.Size = new System.Drawing.Size(57, 17);
            this.LabelTitle.TabIndex = 1;
            this.LabelTitle.Text = "Pan-Tilt";
            // 
            // buttonSend
            // 
            this.buttonSend.Location = new System.Drawing.Point(216, 13);
            this.buttonSend.Name = "buttonSend";
            this.buttonSend.Size = new System.Drawing.Size(48, 23);
            this.buttonSend.TabIndex = 2;
            this.buttonSend.Text = "Send";
            this.buttonSend.UseVisualStyleBackColor = true;
            this.buttonSend.Click += new System.EventHandler(this.buttonSend_Click);
            // 
            // textBoxCommand
            // 
            this.textBoxCommand.Location = new System.Drawing.Point(65, 15);
            this.textBoxCommand.Name = "textBoxCommand";
            this.textBoxCommand.Size = new System.Drawing.Size(145, 20);
            this.textBoxCommand.TabIndex = 1;
            this.textBoxCommand.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxCommand_KeyPress);
            // 
            // labelRawCommand
            // 
            this.labelRawCommand.AutoSize = true;
            this.labelRawCommand.Location = new System.Drawing.Point(6, 18);
            this.labelRawCommand.Name = "labelRawCommand";
            this.labelRawCommand.Size = new System.Drawing.Size(53, 13);
            this.labelRawCommand.TabIndex = 0;
            this.labelRawCommand.Text = "command";
            // 
            // textBoxResponse
            // 
            this.textBoxResponse.Location = new System.Drawing.Point(65, 41);
            this.textBoxResponse.Name = "textBoxResponse";
            this.textBoxResponse.ReadOnly = true;
            this.textBoxResponse.Size = new System.Drawing.Size(199, 20);
            this.textBoxResponse.TabIndex = 4;
            // 
            // labelResponse
            // 
            this.labelResponse.AutoSize = true;
            this.labelResponse.Location = new System.Drawing.Point(5, 44);
            this.labelResponse.Name = "labelResponse";
            this.labelResponse.Size = new System.Drawing.Size(50, 13);
            this.labelResponse.TabIndex = 3;
            this.labelResponse.Text = "response";
            // 
            // buttonFindLimitSwitches
            // 
            this.buttonFindLimitSwitches.Location = new System.Drawing.Point(331, 32);
            this.buttonFindLimitSwitches.Name = "buttonFindLimitSwitches";
            this.buttonFindLimitSwitches.Size = new System.Drawing.Size(90, 23);
            this.buttonFindLimitSwitches.TabIndex = 2;
            this.buttonFindLimitSwitches.Text = "Find Limits";
            this.buttonFindLimitSwitches.UseVisualStyleBackColor = true;
            this.buttonFindLimitSwitches.Click += new System.EventHandler(this.buttonFindLimitSwitches_Click);
            // 
            // checkBoxInvertMount
            // 
            this.checkBoxInvertMount.Appearance = System.Windows.Forms.Appearance.Button;
            this.checkBoxInvertMount.AutoCheck = false;
            this.checkBoxInvertMount.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.checkBoxInvertMount.Image = global::PanTiltControls.Properties.Resources._1000RX_button;
            this.checkBoxInvertMount.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.checkBoxInvertMount.Location = new System.Drawing.Point(281, 3);
            this.checkBoxInvertMount.Name = "checkBoxInvertMount";
            this.checkBoxInvertMount.Size = new System.Drawing.Size(44, 83);
            this.checkBoxInvertMount.TabIndex = 0;
            this.checkBoxInvertMount.Text = "Invert Tilt";
            this.checkBoxInvertMount.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.checkBoxInvertMount.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.checkBoxInvertMount.UseVisualStyleBackColor = true;
            this.checkBoxInvertMount.CheckedChanged += new System.EventHandler(this.checkBoxInvertMount_CheckedChanged);
            this.checkBoxInvertMount.Click += new System.EventHandler(this.checkBoxInvertMount_Click);
            // 
            // groupBoxDriveCurrent
            // 
            this.groupBoxDriveCurrent.Controls.Add(this.checkBoxRecord);
            this.groupBoxDriveCurrent.Controls.Add(this.buttonGraph);
            this.groupBoxDriveCurrent.Location = new System.Drawing.Point(5, 109);
            this.groupBoxDriveCurrent.Margin = new System.Windows.Forms.Padding(0);
            this.groupBoxDriveCurrent.Name = "groupBoxDriveCurrent";
            this.groupBoxDriveCurrent.Size = new System.Drawing.Size(134, 42);
            this.groupBoxDriveCurrent.TabIndex = 9;
            this.groupBoxDriveCurrent.TabStop = false;
            this.groupBoxDriveCurrent.Text = "drive current";
            // 
            // checkBoxRecord
            // 
            this.checkBoxRecord.AutoSize = true;
            this.checkBoxRecord.Location = new System.Drawing.Point(6, 17);
            this.checkBoxRecord.Name = "checkBoxRecord";
            this.checkBoxRecord.Size = new System.Drawing.Size(61, 17);
            this.checkBoxRecord.TabIndex = 9;
            this.checkBoxRecord.Text = "Record";
            this.checkBoxRecord.UseVisualStyleBackColor = true;
            this.checkBoxRecord.CheckedChanged += new System.EventHandler(this.checkBoxRecord_CheckedChanged);
            // 
            // buttonGraph
            // 
            this.buttonGraph.Location = new System.Drawing.Point(73, 13);
            this.buttonGraph.Name = "buttonGraph";
            this.buttonGraph.Size = new System.Drawing.Size(58, 23);
            this.buttonGraph.TabIndex = 8;
            this.buttonGraph.Text = "Graph";
            this.buttonGraph.UseVisualStyleBackColor = true;
            this.buttonGraph.Click += new System.EventHandler(this.buttonDriveCurrents_Click);
            // 
            // buttonGetRegisters
            // 
            this.buttonGetRegisters.Location = new System.Drawing.Point(331, 61);
            this.buttonGetRegisters.Name = "buttonGetRegisters";
            this.buttonGetRegisters.Size = new System.Drawing.Size(90, 23);
            this.buttonGetRegisters.TabIndex = 3;
            this.buttonGetRegisters.Text = "Get Registers";
            this.buttonGetRegisters.UseVisualStyleBackColor = true;
            this.buttonGetRegisters.Click += new System.EventHandler(this.buttonGetRegisters_Click);
            // 
            // buttonTelnet
            // 
            this.buttonTelnet.Location = new System.Drawing.Point(331, 3);
            this.buttonTelnet.Name = "buttonTelnet";
            this.buttonTelnet.Size = new System.Drawing.Size(90, 23);
            this.buttonTelnet.TabIndex = 1;
            this.buttonTelnet.Text = "Telnet";
            this.buttonTelnet.UseVisualStyleBackColor = true;
            this.buttonTelnet.Click += new System.EventHandler(this.buttonTelnet_Click);
            // 
            // buttonMotorsOn
            // 
            this.buttonMotorsOn.Location = new System.Drawing.Point(281, 92);
            this.buttonMotorsOn.Name = "buttonMotorsOn";
            this.buttonMotorsOn.Size = new System.Drawing.Size(65, 23);
            this.buttonMotorsOn.TabIndex = 4;
            this.buttonMotorsOn.Text = "Motors On";
            this.buttonMotorsOn.UseVisualStyleBackColor = true;
            this.buttonMotorsOn.Click += new System.EventHandler(this.buttonMotorsOn_Click);
            // 
            // buttonMotorsOff
            // 
            this.buttonMotorsOff.Location = new System.Drawing.Point(357, 92);
            this.buttonMotorsOff.Name = "buttonMotorsOff";
            this.buttonMotorsOff.Size = new System.Drawing.Size(64, 23);
            this.buttonMotorsOff.TabIndex = 5;
            this.buttonMotorsOff.Text = "Motors Off";
            this.buttonMotorsOff.UseVisualStyleBackColor = true;
            this.buttonMotorsOff.Click += new System.EventHandler(this.buttonMotorsOff_Click);
            // 
            // buttonBrakesOff
            // 
            this.buttonBrakesOff.Location = new System.Drawing.Point(356, 121);
            this.buttonBrakesOff.Name = "buttonBrakesOff";
            this.buttonBrakesOff.Size = new System.Drawing.Size(65, 23);
            this.buttonBrakesOff.TabIndex = 7;
            this.buttonBrakesOff.Text = "Brakes Off";
            this.buttonBrakesOff.UseVisualStyleBackColor = true;
            this.buttonBrakesOff.Click += new System.EventHandler(this.buttonBrakesOff_Click);
            // 
            // buttonBrakesOn
            // 
            this.buttonBrakesOn.Location = new System.Drawing.Point(281, 121);
            this.buttonBrakesOn.Name = "buttonBrakesOn";
            this.buttonBrakesOn.Size = new System.Drawing.Size(65, 23);
            this.buttonBrakesOn.TabIndex = 6;
            this.buttonBrakesOn.Text = "Brakes On";
            this.buttonBrakesOn.UseVisualStyleBackColor = true;
            this.buttonBrakesOn.Click += new System.EventHandler(this.buttonBrakesOn_Click);
            // 
            // groupBoxRawDriveMessage
            // 
            this.groupBoxRawDriveMessage.Controls.Add(this.labelRawCommand);
            this.groupBoxRawDriveMessage.Controls.Add(this.labelResponse);
            this.groupBoxRawDriveMessage.Controls.Add(this.textBoxResponse);
            this.groupBoxRawDriveMessage.Controls.Add(this.textBoxCommand);
            this.groupBoxRawDriveMessage.Controls.Add(this.buttonSend);
            this.groupBoxRawDriveMessage.Controls.Add(this.radioButtonPanDrive);
            this.groupBoxRawDriveMessage.Controls.Add(this.radioButtonTiltDrive);
            this.groupBoxRawDriveMessage.Location = new System.Drawing.Point(5, 20);
            this.groupBoxRawDriveMessage.Name = "groupBoxRawDriveMessage";
            this.groupBoxRawDriveMessage.Size = new System.Drawing.Size(270, 86);
            this.groupBoxRawDriveMessage.TabIndex = 8;
            this.groupBoxRawDriveMessage.TabStop = false;
            this.groupBoxRawDriveMessage.Text = "raw drive message";
            // 
            // groupBoxDriveHealth
            // 
            this.groupBoxDriveHealth.Controls.Add(this.checkBoxDriveHealth);
            this.groupBoxDriveHealth.Controls.Add(this.buttonDriveHealth);
            this.groupBoxDriveHealth.Location = new System.Drawing.Point(141, 109);
            this.groupBoxDriveHealth.Margin = new System.Windows.Forms.Padding(0);
            this.groupBoxDriveHealth.Name = "groupBoxDriveHealth";
            this.groupBoxDriveHealth.Size = new System.Drawing.Size(134, 42);
            this.groupBoxDriveHealth.TabIndex = 10;
            this.groupBoxDriveHealth.TabStop = false;
            this.groupBoxDriveHealth.Text = "drive health";
            // 
            // checkBoxDriveHealth
            // 
            this.checkBoxDriveHealth.AutoSize = true;
            this.checkBoxDriveHealth.Location = new System.Drawing.Point(6, 17);
            this.checkBoxDriveHealth.Name = "checkBoxDriveHealth";
            this.checkBoxDriveHealth.Size = new System.Drawing.Size(61, 17);
            this.checkBoxDriveHealth.TabIndex = 9;
            this.checkBoxDriveHealth.Text = "Record";
            this.checkBoxDriveHealth.UseVisualStyleBackColor = true;
            this.checkBoxDriveHealth.CheckedChanged += new System.EventHandler(this.checkBoxDriveHealth_CheckedChanged);
            // 
            // buttonDriveHealth
            // 
            this.buttonDriveHealth.Location = new System.Drawing.Point(73, 13);
            this.buttonDriveHealth.Name = "buttonDriveHealth";
            this.buttonDriveHealth.Size = new System.Drawing.Size(58, 23);
            this.buttonDriveHealth.TabIndex = 8;
            this.buttonDriveHealth.Text = "Graph";
            this.buttonDriveHealth.UseVisualStyleBackColor = true;
            this.buttonDriveHealth.Click += new System.EventHandler(this.buttonDriveHealth_Click);
            // 
            // MoxaUserControlDebug
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Name = "MoxaUserControlDebug";
            this.Size = new System.Drawing.Size(444, 154);
            this.PanelMain.ResumeLayout(false);
            this.PanelMain.PerformLayout();
            this.groupBoxDriveCurrent.ResumeLayout(false);
            this.groupBoxDriveCurrent.PerformLayout();
            this.groupBoxRawDriveMessage.ResumeLayout(false);
            this.groupBoxRawDriveMessage.PerformLayout();
            this.groupBoxDriveHealth.ResumeLayout(false);
            this.groupBoxDriveHealth.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
