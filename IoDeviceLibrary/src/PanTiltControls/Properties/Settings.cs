namespace PanTiltControls.Properties
{
    /// <summary>
    /// User settings of the pan-tilt controls: where the pan-tilt tool strip was left.
    /// </summary>
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public sealed partial class Settings : global::CommonLibrary.ApplicationSettingsSingleton<Settings>
    {
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
        public global::System.Drawing.Point SettingDefaultPanTiltToolStripLocation
        {
            get { return ((global::System.Drawing.Point)(this["SettingDefaultPanTiltToolStripLocation"])); }
            set { this["SettingDefaultPanTiltToolStripLocation"] = value; }
        }
    }
}
