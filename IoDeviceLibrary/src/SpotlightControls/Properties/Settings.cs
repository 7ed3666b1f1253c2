namespace SpotlightControls.Properties
{
    /// <summary>
    /// The user settings of the spotlight and laser controls; the program upgrades and saves them at start.
    /// </summary>
    internal sealed partial class Settings : global::CommonLibrary.ApplicationSettingsSingleton<Settings>
    {
    }
}
