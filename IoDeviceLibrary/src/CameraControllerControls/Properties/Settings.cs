namespace CameraControllerControls.Properties
{
    /// <summary>
    /// The user settings of the camera controller controls; the program upgrades and saves them at start.
    /// </summary>
    internal sealed partial class Settings : global::CommonLibrary.ApplicationSettingsSingleton<Settings>
    {
    }
}
