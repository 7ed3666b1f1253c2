using System.Configuration;
using System.Runtime.InteropServices;

namespace CommonLibrary
{
    /// <summary>
    /// Base of a part's user settings (its Properties.Settings): Default is the one synchronized
    /// TSettings, made when the type is first used. Each TSettings keeps its own instance.
    /// </summary>
    /// <typeparam name="TSettings">The part's Settings deriving from this class.</typeparam>
    [ComVisible(false)]
    public abstract class ApplicationSettingsSingleton<TSettings> : ApplicationSettingsBase
        where TSettings : ApplicationSettingsSingleton<TSettings>, new()
    {
        private static TSettings defaultInstance = ((TSettings)(ApplicationSettingsBase.Synchronized(new TSettings())));

        public static TSettings Default
        {
            get { return defaultInstance; }
        }
    }
}
