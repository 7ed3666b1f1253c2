/*
 * Stores one user-scoped setting, the tool strip location, read and written through the settings
 * indexer under a key equal to the property name.
 */
namespace VideoStreamerControls.Onvif.Properties
{
    /// <summary>
    /// User settings of the video streamer controls (the tool strip location).
    /// </summary>
    [global::System.Runtime.InteropServices.ComVisible(false)]
    internal sealed partial class Settings : global::CommonLibrary.ApplicationSettingsSingleton<Settings>
    {
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
        public global::System.Drawing.Point SettingVideoStreamerToolStripLocation
        {
            // With nothing stored, the default "0, 0" gives Point (0, 0).
            get { return ((global::System.Drawing.Point)(this["SettingVideoStreamerToolStripLocation"])); }
            set { this["SettingVideoStreamerToolStripLocation"] = value; }
        }
    }
}
