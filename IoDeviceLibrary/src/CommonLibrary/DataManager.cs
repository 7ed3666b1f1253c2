using System.Runtime.InteropServices;

namespace CommonLibrary
{
    /// <summary>
    /// Settings of the common library (information server, web listener, availability tracking,
    /// reconnection, default folders and location). Instance creates and loads the store on first use.
    /// </summary>
    [ComVisible(false)]
    public class DataManager : DataManagerSingleton<DataManager>
    {
        #region Constants
        /// <summary>
        /// The settings file is CommonLibrary.settings.json in the default directory.
        /// </summary>
        private const string STORE_NAME = "CommonLibrary";
        #endregion

        #region Construction
        /// <summary>
        /// Protected, so instances are created only through the singleton base, never with new from
        /// outside.
        /// </summary>
        protected DataManager()
            : base(STORE_NAME)
        {
        }
        #endregion

        #region Public properties
        /// <summary>
        /// True until the program has upgraded the settings of an earlier version (first start);
        /// the upgrade sets it false.
        /// </summary>
        public bool SettingUpgrade
        {
            // The key string is what the file stores. Renaming it makes the stored value
            // unreachable, and the property reads its default. The type of the default literal
            // picks T, and stored values are converted to it.
            get { return GetSetting("SettingUpgrade", true); }
            set { SetSetting("SettingUpgrade", value); }
        }
        public bool SettingLoginEnabled
        {
            get { return GetSetting("SettingLoginEnabled", false); }
            set { SetSetting("SettingLoginEnabled", value); }
        }
        public bool SettingInformationServerAllowMultipleConnections
        {
            get { return GetSetting("SettingInformationServerAllowMultipleConnections", true); }
            set { SetSetting("SettingInformationServerAllowMultipleConnections", value); }
        }
        public int SettingInformationStreamPort
        {
            // The default is port 8081.
            get { return GetSetting("SettingInformationStreamPort", 8081); }
            set { SetSetting("SettingInformationStreamPort", value); }
        }
        public string SettingInformationServerEncoding
        {
            // The encoding is stored as a type name in text, not as an Encoding object.
            get { return GetSetting("SettingInformationServerEncoding", "System.Text.UTF8Encoding"); }
            set { SetSetting("SettingInformationServerEncoding", value); }
        }
        public bool SettingLogWebListenerRequests
        {
            get { return GetSetting("SettingLogWebListenerRequests", false); }
            set { SetSetting("SettingLogWebListenerRequests", value); }
        }
        /// <summary>
        /// Size limit, in bytes, of the folder of logged web listener requests.
        /// </summary>
        public long SettingWebListenerRequestFolderSizeLimit
        {
            // 100 × 1024 × 1024 = 104,857,600 bytes. The L suffix keeps the product, and T, as
            // long.
            get { return GetSetting("SettingWebListenerRequestFolderSizeLimit", 100L * 1024 * 1024); }
            set { SetSetting("SettingWebListenerRequestFolderSizeLimit", value); }
        }
        public string SettingDefaultDocumentDirectory
        {
            // An empty string means no folder was chosen.
            get { return GetSetting("SettingDefaultDocumentDirectory", string.Empty); }
            set { SetSetting("SettingDefaultDocumentDirectory", value); }
        }
        public string SettingDefaultMusicDirectory
        {
            get { return GetSetting("SettingDefaultMusicDirectory", string.Empty); }
            set { SetSetting("SettingDefaultMusicDirectory", value); }
        }
        public bool SettingAvailabilityTrackingEnabled
        {
            get { return GetSetting("SettingAvailabilityTrackingEnabled", true); }
            set { SetSetting("SettingAvailabilityTrackingEnabled", value); }
        }
        /// <summary>
        /// Seconds between availability pings.
        /// </summary>
        public int SettingAvailabilityPingRate
        {
            // The default is 60 seconds.
            get { return GetSetting("SettingAvailabilityPingRate", 60); }
            set { SetSetting("SettingAvailabilityPingRate", value); }
        }
        public bool SettingLogDataStats
        {
            get { return GetSetting("SettingLogDataStats", false); }
            set { SetSetting("SettingLogDataStats", value); }
        }
        public bool SettingReconnectLostConnection
        {
            get { return GetSetting("SettingReconnectLostConnection", true); }
            set { SetSetting("SettingReconnectLostConnection", value); }
        }
        public int SettingReconnectLostConnectionDelay
        {
            get { return GetSetting("SettingReconnectLostConnectionDelay", 30); }
            set { SetSetting("SettingReconnectLostConnectionDelay", value); }
        }
        public double SettingDefaultLatitude
        {
            // The default location and heading are all 0.0 until set.
            get { return GetSetting("SettingDefaultLatitude", 0.0); }
            set { SetSetting("SettingDefaultLatitude", value); }
        }
        public double SettingDefaultLongitude
        {
            get { return GetSetting("SettingDefaultLongitude", 0.0); }
            set { SetSetting("SettingDefaultLongitude", value); }
        }
        public double SettingDefaultHeading
        {
            get { return GetSetting("SettingDefaultHeading", 0.0); }
            set { SetSetting("SettingDefaultHeading", value); }
        }
        public double SettingDefaultElevation
        {
            get { return GetSetting("SettingDefaultElevation", 0.0); }
            set { SetSetting("SettingDefaultElevation", value); }
        }
        #endregion
    }
}
