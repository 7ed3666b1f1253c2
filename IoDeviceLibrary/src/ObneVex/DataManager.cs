/*
 * Each property reads one key of the ObneVex store by passing the key and the code's default value
 * to GetSetting, and writes that same key through SetSetting. The key strings are the property
 * names, so a renamed key must change in both the getter and the setter, and values saved under
 * the old key are no longer reached. The properties hold no fields of their own, so every read
 * calls GetSetting again.
 */
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using CommonLibrary;

namespace ObneVex
{
    /// <summary>
    /// Settings of ObneVex: the TELVOTEC devices, the group manager's stream listener, the web
    /// information server's CAP handling and the automation. Instance creates and loads the store
    /// on first use.
    /// </summary>
    [ComVisible(false)]
    public class DataManager : DataManagerSingleton<DataManager>
    {
        #region Constants
        /// <summary>
        /// The base constructor receives this name, which keeps these settings apart from other
        /// stores such as the NmeaLibrary one.
        /// </summary>
        private const string STORE_NAME = "ObneVex";
        #endregion

        #region Construction
        /// <summary>
        /// Protected, so only the singleton base and subclasses construct it; other code reaches
        /// the settings through Instance.
        /// </summary>
        protected DataManager()
            : base(STORE_NAME)
        {
        }
        #endregion

        #region Public properties
        public string SettingAthocIimDevice
        {
            // String settings here default to an empty string, not null.
            get { return GetSetting("SettingAthocIimDevice", string.Empty); }
            set { SetSetting("SettingAthocIimDevice", value); }
        }
        public int SettingAvailabilityPingRate
        {
            get { return GetSetting("SettingAvailabilityPingRate", 60); }
            set { SetSetting("SettingAvailabilityPingRate", value); }
        }
        public bool SettingAvailabilityTrackingEnabled
        {
            get { return GetSetting("SettingAvailabilityTrackingEnabled", true); }
            set { SetSetting("SettingAvailabilityTrackingEnabled", value); }
        }
        /// <summary>
        /// Flag and value pair, with the same shape as the setVolume and volumePercentage arguments
        /// of the group manager's Play methods; the value defaults to 100.
        /// </summary>
        public bool SettingCapSetAudioVolume
        {
            get { return GetSetting("SettingCapSetAudioVolume", false); }
            set { SetSetting("SettingCapSetAudioVolume", value); }
        }
        public int SettingCapAudioVolume
        {
            get { return GetSetting("SettingCapAudioVolume", 100); }
            set { SetSetting("SettingCapAudioVolume", value); }
        }
        /// <summary>
        /// Same flag and value pair for repeat, matching the setRepeat and repeat arguments; both
        /// default to false.
        /// </summary>
        public bool SettingCapSetAudioRepeat
        {
            get { return GetSetting("SettingCapSetAudioRepeat", false); }
            set { SetSetting("SettingCapSetAudioRepeat", value); }
        }
        public bool SettingCapAudioRepeat
        {
            get { return GetSetting("SettingCapAudioRepeat", false); }
            set { SetSetting("SettingCapAudioRepeat", value); }
        }
        public bool SettingCapPlayTextToSpeech
        {
            get { return GetSetting("SettingCapPlayTextToSpeech", false); }
            set { SetSetting("SettingCapPlayTextToSpeech", value); }
        }
        /// <summary>
        /// Each read builds a new empty StringCollection to pass as the default.
        /// </summary>
        public StringCollection SettingCapAutomationTriggers
        {
            get { return GetSetting("SettingCapAutomationTriggers", new StringCollection()); }
            set { SetSetting("SettingCapAutomationTriggers", value); }
        }
        /// <summary>
        /// Also starts empty, with the default built anew on each read like the triggers list.
        /// </summary>
        public StringCollection SettingCapPrecursorSounds
        {
            get { return GetSetting("SettingCapPrecursorSounds", new StringCollection()); }
            set { SetSetting("SettingCapPrecursorSounds", value); }
        }
        public bool SettingCapStopOnNull
        {
            get { return GetSetting("SettingCapStopOnNull", false); }
            set { SetSetting("SettingCapStopOnNull", value); }
        }
        public bool SettingCapStreamAudio
        {
            get { return GetSetting("SettingCapStreamAudio", false); }
            set { SetSetting("SettingCapStreamAudio", value); }
        }
        public string SettingCapStreamAudioFileDirectory
        {
            get { return GetSetting("SettingCapStreamAudioFileDirectory", string.Empty); }
            set { SetSetting("SettingCapStreamAudioFileDirectory", value); }
        }
        public string SettingDefaultDocumentDirectory
        {
            get { return GetSetting("SettingDefaultDocumentDirectory", string.Empty); }
            set { SetSetting("SettingDefaultDocumentDirectory", value); }
        }
        /// <summary>
        /// The key keeps the property's spelling letter for letter, and saved stores are read under
        /// exactly this string.
        /// </summary>
        public bool SettingtStreamListenerEnabled
        {
            get { return GetSetting("SettingtStreamListenerEnabled", false); }
            set { SetSetting("SettingtStreamListenerEnabled", value); }
        }
        /// <summary>
        /// Default port number 3030.
        /// </summary>
        public int SettingDefaultStreamListenerPort
        {
            get { return GetSetting("SettingDefaultStreamListenerPort", 3030); }
            set { SetSetting("SettingDefaultStreamListenerPort", value); }
        }
        public int SettingStreamListenerTimeout
        {
            get { return GetSetting("SettingStreamListenerTimeout", 5000); }
            set { SetSetting("SettingStreamListenerTimeout", value); }
        }
        public bool SettingLogDataStats
        {
            get { return GetSetting("SettingLogDataStats", false); }
            set { SetSetting("SettingLogDataStats", value); }
        }
        public int SettingNxtAmplifierPowerOnDelay
        {
            get { return GetSetting("SettingNxtAmplifierPowerOnDelay", 0); }
            set { SetSetting("SettingNxtAmplifierPowerOnDelay", value); }
        }
        /// <summary>
        /// Reconnection is on by default; the delay below defaults to 30.
        /// </summary>
        public bool SettingReconnectLostConnection
        {
            get { return GetSetting("SettingReconnectLostConnection", true); }
            set { SetSetting("SettingReconnectLostConnection", value); }
        }
        public int SettingReconnectLostConnectionDelay
        {
            get { return GetSetting("SettingReconnectLostConnectionDelay", 30); }
            set { SetSetting("SettingReconnectLostConnectionDelay", value); }
        }
        /// <summary>
        /// A free string, not an enumeration: the default is the text Never, and the getter returns
        /// whatever text was stored.
        /// </summary>
        public string SettingTerminateAudioStreamOption
        {
            get { return GetSetting("SettingTerminateAudioStreamOption", "Never"); }
            set { SetSetting("SettingTerminateAudioStreamOption", value); }
        }
        #endregion
    }
}
