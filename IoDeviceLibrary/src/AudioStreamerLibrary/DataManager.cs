/*
 * Keeps the library's settings as named entries in one store, whose name STORE_NAME passes to the
 * base constructor. Each property reads through GetSetting with its setting name and a second
 * argument of the property's type, and writes through SetSetting under the same name. The
 * protected constructor means that instances are created only by the base class or by subclasses.
 */
using System.Collections.Specialized;
using System.Runtime.InteropServices;

using CommonLibrary;
using CommonLibrary.IO;

namespace AudioStreamerLibrary
{
    /// <summary>
    /// Settings of the audio streamer library: default ports and timings of the Barix streamers,
    /// discovery, volume limits, the alert tone, the audio presets and the multicast list.
    /// Instance creates and loads the store on first use.
    /// </summary>
    [ComVisible(false)]
    public class DataManager : DataManagerSingleton<DataManager>
    {
        #region Constants
        /// <summary>
        /// Name of the store that holds all of these settings.
        /// </summary>
        private const string STORE_NAME = "AudioStreamerLibrary";
        #endregion

        #region Construction
        protected DataManager()
            : base(STORE_NAME)
        {
        }
        #endregion

        #region Public properties
        public bool SettingUpgrade
        {
            // Each getter and setter uses the same key string, so renaming a key in one place but
            // not the other separates the read from the write.
            get { return GetSetting("SettingUpgrade", true); }
            set { SetSetting("SettingUpgrade", value); }
        }
        public string SettingAlertTonePath
        {
            get { return GetSetting("SettingAlertTonePath", string.Empty); }
            set { SetSetting("SettingAlertTonePath", value); }
        }
        public string SettingTestTonePath
        {
            get { return GetSetting("SettingTestTonePath", string.Empty); }
            set { SetSetting("SettingTestTonePath", value); }
        }
        /// <summary>
        /// The built-in alert tone (a WAV file).
        /// </summary>
        public System.IO.UnmanagedMemoryStream AlertTone
        {
            // Read from the embedded resources, not from the store, and has no setter.
            get { return Properties.Resources.ALERT; }
        }
        public StringCollection SettingAudioPresets
        {
            // Passes null as its second argument, while the other list settings each create a new
            // empty StringCollection on every read.
            get { return GetSetting("SettingAudioPresets", (StringCollection)null); }
            set { SetSetting("SettingAudioPresets", value); }
        }
        public StringCollection SettingAudioFileListRemote
        {
            get { return GetSetting("SettingAudioFileListRemote", new StringCollection()); }
            set { SetSetting("SettingAudioFileListRemote", value); }
        }
        public StringCollection SettingAudioFiles
        {
            get { return GetSetting("SettingAudioFiles", new StringCollection()); }
            set { SetSetting("SettingAudioFiles", value); }
        }
        public StringCollection SettingMulticastList
        {
            get { return GetSetting("SettingMulticastList", new StringCollection()); }
            set { SetSetting("SettingMulticastList", value); }
        }
        public int SettingDefaultAudioPresetVolume
        {
            get { return GetSetting("SettingDefaultAudioPresetVolume", 70); }
            set { SetSetting("SettingDefaultAudioPresetVolume", value); }
        }
        public int SettingDefaultVolumePercentageLimit
        {
            get { return GetSetting("SettingDefaultVolumePercentageLimit", 100); }
            set { SetSetting("SettingDefaultVolumePercentageLimit", value); }
        }
        public int SettingAmplifierPowerOnDelay
        {
            get { return GetSetting("SettingAmplifierPowerOnDelay", 0); }
            set { SetSetting("SettingAmplifierPowerOnDelay", value); }
        }
        public int SettingMicrophoneLevel
        {
            get { return GetSetting("SettingMicrophoneLevel", 50); }
            set { SetSetting("SettingMicrophoneLevel", value); }
        }
        public bool SettingDefaultBarixDiscoveryEnabled
        {
            get { return GetSetting("SettingDefaultBarixDiscoveryEnabled", true); }
            set { SetSetting("SettingDefaultBarixDiscoveryEnabled", value); }
        }
        public int SettingDefaultBarixDiscoveryPort
        {
            // The port numbers in these settings are plain integers in the store, with no range
            // check here.
            get { return GetSetting("SettingDefaultBarixDiscoveryPort", 30718); }
            set { SetSetting("SettingDefaultBarixDiscoveryPort", value); }
        }
        public string SettingDefaultDeviceName
        {
            get { return GetSetting("SettingDefaultDeviceName", "Barix"); }
            set { SetSetting("SettingDefaultDeviceName", value); }
        }
        public string SettingDefaultDeviceDescription
        {
            get { return GetSetting("SettingDefaultDeviceDescription", "Barix Audio Streamer"); }
            set { SetSetting("SettingDefaultDeviceDescription", value); }
        }
        public int SettingDefaultControlPort
        {
            get { return GetSetting("SettingDefaultControlPort", 12302); }
            set { SetSetting("SettingDefaultControlPort", value); }
        }
        public string SettingDefaultNetworkProtocolControl
        {
            get { return GetSetting("SettingDefaultNetworkProtocolControl", "TCP"); }
            set { SetSetting("SettingDefaultNetworkProtocolControl", value); }
        }
        public int SettingDefaultStreamPort
        {
            get { return GetSetting("SettingDefaultStreamPort", 4040); }
            set { SetSetting("SettingDefaultStreamPort", value); }
        }
        public int SettingDefaultWebPagePort
        {
            get { return GetSetting("SettingDefaultWebPagePort", 8062); }
            set { SetSetting("SettingDefaultWebPagePort", value); }
        }
        public int SettingDefaultResponseTimeout
        {
            // The response, socket, status and reconnect settings are integer counts passed
            // through unchanged.
            get { return GetSetting("SettingDefaultResponseTimeout", 3000); }
            set { SetSetting("SettingDefaultResponseTimeout", value); }
        }
        public int SettingDefaultRetryAttempts
        {
            get { return GetSetting("SettingDefaultRetryAttempts", 3); }
            set { SetSetting("SettingDefaultRetryAttempts", value); }
        }
        public int SettingDefaultSendBufferSize
        {
            get { return GetSetting("SettingDefaultSendBufferSize", 8192); }
            set { SetSetting("SettingDefaultSendBufferSize", value); }
        }
        public int SettingDefaultSocketTimeout
        {
            get { return GetSetting("SettingDefaultSocketTimeout", 5000); }
            set { SetSetting("SettingDefaultSocketTimeout", value); }
        }
        public int SettingDefaultStatusTimerInterval
        {
            get { return GetSetting("SettingDefaultStatusTimerInterval", 5000); }
            set { SetSetting("SettingDefaultStatusTimerInterval", value); }
        }
        public bool SettingReconnectLostConnection
        {
            get { return GetSetting("SettingReconnectLostConnection", true); }
            set { SetSetting("SettingReconnectLostConnection", value); }
        }
        public int SettingReconnectLostConnectionDelay
        {
            get { return GetSetting("SettingReconnectLostConnectionDelay", 5000); }
            set { SetSetting("SettingReconnectLostConnectionDelay", value); }
        }
        public bool SettingUnicastGroupsEnabled
        {
            // The one boolean setting here whose second argument is false.
            get { return GetSetting("SettingUnicastGroupsEnabled", false); }
            set { SetSetting("SettingUnicastGroupsEnabled", value); }
        }
        public string SettingDefaultDocumentDirectory
        {
            get { return GetSetting("SettingDefaultDocumentDirectory", string.Empty); }
            set { SetSetting("SettingDefaultDocumentDirectory", value); }
        }
        public string SettingDefaultMusicDirectory
        {
            get { return GetSetting("SettingDefaultMusicDirectory", string.Empty); }
            set { SetSetting("SettingDefaultMusicDirectory", value); }
        }
        #endregion
    }
}
