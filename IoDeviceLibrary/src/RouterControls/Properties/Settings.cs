namespace RouterControls.Properties
{
    /// <summary>
    /// The user settings of the router controls; the program upgrades and saves them at start.
    /// </summary>
    internal sealed partial class Settings : global::CommonLibrary.ApplicationSettingsSingleton<Settings>
    {
    }
}
