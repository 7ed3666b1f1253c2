/*
 * Typed accessors over the settings base's string-keyed indexer. Each property reads and writes
 * one user-scoped value under its own name, casting the stored object back to the property's type.
 * The DefaultSettingValue attribute gives the value used when nothing has been stored yet.
 */
namespace NAudioControls.Properties
{
    /// <summary>
    /// User settings of the NAudio controls: the microphone tool strip and the normalizer's
    /// Windows XP defaults.
    /// </summary>
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public sealed partial class Settings : global::CommonLibrary.ApplicationSettingsSingleton<Settings>
    {
        /// <summary>
        /// Defaults to shown, until the user's own choice is saved.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool SettingMicrophoneToolStripVisible
        {
            get { return ((bool)(this["SettingMicrophoneToolStripVisible"])); }
            set { this["SettingMicrophoneToolStripVisible"] = value; }
        }

        /// <summary>
        /// The default string "0, 0" is converted to a Point by the settings system, giving the
        /// top-left origin.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
        public global::System.Drawing.Point SettingMicrophoneToolStripLocation
        {
            get { return ((global::System.Drawing.Point)(this["SettingMicrophoneToolStripLocation"])); }
            set { this["SettingMicrophoneToolStripLocation"] = value; }
        }

        /// <summary>
        /// Off by default, so the Windows XP defaults apply only once they are switched on.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SettingUseXpDefaults
        {
            get { return ((bool)(this["SettingUseXpDefaults"])); }
            set { this["SettingUseXpDefaults"] = value; }
        }
    }
}
