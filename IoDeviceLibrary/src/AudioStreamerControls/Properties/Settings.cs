/*
 * Typed access to the audio streamer controls' user-scoped settings through the
 * ApplicationSettingsSingleton base. Each property reads and writes one entry by a key string and
 * casts the stored object to the property's type. The Alert and Microphone presets each have a
 * parallel set of six entries: show, volume, hotkey, name, set volume and show image. The FTP
 * entries hold a server's details and a local directory. SettingAudioPresets only carries older
 * data. Defaults come from the DefaultSettingValue attribute strings, which the settings system
 * converts to the property type.
 */
namespace AudioStreamerControls.Properties
{
    /// <summary>
    /// User settings of the audio streamer controls: the alert and microphone presets (read and
    /// written by ApplicationDataManager) and the FTP server of the custom-firmware streamers.
    /// </summary>
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public sealed partial class Settings : global::CommonLibrary.ApplicationSettingsSingleton<Settings>
    {
        /// <summary>
        /// With ApplicationSettingsBase the indexer key must equal the property name; a mismatch
        /// makes the indexer throw SettingsPropertyNotFoundException.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool SettingAlertPresetShow
        {
            // This is an unboxing cast, so the store must hold a non-null bool; the "True" default
            // supplies one until the user saves another value.
            get { return ((bool)(this["SettingAlertPresetShow"])); }
            set { this["SettingAlertPresetShow"] = value; }
        }

        /// <summary>
        /// Stored as any int with no range check here; the default "100" is parsed to the integer
        /// 100.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public int SettingAlertPresetVolume
        {
            get { return ((int)(this["SettingAlertPresetVolume"])); }
            set { this["SettingAlertPresetVolume"] = value; }
        }

        /// <summary>
        /// A string cast passes null through, so this getter never throws on a missing value,
        /// unlike the bool and int getters.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SettingAlertPresetHotkey
        {
            get { return ((string)(this["SettingAlertPresetHotkey"])); }
            set { this["SettingAlertPresetHotkey"] = value; }
        }

        /// <summary>
        /// The attribute's "Alert" is used only while the user scope holds no saved value of its
        /// own.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Alert")]
        public string SettingAlertPresetName
        {
            get { return ((string)(this["SettingAlertPresetName"])); }
            set { this["SettingAlertPresetName"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool SettingAlertPresetSetVolume
        {
            get { return ((bool)(this["SettingAlertPresetSetVolume"])); }
            set { this["SettingAlertPresetSetVolume"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool SettingAlertPresetShowImage
        {
            get { return ((bool)(this["SettingAlertPresetShowImage"])); }
            set { this["SettingAlertPresetShowImage"] = value; }
        }

        /// <summary>
        /// These microphone entries mirror the alert entries one for one, with the same defaults
        /// except the name.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool SettingMicrophonePresetShow
        {
            get { return ((bool)(this["SettingMicrophonePresetShow"])); }
            set { this["SettingMicrophonePresetShow"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public int SettingMicrophonePresetVolume
        {
            // The same unboxing rule applies as for the bool entries: the "100" default keeps the
            // stored value a non-null int.
            get { return ((int)(this["SettingMicrophonePresetVolume"])); }
            set { this["SettingMicrophonePresetVolume"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SettingMicrophonePresetHotkey
        {
            get { return ((string)(this["SettingMicrophonePresetHotkey"])); }
            set { this["SettingMicrophonePresetHotkey"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Microphone")]
        public string SettingMicrophonePresetName
        {
            get { return ((string)(this["SettingMicrophonePresetName"])); }
            set { this["SettingMicrophonePresetName"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool SettingMicrophonePresetSetVolume
        {
            get { return ((bool)(this["SettingMicrophonePresetSetVolume"])); }
            set { this["SettingMicrophonePresetSetVolume"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool SettingMicrophonePresetShowImage
        {
            get { return ((bool)(this["SettingMicrophonePresetShowImage"])); }
            set { this["SettingMicrophonePresetShowImage"] = value; }
        }

        /// <summary>
        /// All the FTP entries default to the same attribute value and are plain strings; nothing
        /// here checks that they are well formed.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SettingFtpServerUrl
        {
            get { return ((string)(this["SettingFtpServerUrl"])); }
            set { this["SettingFtpServerUrl"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SettingFtpServerUserName
        {
            get { return ((string)(this["SettingFtpServerUserName"])); }
            set { this["SettingFtpServerUserName"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SettingFtpServerPassword
        {
            get { return ((string)(this["SettingFtpServerPassword"])); }
            set { this["SettingFtpServerPassword"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SettingFtpServerFolder
        {
            get { return ((string)(this["SettingFtpServerFolder"])); }
            set { this["SettingFtpServerFolder"] = value; }
        }

        /// <summary>
        /// Kept separate from the server folder, so a local directory and a remote folder can
        /// differ.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SettingLocalFtpServerDirectory
        {
            get { return ((string)(this["SettingLocalFtpServerDirectory"])); }
            set { this["SettingLocalFtpServerDirectory"] = value; }
        }

        /// <summary>
        /// Audio presets an older version kept here; at upgrade they move to AudioStreamerLibrary's
        /// SettingAudioPresets and this copy is cleared. Null when never set.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::System.Collections.Specialized.StringCollection SettingAudioPresets
        {
            // Callers must test for null before enumerating; the cast returns the stored
            // collection object itself, not a copy.
            get { return ((global::System.Collections.Specialized.StringCollection)(this["SettingAudioPresets"])); }
            set { this["SettingAudioPresets"] = value; }
        }
    }
}
