namespace VideoStreamerControls.Onvif.Properties
{
    /// <summary>
    /// User settings of the video streamer controls (the tool strip location).
    /// </summary>
    [global::System.Runtime.InteropServices.ComVisible(false)]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
        public global::System.Drawing.Point SettingVideoStreamerToolStripLocation
        {
            get { return ((global::System.Drawing.Point)(this["SettingVideoStreamerToolStripLocation"])); }
            set { this["SettingVideoStreamerToolStripLocation"] = value; }
        }
    }
}
