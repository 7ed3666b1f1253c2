/*
 * A floating tool strip that drives a pan-tilt controller owned by a Telvotec device. It offers
 * stop, home, stow, tour, move-to-coordinates, tools and reset. Base-class callbacks
 * (HandleDeviceChanged, HandleDevicePropertyChanged, HandleChildFormClose) recompute which buttons
 * are enabled and pass the current device to any open tour or tools form. Each of those two child
 * forms has at most one open instance at a time: a field holds it while it is open and is set back
 * to null when it closes. Visibility and location are stored in application settings through
 * LoadSettings and SaveSettings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using CommonLibrary;
using CommonControls;
using PanTiltControls.Components;
using PanTiltControls.Forms;
using ObneVex;
using ObneVex.Devices;
using PanTiltLibrary.Devices;

namespace MeldeVo.ToolStrips
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TelvotecPanTiltToolStrip : TelvotecDeviceToolStrip
    {
        #region Data Members
        /// <summary>
        /// Prefix for every trace message in this class, joined with each method's own name.
        /// </summary>
        const string className = "TelvotecPanTiltToolStrip";
        //
        // userControls
        //
        CommonControls.Forms.DeviceDialog telvotecDeviceDialogTour;
        /// <summary>
        /// Null unless the tools form is open; toolStripButtonTools_Click creates it, and
        /// HandleChildFormClose or dispose clears it.
        /// </summary>
        PanTiltFormTools panTiltFormTools;
        ToolStripSeparator toolStripSeparator1;
        /// <summary>
        /// Hosted control for typing pan and tilt coordinates; it is enabled and disabled as a unit
        /// through its own Enable and Disable methods.
        /// </summary>
        PanTiltMoveToCoordinatesToolStripControlHost panTiltMoveToCoordinatesToolStripControlHost;
        ToolStripSeparator toolStripSeparator2;
        CommonControls.Components.ToolStripControlHosts.TschPictureBoxButton toolStripButtonHome;
        CommonControls.Components.ToolStripControlHosts.TschPictureBoxButton toolStripButtonStow;
        CommonControls.Components.ToolStripControlHosts.TschPictureBoxButton toolStripButtonTour;
        CommonControls.Components.ToolStripControlHosts.TschPictureBoxButton toolStripButtonReset;
        CommonControls.Components.ToolStripControlHosts.TschPictureBoxButton toolStripButtonTools;
        CommonControls.Components.ToolStripControlHosts.TschPictureBoxButton toolStripButtonStop;
        /// <summary>
        /// Designer container, disposed in Dispose(bool) when it is non-null.
        /// </summary>
        IContainer components = null;

        #endregion
        #region Events
        /// <summary>
        /// When a handler is attached, the Reset button raises this event instead of running its
        /// own confirm-and-wait sequence.
        /// </summary>
        public event EventHandler DeviceReset;
        #endregion
        #region Properties
        //
        // Focused
        //
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Browsable(false)]
        public override bool Focused
        {
            get
            {
                // The operators below are non-short-circuit, so every operand is evaluated even
                // when base.Focused is already true. Any exception, for example from an uncreated
                // host control, makes the strip report false rather than throw.
                try
                {
                    // True when the strip itself has focus, the coordinates host has focus, or
                    // either child form is visible, so an open tour or tools window counts as
                    // focus on the strip.
                    return base.Focused |
                        panTiltMoveToCoordinatesToolStripControlHost.Focused |
                        (telvotecDeviceDialogTour != null && telvotecDeviceDialogTour.Visible) |
                        (panTiltFormTools != null && panTiltFormTools.Visible);
                }
                catch (Exception)
                {
                    return (false);
                }
            }
        }
        //
        // TourController
        //
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        TelvotecTourController TourController
        {
            get
            {
                // The as-cast yields null both when no device is set and when the device is not a
                // TelvotecRxDevice; only the Rx type exposes a tour controller.
                TelvotecRxDevice telvotecRxDevice = TelvotecDevice as TelvotecRxDevice;
                if (telvotecRxDevice == null)
                    return (null);
                return (telvotecRxDevice.TourController);
            }
        }
        //
        // ShowVelocityTourDialog
        //
        public bool ShowVelocityTourDialog { get; set; }
        #endregion
        #region Methods
        //
        // TelvotecPanTiltToolStrip
        //
        public TelvotecPanTiltToolStrip()
        {
            const string thisMethod = "::TelvotecPanTiltToolStrip";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                16,
                className + thisMethod);

            // The designer builds the items first. initializeLocale then sets Text and ToolTipText
            // from named resources, and the assignments below overwrite some of those texts with
            // StringResourceManager.Instance values.
            InitializeComponent();
            initializeLocale();
            // The designer leaves Stop and Tour enabled, so the strip is disabled here until a
            // connected device enables it through HandleDevicePropertyChanged.
            this.Disable();
            // Defaults to the TelvotecDeviceDialogTour form; set to true before clicking Tour to
            // get the PanTiltFormTour instead.
            this.ShowVelocityTourDialog = false;

            // Layout is suspended while images and texts are replaced, then resumed once without
            // forcing an immediate layout.
            this.SuspendLayout();

            //
            // toolStripButtonStop
            //
            this.toolStripButtonStop.Image = (Image)PanTiltControls.Properties.Resources.stop;
            this.toolStripButtonStop.Name = "toolStripButtonStop";
            // This overrides the Stop text set by initializeLocale; the tooltip on the next line
            // comes from a different resource property.
            this.toolStripButtonStop.Text = CommonControls.StringResourceManager.Instance.Stop;
            this.toolStripButtonStop.ToolTipText = CommonControls.StringResourceManager.Instance.ImmediateStop;
            //
            // toolStripButtonTour
            //
            this.toolStripButtonTour.Image = (Image)MeldeVo.Properties.Resources.tour;
            this.toolStripButtonTour.Name = "toolStripButtonTour";
            this.toolStripButtonTour.Text = CommonControls.StringResourceManager.Instance.Tour;
            this.toolStripButtonTour.ToolTipText = CommonControls.StringResourceManager.Instance.Tour;
            //
            // panTiltMoveToCoordinatesToolStripControlHost
            //
            this.panTiltMoveToCoordinatesToolStripControlHost.AutoSize = true;
            // Enabled here only at the host level; Disable() on the previous lines has already put
            // the host's own inputs into the disabled state.
            this.panTiltMoveToCoordinatesToolStripControlHost.Enabled = true;
            //
            // toolStripButtonHome
            //
            this.toolStripButtonHome.Image = (Image)PanTiltControls.Properties.Resources.zero_pan_tilt;
            // Home and Stow keep the tooltips from initializeLocale, because only Text is
            // reassigned here.
            this.toolStripButtonHome.Text = CommonControls.StringResourceManager.Instance.Home;
            //
            // toolStripButtonStow
            //
            this.toolStripButtonStow.Image = (Image)PanTiltControls.Properties.Resources.stow;
            this.toolStripButtonStow.Text = CommonControls.StringResourceManager.Instance.STOW;
            //
            // toolStripButtonReset
            //
            this.toolStripButtonReset.Image = (Image)CommonControls.Properties.Resources.RESET_large;
            //
            // toolStripButtonTools
            //
            this.toolStripButtonTools.Image = (Image)CommonControls.Properties.Resources.cogs;
            this.toolStripButtonTools.Text = CommonControls.StringResourceManager.Instance.Tools;
            //
            // TelvotecPanTiltToolStrip
            //
            this.Text = CommonControls.StringResourceManager.Instance.PanTilt;

            this.ResumeLayout(false);
        }
        //
        // Close
        //
        public override void Close()
        {
            const string thisMethod = "::Close";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                16,
                className + thisMethod);
            // Child forms are closed and disposed before the strip itself is closed.
            this.dispose();
            base.Close();
        }
        //
        // Disable
        //
        public override void Disable()
        {
            const string thisMethod = "::Disable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                16,
                className + thisMethod);
            // Every button and the coordinates host are turned off; the same set is repeated in
            // the disconnected branch of Enable.
            this.SetControlEnableState(this.toolStripButtonTour, false);
            this.SetControlEnableState(this.toolStripButtonHome, false);
            this.SetControlEnableState(this.toolStripButtonStow, false);
            this.panTiltMoveToCoordinatesToolStripControlHost.Disable();
            this.SetControlEnableState(this.toolStripButtonTools, false);
            this.SetControlEnableState(this.toolStripButtonReset, false);
            this.SetControlEnableState(this.toolStripButtonStop, false);
        }
        //
        // Enable
        //
        public override void Enable()
        {
            const string thisMethod = "::Enable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                16,
                className + thisMethod);
            // TelvotecDevice is read without a null check, so callers must only call this once a
            // device is assigned, as HandleDevicePropertyChanged does.
            if (this.TelvotecDevice.PanTiltControllerConnected)
            {
                this.SetControlEnableState(this.toolStripButtonTour, true);
                // Home and Stow are allowed only while the controller is neither moving nor
                // running a tour, because a new move command would compete with the current one.
                bool enable = !(this.TelvotecDevice.PanTiltController.MoveStatus || this.TelvotecDevice.PanTiltController.TourIsRunning);
                // Any nonzero error status blocks Home and Stow except Soft_Limit_Fault. Example:
                // status 0 or Soft_Limit_Fault keeps enable unchanged; any other nonzero value
                // forces it to false.
                if (((byte)this.TelvotecDevice.PanTiltController.ErrorStatus != 0) &&
                     (this.TelvotecDevice.PanTiltController.ErrorStatus != MoxaDevice.PanTiltErrorStatusType.Soft_Limit_Fault))
                {
                    enable = false;
                }
                this.SetControlEnableState(this.toolStripButtonHome, enable);
                this.SetControlEnableState(this.toolStripButtonStow, enable);
                // The coordinates host is enabled only once it has a PanTilt target; otherwise it
                // keeps its previous state.
                if (panTiltMoveToCoordinatesToolStripControlHost != null && this.panTiltMoveToCoordinatesToolStripControlHost.PanTilt != null)
                {
                    this.panTiltMoveToCoordinatesToolStripControlHost.Enable();
                }
                // Tools stays usable even during motion or faults, so the tools form can be opened
                // at any time while the controller is connected.
                this.SetControlEnableState(this.toolStripButtonTools, true);
                int errorStatus = (byte)this.TelvotecDevice.PanTiltController.ErrorStatus;
                // Reset is offered only when the error byte is 0x10 or higher. Example: 0x10
                // enables it, and 0x0F leaves it disabled.
                if (errorStatus >= 0x10)
                {
                    this.SetControlEnableState(this.toolStripButtonReset, true);
                }
                else
                {
                    this.SetControlEnableState(this.toolStripButtonReset, false);
                }

                // Stop is enabled for either kind of motion: a controller move, or a tour reported
                // by the Rx tour controller. A device without a tour controller relies on
                // MoveStatus alone.
                if (this.TelvotecDevice.PanTiltController.MoveStatus || (this.TourController != null && this.TourController.TourIsRunning))
                {
                    this.SetControlEnableState(this.toolStripButtonStop, true);
                }
                else
                {
                    this.SetControlEnableState(this.toolStripButtonStop, false);
                }
            }
            else
            {
                this.SetControlEnableState(this.toolStripButtonTour, false);
                this.SetControlEnableState(this.toolStripButtonHome, false);
                this.SetControlEnableState(this.toolStripButtonStow, false);
                this.panTiltMoveToCoordinatesToolStripControlHost.Disable();
                this.SetControlEnableState(this.toolStripButtonTools, false);
                this.SetControlEnableState(this.toolStripButtonReset, false);
                this.SetControlEnableState(this.toolStripButtonStop, false);
            }
        }
        //
        // LoadSettings
        //
        public override void LoadSettings()
        {
            const string thisMethod = "::LoadSettings";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                16,
                className + thisMethod);
            // Base settings load first. A failure in this class's own part is logged at Error
            // level and swallowed, so the strip keeps its current visibility and location.
            base.LoadSettings();
            try
            {
                this.Visible = MeldeVo.Properties.Settings.Default.SettingTelvotecPanTiltToolStripVisible;
                // Location loading is delegated to the override below, which reads the stored
                // point before calling the base.
                this.LoadLocation();
            }
            catch (Exception exception)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error,
                    2,
                    className + thisMethod + ": Error loading settings: " + exception.ToString());
            }
        }
        //
        // SaveSettings
        //
        public override void SaveSettings()
        {
            const string thisMethod = "::SaveSettings";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                16,
                className + thisMethod);
            try
            {
                // Visibility and location are written into settings, and only then persisted with
                // Save; if an earlier step throws, Save is skipped and the error is only traced.
                MeldeVo.Properties.Settings.Default.SettingTelvotecPanTiltToolStripVisible = this.Visible;
                this.SaveLocation();
                MeldeVo.Properties.Settings.Default.Save();
            }
            catch (Exception exception)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error,
                    2,
                    className + thisMethod + ": Error saving settings: " + exception.ToString());
            }
        }
        //
        // LoadLocation
        //
        public override void LoadLocation()
        {
            const string thisMethod = "::LoadLocation";

            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                16,
                className + thisMethod);
            // The stored point is placed in SavedLocation before base.LoadLocation runs.
            this.SavedLocation = MeldeVo.Properties.Settings.Default.SettingTelvotecPanTiltToolStripLocation;
            base.LoadLocation();
        }
        //
        // SaveLocation
        //
        public override void SaveLocation()
        {
            const string thisMethod = "::SaveLocation";

            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                16,
                className + thisMethod);
            // A location equal to PointZero is not stored, so the previously saved position
            // survives; in that case the base SaveLocation is also skipped.
            if (this.Location != CommonControls.ToolStrips.ToolStripBase.PointZero)
            {
                MeldeVo.Properties.Settings.Default.SettingTelvotecPanTiltToolStripLocation = this.Location;
                base.SaveLocation();
            }
        }
        //
        // HandleDeviceChanged
        //
        protected override void HandleDeviceChanged()
        {
            const string thisMethod = "::HandleDeviceChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                16,
                className + thisMethod);
            // Only forms that are currently open are updated; forms opened later pick up the
            // device in their click handlers.
            if (telvotecDeviceDialogTour != null)
            {
               // The field is typed as DeviceDialog, so the concrete form is tested to decide
               // whether it takes the whole Telvotec object or just the pan-tilt controller.
               if (telvotecDeviceDialogTour is MeldeVo.Forms.TelvotecDeviceDialogTour)
                {
                    MeldeVo.Forms.TelvotecDeviceDialogTour dialogTour = (MeldeVo.Forms.TelvotecDeviceDialogTour)this.telvotecDeviceDialogTour;
                    // Assigned even when Telvotec is null, which leaves the dialog with no device.
                    dialogTour.Telvotec = Telvotec;
                }
                else if (telvotecDeviceDialogTour is PanTiltFormTour)
                {
                    PanTiltFormTour formTour = (PanTiltFormTour)this.telvotecDeviceDialogTour;
                    // A null device clears the form's controller instead of dereferencing
                    // TelvotecDevice.
                    if (TelvotecDevice == null)
                    {
                        formTour.PanTilt = null;
                    }
                    else
                    {
                        formTour.PanTilt = TelvotecDevice.PanTiltController;
                    }
                }
            }
            if (panTiltFormTools != null)
            {
                if (TelvotecDevice == null)
                {
                    panTiltFormTools.PanTilt = null;
                }
                else
                {
                    panTiltFormTools.PanTilt = TelvotecDevice.PanTiltController;
                }
            }
            // The child forms are updated before the base class handles the device change.
            base.HandleDeviceChanged();
        }
        //
        // HandleDevicePropertyChanged
        //
        protected override void HandleDevicePropertyChanged(string propertyName)
        {
            // propertyName is not examined: every property change reevaluates the whole enable
            // state.
            const string thisMethod = "::HandleDevicePropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                16,
                className + thisMethod);
            // Buttons are enabled only with a device, a connected controller and ConfigureState
            // false; configuring the device, or any missing condition, disables the whole strip.
            if (TelvotecDevice != null && TelvotecDevice.PanTiltControllerConnected && TelvotecDevice.ConfigureState == false)
            {
                this.Enable();
            }
            else
            {
                this.Disable();
            }
        }
        //
        // HandleChildFormClose
        //
        protected override void HandleChildFormClose(object sender, FormClosedEventArgs e)
        {
            const string thisMethod = "::HandleChildFormClose";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                16,
                className + thisMethod);
            // The base handler runs first. The sender is then matched by reference so that only
            // the form that closed is disposed and cleared, which lets the next button click
            // create a fresh instance.
            base.HandleChildFormClose(sender, e);
            if (sender == this.panTiltFormTools)
            {
                panTiltFormTools.Dispose();
                panTiltFormTools = null;
            }
            else if (sender == this.telvotecDeviceDialogTour)
            {
                telvotecDeviceDialogTour.Dispose();
                telvotecDeviceDialogTour = null;
            }
        }

        #region Locale
        void initializeLocale()
        {
            // Each button uses one resource string for both its label and its tooltip; the empty
            // array supplies no format arguments.
            this.toolStripButtonStop.Text = CommonControls.StringResourceManager.GetString("StringImmediateStop", new object[] { });
            this.toolStripButtonStop.ToolTipText = CommonControls.StringResourceManager.GetString("StringImmediateStop", new object[] { });

            this.toolStripButtonHome.Text = CommonControls.StringResourceManager.GetString("StringHome", new object[] { });
            this.toolStripButtonHome.ToolTipText = CommonControls.StringResourceManager.GetString("StringHome", new object[] { });

            this.toolStripButtonStow.Text = CommonControls.StringResourceManager.GetString("StringSTOW", new object[] { });
            this.toolStripButtonStow.ToolTipText = CommonControls.StringResourceManager.GetString("StringSTOW", new object[] { });


            this.toolStripButtonTour.Text = CommonControls.StringResourceManager.GetString("StringTour", new object[] { });
            this.toolStripButtonTour.ToolTipText = CommonControls.StringResourceManager.GetString("StringTour", new object[] { });

            this.toolStripButtonReset.Text = CommonControls.StringResourceManager.GetString("StringReset", new object[] { });
            this.toolStripButtonReset.ToolTipText = CommonControls.StringResourceManager.GetString("StringReset", new object[] { });

            this.toolStripButtonTools.Text = CommonControls.StringResourceManager.GetString("StringTools", new object[] { });
            this.toolStripButtonTools.ToolTipText = CommonControls.StringResourceManager.GetString("StringTools", new object[] { });
        }
        #endregion

        #endregion
        #region 'Helper' Methods
        //
        // dispose
        //
        void dispose()
        {
            const string thisMethod = "::dispose";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                16,
                className + thisMethod);
            // Close is called first because closing can reach HandleChildFormClose, which disposes
            // the form and nulls the field.
            if (this.telvotecDeviceDialogTour != null)
            {
                telvotecDeviceDialogTour.Close();
            }
            // The null check is repeated after Close: if the close handler already cleared the
            // field, this step is skipped; otherwise the form is disposed here.
            if (this.telvotecDeviceDialogTour != null)
            {
                telvotecDeviceDialogTour.Dispose();
                telvotecDeviceDialogTour = null;
            }
            // The tools form follows the same close-then-recheck order as the tour form above.
            if (this.panTiltFormTools != null)
            {
                panTiltFormTools.Close();
            }
            if (this.panTiltFormTools != null)
            {
                panTiltFormTools.Dispose();
                panTiltFormTools = null;
            }
        }
        #endregion
        #region Event Handlers
        //
        // toolStripButtonStop_Click
        //
        void toolStripButtonStop_Click(object sender, EventArgs e)
        {
            const string thisMethod = "::toolStripButtonStop_Click";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                16,
                className + thisMethod);
            // Without a connected controller the click does nothing except log an error trace; no
            // exception reaches the user.
            if (TelvotecDevice == null || !TelvotecDevice.PanTiltControllerConnected)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error,
                    2,
                    className + thisMethod + ": Telvotec == null || Telvotec.PanTiltControllerConnected == false");
            }
            else if (this.TourController != null && this.TourController.TourIsRunning)
            {
                this.TourController.StopTour();
            }
            else
            {
                TelvotecDevice.PanTiltController.ImmediateStop();
            }
        }
        //
        // toolStripButtonStow_Click
        //
        void toolStripButtonStow_Click(object sender, EventArgs e)
        {
            const string thisMethod = "::toolStripButtonStow_Click";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                16,
                className + thisMethod);
            // Any exception from the stow command is shown to the user in an error dialog, using
            // its message only.
            try
            {
                TelvotecDevice.PanTiltController.MoveToStow();
            }
            catch (Exception exception)
            {
                this.ShowErrorDialog(exception.Message);
            }
        }
        //
        // toolStripButtonHome_Click
        //
        void toolStripButtonHome_Click(object sender, EventArgs e)
        {
            const string thisMethod = "::toolStripButtonHome_Click";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                16,
                className + thisMethod);
            // Handled like Stow: a failing MoveToHome is reported through ShowErrorDialog.
            try
            {
                TelvotecDevice.PanTiltController.MoveToHome();
            }
            catch (Exception exception)
            {
                this.ShowErrorDialog(exception.Message);
            }
        }
        //
        // toolStripButtonReset_Click
        //
        void toolStripButtonReset_Click(object sender, EventArgs e)
        {
            const string thisMethod = "::toolStripButtonReset_Click";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                16,
                className + thisMethod);
            // Subscribers take over the reset completely. They receive the pan-tilt controller as
            // sender and null event args, and this class shows no confirmation or progress dialog.
            if (DeviceReset != null)
            {
                DeviceReset(TelvotecDevice.PanTiltController, null);
            }
            else
            {
                string caption = "Device Reset";
                string message = "Are you sure you want to reset the " + TelvotecDevice.PanTiltController.DeviceDescription + "?" + Environment.NewLine +
                    "If you proceed you will not be able to communicate with the " + TelvotecDevice.PanTiltController.DeviceDescription + " until the reset is complete." + Environment.NewLine +
                    "Do you wish to proceed?";
                MessageBoxIcon icon = MessageBoxIcon.Exclamation;
                MessageBoxButtons buttons = MessageBoxButtons.YesNo;
                DialogResult result = this.ShowMessageDialog(message, caption, buttons, icon);
                // Any answer other than Yes leaves the device untouched.
                if (result != DialogResult.Yes)
                {
                    return;
                }
                TelvotecDevice.PanTiltController.Reset();
                // A wait cursor is shown and the thread pauses 100 ms before the progress dialog
                // is built.
                this.Cursor = Cursors.WaitCursor;
                System.Threading.Thread.Sleep(100);
                // The interval is divided by 1000 and truncated to whole seconds for the dialog.
                // Example: 15500 gives 15.
                CommonControls.Forms.DialogProgress dialogProgress = new CommonControls.Forms.DialogProgress(
                    "Waiting for " + TelvotecDevice.PanTiltController.DeviceDescription + " to reset...",
                    false,
                    (int)(TelvotecDevice.PanTiltController.DeviceResetTimerInterval / 1000d));
                this.SetChildFormStartPosition(dialogProgress);
                dialogProgress.TimerProgressStart();
                // ShowDialog is modal, so the cursor is restored only after the progress dialog
                // closes; the dialog is then disposed.
                dialogProgress.ShowDialog();
                dialogProgress.Dispose();
                dialogProgress = null;
                this.Cursor = Cursors.Default;
            }
        }
        //
        // toolStripButtonTools_Click
        //
        void toolStripButtonTools_Click(object sender, EventArgs e)
        {
            const string thisMethod = "::toolStripButtonTools_Click";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                16,
                className + thisMethod);
            // Only one tools form exists at a time; a second click brings the open one to the
            // front.
            if (panTiltFormTools == null)
            {
                panTiltFormTools = this.CreateNewChildForm(typeof(PanTiltFormTools)) as PanTiltFormTools;
                // TelvotecDevice is assumed non-null here; the Tools button is only enabled while
                // a controller is connected.
                panTiltFormTools.PanTilt = TelvotecDevice.PanTiltController;
                this.SetChildFormStartPosition(panTiltFormTools);
                panTiltFormTools.Show();
            }
            else
            {
                panTiltFormTools.BringToFront();
            }
        }
        //
        // toolStripButtonTour_Click
        //
        void toolStripButtonTour_Click(object sender, EventArgs e)
        {
            const string thisMethod = "::toolStripButtonTour_Click";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                16,
                className + thisMethod);
            // ShowVelocityTourDialog is read only when no tour form is open, so changing it has no
            // effect until the current form closes.
            if (telvotecDeviceDialogTour == null)
            {
                // The velocity tour form talks to the pan-tilt controller directly, while the
                // other dialog is given the whole Telvotec object.
                if (this.ShowVelocityTourDialog)
                {
                    PanTiltFormTour formTour = this.CreateNewChildForm(typeof(PanTiltFormTour)) as PanTiltFormTour;
                    telvotecDeviceDialogTour = formTour;
                    formTour.PanTilt = TelvotecDevice.PanTiltController;
                }
                else
                {
                    MeldeVo.Forms.TelvotecDeviceDialogTour dialogTour = this.CreateNewChildForm(typeof(MeldeVo.Forms.TelvotecDeviceDialogTour)) as MeldeVo.Forms.TelvotecDeviceDialogTour;
                    telvotecDeviceDialogTour = dialogTour;
                    dialogTour.Telvotec = Telvotec;
                }
                // The form is shown modeless; HandleChildFormClose clears the field when it
                // closes.
                telvotecDeviceDialogTour.Show();
            }
            else
            {
                telvotecDeviceDialogTour.BringToFront();
            }
        }
        #endregion
        #region Component Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Designer components are disposed only on an explicit dispose; the base dispose runs
            // next.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            // Runs whatever the value of disposing, closing and disposing any open tour or tools
            // form after the base dispose.
            this.dispose();
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TelvotecPanTiltToolStrip));
            this.toolStripButtonStop = new CommonControls.Components.ToolStripControlHosts.TschPictureBoxButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.panTiltMoveToCoordinatesToolStripControlHost = new PanTiltControls.Components.PanTiltMoveToCoordinatesToolStripControlHost();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonHome = new CommonControls.Components.ToolStripControlHosts.TschPictureBoxButton();
            this.toolStripButtonStow = new CommonControls.Components.ToolStripControlHosts.TschPictureBoxButton();
            this.toolStripButtonTour = new CommonControls.Components.ToolStripControlHosts.TschPictureBoxButton();
            this.toolStripButtonReset = new CommonControls.Components.ToolStripControlHosts.TschPictureBoxButton();
            this.toolStripButtonTools = new CommonControls.Components.ToolStripControlHosts.TschPictureBoxButton();
            this.SuspendLayout();
            //
            // toolStripButtonStop
            //
            this.toolStripButtonStop.AutoSize = false;
            this.toolStripButtonStop.BackColor = System.Drawing.Color.Transparent;
            this.toolStripButtonStop.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.toolStripButtonStop.FlowDirection = System.Windows.Forms.FlowDirection.LeftToRight;
            this.toolStripButtonStop.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.toolStripButtonStop.Margin = new System.Windows.Forms.Padding(2, 2, 0, 2);
            this.toolStripButtonStop.Name = "toolStripButtonStop";
            this.toolStripButtonStop.Size = new System.Drawing.Size(24, 24);
            this.toolStripButtonStop.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.toolStripButtonStop.Text = "Stop";
            this.toolStripButtonStop.ToolStripSize = CommonControls.ToolStrips.ToolStripSizeType.small;
            this.toolStripButtonStop.ToolTipText = "Immediate Stop";
            this.toolStripButtonStop.Click += new System.EventHandler(this.toolStripButtonStop_Click);
            //
            // toolStripSeparator1
            //
            this.toolStripSeparator1.Margin = new System.Windows.Forms.Padding(2, 2, 0, 2);
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 32);
            //
            // panTiltMoveToCoordinatesToolStripControlHost
            //
            this.panTiltMoveToCoordinatesToolStripControlHost.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.panTiltMoveToCoordinatesToolStripControlHost.Coordinate = ((System.Drawing.PointF)(resources.GetObject("panTiltMoveToCoordinatesToolStripControlHost.Coordinate")));
            this.panTiltMoveToCoordinatesToolStripControlHost.FlowDirection = System.Windows.Forms.FlowDirection.LeftToRight;
            this.panTiltMoveToCoordinatesToolStripControlHost.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.panTiltMoveToCoordinatesToolStripControlHost.Name = "panTiltMoveToCoordinatesToolStripControlHost";
            this.panTiltMoveToCoordinatesToolStripControlHost.Size = new System.Drawing.Size(120, 28);
            this.panTiltMoveToCoordinatesToolStripControlHost.ToolStripSize = CommonControls.ToolStrips.ToolStripSizeType.small;
            //
            // toolStripSeparator2
            //
            this.toolStripSeparator2.Margin = new System.Windows.Forms.Padding(2, 2, 0, 2);
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 32);
            //
            // toolStripButtonHome
            //
            this.toolStripButtonHome.AutoSize = false;
            this.toolStripButtonHome.BackColor = System.Drawing.Color.Transparent;
            this.toolStripButtonHome.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.toolStripButtonHome.Enabled = false;
            this.toolStripButtonHome.FlowDirection = System.Windows.Forms.FlowDirection.LeftToRight;
            this.toolStripButtonHome.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.toolStripButtonHome.Margin = new System.Windows.Forms.Padding(2, 2, 0, 2);
            this.toolStripButtonHome.Name = "toolStripButtonHome";
            this.toolStripButtonHome.Size = new System.Drawing.Size(24, 24);
            this.toolStripButtonHome.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.toolStripButtonHome.Text = "Home";
            this.toolStripButtonHome.ToolStripSize = CommonControls.ToolStrips.ToolStripSizeType.small;
            this.toolStripButtonHome.Click += new System.EventHandler(this.toolStripButtonHome_Click);
            //
            // toolStripButtonStow
            //
            this.toolStripButtonStow.AutoSize = false;
            this.toolStripButtonStow.BackColor = System.Drawing.Color.Transparent;
            this.toolStripButtonStow.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.toolStripButtonStow.Enabled = false;
            this.toolStripButtonStow.FlowDirection = System.Windows.Forms.FlowDirection.LeftToRight;
            this.toolStripButtonStow.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.toolStripButtonStow.Margin = new System.Windows.Forms.Padding(2, 2, 0, 2);
            this.toolStripButtonStow.Name = "toolStripButtonStow";
            this.toolStripButtonStow.Size = new System.Drawing.Size(24, 24);
            this.toolStripButtonStow.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.toolStripButtonStow.Text = "STOW";
            this.toolStripButtonStow.ToolStripSize = CommonControls.ToolStrips.ToolStripSizeType.small;
            this.toolStripButtonStow.Click += new System.EventHandler(this.toolStripButtonStow_Click);
            //
            // toolStripButtonTour
            //
            this.toolStripButtonTour.AutoSize = false;
            this.toolStripButtonTour.BackColor = System.Drawing.Color.Transparent;
            this.toolStripButtonTour.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.toolStripButtonTour.FlowDirection = System.Windows.Forms.FlowDirection.LeftToRight;
            this.toolStripButtonTour.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.toolStripButtonTour.Margin = new System.Windows.Forms.Padding(2, 2, 0, 2);
            this.toolStripButtonTour.Name = "toolStripButtonTour";
            this.toolStripButtonTour.Size = new System.Drawing.Size(24, 24);
            this.toolStripButtonTour.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.toolStripButtonTour.Text = "Tour";
            this.toolStripButtonTour.ToolStripSize = CommonControls.ToolStrips.ToolStripSizeType.small;
            this.toolStripButtonTour.ToolTipText = "Tour";
            this.toolStripButtonTour.Click += new System.EventHandler(this.toolStripButtonTour_Click);
            //
            // toolStripButtonReset
            //
            this.toolStripButtonReset.AutoSize = false;
            this.toolStripButtonReset.BackColor = System.Drawing.Color.Transparent;
            this.toolStripButtonReset.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.toolStripButtonReset.Enabled = false;
            this.toolStripButtonReset.FlowDirection = System.Windows.Forms.FlowDirection.LeftToRight;
            this.toolStripButtonReset.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.toolStripButtonReset.Margin = new System.Windows.Forms.Padding(2, 2, 0, 2);
            this.toolStripButtonReset.Name = "toolStripButtonReset";
            this.toolStripButtonReset.Size = new System.Drawing.Size(24, 24);
            this.toolStripButtonReset.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.toolStripButtonReset.ToolStripSize = CommonControls.ToolStrips.ToolStripSizeType.small;
            this.toolStripButtonReset.Click += new System.EventHandler(this.toolStripButtonReset_Click);
            //
            // toolStripButtonTools
            //
            this.toolStripButtonTools.AutoSize = false;
            this.toolStripButtonTools.BackColor = System.Drawing.Color.Transparent;
            this.toolStripButtonTools.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.toolStripButtonTools.Enabled = false;
            this.toolStripButtonTools.FlowDirection = System.Windows.Forms.FlowDirection.LeftToRight;
            this.toolStripButtonTools.Margin = new System.Windows.Forms.Padding(2, 2, 0, 2);
            this.toolStripButtonTools.Name = "toolStripButtonTools";
            this.toolStripButtonTools.Size = new System.Drawing.Size(24, 24);
            this.toolStripButtonTools.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.toolStripButtonTools.Text = "Tools";
            this.toolStripButtonTools.ToolStripSize = CommonControls.ToolStrips.ToolStripSizeType.small;
            this.toolStripButtonTools.Click += new System.EventHandler(this.toolStripButtonTools_Click);
            //
            // TelvotecPanTiltToolStrip
            //
            this.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonStop,
            this.toolStripButtonHome,
            this.toolStripButtonStow,
            this.toolStripButtonTour,
            this.toolStripSeparator1,
            this.panTiltMoveToCoordinatesToolStripControlHost,
            this.toolStripSeparator2,
            this.toolStripButtonTools,
            this.toolStripButtonReset});
            this.ResumeLayout(false);
        }
        #endregion
    }
}
