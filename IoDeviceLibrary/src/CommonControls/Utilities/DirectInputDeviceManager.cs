namespace CommonControls.Utilities
{
    using CommonLibrary;
    using Microsoft.DirectX.DirectInput;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Timers;

    /// -----------------------------------------------------------------------------------------------------------------
    /// <summary>
    /// Wrapper class for management of direct input devices.
    /// </summary>
    /// -----------------------------------------------------------------------------------------------------------------
    [ComVisible(false)]
    public class DirectInputDeviceManager : IDisposable
    {
        #region Constants...
        /// <summary>
        /// Name of this class used when logging trace events from within this class.
        /// </summary>
        private const string className = "DirectInputDeviceManager";

        /// <summary>
        /// Default device class enumerations.
        /// </summary>
        public const DeviceClass DEFAULT_DEVICE_CLASS = DeviceClass.GameControl;

        /// <summary>
        /// Default device class flags.
        /// </summary>
        public const EnumDevicesFlags DEFAULT_DEVICE_FLAGS = EnumDevicesFlags.AttachedOnly;

        /// <summary>
        /// Default cooperative level flags.
        /// </summary>
        public const CooperativeLevelFlags DEFAULT_COOPERATIVE_LEVEL_FLAGS = CooperativeLevelFlags.Background | CooperativeLevelFlags.NonExclusive;

        /// <summary>
        /// Default value of joystick maximum range.
        /// </summary>
        public const int DEFAULT_JOYSTICK_MAXIMUM = 125;

        /// <summary>
        /// Default value of joystick minimum range.
        /// </summary>
        public const int DEFAULT_JOYSTICK_MINIMUM = -DEFAULT_JOYSTICK_MAXIMUM;

        /// <summary>
        /// Default direct input device polling rate (in milliseconds).
        /// </summary>
        public const double DEFAULT_POLL_RATE = 100;
        #endregion

        #region Events...
        /// <summary>
        /// Event that occurs when the current joystick state has changed.
        /// </summary>
        public event PropertyChangedEventHandler JoystickStateChanged;

        /// <summary>
        /// Event that is posted when a direct input device has been acquired or released.
        /// </summary>
        public event EventHandler DirectInputDeviceAcquiredChanged;

        /// <summary>
        /// Event that is posted when the direct input device list has changed.
        /// </summary>
        public event EventHandler DirectInputDeviceListChanged;
        #endregion

        #region Properties...
        /// <summary>
        /// Gets or sets the type of the direct input device(s) being managed.
        /// </summary>
        /// <value>The type of the direct input device(s).</value>
        public DeviceClass DirectInputDeviceClass
        {
            // Read only when the device list is rebuilt, so a change takes effect on the next
            // UpdateDirectInputDeviceList. LoadOptionSettings checks for game controllers whatever
            // this holds.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the enum device flags to be applied to direct input devices being managed.
        /// </summary>
        /// <value>The enum device flags.</value>
        public EnumDevicesFlags DirectInputDeviceFlags
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the currently acquired cooperative level flags of managed direct input devices.
        /// </summary>
        /// <value>The cooperative level flags.</value>
        public CooperativeLevelFlags DirectInputCooperativeLevelFlags
        {
            // Applied only inside AcquireDirectInputDevice, so a change reaches the device after
            // it is acquired again. The default, Background with NonExclusive, lets the device be
            // read while the application lacks focus and shared with other programs.
            get;
            set;
        }

        /// <summary>
        /// Gets the currently active direct input device.
        /// </summary>
        /// <value>The active direct input device.</value>
        public Device DirectInputDeviceAcquired
        {
            // Null whenever no device is held. Set and cleared only by AcquireDirectInputDevice
            // and ReleaseDirectInputDevice.
            get;
            private set;
        }

        /// <summary>
        /// Gets the direct input device list for device types and flags being managed.
        /// </summary>
        /// <value>The direct input device list.</value>
        public List<DeviceInstance> DirectInputDeviceList
        {
            // Never null after construction. It is replaced as a whole rather than edited, so a
            // loop already walking the old list is not disturbed by a refresh.
            get;
            private set;
        }
        #endregion

        #region Variables...

        /// <summary>
        /// Static singleton instance of this class.
        /// </summary>
        private static DirectInputDeviceManager instance;

        /// <summary>
        /// Polling timer for demanding device data.
        /// </summary>
        private System.Timers.Timer directInputDevicePollTimer;

        /// <summary>
        /// Handle to elapsed direct input device polling timer event.
        /// </summary>
        private ElapsedEventHandler directInputDevicePollTimerElapsedHandler;

        /// <summary>
        /// Timing poll rate for updating information for acquired direct input device.
        /// </summary>
        private double pollRate;

        /// <summary>
        /// Lock object for acquiring direct input device.
        /// </summary>
        private object acquireLock;

        /// <summary>
        /// Current value of dead zone for controlling sensitivity of player movement.
        /// </summary>
        private int deadZone;
        #endregion

        #region Properties...
        /// <summary>
        /// Gets the current value of joystic state.
        /// </summary>
        /// <value>The current joystick state.</value>
        public JoystickState CurrentJoystickState
        {
            // Holds the last polled state that differed from its predecessor. The poll handler
            // compares against it and replaces it only when something changed.
            get;
            private set;
        }

        /// <summary>
        /// Gets the current container of joystick capabilities.
        /// </summary>
        /// <value>The current joystick capabilities.</value>
        public DeviceCaps CurrentJoystickCapabilities
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the maximum range values for acquired direct input joystick device axes.
        /// </summary>
        /// <value>The joystick range maximum.</value>
        public int JoystickMaximum
        {
            // The range is pushed to the axes only at acquire time, so changing this or
            // JoystickMinimum needs a new acquire. The defaults give -125 to 125, so a centred
            // stick reads near zero.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the minimum range values for acquired joystick device axes.
        /// </summary>
        /// <value>The joystick range minimum.</value>
        public int JoystickMinimum
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the poll rate in milliseconds for demanding updates on acquired direct input devices.  The interval may be 
        /// limited by system capability.
        /// </summary>
        /// <value>The poll rate.</value>
        public double PollRate
        {
            get
            {
                return this.pollRate;
            }

            set
            {
                this.pollRate = value;

                // The timer is null only after Dispose; the value is still kept for saving.
                if (this.directInputDevicePollTimer != null)
                {
                    // System.Timers.Timer throws for an interval of zero or less. Changing the
                    // interval of a running timer restarts its countdown.
                    this.directInputDevicePollTimer.Interval = value;
                }
            }
        }

        /// <summary>
        /// Sets a value for the dead zone for use with generating movement for the associated PTZ camera.
        /// This sets the dead zone for all axes.
        /// </summary>
        /// <value>The dead zone.</value>
        public int DeadZone
        {
            get
            {
                return this.deadZone;
            }

            set
            {
                // Equal values are ignored. AcquireDirectInputDevice reapplies the stored dead
                // zone itself, so a value set before any device is held is not lost.
                if (this.deadZone != value)
                {
                    setDeadZone(value);
                }
            }
        }

        /// <summary>
        /// Sets a value indicating whether to invert tilt axis for PTZ camera.
        /// </summary>
        /// <value><c>true</c> to invert tilt axis; otherwise, <c>false</c>.</value>
        public bool InvertTiltAxis
        {
            // This and CameraZoom are only stored and persisted; nothing in this class applies
            // them to axis data.
            get;
            set;
        }

        /// <summary>
        /// Sets a value indicating whether [camera zoom].
        /// </summary>
        /// <value><c>true</c> if [camera zoom]; otherwise, <c>false</c>.</value>
        public bool CameraZoom
        {
            get;
            set;
        }
        #endregion

        #region Methods...
        /// <summary>
        /// Singleton property to get the singleton instance of this class.
        /// </summary>
        public static DirectInputDeviceManager Instance
        {
            get
            {
                // Both branches build the same manager. The Windows version test (below 6.2 or
                // not) only decides whether the trace line is written.
                if (instance == null)
                {
                    // Check if the current version of windows is anything prior to Windows 8...
                    if (Environment.OSVersion.Version.Major < 6 || (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor < 2))
                    {
                        // Instantiate the singleton instance of the DirectInputDeviceManager and return it...
                        instance = new DirectInputDeviceManager();
                    }
                    else
                    {
                        // Written only on Windows 6.2 and later.
                        Debugging.TRACE_EVENT(TraceEventType.Information, CommonConstants.TRACE_EVENT_MAIN, "DirectInputDeviceManager::Instance.get:Todo: Add XNA support here");
                        instance = new DirectInputDeviceManager();
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Releases all resources used by the <see cref="T:CommonControls.Utilities.DirectInputDeviceManager"/> object.
        /// </summary>
        public virtual void Dispose()
        {
            string method = "::Dispose";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonConstants.TRACE_EVENT_MAIN_FUNC, className + method);

            // A null timer means Dispose already ran, so a second call goes straight to release.
            if (this.directInputDevicePollTimer != null)
            {
                if (this.directInputDevicePollTimerElapsedHandler != null)
                {
                    // The handler is detached before the timer is stopped and disposed.
                    this.directInputDevicePollTimer.Elapsed -= this.directInputDevicePollTimerElapsedHandler;
                }

                this.directInputDevicePollTimer.Stop();
                this.directInputDevicePollTimer.Enabled = false;
                this.directInputDevicePollTimer.Dispose();
                // Cleared so that PollRate, startPolling and stopPolling skip the timer from now
                // on.
                this.directInputDevicePollTimer = null;
            }

            // Runs after the timer is gone, so its own stopPolling returns at once.
            ReleaseDirectInputDevice();
        }

        /// <summary>
        /// Acquires the direct input device for specified instance GUID.
        /// </summary>
        /// <param name="deviceInstanceGuid">The device instance GUID.</param>
        public void AcquireDirectInputDevice(Guid deviceInstanceGuid)
        {
            string method = "::AcquireDirectInputDevice";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonConstants.TRACE_EVENT_MAIN_FUNC, className + method);

            // Nothing to do if the requested device is already acquired...
            if (DirectInputDeviceAcquired != null && deviceInstanceGuid == DirectInputDeviceAcquired.DeviceInformation.InstanceGuid)
            {
                // For the same device nothing is released or re-saved, and no event fires.
                return;
            }

            // Only acquisition takes this lock.
            lock (acquireLock)
            {
                try
                {
                    // The current device is released before the search. A GUID missing from
                    // DirectInputDeviceList therefore leaves nothing acquired, even if a device
                    // was held before. The search uses the list from the last
                    // UpdateDirectInputDeviceList, not a fresh enumeration.
                    ReleaseDirectInputDevice();

                    foreach (DeviceInstance deviceInstance in DirectInputDeviceList)
                    {
                        if (deviceInstanceGuid == deviceInstance.InstanceGuid)
                        {
                            DirectInputDeviceAcquired = new Device(deviceInstance.InstanceGuid);
                            // IntPtr.Zero passes no window handle. Cooperative level, data format,
                            // ranges, dead zone and axis mode all go in before Acquire, since
                            // DirectInput refuses a data format change on an acquired device.
                            DirectInputDeviceAcquired.SetCooperativeLevel(IntPtr.Zero, DirectInputCooperativeLevelFlags);
                            DirectInputDeviceAcquired.SetDataFormat(DeviceDataFormat.Joystick);

                            // NOTE: For Direct Input Joysticks we need to set the ranges on all axes being used for camera PTZ...
                            foreach (DeviceObjectInstance deviceObject in DirectInputDeviceAcquired.Objects)
                            {
                                // The low two bits of the object id pick out axis objects, so
                                // buttons and hats get no range. With the defaults every axis
                                // reports -125 to 125.
                                if (((int)deviceObject.ObjectId & 0x00000003) != 0)
                                {
                                    DirectInputDeviceAcquired.Properties.SetRange(ParameterHow.ById, (int)deviceObject.ObjectId, new InputRange(JoystickMinimum, JoystickMaximum));
                                }
                            }

                            // Set the dead zone given paramerer value...
                            setDeadZone(deadZone);

                            // Absolute mode makes axes report position rather than movement since
                            // the last read.
                            DirectInputDeviceAcquired.Properties.AxisModeAbsolute = true;
                            DirectInputDeviceAcquired.Acquire();
                            // Polling starts only after Acquire. startPolling reads the device
                            // state at once and expects DirectInputDeviceAcquired to be set.
                            startPolling();
                            // Every successful acquire persists all options plus this device's
                            // GUID, so the next LoadOptionSettings tries this device first.
                            SaveOptionSettings();

                            if (DirectInputDeviceAcquiredChanged != null)
                            {
                                // EventArgs is null here and in ReleaseDirectInputDevice, so
                                // handlers must not read it.
                                DirectInputDeviceAcquiredChanged(this, null);
                            }

                            break;
                        }
                    }

                    // Set only if a matching GUID was found and every setup step succeeded.
                    if (DirectInputDeviceAcquired != null)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Critical, CommonConstants.TRACE_EVENT_MAIN, className + method + ": Acquired direct input device: " + DirectInputDeviceAcquired.DeviceInformation.InstanceName);
                    }
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, CommonConstants.TRACE_EVENT_IMPORTANT, className + method + ": " + ex.Message);
                    // A failure part-way drops the half-configured device. The released event
                    // fires if the device had already been assigned.
                    ReleaseDirectInputDevice();
                }
            }
        }

        /// <summary>
        /// Releases the direct input device if previously acquired.
        /// </summary>
        public void ReleaseDirectInputDevice()
        {
            string method = "::ReleaseDirectInputDevice";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonConstants.TRACE_EVENT_MAIN_FUNC, className + method);

            // Polling stops even when no device is held, so the timer is idle after this call
            // either way.
            stopPolling();

            if (DirectInputDeviceAcquired == null)
            {
                return;
            }

            try
            {
                string deviceInstanceName = "Releasing direct input device: " + DirectInputDeviceAcquired.DeviceInformation.InstanceName;
                Debugging.TRACE_EVENT(TraceEventType.Critical, CommonConstants.TRACE_EVENT_MAIN, className + method + ": " + deviceInstanceName);

                // Unacquire comes before Dispose. The property is cleared before the event, so
                // handlers see no device.
                DirectInputDeviceAcquired.Unacquire();
                DirectInputDeviceAcquired.Dispose();
                DirectInputDeviceAcquired = null;

                if (DirectInputDeviceAcquiredChanged != null)
                {
                    DirectInputDeviceAcquiredChanged(this, null);
                }
            }
            catch (Exception ex)
            {
                // Failures are only traced; callers get no error.
                Debugging.TRACE_EVENT(TraceEventType.Error, CommonConstants.TRACE_EVENT_IMPORTANT, className + method + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Updates the list of direct input devices for device class and flags.
        /// </summary>
        public void UpdateDirectInputDeviceList()
        {
            string method = "::UpdateDirectInputDeviceList";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonConstants.TRACE_EVENT_MAIN_FUNC, className + method);

            try
            {
                bool processed = false;
                List<DeviceInstance> tempDeviceInstanceList = new List<DeviceInstance>();
                // Fresh enumeration of attached devices for the configured class and flags.
                DeviceList deviceList = Manager.GetDevices(DirectInputDeviceClass, DirectInputDeviceFlags);

                foreach (DeviceInstance device in deviceList)
                {
                    tempDeviceInstanceList.Add(device);
                }

                // Only the set of instance GUIDs counts, so a reordering of the same devices is
                // not a change and raises no event.
                if (tempDeviceInstanceList.Count != DirectInputDeviceList.Count)
                {
                    processed = true;
                }
                else
                {
                    foreach (DeviceInstance newDeviceInstance in tempDeviceInstanceList)
                    {
                        bool found = false;

                        foreach (DeviceInstance oldDeviceInstance in DirectInputDeviceList)
                        {
                            if (newDeviceInstance.InstanceGuid == oldDeviceInstance.InstanceGuid)
                            {
                                found = true;
                                break;
                            }
                        }

                        if (!found)
                        {
                            processed = true;
                            break;
                        }
                    }
                }

                if (processed)
                {
                    // The acquired device is not released here even if it dropped out of the list;
                    // only a failed poll does that.
                    DirectInputDeviceList = tempDeviceInstanceList;
                    // Raised on the calling thread with null EventArgs.
                    OnDirectInputDeviceListChanged(null);
                }
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, CommonConstants.TRACE_EVENT_IMPORTANT, className + method + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Load option settings for direct input device.
        /// </summary>
        public void LoadOptionSettings()
        {
            string method = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonConstants.TRACE_EVENT_MAIN_FUNC, className + method);

            try
            {
                // A stored poll rate of zero or less makes the timer throw. That skips the rest of
                // the load, leaving no device acquired.
                this.PollRate = Properties.Settings.Default.SettingDirectInputDevicePollRate;
                // The dead zone is stored before any acquire, so AcquireDirectInputDevice applies
                // it.
                this.DeadZone = Properties.Settings.Default.SettingDirectInputDeviceDeadZone;
                this.InvertTiltAxis = Properties.Settings.Default.SettingDirectInputInvertTiltAxis;
                this.CameraZoom = Properties.Settings.Default.SettingDirectInputCameraZoom;

                // Only checks that some game controller is attached. The search itself walks
                // DirectInputDeviceList, which must already be filled.
                DeviceList deviceList = Manager.GetDevices(DeviceClass.GameControl, DirectInputDeviceFlags);

                if (deviceList != null && deviceList.Count > 0)
                {
                    // First try to acquire the device that was previously acquired...
                    Guid deviceInstanceGuid = Properties.Settings.Default.SettingDirectInputDeviceInstanceGuid;
                    // Acquiring saves settings at once, so the stored GUID is overwritten by
                    // whatever ends up held.
                    AcquireDirectInputDevice(deviceInstanceGuid);

                    if (DirectInputDeviceAcquired == null)
                    {
                        // Failed to acquire previously known device so try to find a joystick...
                        Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + method + ": Failed to acquire direct input device GUID: " + deviceInstanceGuid.ToString());

                        // Falls back to the first joystick or gamepad in list order; other device
                        // types are never picked. If none is found, nothing stays acquired.
                        foreach (DeviceInstance deviceInstance in DirectInputDeviceList)
                        {
                            if (deviceInstance.DeviceType == DeviceType.Joystick || deviceInstance.DeviceType == DeviceType.Gamepad)
                            {
                                AcquireDirectInputDevice(deviceInstance.InstanceGuid);
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, CommonConstants.TRACE_EVENT_IMPORTANT, className + method + ": Error loading option settings: " + ex.ToString());
            }
        }

        /// <summary>
        /// Save option settings for direct input devices.
        /// </summary>
        public void SaveOptionSettings()
        {
            string method = "::SaveOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonConstants.TRACE_EVENT_MAIN_FUNC, className + method);

            try
            {
                // Runs on every acquire as well as for outside callers, and writes all four
                // options each time.
                Properties.Settings.Default.SettingDirectInputDevicePollRate = this.PollRate;
                Properties.Settings.Default.SettingDirectInputDeviceDeadZone = this.DeadZone;
                Properties.Settings.Default.SettingDirectInputInvertTiltAxis = this.InvertTiltAxis;
                Properties.Settings.Default.SettingDirectInputCameraZoom = this.CameraZoom;

                // When nothing is held, the default Guid value is stored.
                Guid deviceInstanceGuid = new Guid();

                if (DirectInputDeviceAcquired != null)
                {
                    deviceInstanceGuid = DirectInputDeviceAcquired.DeviceInformation.InstanceGuid;
                }

                Properties.Settings.Default.SettingDirectInputDeviceInstanceGuid = deviceInstanceGuid;

                // Persists the user settings. Exceptions are traced only.
                Properties.Settings.Default.Save();
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, CommonConstants.TRACE_EVENT_IMPORTANT, className + method + ": Error saving option settings: " + ex.ToString());
            }
        }

        /// <summary>
        /// Gets the direct input device description for specified direct input instance GUID.
        /// </summary>
        /// <param name="instanceGuid">The instance GUID.</param>
        /// <returns>String representation of direct input device description.</returns>
        public string GetDirectInputDeviceDescription(Guid instanceGuid)
        {
            string method = "::SaveOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonConstants.TRACE_EVENT_MAIN_FUNC, className + method);

            // Returns an empty string when the GUID is not in the current list.
            foreach (DeviceInstance deviceInstance in DirectInputDeviceList)
            {
                if (deviceInstance.InstanceGuid == instanceGuid)
                {
                    // One "Label: value" line per field, each ending with Environment.NewLine.
                    string description = "Instance Name: " + deviceInstance.InstanceName + Environment.NewLine;
                    description += "Product Name: " + deviceInstance.ProductName + Environment.NewLine;
                    description += "Device Type: " + deviceInstance.DeviceType.ToString() + Environment.NewLine;
                    description += "Device SubType: " + deviceInstance.DeviceSubType.ToString() + Environment.NewLine;
                    description += "Instance Guid: " + deviceInstance.InstanceGuid.ToString() + Environment.NewLine;
                    description += "Product Guid: " + deviceInstance.ProductGuid.ToString() + Environment.NewLine;
                    description += "Usage: " + deviceInstance.Usage.ToString() + Environment.NewLine;
                    description += "Usage Page: " + deviceInstance.UsagePage.ToString() + Environment.NewLine;
                    description += "FFDriverGuid: " + deviceInstance.FFDriverGuid.ToString() + Environment.NewLine;

                    return description;
                }
            }

            return string.Empty;
        }
        #endregion

        #region Constructor(s)

        /// <summary>
        /// Prevents a default instance of the <see cref="CommonControls.Utilities.DirectInputDeviceManager"/> class from being created.
        /// </summary>
        protected DirectInputDeviceManager()
        {
            string method = "::DirectInputDeviceManager";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonConstants.TRACE_EVENT_MAIN_FUNC, className + method);

            // Created first, because LoadOptionSettings below may acquire a device, which locks on
            // it.
            this.acquireLock = new object();

            // Must be non-null before UpdateDirectInputDeviceList compares counts against it.
            this.DirectInputDeviceList = new List<DeviceInstance>();
            this.JoystickMaximum = DEFAULT_JOYSTICK_MAXIMUM;
            this.JoystickMinimum = DEFAULT_JOYSTICK_MINIMUM;
            this.DirectInputDeviceClass = DEFAULT_DEVICE_CLASS;
            this.DirectInputDeviceFlags = DEFAULT_DEVICE_FLAGS;
            this.DirectInputCooperativeLevelFlags = DEFAULT_COOPERATIVE_LEVEL_FLAGS;
            
            // Placeholder states until a device is acquired; startPolling replaces them.
            this.CurrentJoystickState = new JoystickState();
            this.CurrentJoystickCapabilities = new DeviceCaps();
            this.DirectInputDeviceAcquired = null;

            this.directInputDevicePollTimerElapsedHandler = new ElapsedEventHandler(directInputDevicePollTimer_Elapsed);
            // The timer must exist before PollRate is set, or the interval would not reach it. It
            // starts disabled, and only startPolling enables it.
            this.directInputDevicePollTimer = new System.Timers.Timer();
            this.directInputDevicePollTimer.AutoReset = true;
            this.directInputDevicePollTimer.Enabled = false;
            this.PollRate = DEFAULT_POLL_RATE;
            // Elapsed is raised on a thread-pool thread, since no SynchronizingObject is set.
            // JoystickStateChanged handlers therefore run off the UI thread and must marshal
            // before touching Windows Forms controls.
            this.directInputDevicePollTimer.Elapsed += this.directInputDevicePollTimerElapsedHandler;

            // The device list is filled before options are loaded because acquisition searches it.
            // Events raised during construction reach no handlers, since none can be attached yet.
            UpdateDirectInputDeviceList();
            // This may acquire a device and start polling before Instance returns.
            LoadOptionSettings();
        }
        #endregion

        #region Protected Methods...
        /// <summary>
        /// Fires the <see cref="DirectInputDeviceListChanged"/> event.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected void OnDirectInputDeviceListChanged(EventArgs e)
        {
            string method = "::OnDirectInputDeviceListChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonConstants.TRACE_EVENT_MAIN_FUNC, className + method);

            if (DirectInputDeviceListChanged != null)
            {
                DirectInputDeviceListChanged(this, e);
            }
        }
        #endregion

        #region Private Methods...
        /// <summary>
        /// Fires the <see cref="JoystickStateChanged"/> event.
        /// </summary>
        /// <param name="propertyName">Name of the property that changed.</param>
        protected virtual void OnJoystickStateChanged(string propertyName)
        {
            string method = "::OnJoystickStateChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonConstants.TRACE_EVENT_MAIN_FUNC, className + method);

            if (JoystickStateChanged != null)
            {
                JoystickStateChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Sets all axes dead zone to the specified value on the acquired device, if any.
        /// </summary>
        /// <param name="value">The dead zone value.</param>
        private void setDeadZone(int value)
        {
            string method = "::setDeadZone";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonConstants.TRACE_EVENT_MAIN_FUNC, className + method);

            // Stored even with no device held, so the next acquire can apply it.
            this.deadZone = value;

            if (DirectInputDeviceAcquired != null)
            {
                // The divisor is the constant DEFAULT_POLL_RATE (100), not PollRate, so changing
                // that constant rescales every dead zone. The division is done in double, so a
                // dead zone of 5 gives 5 / 100 * 10000 = 500, and 1 gives 100 rather than 0.
                // DirectInput reads dead zones on a 0 to 10000 scale of the axis range, so 500 is
                // 5%.
                double normalizedValue = this.DeadZone / DEFAULT_POLL_RATE;
                normalizedValue *= 10000;

                foreach (DeviceObjectInstance deviceObject in DirectInputDeviceAcquired.Objects)
                {
                    // Same axis mask as the range setup in AcquireDirectInputDevice.
                    if (((int)deviceObject.ObjectId & 0x00000003) != 0)
                    {
                        // The cast truncates toward zero.
                        DirectInputDeviceAcquired.Properties.SetDeadZone(ParameterHow.ById, (int)deviceObject.ObjectId, (int)normalizedValue);
                    }
                }
            }
        }

        /// <summary>
        /// Starts polling timer for demanding acquired direct input device states.
        /// </summary>
        private void startPolling()
        {
            string method = "::startPolling";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonConstants.TRACE_EVENT_MAIN_FUNC, className + method);

            // Null only after Dispose.
            if (this.directInputDevicePollTimer == null)
            {
                return;
            }

            // Seeds the comparison base so the first tick reports only changes made after acquire.
            // This requires a device to be held.
            CurrentJoystickState = DirectInputDeviceAcquired.CurrentJoystickState;
            CurrentJoystickCapabilities = DirectInputDeviceAcquired.Caps;
            // An empty property name tells handlers that all of the state may have changed. The
            // timer starts only after this notification.
            OnJoystickStateChanged(string.Empty);

            this.directInputDevicePollTimer.Enabled = true;
            this.directInputDevicePollTimer.Start();
        }

        /// <summary>
        /// Stops polling timer for demanding acquired direct input device states.
        /// </summary>
        private void stopPolling()
        {
            string method = "::stopPolling";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonConstants.TRACE_EVENT_MAIN_FUNC, className + method);

            if (this.directInputDevicePollTimer == null)
            {
                return;
            }

            this.directInputDevicePollTimer.Stop();
            this.directInputDevicePollTimer.Enabled = false;
        }

        /// <summary>
        /// Handles the elapsed event for direct input device polling timer.
        /// </summary>
        /// <param name="sender">The object that sent the event.</param>
        /// <param name="e">The event arguments.</param>
        private void directInputDevicePollTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            string method = "::directInputDevicePollTimer_Elapsed";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, CommonConstants.TRACE_EVENT_MAIN_FUNC, className + method);

            // A tick already queued can still arrive after release; this skips it.
            if (DirectInputDeviceAcquired == null)
            {
                return;
            }

            // Update the current joystick state from the device...
            try
            {
                // A failing poll, such as from an unplugged device, releases the device and stops
                // the timer.
                DirectInputDeviceAcquired.Poll();
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + method + ": Exception: " + ex.ToString());
                ReleaseDirectInputDevice();
            }

            // Rechecked because the catch above clears the device.
            if (DirectInputDeviceAcquired == null)
            {
                return;
            }

            // Read into a local so every comparison uses one snapshot.
            JoystickState newState = DirectInputDeviceAcquired.CurrentJoystickState;
            // Names are added in a fixed order, each at most once.
            List<string> propertyChanged = new List<string>();

            if (newState.ARx != CurrentJoystickState.ARx)
            {
                propertyChanged.Add("ARx");
            }

            if (newState.ARy != CurrentJoystickState.ARy)
            {
                propertyChanged.Add("ARy");
            }

            if (newState.ARz != CurrentJoystickState.ARz)
            {
                propertyChanged.Add("ARz");
            }

            if (newState.AX != CurrentJoystickState.AX)
            {
                propertyChanged.Add("AX");
            }

            if (newState.AY != CurrentJoystickState.AY)
            {
                propertyChanged.Add("AY");
            }

            if (newState.AZ != CurrentJoystickState.AZ)
            {
                propertyChanged.Add("AZ");
            }

            if (newState.FRx != CurrentJoystickState.FRx)
            {
                propertyChanged.Add("FRx");
            }

            if (newState.FRy != CurrentJoystickState.FRy)
            {
                propertyChanged.Add("FRy");
            }

            if (newState.FRz != CurrentJoystickState.FRz)
            {
                propertyChanged.Add("FRz");
            }

            if (newState.FX != CurrentJoystickState.FX)
            {
                propertyChanged.Add("FX");
            }

            if (newState.FY != CurrentJoystickState.FY)
            {
                propertyChanged.Add("FY");
            }

            if (newState.FZ != CurrentJoystickState.FZ)
            {
                propertyChanged.Add("FZ");
            }

            if (newState.Rx != CurrentJoystickState.Rx)
            {
                propertyChanged.Add("Rx");
            }

            if (newState.Ry != CurrentJoystickState.Ry)
            {
                propertyChanged.Add("Ry");
            }

            if (newState.Rz != CurrentJoystickState.Rz)
            {
                propertyChanged.Add("Rz");
            }

            if (newState.VRx != CurrentJoystickState.VRx)
            {
                propertyChanged.Add("VRx");
            }

            if (newState.VRy != CurrentJoystickState.VRy)
            {
                propertyChanged.Add("VRy");
            }

            if (newState.VRz != CurrentJoystickState.VRz)
            {
                propertyChanged.Add("VRz");
            }

            if (newState.VX != CurrentJoystickState.VX)
            {
                propertyChanged.Add("VX");
            }

            if (newState.VY != CurrentJoystickState.VY)
            {
                propertyChanged.Add("VY");
            }

            if (newState.VZ != CurrentJoystickState.VZ)
            {
                propertyChanged.Add("VZ");
            }

            if (newState.X != CurrentJoystickState.X)
            {
                propertyChanged.Add("X");
            }

            if (newState.Y != CurrentJoystickState.Y)
            {
                propertyChanged.Add("Y");
            }

            if (newState.Z != CurrentJoystickState.Z)
            {
                propertyChanged.Add("Z");
            }

            byte[] newButtons = newState.GetButtons();
            byte[] oldButtons = CurrentJoystickState.GetButtons();

            // Arrays of different length count as a change without comparing elements.
            if (newButtons.Length != oldButtons.Length)
            {
                propertyChanged.Add("Buttons");
            }
            else
            {
                for (int i = 0; i < newButtons.Length; i++)
                {
                    if (newButtons[i] != oldButtons[i])
                    {
                        propertyChanged.Add("Buttons");
                        break;
                    }
                }
            }

            int[] newDevices = newState.GetSlider();
            int[] oldDevices = CurrentJoystickState.GetSlider();

            if (newDevices.Length != oldDevices.Length)
            {
                propertyChanged.Add("Slider");
            }
            else
            {
                for (int i = 0; i < newDevices.Length; i++)
                {
                    if (newDevices[i] != oldDevices[i])
                    {
                        propertyChanged.Add("Slider");
                        break;
                    }
                }
            }

            newDevices = newState.GetVSlider();
            oldDevices = CurrentJoystickState.GetVSlider();

            if (newDevices.Length != oldDevices.Length)
            {
                propertyChanged.Add("VSlider");
            }
            else
            {
                for (int i = 0; i < newDevices.Length; i++)
                {
                    if (newDevices[i] != oldDevices[i])
                    {
                        propertyChanged.Add("VSlider");
                        break;
                    }
                }
            }

            newDevices = newState.GetASlider();
            oldDevices = CurrentJoystickState.GetASlider();

            if (newDevices.Length != oldDevices.Length)
            {
                propertyChanged.Add("ASlider");
            }
            else
            {
                for (int i = 0; i < newDevices.Length; i++)
                {
                    if (newDevices[i] != oldDevices[i])
                    {
                        propertyChanged.Add("ASlider");
                        break;
                    }
                }
            }

            newDevices = newState.GetFSlider();
            oldDevices = CurrentJoystickState.GetFSlider();

            if (newDevices.Length != oldDevices.Length)
            {
                propertyChanged.Add("FSlider");
            }
            else
            {
                for (int i = 0; i < newDevices.Length; i++)
                {
                    if (newDevices[i] != oldDevices[i])
                    {
                        propertyChanged.Add("FSlider");
                        break;
                    }
                }
            }

            int[] newPOV = newState.GetPointOfView();
            int[] oldPOV = CurrentJoystickState.GetPointOfView();

            if (newPOV.Length != oldPOV.Length)
            {
                propertyChanged.Add("PointOfView");
            }
            else
            {
                for (int i = 0; i < newPOV.Length; i++)
                {
                    if(newPOV[i] != oldPOV[i])
                    {
                        propertyChanged.Add("PointOfView");
                        break;
                    }
                }
            }

            // State is swapped before any event, so handlers read the new values. When nothing
            // differs, the old state object is kept as the comparison base.
            if (propertyChanged.Count > 0)
            {
                CurrentJoystickState = newState;

                foreach (string propertName in propertyChanged)
                {
                    // One event per changed name, all raised on this timer thread.
                    OnJoystickStateChanged(propertName);
                }
            }
        }
        #endregion
    }
}
