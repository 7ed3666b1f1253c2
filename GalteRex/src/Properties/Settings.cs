namespace GalteRex.Properties
{
    /// <summary>
    /// User settings of the program's main window: the splitter position (0 = never saved, the
    /// window then uses its default split) and whether the power button and menu item are shown.
    /// </summary>
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public sealed partial class Settings : global::CommonLibrary.ApplicationSettingsSingleton<Settings>
    {
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int SettingSplitterDistance
        {
            get { return ((int)(this["SettingSplitterDistance"])); }
            set { this["SettingSplitterDistance"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SettingPowerButtonVisible
        {
            get { return ((bool)(this["SettingPowerButtonVisible"])); }
            set { this["SettingPowerButtonVisible"] = value; }
        }
    }
}
