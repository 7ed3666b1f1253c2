namespace IoDeviceControls.Properties
{
    /// <summary>
    /// The user settings of the I/O device controls: the I/O device tool strip's visibility and
    /// position (a location of (0, 0) means "never placed"); the program upgrades and saves them at start.
    /// </summary>
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public sealed partial class Settings : global::CommonLibrary.ApplicationSettingsSingleton<Settings>
    {
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool SettingIoDeviceToolStripVisible
        {
            get { return ((bool)(this["SettingIoDeviceToolStripVisible"])); }
            set { this["SettingIoDeviceToolStripVisible"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
        public global::System.Drawing.Point SettingIoDeviceToolStripLocation
        {
            get { return ((global::System.Drawing.Point)(this["SettingIoDeviceToolStripLocation"])); }
            set { this["SettingIoDeviceToolStripLocation"] = value; }
        }
    }
}
