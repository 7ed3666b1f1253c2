/*
 * Device manager, selected device and routing-scheme events can come from any thread. Each is
 * passed through marshal onto the window's thread and then to a virtual Handle* method that
 * derived windows override. The DeviceManager and SelectedDevice setters detach the old object's
 * handlers before attaching the new one's. They then push the new object down the control tree to
 * the controls that take it. Menu strips and navigators are found once at load, and their items
 * call Show* methods that by default report the feature as not implemented. Restoring the window
 * layout is deferred until a device manager exists or the window is shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using CommonControls.MenuStrips;
using CommonControls.UserControls;
using CommonControls.UserControls.DeviceManagers;
using CommonControls.UserControls.DeviceNavigators;
using CommonLibrary;
using CommonLibrary.Automation;
using CommonLibrary.Devices;
using CommonLibrary.Utilities;

namespace CommonControls.Forms
{
    /// <summary>
    /// Base of a program's main window. It holds the device manager (and, when that is a routing
    /// scheme manager, the routing scheme and the multicaster), the selected device, the input
    /// event manager and the event logger. It finds the main menu strip (IDeviceMenuStripMain),
    /// the device navigators and the device manager controls among its controls and routes the
    /// menu items to the Show* methods, keeps one communication-timeout notice per device, asks
    /// before closing, and saves and restores the window's position and size.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class DeviceFormMain : FormBase
    {
        #region Section - Constants
        private const string className = "DeviceFormMain";
        /// <summary>
        /// Used for event log lines while no logger is set.
        /// </summary>
        private const char DEFAULT_EVENT_LOGGER_DELIMITER = ',';
        #endregion

        #region Section - Variables
        private IDeviceManager deviceManager;
        private ICommunicationsDevice selectedDevice;
        private IDeviceEventLogger deviceEventLogger;
        private bool settingsLoadPending;
        /// <summary>
        /// Menu strips and navigators whose events were subscribed in OnLoad; Dispose unsubscribes
        /// from exactly these.
        /// </summary>
        private readonly List<IDeviceMenuStripMain> deviceMenuStrips = new List<IDeviceMenuStripMain>();
        private readonly List<IDeviceNavigator> deviceNavigators = new List<IDeviceNavigator>();

        /// <summary>
        /// Each handler is kept in a field so that subscribing and unsubscribing pass the same
        /// delegate instance.
        /// </summary>
        private readonly PropertyChangedEventHandler eventHandlerSelectedDevicePropertyChanged;
        private readonly PropertyChangedEventHandler eventHandlerDeviceManagerPropertyChanged;
        private readonly PropertyChangedEventHandler eventHandlerMulticasterPropertyChanged;
        private readonly EventHandler eventHandlerRoutingSchemeChanged;
        private readonly EventHandler<DeviceCommunicationTimeoutEventArgs> eventHandlerDeviceCommunicationTimeout;
        private readonly EventHandler<AutomationEventArgs> eventHandlerAutomationExecuted;
        private readonly EventHandler eventHandlerAutomationEventsChanged;
        private readonly EventHandler eventHandlerAutomationActiveStateChanged;
        private readonly FormClosedEventHandler eventHandlerChildFormClosed;

        private ToolStripStatusLabel toolStripStatusLabelSpring;
        private ToolStripStatusLabel toolStripStatusLabelWarning;
        private ToolStripStatusLabel toolStripStatusLabelError;

        protected StatusStrip StatusStripFormMain;
        protected ToolStrip MainToolStrip;

        /// <summary>
        /// Protected so derived windows can attach the same connect/disconnect toggle to their own
        /// controls.
        /// </summary>
        protected EventHandler EventHandlerDeviceManagerSelectedDeviceConnectToggle;
        protected ProgressChangedEventHandler EventHandlerProgressChanged;
        protected RunWorkerCompletedEventHandler EventHandlerRunWorkerCompleted;
        #endregion

        #region Section - Constructors
        public DeviceFormMain()
        {
            const string fcn = "::DeviceFormMain";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonControlsEventId.ProgramTrace, className + fcn);

            // The lists and lock are created before InitializeComponent so they exist for any code
            // that runs during setup.
            ChildFormList = new List<Form>();
            DeviceCommunicationTimeoutDialogList = new List<DeviceDialogCommunicationTimeout>();
            PowerLock = new object();

            eventHandlerSelectedDevicePropertyChanged = new PropertyChangedEventHandler(selectedDevice_PropertyChanged);
            eventHandlerDeviceManagerPropertyChanged = new PropertyChangedEventHandler(deviceManager_PropertyChanged);
            eventHandlerMulticasterPropertyChanged = new PropertyChangedEventHandler(multicaster_PropertyChanged);
            eventHandlerRoutingSchemeChanged = new EventHandler(routingSchemeManager_RoutingSchemeChanged);
            eventHandlerDeviceCommunicationTimeout = new EventHandler<DeviceCommunicationTimeoutEventArgs>(deviceManager_DeviceCommunicationTimeout);
            eventHandlerAutomationExecuted = new EventHandler<AutomationEventArgs>(deviceManager_AutomationExecuted);
            eventHandlerAutomationEventsChanged = new EventHandler(deviceManager_AutomationEventsChanged);
            eventHandlerAutomationActiveStateChanged = new EventHandler(deviceManager_AutomationActiveStateChanged);
            eventHandlerChildFormClosed = new FormClosedEventHandler(childForm_FormClosed);
            EventHandlerDeviceManagerSelectedDeviceConnectToggle = new EventHandler(selectedDeviceConnectToggle);
            EventHandlerProgressChanged = new ProgressChangedEventHandler(progressChanged);
            EventHandlerRunWorkerCompleted = new RunWorkerCompletedEventHandler(runWorkerCompleted);

            // Builds the status strip; other strips and navigators are added by derived windows.
            InitializeComponent();
        }
        #endregion

        #region Section - Public Properties
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IDeviceManager DeviceManager
        {
            get { return deviceManager; }
            set
            {
                // Setting the same manager again does nothing, so handlers are not attached twice.
                if (deviceManager == value)
                    return;

                UnsubscribeDeviceManagerEvents(deviceManager);
                deviceManager = value;
                // A manager that already has a logger keeps it; the window's logger is only handed
                // to one without.
                if (deviceManager != null && deviceEventLogger != null && deviceManager.DeviceEventLogger == null)
                    deviceManager.DeviceEventLogger = deviceEventLogger;
                SubscribeDeviceManagerEvents(deviceManager);
                // HandleDeviceManagerChanged selects the manager's current device;
                // LoadDeviceManager then clears the selection, reloads the device list and
                // options, and selects again.
                HandleDeviceManagerChanged();
                LoadDeviceManager();

                // Settings waiting for a device manager are loaded as soon as there is one.
                if (settingsLoadPending && deviceManager != null)
                {
                    // The flag is cleared before loading so the settings are restored only once.
                    settingsLoadPending = false;
                    LoadSettings();
                }
            }
        }

        /// <summary>
        /// The device manager as a routing scheme manager, or null.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public RoutingSchemeManager RoutingSchemeManager
        {
            get { return deviceManager as RoutingSchemeManager; }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public RoutingSchemeType RoutingScheme
        {
            // Without a routing scheme manager the scheme reads as Unicast, and setting it has no
            // effect.
            get { return RoutingSchemeManager != null ? RoutingSchemeManager.RoutingScheme : RoutingSchemeType.Unicast; }
            set
            {
                if (RoutingSchemeManager != null)
                    RoutingSchemeManager.RoutingScheme = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IMulticastStreamDevice Multicaster
        {
            get { return RoutingSchemeManager != null ? RoutingSchemeManager.Multicaster : null; }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public ICommunicationsDevice SelectedDevice
        {
            get { return selectedDevice; }
            set
            {
                // Reference comparison; reselecting the same device skips the event rewiring and
                // the control update.
                if (selectedDevice == value)
                    return;

                UnsubscribeSelectedDeviceEvents(selectedDevice);
                selectedDevice = value;
                SubscribeSelectedDeviceEvents(selectedDevice);
                HandleSelectedDeviceChanged();
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public DeviceManagerStateType DeviceManagerState
        {
            // Reads as Not_Connected while there is no manager.
            get { return deviceManager != null ? deviceManager.State : DeviceManagerStateType.Not_Connected; }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public CommonControls.Utilities.IInputEventManager InputEventManager { get; set; }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IDeviceEventLogger DeviceEventLogger
        {
            get { return deviceEventLogger; }
            set
            {
                // The logger is started when handed over. It is also passed on to the current
                // manager, even when null, replacing the manager's own logger.
                deviceEventLogger = value;
                // The window's logger logs from the moment it is handed over.
                if (deviceEventLogger != null)
                    deviceEventLogger.Start();
                if (deviceManager != null)
                    deviceManager.DeviceEventLogger = value;
            }
        }

        /// <summary>
        /// The field delimiter of the event log lines.
        /// </summary>
        public char EventLoggerDelimiter
        {
            // The logger's own delimiter wins; the constant is only the fallback.
            get { return deviceEventLogger != null ? deviceEventLogger.Delimiter : DEFAULT_EVENT_LOGGER_DELIMITER; }
        }

        /// <summary>
        /// Forms opened with CreateNewChildForm that are still open.
        /// </summary>
        [Browsable(false)]
        public List<Form> ChildFormList { get; private set; }

        /// <summary>
        /// The open communication-timeout notices, at most one per device.
        /// </summary>
        [Browsable(false)]
        public List<DeviceDialogCommunicationTimeout> DeviceCommunicationTimeoutDialogList { get; private set; }

        /// <summary>
        /// Serializes power toggles.
        /// </summary>
        [Browsable(false)]
        public object PowerLock { get; private set; }

        /// <summary>
        /// The program closes to restart (e.g. after an option that needs a restart).
        /// </summary>
        [Browsable(false)]
        public bool Restarting { get; set; }

        /// <summary>
        /// The program closes to switch its mode (the Mode menu item).
        /// </summary>
        [Browsable(false)]
        public bool SwitchMode { get; set; }

        /// <summary>
        /// Ask before the window closes.
        /// </summary>
        [DefaultValue(false)]
        public bool WarningOnFormClosingEnabled { get; set; }

        /// <summary>
        /// Text of the spring label of the status strip.
        /// </summary>
        [Browsable(false)]
        public string SpringLabelText
        {
            // The spring label takes the free width of the status strip; it also shows the text of
            // progress reports.
            get { return toolStripStatusLabelSpring.Text; }
            set { toolStripStatusLabelSpring.Text = value; }
        }
        #endregion

        #region Section - Status Strip
        public void ShowWarningStatus(string text)
        {
            // The label is hidden while empty, so showing text also makes it visible.
            toolStripStatusLabelWarning.Text = text;
            toolStripStatusLabelWarning.Visible = true;
        }

        public void HideWarningStatus()
        {
            toolStripStatusLabelWarning.Text = string.Empty;
            toolStripStatusLabelWarning.Visible = false;
        }

        public void ShowErrorStatus(string text)
        {
            toolStripStatusLabelError.Text = text;
            toolStripStatusLabelError.Visible = true;
        }

        public void HideErrorStatus()
        {
            toolStripStatusLabelError.Text = string.Empty;
            toolStripStatusLabelError.Visible = false;
        }

        /// <summary>
        /// Clears both status labels and the spring text.
        /// </summary>
        public void ResetStatusStripFormMain()
        {
            HideWarningStatus();
            HideErrorStatus();
            SpringLabelText = string.Empty;
        }
        #endregion

        #region Section - Child Forms
        /// <summary>
        /// Creates a form of the given type as a child of this window: it is listed in
        /// ChildFormList until it closes, and HandleChildFormClose is called when it does.
        /// </summary>
        protected Form CreateNewChildForm(Type formType)
        {
            const string fcn = "::CreateNewChildForm";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonControlsEventId.ProgramTrace, className + fcn + ": " + formType);

            // The type needs a public parameterless constructor and must derive from Form;
            // otherwise the creation or the cast throws.
            Form form = (Form)Activator.CreateInstance(formType);
            return addChildForm(form);
        }

        protected DialogProgress CreateNewChildDialogProgress(string text, bool cancelEnabled, int seconds)
        {
            // The dialog is listed before it is positioned, and it leaves ChildFormList when it
            // closes.
            DialogProgress dialog = new DialogProgress(text, cancelEnabled, seconds);
            addChildForm(dialog);
            SetChildFormStartPosition(dialog);
            return dialog;
        }

        /// <summary>
        /// Centres the form on this window.
        /// </summary>
        protected void SetChildFormStartPosition(Form form)
        {
            if (form == null)
                return;

            // Manual placement makes the computed Location take effect instead of the start
            // position set before.
            form.StartPosition = FormStartPosition.Manual;
            // Centres on this window and clamps at zero. A 400 by 300 form over a window at (100,
            // 50) sized 800 by 600 goes to (300, 200). A form wider than a window near the
            // screen's left edge goes to X = 0 instead of a negative value.
            form.Location = new Point(
                Math.Max(0, Location.X + (Width - form.Width) / 2),
                Math.Max(0, Location.Y + (Height - form.Height) / 2));
        }

        private Form addChildForm(Form form)
        {
            // Marked as a child window; OnLoad and OnFormClosing skip settings for child windows.
            if (form is FormBase)
                ((FormBase)form).ChildForm = true;
            // The handler is removed again in HandleChildFormClose, so a closed form holds no
            // reference to this window.
            form.FormClosed += eventHandlerChildFormClosed;
            ChildFormList.Add(form);
            return form;
        }

        protected virtual void HandleChildFormClose(object sender, FormClosedEventArgs e)
        {
            const string fcn = "::HandleChildFormClose";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonControlsEventId.ProgramTrace, className + fcn);

            Form form = sender as Form;
            if (form == null)
                return;

            // An override should call this base version, or the form stays in ChildFormList and
            // keeps the handler.
            form.FormClosed -= eventHandlerChildFormClosed;
            ChildFormList.Remove(form);
        }

        private void childForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            HandleChildFormClose(sender, e);
        }
        #endregion

        #region Section - Device Manager
        protected void LoadDeviceManager()
        {
            const string fcn = "::LoadDeviceManager";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonControlsEventId.ProgramTrace, className + fcn);

            if (deviceManager == null)
                return;

            // The selection is cleared before reloading, so controls drop the old device while the
            // list is replaced.
            SelectedDevice = null;
            deviceManager.LoadDeviceList();
            deviceManager.LoadOptionSettings();
            HandleDeviceListChanged();
            // The manager's own selection after the reload becomes the window's selection.
            SelectedDevice = deviceManager.SelectedDevice;
        }

        protected void SaveDeviceManager()
        {
            const string fcn = "::SaveDeviceManager";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonControlsEventId.ProgramTrace, className + fcn);

            if (deviceManager != null)
                deviceManager.SaveDeviceList();
        }

        /// <summary>
        /// Checks the system's connection before an action. requiredConnected says what the action
        /// needs. When the system is in the other state the user is told so (with showDialog);
        /// for an action that needs the system disconnected he is asked to disconnect it.
        /// Returns true when the system is connected after the check.
        /// </summary>
        protected bool GetDeviceManagerConnectedStatus(bool requiredConnected, string action, bool showDialog)
        {
            const string fcn = "::GetDeviceManagerConnectedStatus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonControlsEventId.ProgramTrace, className + fcn + ": " + action);

            // Without a manager the system counts as disconnected.
            bool connected = deviceManager != null && deviceManager.Connected;
            // No dialog is shown when the state already fits or showDialog is false; the current
            // state is returned either way.
            if (connected == requiredConnected || !showDialog)
                return connected;

            // The action needs a connection the system does not have: the user is informed and
            // false is returned.
            if (requiredConnected)
            {
                ShowMessageDialog("The system must be connected to " + action + ".", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return connected;
            }

            DialogResult result = ShowMessageDialog("The system must be disconnected to " + action + "." + Environment.NewLine + "Disconnect now?",
                Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            // The early return above guarantees a manager is present here. After Close, Connected
            // is read again, so true comes back if closing did not disconnect. Answering No
            // returns true.
            if (result == DialogResult.Yes)
            {
                deviceManager.Close();
                connected = deviceManager.Connected;
            }
            return connected;
        }

        /// <summary>
        /// Writes a line to the event log: the source, then the line.
        /// </summary>
        protected void WriteLine(string line, string source)
        {
            // With no logger the line is dropped. With the default delimiter, source "Unit1" and
            // line "Connected" become "Unit1,Connected".
            if (deviceEventLogger != null)
                deviceEventLogger.WriteLine(source + EventLoggerDelimiter.ToString() + line);
        }

        protected virtual void SubscribeDeviceManagerEvents(IDeviceManager value)
        {
            const string fcn = "::SubscribeDeviceManagerEvents";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonControlsEventId.ProgramTrace, className + fcn);

            if (value == null)
                return;

            // Progress events are wired to the protected handlers, which a derived window can
            // replace before a manager is set.
            value.PropertyChanged += eventHandlerDeviceManagerPropertyChanged;
            value.ProgressChanged += EventHandlerProgressChanged;
            value.ProgressCompleted += EventHandlerRunWorkerCompleted;
            value.DeviceCommunicationTimeout += eventHandlerDeviceCommunicationTimeout;
            value.AutomationExecuted += eventHandlerAutomationExecuted;
            value.AutomationEventsChanged += eventHandlerAutomationEventsChanged;
            value.AutomationActiveStateChanged += eventHandlerAutomationActiveStateChanged;

            // The routing scheme and multicaster events exist only on a routing scheme manager.
            RoutingSchemeManager routingSchemeManager = value as RoutingSchemeManager;
            if (routingSchemeManager != null)
            {
                routingSchemeManager.RoutingSchemeChanged += eventHandlerRoutingSchemeChanged;
                routingSchemeManager.MulticasterPropertyChanged += eventHandlerMulticasterPropertyChanged;
            }
        }

        protected virtual void UnsubscribeDeviceManagerEvents(IDeviceManager value)
        {
            const string fcn = "::UnsubscribeDeviceManagerEvents";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonControlsEventId.ProgramTrace, className + fcn);

            if (value == null)
                return;

            // Mirrors SubscribeDeviceManagerEvents exactly; an override of one must match the
            // other, or handlers stay attached to a replaced manager.
            value.PropertyChanged -= eventHandlerDeviceManagerPropertyChanged;
            value.ProgressChanged -= EventHandlerProgressChanged;
            value.ProgressCompleted -= EventHandlerRunWorkerCompleted;
            value.DeviceCommunicationTimeout -= eventHandlerDeviceCommunicationTimeout;
            value.AutomationExecuted -= eventHandlerAutomationExecuted;
            value.AutomationEventsChanged -= eventHandlerAutomationEventsChanged;
            value.AutomationActiveStateChanged -= eventHandlerAutomationActiveStateChanged;

            RoutingSchemeManager routingSchemeManager = value as RoutingSchemeManager;
            if (routingSchemeManager != null)
            {
                routingSchemeManager.RoutingSchemeChanged -= eventHandlerRoutingSchemeChanged;
                routingSchemeManager.MulticasterPropertyChanged -= eventHandlerMulticasterPropertyChanged;
            }
        }

        /// <summary>
        /// Hands the new device manager to the device manager controls and selects its selected
        /// device.
        /// </summary>
        protected virtual void HandleDeviceManagerChanged()
        {
            const string fcn = "::HandleDeviceManagerChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonControlsEventId.ProgramTrace, className + fcn);

            // Each top-level branch is searched for controls that take the device manager.
            foreach (Control control in Controls)
                setDeviceManager(control);

            // Goes through the SelectedDevice setter, so device events are rewired and device
            // controls updated.
            SelectedDevice = deviceManager != null ? deviceManager.SelectedDevice : null;
            // Called once here so the new manager's state is handled even though no State change
            // event has fired yet.
            HandleDeviceManagerStateChanged();
        }

        protected virtual void HandleDeviceListChanged()
        {
            const string fcn = "::HandleDeviceListChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonControlsEventId.ProgramTrace, className + fcn);
        }

        protected virtual void HandleDeviceManagerStateChanged()
        {
            const string fcn = "::HandleDeviceManagerStateChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonControlsEventId.ProgramTrace, className + fcn + ": " + DeviceManagerState);
        }

        protected virtual void HandleDeviceManagerPropertyChanged(string propertyName)
        {
            const string fcn = "::HandleDeviceManagerPropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonControlsEventId.ProgramTrace, className + fcn + ": " + propertyName);

            // Only these three property names are acted on; any other is ignored.
            switch (propertyName)
            {
                case "SelectedDeviceIndex":
                    // The window follows a selection made elsewhere, for example in a navigator.
                    SelectedDevice = deviceManager != null ? deviceManager.SelectedDevice : null;
                    break;
                case "DeviceList":
                    HandleDeviceListChanged();
                    break;
                case "State":
                    HandleDeviceManagerStateChanged();
                    break;
            }
        }

        protected virtual void HandleMulticasterPropertyChanged(string propertyName)
        {
            const string fcn = "::HandleMulticasterPropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonControlsEventId.ProgramTrace, className + fcn + ": " + propertyName);
        }

        protected virtual void HandleRoutingSchemeChanged()
        {
            const string fcn = "::HandleRoutingSchemeChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonControlsEventId.ProgramTrace, className + fcn + ": " + RoutingScheme);
        }

        protected virtual void HandleDeviceManagerAutomationEventsChanged(object sender, EventArgs e)
        {
        }

        protected virtual void HandleDeviceManagerAutomationExecuted(object sender, AutomationEventArgs e)
        {
        }

        protected virtual void HandleDeviceManagerAutomationEventActiveStateChanged(object sender, EventArgs e)
        {
        }

        protected virtual void HandleProgressChanged(ProgressChangedEventArgs e)
        {
            // Only a string user state is shown; the percentage and other states are ignored.
            if (e != null && e.UserState is string)
                SpringLabelText = (string)e.UserState;
        }

        protected virtual void HandleRunWorkerCompleted(RunWorkerCompletedEventArgs e)
        {
            const string fcn = "::HandleRunWorkerCompleted";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonControlsEventId.ProgramTrace, className + fcn);

            // A failed operation shows its error message in the red status label; success leaves
            // the labels unchanged.
            if (e != null && e.Error != null)
                ShowErrorStatus(e.Error.Message);
        }

        /// <summary>
        /// Shows a communication-timeout notice for the device, unless one is open for it already.
        /// </summary>
        protected virtual void HandleDeviceCommunicationTimeout(object sender, DeviceCommunicationTimeoutEventArgs e)
        {
            const string fcn = "::HandleDeviceCommunicationTimeout";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonControlsEventId.ProgramTrace, className + fcn);

            // Nothing is shown while the window is closing or disposed, or when the event names no
            // device.
            if (e == null || e.CommunicationsDevice == null || IsDisposed || IsFormClosing)
                return;

            foreach (DeviceDialogCommunicationTimeout dialog in DeviceCommunicationTimeoutDialogList)
            {
                // Devices are compared by reference; a second timeout for the same device only
                // brings its open notice forward.
                if (dialog.CommunicationsDevice == e.CommunicationsDevice)
                {
                    dialog.BringToFront();
                    return;
                }
            }

            // Network devices get the notice with address and port.
            DeviceDialogCommunicationTimeout timeoutDialog = e.CommunicationsDevice is INetworkDevice
                ? new NetworkDeviceDialogCommunicationTimeout(e)
                : new DeviceDialogCommunicationTimeout(e);
            timeoutDialog.FormClosed += timeoutDialog_FormClosed;
            // The notice is listed before it is shown, and it leaves the list when closed.
            DeviceCommunicationTimeoutDialogList.Add(timeoutDialog);
            SetChildFormStartPosition(timeoutDialog);
            // While the window is hidden the notice is listed but not shown.
            if (Visible)
                timeoutDialog.Show(this);
        }

        private void timeoutDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            DeviceDialogCommunicationTimeout dialog = sender as DeviceDialogCommunicationTimeout;
            if (dialog == null)
                return;

            // Detaching the handler lets the closed notice be released.
            dialog.FormClosed -= timeoutDialog_FormClosed;
            DeviceCommunicationTimeoutDialogList.Remove(dialog);
        }
        #endregion

        #region Section - Selected Device
        protected virtual void SubscribeSelectedDeviceEvents(ICommunicationsDevice value)
        {
            if (value != null)
                value.PropertyChanged += eventHandlerSelectedDevicePropertyChanged;
        }

        protected virtual void UnsubscribeSelectedDeviceEvents(ICommunicationsDevice value)
        {
            if (value != null)
                value.PropertyChanged -= eventHandlerSelectedDevicePropertyChanged;
        }

        /// <summary>
        /// Hands the selected device to the device controls of the window.
        /// </summary>
        protected virtual void HandleSelectedDeviceChanged()
        {
            const string fcn = "::HandleSelectedDeviceChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonControlsEventId.ProgramTrace, className + fcn);

            foreach (Control control in Controls)
                setSelectedDevice(control);

            // An empty property name conventionally means all properties changed, so derived
            // windows refresh everything after a selection change.
            HandleSelectedDevicePropertyChanged(new PropertyChangedEventArgs(string.Empty));
        }

        protected virtual void HandleSelectedDevicePropertyChanged(PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Toggles the power of the device.
        /// </summary>
        protected virtual void HandleDevicePowerToggle(ICommunicationsDevice device, bool suppressWarnings = false)
        {
            // Derived windows supply power control; the menu's power item ends up here with the
            // selected device.
            ShowNotImplementedDialog();
        }

        private void selectedDeviceConnectToggle(object sender, EventArgs e)
        {
            // Read once, so the null check and the toggle use the same device.
            ICommunicationsDevice device = selectedDevice;
            if (device == null)
                return;

            // A device that is not NotConnected is closed, with "user" as the reason.
            if (device.NotConnected)
                device.Connect();
            else
                device.Close("user");
        }
        #endregion

        #region Section - Device Navigators and Menu
        protected virtual void SubscribeDeviceNavigatorEvents(IDeviceNavigator value)
        {
            if (value == null)
                return;

            // The navigator's connect toggle uses the protected handler, so it acts on the
            // window's selected device, not on the navigator's own.
            value.SelectedDeviceConnectToggle += EventHandlerDeviceManagerSelectedDeviceConnectToggle;
            value.SelectedDeviceConfigure += deviceNavigator_SelectedDeviceConfigure;
            value.ChangeMulticastGroupSubscription += deviceNavigator_ChangeMulticastGroupSubscription;
            value.ManageDeviceList += deviceNavigator_ManageDeviceList;
        }

        protected virtual void UnsubscribeDeviceNavigatorEvents(IDeviceNavigator value)
        {
            if (value == null)
                return;

            value.SelectedDeviceConnectToggle -= EventHandlerDeviceManagerSelectedDeviceConnectToggle;
            value.SelectedDeviceConfigure -= deviceNavigator_SelectedDeviceConfigure;
            value.ChangeMulticastGroupSubscription -= deviceNavigator_ChangeMulticastGroupSubscription;
            value.ManageDeviceList -= deviceNavigator_ManageDeviceList;
        }

        private void deviceNavigator_SelectedDeviceConfigure(object sender, EventArgs e) { ShowConfigureDialog(); }
        private void deviceNavigator_ChangeMulticastGroupSubscription(object sender, EventArgs e) { ShowManageGroupsDialog(); }
        private void deviceNavigator_ManageDeviceList(object sender, EventArgs e) { ShowManageDeviceListDialog(); }

        /// <summary>
        /// Routes the items of a main menu strip to the Show* methods.
        /// </summary>
        protected virtual void SubscribeDeviceMenuStripMainEvents(IDeviceMenuStripMain value)
        {
            // Several items share handlers with the navigators, so the menu and the navigators
            // open the same dialogs.
            value.ToolStripItemAboutClick += deviceMenuStripMain_AboutClick;
            value.ToolStripItemConfigureClick += deviceMenuStripMain_ConfigureClick;
            value.ToolStripItemPowerClick += deviceMenuStripMain_PowerClick;
            value.ToolStripItemSystemConnectClick += deviceMenuStripMain_SystemConnectClick;
            value.ToolStripItemDeviceConnectClick += EventHandlerDeviceManagerSelectedDeviceConnectToggle;
            value.ToolStripItemExitClick += deviceMenuStripMain_ExitClick;
            value.ToolStripItemManageDeviceListClick += deviceNavigator_ManageDeviceList;
            value.ToolStripItemOptionsAndSettingsClick += deviceMenuStripMain_OptionsAndSettingsClick;
            value.ToolStripItemStatusClick += deviceMenuStripMain_StatusClick;
            value.ToolStripItemToolsClick += deviceMenuStripMain_ToolsClick;
            value.ToolStripItemViewChangeLogClick += deviceMenuStripMain_ViewChangeLogClick;
            value.ToolStripItemManageGroupsClick += deviceNavigator_ChangeMulticastGroupSubscription;
            value.ToolStripItemAutomationClick += deviceMenuStripMain_AutomationClick;
            value.ToolStripItemTelvotecDeviceWizardClick += deviceMenuStripMain_DeviceWizardClick;
            value.ToolStripItemVisibleChanged += deviceMenuStripMain_VisibleChanged;
            value.ToolStripItemModeClick += deviceMenuStripMain_ModeClick;
            value.ToolStripItemSystemStatusClick += deviceMenuStripMain_SystemStatusClick;
            value.ToolStripItemCapAlertsClick += deviceMenuStripMain_CapAlertsClick;
        }

        protected virtual void UnsubscribeDeviceMenuStripMainEvents(IDeviceMenuStripMain value)
        {
            // Must mirror SubscribeDeviceMenuStripMainEvents; Dispose relies on it to detach every
            // menu handler.
            value.ToolStripItemAboutClick -= deviceMenuStripMain_AboutClick;
            value.ToolStripItemConfigureClick -= deviceMenuStripMain_ConfigureClick;
            value.ToolStripItemPowerClick -= deviceMenuStripMain_PowerClick;
            value.ToolStripItemSystemConnectClick -= deviceMenuStripMain_SystemConnectClick;
            value.ToolStripItemDeviceConnectClick -= EventHandlerDeviceManagerSelectedDeviceConnectToggle;
            value.ToolStripItemExitClick -= deviceMenuStripMain_ExitClick;
            value.ToolStripItemManageDeviceListClick -= deviceNavigator_ManageDeviceList;
            value.ToolStripItemOptionsAndSettingsClick -= deviceMenuStripMain_OptionsAndSettingsClick;
            value.ToolStripItemStatusClick -= deviceMenuStripMain_StatusClick;
            value.ToolStripItemToolsClick -= deviceMenuStripMain_ToolsClick;
            value.ToolStripItemViewChangeLogClick -= deviceMenuStripMain_ViewChangeLogClick;
            value.ToolStripItemManageGroupsClick -= deviceNavigator_ChangeMulticastGroupSubscription;
            value.ToolStripItemAutomationClick -= deviceMenuStripMain_AutomationClick;
            value.ToolStripItemTelvotecDeviceWizardClick -= deviceMenuStripMain_DeviceWizardClick;
            value.ToolStripItemVisibleChanged -= deviceMenuStripMain_VisibleChanged;
            value.ToolStripItemModeClick -= deviceMenuStripMain_ModeClick;
            value.ToolStripItemSystemStatusClick -= deviceMenuStripMain_SystemStatusClick;
            value.ToolStripItemCapAlertsClick -= deviceMenuStripMain_CapAlertsClick;
        }

        private void deviceMenuStripMain_AboutClick(object sender, EventArgs e) { ShowAboutBox(); }
        private void deviceMenuStripMain_ConfigureClick(object sender, EventArgs e) { ShowConfigureDialog(); }
        /// <summary>
        /// Acts on the window's selected device, which may be null.
        /// </summary>
        private void deviceMenuStripMain_PowerClick(object sender, EventArgs e) { HandleDevicePowerToggle(SelectedDevice); }
        private void deviceMenuStripMain_ExitClick(object sender, EventArgs e) { Close(); }
        private void deviceMenuStripMain_OptionsAndSettingsClick(object sender, EventArgs e) { ShowOptionsAndSettingsDialog(); }
        private void deviceMenuStripMain_StatusClick(object sender, EventArgs e) { ShowStatusDialog(); }
        private void deviceMenuStripMain_ToolsClick(object sender, EventArgs e) { ShowToolsDialog(); }
        private void deviceMenuStripMain_ViewChangeLogClick(object sender, EventArgs e) { ShowChangeLog(); }
        private void deviceMenuStripMain_AutomationClick(object sender, EventArgs e) { ShowAutomationDialog(); }
        private void deviceMenuStripMain_DeviceWizardClick(object sender, EventArgs e) { ShowDeviceWizardDialog(); }
        private void deviceMenuStripMain_VisibleChanged(object sender, EventArgs e) { DeviceMenuStripMain_ToolStripItemVisibleChanged(sender, e); }
        private void deviceMenuStripMain_SystemStatusClick(object sender, EventArgs e) { ShowSystemStatusDialog(); }
        private void deviceMenuStripMain_CapAlertsClick(object sender, EventArgs e) { ShowCapAlertsDialog(); }

        private void deviceMenuStripMain_SystemConnectClick(object sender, EventArgs e)
        {
            // With no manager or an empty device list the item does nothing.
            if (deviceManager == null || deviceManager.DeviceCount == 0)
                return;

            // Toggles the whole system: a connected manager is closed, otherwise connected.
            if (deviceManager.Connected)
                deviceManager.Close();
            else
                deviceManager.Connect();
        }

        /// <summary>
        /// The Mode item closes the window to switch the program's mode.
        /// </summary>
        private void deviceMenuStripMain_ModeClick(object sender, EventArgs e)
        {
            // The flag is set before Close so code that runs on closing can see it. OnFormClosing
            // still asks before closing, because it checks only Restarting.
            SwitchMode = true;
            Close();
        }

        /// <summary>
        /// A tool strip was shown or hidden from the menu.
        /// </summary>
        protected virtual void DeviceMenuStripMain_ToolStripItemVisibleChanged(object sender, EventArgs e)
        {
        }
        #endregion

        #region Section - Dialogs
        /// <summary>
        /// Every Show* method reports the feature as not implemented until a derived window
        /// overrides it.
        /// </summary>
        protected virtual void ShowAboutBox() { ShowNotImplementedDialog(); }
        protected virtual void ShowConfigureDialog() { ShowNotImplementedDialog(); }
        protected virtual void ShowManageDeviceListDialog() { ShowNotImplementedDialog(); }
        protected virtual void ShowManageGroupsDialog() { ShowNotImplementedDialog(); }
        protected virtual void ShowAutomationDialog() { ShowNotImplementedDialog(); }
        protected virtual void ShowAutomationEventStatusDialog() { ShowNotImplementedDialog(); }
        protected virtual void ShowStatusDialog() { ShowNotImplementedDialog(); }
        protected virtual void ShowToolsDialog() { ShowNotImplementedDialog(); }
        protected virtual void ShowSystemStatusDialog() { ShowNotImplementedDialog(); }
        protected virtual void ShowCapAlertsDialog() { ShowNotImplementedDialog(); }
        protected virtual void ShowChangeLog() { ShowNotImplementedDialog(); }
        protected virtual void ShowDeviceWizardDialog() { ShowNotImplementedDialog(); }
        protected virtual void ShowOptionsAndSettingsDialog() { ShowNotImplementedDialog(); }

        /// <summary>
        /// Shows an options dialog as a child of this window; with reloadSettings the settings
        /// are read again when it was closed with OK.
        /// </summary>
        protected DialogResult ShowOptionsAndSettingsDialog(Form dialog, bool reloadSettings)
        {
            const string fcn = "::ShowOptionsAndSettingsDialog";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonControlsEventId.ProgramTrace, className + fcn);

            if (dialog == null)
                return DialogResult.None;

            // Listed as a child before the modal show, so it is in ChildFormList while open and
            // leaves it on close.
            addChildForm(dialog);
            SetChildFormStartPosition(dialog);
            DialogResult result = dialog.ShowDialog(this);
            // Settings are reloaded only when the dialog returned OK and the caller asked for it;
            // a null dialog returns None without showing anything.
            if (result == DialogResult.OK && reloadSettings)
                LoadSettings();
            return result;
        }

        /// <summary>
        /// Asks whether to exit; true cancels the closing.
        /// </summary>
        protected virtual bool ShowCancelClosingDialog()
        {
            DialogResult result = ShowMessageDialog("Do you want to exit " + Text + "?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            // Any answer other than Yes cancels the closing.
            return result != DialogResult.Yes;
        }
        #endregion

        #region Section - Settings
        /// <summary>
        /// Takes the settings of a previous version; runs once, when SettingUpgrade is set.
        /// </summary>
        protected virtual void UpgradeSettings()
        {
            const string fcn = "::UpgradeSettings";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonControlsEventId.ProgramTrace, className + fcn);

            // Each store is saved after its upgrade.
            CommonControls.Properties.Settings.Default.Upgrade();
            CommonControls.Properties.Settings.Default.Save();
            CommonLibrary.DataManager.Instance.Upgrade();
            // The flag is cleared before the final save, so the upgrade does not run on the next
            // start.
            CommonLibrary.DataManager.Instance.SettingUpgrade = false;
            CommonLibrary.DataManager.Instance.Save();
        }

        /// <summary>
        /// Restores the window's position, size and maximized state.
        /// </summary>
        protected virtual void LoadSettings()
        {
            const string fcn = "::LoadSettings";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonControlsEventId.ProgramTrace, className + fcn);

            Point location = CommonControls.Properties.Settings.Default.SettingFormMainPosition;
            // The saved position is used only when both coordinates are at or above PointZero;
            // otherwise the start position stays as it was.
            if (location.X >= PointZero.X && location.Y >= PointZero.Y)
            {
                StartPosition = FormStartPosition.Manual;
                Location = location;
            }

            Size size = CommonControls.Properties.Settings.Default.SettingFormMainSize;
            // A size equal to SizeZero is treated as never saved and leaves the current size.
            if (size != SizeZero)
                Size = size;

            Maximized = CommonControls.Properties.Settings.Default.SettingFormMainMaximized;
            // Maximizing happens after Location and Size are set, so those remain the bounds the
            // window restores to.
            if (Maximized)
                WindowState = FormWindowState.Maximized;
        }

        /// <summary>
        /// Saves the window's position, size (of the normal window) and maximized state, and the
        /// device list (the units' places set on the map).
        /// </summary>
        protected virtual void SaveSettings()
        {
            const string fcn = "::SaveSettings";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonControlsEventId.ProgramTrace, className + fcn);

            // The device list is saved first, together with the window layout.
            SaveDeviceManager();

            // When maximized or minimized, RestoreBounds gives the normal-window bounds. A
            // maximized window therefore saves the position and size it returns to, not the
            // full-screen bounds.
            Rectangle bounds = WindowState == FormWindowState.Normal ? Bounds : RestoreBounds;
            Maximized = WindowState == FormWindowState.Maximized;
            CommonControls.Properties.Settings.Default.SettingFormMainPosition = bounds.Location;
            CommonControls.Properties.Settings.Default.SettingFormMainSize = bounds.Size;
            CommonControls.Properties.Settings.Default.SettingFormMainMaximized = Maximized;
            CommonControls.Properties.Settings.Default.Save();
        }
        #endregion

        #region Section - Base Class Overrides
        protected override void OnLoad(EventArgs e)
        {
            const string fcn = "::OnLoad";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonControlsEventId.ProgramTrace, className + fcn);

            // Menu strips and navigators are looked for once, at load, so controls added later are
            // not wired.
            foreach (Control control in Controls)
                findMenuStripsAndNavigators(control);

            // Child windows neither upgrade nor load the main window's settings.
            if (!ChildForm)
            {
                try
                {
                    if (CommonLibrary.DataManager.Instance.SettingUpgrade)
                        UpgradeSettings();
                }
                catch (Exception ex)
                {
                    // A failed upgrade is only traced, so loading continues with the current
                    // settings.
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)CommonControlsEventId.ProgramException, className + fcn + ": " + ex.Message);
                }
                // The settings start the device manager's services, so without a device manager
                // they wait for one (or for the window being shown).
                if (deviceManager != null)
                    LoadSettings();
                else
                    settingsLoadPending = true;
            }

            // The base load runs after the settings are applied.
            base.OnLoad(e);
        }

        protected override void OnShown(EventArgs e)
        {
            // Covers a window shown with no manager yet: the deferred settings load now.
            if (settingsLoadPending)
            {
                settingsLoadPending = false;
                LoadSettings();
            }
            // The settings lay out the toolbars after the list has selected its unit, so the
            // selected unit's own toolbars are shown again, once the window is laid out (the
            // toolbar places saved then are the shown ones).
            HandleSelectedDeviceChanged();

            base.OnShown(e);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            const string fcn = "::OnFormClosing";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonControlsEventId.ProgramTrace, className + fcn);

            // The question is asked only for user closing (Close calls and the close box), not
            // while Restarting and not once another handler has cancelled.
            if (!e.Cancel && WarningOnFormClosingEnabled && !Restarting && e.CloseReason == CloseReason.UserClosing)
                e.Cancel = ShowCancelClosingDialog();

            // Settings are saved only when the closing goes ahead and this is not a child window.
            if (!e.Cancel && !ChildForm)
                SaveSettings();

            base.OnFormClosing(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            // KeyPreview is on, so keys released in child controls reach this hook.
            HandleKeyUp(e);
        }

        protected virtual void HandleKeyUp(KeyEventArgs e)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detaches from the menus, navigators, device and manager so none of them keeps
                // this window alive.
                foreach (IDeviceMenuStripMain menuStrip in deviceMenuStrips)
                    UnsubscribeDeviceMenuStripMainEvents(menuStrip);
                deviceMenuStrips.Clear();
                foreach (IDeviceNavigator navigator in deviceNavigators)
                    UnsubscribeDeviceNavigatorEvents(navigator);
                deviceNavigators.Clear();
                UnsubscribeSelectedDeviceEvents(selectedDevice);
                UnsubscribeDeviceManagerEvents(deviceManager);
                // A copy is walked so the loop is not broken if disposing a notice removes it from
                // the list through timeoutDialog_FormClosed.
                foreach (DeviceDialogCommunicationTimeout dialog in DeviceCommunicationTimeoutDialogList.ToArray())
                    dialog.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Section - Private Methods
        private void findMenuStripsAndNavigators(Control control)
        {
            if (control is IDeviceMenuStripMain)
            {
                // The Contains check keeps a control from being subscribed twice.
                if (!deviceMenuStrips.Contains((IDeviceMenuStripMain)control))
                {
                    deviceMenuStrips.Add((IDeviceMenuStripMain)control);
                    SubscribeDeviceMenuStripMainEvents((IDeviceMenuStripMain)control);
                }
                // The search does not go into a menu strip's children.
                return;
            }

            // Unlike a menu strip, a navigator's children are still searched for further strips
            // and navigators.
            if (control is IDeviceNavigator && !deviceNavigators.Contains((IDeviceNavigator)control))
            {
                deviceNavigators.Add((IDeviceNavigator)control);
                SubscribeDeviceNavigatorEvents((IDeviceNavigator)control);
            }

            foreach (Control child in control.Controls)
                findMenuStripsAndNavigators(child);
        }

        private void setDeviceManager(Control control)
        {
            // The first device manager control found in a branch takes the manager, and its
            // children are not searched.
            if (control is IDeviceManagerUserControl)
            {
                ((IDeviceManagerUserControl)control).DeviceManager = deviceManager;
                return;
            }

            foreach (Control child in control.Controls)
                setDeviceManager(child);
        }

        private void setSelectedDevice(Control control)
        {
            // Device manager controls and menu strips are skipped with their whole subtree; they
            // do not take the selected device.
            if (control is IDeviceManagerUserControl || control is IDeviceMenuStripMain)
                return;

            // A device control takes the selected device, and its own children are not searched.
            if (control is IDeviceUserControl)
            {
                ((IDeviceUserControl)control).Device = selectedDevice;
                return;
            }

            foreach (Control child in control.Controls)
                setSelectedDevice(child);
        }

        private void marshal(System.Action action)
        {
            // Events arriving after disposal are dropped.
            if (IsDisposed)
                return;

            // Off the window's thread the call is posted with BeginInvoke and runs later. Without
            // a window handle it is dropped. On the window's thread it runs at once.
            if (InvokeRequired)
            {
                if (IsHandleCreated)
                    BeginInvoke(action);
                return;
            }
            action();
        }

        private void deviceManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The name is read before marshalling, so the posted call never touches a null event
            // argument.
            string propertyName = e != null ? e.PropertyName : string.Empty;
            marshal(() => HandleDeviceManagerPropertyChanged(propertyName));
        }

        private void selectedDevice_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A null argument is replaced with an empty-name one, meaning all properties.
            marshal(() => HandleSelectedDevicePropertyChanged(e ?? new PropertyChangedEventArgs(string.Empty)));
        }

        private void multicaster_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string propertyName = e != null ? e.PropertyName : string.Empty;
            marshal(() => HandleMulticasterPropertyChanged(propertyName));
        }

        private void routingSchemeManager_RoutingSchemeChanged(object sender, EventArgs e)
        {
            marshal(HandleRoutingSchemeChanged);
        }

        private void deviceManager_DeviceCommunicationTimeout(object sender, DeviceCommunicationTimeoutEventArgs e)
        {
            // The sender is captured with the arguments so the handler sees the original source.
            marshal(() => HandleDeviceCommunicationTimeout(sender, e));
        }

        private void deviceManager_AutomationExecuted(object sender, AutomationEventArgs e)
        {
            marshal(() => HandleDeviceManagerAutomationExecuted(sender, e));
        }

        private void deviceManager_AutomationEventsChanged(object sender, EventArgs e)
        {
            marshal(() => HandleDeviceManagerAutomationEventsChanged(sender, e));
        }

        private void deviceManager_AutomationActiveStateChanged(object sender, EventArgs e)
        {
            marshal(() => HandleDeviceManagerAutomationEventActiveStateChanged(sender, e));
        }

        private void progressChanged(object sender, ProgressChangedEventArgs e)
        {
            marshal(() => HandleProgressChanged(e));
        }

        private void runWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            marshal(() => HandleRunWorkerCompleted(e));
        }

        /// <summary>
        /// The spring label takes the free width, so the warning and error labels sit at the right
        /// end and stay hidden until given text.
        /// </summary>
        private void InitializeComponent()
        {
            this.StatusStripFormMain = new StatusStrip();
            this.toolStripStatusLabelSpring = new ToolStripStatusLabel();
            this.toolStripStatusLabelWarning = new ToolStripStatusLabel();
            this.toolStripStatusLabelError = new ToolStripStatusLabel();
            this.SuspendLayout();

            this.toolStripStatusLabelSpring.Name = "toolStripStatusLabelSpring";
            this.toolStripStatusLabelSpring.Spring = true;
            this.toolStripStatusLabelSpring.TextAlign = ContentAlignment.MiddleLeft;
            this.toolStripStatusLabelWarning.Name = "toolStripStatusLabelWarning";
            this.toolStripStatusLabelWarning.ForeColor = Color.DarkOrange;
            this.toolStripStatusLabelWarning.Visible = false;
            this.toolStripStatusLabelError.Name = "toolStripStatusLabelError";
            this.toolStripStatusLabelError.ForeColor = Color.Red;
            this.toolStripStatusLabelError.Visible = false;

            this.StatusStripFormMain.Name = "StatusStripFormMain";
            this.StatusStripFormMain.Dock = DockStyle.Bottom;
            this.StatusStripFormMain.Items.AddRange(new ToolStripItem[] {
                this.toolStripStatusLabelSpring, this.toolStripStatusLabelWarning, this.toolStripStatusLabelError });

            this.Controls.Add(this.StatusStripFormMain);
            this.KeyPreview = true;
            this.Name = className;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
