namespace MassNotificationControls.Properties
{
    /// <summary>
    /// User settings of the mass notification controls.
    /// </summary>
    internal sealed partial class Settings : global::CommonLibrary.ApplicationSettingsSingleton<Settings>
    {
        /// <summary>
        /// Interval, in milliseconds, at which the detailed status dialogs query the unit; 0 stops the polling.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1000")]
        public decimal SettingStatusDetailsPollRate
        {
            get { return ((decimal)(this["SettingStatusDetailsPollRate"])); }
            set { this["SettingStatusDetailsPollRate"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool SettingMassNotifierToolStripAudioVisible
        {
            get { return ((bool)(this["SettingMassNotifierToolStripAudioVisible"])); }
            set { this["SettingMassNotifierToolStripAudioVisible"] = value; }
        }
    }
}
