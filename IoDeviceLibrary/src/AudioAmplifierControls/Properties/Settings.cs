namespace AudioAmplifierControls.Properties
{
    /// <summary>
    /// The user settings of the amplifier controls; the program upgrades and saves them at start.
    /// </summary>
    internal sealed partial class Settings : global::CommonLibrary.ApplicationSettingsSingleton<Settings>
    {
    }
}
