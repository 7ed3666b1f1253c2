/*
 * Runs the main window of a device control application on top of TelvotecDeviceFormMain, turning
 * device-manager, selection, multicaster, routing and automation callbacks into updates of
 * toolbars, tabs, status-bar audio meters, the Tools dialog and alarm, playback and power wait
 * dialogs. The constructor checks the settings path, creates input managers, builds components and
 * calls initializeProperties, returning after Close if a stage fails, so many helpers tolerate
 * null controls. LoadSettings calls initializeToolStrips, which must run before
 * saveToolStripLocations may persist positions. Keyboard keys and joystick buttons both end in
 * handleHotkey, which toggles preset playback on the selected streamer.
 */
using AudioStreamerLibrary.AudioIo;
using CommonControls;
using CommonControls.Components;
using CommonControls.Forms;
using CommonControls.UserControls.DeviceNavigators;
using CommonControls.Utilities;
using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.Utilities;
using MeldeVo;
using MeldeVo.Forms;
using MeldeVo.Utilities;
using ObneVex.Automation;
using ObneVex.Devices;
using ObneVex.Utilities;
using NAudio.Telvotec.AudioIo;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace GalteRex
{
    /// <summary>
    /// Main window class. Many overrides call the base member and then adjust this form's own
    /// controls, while the automation, power-toggle and several dialog overrides do not call the
    /// base at all and supply the whole behaviour themselves.
    /// </summary>
    public class GalteRexFormMain : TelvotecDeviceFormMain
    {
        #region DataMembers
        /// <summary>
        /// Used as the prefix of every trace message in this class and, in InitializeComponent, as
        /// the form's Name.
        /// </summary>
        private const string className = "GalteRexFormMain";

        /// <summary>
        /// Trace levels passed to Debugging.TRACE_EVENT beside the TraceEventType. The values 2, 4,
        /// 8 and 16 are distinct powers of two.
        /// </summary>
        private const int traceLevelError = 2;
        private const int traceLevelWarning = 4;
        private const int traceLevelInformation = 8;
        private const int traceLevelVerbose = 16;

        /// <summary>
        /// Returns the device manager only when it is a TelvotecGroupManager, and null otherwise.
        /// Several handlers test this for null to choose between the single-device path and the
        /// group path, for example HandlePlayAudio and eventDialog_FormClosed. The attributes keep
        /// the property out of the designer's property grid and out of designer serialisation.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Advanced)]
        [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [System.ComponentModel.Browsable(false)]
        protected TelvotecGroupManager TelvotecGroupManager
        {
            get { return DeviceManager as TelvotecGroupManager; }
        }

        private bool switchModeVisible = false;
        /// <summary>
        /// Whatever the description says, the setter only drives the visibility of the mode menu
        /// item on telvotecMenuStripMain.
        /// </summary>
        [System.ComponentModel.Description("Shows/hides the main menu strip")]
        [System.ComponentModel.Category("Values")]
        [System.ComponentModel.DefaultValue(false)]
        public bool SwitchModeVisible
        {
            get { return switchModeVisible; }
            set
            {
                // The menu item is updated only on an actual change, and only once the menu strip
                // exists.
                if (switchModeVisible != value)
                {
                    switchModeVisible = value;
                    if (telvotecMenuStripMain != null)
                    {
                        telvotecMenuStripMain.ToolStripMenuItemModeVisible = value;
                    }
                }
            }
        }

        /// <summary>
        /// Kept so that dispose can remove the same delegate it added, and so that the joystick
        /// handler can re-post itself to the UI thread with BeginInvoke.
        /// </summary>
        private PropertyChangedEventHandler eventHandlerJoystickButtonsChanged = null;
        /// <summary>
        /// Views the base InputEventManager as a TelvotecGlobalEventManager. The getter yields null
        /// when the base holds another type or nothing, and the setter stores the value after an
        /// as-cast to IInputEventManager, so assigning null clears the base manager.
        /// </summary>
        protected TelvotecGlobalEventManager GlobalInputEventManager
        {
            get { return this.InputEventManager as TelvotecGlobalEventManager; }
            set { this.InputEventManager = value as CommonControls.Utilities.IInputEventManager; }
        }

        /// <summary>
        /// Taken from MicrophoneDeviceManager.Instance in initializeInputManagers and left null if
        /// that fails. Every use in this class checks it for null first; dispose unsubscribes from
        /// it and disposes it only on the main form.
        /// </summary>
        private MicrophoneDeviceManager microphoneManager = null;

        /// <summary>
        /// This label and the three bars below it are built in code by initializeProperties and
        /// added to StatusStripFormMain; they stay null until then, which is why some helpers test
        /// them.
        /// </summary>
        private ToolStripStatusLabel toolStripStatusLabelStatusAudioPlayback = null;
        private AudioStreamerControls.Components.TschProgressBarAudioPlayback tschProgressBarAudioPlayback = null;
        private ToolStripStatusLabel toolStripStatusLabelStatusAudioLevel = null;
        private AudioStreamerControls.Components.TschProgressBarAudioLevel toolStripProgressBarAudioLevel = null;
        /// <summary>
        /// Both delegates are stored so dispose can detach exactly what was attached, and so the
        /// handlers can re-post themselves through BeginInvoke when they are called off the UI
        /// thread.
        /// </summary>
        private EventHandler<CommonLibrary.MaxSampleEventArgs> eventHandlerMicrophoneManagerMaximumCalculated = null;
        private EventHandler eventHandlerMicrophoneManagerPropertyChanged = null;
        /// <summary>
        /// Last level shown on the audio meter. The bar receives (int)(lastPeak * 100), so 0.5
        /// becomes 50 and fractions are truncated, 0.379 giving 37.
        /// </summary>
        private float lastPeak = 0;
        /// <summary>
        /// Copied from SettingConnectOnStartup at the end of LoadSettings. OnLoad,
        /// ShowManageDeviceListDialog and ShowOptionsAndSettingsDialog connect the device manager
        /// only when it is true.
        /// </summary>
        private bool connectOnStartup = false;
        /// <summary>
        /// False until initializeToolStrips has placed the toolbars once; initializeProperties sets
        /// it to false again.
        /// </summary>
        private bool toolstripLocationInitialized = false;
        /// <summary>
        /// Runs FormSplashScreen.ShowSplashScreen while OnLoad waits for devices.
        /// </summary>
        private Thread splashthread = null;
        /// <summary>
        /// Remembers a group-style routing scheme to restore. The value TelvotecIndividual means no
        /// group scheme is remembered; HandleRoutingSchemeChanged and
        /// tabControlRhs_SelectedIndexChanged write it, and OnShown applies it.
        /// </summary>
        private RoutingSchemeType lastRoutingScheme = RoutingSchemeType.TelvotecIndividual;
        /// <summary>
        /// The right-hand tab that was selected before the latest tab change, so
        /// tabControlRhs_SelectedIndexChanged can tell when the Groups tab is being left.
        /// </summary>
        private TabPage lastTabControlRhs = null;

        #region Automation
        /// <summary>
        /// Created in initializeProperties and attached to each manager's DevicePropertyChanged by
        /// SubscribeDeviceManagerEvents; the same delegate is re-posted through BeginInvoke.
        /// </summary>
        private EventHandler<DevicePropertyChangedEventArgs> eventHandlerDevicePropertyChanged = null;
        /// <summary>
        /// Non-modal dialog listing active alarm switches; null while none is open.
        /// </summary>
        private AlarmDialog alarmDialog = null;
        /// <summary>
        /// Keys (device name, or the remote endpoint text when the name is empty) of
        /// mass-notification devices whose alarm switch 1 is counted as active; the next list does
        /// the same for switch 2.
        /// </summary>
        private List<string> alarmSwitch1Active = null;
        private List<string> alarmSwitch2Active = null;
        /// <summary>
        /// Playback dialog; closeEventDialog and eventDialog_FormClosed release it.
        /// </summary>
        private AlarmDialog eventDialog = null;
        /// <summary>
        /// ToString texts of audio-playback automation events reported active, each held at most
        /// once.
        /// </summary>
        private List<string> activeEvents = null;
        /// <summary>
        /// Stored so each dialog's FormClosed handler can be detached before that dialog is
        /// disposed.
        /// </summary>
        private FormClosedEventHandler eventHandlerAlarmDialogFormClosed = null;
        private FormClosedEventHandler eventHandlerEventDialogFormClosed = null;
        #endregion

        /// <summary>
        /// True only while the audio preset manager dialog is open; handleHotkey ignores every key
        /// during that time.
        /// </summary>
        private bool hotkeyDisabled = false;

        #endregion
        #region InitializationRoutines
        /// <summary>
        /// Builds the form in four stages. Any stage that calls Close returns at once, so the later
        /// stages, including InitializeComponent and initializeProperties, are skipped and the
        /// designer controls stay null.
        /// </summary>
        public GalteRexFormMain()
            : base()
        {
            // The method name is appended to className to form the prefix of each trace message
            // here; every method in this class follows the same pattern.
            string methodName = "::GalteRexFormMain";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            // Reading SettingUpgrade validates the configured settings path. If it throws, the
            // config directory is checked so a clear error can be shown.
            try
            {
                //Log the upgrade function.  This will throw an exception if there is a problem with the
                // path in the config file.
                bool upgrade = DataManager.Instance.SettingUpgrade;
            }
            catch (Exception ex)
            {
                // Opening the per-user configuration can itself throw, which is why this check has
                // its own try block and falls through to the second catch.
                try
                {
                    //See if we can open the config file.
                    System.Configuration.Configuration configuration = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.PerUserRoamingAndLocal);

                    //Try to get the directory to the config file.  Remove file name from 
                    // FilePath parameter.
                    string path = configuration.FilePath.Substring(0, configuration.FilePath.LastIndexOf('\\'));

                    //Check to see if the directory already exists.
                    if (!Directory.Exists(path))
                    {
                        //Show an error dialog and inform the user to reinstall the software.  Don't exit until 
                        // the data manager file writing check is ready for when the user wants to quit the 
                        // program.
                        string dialogText = "Invalid application configuration file: " + path;
                        // Only a missing directory stops construction here. If the directory
                        // exists, the exception from SettingUpgrade is dropped and construction
                        // continues normally.
                        Debugging.TRACE_EVENT(TraceEventType.Error, traceLevelError,
                            className + methodName + ": " + dialogText);
                        ShowErrorDialog(dialogText);
                        // Close from the constructor returns before the components exist, so later
                        // code must tolerate null controls.
                        Close();
                        // Returning here leaves the input managers, the components and the
                        // properties uninitialised.
                        return;
                    }
                }
                catch (System.Exception errorException)
                {
                    //Show an error dialog and inform the user to reinstall the software.  Don't exit until 
                    // the data manager file writing check is ready for when the user wants to quit the 
                    // program.
                    string dialogText = "Invalid application configuration file: ";
                    // The full exception goes to the trace log while the dialog shows only its
                    // Message after the fixed text.
                    Debugging.TRACE_EVENT(TraceEventType.Error, traceLevelError,
                        className + methodName + ": " + dialogText + Environment.NewLine + errorException.ToString());
                    ShowErrorDialog(dialogText + errorException.Message);
                    Close();
                    return;
                }
            }

            try
            {
                // Input managers are created before InitializeComponent. A failure here is only
                // logged, so the form still opens without microphone or joystick input.
                initializeInputManagers();
            }
            catch (System.Exception initializationException)
            {
                // Logged as a warning, not an error, because the form still works without these
                // managers.
                Debugging.TRACE_EVENT(TraceEventType.Warning, traceLevelWarning,
                    className + methodName + ": " + initializationException.ToString());
            }

            // Only FileNotFoundException is caught here; any other exception from
            // InitializeComponent leaves the constructor.
            try
            {
                InitializeComponent();
            }
            catch (FileNotFoundException ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, traceLevelError,
                    className + methodName + ": Exception: " + ex.ToString());
                // The Ax-prefixed name is tested first because the shorter interop name is a
                // substring of it. With the order reversed, a missing Ax-prefixed assembly would
                // match the second test and show the other message.
                string text = string.Empty;
                // Missing interop or DirectX assemblies are mapped to install instructions. Any
                // other missing file shows the full exception.
                if (ex.Message.Contains("AxInterop.AXISMEDIACONTROLLib"))
                {
                    text = "The following file was not found: AxInterop.AXISMEDIACONTROLLib.dll" + Environment.NewLine +
                        "Please install AXIS Media Control SDK.";
                }
                else if (ex.Message.Contains("Interop.AXISMEDIACONTROLLib"))
                {
                    text = "The following file was not found: Interop.AXISMEDIACONTROLLib.dll" + Environment.NewLine +
                        "Please install AXIS Media Control SDK.";
                }
                else if (ex.Message.Contains("Microsoft.DirectX"))
                {
                    text = "An error occurred while trying to locate Microsoft DirectX. Please install Microsoft DirectX.";
                }
                else
                {
                    text = ex.ToString();
                }
                // A plain MessageBox is used here, with the localised Error caption, an OK button
                // and the error icon.
                string caption = CommonControls.StringResourceManager.Instance.Error;
                MessageBoxIcon icon = MessageBoxIcon.Error;
                MessageBoxButtons buttons = MessageBoxButtons.OK;
                MessageBox.Show(text, caption, buttons, icon);
                Close();
                return;
            }

            // initializeProperties reads and changes designer controls, so it may only run after
            // InitializeComponent has succeeded.
            initializeProperties();
        }

        /// <summary>
        /// Extends the base enable or disable to the audio toolbar and the map navigator. The alarm
        /// code calls it with false while its dialog is open, and the close paths call it with
        /// true.
        /// </summary>
        public override void SetNativeEnabled(bool enabled)
        {
            string methodName = "::SetNativeEnabled";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            base.SetNativeEnabled(enabled);

            // Both controls are null when the constructor returned before InitializeComponent, so
            // each is tested separately.
            if (telvotecAudioToolStrip != null)
            {
                telvotecAudioToolStrip.SetNativeEnabled(enabled);
            }

            if (telvotecDeviceNavigatorMap != null)
            {
                telvotecDeviceNavigatorMap.SetNativeEnabled(enabled);
            }
        }
        #endregion

        #region EventHandlers
        /// <summary>
        /// The base handler runs first. Focus moves only when the background work finished
        /// normally; cancellation and errors are only traced.
        /// </summary>
        protected override void HandleRunWorkerCompleted(RunWorkerCompletedEventArgs e)
        {
            string methodName = "::HandleRunWorkerCompleted";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            base.HandleRunWorkerCompleted(e);

            if (e.Cancelled)
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, traceLevelInformation,
                    className + methodName + ": Background worker cancelled by user.");
            }
            else if (e.Error != null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, traceLevelError,
                    className + methodName + ": An error occurred in the background worker.");
            }
            else
            {
                setFocus();
            }
        }

        /// <summary>
        /// Runs when the selection changes: it rebinds the playback bar, shows or hides the laser
        /// toolbar, starts video, points the Tools dialog at the new device in individual routing,
        /// then refocuses and saves toolbar positions.
        /// </summary>
        protected override void HandleSelectedDeviceChanged()
        {
            string methodName = "::HandleSelectedDeviceChanged";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            // Toolbar layout is suspended while visibility changes. It is resumed by
            // performToolStripContainerLayout at the end, and the two calls must stay paired.
            suspendToolStripContainerLayout();
            //Update the audio playback with the new player.
            if (tschProgressBarAudioPlayback != null)
            {
                // The playback bar follows the newly selected streamer, which may be null.
                tschProgressBarAudioPlayback.AudioStreamer = SelectedAudioStreamer;
            }

            // The base handler runs after the playback bar is rebound and before the laser toolbar
            // is updated.
            base.HandleSelectedDeviceChanged();

            if (telvotecLaserToolStrip != null)
            {
                // The laser toolbar is shown if the selected device has a laser, its spotlight is
                // a laser, or the user has chosen to always show it.
                if (selectedTelvotecHasLaser() || MeldeVo.Properties.Settings.Default.SettingTelvotecLaserToolStripVisible)
                {
                    // Visible is written only on an actual change, to avoid needless layout
                    // passes.
                    if (!telvotecLaserToolStrip.Visible)
                    {
                        telvotecLaserToolStrip.Visible = true;
                    }
                    // The layout places the strip only when the setting is on; it is bound to the
                    // unit's laser once it stands in a panel.
                    if (telvotecLaserToolStrip.Parent == null)
                    {
                        toolStripContainerMain.TopToolStripPanel.Controls.Add(telvotecLaserToolStrip);
                    }
                }
                else
                {
                    if (telvotecLaserToolStrip.Visible)
                    {
                        telvotecLaserToolStrip.Visible = false;
                    }
                }
            }

            // Without a selected device, video is left as it is.
            if (SelectedTelvotecDevice != null)
            {
                // Video starts automatically only for a connected device whose video streamer is
                // connected.
                if (!SelectedTelvotecDevice.NotConnected && SelectedTelvotecDevice.VideoStreamerConnected)
                {
                    videoPanelPanTiltCameraUserControl.Play();
                }
            }

            // Only in individual routing does the Tools dialog follow the selected device. Group
            // routing is set in HandleRoutingSchemeChanged.
            if (RoutingScheme == RoutingSchemeType.TelvotecIndividual)
            {
                // Stays null unless the selected device exposes an I/O device.
                IoDeviceLibrary.Devices.IBarionetIoDevice barionet = null;
                // The I/O device is taken only from devices that expose one. Otherwise the Tools
                // dialog receives null.
                if (SelectedTelvotecDevice is ObneVex.Devices.ITelvotecIoDevice)
                {
                    barionet = (SelectedTelvotecDevice as ObneVex.Devices.ITelvotecIoDevice).IoDevice;
                }

                //The selected device has changed.  Update the remote player
                // and the Barionet A3 devices on the ToolsDialog.
                if (ToolsDialog != null)
                {
                    // The as-cast gives null when the device is not an IRemoteAudioPlayer, and the
                    // Tools dialog then has no remote player.
                    ToolsDialog.RemotePlayer = SelectedTelvotecDevice as NAudio.Telvotec.Devices.IRemoteAudioPlayer;
                    ToolsDialog.Barionet = barionet;
                }
            }

            base.HandleSelectedDeviceChanged();

            setFocus();

            // Toolbar positions are saved before layout resumes, so any shift caused by the
            // visibility changes above is recorded.
            saveToolStripLocations();
            performToolStripContainerLayout();
        }

        /// <summary>
        /// Updates the status bar, coordinates, multicast list and audio meters whenever a property
        /// of the selected device changes. The whole body sits in a try block whose catch only
        /// traces, so a failed read never reaches the caller.
        /// </summary>
        protected override void HandleSelectedDevicePropertyChanged(PropertyChangedEventArgs e)
        {
            string methodName = "::HandleSelectedDevicePropertyChanged";
            // Stays null unless the selected device's pan/tilt controller is connected.
            PanTiltLibrary.Devices.IPanTilt panTileController = null;

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose,
                className + methodName);

            try
            {
                // The base handler runs before any of this form's status updates.
                base.HandleSelectedDevicePropertyChanged(e);

                // The pan/tilt controller is read only while it is connected. A null controller
                // resets the status bar.
                if (SelectedTelvotecDevice != null && SelectedTelvotecDevice.PanTiltControllerConnected)
                {
                    panTileController = SelectedTelvotecDevice.PanTiltController;
                }

                if (panTileController == null)
                {
                    //There is no selected TELVOTEC device.  Update the main form status bar.                        
                    ResetStatusStripFormMain();
                }
                else
                {
                    switch (panTileController.ErrorStatus)
                    {
                        // The text shown is the enum name with underscores turned into spaces, so
                        // Zero_Speed_Fault reads "Zero Speed Fault". Showing one indicator in this
                        // switch always hides the other.
                        case PanTiltLibrary.Devices.MoxaDevice.PanTiltErrorStatusType.None:
                            //Hide the warning and error status.
                            HideWarningStatus();
                            HideErrorStatus();
                            break;
                        // The speed and soft limit faults (codes under 0x10) count as warnings.
                        // Every other non-None error status is shown as an error.
                        case PanTiltLibrary.Devices.MoxaDevice.PanTiltErrorStatusType.Zero_Speed_Fault:
                        case PanTiltLibrary.Devices.MoxaDevice.PanTiltErrorStatusType.Soft_Limit_Fault:
                            //Update the warning status.
                            ShowWarningStatus(panTileController.ErrorStatus.ToString().Replace('_', ' '));
                            HideErrorStatus();
                            break;
                        default:
                            //These all mean the TELVOTEC is in an error mode that we
                            // need to notify the user about.
                            ShowErrorStatus(panTileController.ErrorStatus.ToString().Replace('_', ' '));
                            HideWarningStatus();
                            break;
                    }

                    //Update the pan and tilt offsets.
                    UpdateCoordinates(panTileController.OffsetCoordinates);
                }

                // Nothing below runs without a selected device, so the audio level and multicast
                // updates are skipped in that case.
                if (SelectedTelvotec == null)
                {
                    return;
                }

                setFocus();
                // This is the same test that set panTileController above, so the controller is
                // non-null in this branch; otherwise the spring label is cleared.
                if (SelectedTelvotecDevice != null && SelectedTelvotecDevice.PanTiltControllerConnected)
                {
                    UpdateCoordinates(panTileController.OffsetCoordinates);
                }
                else
                {
                    SpringLabelText = string.Empty;
                }
                // Without a routing scheme manager the multicast list is never refreshed from
                // here.
                if (RoutingSchemeManager != null)
                {
                    // The multicast list is refreshed only when connection state or stream sources
                    // change, and only for devices that have an audio streamer.
                    if (e.PropertyName == "ConnectionState" ||
                        e.PropertyName == "StreamSources")
                    {
                        // Receive-capable devices are checked through ITelvotecDevice for
                        // connection as well as for an audio streamer.
                        if (SelectedTelvotec is ITelvotecRxDevice)
                        {
                            ITelvotecRxDevice rxDevice = SelectedTelvotec as ITelvotecRxDevice;
                            // Receive-capable devices must also be connected before the list is
                            // refreshed. Other devices need only an audio streamer.
                            if (!((ITelvotecDevice)rxDevice).NotConnected && (rxDevice).HasAudioStreamer)
                            {
                                RoutingSchemeManager.UpdateMulticastList();
                            }
                        }
                        else
                        {
                            ITelvotecDevice device = SelectedTelvotec as ITelvotecDevice;
                            if (device != null)
                            {
                                if ((device).HasAudioStreamer)
                                {
                                    RoutingSchemeManager.UpdateMulticastList();
                                }
                            }
                        }
                    }
                }

                // Read once, so every check below works on the same streamer.
                AudioStreamerLibrary.Devices.IAudioStreamerDevice audioStreamer = SelectedAudioStreamer;
                // The level meter stays visible whenever a microphone is acquired, whatever the
                // playback state.
                if (microphoneManager != null && microphoneManager.MicrophoneAcquired != null)
                {
                    showAudioLevelProgressBar();
                }

                // In the group schemes the playback bar and meter are left to
                // HandleMulticasterPropertyChanged.
                if (RoutingScheme == RoutingSchemeType.TelvotecIndividual)
                {
                    if (audioStreamer == null)
                    {
                        if (microphoneManager == null || microphoneManager.MicrophoneAcquired == null)
                        {
                            // With no stream and no microphone, the meter is zeroed before it is
                            // hidden, so a stale peak is not shown the next time it appears.
                            lastPeak = 0;
                            // With lastPeak at zero the bar receives (int)(0 * 100) = 0.
                            toolStripProgressBarAudioLevel.Value = (int)(lastPeak * 100);
                        }

                        hideAudioLevelProgressBar();
                    }
                    else
                    {
                        // A stopped stream hides the playback bar and label. The meter is zeroed
                        // and hidden only when no microphone is acquired either, so a live
                        // microphone keeps its level on screen.
                        if (audioStreamer.AudioStreamState == AudioStateType.Stopped)
                        {
                            tschProgressBarAudioPlayback.Visible = false;
                            toolStripStatusLabelStatusAudioPlayback.Visible = false;
                            if (microphoneManager == null || microphoneManager.MicrophoneAcquired == null)
                            {
                                lastPeak = 0;
                                toolStripProgressBarAudioLevel.Value = 0;
                                hideAudioLevelProgressBar();
                            }
                        }
                        else
                        {
                            // A playing stream shows the playback items and the meter takes the
                            // stream's level instead of the microphone's.
                            tschProgressBarAudioPlayback.Visible = true;
                            toolStripStatusLabelStatusAudioPlayback.Visible = true;
                            // The peak is a fraction of full scale, and the bar shows it as a
                            // percentage. For example, 0.37 shows as 37.
                            lastPeak = audioStreamer.AggregateMaxSample;
                            toolStripProgressBarAudioLevel.Value = (int)(lastPeak * 100);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Only the message text is traced, without the stack.
                Debugging.TRACE_EVENT(TraceEventType.Error, traceLevelError,
                    className + methodName + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Passes every change to the base first and, for "Alerts", calls ShowCapAlertsDialog,
        /// which in this class only checks that the left tab control exists.
        /// </summary>
        protected override void HandleDeviceManagerPropertyChanged(string propertyName)
        {
            string methodName = "::HandleDeviceManagerPropertyChanged";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            base.HandleDeviceManagerPropertyChanged(propertyName);

            if (propertyName == "Alerts")
            {
                ShowCapAlertsDialog();
            }
        }

        /// <summary>
        /// Keeps the playback bar and meter in step with the multicast stream while a group-style
        /// routing scheme is active.
        /// </summary>
        protected override void HandleMulticasterPropertyChanged(string propertyName)
        {
            string methodName = "::HandleMulticasterPropertyChanged";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            // Changes to the socket list are always passed to the base class. Other multicaster
            // changes are handled here only outside individual routing.
            if (propertyName == "MulticastSocketList")
            {
                base.HandleMulticasterPropertyChanged(propertyName);
                return;
            }

            // Individual routing is covered by HandleSelectedDevicePropertyChanged, so other
            // multicaster changes are ignored here.
            if (RoutingScheme == RoutingSchemeType.TelvotecIndividual)
            {
                return;
            }

            // Read once and bound to the playback bar, which may receive null.
            AudioStreamerLibrary.Devices.IAudioStreamerDevice audioStreamer = SelectedAudioStreamer;
            if (tschProgressBarAudioPlayback != null)
            {
                tschProgressBarAudioPlayback.AudioStreamer = audioStreamer;
            }

            if (audioStreamer == null)
            {
                if (microphoneManager == null || microphoneManager.MicrophoneAcquired == null)
                {
                    // When a microphone is acquired it keeps control of the meter, so nothing is
                    // reset in that case.
                    lastPeak = 0;
                    toolStripProgressBarAudioLevel.Value = (int)(lastPeak * 100);
                    hideAudioLevelProgressBar();
                }
            }
            else
            {
                // A stopped stream leaves the last meter value unchanged instead of zeroing it.
                if (audioStreamer.AudioStreamState != AudioStateType.Stopped)
                {
                    lastPeak = audioStreamer.AggregateMaxSample;
                    toolStripProgressBarAudioLevel.Value = (int)(lastPeak * 100);
                }
            }
        }

        /// <summary>
        /// Moves the right-hand tab control to match the new scheme, rebinds the Tools dialog and
        /// only then calls the base, so the base runs with the tab already changed.
        /// </summary>
        protected override void HandleRoutingSchemeChanged()
        {
            string methodName = "::HandleRoutingSchemeChanged";
            IoDeviceLibrary.Devices.IBarionetIoDevice barionet = null;

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            // Created is false until the window handle exists, so tab selection is skipped for a
            // scheme set earlier; the Tools dialog binding below is updated either way.
            if (Created)
            {
                // Changing the scheme pulls the right-hand tab control along with it: group
                // schemes show the Groups tab, and individual routing leaves it for the tree tab.
                switch (RoutingScheme)
                {
                    case RoutingSchemeType.Multicast:
                        if (tabControlRhs.SelectedTab != tabPageGroups)
                        {
                            tabControlRhs.SelectedTab = tabPageGroups;
                        }
                        break;
                    case RoutingSchemeType.TelvotecGroup:
                        // Only TelvotecGroup is remembered here, so OnShown can restore it at the
                        // next start. Multicast is not stored.
                        lastRoutingScheme = RoutingSchemeType.TelvotecGroup;
                        if (tabControlRhs.SelectedTab != tabPageGroups)
                        {
                            tabControlRhs.SelectedTab = tabPageGroups;
                        }
                        break;
                    case RoutingSchemeType.TelvotecIndividual:
                        if (tabControlRhs.SelectedTab == tabPageGroups)
                        {
                            tabControlRhs.SelectedTab = tabPageTree;
                        }
                        break;
                    // An unknown scheme only leaves a warning in the trace.
                    default:
                        Debugging.TRACE_EVENT(TraceEventType.Warning, traceLevelWarning,
                            className + methodName);
                        break;
                }
            }

            if (RoutingScheme == RoutingSchemeType.TelvotecIndividual)
            {
                // Same binding as in HandleSelectedDeviceChanged: the I/O device comes only from
                // devices that expose one.
                if (SelectedTelvotecDevice is ObneVex.Devices.ITelvotecIoDevice)
                {
                    barionet = (SelectedTelvotecDevice as ObneVex.Devices.ITelvotecIoDevice).IoDevice;
                }

                //The selected device has changed.  Update the remote player
                // and the Barionet devices on the ToolsDialog.
                if (ToolsDialog != null)
                {
                    ToolsDialog.RemotePlayer = SelectedTelvotecDevice as NAudio.Telvotec.Devices.IRemoteAudioPlayer;
                    ToolsDialog.Barionet = barionet;
                }
            }
            else
            {
                //The selected device has changed.  Update the remote player
                // and the Barionet devices on the ToolsDialog.
                if (ToolsDialog != null)
                {
                    // In the group schemes the Tools dialog gets the whole device manager as its
                    // remote player and the group manager as its I/O device; both are null when
                    // the manager is not of those types.
                    ToolsDialog.RemotePlayer = DeviceManager as NAudio.Telvotec.Devices.IRemoteAudioPlayer;
                    ToolsDialog.Barionet = TelvotecGroupManager;
                }
            }

            // Called last, after the tab and Tools dialog updates.
            base.HandleRoutingSchemeChanged();
        }

        /// <summary>
        /// Drops entries from activeEvents whose audio-playback event the automation manager no
        /// longer lists, and closes the playback dialog when the list is empty.
        /// </summary>
        protected override void HandleDeviceManagerAutomationEventsChanged(object sender, EventArgs e)
        {
            string methodName = "::HandleDeviceManagerAutomationEventsChanged";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            // SettingAutomationExecuteDialog values: 2 turns off automation dialog handling
            // entirely, and 0 enables the playback-dialog bookkeeping. Any other value does
            // nothing in these handlers.
            if (CommonControls.Properties.Settings.Default.SettingAutomationExecuteDialog == 2)
            {
                return;
            }
            else if (CommonControls.Properties.Settings.Default.SettingAutomationExecuteDialog == 0)
            {
                //Playback dialog
                if ((activeEvents == null) || (activeEvents.Count <= 0))
                {
                    // An empty or missing list means nothing is playing.
                    closeEventDialog();
                }
                else
                {
                    // Without an automation manager no event can be active, so the list is cleared
                    // and the dialog closed.
                    if ((DeviceManager == null) ||
                        (DeviceManager.AutomationManager == null))
                    {
                        activeEvents.Clear();
                        closeEventDialog();
                        return;
                    }

                    //Iterate through the list and remove any items that no longer have corresponding
                    // event running.
                    for (int i = activeEvents.Count - 1; i >= 0; i--)
                    {
                        // The outer loop runs from the end, so RemoveAt(i) never shifts an entry
                        // still to be checked. With three entries, removing index 2 leaves indexes
                        // 0 and 1 where they were.
                        bool playbackActive = false;
                        string automationEvent = activeEvents[i];
                        // Each entry is compared with every event, so the work grows as entries
                        // times events.
                        for (int eventIndex = 0; eventIndex < DeviceManager.AutomationManager.EventCount; eventIndex++)
                        {
                            CommonLibrary.Automation.IEvent automationEventItem = DeviceManager.AutomationManager.Events[eventIndex];
                            // Events are matched by their ToString text. Only audio-playback
                            // events keep an entry alive.
                            if (((automationEventItem.Action is AudioPlaybackAction) &&
                                (automationEvent == automationEventItem.ToString())))
                            {
                                playbackActive = true;
                                break;
                            }
                        }
                        if (!playbackActive)
                        {
                            activeEvents.RemoveAt(i);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows the power wait dialog when an automation power action is about to toggle a device;
        /// the base handler is not called.
        /// </summary>
        protected override void HandleDeviceManagerAutomationExecuted(object sender, CommonLibrary.Automation.AutomationEventArgs e)
        {
            string methodName = "::HandleDeviceManagerAutomationExecuted";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            if (CommonControls.Properties.Settings.Default.SettingAutomationExecuteDialog == 2)
            {
                return;
            }
            else if (CommonControls.Properties.Settings.Default.SettingAutomationExecuteDialog == 0)
            {
                // Null arguments and any action other than PowerControlAction end the handler
                // here.
                if (e == null ||
                    !(e.Automation is ObneVex.Automation.PowerControlAction))
                {
                    return;
                }

                ObneVex.Automation.PowerControlAction action = e.Automation as ObneVex.Automation.PowerControlAction;
                // Only the first device whose Guid matches the action shows the progress dialog.
                foreach (ICommunicationsDevice device in DeviceManager.DeviceList)
                {
                    // Devices that are not ITelvotecDevice are skipped, and the break below stops
                    // at the first matching Guid.
                    ITelvotecDevice telvotecDevice = device as ITelvotecDevice;
                    if ((telvotecDevice != null) && (telvotecDevice.Guid == action.DeviceGuid))
                    {
                        // Power is about to flip, so state is the new state. Powering on waits
                        // PowerOnConnectDelay.
                        int delay = telvotecDevice.PowerOnConnectDelay;
                        bool state = !telvotecDevice.PowerState;
                        if (!state)
                        {
                            // Powering off waits the reset timer interval, converted from
                            // milliseconds to seconds. For example, 5000 ms gives 5. Three device
                            // types override this with fixed waits of 1 or 4 seconds.
                            delay = (int)(telvotecDevice.DeviceResetTimerInterval / 1000d);
                            if (telvotecDevice.TelvotecType == TelvotecDeviceTypes.Telvotec550Tx)
                            {
                                delay = 1;
                            }
                            else if (telvotecDevice.TelvotecType == TelvotecDeviceTypes.Telvotec2400Tx ||
                                     telvotecDevice.TelvotecType == TelvotecDeviceTypes.Telvotec450Tx)
                            {
                                delay = 4;
                            }
                        }

                        // The endpoint text is "address,name" and is used only in the trace
                        // message written by showPowerToggleDialog.
                        showPowerToggleDialog(state, delay, telvotecDevice.DeviceDescription, telvotecDevice.RemoteIpAddress + "," + telvotecDevice.DeviceName);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Keeps activeEvents in step with the active state of each audio-playback automation
        /// event; the sender is the event whose state changed.
        /// </summary>
        protected override void HandleDeviceManagerAutomationEventActiveStateChanged(object sender, EventArgs e)
        {
            string methodName = "::HandleDeviceManagerAutomationEventActiveStateChanged";
            // Set from sender; a sender that is not a CommonLibrary.Automation.Event ends the
            // handler.
            CommonLibrary.Automation.Event theEvent;

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            if (CommonControls.Properties.Settings.Default.SettingAutomationExecuteDialog == 2)
            {
                return;
            }
            else if (CommonControls.Properties.Settings.Default.SettingAutomationExecuteDialog == 0)
            {
                //Playback dialog
                theEvent = sender as CommonLibrary.Automation.Event;
                if (theEvent == null)
                {
                    //Something's wrong.  This should never happen.
                    return;
                }

                // Only audio-playback events are tracked.
                if (!(theEvent.Action is AudioPlaybackAction))
                {
                    //Just return.  Nothing to do.
                    return;
                }

                // When playback stops, every tracked event is dropped and the dialog closed, even
                // if other events still report as active.
                if (!((AudioPlaybackAction)theEvent.Action).AudioPlaybackState)
                {
                    activeEvents.Clear();
                    closeEventDialog();
                }
                else
                {
                    // Events are keyed by ToString, and the Contains checks keep the list free of
                    // duplicates.
                    string eventKey = theEvent.ToString();
                    if (!theEvent.IsActive)
                    {
                        //This event is not active.  Remove it from the list if
                        // it exits.
                        if (!activeEvents.Contains(eventKey))
                        {
                            return;
                        }
                        // Remove takes out the single matching entry, because the list never holds
                        // a key twice.
                        activeEvents.Remove(eventKey);
                    }
                    else
                    {
                        //This event is active.  Add it to the active list if it
                        // isn't already in the list.
                        if (!activeEvents.Contains(eventKey))
                        {
                            activeEvents.Add(eventKey);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Enables or disables the device toolbar from the device manager's state after the base
        /// has handled the change.
        /// </summary>
        protected override void HandleDeviceManagerStateChanged()
        {
            string methodName = "::HandleDeviceManagerStateChanged";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            base.HandleDeviceManagerStateChanged();

            // The toolbar is null when the constructor returned before InitializeComponent.
            if (telvotecToolStripDevice == null)
            {
                return;
            }

            switch (DeviceManagerState)
            {
                // The device toolbar is enabled only once connected or streaming. While connecting
                // it keeps its previous state.
                case DeviceManagerStateType.Created:

                    telvotecToolStripDevice.Disable();
                    break;
                case DeviceManagerStateType.Opened:

                    telvotecToolStripDevice.Disable();
                    break;
                case DeviceManagerStateType.Connecting:

                    break;
                case DeviceManagerStateType.Connected:

                    telvotecToolStripDevice.Enable();
                    break;
                case DeviceManagerStateType.Streaming:

                    telvotecToolStripDevice.Enable();
                    break;
                case DeviceManagerStateType.Closing:

                    // During closing, the toolbar stays enabled only while a device is still
                    // selected.
                    if (SelectedTelvotec == null)
                    {
                        // With no selected device the toolbar has nothing to act on, so it is
                        // disabled.
                        telvotecToolStripDevice.Disable();
                    }
                    else
                    {
                        telvotecToolStripDevice.Enable();
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Toggles power on a connected mass-notification device, after an optional confirmation
        /// before powering off, then shows a wait dialog for the expected time. Other device types
        /// and disconnected devices only log a warning.
        /// </summary>
        protected override void HandleDevicePowerToggle(ICommunicationsDevice device, bool suppressWarnings = false)
        {
            string methodName = "::HandleDevicePowerToggle";
            ITelvotecMnsDevice telvotecMnsDevice = null;

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            // PowerLock serialises power toggles, so two requests cannot read and flip PowerState
            // at the same moment.
            lock (PowerLock)
            {
                // The as-cast returns null for any other device type, which is then handled like a
                // disconnected device.
                telvotecMnsDevice = device as ObneVex.Devices.ITelvotecMnsDevice;

                if (telvotecMnsDevice == null || telvotecMnsDevice.NotConnected)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, traceLevelWarning,
                        className + methodName + ": controlDevice == null || controlDevice.NotConnected == true");
                    return;
                }

                // Callers that pass suppressWarnings skip the confirmation entirely, even for
                // power-off.
                if (!suppressWarnings)
                {
                    bool displayWarning = CommonControls.Properties.Settings.Default.SettingShowPowerOffWarning;
                    // The confirmation appears only when the device is being powered off and the
                    // warning setting is on. Powering on is never confirmed.
                    if (telvotecMnsDevice.PowerState == true)
                    {
                        if (displayWarning)
                        {
                            string message = "You are about to power off. Do you wish to continue?";
                            string caption = "Power Off Warning";
                            MessageBoxIcon icon = MessageBoxIcon.Exclamation;
                            MessageBoxButtons buttons = MessageBoxButtons.YesNo;
                            // Any answer other than Yes leaves power untouched. displayWarning is
                            // passed by ref, so the dialog can change it before it is compared
                            // with the stored setting.
                            if (ShowMessageDialog(message, caption, buttons, icon, ref displayWarning) != DialogResult.Yes)
                            {
                                return;
                            }
                            // The "don't show again" choice is saved only when it changed, to
                            // avoid needless settings writes.
                            if (CommonControls.Properties.Settings.Default.SettingShowPowerOffWarning != displayWarning)
                            {
                                CommonControls.Properties.Settings.Default.SettingShowPowerOffWarning = displayWarning;
                                CommonControls.Properties.Settings.Default.Save();
                            }
                        }
                    }
                }

                //Toggle power.
                bool state = !telvotecMnsDevice.PowerState;
                // Power is written to the device before the wait dialog opens; the dialog only
                // paces the user.
                telvotecMnsDevice.PowerState = state;

                // Same delay rule as in HandleDeviceManagerAutomationExecuted. The cast truncates,
                // so a reset interval of 2500 ms gives (int)2.5 = 2 seconds.
                int delay = telvotecMnsDevice.PowerOnConnectDelay;
                if (!state)
                {
                    delay = (int)(telvotecMnsDevice.DeviceResetTimerInterval / 1000d);
                    if (telvotecMnsDevice.TelvotecType == TelvotecDeviceTypes.Telvotec550Tx)
                    {
                        delay = 1;
                    }
                    else if (telvotecMnsDevice.TelvotecType == TelvotecDeviceTypes.Telvotec2400Tx ||
                             telvotecMnsDevice.TelvotecType == TelvotecDeviceTypes.Telvotec450Tx)
                    {
                        delay = 4;
                    }
                }
                // The wait dialog is modal and runs while PowerLock is still held.
                showPowerToggleDialog(state, delay, telvotecMnsDevice.DeviceDescription, telvotecMnsDevice.RemoteIpAddress + "," + telvotecMnsDevice.DeviceName);
            }
        }

        /// <summary>
        /// Restores window geometry, toolbar and control settings and starts the web information
        /// server. An exception inside the try block skips the remaining steps there, but the
        /// splitter and connectOnStartup are still set afterwards.
        /// </summary>
        protected override void LoadSettings()
        {
            string methodName = "::LoadSettings";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            try
            {
                // The base loads the shared settings first; everything below builds on them.
                base.LoadSettings();

                // Test mode forces every volume limit to 100%, and each setting is saved only when
                // it differs.
                if (CommonControls.Properties.Settings.Default.SettingTestMode)
                {
                    if (AudioAmplifierLibrary.DataManager.Instance.SettingDefaultVolumePercentageLimit != 100)
                    {
                        AudioAmplifierLibrary.DataManager.Instance.SettingDefaultVolumePercentageLimit = 100;
                        AudioAmplifierLibrary.DataManager.Instance.Save();
                    }
                    if (AudioStreamerLibrary.DataManager.Instance.SettingDefaultVolumePercentageLimit != 100)
                    {
                        AudioStreamerLibrary.DataManager.Instance.SettingDefaultVolumePercentageLimit = 100;
                        AudioStreamerLibrary.DataManager.Instance.Save();
                    }
                    if (MassNotificationLibrary.DataManager.Instance.SettingDefaultVolumePercentageLimit != 100)
                    {
                        MassNotificationLibrary.DataManager.Instance.SettingDefaultVolumePercentageLimit = 100;
                        MassNotificationLibrary.DataManager.Instance.Save();
                    }
                }

                Point formMainLocation = CommonControls.Properties.Settings.Default.SettingFormMainPosition;
                // A saved position with a negative coordinate is ignored, so the form opens at its
                // default location.
                if ((formMainLocation.X >= FormBase.PointZero.X) && (formMainLocation.Y >= FormBase.PointZero.Y))
                {
                    this.Location = formMainLocation;
                }

                Size formSize = CommonControls.Properties.Settings.Default.SettingFormMainSize;
                // A zero size means none was saved, so the designer size is kept.
                if (formSize != FormBase.SizeZero)
                {
                    this.Size = formSize;
                }

                // The Maximized flag is also read by OnLocationChanged when deciding whether to
                // move a minimised form back to the origin.
                Maximized = CommonControls.Properties.Settings.Default.SettingFormMainMaximized;
                if (Maximized)
                {
                    this.WindowState = FormWindowState.Maximized;
                }

                // The map navigator loads its option settings before the toolbars are built.
                telvotecDeviceNavigatorMap.LoadOptionSettings();

                // Toolbars must be laid out before each one loads its own settings.
                initializeToolStrips();
                // Each toolbar and the video control restore their own settings; SaveSettings
                // writes the same set back.
                telvotecAudioToolStrip.LoadSettings();
                telvotecPanTiltToolStrip.LoadSettings();
                telvotecVideoToolStrip.LoadSettings();
                telvotecSpotlightToolStrip.LoadSettings();
                telvotecLaserToolStrip.LoadSettings();
                microphoneToolStrip.LoadSettings();
                videoPanelPanTiltCameraUserControl.LoadSettings();

                // A null DeviceManager makes this call throw, and the catch below logs it.
                DeviceManager.StartWebInformationServer();

                // The Tools dialog reloads its audio file and preset lists only when it already
                // exists.
                if (ToolsDialog != null)
                {
                    ToolsDialog.LoadAudioFileList();
                    ToolsDialog.LoadAudioPresetList();
                }
            }
            catch (System.Exception configurationException)
            {
                // The full exception is logged; loading never throws to the caller.
                Debugging.TRACE_EVENT(TraceEventType.Error, traceLevelError,
                    className + methodName + ": Error loading settings: " + configurationException.ToString());
            }

            // The splitter is restored after the try block, so it runs even when earlier loading
            // fails.
            setSplitterDistance(GalteRex.Properties.Settings.Default.SettingSplitterDistance);
            // Read outside the try block, so OnLoad sees the setting even when an earlier step
            // failed.
            connectOnStartup = MeldeVo.Properties.Settings.Default.SettingConnectOnStartup;
        }

        /// <summary>
        /// Writes this form's splitter position, then each toolbar's and the video control's
        /// settings, and the shared settings last. An exception stops the sequence and is only
        /// traced.
        /// </summary>
        protected override void SaveSettings()
        {
            string methodName = "::SaveSettings";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            try
            {
                // The splitter position goes into this application's own settings and is written
                // at once.
                GalteRex.Properties.Settings.Default.SettingSplitterDistance = splitContainerMain.SplitterDistance;
                GalteRex.Properties.Settings.Default.Save();

                telvotecDeviceNavigatorMap.SaveMapSettings();

                telvotecAudioToolStrip.SaveSettings();
                telvotecPanTiltToolStrip.SaveSettings();
                telvotecSpotlightToolStrip.SaveSettings();
                telvotecVideoToolStrip.SaveSettings();
                telvotecLaserToolStrip.SaveSettings();
                microphoneToolStrip.SaveSettings();
                videoPanelPanTiltCameraUserControl.SaveSettings();

                // Because the base call comes last inside the try, a failure in any toolbar save
                // also skips the base save.
                base.SaveSettings();
            }
            catch (System.Exception configurationException)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, traceLevelError,
                    className + methodName + ": Error saving settings: " + configurationException.ToString());
            }
        }

        /// <summary>
        /// Adds the device-property handler on top of the base subscriptions;
        /// UnsubscribeDeviceManagerEvents removes the same delegate, keeping the pair balanced.
        /// </summary>
        protected override void SubscribeDeviceManagerEvents(IDeviceManager value)
        {
            string methodName = "::SubscribeDeviceManagerEvents";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            base.SubscribeDeviceManagerEvents(value);

            // A null manager gets only the base call.
            if (value != null)
            {
                value.DevicePropertyChanged += eventHandlerDevicePropertyChanged;
            }
        }

        protected override void UnsubscribeDeviceManagerEvents(IDeviceManager value)
        {
            string methodName = "::UnsubscribeDeviceManagerEvents";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            base.UnsubscribeDeviceManagerEvents(value);

            if (value != null)
            {
                value.DevicePropertyChanged -= eventHandlerDevicePropertyChanged;
            }
        }

        /// <summary>
        /// Created through CreateNewChildForm, shown modally and disposed once it closes.
        /// </summary>
        protected override void ShowAboutBox()
        {
            string methodName = "::ShowAboutBox";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            AboutBox aboutBox = CreateNewChildForm(typeof(AboutBox)) as AboutBox;
            aboutBox.ShowDialog();
            aboutBox.Dispose();
        }

        /// <summary>
        /// Closes and saves the device manager, shows the device-list editor modally, reloads the
        /// manager when the list changed, and reconnects when it was connected before.
        /// </summary>
        protected override void ShowManageDeviceListDialog()
        {
            string methodName = "::ShowManageDeviceListDialog";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            if (DeviceManager == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, traceLevelError,
                    className + methodName + ": DeviceManager == null");
                return;
            }

            // Connection state is recorded before the device manager is closed, so the connection
            // can be restored afterwards. An empty device list counts as connected.
            bool connected = false;

            if (DeviceManager.DeviceCount > 0)
            {
                connected = DeviceManager.Connected;
            }
            else
            {
                // An empty list counts as connected, so devices added in the editor can be
                // connected afterwards when connect-on-startup is set.
                connected = true;
            }

            // A true result means the user chose not to proceed, so the list stays open and
            // connected.
            if (GetDeviceManagerConnectedStatus(false, CommonControls.StringResourceManager.GetString("StringManageDeviceList").ToLower(), true))
            {
                return;
            }

            // The manager is closed and saved before the editor opens, so the editor works on the
            // saved list.
            DeviceManager.Close();
            SaveDeviceManager();

            // Any earlier dialog instance is removed from the child list and disposed before a new
            // one is created.
            if (TelvotecDeviceListManagerDialog != null)
            {
                if ((ChildFormList != null) &&
                    (ChildFormList.Contains(TelvotecDeviceListManagerDialog)))
                {
                    ChildFormList.Remove(TelvotecDeviceListManagerDialog);
                }

                TelvotecDeviceListManagerDialog.Dispose();
                TelvotecDeviceListManagerDialog = null;
            }

            // A fresh dialog is created each time; the reference is held in
            // TelvotecDeviceListManagerDialog only while it is shown.
            TelvotecDeviceListManagerDialog = CreateNewChildForm(typeof(TelvotecDeviceFormListManager));
            // The device manager is reloaded only when the user confirmed and the list was
            // actually changed.
            if ((TelvotecDeviceListManagerDialog.ShowDialog() == DialogResult.OK) && ((TelvotecDeviceFormListManager)TelvotecDeviceListManagerDialog).DeviceListModified)
            {
                LoadDeviceManager();
            }

            // Disposed whatever the dialog result.
            TelvotecDeviceListManagerDialog.Dispose();
            TelvotecDeviceListManagerDialog = null;

            // Reconnection happens only when the manager was connected before, connect-on-startup
            // is set and devices exist.
            if ((connected == true) && (connectOnStartup == true) && (DeviceManager.DeviceCount > 0))
            {
                DeviceManager.Connect();
            }
        }

        /// <summary>
        /// Records whether the manager was connected, shows the base options dialog, then
        /// reconnects if the dialog left it disconnected.
        /// </summary>
        protected override void ShowOptionsAndSettingsDialog()
        {
            string methodName = "::ShowOptionsAndSettingsDialog";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);
            bool connected = false;
            // With no manager or no devices, connected stays false and no reconnection follows.
            if ((DeviceManager != null) && (DeviceManager.DeviceCount > 0))
            {
                connected = DeviceManager.Connected;
            }

            base.ShowOptionsAndSettingsDialog();

            // A pending restart skips reconnection, because the form is about to be recreated.
            if (!Restarting)
            {
                // The Connected == false test keeps an already connected manager from being
                // connected again.
                if ((connected == true) && (connectOnStartup == true) && (DeviceManager != null) &&
                    (DeviceManager.DeviceCount > 0) && (DeviceManager.Connected == false))
                {
                    DeviceManager.Connect();
                }
            }
        }

        /// <summary>
        /// Both branches show the base dialog; they differ only in whether the toolbar's audio file
        /// is copied in after creation.
        /// </summary>
        protected override void ShowToolsDialog()
        {
            string methodName = "::ShowToolsDialog";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            // A newly created Tools dialog is given the toolbar's current audio file. An existing
            // one keeps its own selection.
            if (ToolsDialog == null || ToolsDialog.IsDisposed)
            {
                base.ShowToolsDialog();
                // Relies on the base call having created ToolsDialog.
                ToolsDialog.SelectedAudioFile = telvotecAudioToolStrip.SelectedAudioFile;
            }
            else
            {
                base.ShowToolsDialog();
            }
        }

        /// <summary>
        /// Adds only a trace entry around the base dialog.
        /// </summary>
        protected override void ShowSystemStatusDialog()
        {
            string methodName = "::ShowSystemStatusDialog";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            base.ShowSystemStatusDialog();
        }

        /// <summary>
        /// The automation form receives the group manager, which is null when the device manager is
        /// another type, and is disposed after its modal run.
        /// </summary>
        protected override void ShowAutomationDialog()
        {
            string methodName = "::ShowAutomationDialog";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            TelvotecAutomationManagerForm automationManagerForm = CreateNewChildForm(typeof(TelvotecAutomationManagerForm)) as TelvotecAutomationManagerForm;
            automationManagerForm.TelvotecGroupManager = TelvotecGroupManager;
            automationManagerForm.ShowDialog();
            automationManagerForm.Dispose();
        }

        /// <summary>
        /// Shows an error dialog when tabControlLhs is null and otherwise returns without further
        /// work.
        /// </summary>
        protected override void ShowAutomationEventStatusDialog()
        {
            string methodName = "::ShowAutomationEventStatusDialog";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            if (tabControlLhs == null)
            {
                this.ShowErrorDialog("tab control is null.");
                return;
            }
        }
        /// <summary>
        /// Called from HandleDeviceManagerPropertyChanged for "Alerts"; its body matches
        /// ShowAutomationEventStatusDialog.
        /// </summary>
        protected override void ShowCapAlertsDialog()
        {
            string methodName = "::ShowCapAlertsDialog";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            if (tabControlLhs == null)
            {
                this.ShowErrorDialog("tab control is null.");
                return;
            }
        }

        /// <summary>
        /// In switch mode the base prompt is skipped and false is returned directly.
        /// </summary>
        protected override bool ShowCancelClosingDialog()
        {
            string methodName = "::ShowCancelClosingDialog";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            // In switch mode the form closes without the cancel-closing prompt.
            if (SwitchMode)
            {
                return false;
            }
            else
            {
                return base.ShowCancelClosingDialog();
            }
        }

        protected override void UpgradeSettings()
        {
            string methodName = "::UpgradeSettings";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            // This form's own settings are upgraded before the shared ones. Toolbar positions are
            // then reset, because saved locations may not fit the upgraded layout.
            GalteRex.Properties.Settings.Default.Upgrade();
            // Save writes the upgraded values at once, before the base upgrade and the toolbar
            // reset run.
            GalteRex.Properties.Settings.Default.Save();
            base.UpgradeSettings();
            resetToolStripLocations();
        }

        /// <summary>
        /// Adds only a trace entry; UnsubscribeDeviceNavigatorEvents does the same around its base
        /// call.
        /// </summary>
        protected override void SubscribeDeviceNavigatorEvents(IDeviceNavigator value)
        {
            string methodName = "::SubscribeDeviceNavigatorEvents";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            base.SubscribeDeviceNavigatorEvents(value);
        }

        protected override void UnsubscribeDeviceNavigatorEvents(IDeviceNavigator value)
        {
            string methodName = "::UnsubscribeDeviceNavigatorEvents";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            base.UnsubscribeDeviceNavigatorEvents(value);
        }

        /// <summary>
        /// The audio toolbar reloads all its settings when the audio file list changes.
        /// </summary>
        protected override void HandleAudioFileListChanged()
        {
            string methodName = "::HandleAudioFileListChanged";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            if (telvotecAudioToolStrip != null)
            {
                telvotecAudioToolStrip.LoadSettings();
            }
        }

        /// <summary>
        /// Prepares devices for playback after the base handler: in single-device mode it powers on
        /// or unmutes the selected device, and in group mode it hands over to the group manager.
        /// </summary>
        protected override void HandlePlayAudio(object sender, EventArgs e)
        {
            string methodName = "::HandlePlayAudio";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            base.HandlePlayAudio(sender, e);
            // Only PlayAudioEventArgs carries SetVolume; any other argument type leaves it false.
            bool SetVolume = false;
            if (e is AudioStreamerControls.Components.PlayAudioEventArgs)
            {
                SetVolume = (e as AudioStreamerControls.Components.PlayAudioEventArgs).SetVolume;
            }

            // A null group manager means the device manager is not a TelvotecGroupManager, so only
            // the selected device is prepared.
            if (TelvotecGroupManager == null)
            {
                ITelvotecMnsDevice telvotecMnsDevice = this.SelectedTelvotecDevice as ObneVex.Devices.ITelvotecMnsDevice;
                // Nothing is prepared unless the selected device is a mass-notification device
                // with a connected audio streamer.
                if ((telvotecMnsDevice == null) || (!telvotecMnsDevice.AudioStreamerConnected) || (telvotecMnsDevice.AudioStreamer == null))
                {
                    return;
                }

                // When a mass notifier is connected and playback has a delay, the notifier's
                // devices are powered on (all 16 flag bits set) and unmuted if requested. The
                // streamer's own power is left alone.
                if (telvotecMnsDevice.MassNotifierConnected &&
                    (telvotecMnsDevice.AudioStreamer.PlaybackDelay > 0))
                {
                    if (SetVolume == true)
                    {
                        telvotecMnsDevice.Mute = false;
                    }
                    telvotecMnsDevice.MassNotifier.SetDevicePower((CommonLibrary.BaseTypes.BitFlag16)0xffff);
                    return;
                }
                
                // A device with a mass notifier that is not ready for delayed playback gets no
                // power change here.
                if (telvotecMnsDevice.HasMassNotifier)
                {
                    return;
                }

                // Plain devices are powered on just before playback if they are off.
                if (!telvotecMnsDevice.PowerState)
                {
                    // Set only when off, so an already powered device is not written again.
                    telvotecMnsDevice.PowerState = true;
                }
            }
            else
            {
                // In group mode the group manager prepares every member device for playback.
                TelvotecGroupManager.PlaybackInitiating(SetVolume);
            }
        }

        /// <summary>
        /// Copies the Tools dialog's selected file to the audio toolbar;
        /// telvotecAudioToolStrip_SelectedAudioFileChanged copies in the other direction.
        /// </summary>
        protected override void HandleSelectedAudioFileChanged()
        {
            string methodName = "::HandleSelectedAudioFileChanged";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            if (telvotecAudioToolStrip != null && ToolsDialog != null)
            {
                telvotecAudioToolStrip.SelectedAudioFile = ToolsDialog.SelectedAudioFile;
            }
        }

        /// <summary>
        /// The base handles the menu change first; the toolbars are then rebuilt from defaults.
        /// </summary>
        protected override void DeviceMenuStripMain_ToolStripItemVisibleChanged(object sender, EventArgs e)
        {
            string methodName = "::DeviceMenuStripMain_ToolStripItemVisibleChanged";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            base.DeviceMenuStripMain_ToolStripItemVisibleChanged(sender, e);
            // Changing a toolbar's visibility resets all saved positions, and the toolbars are
            // then laid out again from defaults.
            resetToolStripLocations();
            initializeToolStrips();
        }

        /// <summary>
        /// Shows a splash screen, creates a group manager when none exists, connects on startup if
        /// configured, and waits for the devices to settle before showing the form.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            string methodName = "::OnLoad";
            // Becomes true only on a pass over the device list that adds no new name and meets no
            // connecting device.
            bool found = false;

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            base.OnLoad(e);

            // Child instances of this form skip the splash screen and startup connect sequence
            // entirely.
            if (ChildForm)
            {
                return;
            }

            // The main form is hidden while the splash screen runs on its own background thread.
            // IsBackground lets the process exit even if the splash thread is still alive.
            this.Hide();
            splashthread = new Thread(new ThreadStart(FormSplashScreen.ShowSplashScreen));
            splashthread.IsBackground = true;
            splashthread.Start();

            FormSplashScreen.UdpateStatusText(CommonControls.StringResourceManager.Instance.LoadingSettings);

            // A missing manager is replaced by a new TelvotecGroupManager before any connection
            // attempt.
            if (DeviceManager == null)
            {
                DeviceManager = new TelvotecGroupManager();
            }

            if ((connectOnStartup == true) && (DeviceManager != null) && (DeviceManager.DeviceCount > 0))
            {
                DeviceManager.Connect();

                FormSplashScreen.UdpateStatusTextWithStatus(CommonControls.StringResourceManager.Instance.CreatingConnections, CommonControls.Forms.TypeOfMessage.Information);
                Thread.Sleep(50);
                // The wait is bounded to 10 polls per device, each followed by a 100 ms sleep. For
                // example, 5 devices allow about 5 seconds before a timeout warning is logged.
                int counter = DeviceManager.DeviceCount * 10;
                // Names already shown on the splash screen; each poll adds at most one.
                List<string> names = new List<string>();
                // For two devices that connect at once, the first poll names A, the second names
                // B, and the third finds both named and neither connecting, so the loop ends after
                // three of its 20 polls.
                while (!found && (counter > 0))
                {
                    // Each poll either reports one new device name on the splash screen, or stops
                    // at a device that is still Connecting. found stays true only when every
                    // device has been named and none is connecting.
                    foreach (ICommunicationsDevice device in DeviceManager.DeviceList)
                    {
                        // Reset to true for each device, so its final value reflects the last
                        // device examined before the pass ended or broke off.
                        found = true;
                        string name = device.DeviceName;
                        // Devices without a name are identified by their remote IP address. This
                        // keeps the name list and the splash text from holding empty entries.
                        if (string.IsNullOrEmpty(name) && (device is INetworkDevice))
                        {
                            name = (device as INetworkDevice).RemoteIpAddress;
                        }
                        if (!names.Contains(name))
                        {
                            found = false;
                            names.Add(name);
                            FormSplashScreen.UdpateStatusTextWithStatus(CommonControls.StringResourceManager.Instance.CreatingConnections + " " + name, CommonControls.Forms.TypeOfMessage.Information);
                            break;
                        }
                        if (device.ConnectionState == ConnectionStateType.Connecting)
                        {
                            found = false;
                            break;
                        }
                    }
                    // Each poll costs one count and 100 ms, whether or not progress was made.
                    counter--;
                    Thread.Sleep(100);
                }

                if (counter <= 0)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, traceLevelWarning,
                        className + methodName + ": connectOnStartup exceeded time limit");
                }
                else
                {
                    // After every device has settled, an extra second passes before the main form
                    // is shown.
                    Thread.Sleep(1000);
                }
            }
            // The form is shown before the splash screen closes and is then activated, whether or
            // not the wait timed out.
            this.Show();
            FormSplashScreen.CloseSplashScreen();
            this.Activate();
        }
        /// <summary>
        /// Reapplies the remembered routing scheme once the form is on screen and makes sure group
        /// routing has an enabled multicast endpoint.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            string methodName = "::OnShown";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            base.OnShown(e);

            //Now that we are ready to go, apply the last used routing scheme.
            RoutingScheme = lastRoutingScheme;
            //Make sure multicast is enabled.
            if (RoutingScheme == RoutingSchemeType.TelvotecGroup && Multicaster != null)
            {
                // In group routing at least one multicast endpoint must be enabled. If none is
                // enabled, the first endpoint is switched on.
                int EnableCount = 0;
                // Counts the endpoints that are already enabled.
                foreach (CommonLibrary.BaseTypes.MulticastEndPoint endPoint in Multicaster.MulticastEndPoints)
                {
                    if (endPoint.Enabled)
                    {
                        EnableCount++;
                    }
                }
                if (EnableCount <= 0 && Multicaster.MulticastEndPoints.Count > 0)
                {
                    // Only index 0 is switched on; the other endpoints stay as they are.
                    Multicaster.SetEndPointEnableState(0, true);
                }
            }

            // This seeds the tab tracking used by tabControlRhs_SelectedIndexChanged, so the first
            // tab change knows which tab was left.
            lastTabControlRhs = tabControlRhs.SelectedTab;

        }
        /// <summary>
        /// Keyboard keys feed the same hotkey path as joystick buttons; a null argument is ignored.
        /// </summary>
        protected override void HandleKeyUp(KeyEventArgs e)
        {
            string methodName = "::HandleKeyUp";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            if (e == null)
            {
                return;
            }

            // The key code cast to a char gives the hotkey string. For example, Keys.A becomes
            // "A".
            handleHotkey(((char)e.KeyCode).ToString());
        }

        /// <summary>
        /// Traces every location change; when Windows reports the minimised position and the form
        /// is flagged Maximized, the location is reset to (0,0).
        /// </summary>
        protected override void OnLocationChanged(EventArgs e)
        {
            string methodName = "::OnLocationChanged";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            base.OnLocationChanged(e);
            Point p = this.Location;
            // -32000,-32000 is the location Windows reports for a minimized window. Only when the
            // form is also flagged Maximized is the location forced back to the origin.
            if ((p.X == -32000) && (p.Y == -32000))
            {
                p = this.Location;
                if ((p.X == -32000) && (p.Y == -32000))
                {
                    if (Maximized)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Information, traceLevelError,
                            className + methodName);
                        p = new Point();
                        this.Location = p;
                        return;
                    }
                }
            }
            Debugging.TRACE_EVENT(TraceEventType.Information, traceLevelError,
                className + methodName);
        }

        #endregion

        #region InitRoutines
        /// <summary>
        /// Finishes setup after InitializeComponent: it resets state, creates lists and handlers,
        /// removes the Groups tab, sets captions, registers toolbars with the menu, builds the
        /// audio status items and applies menu visibility.
        /// </summary>
        private void initializeProperties()
        {
            string methodName = "::initializeProperties";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            hotkeyDisabled = false;
            switchModeVisible = false;

            // Created here, before any automation or device event can reach the handlers that use
            // them.
            activeEvents = new List<string>();
            eventHandlerEventDialogFormClosed = new FormClosedEventHandler(eventDialog_FormClosed);

            alarmSwitch1Active = new List<string>();
            alarmSwitch2Active = new List<string>();
            eventHandlerAlarmDialogFormClosed = new FormClosedEventHandler(alarmDialog_FormClosed);

            // Created here; SubscribeDeviceManagerEvents attaches it to each manager it is given.
            eventHandlerDevicePropertyChanged = new EventHandler<DevicePropertyChangedEventArgs>(deviceManager_DevicePropertyChanged);

            // The Groups tab starts removed from the right-hand tab control, with its menu item
            // hidden, and is shown only by routing changes elsewhere.
            tabControlRhs.SuspendLayout();
            // Wrapped in SuspendLayout and ResumeLayout(false), so the tab control is not laid out
            // halfway through the removal.
            tabControlRhs.Controls.Remove(tabPageGroups);
            tabControlRhs.ResumeLayout(false);
            telvotecMenuStripMain.ToolStripMenuItemManageGroupsVisible = false;

            tabPageVideo.Text = CommonControls.StringResourceManager.Instance.Video;
            tabPageMap.Text = CommonControls.StringResourceManager.Instance.Maps;
            tabPageThumbnails.Text = CommonControls.StringResourceManager.Instance.TELVOTECList;
            tabPageGroups.Text = CommonControls.StringResourceManager.Instance.Groups;
            tabPageTree.Text = CommonControls.StringResourceManager.Instance.Devices;

            // Toolbar captions come from the localised string resources.
            telvotecToolStripDevice.Text = CommonControls.StringResourceManager.Instance.Device;
            telvotecAudioToolStrip.Text = CommonControls.StringResourceManager.Instance.Stream;
            telvotecAudioToolStrip.HideVolumeControl = false;
            microphoneToolStrip.Text = CommonControls.StringResourceManager.Instance.Mic;
            telvotecPanTiltToolStrip.Text = CommonControls.StringResourceManager.Instance.PanTilt;
            telvotecVideoToolStrip.Text = CommonControls.StringResourceManager.Instance.Video;
            telvotecLaserToolStrip.Text = CommonControls.StringResourceManager.Instance.Laser;
            // This second assignment replaces the "Stream" caption set a few lines above.
            telvotecAudioToolStrip.Text = CommonControls.StringResourceManager.Instance.Audio;
            telvotecSpotlightToolStrip.Text = CommonControls.StringResourceManager.Instance.MaxaBeam;
            this.Text = CommonControls.StringResourceManager.Instance.GalteRex;

            // Starts with no remembered group scheme, no placed toolbar layout, connect-on-startup
            // off until LoadSettings reads it, and a zero meter.
            lastRoutingScheme = RoutingSchemeType.TelvotecIndividual;
            toolstripLocationInitialized = false;
            connectOnStartup = false;
            lastPeak = 0;

            // Asks the base to warn before the form closes.
            WarningOnFormClosingEnabled = true;

            // Any video panel error stops the video.
            videoPanelPanTiltCameraUserControl.OnError += new EventHandler(videoPanelPanTiltCameraUserControl_OnError);

            // Sending the status strip to the back makes it dock first and stay at the bottom
            // edge.
            StatusStripFormMain.SendToBack();

            // Registered with the menu strip; dispose unregisters the same seven toolbars.
            telvotecMenuStripMain.AddToolbar(telvotecToolStripDevice);
            telvotecMenuStripMain.AddToolbar(telvotecAudioToolStrip);
            telvotecMenuStripMain.AddToolbar(telvotecPanTiltToolStrip);
            telvotecMenuStripMain.AddToolbar(telvotecVideoToolStrip);
            telvotecMenuStripMain.AddToolbar(telvotecSpotlightToolStrip);
            telvotecMenuStripMain.AddToolbar(telvotecLaserToolStrip);
            telvotecMenuStripMain.AddToolbar(microphoneToolStrip);

            // The CAP alerts menu item starts hidden and disabled; its visibility is set to false
            // again further down.
            telvotecMenuStripMain.ToolStripMenuItemCapAlertsVisible = false;
            telvotecMenuStripMain.ToolStripMenuItemCapAlertsEnabled = false;

            // The playback and level status items are built here, because they are not
            // designer-created.
            toolStripStatusLabelStatusAudioPlayback = new ToolStripStatusLabel();
            // The label gets a 1,3,1,3 margin and a 61 by 20 size; the bars below are 100 by 20
            // with AutoSize off, so they keep that width.
            toolStripStatusLabelStatusAudioPlayback.Margin = new System.Windows.Forms.Padding(1, 3, 1, 3);
            toolStripStatusLabelStatusAudioPlayback.Name = "toolStripStatusLabelStatusAudioPlayback";
            toolStripStatusLabelStatusAudioPlayback.Size = new System.Drawing.Size(61, 20);
            toolStripStatusLabelStatusAudioPlayback.Text = CommonControls.StringResourceManager.Instance.Playback;
            toolStripStatusLabelStatusAudioPlayback.TextAlign = ContentAlignment.MiddleLeft;
            // The playback label starts hidden and appears while a stream plays.
            toolStripStatusLabelStatusAudioPlayback.Visible = false;
            this.StatusStripFormMain.Items.Add(toolStripStatusLabelStatusAudioPlayback);

            tschProgressBarAudioPlayback = new AudioStreamerControls.Components.TschProgressBarAudioPlayback();
            tschProgressBarAudioPlayback.AutoSize = false;
            tschProgressBarAudioPlayback.Name = "tschProgressBarAudioPlayback";
            tschProgressBarAudioPlayback.Size = new System.Drawing.Size(100, 20);
            tschProgressBarAudioPlayback.Visible = false;
            this.StatusStripFormMain.Items.Add(tschProgressBarAudioPlayback);

            toolStripStatusLabelStatusAudioLevel = new ToolStripStatusLabel();
            toolStripStatusLabelStatusAudioLevel.Margin = new System.Windows.Forms.Padding(1, 3, 1, 3);
            toolStripStatusLabelStatusAudioLevel.Name = "toolStripStatusLabelStatusAudioLevel";
            toolStripStatusLabelStatusAudioLevel.Size = new System.Drawing.Size(61, 20);
            toolStripStatusLabelStatusAudioLevel.Text = string.Empty;
            toolStripStatusLabelStatusAudioLevel.TextAlign = ContentAlignment.MiddleLeft;
            // The level label has empty text and starts visible.
            this.StatusStripFormMain.Items.Add(toolStripStatusLabelStatusAudioLevel);

            toolStripProgressBarAudioLevel = new AudioStreamerControls.Components.TschProgressBarAudioLevel();
            toolStripProgressBarAudioLevel.AutoSize = false;
            toolStripProgressBarAudioLevel.Name = "toolStripProgressBarAudioLevel";
            toolStripProgressBarAudioLevel.Size = new System.Drawing.Size(100, 20);
            this.StatusStripFormMain.Items.Add(toolStripProgressBarAudioLevel);
            // The meter starts visible at zero.
            showAudioLevelProgressBar();

            telvotecMenuStripMain.ToolStripMenuItemModeVisible = switchModeVisible;
            // The mode menu item is given the basic mode caption.
            telvotecMenuStripMain.ToolStripMenuItemModeText = CommonControls.StringResourceManager.Instance.BasicMode;
            telvotecMenuStripMain.ToolStripMenuItemAutomationVisible = false;
            telvotecMenuStripMain.ToolStripMenuItemCapAlertsVisible = false;

            // Power controls appear only when this application's setting enables them, because the
            // designer hides them.
            if (Properties.Settings.Default.SettingPowerButtonVisible)
            {
                telvotecMenuStripMain.ToolStripMenuItemPowerEnabled = true;
                telvotecMenuStripMain.ToolStripMenuItemPowerVisible = true;
                telvotecToolStripDevice.ToolStripItemPowerVisible = true;
            }
        }

        /// <summary>
        /// Private cleanup called by Dispose after the base dispose: it detaches this form from the
        /// shared managers, unregisters the toolbars and closes the alarm and event dialogs.
        /// </summary>
        private void dispose()
        {
            string methodName = "::dispose";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            if (microphoneManager != null)
            {
                // Unsubscribing with the stored delegates removes exactly the handlers added in
                // initializeInputManagers.
                microphoneManager.MaximumCalculated -= eventHandlerMicrophoneManagerMaximumCalculated;
                microphoneManager.PropertyChanged -= eventHandlerMicrophoneManagerPropertyChanged;
                // Child forms detach from the shared microphone manager but do not dispose it,
                // because the main form owns it.
                if (!ChildForm)
                {
                    microphoneManager.Dispose();
                }
                microphoneManager = null;
            }

            if (GlobalInputEventManager != null)
            {
                // The global input manager is only detached from here, not disposed.
                GlobalInputEventManager.JoystickButtonsChanged -= eventHandlerJoystickButtonsChanged;
            }

            if (telvotecMenuStripMain != null)
            {
                // Removes the toolbars that initializeProperties registered with AddToolbar.
                telvotecMenuStripMain.RemoveToolbar(telvotecToolStripDevice);
                telvotecMenuStripMain.RemoveToolbar(telvotecAudioToolStrip);
                telvotecMenuStripMain.RemoveToolbar(telvotecPanTiltToolStrip);
                telvotecMenuStripMain.RemoveToolbar(telvotecVideoToolStrip);
                telvotecMenuStripMain.RemoveToolbar(telvotecSpotlightToolStrip);
                telvotecMenuStripMain.RemoveToolbar(telvotecLaserToolStrip);
                telvotecMenuStripMain.RemoveToolbar(microphoneToolStrip);
            }

            // Only the main form disposes the event logger.
            if (!ChildForm)
            {
                if (DeviceEventLogger != null)
                {
                    ((IDisposable)DeviceEventLogger).Dispose();
                    // Cleared so a later call does not dispose the logger a second time.
                    DeviceEventLogger = null;
                }
            }

            // Each close helper re-enables the native controls when its dialog was still open.
            closeAlarmDialog();
            closeEventDialog();
        }

        /// <summary>
        /// Releases the playback dialog without running its FormClosed handler, so no abort or stop
        /// is triggered from here.
        /// </summary>
        private void closeEventDialog()
        {
            string methodName = "::closeEventDialog";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            if ((eventDialog == null) || (eventDialog.IsDisposed))
            {
                // A disposed dialog is only forgotten.
                eventDialog = null;
                return;
            }

            // The native controls are enabled again before disposing. The handler is detached
            // first so that Dispose does not re-enter eventDialog_FormClosed.
            SetNativeEnabled(true);
            eventDialog.FormClosed -= eventHandlerEventDialogFormClosed;
            eventDialog.Dispose();
            eventDialog = null;
        }

        /// <summary>
        /// Runs when the playback dialog closes: it re-enables controls, releases the dialog and,
        /// unless it closed with OK, aborts automation or stops group playback.
        /// </summary>
        private void eventDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            string methodName = "::eventDialog_FormClosed";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            SetNativeEnabled(true);

            // Starts as Cancel, so when the dialog reference is already gone the result counts as
            // not OK and, with a group manager present, playback is aborted or stopped.
            DialogResult result = DialogResult.Cancel;
            if (eventDialog != null)
            {
                result = eventDialog.DialogResult;
                closeEventDialog();
            }

            // Without a group manager nothing is stopped.
            if (TelvotecGroupManager == null)
            {
                return;
            }

            // Anything other than OK aborts running automation when events exist. Otherwise it
            // stops group playback.
            if (result != DialogResult.OK)
            {
                if ((TelvotecGroupManager.AutomationManager != null) &&
                    (TelvotecGroupManager.AutomationManager.EventCount > 0))
                {
                    // With at least one automation event the automation is aborted; with none,
                    // group playback is stopped directly.
                    TelvotecGroupManager.AutomationManager.Abort();
                }
                else
                {
                    TelvotecGroupManager.Stop();
                }
            }
        }

        /// <summary>
        /// Releases the alarm dialog and re-enables the native controls; a null or disposed dialog
        /// is only forgotten.
        /// </summary>
        private void closeAlarmDialog()
        {
            string methodName = "::closeAlarmDialog";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            if ((alarmDialog == null) || (alarmDialog.IsDisposed))
            {
                alarmDialog = null;
                return;
            }

            SetNativeEnabled(true);
            // The FormClosed handler is detached before Dispose, so alarmDialog_FormClosed does
            // not run again while the dialog is being closed.
            alarmDialog.FormClosed -= eventHandlerAlarmDialogFormClosed;
            alarmDialog.Dispose();
            alarmDialog = null;
        }

        /// <summary>
        /// Shows a modal progress dialog for delay seconds while a device powers on or off.
        /// description goes into the dialog text and endpoint only into the trace message.
        /// </summary>
        private void showPowerToggleDialog(bool state, int delay, string description, string endpoint)
        {
            string methodName = "::showPowerToggleDialog";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            // The wait cursor is put back to the default after the dialog closes.
            this.Cursor = Cursors.WaitCursor;
            // The short sleep gives the wait cursor a chance to appear before the modal dialog
            // blocks.
            Thread.Sleep(10);
            if (state == true)
            {
                Debugging.TRACE_EVENT(TraceEventType.Critical, traceLevelInformation,
                    endpoint + ": Powering on (should take " + delay.ToString() + " seconds)");
                // Power-on uses the base child-dialog factory, while power-off builds the dialog
                // directly with this form as owner.
                CommonControls.Forms.DialogProgress dialog = CreateNewChildDialogProgress(
                    "Waiting for " + description + " to power on...", false, delay);
                dialog.TimerProgressStart();
                dialog.ShowDialog();
                dialog.Dispose();
            }
            else
            {
                Debugging.TRACE_EVENT(TraceEventType.Critical, traceLevelInformation,
                    endpoint + ": Powering off (should take " + delay.ToString() + " seconds)");
                // The power-off dialog is created directly and owned by this form, centred on it.
                CommonControls.Forms.DialogProgress dialog = new DialogProgress(
                    "Waiting for " + description + " to power off...", false, delay)
                {
                    Owner = FindForm(),
                    StartPosition = FormStartPosition.CenterParent
                };
                dialog.TimerProgressStart();
                dialog.ShowDialog();
                dialog.Dispose();
            }
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Returns the panel of toolStripContainerMain that holds control, checking top, bottom,
        /// left and right in that order, or null when no panel holds it or the container is
        /// missing.
        /// </summary>
        private System.Windows.Forms.ToolStripPanel getToolStripPanel(Control control)
        {
            string methodName = "::getToolStripPanel";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            if (toolStripContainerMain == null)
            {
                return null;
            }

            if (toolStripContainerMain.TopToolStripPanel.Controls.Contains(control))
            {
                return toolStripContainerMain.TopToolStripPanel;
            }
            if (toolStripContainerMain.BottomToolStripPanel.Controls.Contains(control))
            {
                return toolStripContainerMain.BottomToolStripPanel;
            }
            if (toolStripContainerMain.LeftToolStripPanel.Controls.Contains(control))
            {
                return toolStripContainerMain.LeftToolStripPanel;
            }
            if (toolStripContainerMain.RightToolStripPanel.Controls.Contains(control))
            {
                return toolStripContainerMain.RightToolStripPanel;
            }
            return null;
        }

        /// <summary>
        /// Does nothing before initializeProperties has built the bar.
        /// </summary>
        private void showAudioLevelProgressBar()
        {
            string methodName = "::showAudioLevelProgressBar";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            if (toolStripProgressBarAudioLevel != null)
            {
                toolStripProgressBarAudioLevel.Visible = true;
            }
        }

        /// <summary>
        /// Hides the meter and the playback label; the playback bar itself is left as it is.
        /// </summary>
        private void hideAudioLevelProgressBar()
        {
            string methodName = "::hideAudioLevelProgressBar";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            if (toolStripProgressBarAudioLevel != null)
            {
                toolStripProgressBarAudioLevel.Visible = false;
            }
            if (toolStripStatusLabelStatusAudioPlayback != null)
            {
                toolStripStatusLabelStatusAudioPlayback.Visible = false;
            }
        }

        /// <summary>
        /// Chooses a keyboard focus target after selection, property or background-work changes.
        /// </summary>
        private void setFocus()
        {
            string methodName = "::setFocus";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            if (toolStripContainerMain == null)
            {
                return;
            }

            // Focus stays where it is while a toolbar, the map, the Tools or Status dialog, or a
            // timeout dialog has it. Otherwise it goes to the video panel for a connected pan/tilt
            // device, or to the device manager control.
            if (telvotecAudioToolStrip.Focused ||
                telvotecSpotlightToolStrip.Focused ||
                telvotecToolStripDevice.Focused ||
                telvotecVideoToolStrip.Focused ||
                telvotecPanTiltToolStrip.Focused ||
                telvotecLaserToolStrip.Focused ||
                microphoneToolStrip.Focused ||
                (ToolsDialog != null && ToolsDialog.Visible == true) ||
                (StatusDialog != null && StatusDialog.Visible == true) ||
                (telvotecDeviceNavigatorMap.Focused) ||
                (DeviceCommunicationTimeoutDialogList != null && DeviceCommunicationTimeoutDialogList.Count > 0))
            {
                return;
            }

            // The video panel gets focus only for a connected device whose pan/tilt controller is
            // connected.
            if (SelectedTelvotecDevice != null && SelectedTelvotecDevice.PanTiltControllerConnected &&
                SelectedTelvotecDevice.ConnectionState == ConnectionStateType.Connected)
            {
                if (!videoPanelPanTiltCameraUserControl.Focused)
                {
                    videoPanelPanTiltCameraUserControl.Focus();
                }
            }
            else
            {
                // Focus goes to the device manager only when the manager is itself a Control.
                if (DeviceManager != null && DeviceManager is Control && !((Control)DeviceManager).Focused)
                {
                    ((Control)DeviceManager).Focus();
                }
            }
        }
        #endregion

        #region Layout

        /// <summary>
        /// Suspends the four toolbar panels and then the container; performToolStripContainerLayout
        /// resumes the same five in the same order.
        /// </summary>
        private void suspendToolStripContainerLayout()
        {
            string methodName = "::suspendToolStripContainerLayout";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            if (toolStripContainerMain == null)
            {
                return;
            }
            toolStripContainerMain.TopToolStripPanel.SuspendLayout();
            toolStripContainerMain.LeftToolStripPanel.SuspendLayout();
            toolStripContainerMain.RightToolStripPanel.SuspendLayout();
            toolStripContainerMain.BottomToolStripPanel.SuspendLayout();
            toolStripContainerMain.SuspendLayout();
        }

        /// <summary>
        /// ResumeLayout(false) defers each layout, so the single PerformLayout at the end lays the
        /// container out once.
        /// </summary>
        private void performToolStripContainerLayout()
        {
            string methodName = "::performToolStripContainerLayout";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            if (toolStripContainerMain == null)
            {
                return;
            }
            toolStripContainerMain.TopToolStripPanel.ResumeLayout(false);
            toolStripContainerMain.LeftToolStripPanel.ResumeLayout(false);
            toolStripContainerMain.RightToolStripPanel.ResumeLayout(false);
            toolStripContainerMain.BottomToolStripPanel.ResumeLayout(false);
            toolStripContainerMain.ResumeLayout(false);
            toolStripContainerMain.PerformLayout();
        }

        /// <summary>
        /// Each toolbar stores its current location in its own setting.
        /// </summary>
        private void saveToolStripLocations()
        {
            string methodName = "::saveToolStripLocations";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            // Nothing is saved until initializeToolStrips has placed every toolbar once. This
            // keeps designer positions from replacing the user's saved ones.
            if (toolStripContainerMain == null || !toolstripLocationInitialized)
            {
                return;
            }

            telvotecAudioToolStrip.SaveLocation();
            telvotecLaserToolStrip.SaveLocation();
            telvotecPanTiltToolStrip.SaveLocation();
            telvotecSpotlightToolStrip.SaveLocation();
            telvotecToolStripDevice.SaveLocation();
            telvotecVideoToolStrip.SaveLocation();
            telvotecLaserToolStrip.SaveLocation();
            microphoneToolStrip.SaveLocation();
        }

        /// <summary>
        /// Only changes the settings in memory; nothing here calls Save, so the reset is written
        /// when settings are next saved.
        /// </summary>
        private void resetToolStripLocations()
        {
            string methodName = "::resetToolStripLocations";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            // Writing PointZero marks each toolbar as unplaced. The next initializeToolStrips then
            // falls back to the chained default positions.
            MeldeVo.Properties.Settings.Default.SettingTelvotecPanTiltToolStripLocation = FormBase.PointZero;
            MeldeVo.Properties.Settings.Default.SettingTelvotecVideoToolStripLocation = FormBase.PointZero;
            MeldeVo.Properties.Settings.Default.SettingTelvotecSpotlightToolStripLocation = FormBase.PointZero;
            MeldeVo.Properties.Settings.Default.SettingTelvotecLaserToolStripLocation = FormBase.PointZero;
            MeldeVo.Properties.Settings.Default.SettingTelvotecAudioToolStripLocation = FormBase.PointZero;
            NAudioControls.Properties.Settings.Default.SettingMicrophoneToolStripLocation = FormBase.PointZero;
            CommonControls.Properties.Settings.Default.SettingToolStripDeviceLocation = FormBase.PointZero;
            MeldeVo.Properties.Settings.Default.SettingTelvotecVolumeToolStripLocation = FormBase.PointZero;
            IoDeviceControls.Properties.Settings.Default.SettingIoDeviceToolStripLocation = FormBase.PointZero;
        }

        /// <summary>
        /// Applies a splitter position with two fallbacks when it does not fit the panel minimums;
        /// every exception is caught, so a bad stored value cannot stop the form from loading.
        /// </summary>
        private void setSplitterDistance(int splitterDistance)
        {
            string methodName = "::setSplitterDistance";

            Debugging.TRACE_EVENT(TraceEventType.Critical, traceLevelVerbose,
                className + methodName + ": old splitter distance = " + splitContainerMain.SplitterDistance.ToString() + ", new splitter distance = " +
                splitterDistance.ToString());

            // Computed widths are checked against the panel minimums before SplitterDistance is
            // assigned. SplitContainer throws when a distance would violate Panel1MinSize or
            // Panel2MinSize.
            int newWidthPanel1 = splitterDistance
                - splitContainerMain.Panel1.Padding.Left
                + splitContainerMain.Panel1.Padding.Right;
            // Panel2 gets the client width less the new distance and the splitter. For a client
            // width of 1250, a stored 1100 leaves 1250 - (1100 + 3) = 147, below the minimum of
            // 210, so the fallback below is used.
            int newWidthPanel2 = splitContainerMain.ClientSize.Width
                - (splitterDistance + splitContainerMain.SplitterWidth);

            if ((newWidthPanel1 < splitContainerMain.Panel1MinSize) || (newWidthPanel2 < splitContainerMain.Panel2MinSize))
            {
                // An out-of-range stored distance falls back to 85% of the container width. For a
                // width of 1250 that gives 1062.
                splitterDistance = (int)(splitContainerMain.Width * 0.85);
            }
            try
            {
                splitContainerMain.SplitterDistance = splitterDistance;
            }
            catch (System.Exception ex)
            {
                // Second fallback: give Panel2 exactly its minimum. For example, 1250 - 210 =
                // 1040. If even this throws, the failure is only logged and the current distance
                // stays.
                int newSplitterDistance = splitContainerMain.Width - splitContainerMain.Panel2MinSize;
                Debugging.TRACE_EVENT(TraceEventType.Error, traceLevelError,
                    className + methodName + ": Can't set splitter distance to " + splitterDistance.ToString() + ". Exception: " + ex.ToString() + Environment.NewLine +
                    "Setting splitter distance to " + newSplitterDistance.ToString() + ".");
                try
                {
                    splitContainerMain.SplitterDistance = newSplitterDistance;
                }
                catch (System.Exception ex2)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, traceLevelError,
                        className + methodName + ": Can't set splitter distance to " + newSplitterDistance.ToString() + ". Exception: " + ex2.ToString() + Environment.NewLine +
                        "Failed to set splitter distance.");
                }
            }
        }

        /// <summary>
        /// Double-clicking the splitter fits the left panel to the video control's preferred size.
        /// </summary>
        void splitContainerMain_DoubleClick(object sender, System.EventArgs e)
        {
            string methodName = "::splitContainerMain_DoubleClick";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            // On double-click, the left panel is sized to the video control's preferred size,
            // bounded by the space left after Panel2's minimum, the splitter and Panel1 padding.
            int width = splitContainerMain.ClientSize.Width - (splitContainerMain.Panel2MinSize + splitContainerMain.SplitterWidth
                                + splitContainerMain.Panel1.Padding.Left + splitContainerMain.Panel1.Padding.Right);
            int height = splitContainerMain.Panel1.Height - splitContainerMain.Panel1.Padding.Vertical;
            // The preferred size is asked for within that box; with a client width of 1250,
            // Panel2MinSize 210, splitter width 3 and no padding, the box is 1037 wide.
            Size s = this.videoPanelPanTiltCameraUserControl.GetPreferredSize(new Size(width, height));
            setSplitterDistance(s.Width);
        }

        /// <summary>
        /// Wired to the toolbars' EndDrag events in InitializeComponent; dropping one toolbar saves
        /// the positions of all of them.
        /// </summary>
        void toolStrip_EndDrag(object sender, System.EventArgs e)
        {
            string methodName = "::toolStrip_EndDrag";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            saveToolStripLocations();
        }

        /// <summary>
        /// Keeps the Tools dialog's file list in step with the audio toolbar.
        /// </summary>
        void telvotecAudioToolStrip_AudioFileListChanged(object sender, System.EventArgs e)
        {
            string methodName = "::telvotecAudioToolStrip_AudioFileListChanged";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            if (ToolsDialog != null)
            {
                ToolsDialog.LoadAudioFileList();
            }
        }

        /// <summary>
        /// Opens the audio preset manager modally and, on OK, reloads presets in the Tools dialog
        /// and the toolbar; when the alert tone path changed, stream processing options are
        /// reloaded as well.
        /// </summary>
        void telvotecAudioToolStrip_ModifyAudioPresetList(object sender, System.EventArgs e)
        {
            string methodName = "::telvotecAudioToolStrip_ModifyAudioPresetList";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            try
            {
                hotkeyDisabled = true;
                // Hotkeys are disabled while the preset editor is open, and the finally block
                // clears the flag even when an exception is thrown.
                FormAudioPresetListManager dialog = CreateNewChildForm(typeof(FormAudioPresetListManager)) as FormAudioPresetListManager;
                DialogResult result = dialog.ShowDialog();
                // Read before Dispose, while the dialog still holds the value.
                bool alertChanged = dialog.AlertTonePathModified;
                dialog.Dispose();
                // A cancelled dialog returns here, and the finally block still re-enables hotkeys.
                if (result != DialogResult.OK)
                {
                    return;
                }

                if (ToolsDialog != null)
                {
                    ToolsDialog.LoadAudioPresetList();
                }
                if (telvotecAudioToolStrip != null)
                {
                    telvotecAudioToolStrip.LoadAudioPresets();
                }
                // A changed alert tone path reloads the processing options on the multicaster and
                // on every device audio streamer.
                if (alertChanged)
                {
                    // Without a device manager, only the selected device's streamer is reloaded.
                    if (DeviceManager == null)
                    {
                        if ((SelectedTelvotecDevice != null) && (SelectedTelvotecDevice.HasAudioStreamer))
                        {
                            SelectedTelvotecDevice.AudioStreamer.LoadAudioStreamProcessOptionSettings();
                        }
                    }
                    else
                    {
                        if (DeviceManager is TelvotecRoutingSchemeManager)
                        {
                            (DeviceManager as TelvotecRoutingSchemeManager).AudioMulticaster.LoadAudioStreamProcessOptionSettings();
                        }

                        // Every device with an audio streamer reloads, not only the selected one.
                        foreach (ICommunicationsDevice device in DeviceManager.DeviceList)
                        {
                            ObneVex.Devices.ITelvotecDevice telvotecDevice = device as ObneVex.Devices.ITelvotecDevice;
                            if (telvotecDevice != null)
                            {
                                if (telvotecDevice.HasAudioStreamer)
                                {
                                    telvotecDevice.AudioStreamer.LoadAudioStreamProcessOptionSettings();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, traceLevelError,
                    className + methodName + ": " + ex.ToString());
            }
            finally
            {
                hotkeyDisabled = false;
            }
        }

        /// <summary>
        /// Copies the toolbar's selection into the Tools dialog when one exists.
        /// </summary>
        void telvotecAudioToolStrip_SelectedAudioFileChanged(object sender, System.EventArgs e)
        {
            string methodName = "::telvotecAudioToolStrip_SelectedAudioFileChanged";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            if (ToolsDialog != null)
            {
                ToolsDialog.SelectedAudioFile = telvotecAudioToolStrip.SelectedAudioFile;
            }
        }

        /// <summary>
        /// Playback started from the toolbar takes the same preparation path as any other play
        /// request.
        /// </summary>
        void telvotecAudioToolStrip_PlayAudio(object sender, System.EventArgs e)
        {
            string methodName = "::telvotecAudioToolStrip_PlayAudio";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            HandlePlayAudio(sender, e);
        }

        /// <summary>
        /// Sets up the microphone manager, the global input manager and the device event logger in
        /// that order. Each failure is only logged, leaving the matching field null.
        /// </summary>
        private void initializeInputManagers()
        {
            string methodName = "::initializeInputManagers";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            try
            {
                // Each manager is set up in its own try block, so one failing does not stop the
                // others.
                microphoneManager = MicrophoneDeviceManager.Instance;
                // A null instance is logged and no handlers are attached.
                if (microphoneManager == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, traceLevelWarning,
                        className + methodName + ": Could not create MicrophoneDeviceManager.");
                }
                else
                {
                    eventHandlerMicrophoneManagerMaximumCalculated =
                        new EventHandler<CommonLibrary.MaxSampleEventArgs>(microphoneManager_MaximumCalculated);
                    // Both handlers may run off the UI thread and re-post themselves through
                    // BeginInvoke.
                    microphoneManager.MaximumCalculated += eventHandlerMicrophoneManagerMaximumCalculated;

                    eventHandlerMicrophoneManagerPropertyChanged = new EventHandler(microphoneManager_PropertyChanged);
                    microphoneManager.PropertyChanged += eventHandlerMicrophoneManagerPropertyChanged;
                }
            }
            catch (System.Exception voipManagerException)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, traceLevelWarning,
                    className + methodName + ": Could not create MicrophoneDeviceManager.");
                Debugging.TRACE_EVENT(TraceEventType.Error, traceLevelError,
                    className + methodName + ": " + voipManagerException.Message);
            }

            try
            {
                // The setter stores the instance in the base InputEventManager, which the logger
                // block below reads.
                GlobalInputEventManager = TelvotecGlobalEventManager.Instance as TelvotecGlobalEventManager;
                if (GlobalInputEventManager == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, traceLevelWarning,
                        className + methodName + ": Could not create GlobalInputEventManager.");
                }
                else
                {
                    eventHandlerJoystickButtonsChanged = new PropertyChangedEventHandler(globalInputEventManager_JoystickButtonsChanged);
                    // Joystick button changes are delivered to
                    // globalInputEventManager_JoystickButtonsChanged.
                    GlobalInputEventManager.JoystickButtonsChanged += eventHandlerJoystickButtonsChanged;

                    // The event logger is subscribed to the network manager here only if it
                    // already exists. It is created in the next block, which subscribes again.
                    if (DeviceEventLogger != null)
                    {
                        DeviceEventLogger.SubscribeDeviceEvents((System.ComponentModel.INotifyPropertyChanged)GlobalInputEventManager.NetworkInterfaceManager);
                    }
                }
            }
            catch (System.Exception jeManagerException)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, traceLevelWarning,
                        className + methodName + ": Could not create GlobalInputEventManager.");
                Debugging.TRACE_EVENT(TraceEventType.Error, traceLevelError,
                    className + methodName + ": " + jeManagerException.Message);
            }

            try
            {
                // The logger subscribes through the base InputEventManager, and so depends on the
                // global input manager set just above.
                DeviceEventLogger = TelvotecEventLogger.Instance as CommonLibrary.Utilities.IDeviceEventLogger;
                if (DeviceEventLogger == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, traceLevelWarning,
                        className + methodName + ": Could not create deviceEventLogger.");
                }
                else
                {
                    // When the base manager is missing or not an InputEventManager, the as-cast
                    // gives null, the property access throws, and the catch below logs it.
                    DeviceEventLogger.SubscribeDeviceEvents((System.ComponentModel.INotifyPropertyChanged)(InputEventManager as CommonLibrary.Utilities.InputEventManager).NetworkInterfaceManager);
                }
            }
            catch (System.Exception booEventLoggerException)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, traceLevelWarning,
                        className + methodName + ": Could not create DeviceEventLogger.");
                Debugging.TRACE_EVENT(TraceEventType.Error, traceLevelError,
                    className + methodName + ": " + booEventLoggerException.Message);
            }
        }

        /// <summary>
        /// Looks a hotkey up among the audio presets, then the alert preset, then the microphone
        /// preset; the first match toggles playback on the selected streamer and ends the search.
        /// </summary>
        private void handleHotkey(string hotkey)
        {
            string methodName = "::handleHotkey";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            // Hotkeys act only on a connected selected streamer, and never while the preset dialog
            // is open or before the form is created.
            if ((SelectedAudioStreamer == null) || (SelectedAudioStreamer.ConnectionState != ConnectionStateType.Connected))
            {
                return;
            }

            // hotkeyDisabled is honoured only once the audio toolbar exists.
            if ((telvotecAudioToolStrip != null) && hotkeyDisabled)
            {
                return;
            }
            if (!Created)
            {
                return;
            }

            // The first preset whose hotkey matches wins. A matching key toggles: it starts
            // playback when the stream is stopped and stops it otherwise.
            foreach (AudioStreamerLibrary.AudioIo.AudioPresetType audioPreset in AppDataManager.AudioPresets)
            {
                // Hotkey text is compared with ==, so the match is exact and case-sensitive: "A"
                // does not match "a".
                if (audioPreset.Hotkey == hotkey)
                {
                    if (SelectedAudioStreamer.AudioStreamState == AudioStateType.Stopped)
                    {
                        // Starting from a hotkey switches to Multicast routing and runs the play
                        // preparation (power and notifier) before playback begins.
                        RoutingScheme = RoutingSchemeType.Multicast;
                        // The event text records the trigger as "HotKey" plus the delimiter plus
                        // the key, for the event log.
                        HandlePlayAudio(Application.ProductName, new CommonControls.Components.TextEventArgs("HotKey" + EventLoggerDelimiter.ToString() + hotkey));
                        // HandlePlayAudio runs before Play, so power and mute changes are made
                        // before audio starts.
                        SelectedAudioStreamer.Play(audioPreset);
                    }
                    else
                    {
                        // Any state other than Stopped counts as playing and is stopped.
                        SelectedAudioStreamer.Stop();
                    }
                    return;
                }
            }

            // Checked only when no audio preset matched.
            if (hotkey == AppDataManager.AlertPreset.Hotkey)
            {
                if (SelectedAudioStreamer.AudioStreamState == AudioStateType.Stopped)
                {
                    RoutingScheme = RoutingSchemeType.Multicast;
                    HandlePlayAudio(Application.ProductName, new CommonControls.Components.TextEventArgs("HotKey" + EventLoggerDelimiter.ToString() + hotkey));
                    SelectedAudioStreamer.PlayAlertTone();
                }
                else
                {
                    SelectedAudioStreamer.Stop();
                }

                return;
            }

            // Last candidate; a key that matches nothing does nothing.
            if (hotkey == AppDataManager.MicrophonePreset.Hotkey)
            {
                if (SelectedAudioStreamer.AudioStreamState == AudioStateType.Stopped)
                {
                    RoutingScheme = RoutingSchemeType.Multicast;
                    HandlePlayAudio(Application.ProductName, new CommonControls.Components.TextEventArgs("HotKey" + EventLoggerDelimiter.ToString() + hotkey));
                    SelectedAudioStreamer.PlayMicrophone();
                }
                else
                {
                    SelectedAudioStreamer.Stop();
                }
                return;
            }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Updates the meter from the microphone's latest sample range, but only while no stream is
        /// playing.
        /// </summary>
        private void microphoneManager_MaximumCalculated(object sender, CommonLibrary.MaxSampleEventArgs e)
        {
            string methodName = "::microphoneManager_MaximumCalculated";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            // Microphone events arrive off the UI thread and are re-posted through BeginInvoke.
            // BeginInvoke fails when the window handle is gone, so that error is only logged.
            if (InvokeRequired)
            {
                try
                {
                    // Re-posted with the same delegate, so the next call runs on the UI thread and
                    // takes the else branch.
                    BeginInvoke(eventHandlerMicrophoneManagerMaximumCalculated, sender, e);
                }
                catch (System.Exception beginInvokeException)
                {
                    string exceptionString = ": BeginInvoke Exception: " + beginInvokeException.ToString();
                    Debugging.TRACE_EVENT(TraceEventType.Error, traceLevelError,
                        className + methodName + exceptionString);
                }
            }
            else
            {
                try
                {
                    AudioStreamerLibrary.Devices.IAudioStreamerDevice audioStreamer = SelectedAudioStreamer;
                    // During stream playback the meter shows the stream level, so microphone peaks
                    // are ignored.
                    if (audioStreamer != null && audioStreamer.AudioStreamState != AudioStateType.Stopped)
                    {
                        return;
                    }

                    if (microphoneManager == null || microphoneManager.MicrophoneAcquired == null)
                    {
                        lastPeak = 0;
                        // A released microphone hides the meter, and the value is set to 0 below.
                        hideAudioLevelProgressBar();
                    }
                    else
                    {
                        // The peak is the larger magnitude of the max and min samples. For
                        // example, max 0.2 and min -0.6 give 0.6, which the bar shows as 60.
                        lastPeak = Math.Max(e.MaxSample, Math.Abs(e.MinSample));
                    }
                    // The bar is still null if the event arrives before initializeProperties.
                    if (toolStripProgressBarAudioLevel != null)
                    {
                        toolStripProgressBarAudioLevel.Value = (int)(lastPeak * 100);
                    }
                }
                catch (System.Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, traceLevelError,
                        className + methodName + ": " + ex.ToString());
                }
            }
        }

        /// <summary>
        /// When the microphone changes and no stream plays, a released microphone zeroes the meter;
        /// unlike the sample handler, this one does not hide it.
        /// </summary>
        private void microphoneManager_PropertyChanged(object sender, EventArgs e)
        {
            string methodName = "::microphoneManager_PropertyChanged";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            if (InvokeRequired)
            {
                try
                {
                    BeginInvoke(eventHandlerMicrophoneManagerPropertyChanged, sender, e);
                }
                catch (System.Exception beginInvokeException)
                {
                    string exceptionString = ": BeginInvoke Exception: " + beginInvokeException.ToString();
                    Debugging.TRACE_EVENT(TraceEventType.Error, traceLevelError,
                        className + methodName + exceptionString);
                }
            }
            else
            {
                try
                {
                    AudioStreamerLibrary.Devices.IAudioStreamerDevice audioStreamer = SelectedAudioStreamer;
                    if (audioStreamer != null && audioStreamer.AudioStreamState != AudioStateType.Stopped)
                    {
                        return;
                    }

                    if (microphoneManager == null || microphoneManager.MicrophoneAcquired == null)
                    {
                        lastPeak = 0;
                        toolStripProgressBarAudioLevel.Value = (int)(lastPeak * 100);
                    }
                }
                catch (System.Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, traceLevelError,
                        className + methodName + ": " + ex.ToString());
                }
            }
        }
        /// <summary>
        /// Maps the right-hand tab to a routing scheme. Leaving Groups in TelvotecGroup for Tree
        /// stores TelvotecGroup and switches to TelvotecIndividual; returning to Groups restores
        /// TelvotecGroup.
        /// </summary>
        private void tabControlRhs_SelectedIndexChanged(object sender, EventArgs e)
        {
            string methodName = "::tabControlRhs_SelectedIndexChanged";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            // When leaving the Groups tab, the group-style scheme in use is remembered so it can
            // be restored on return. The individual scheme is never stored here.
            if (lastTabControlRhs == tabPageGroups)
            {
                if (RoutingScheme != RoutingSchemeType.TelvotecIndividual)
                {
                    lastRoutingScheme = RoutingScheme;
                }
            }

            lastTabControlRhs = tabControlRhs.SelectedTab;

            // The thumbnail and tree tabs always select individual routing.
            if (lastTabControlRhs == tabPageThumbnails || lastTabControlRhs == tabPageTree)
            {
                RoutingScheme = RoutingSchemeType.TelvotecIndividual;
            }
            else if (lastTabControlRhs == tabPageGroups)
            {
                // On returning to Groups with no remembered group scheme, Multicast is used unless
                // TelvotecGroup is already active.
                if (lastRoutingScheme == RoutingSchemeType.TelvotecIndividual)
                {
                    if (RoutingScheme != RoutingSchemeType.TelvotecGroup)
                    {
                        RoutingScheme = RoutingSchemeType.Multicast;
                    }
                }
                else
                {
                    RoutingScheme = lastRoutingScheme;
                }
            }
        }

        /// <summary>
        /// Tracks alarm switches 1 and 2 on mass-notification devices and keeps one non-modal alarm
        /// dialog in step with them.
        /// </summary>
        private void deviceManager_DevicePropertyChanged(object sender, DevicePropertyChangedEventArgs e)
        {
            string methodName = "::deviceManager_DevicePropertyChanged";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            if (InvokeRequired)
            {
                try
                {
                    // Re-posted to the UI thread with the stored delegate; the return keeps this
                    // call from running the body on the wrong thread.
                    BeginInvoke(eventHandlerDevicePropertyChanged, sender, e);
                }
                catch (System.Exception beginInvokeException)
                {
                    string exceptionString = ": BeginInvoke Exception: " + beginInvokeException.ToString();
                    Debugging.TRACE_EVENT(TraceEventType.Error, traceLevelError,
                        className + methodName + exceptionString);
                }
                return;
            }

            // Nothing is processed once the form is closing or disposed, because the alarm dialog
            // could otherwise reopen on a dying form.
            if (IsDisposed || (IsFormClosing == true))
            {
                return;
            }

            // The device index must be in range before the device list is indexed. Only status,
            // connection and startup changes affect alarms.
            if (e == null || e.DeviceIndex < 0 || DeviceManager == null || e.DeviceIndex > DeviceManager.DeviceCount)
            {
                return;
            }

            if (e.PropertyName != "StatusDetails" &&
                e.PropertyName != "ConnectionState" &&
                e.PropertyName != "StartupComplete")
            {
                return;
            }

            ITelvotecMnsDevice telvotecMnsDevice;
            // The device at DeviceIndex is cast with as; other device types end the handler.
            telvotecMnsDevice = DeviceManager.DeviceList[e.DeviceIndex] as ITelvotecMnsDevice;
            if (telvotecMnsDevice == null || !telvotecMnsDevice.HasMassNotifier)
            {
                //This is not an MNS capable TELVOTEC.
                return;
            }

            // Alarms are keyed by device name, or by remote endpoint when no name is set. Each
            // list holds a key at most once.
            string endPoint = telvotecMnsDevice.DeviceName;
            if (string.IsNullOrEmpty(endPoint))
            {
                endPoint = telvotecMnsDevice.RemoteEndPoint.ToString();
            }

            //Check alarm switch 1
            if (alarmSwitch1Active.Contains(endPoint))
            {
                //This switch is already known to be active.  See if we've got
                // a reason to remove the active indication.
                if (telvotecMnsDevice.MassNotifier.NotConnected ||
                    !telvotecMnsDevice.MassNotifier.StatusDetails.DioAlerts.AlarmSwitch1Active ||
                    !telvotecMnsDevice.MassNotifier.RemotePlaybackActive)
                {
                    // A key is added only when the notifier is connected, the switch is active and
                    // remote playback is active, and it is removed as soon as any of the three
                    // fails.
                    alarmSwitch1Active.Remove(endPoint);
                }
            }
            else
            {
                //Check if this switch is active.
                if (!telvotecMnsDevice.MassNotifier.NotConnected &&
                    telvotecMnsDevice.MassNotifier.StatusDetails.DioAlerts.AlarmSwitch1Active &&
                    telvotecMnsDevice.MassNotifier.RemotePlaybackActive)
                {
                    alarmSwitch1Active.Add(endPoint);
                }
            }

            //Check alarm switch 2
            if (alarmSwitch2Active.Contains(endPoint))
            {
                //This switch is already known to be active.  See if we've got
                // a reason to remove the active indication.
                if (telvotecMnsDevice.MassNotifier.NotConnected ||
                    !telvotecMnsDevice.MassNotifier.StatusDetails.DioAlerts.AlarmSwitch2Active ||
                    !telvotecMnsDevice.MassNotifier.RemotePlaybackActive)
                {
                    alarmSwitch2Active.Remove(endPoint);
                }
            }
            else
            {
                //Check if this switch is active.
                if (!telvotecMnsDevice.MassNotifier.NotConnected &&
                    telvotecMnsDevice.MassNotifier.StatusDetails.DioAlerts.AlarmSwitch2Active &&
                    telvotecMnsDevice.MassNotifier.RemotePlaybackActive)
                {
                    alarmSwitch2Active.Add(endPoint);
                }
            }

            // The dialog lists every active switch on every device. It is created once and
            // afterwards only updated and raised when the text changes.
            if (alarmSwitch1Active.Count > 0 || alarmSwitch2Active.Count > 0)
            {
                if ((alarmDialog == null) || (alarmDialog.IsDisposed))
                {
                    string text = string.Empty;

                    // The message has one line per active switch, switch 1 entries first, so a
                    // device with both switches active appears twice.
                    foreach (string endpoint in alarmSwitch1Active)
                    {
                        text += endpoint + " alarm 1 active" + Environment.NewLine;
                    }

                    foreach (string endpoint in alarmSwitch2Active)
                    {
                        text += endpoint + " alarm 2 active" + Environment.NewLine;
                    }

                    alarmDialog = new AlarmDialog(text, "Alarm Active");
                    // Placed the same way as the other child forms.
                    SetChildFormStartPosition(alarmDialog);
                    alarmDialog.FormClosed += eventHandlerAlarmDialogFormClosed;
                    // The main form's native controls are disabled while the alarm dialog is open.
                    // Both the close path and closeAlarmDialog enable them again.
                    SetNativeEnabled(false);
                    // Show is non-modal, so device events keep being processed while the dialog is
                    // open.
                    alarmDialog.Show();
                }
                else
                {
                    string text = string.Empty;

                    foreach (string endpoint in alarmSwitch1Active)
                    {
                        text += endpoint + " alarm 1 active" + Environment.NewLine;
                    }

                    foreach (string endpoint in alarmSwitch2Active)
                    {
                        text += endpoint + " alarm 2 active" + Environment.NewLine;
                    }

                    if (alarmDialog != null && alarmDialog.Message != text)
                    {
                        // The dialog is brought to the front only when its text actually changes.
                        alarmDialog.Message = text;
                        alarmDialog.BringToFront();
                    }
                }
            }
            else
            {
                // With no active switch left, the dialog is closed without stopping anything.
                closeAlarmDialog();
            }
        }

        /// <summary>
        /// Runs when the alarm dialog closes: it re-enables controls, releases the dialog and, for
        /// an Abort result, stops every notifier that currently reports an active alarm switch.
        /// </summary>
        private void alarmDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            string methodName = "::alarmDialog_FormClosed";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            SetNativeEnabled(true);

            // Cancel is used when the dialog reference is already gone.
            DialogResult result = DialogResult.Cancel;
            // DialogResult is read before closeAlarmDialog disposes the dialog.
            if (alarmDialog != null)
            {
                result = alarmDialog.DialogResult;
                closeAlarmDialog();
            }
            // Abort (which the dialog reports however it is closed) stops playback.
            if (result != DialogResult.Abort)
            {
                return;
            }

            // The current status of every device is read again, not the keys stored in the alarm
            // lists.
            for (int i = 0; i < DeviceManager.DeviceCount; i++)
            {
                ITelvotecMnsDevice telvotecMnsDevice = DeviceManager.DeviceList[i] as ITelvotecMnsDevice;
                if (telvotecMnsDevice == null || !telvotecMnsDevice.HasMassNotifier)
                {
                    continue;
                }

                //Check if this switch is active.
                if (telvotecMnsDevice.MassNotifier.StatusDetails.DioAlerts.AlarmSwitch1Active ||
                    telvotecMnsDevice.MassNotifier.StatusDetails.DioAlerts.AlarmSwitch2Active)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Critical, traceLevelInformation,
                        className + methodName + ": Stopping alarm playback for " + telvotecMnsDevice.DeviceName);
                    telvotecMnsDevice.MassNotifier.Stop();
                }
            }
        }

        /// <summary>
        /// Stops video on any video panel error; nothing here restarts it.
        /// </summary>
        private void videoPanelPanTiltCameraUserControl_OnError(object sender, EventArgs e)
        {
            string methodName = "::videoPanelPanTiltCameraUserControl_OnError";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            videoPanelPanTiltCameraUserControl.Stop();
        }

        /// <summary>
        /// Turns a joystick button press into a hotkey string. Off the UI thread it re-posts itself
        /// and returns.
        /// </summary>
        private void globalInputEventManager_JoystickButtonsChanged(object sender, PropertyChangedEventArgs e)
        {
            string methodName = "::globalInputEventManager_JoystickButtonsChanged";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            if (InvokeRequired)
            {
                try
                {
                    BeginInvoke(eventHandlerJoystickButtonsChanged, sender, e);
                }
                catch (System.Exception beginInvokeException)
                {
                    string exceptionString = ": BeginInvoke Exception: " + beginInvokeException.ToString();
                    Debugging.TRACE_EVENT(TraceEventType.Error, traceLevelError,
                        className + methodName + exceptionString);
                }
                return;
            }

            if (e == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(e.PropertyName))
            {
                return;
            }

            int index = -1;
            // The property name carries the zero-based button index as text. Names that do not
            // parse are ignored.
            if (!int.TryParse(e.PropertyName, out index))
            {
                return;
            }

            // Button states are read when the handler runs, not taken from the event, so a button
            // already released by then is ignored.
            byte[] buttons = GlobalInputEventManager.CurrentJoystickState.GetButtons();
            if (index < 0 || index >= buttons.Length)
            {
                return;
            }

            // Only a pressed button fires. Button n maps to hotkey "button n+1", so index 3
            // becomes "button 4".
            if (buttons[index] == 0)
            {
                return;
            }

            handleHotkey("button " + (index + 1).ToString());
        }

        /// <summary>
        /// True for a laser or a spotlight reporting IsLaser; false when nothing is selected.
        /// </summary>
        private bool selectedTelvotecHasLaser()
        {
            string methodName = "::selectedTelvotecHasLaser";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            if (SelectedTelvotecDevice == null)
            {
                return false;
            }

            // A spotlight reporting IsLaser counts as a laser for showing the laser toolbar.
            if (SelectedTelvotecDevice.HasLaser)
            {
                return true;
            }
            if (SelectedTelvotecDevice.HasSpotlight)
            {
                if (SelectedTelvotecDevice.Spotlight.IsLaser)
                {
                    return true;
                }
            }
            return false;
        }

        private void tabControlLhs_SelectedIndexChanged(object sender, EventArgs e)
        {
            string methodName = "::tabControlLhs_SelectedIndexChanged";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            // Video stops while the map tab is shown and resumes when the video tab returns, if
            // the streamer is connected.
            if (tabControlLhs.SelectedTab == tabPageMap)
            {
                if (videoPanelPanTiltCameraUserControl.IsPlaying == true)
                {
                    videoPanelPanTiltCameraUserControl.Stop();
                }
            }
            else if (tabControlLhs.SelectedTab == tabPageVideo)
            {
                // Video restarts only for a device with a connected video streamer when the panel
                // is not already playing.
                if ((SelectedTelvotecDevice != null) && (SelectedTelvotecDevice.HasVideoStreamer) &&
                    (SelectedTelvotecDevice.VideoStreamerConnected) && (false == videoPanelPanTiltCameraUserControl.IsPlaying))
                {
                    videoPanelPanTiltCameraUserControl.Play();
                }
            }
        }
        #endregion

        /// <summary>
        /// Rebuilds the toolbar layout from saved locations: it aligns heights, applies visibility
        /// settings, fills in default positions for unplaced strips, groups visible strips into
        /// rows, then removes and re-adds them in row order.
        /// </summary>
        private void initializeToolStrips()
        {
            string methodName = "::initializeToolStrips";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, traceLevelVerbose, className + methodName);

            // All strips are given the pan/tilt strip's height as their minimum height, so
            // toolbars on one row line up.
            int toolStripHeight = telvotecPanTiltToolStrip.Height;

            // Paired with the performToolStripContainerLayout call at the end, which resumes and
            // lays out once.
            suspendToolStripContainerLayout();

            // Only the height changes; each strip keeps its own minimum width.
            telvotecPanTiltToolStrip.MinimumSize = new Size(telvotecPanTiltToolStrip.MinimumSize.Width,
                toolStripHeight);
            telvotecVideoToolStrip.MinimumSize = new Size(telvotecVideoToolStrip.MinimumSize.Width,
                toolStripHeight);
            telvotecSpotlightToolStrip.MinimumSize = new Size(telvotecSpotlightToolStrip.MinimumSize.Width,
                toolStripHeight);
            telvotecLaserToolStrip.MinimumSize = new Size(telvotecLaserToolStrip.MinimumSize.Width,
                toolStripHeight);
            telvotecAudioToolStrip.MinimumSize = new Size(telvotecAudioToolStrip.MinimumSize.Width,
                toolStripHeight);
            microphoneToolStrip.MinimumSize = new Size(microphoneToolStrip.MinimumSize.Width,
                toolStripHeight);

            // Visibility comes from the settings alone; HandleSelectedDeviceChanged can later
            // change the laser strip's visibility.
            bool telvotecPanTiltToolStripVisible = MeldeVo.Properties.Settings.Default.SettingTelvotecPanTiltToolStripVisible;
            bool telvotecVideoToolStripVisible = MeldeVo.Properties.Settings.Default.SettingTelvotecVideoToolStripVisible;
            bool telvotecSpotlightToolStripVisible = MeldeVo.Properties.Settings.Default.SettingTelvotecSpotlightToolStripVisible;
            bool telvotecLaserToolStripVisible = MeldeVo.Properties.Settings.Default.SettingTelvotecLaserToolStripVisible;
            bool telvotecAudioToolStripVisible = MeldeVo.Properties.Settings.Default.SettingTelvotecAudioToolStripVisible;
            bool microphoneToolStripVisible = NAudioControls.Properties.Settings.Default.SettingMicrophoneToolStripVisible;
            bool telvotecToolStripDeviceVisible = CommonControls.Properties.Settings.Default.SettingToolStripDeviceVisible;
            telvotecPanTiltToolStrip.Visible = telvotecPanTiltToolStripVisible;
            telvotecVideoToolStrip.Visible = telvotecVideoToolStripVisible;
            telvotecSpotlightToolStrip.Visible = telvotecSpotlightToolStripVisible;
            telvotecLaserToolStrip.Visible = telvotecLaserToolStripVisible;
            telvotecAudioToolStrip.Visible = telvotecAudioToolStripVisible;
            microphoneToolStrip.Visible = microphoneToolStripVisible;
            telvotecToolStripDevice.Visible = telvotecToolStripDeviceVisible;

            Point locationTelvotecToolStripDevice = CommonControls.Properties.Settings.Default.SettingToolStripDeviceLocation;
            // A stored location of PointZero means "never placed" (resetToolStripLocations writes
            // it). In that case a default position is worked out by chaining off the neighbouring
            // toolbar.
            if (locationTelvotecToolStripDevice == FormBase.PointZero)
            {
                // Default for the device toolbar, first on the top row.
                locationTelvotecToolStripDevice = new Point(3, 0);
            }

            Point locationTelvotecPanTiltToolStrip = MeldeVo.Properties.Settings.Default.SettingTelvotecPanTiltToolStripLocation;
            if (locationTelvotecPanTiltToolStrip == FormBase.PointZero)
            {
                // Each default sits directly right of the previous toolbar on the same row. With
                // the device strip at (3,0) and 132 wide, pan/tilt defaults to (135,0).
                locationTelvotecPanTiltToolStrip = new Point((locationTelvotecToolStripDevice.X + telvotecToolStripDevice.Bounds.Width), locationTelvotecToolStripDevice.Y);
            }

            Point locationTelvotecSpotlightToolStrip = MeldeVo.Properties.Settings.Default.SettingTelvotecSpotlightToolStripLocation;
            if (locationTelvotecSpotlightToolStrip == FormBase.PointZero)
            {
                // Chained default: with pan/tilt at (135,0) and its designer width of 322, the
                // spotlight strip defaults to (457,0).
                locationTelvotecSpotlightToolStrip = new Point((locationTelvotecPanTiltToolStrip.X + telvotecPanTiltToolStrip.Bounds.Width), locationTelvotecPanTiltToolStrip.Y);
            }

            Point locationTelvotecLaserToolStrip = MeldeVo.Properties.Settings.Default.SettingTelvotecLaserToolStripLocation;
            if (locationTelvotecLaserToolStrip == FormBase.PointZero)
            {
                // Continuing the chain with the spotlight's designer width of 681, the laser strip
                // defaults to (1138,0).
                locationTelvotecLaserToolStrip = new Point((locationTelvotecSpotlightToolStrip.X + telvotecSpotlightToolStrip.Bounds.Width), locationTelvotecSpotlightToolStrip.Y);
            }

            Point locationTelvotecVideoToolStrip = MeldeVo.Properties.Settings.Default.SettingTelvotecVideoToolStripLocation;
            if (locationTelvotecVideoToolStrip == FormBase.PointZero)
            {
                // The second default row starts at Y 32, just below the top-row toolbars, which
                // are 28 to 32 high.
                locationTelvotecVideoToolStrip = new Point(3, 32);
            }

            Point locationTelvotecAudioToolStrip = MeldeVo.Properties.Settings.Default.SettingTelvotecAudioToolStripLocation;
            if (locationTelvotecAudioToolStrip == FormBase.PointZero)
            {
                // With the video strip at (3,32) and 283 wide, the audio strip defaults to
                // (286,32).
                locationTelvotecAudioToolStrip = new Point((locationTelvotecVideoToolStrip.X + telvotecVideoToolStrip.Bounds.Width), locationTelvotecVideoToolStrip.Y);
            }

            Point locationMicrophoneToolStrip = NAudioControls.Properties.Settings.Default.SettingMicrophoneToolStripLocation;
            if (locationMicrophoneToolStrip == FormBase.PointZero)
            {
                // With the audio strip 670 wide, the microphone strip defaults to (956,32).
                locationMicrophoneToolStrip = new Point((locationTelvotecAudioToolStrip.X + telvotecAudioToolStrip.Bounds.Width), locationTelvotecAudioToolStrip.Y);
            }

            // Only visible strips take part in the row grouping and re-adding below.
            List<Point> locations = new List<Point>();
            if (telvotecToolStripDeviceVisible)
            {
                locations.Add(locationTelvotecToolStripDevice);
            }
            if (telvotecPanTiltToolStripVisible)
            {
                locations.Add(locationTelvotecPanTiltToolStrip);
            }
            if (telvotecSpotlightToolStripVisible)
            {
                locations.Add(locationTelvotecSpotlightToolStrip);
            }
            if (telvotecLaserToolStripVisible)
            {
                locations.Add(locationTelvotecLaserToolStrip);
            }
            if (telvotecVideoToolStripVisible)
            {
                locations.Add(locationTelvotecVideoToolStrip);
            }
            if (telvotecAudioToolStripVisible)
            {
                locations.Add(locationTelvotecAudioToolStrip);
            }
            if (microphoneToolStripVisible)
            {
                locations.Add(locationMicrophoneToolStrip);
            }

            List<List<Point>> rows = new List<List<Point>>();
            // There is always at least one row, even when no toolbar is visible, so the placement
            // loop below still runs safely over an empty row.
            rows.Add(new List<Point>());

            if (locations.Count > 0)
            {
                // Toolbars are grouped into rows by their Y coordinate: sort by Y first, then
                // start a new row each time Y changes. For example, points (3,0), (325,0) and
                // (3,32) give two rows: [(3,0), (325,0)] and [(3,32)].
                locations.Sort(
                    delegate(Point p1, Point p2)
                    {
                        return p1.Y.CompareTo(p2.Y);
                    }
                );

                // Index of the row being filled; it rises each time Y changes.
                int rowIndex = 0;
                int i = 0;
                // The first row is seeded with the Y of the smallest location. This is only valid
                // because the Count > 0 check above keeps locations[0] from being read on an empty
                // list.
                int currentY = locations[0].Y;
                // The list is sorted by Y, so equal Y values are adjacent and each row is filled
                // in one run.
                for (i = 0; i < locations.Count; i++)
                {
                    if (currentY != locations[i].Y)
                    {
                        rows.Add(new List<Point>());
                        currentY = locations[i].Y;
                        rowIndex++;
                    }

                    rows[rowIndex].Add(locations[i]);
                }

                // Within each row, sorting by X makes the toolbars get added left to right. A
                // ToolStripPanel places each control it receives after the ones already in that
                // row, so the order of adding matters as much as Location does.
                foreach (List<Point> row in rows)
                {
                    row.Sort(
                        delegate(Point p1, Point p2)
                        {
                            return p1.X.CompareTo(p2.X);
                        }
                    );
                }
            }

            //
            // Remove the toolbars from the toolstrip panels
            //
            System.Windows.Forms.ToolStripPanel parentPanelMicrophone;
            // Every toolbar is pulled out of its current panel before being re-added in sorted
            // order. A toolbar that is not in any panel falls back to the top panel.
            parentPanelMicrophone = getToolStripPanel(microphoneToolStrip);
            // A strip already in a panel is removed now and re-added to that same panel later; a
            // strip in no panel will be added to the top panel.
            if (parentPanelMicrophone == null)
            {
                parentPanelMicrophone = toolStripContainerMain.TopToolStripPanel;
            }
            else
            {
                parentPanelMicrophone.Controls.Remove(microphoneToolStrip);
            }

            System.Windows.Forms.ToolStripPanel parentPanelAudio = getToolStripPanel(telvotecAudioToolStrip);
            if (parentPanelAudio == null)
            {
                parentPanelAudio = toolStripContainerMain.TopToolStripPanel;
            }
            else
            {
                parentPanelAudio.Controls.Remove(telvotecAudioToolStrip);
            }

            System.Windows.Forms.ToolStripPanel parentPanelVideo = getToolStripPanel(telvotecVideoToolStrip);
            if (parentPanelVideo == null)
            {
                parentPanelVideo = toolStripContainerMain.TopToolStripPanel;
            }
            else
            {
                parentPanelVideo.Controls.Remove(telvotecVideoToolStrip);
            }

            System.Windows.Forms.ToolStripPanel parentPanelLaser = getToolStripPanel(telvotecLaserToolStrip);
            if (parentPanelLaser == null)
            {
                parentPanelLaser = toolStripContainerMain.TopToolStripPanel;
            }
            else
            {
                parentPanelLaser.Controls.Remove(telvotecLaserToolStrip);
            }

            System.Windows.Forms.ToolStripPanel parentPanelSpotlight = getToolStripPanel(telvotecSpotlightToolStrip);
            if (parentPanelSpotlight == null)
            {
                parentPanelSpotlight = toolStripContainerMain.TopToolStripPanel;
            }
            else
            {
                parentPanelSpotlight.Controls.Remove(telvotecSpotlightToolStrip);
            }

            System.Windows.Forms.ToolStripPanel parentPanelPanTilt = getToolStripPanel(telvotecPanTiltToolStrip);
            if (parentPanelPanTilt == null)
            {
                parentPanelPanTilt = toolStripContainerMain.TopToolStripPanel;
            }
            else
            {
                parentPanelPanTilt.Controls.Remove(telvotecPanTiltToolStrip);
            }

            System.Windows.Forms.ToolStripPanel parentPanelDevice = getToolStripPanel(telvotecToolStripDevice);
            if (parentPanelDevice == null)
            {
                parentPanelDevice = toolStripContainerMain.TopToolStripPanel;
            }
            else
            {
                parentPanelDevice.Controls.Remove(telvotecToolStripDevice);
            }

            // Strips are added row by row and, within a row, left to right.
            foreach (List<Point> row in rows)
            {
                foreach (Point point in row)
                {
                    // Each point is matched back to its toolbar by value. If two toolbars share
                    // the same saved location, the first branch wins and the other toolbar is
                    // never re-added to its panel.
                    if (point == locationTelvotecToolStripDevice)
                    {
                        // Location is set both before and after Controls.Add. Adding a strip to a
                        // ToolStripPanel can move it, so the second assignment restores the
                        // intended position.
                        telvotecToolStripDevice.Location = locationTelvotecToolStripDevice;
                        // A hidden strip is positioned but not added back to any panel.
                        if (telvotecToolStripDeviceVisible)
                        {
                            parentPanelDevice.Controls.Add(telvotecToolStripDevice);
                        }
                        telvotecToolStripDevice.Location = locationTelvotecToolStripDevice;
                    }
                    else
                    if (point == locationTelvotecPanTiltToolStrip)
                    {
                        telvotecPanTiltToolStrip.Location = locationTelvotecPanTiltToolStrip;
                        if (telvotecPanTiltToolStripVisible)
                        {
                            parentPanelPanTilt.Controls.Add(telvotecPanTiltToolStrip);
                        }
                        telvotecPanTiltToolStrip.Location = locationTelvotecPanTiltToolStrip;
                    }
                    else
                    if (point == locationTelvotecSpotlightToolStrip)
                    {
                        telvotecSpotlightToolStrip.Location = locationTelvotecSpotlightToolStrip;
                        if (telvotecSpotlightToolStripVisible)
                        {
                            parentPanelSpotlight.Controls.Add(telvotecSpotlightToolStrip);
                        }
                        telvotecSpotlightToolStrip.Location = locationTelvotecSpotlightToolStrip;
                    }
                    else
                    if (point == locationTelvotecLaserToolStrip)
                    {
                        telvotecLaserToolStrip.Location = locationTelvotecLaserToolStrip;
                        if (telvotecLaserToolStripVisible)
                        {
                            parentPanelLaser.Controls.Add(telvotecLaserToolStrip);
                        }
                        telvotecLaserToolStrip.Location = locationTelvotecLaserToolStrip;
                    }
                    else
                    if (point == locationTelvotecAudioToolStrip)
                    {
                        telvotecAudioToolStrip.Location = locationTelvotecAudioToolStrip;
                        if (telvotecAudioToolStripVisible)
                        {
                            parentPanelAudio.Controls.Add(telvotecAudioToolStrip);
                        }
                        telvotecAudioToolStrip.Location = locationTelvotecAudioToolStrip;
                    }
                    else
                    if (point == locationTelvotecVideoToolStrip)
                    {
                        telvotecVideoToolStrip.Location = locationTelvotecVideoToolStrip;
                        if (telvotecVideoToolStripVisible)
                        {
                            parentPanelVideo.Controls.Add(telvotecVideoToolStrip);
                        }
                        telvotecVideoToolStrip.Location = locationTelvotecVideoToolStrip;
                    }
                    else
                    if (point == locationMicrophoneToolStrip)
                    {
                        microphoneToolStrip.Location = locationMicrophoneToolStrip;
                        if (microphoneToolStripVisible)
                        {
                            parentPanelMicrophone.Controls.Add(microphoneToolStrip);
                        }
                        microphoneToolStrip.Location = locationMicrophoneToolStrip;
                    }
                }
            }

            // Resumes the five layouts suspended at the start and lays the container out once.
            performToolStripContainerLayout();
            // After this flag is set, saveToolStripLocations is allowed to persist positions.
            // Without it, the half-built layout seen during startup would overwrite the stored
            // locations.
            toolstripLocationInitialized = true;
        }
        #region Component Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The components container is disposed only when disposing is true.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // dispose() runs after base.Dispose whether disposing is true or false.
            base.Dispose(disposing);
            // The form's own cleanup runs after the base dispose and detaches handlers from the
            // shared managers.
            dispose();
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GalteRexFormMain));
            this.toolStripContainerMain = new System.Windows.Forms.ToolStripContainer();
            this.splitContainerMain = new System.Windows.Forms.SplitContainer();
            this.tabControlLhs = new System.Windows.Forms.TabControl();
            this.tabPageVideo = new System.Windows.Forms.TabPage();
            this.videoPanelPanTiltCameraUserControl = new VideoStreamerControls.Onvif.UserControls.VideoStreamerUserControlPanelCameraPanTilt();
            this.tabPageMap = new System.Windows.Forms.TabPage();
            this.telvotecDeviceNavigatorMap = new MeldeVo.UserControls.TelvotecDeviceNavigatorMap();
            this.tabControlRhs = new System.Windows.Forms.TabControl();
            this.tabPageThumbnails = new System.Windows.Forms.TabPage();
            this.telvotecDeviceNavigatorThumbnailPanel = new MeldeVo.UserControls.TelvotecDeviceNavigatorThumbnailPanel();
            this.tabPageTree = new System.Windows.Forms.TabPage();
            this.deviceNavigatorTreeView = new MeldeVo.UserControls.DeviceNavigatorTreeView();
            this.tabPageGroups = new System.Windows.Forms.TabPage();
            this.multicastStreamViewTreeGroups = new MeldeVo.UserControls.MulticastStreamViewTreeGroups();
            this.telvotecToolStripDevice = new MeldeVo.ToolStrips.TelvotecToolStripDevice();
            this.telvotecPanTiltToolStrip = new MeldeVo.ToolStrips.TelvotecPanTiltToolStrip();
            this.telvotecSpotlightToolStrip = new MeldeVo.ToolStrips.TelvotecSpotlightToolStrip();
            this.telvotecVideoToolStrip = new MeldeVo.ToolStrips.TelvotecVideoToolStrip();
            this.microphoneToolStrip = new NAudioControls.ToolStrips.MicrophoneToolStrip();
            this.telvotecLaserToolStrip = new MeldeVo.ToolStrips.TelvotecLaserToolStrip();
            this.telvotecAudioToolStrip = new MeldeVo.ToolStrips.TelvotecAudioToolStrip();
            this.telvotecMenuStripMain = new MeldeVo.MenuStrips.TelvotecMenuStripMain();
            this.PanelMain.SuspendLayout();
            this.toolStripContainerMain.ContentPanel.SuspendLayout();
            this.toolStripContainerMain.TopToolStripPanel.SuspendLayout();
            this.toolStripContainerMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerMain)).BeginInit();
            this.splitContainerMain.Panel1.SuspendLayout();
            this.splitContainerMain.Panel2.SuspendLayout();
            this.splitContainerMain.SuspendLayout();
            this.tabControlLhs.SuspendLayout();
            this.tabPageVideo.SuspendLayout();
            this.tabPageMap.SuspendLayout();
            this.tabControlRhs.SuspendLayout();
            this.tabPageThumbnails.SuspendLayout();
            this.tabPageTree.SuspendLayout();
            this.tabPageGroups.SuspendLayout();
            this.SuspendLayout();
            // 
            // PanelMain
            // 
            this.PanelMain.Controls.Add(this.toolStripContainerMain);
            this.PanelMain.Controls.Add(this.telvotecMenuStripMain);
            this.PanelMain.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.PanelMain.Size = new System.Drawing.Size(1250, 626);
            // 
            // toolStripContainerMain
            // 
            // 
            // toolStripContainerMain.ContentPanel
            // 
            this.toolStripContainerMain.ContentPanel.AutoScroll = true;
            this.toolStripContainerMain.ContentPanel.Controls.Add(this.splitContainerMain);
            this.toolStripContainerMain.ContentPanel.Size = new System.Drawing.Size(1250, 539);
            this.toolStripContainerMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStripContainerMain.Location = new System.Drawing.Point(0, 24);
            this.toolStripContainerMain.Name = "toolStripContainerMain";
            this.toolStripContainerMain.Size = new System.Drawing.Size(1250, 602);
            this.toolStripContainerMain.TabIndex = 5;
            this.toolStripContainerMain.Text = "toolStripContainerMain";
            // 
            // toolStripContainerMain.TopToolStripPanel
            // 
            // Empty: the panel takes the container's colour (Mono's ToolStripPanel refuses Transparent).
            this.toolStripContainerMain.TopToolStripPanel.BackColor = System.Drawing.Color.Empty;
            this.toolStripContainerMain.TopToolStripPanel.Controls.Add(this.telvotecToolStripDevice);
            this.toolStripContainerMain.TopToolStripPanel.Controls.Add(this.telvotecPanTiltToolStrip);
            this.toolStripContainerMain.TopToolStripPanel.Controls.Add(this.telvotecSpotlightToolStrip);
            this.toolStripContainerMain.TopToolStripPanel.Controls.Add(this.telvotecLaserToolStrip);
            this.toolStripContainerMain.TopToolStripPanel.Controls.Add(this.telvotecAudioToolStrip);
            this.toolStripContainerMain.TopToolStripPanel.Controls.Add(this.telvotecVideoToolStrip);
            this.toolStripContainerMain.TopToolStripPanel.Controls.Add(this.microphoneToolStrip);
            this.toolStripContainerMain.TopToolStripPanel.MaximumSize = new System.Drawing.Size(0, 430);
            this.toolStripContainerMain.TopToolStripPanel.MinimumSize = new System.Drawing.Size(0, 30);
            // 
            // splitContainerMain
            // 
            this.splitContainerMain.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.splitContainerMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerMain.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainerMain.Location = new System.Drawing.Point(0, 0);
            this.splitContainerMain.Margin = new System.Windows.Forms.Padding(2, 1, 2, 1);
            this.splitContainerMain.Name = "splitContainerMain";
            // 
            // splitContainerMain.Panel1
            // 
            this.splitContainerMain.Panel1.Controls.Add(this.tabControlLhs);
            this.splitContainerMain.Panel1MinSize = 500;
            // 
            // splitContainerMain.Panel2
            // 
            this.splitContainerMain.Panel2.Controls.Add(this.tabControlRhs);
            this.splitContainerMain.Panel2MinSize = 210;
            this.splitContainerMain.Size = new System.Drawing.Size(1250, 539);
            this.splitContainerMain.SplitterDistance = 957;
            this.splitContainerMain.SplitterWidth = 3;
            this.splitContainerMain.TabIndex = 0;
            this.splitContainerMain.DoubleClick += new System.EventHandler(this.splitContainerMain_DoubleClick);
            // 
            // tabControlLhs
            // 
            this.tabControlLhs.Controls.Add(this.tabPageVideo);
            this.tabControlLhs.Controls.Add(this.tabPageMap);
            this.tabControlLhs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlLhs.Location = new System.Drawing.Point(0, 0);
            this.tabControlLhs.Name = "tabControlLhs";
            this.tabControlLhs.SelectedIndex = 0;
            this.tabControlLhs.Size = new System.Drawing.Size(955, 537);
            this.tabControlLhs.TabIndex = 1;
            this.tabControlLhs.SelectedIndexChanged += new System.EventHandler(this.tabControlLhs_SelectedIndexChanged);
            // 
            // tabPageVideo
            // 
            this.tabPageVideo.Controls.Add(this.videoPanelPanTiltCameraUserControl);
            this.tabPageVideo.Location = new System.Drawing.Point(4, 22);
            this.tabPageVideo.Name = "tabPageVideo";
            this.tabPageVideo.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageVideo.Size = new System.Drawing.Size(947, 511);
            this.tabPageVideo.TabIndex = 0;
            this.tabPageVideo.Text = CommonControls.StringResourceManager.Instance.Video;
            this.tabPageVideo.UseVisualStyleBackColor = true;
            // 
            // videoPanelPanTiltCameraUserControl
            // 
            this.videoPanelPanTiltCameraUserControl.BackColor = System.Drawing.SystemColors.Control;
            this.videoPanelPanTiltCameraUserControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.videoPanelPanTiltCameraUserControl.Location = new System.Drawing.Point(3, 3);
            this.videoPanelPanTiltCameraUserControl.Margin = new System.Windows.Forms.Padding(1);
            this.videoPanelPanTiltCameraUserControl.Name = "videoPanelPanTiltCameraUserControl";
            this.videoPanelPanTiltCameraUserControl.Size = new System.Drawing.Size(604, 328);
            this.videoPanelPanTiltCameraUserControl.TabIndex = 2;
            // 
            // tabPageMap
            // 
            this.tabPageMap.BackColor = System.Drawing.SystemColors.Control;
            this.tabPageMap.Controls.Add(this.telvotecDeviceNavigatorMap);
            this.tabPageMap.Location = new System.Drawing.Point(4, 22);
            this.tabPageMap.Name = "tabPageMap";
            this.tabPageMap.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageMap.Size = new System.Drawing.Size(947, 511);
            this.tabPageMap.TabIndex = 1;
            this.tabPageMap.Text = CommonControls.StringResourceManager.Instance.Maps;
            // 
            // telvotecDeviceNavigatorMap
            // 
            this.telvotecDeviceNavigatorMap.BackColor = System.Drawing.Color.Transparent;
            this.telvotecDeviceNavigatorMap.Dock = System.Windows.Forms.DockStyle.Fill;
            this.telvotecDeviceNavigatorMap.Location = new System.Drawing.Point(3, 3);
            this.telvotecDeviceNavigatorMap.Margin = new System.Windows.Forms.Padding(1);
            this.telvotecDeviceNavigatorMap.Name = "telvotecDeviceNavigatorMap";
            this.telvotecDeviceNavigatorMap.NumberOfCircles = 0;
            this.telvotecDeviceNavigatorMap.Size = new System.Drawing.Size(941, 505);
            this.telvotecDeviceNavigatorMap.TabIndex = 0;
            // 
            // tabControlRhs
            // 
            this.tabControlRhs.Controls.Add(this.tabPageThumbnails);
            this.tabControlRhs.Controls.Add(this.tabPageTree);
            this.tabControlRhs.Controls.Add(this.tabPageGroups);
            this.tabControlRhs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlRhs.Location = new System.Drawing.Point(0, 0);
            this.tabControlRhs.Name = "tabControlRhs";
            this.tabControlRhs.SelectedIndex = 0;
            this.tabControlRhs.Size = new System.Drawing.Size(288, 537);
            this.tabControlRhs.TabIndex = 1;
            this.tabControlRhs.SelectedIndexChanged += new System.EventHandler(this.tabControlRhs_SelectedIndexChanged);
            // 
            // tabPageThumbnails
            // 
            this.tabPageThumbnails.BackColor = System.Drawing.SystemColors.Control;
            this.tabPageThumbnails.Controls.Add(this.telvotecDeviceNavigatorThumbnailPanel);
            this.tabPageThumbnails.Location = new System.Drawing.Point(4, 22);
            this.tabPageThumbnails.Name = "tabPageThumbnails";
            this.tabPageThumbnails.Padding = new System.Windows.Forms.Padding(1);
            this.tabPageThumbnails.Size = new System.Drawing.Size(280, 511);
            this.tabPageThumbnails.TabIndex = 0;
            this.tabPageThumbnails.Text = CommonControls.StringResourceManager.Instance.TELVOTECList;
            // 
            // telvotecDeviceNavigatorThumbnailPanel
            // 
            this.telvotecDeviceNavigatorThumbnailPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.telvotecDeviceNavigatorThumbnailPanel.BackColor = System.Drawing.Color.Transparent;
            this.telvotecDeviceNavigatorThumbnailPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.telvotecDeviceNavigatorThumbnailPanel.Location = new System.Drawing.Point(1, 1);
            this.telvotecDeviceNavigatorThumbnailPanel.Margin = new System.Windows.Forms.Padding(1);
            this.telvotecDeviceNavigatorThumbnailPanel.Name = "telvotecDeviceNavigatorThumbnailPanel";
            this.telvotecDeviceNavigatorThumbnailPanel.Size = new System.Drawing.Size(278, 509);
            this.telvotecDeviceNavigatorThumbnailPanel.TabIndex = 0;
            // 
            // tabPageTree
            // 
            this.tabPageTree.Controls.Add(this.deviceNavigatorTreeView);
            this.tabPageTree.Location = new System.Drawing.Point(4, 22);
            this.tabPageTree.Name = "tabPageTree";
            this.tabPageTree.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageTree.Size = new System.Drawing.Size(280, 510);
            this.tabPageTree.TabIndex = 3;
            this.tabPageTree.Text = CommonControls.StringResourceManager.Instance.Devices;
            this.tabPageTree.UseVisualStyleBackColor = true;
            // 
            // deviceNavigatorTreeView
            // 
            this.deviceNavigatorTreeView.BackColor = System.Drawing.Color.Transparent;
            this.deviceNavigatorTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.deviceNavigatorTreeView.Location = new System.Drawing.Point(3, 3);
            this.deviceNavigatorTreeView.Margin = new System.Windows.Forms.Padding(1);
            this.deviceNavigatorTreeView.Name = "deviceNavigatorTreeView";
            this.deviceNavigatorTreeView.Size = new System.Drawing.Size(274, 504);
            this.deviceNavigatorTreeView.TabIndex = 0;
            // 
            // tabPageGroups
            // 
            this.tabPageGroups.BackColor = System.Drawing.SystemColors.Control;
            this.tabPageGroups.Controls.Add(this.multicastStreamViewTreeGroups);
            this.tabPageGroups.Location = new System.Drawing.Point(4, 22);
            this.tabPageGroups.Name = "tabPageGroups";
            this.tabPageGroups.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageGroups.Size = new System.Drawing.Size(280, 510);
            this.tabPageGroups.TabIndex = 2;
            this.tabPageGroups.Text = CommonControls.StringResourceManager.Instance.Groups;
            // 
            // multicastStreamViewTreeGroups
            // 
            this.multicastStreamViewTreeGroups.BackColor = System.Drawing.Color.Transparent;
            this.multicastStreamViewTreeGroups.Dock = System.Windows.Forms.DockStyle.Fill;
            this.multicastStreamViewTreeGroups.Location = new System.Drawing.Point(3, 3);
            this.multicastStreamViewTreeGroups.Margin = new System.Windows.Forms.Padding(1);
            this.multicastStreamViewTreeGroups.Name = "multicastStreamViewTreeGroups";
            this.multicastStreamViewTreeGroups.Size = new System.Drawing.Size(274, 504);
            this.multicastStreamViewTreeGroups.TabIndex = 0;
            // 
            // telvotecToolStripDevice
            // 
            this.telvotecToolStripDevice.Dock = System.Windows.Forms.DockStyle.None;
            this.telvotecToolStripDevice.Location = new System.Drawing.Point(1104, 0);
            this.telvotecToolStripDevice.MinimumSize = new System.Drawing.Size(0, 28);
            this.telvotecToolStripDevice.Name = "telvotecToolStripDevice";
            this.telvotecToolStripDevice.Padding = new System.Windows.Forms.Padding(0);
            this.telvotecToolStripDevice.Size = new System.Drawing.Size(132, 28);
            this.telvotecToolStripDevice.TabIndex = 0;
            this.telvotecToolStripDevice.EndDrag += new System.EventHandler(this.toolStrip_EndDrag);
            // 
            // telvotecPanTiltToolStrip
            // 
            this.telvotecPanTiltToolStrip.Dock = System.Windows.Forms.DockStyle.None;
            this.telvotecPanTiltToolStrip.Location = new System.Drawing.Point(3, 0);
            this.telvotecPanTiltToolStrip.MinimumSize = new System.Drawing.Size(0, 28);
            this.telvotecPanTiltToolStrip.Name = "telvotecPanTiltToolStrip";
            this.telvotecPanTiltToolStrip.Padding = new System.Windows.Forms.Padding(0);
            this.telvotecPanTiltToolStrip.ShowVelocityTourDialog = false;
            this.telvotecPanTiltToolStrip.Size = new System.Drawing.Size(322, 31);
            this.telvotecPanTiltToolStrip.TabIndex = 3;
            this.telvotecPanTiltToolStrip.EndDrag += new System.EventHandler(this.toolStrip_EndDrag);
            // 
            // telvotecSpotlightToolStrip
            // 
            this.telvotecSpotlightToolStrip.Dock = System.Windows.Forms.DockStyle.None;
            this.telvotecSpotlightToolStrip.Location = new System.Drawing.Point(325, 0);
            this.telvotecSpotlightToolStrip.MinimumSize = new System.Drawing.Size(0, 28);
            this.telvotecSpotlightToolStrip.Name = "telvotecSpotlightToolStrip";
            this.telvotecSpotlightToolStrip.Padding = new System.Windows.Forms.Padding(0);
            this.telvotecSpotlightToolStrip.Size = new System.Drawing.Size(681, 32);
            this.telvotecSpotlightToolStrip.TabIndex = 4;
            this.telvotecSpotlightToolStrip.EndDrag += new System.EventHandler(this.toolStrip_EndDrag);
            // 
            // telvotecVideoToolStrip
            // 
            this.telvotecVideoToolStrip.Dock = System.Windows.Forms.DockStyle.None;
            this.telvotecVideoToolStrip.Location = new System.Drawing.Point(3, 32);
            this.telvotecVideoToolStrip.MinimumSize = new System.Drawing.Size(0, 28);
            this.telvotecVideoToolStrip.Name = "telvotecVideoToolStrip";
            this.telvotecVideoToolStrip.Padding = new System.Windows.Forms.Padding(0);
            this.telvotecVideoToolStrip.Size = new System.Drawing.Size(283, 31);
            this.telvotecVideoToolStrip.TabIndex = 2;
            this.telvotecVideoToolStrip.EndDrag += new System.EventHandler(this.toolStrip_EndDrag);
            // 
            // microphoneToolStrip
            // 
            this.microphoneToolStrip.Dock = System.Windows.Forms.DockStyle.None;
            this.microphoneToolStrip.Location = new System.Drawing.Point(286, 32);
            this.microphoneToolStrip.MinimumSize = new System.Drawing.Size(277, 31);
            this.microphoneToolStrip.Name = "microphoneToolStrip";
            this.microphoneToolStrip.Padding = new System.Windows.Forms.Padding(0);
            this.microphoneToolStrip.Size = new System.Drawing.Size(277, 31);
            this.microphoneToolStrip.TabIndex = 6;
            this.microphoneToolStrip.Text = CommonControls.StringResourceManager.Instance.Microphone;
            // 
            // telvotecLaserToolStrip
            // 
            this.telvotecLaserToolStrip.Dock = System.Windows.Forms.DockStyle.None;
            this.telvotecLaserToolStrip.Location = new System.Drawing.Point(1006, 0);
            this.telvotecLaserToolStrip.MinimumSize = new System.Drawing.Size(0, 32);
            this.telvotecLaserToolStrip.Name = "telvotecLaserToolStrip";
            this.telvotecLaserToolStrip.Padding = new System.Windows.Forms.Padding(0);
            this.telvotecLaserToolStrip.Size = new System.Drawing.Size(98, 32);
            this.telvotecLaserToolStrip.TabIndex = 5;
            this.telvotecLaserToolStrip.Visible = false;
            this.telvotecLaserToolStrip.EndDrag += new System.EventHandler(this.toolStrip_EndDrag);
            // 
            // telvotecAudioToolStrip
            // 
            this.telvotecAudioToolStrip.Dock = System.Windows.Forms.DockStyle.None;
            this.telvotecAudioToolStrip.Location = new System.Drawing.Point(563, 32);
            this.telvotecAudioToolStrip.MinimumSize = new System.Drawing.Size(670, 31);
            this.telvotecAudioToolStrip.Name = "telvotecAudioToolStrip";
            this.telvotecAudioToolStrip.Padding = new System.Windows.Forms.Padding(0);
            this.telvotecAudioToolStrip.Size = new System.Drawing.Size(670, 31);
            this.telvotecAudioToolStrip.TabIndex = 1;
            this.telvotecAudioToolStrip.AudioFileListChanged += new System.EventHandler(this.telvotecAudioToolStrip_AudioFileListChanged);
            this.telvotecAudioToolStrip.ModifyAudioPresetList += new System.EventHandler(this.telvotecAudioToolStrip_ModifyAudioPresetList);
            this.telvotecAudioToolStrip.SelectedAudioFileChanged += new System.EventHandler(this.telvotecAudioToolStrip_SelectedAudioFileChanged);
            this.telvotecAudioToolStrip.PlayAudio += new System.EventHandler(this.telvotecAudioToolStrip_PlayAudio);
            this.telvotecAudioToolStrip.EndDrag += new System.EventHandler(this.toolStrip_EndDrag);
            // 
            // telvotecMenuStripMain
            // 
            this.telvotecMenuStripMain.BackColor = System.Drawing.Color.Transparent;
            this.telvotecMenuStripMain.Location = new System.Drawing.Point(0, 0);
            this.telvotecMenuStripMain.Name = "telvotecMenuStripMain";
            this.telvotecMenuStripMain.Padding = new System.Windows.Forms.Padding(6, 1, 0, 1);
            this.telvotecMenuStripMain.Size = new System.Drawing.Size(1250, 24);
            this.telvotecMenuStripMain.TabIndex = 9;
            this.telvotecMenuStripMain.Text = "telvotecMenuStripMain1";
            this.telvotecMenuStripMain.ToolStripMenuItemGroupsVisible = false;
            this.telvotecMenuStripMain.ToolStripMenuItemPowerVisible = false;
            // 
            // GalteRexFormMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1250, 652);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.telvotecMenuStripMain;
            this.MainToolStrip = this.telvotecToolStripDevice;
            this.Margin = new System.Windows.Forms.Padding(2, 1, 2, 1);
            this.Name = GalteRexFormMain.className;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = CommonControls.StringResourceManager.Instance.GalteRex;
            this.PanelMain.ResumeLayout(false);
            this.PanelMain.PerformLayout();
            this.toolStripContainerMain.ContentPanel.ResumeLayout(false);
            this.toolStripContainerMain.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainerMain.TopToolStripPanel.PerformLayout();
            this.toolStripContainerMain.ResumeLayout(false);
            this.toolStripContainerMain.PerformLayout();
            this.splitContainerMain.Panel1.ResumeLayout(false);
            this.splitContainerMain.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerMain)).EndInit();
            this.splitContainerMain.ResumeLayout(false);
            this.tabControlLhs.ResumeLayout(false);
            this.tabPageVideo.ResumeLayout(false);
            this.tabPageMap.ResumeLayout(false);
            this.tabControlRhs.ResumeLayout(false);
            this.tabPageThumbnails.ResumeLayout(false);
            this.tabPageTree.ResumeLayout(false);
            this.tabPageGroups.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Separates the video and map tabs from the device tabs; Panel2 is fixed, and the minimum
        /// sizes of 500 and 210 are what setSplitterDistance checks against.
        /// </summary>
        private System.Windows.Forms.SplitContainer splitContainerMain;
        private MeldeVo.UserControls.TelvotecDeviceNavigatorThumbnailPanel telvotecDeviceNavigatorThumbnailPanel;
        /// <summary>
        /// Holds all toolbars in its four edge panels; the layout helpers test it for null because
        /// the constructor can return before InitializeComponent.
        /// </summary>
        private System.Windows.Forms.ToolStripContainer toolStripContainerMain;
        /// <summary>
        /// Right-hand tabs for thumbnails, tree and groups; initializeProperties removes the groups
        /// page at startup.
        /// </summary>
        private System.Windows.Forms.TabControl tabControlRhs;
        private System.Windows.Forms.TabPage tabPageThumbnails;
        /// <summary>
        /// Left-hand tabs for video and map; switching between them stops or restarts video.
        /// </summary>
        private System.Windows.Forms.TabControl tabControlLhs;
        private System.Windows.Forms.TabPage tabPageVideo;
        private System.Windows.Forms.TabPage tabPageMap;
        /// <summary>
        /// Audio toolbar; its events feed the Tools dialog, the preset manager and HandlePlayAudio.
        /// </summary>
        private MeldeVo.ToolStrips.TelvotecAudioToolStrip telvotecAudioToolStrip;
        private MeldeVo.ToolStrips.TelvotecLaserToolStrip telvotecLaserToolStrip;
        private MeldeVo.ToolStrips.TelvotecPanTiltToolStrip telvotecPanTiltToolStrip;
        private MeldeVo.ToolStrips.TelvotecSpotlightToolStrip telvotecSpotlightToolStrip;
        private MeldeVo.ToolStrips.TelvotecToolStripDevice telvotecToolStripDevice;
        private MeldeVo.ToolStrips.TelvotecVideoToolStrip telvotecVideoToolStrip;
        /// <summary>
        /// Main menu strip; the toolbars are registered with it, and it carries the mode, power,
        /// automation and CAP alerts items.
        /// </summary>
        private MeldeVo.MenuStrips.TelvotecMenuStripMain telvotecMenuStripMain;
        /// <summary>
        /// Video panel for the selected device's camera, started and stopped from selection, tab
        /// and error handlers.
        /// </summary>
        private VideoStreamerControls.Onvif.UserControls.VideoStreamerUserControlPanelCameraPanTilt videoPanelPanTiltCameraUserControl;
        /// <summary>
        /// Groups tab page; after initializeProperties it is no longer in tabControlRhs.
        /// </summary>
        private System.Windows.Forms.TabPage tabPageGroups;
        private MeldeVo.UserControls.TelvotecDeviceNavigatorMap telvotecDeviceNavigatorMap;
        private MeldeVo.UserControls.MulticastStreamViewTreeGroups multicastStreamViewTreeGroups;
        private System.Windows.Forms.TabPage tabPageTree;
        /// <summary>
        /// Microphone toolbar, placed after the audio toolbar when no location is saved.
        /// </summary>
        private NAudioControls.ToolStrips.MicrophoneToolStrip microphoneToolStrip;
        private MeldeVo.UserControls.DeviceNavigatorTreeView deviceNavigatorTreeView;
        #endregion
    }
}
