/*
 * Holds the connection settings, play state and five display options of a network video streamer.
 * It saves those options through XML and through a hashtable used for JSON. Each setter stores a
 * value only when it differs and then calls OnPropertyChanged, so loading from XML, a hashtable or
 * DataManager raises notifications only for values that actually change. InitializeProperties sets
 * defaults by writing fields directly, and LoadOptionSettings later overrides most of them from
 * DataManager. OpenConnection clears the play flags, lets the base connect and calls Play when
 * connected and PlayOnConnected is set; CloseConnection calls Stop after the base has closed. Play
 * and Stop raise the panel events before they update IsPlaying.
 */
using CommonLibrary;
using CommonLibrary.Devices;
using System;
using System.Collections;
using System.Diagnostics;
using System.Net;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;

namespace VideoStreamerLibrary.Devices
{
    /// <summary>
    /// ComVisible(false) hides this type from COM clients even if the assembly itself is exposed to
    /// COM.
    /// </summary>
    [ComVisible(false)]
    public class VideoStreamerDevice : NetworkStreamInterfaceDevice, IVideoStreamerDevice, INetworkDevice, IVideoPanelDevice
    {
        /// <summary>
        /// Used as the prefix of every trace message in this class, joined to a per-method tag such
        /// as "::Play". It is also assigned to ReadXmlEndElementName in InitializeProperties.
        /// </summary>
        public const string className = "VideoStreamerDevice";

        // Default values for Video Streamer Settings
        #region Default Video Streamer Settings
        public const string DEFAULT_DEVICE_DESCRIPTION = "Video Streamer";
        /// <summary>
        /// Used by InitializeProperties as the default for both RemotePort and WebPagePort, so a
        /// new device starts with both set to 8061.
        /// </summary>
        public const int DEFAULT_VIDEO_WEB_APP_PORT = 8061;
        public const int DEFAULT_VIDEO_RTSP_PORT = 554;
        #endregion

        // reserve XML tags for each class
        #region XML Stings
        protected const string XML_MaintainAspectRatio = "MaintainAspectRatio";
        protected const string XML_StretchToFit = "StretchToFit";
        protected const string XML_ShowDebugCoordinates = "ShowDebugCoordinates";
        protected const string XML_RememberEachDeviceSettings = "RememberEachDeviceSettings";
        protected const string XML_EnableStatusUpdates = "EnableStatusUpdates";
        #endregion

        // Events
        #region Events
        public event EventHandler VideoPanelPlayEvent;
        public event EventHandler VideoPanelStopEvent;
        /// <summary>
        /// Raised with null EventArgs from the RememberEachDeviceSettings setter, only when the
        /// value changes. Loading XML, a hashtable or DataManager settings can raise it as well as
        /// direct user changes.
        /// </summary>
        public event EventHandler RememberEachDeviceSettingsChangedEvent;
        /// <summary>
        /// Raised only from OnDeviceCommunicationTimeout, which OpenConnection calls when
        /// connecting fails.
        /// </summary>
        public event EventHandler<DeviceCommunicationTimeoutEventArgs> DeviceCommunicationTimeout;
        #endregion

        // Members
        #region Members
        private bool playOnConnected;

        /// <summary>
        /// Has no serialization entry in WriteXml, ParseXml or the hashtable methods, so it is not
        /// persisted.
        /// </summary>
        private int streamPort;             // Port to retrieve video stream on
        private bool isPlaying;             // Determines if we are currently playing
        private bool videoPanelIsPlaying;   // Determines if the video panel in the device list is currently playing (Used for updating the video panel status in the VideoStreamerDevice) 

        private bool maintainAspectRatio;   // Determines if we maintain the aspect ration of the video player
        private bool stretchToFit;           // Determines if we stretch the video to fit inside video player
        /// <summary>
        /// Together with the two fields that follow, this is one of the five persisted display
        /// options; its default comes from InitializeProperties and it is overridden by
        /// LoadOptionSettings.
        /// </summary>
        private bool showDebugCoordinates;
        private bool rememberEachDeviceSettings;
        private bool enableStatusUpdates;

        #endregion

        // Properties
        #region Properties
        [XmlIgnore]
        public override string RemoteIpAddress
        {
            get
            {
                return base.RemoteIpAddress;
            }
            // Only a differing value reaches setRemoteIpAddress, which writes the base value and
            // notifies "RemoteIpAddress". XmlIgnore keeps this property out of XmlSerializer
            // output.
            set
            {
                if (base.RemoteIpAddress != value)
                {
                    setRemoteIpAddress(value);
                }
            }
        }

        /// <summary>
        /// The setter goes through setRemotePort, so assigning a different port notifies
        /// "RemotePort". InitializeProperties writes base.RemotePort directly to avoid that
        /// notification.
        /// </summary>
        [XmlIgnore]
        public override int RemotePort
        {
            get
            {
                return base.RemotePort;
            }
            set
            {
                if (base.RemotePort != value)
                {
                    setRemotePort(value);
                }
            }
        }

        /// <summary>
        /// Serialized as element "Desc". IsNullable = true lets a null description be written as a
        /// nil element rather than being omitted.
        /// </summary>
        [XmlElement("Desc", IsNullable = true)]
        public override string DeviceDescription // Device Location <Desc></Desc>
        {
            get
            {
                return base.DeviceDescription;
            }
            set
            {
                // The comparison reads this property's own getter, which returns the base value,
                // so it matches the check done inside setDeviceDescription.
                if (DeviceDescription != value)
                {
                    setDeviceDescription(value);
                }
            }
        }

        /// <summary>
        /// XmlIgnore keeps the stream port out of XmlSerializer output, and the other save methods
        /// skip it too.
        /// </summary>
        [XmlIgnore]
        public int StreamPort
        {
            get
            {
                return streamPort;
            }
            set
            {
                if (streamPort != value)
                {
                    streamPort = value;

                    OnPropertyChanged("StreamPort");
                }
            }
        }
        
        /// <summary>
        /// Set true by Play and false by Stop. OpenConnection resets the backing field directly, so
        /// that reset raises no notification.
        /// </summary>
        [XmlIgnore]
        public bool IsPlaying
        {
            get
            {
                return isPlaying;
            }
            set
            {
                if (isPlaying != value)
                {
                    isPlaying = value;

                    OnPropertyChanged("IsPlaying");
                }
            }
        }

        /// <summary>
        /// Nothing in this class assigns this property. Only OpenConnection touches it, by clearing
        /// the field without a notification.
        /// </summary>
        [XmlIgnore]
        public bool VideoPanelIsPlaying
        {
            get
            {
                return videoPanelIsPlaying;
            }
            set
            {
                if (videoPanelIsPlaying != value)
                {
                    videoPanelIsPlaying = value;

                    OnPropertyChanged("VideoPanelIsPlaying");
                }
            }
        }

        /// <summary>
        /// The element name and the notification name are the same constant. A value loaded by
        /// ParseXml, FromHashtable or LoadOptionSettings therefore notifies under the same name as
        /// a user change.
        /// </summary>
        [XmlElement(XML_MaintainAspectRatio, IsNullable = false)]
        public bool MaintainAspectRatio
        {
            get
            {
                return maintainAspectRatio;
            }

            set
            {
                if (maintainAspectRatio != value)
                {
                    maintainAspectRatio = value;

                    OnPropertyChanged(XML_MaintainAspectRatio);
                }
            }
        }

        [XmlElement(XML_StretchToFit, IsNullable = false)]
        public bool StretchToFit
        {
            get
            {
                return stretchToFit;
            }

            set
            {
                if (stretchToFit != value)
                {
                    stretchToFit = value;

                    OnPropertyChanged(XML_StretchToFit);
                }
            }
        }

        [XmlElement(XML_ShowDebugCoordinates, IsNullable = false)]
        public bool ShowDebugCoordinates
        {
            get
            {
                return showDebugCoordinates;
            }

            set
            {
                if (showDebugCoordinates != value)
                {
                    showDebugCoordinates = value;

                    OnPropertyChanged(XML_ShowDebugCoordinates);
                }
            }
        }

        /// <summary>
        /// The value is stored before the dedicated event fires, so handlers already read the new
        /// value. The event is raised before OnPropertyChanged.
        /// </summary>
        [XmlElement(XML_RememberEachDeviceSettings, IsNullable = false)]
        public bool RememberEachDeviceSettings
        {
            get
            {
                return rememberEachDeviceSettings;
            }

            set
            {
                if (rememberEachDeviceSettings != value)
                {
                    rememberEachDeviceSettings = value;

                    // trigger the global remember device settings setting change event
                    if (RememberEachDeviceSettingsChangedEvent != null)
                        RememberEachDeviceSettingsChangedEvent(this, null);

                    OnPropertyChanged(XML_RememberEachDeviceSettings);
                }
            }
        }

        [XmlElement(XML_EnableStatusUpdates, IsNullable = false)]
        public bool EnableStatusUpdates
        {
            get
            {
                return enableStatusUpdates;
            }

            set
            {
                if (enableStatusUpdates != value)
                {
                    enableStatusUpdates = value;

                    OnPropertyChanged(XML_EnableStatusUpdates);
                }
            }
        }

        /// <summary>
        /// XmlIgnore, and InitializeProperties defaults it to true, so a device plays automatically
        /// after each successful OpenConnection unless this is cleared first.
        /// </summary>
        [XmlIgnore]
        public bool PlayOnConnected
        {
            get
            {
                return playOnConnected;
            }
            set
            {
                if (playOnConnected != value)
                {
                    playOnConnected = value;

                    OnPropertyChanged("PlayOnConnected");
                }
            }
        }
        #endregion

        #region Construction
        /// <summary>
        /// The body only traces; all defaults come from InitializeProperties.
        /// </summary>
        public VideoStreamerDevice()
            : base()
        {
            string mn = "::VideoStreamerDevice()";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Constants.debug_level_method, className + mn);
        }
        #endregion

        #region Startup Initialization
        /// <summary>
        /// Name and description are replaced only when missing, while the port, web page port and
        /// five options are always overwritten from DataManager. For example, a saved description
        /// "Lobby" is kept, but "Video Streamer" or an empty one is replaced by the DataManager
        /// default. Any exception is traced and swallowed, so assignments made before the failure
        /// stay in effect.
        /// </summary>
        public override void LoadOptionSettings()
        {
            string mn = "::LoadOptionSettings";

            Debugging.TRACE_EVENT(TraceEventType.Information, Constants.debug_level_initialize, className + mn);

            try
            {
                // Make sure we have valid xml setting data in the data files before initializing setting values
                if (string.IsNullOrEmpty(DeviceName))
                {
                    DeviceName = DataManager.Instance.SettingDefaultDeviceName;
                }

                // Comparing with DEFAULT_DEVICE_DESCRIPTION treats the value left by
                // InitializeProperties as unset, so it gets the configured default.
                if (string.IsNullOrEmpty(DeviceDescription) || (DeviceDescription == DEFAULT_DEVICE_DESCRIPTION))
                {
                    DeviceDescription = DataManager.Instance.SettingDefaultDeviceDescription;
                }

                // These assignments go through the setters, so each differing value raises its own
                // notification. RememberEachDeviceSettings can also raise
                // RememberEachDeviceSettingsChangedEvent here.
                RemotePort = DataManager.Instance.SettingDefaultPort;
                WebPagePort = DataManager.Instance.SettingDefaultWebPagePort;
                MaintainAspectRatio = DataManager.Instance.SettingMaintainAspectRatio;
                StretchToFit = DataManager.Instance.SettingStretchToFit;
                ShowDebugCoordinates = DataManager.Instance.SettingShowDebugCoordinates;
                RememberEachDeviceSettings = DataManager.Instance.SettingRememberEachDeviceSettings;
                EnableStatusUpdates = DataManager.Instance.SettingEnableStatusUpdates;
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, Constants.debug_level_error, className + mn + ": Error loading option settings: " + ex.ToString());
            }
        }
        #endregion

        #region Basic Video Player operations
        /// <summary>
        /// The panel event fires first. If a handler throws, the exception propagates and IsPlaying
        /// stays false.
        /// </summary>
        public void Play()
        {
            string mn = "::Play";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Constants.debug_level_method, className + mn);

            if (VideoPanelPlayEvent != null)
                VideoPanelPlayEvent(this, null);

            IsPlaying = true;
        }

        /// <summary>
        /// Runs even when nothing is playing, so VideoPanelStopEvent fires on every call, including
        /// every CloseConnection.
        /// </summary>
        public void Stop()
        {
            string mn = "::Stop";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Constants.debug_level_method, className + mn);

            // Send stop command
            if (VideoPanelStopEvent != null)
                VideoPanelStopEvent(this, null);

            IsPlaying = false;
        }

        public void Record()
        {
            string mn = "::Record";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Constants.debug_level_method, className + mn);

            throw new NotImplementedException(className + mn);
        }
        #endregion

        #region Main Window Toolbar Hooks

        /// <summary>
        /// Like the other toolbar hooks, this routes through the property setter, so calling it
        /// with the current state raises no notification. This hook alone is virtual.
        /// </summary>
        public virtual void SetMaintainAspectRatioState(bool state)
        {
            string mn = "::SetMaintainAspectRatioState";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Constants.debug_level_method, className + mn);

            MaintainAspectRatio = state;
        }

        public void SetStretchToFitState(bool state)
        {
            string mn = "::SetStretchToFitState";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Constants.debug_level_method, className + mn);

            StretchToFit = state;
        }

        public void SetShowDebugCoordinatesState(bool state)
        {
            string mn = "::SetShowDebugCoordinatesState";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Constants.debug_level_method, className + mn);

            ShowDebugCoordinates = state;
        }

        public void SetRememberEachDeviceSettingsState(bool state)
        {
            string mn = "::SetRememberEachDeviceSettingsState";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Constants.debug_level_method, className + mn);

            RememberEachDeviceSettings = state;
        }

        public void SetEnableStatusUpdatesState(bool state)
        {
            string mn = "::SetEnableStatusUpdatesState";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Constants.debug_level_method, className + mn);

            EnableStatusUpdates = state;
        }
        #endregion

        #region Serialize / Deserialize Functions
        // Write all XML Data
        public override void WriteXml(XmlWriter writer)
        {
            string mn = "::WriteXml";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Constants.debug_level_method, className + mn);

            // The base writes its elements first, then the five options follow as bool.ToString()
            // text, "True" or "False". ParseXml reads these back with Boolean.Parse, which accepts
            // that casing.
            base.WriteXml(writer);

            WriteString(writer, XML_MaintainAspectRatio, this.MaintainAspectRatio.ToString());
            WriteString(writer, XML_StretchToFit, this.StretchToFit.ToString());
            WriteString(writer, XML_ShowDebugCoordinates, this.ShowDebugCoordinates.ToString());
            WriteString(writer, XML_RememberEachDeviceSettings, this.RememberEachDeviceSettings.ToString());
            WriteString(writer, XML_EnableStatusUpdates, this.EnableStatusUpdates.ToString());
        }

        #region JSON
        protected override void InitializeProperties()
        {
            string mn = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Constants.debug_level_method, className + mn);

            // The base defaults are applied first so the assignments below take precedence. Fields
            // and base properties are written directly here, so no change notifications or
            // RememberEachDeviceSettingsChangedEvent are raised while defaults are being set.
            base.InitializeProperties();

            base.DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
            // Writing base.RemotePort skips this class's override, so setRemotePort and its
            // notification are not involved.
            base.RemotePort = DEFAULT_VIDEO_WEB_APP_PORT;	// Video Web App port
            WebPagePort = DEFAULT_VIDEO_WEB_APP_PORT;	// Video Web App port
            isPlaying = false;
            videoPanelIsPlaying = false;
            maintainAspectRatio = true;
            stretchToFit = true;
            rememberEachDeviceSettings = true;
            enableStatusUpdates = true;

            showDebugCoordinates = false;
            playOnConnected = true;
            // ReadXmlEndElementName becomes "VideoStreamerDevice", the value of className.
            ReadXmlEndElementName = className;
        }

        /// <summary>
        /// Resets the play and panel flags through their fields, so no change notifications fire. A
        /// stale true from an earlier session cannot stop Play or the panel from starting again.
        /// </summary>
        protected override void OpenConnection()
        {
            string mn = "::OpenConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Constants.debug_level_method, className + mn);

            // Any exception in this block is reported as Socket_Open_Failure and then rethrown.
            // This includes one thrown by a VideoPanelPlayEvent handler inside Play, not just a
            // socket failure.
            try
            {
                isPlaying = false;                  // Default state is Stopped, so we need to reinit the flag
                videoPanelIsPlaying = false;        // Default state is Paused, so we re-init the flag 
                base.OpenConnection();

                // Auto-play happens only if the base left the state at Connected. For example,
                // with PlayOnConnected true but a state other than Connected, Play is skipped and
                // IsPlaying stays false.
                if ((ConnectionState == ConnectionStateType.Connected) && PlayOnConnected)
                {
                    Play();
                }
            }
            catch (Exception ex)
            {
                // Send a timout event
                OnDeviceCommunicationTimeout(new DeviceCommunicationTimeoutEventArgs(DeviceCommunicationTimeoutEventArgs.CommunicationTimeoutTypes.Socket_Open_Failure, this, ex));

                // The timeout event has already been raised, so subscribers learn of the failure
                // even though the caller also receives the exception.
                throw ex;// re-throw the exception to allow the devicemanager to handle it
            }
        }

        protected override void CloseConnection(string reason)
        {
            string mn = "::CloseConnection";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Constants.debug_level_method, className + mn);

            // The base closes first. If it throws, Stop is not reached and IsPlaying keeps its
            // value.
            base.CloseConnection(reason);

            Stop();
        }

        /// <summary>
        /// Virtual, so subclasses can change how timeouts are reported; the event is raised only if
        /// it has subscribers.
        /// </summary>
        protected virtual void OnDeviceCommunicationTimeout(DeviceCommunicationTimeoutEventArgs e)
        {
            string mn = "::OnDeviceCommunicationTimeout";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Constants.debug_level_method, className + mn);

            if (DeviceCommunicationTimeout != null)
                DeviceCommunicationTimeout(this, e);
        }

        protected override void ParseXml(XmlReader reader)
        {
            string mn = "::ParseXml";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Constants.debug_level_method, className + mn);
            string s = string.Empty;

            // Only the five option tags are handled here; every other element name goes to the
            // base parser. Boolean.Parse throws FormatException for text other than true or false,
            // and that exception is not caught here. Values are assigned through setters, so a
            // saved "False" for MaintainAspectRatio, whose default is true, raises a notification.
            switch (reader.Name)
            {
                case XML_MaintainAspectRatio:
                    {
                        s = GetXmlText(reader);
                        this.MaintainAspectRatio = Boolean.Parse(s);
                        Debugging.TRACE_EVENT(TraceEventType.Information, Constants.debug_level_method, className + mn + ": " + reader.Name + ": " + s);
                        break;
                    }

                case XML_StretchToFit:
                    {
                        s = GetXmlText(reader);
                        this.StretchToFit = Boolean.Parse(s);
                        Debugging.TRACE_EVENT(TraceEventType.Information, Constants.debug_level_method, className + mn + ": " + reader.Name + ": " + s);
                        break;
                    }

                case XML_ShowDebugCoordinates:
                    {
                        s = GetXmlText(reader);
                        this.ShowDebugCoordinates = Boolean.Parse(s);
                        Debugging.TRACE_EVENT(TraceEventType.Information, Constants.debug_level_method, className + mn + ": " + reader.Name + ": " + s);
                        break;
                    }

                case XML_RememberEachDeviceSettings:
                    {
                        s = GetXmlText(reader);
                        this.RememberEachDeviceSettings = Boolean.Parse(s);
                        Debugging.TRACE_EVENT(TraceEventType.Information, Constants.debug_level_method, className + mn + ": " + reader.Name + ": " + s);
                        break;
                    }

                case XML_EnableStatusUpdates:
                    {
                        s = GetXmlText(reader);
                        this.EnableStatusUpdates = Boolean.Parse(s);
                        Debugging.TRACE_EVENT(TraceEventType.Information, Constants.debug_level_method, className + mn + ": " + reader.Name + ": " + s);
                        break;
                    }

                default:
                    base.ParseXml(reader);
                    break;
            }
        }

        // Create a hashtable of values that can be used by the calling class (appstd, winform, etc) to 
        // build a Json string for posting to a webservice
        protected override void ToHashtable(Hashtable hashtable)
        {
            string mn = "::ToHashtable";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Constants.debug_level_method, className + mn);

            // The base entries are added first. Hashtable.Add throws ArgumentException on a
            // duplicate key, so a hashtable passed in already holding any of these five keys
            // fails.
            base.ToHashtable(hashtable);
            hashtable.Add(XML_MaintainAspectRatio, MaintainAspectRatio);
            hashtable.Add(XML_StretchToFit, StretchToFit);
            hashtable.Add(XML_ShowDebugCoordinates, ShowDebugCoordinates);
            hashtable.Add(XML_RememberEachDeviceSettings, RememberEachDeviceSettings);
            hashtable.Add(XML_EnableStatusUpdates, EnableStatusUpdates);
        }

        // Populate whatever data is necessary from json parse data
        protected override void FromHashtable(DictionaryEntry entry)
        {
            string mn = "::FromHashtable";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Constants.debug_level_method, className + mn);

            // The key must be a string or the cast throws InvalidCastException. The values must be
            // boxed bools: a string such as "true" throws InvalidCastException, and null throws
            // NullReferenceException when unboxed.
            string key = (string)entry.Key;
            switch (key)
            {
                case XML_MaintainAspectRatio:
                    {
                        this.MaintainAspectRatio = (Boolean)entry.Value;
                        break;
                    }
                case XML_StretchToFit:
                    {
                        this.StretchToFit = (Boolean)entry.Value;
                        break;
                    }
                case XML_ShowDebugCoordinates:
                    {
                        this.ShowDebugCoordinates = (Boolean)entry.Value;
                        break;
                    }
                case XML_RememberEachDeviceSettings:
                    {
                        this.RememberEachDeviceSettings = (Boolean)entry.Value;
                        break;
                    }
                case XML_EnableStatusUpdates:
                    {
                        this.EnableStatusUpdates = (Boolean)entry.Value;
                        break;
                    }

                // Keys not listed above, including ones this class never writes, are passed to the
                // base.
                default:
                    base.FromHashtable(entry);
                    break;
            }
        }
        #endregion
        #endregion

        #region Internal functions
        /// <summary>
        /// This guard repeats the property's check, so a direct call with the current value also
        /// raises no notification.
        /// </summary>
        private void setRemoteIpAddress(string value)
        {
            string mn = "::setRemoteIpAddress";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Constants.debug_level_method, className + mn);

            if (base.RemoteIpAddress != value)
            {
                base.RemoteIpAddress = value;
                OnPropertyChanged("RemoteIpAddress");
            }
        }

        /// <summary>
        /// Writes the base port and notifies under the property name "RemotePort".
        /// </summary>
        private void setRemotePort(int value)
        {
            string mn = "::setRemotePort";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Constants.debug_level_method, className + mn);

            if (base.RemotePort != value)
            {
                base.RemotePort = value;
                OnPropertyChanged("RemotePort");
            }
        }

        /// <summary>
        /// Writes the base description and notifies under "DeviceDescription", which is the
        /// property name, not the "Desc" XML element name.
        /// </summary>
        private void setDeviceDescription(string value)
        {
            string mn = "::setDeviceDescription";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Constants.debug_level_method, className + mn);

            if (base.DeviceDescription != value)
            {
                base.DeviceDescription = value;
                OnPropertyChanged("DeviceDescription");
            }
        }
        #endregion

        #region INetworkDevice Members
        /// <summary>
        /// This explicit implementation returns the inherited LocalEndPoint and can be reached only
        /// through an INetworkDevice reference.
        /// </summary>
        EndPoint INetworkDevice.LocalEndPoint
        {
            get { return LocalEndPoint; }
        }
        #endregion
    }
}
