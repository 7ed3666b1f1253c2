/*
 * Holds the library-wide defaults in a named settings store, one property per setting. Every
 * getter calls GetSetting with a key equal to its property name and a fallback, so a key that was
 * never set yields the fallback written beside it. Every setter writes the same key through
 * SetSetting, and the type of the fallback picks the string, int or bool overload.
 */
using System.Runtime.InteropServices;
using CommonLibrary;

namespace VideoStreamerLibrary
{
    /// <summary>
    /// Settings of the video streamer library: the defaults the video streamer devices load in
    /// LoadOptionSettings. Instance creates and loads the store on first use.
    /// </summary>
    [ComVisible(false)]
    public class DataManager : DataManagerSingleton<DataManager>
    {
        #region Constants
        /// <summary>
        /// Passed to the base as the name of the store that every key below is read from and
        /// written to.
        /// </summary>
        private const string STORE_NAME = "VideoStreamerLibrary";
        #endregion

        #region Construction
        /// <summary>
        /// Protected, so code outside this class and its derived types cannot create an instance
        /// with new.
        /// </summary>
        protected DataManager()
            : base(STORE_NAME)
        {
        }
        #endregion

        #region Public properties
        public string SettingDefaultDeviceName
        {
            get { return GetSetting("SettingDefaultDeviceName", "Video Streamer"); }
            set { SetSetting("SettingDefaultDeviceName", value); }
        }
        public string SettingDefaultDeviceDescription
        {
            get { return GetSetting("SettingDefaultDeviceDescription", "Video Streamer"); }
            set { SetSetting("SettingDefaultDeviceDescription", value); }
        }
        public int SettingDefaultPort
        {
            // The control port and the web page port both fall back to 8061, so until one of them
            // is set they are equal.
            get { return GetSetting("SettingDefaultPort", 8061); }
            set { SetSetting("SettingDefaultPort", value); }
        }
        public int SettingDefaultWebPagePort
        {
            get { return GetSetting("SettingDefaultWebPagePort", 8061); }
            set { SetSetting("SettingDefaultWebPagePort", value); }
        }
        public bool SettingDefaultAxisDiscoveryEnabled
        {
            get { return GetSetting("SettingDefaultAxisDiscoveryEnabled", true); }
            set { SetSetting("SettingDefaultAxisDiscoveryEnabled", value); }
        }
        public int SettingDefaultAxisDiscoveryPort
        {
            // This matches AxisDeviceDiscovery.AXIS_DISCOVERY_PORT (5353) but is a separate value,
            // so changing one leaves the other as it was.
            get { return GetSetting("SettingDefaultAxisDiscoveryPort", 5353); }
            set { SetSetting("SettingDefaultAxisDiscoveryPort", value); }
        }
        public bool SettingMaintainAspectRatio
        {
            get { return GetSetting("SettingMaintainAspectRatio", true); }
            set { SetSetting("SettingMaintainAspectRatio", value); }
        }
        public bool SettingStretchToFit
        {
            // SettingMaintainAspectRatio and SettingStretchToFit both default to true and are
            // stored independently.
            get { return GetSetting("SettingStretchToFit", true); }
            set { SetSetting("SettingStretchToFit", value); }
        }
        public bool SettingShowDebugCoordinates
        {
            // Of the boolean settings here, this is the only one whose default is false.
            get { return GetSetting("SettingShowDebugCoordinates", false); }
            set { SetSetting("SettingShowDebugCoordinates", value); }
        }
        public bool SettingRememberEachDeviceSettings
        {
            get { return GetSetting("SettingRememberEachDeviceSettings", true); }
            set { SetSetting("SettingRememberEachDeviceSettings", value); }
        }
        public bool SettingEnableStatusUpdates
        {
            get { return GetSetting("SettingEnableStatusUpdates", true); }
            set { SetSetting("SettingEnableStatusUpdates", value); }
        }
        #endregion
    }
}
