/*
 * Exposes the router library's stored settings as typed properties. Each getter reads its value
 * with GetSetting under a key string, passing a default value along with it. Each setter writes
 * the value back with SetSetting under the same key. The base class is given the store name, and
 * every property reads and writes that same store, so all of these settings live together.
 */
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using CommonLibrary;

namespace RouterLibrary
{
    /// <summary>
    /// Settings of the router library: the defaults a MikroTik router loads in LoadOptionSettings
    /// (API port, login, service ports, backup file names, clock and NTP), the MikroTik discovery,
    /// and the response timeouts of the routers and satellite terminals. Instance creates and loads
    /// the store on first use.
    /// </summary>
    [ComVisible(false)]
    public class DataManager : DataManagerSingleton<DataManager>
    {
        #region Constants
        /// <summary>
        /// This name is passed to the base store. If it changes, every property below reads and
        /// writes a different store.
        /// </summary>
        private const string STORE_NAME = "RouterLibrary";
        #endregion

        #region Construction
        /// <summary>
        /// The constructor is protected, so code outside the class and its subclasses cannot call
        /// new DataManager().
        /// </summary>
        protected DataManager()
            : base(STORE_NAME)
        {
        }
        #endregion

        #region Public properties
        public bool SettingDefaultMikroTikDiscoveryEnabled
        {
            // Each key string equals its property name. If a key is changed in the getter but not
            // in the setter, the value is split across two keys and a saved value is never read
            // back.
            get { return GetSetting("SettingDefaultMikroTikDiscoveryEnabled", true); }
            set { SetSetting("SettingDefaultMikroTikDiscoveryEnabled", value); }
        }
        /// <summary>
        /// UDP port on which MikroTik routers announce themselves (MNDP).
        /// </summary>
        public int SettingDefaultMikroTikDiscoveryPort
        {
            get { return GetSetting("SettingDefaultMikroTikDiscoveryPort", 5678); }
            set { SetSetting("SettingDefaultMikroTikDiscoveryPort", value); }
        }
        public string SettingDefaultDeviceName
        {
            get { return GetSetting("SettingDefaultDeviceName", "MikroTik"); }
            set { SetSetting("SettingDefaultDeviceName", value); }
        }
        public string SettingDefaultDeviceDescription
        {
            get { return GetSetting("SettingDefaultDeviceDescription", "MikroTik Router"); }
            set { SetSetting("SettingDefaultDeviceDescription", value); }
        }
        /// <summary>
        /// TCP port of the router's API.
        /// </summary>
        public int SettingDefaultPort
        {
            get { return GetSetting("SettingDefaultPort", 8728); }
            set { SetSetting("SettingDefaultPort", value); }
        }
        public string SettingDefaultNetworkProtocol
        {
            get { return GetSetting("SettingDefaultNetworkProtocol", "TCP"); }
            set { SetSetting("SettingDefaultNetworkProtocol", value); }
        }
        public double SettingDefaultResponseTimeout
        {
            // The default is the double 1000.0, which matches the property's type. This property
            // does no range check, so zero or a negative value is passed on as given.
            get { return GetSetting("SettingDefaultResponseTimeout", 1000.0); }
            set { SetSetting("SettingDefaultResponseTimeout", value); }
        }
        public int SettingDefaultRetryAttempts
        {
            // Like the other numeric settings, the retry count and buffer size are not checked
            // here, and the setter stores any int it is given.
            get { return GetSetting("SettingDefaultRetryAttempts", 3); }
            set { SetSetting("SettingDefaultRetryAttempts", value); }
        }
        public int SettingDefaultSendBufferSize
        {
            get { return GetSetting("SettingDefaultSendBufferSize", 8192); }
            set { SetSetting("SettingDefaultSendBufferSize", value); }
        }
        public int SettingDefaultSocketTimeout
        {
            get { return GetSetting("SettingDefaultSocketTimeout", 5000); }
            set { SetSetting("SettingDefaultSocketTimeout", value); }
        }
        public double SettingDefaultStatusTimerInterval
        {
            // The default status timer interval is 5000.0, a double, while the socket timeout
            // above is an int with the same default of 5000.
            get { return GetSetting("SettingDefaultStatusTimerInterval", 5000.0); }
            set { SetSetting("SettingDefaultStatusTimerInterval", value); }
        }
        public int SettingDefaultWebPagePort
        {
            // The port defaults are the usual ones for each service: 80 for the web page over
            // HTTP, 21 for FTP, 22 for SSH, 23 for Telnet and 8291 for Winbox.
            get { return GetSetting("SettingDefaultWebPagePort", 80); }
            set { SetSetting("SettingDefaultWebPagePort", value); }
        }
        public int SettingDefaultFtpPort
        {
            get { return GetSetting("SettingDefaultFtpPort", 21); }
            set { SetSetting("SettingDefaultFtpPort", value); }
        }
        public int SettingDefaultSshPort
        {
            get { return GetSetting("SettingDefaultSshPort", 22); }
            set { SetSetting("SettingDefaultSshPort", value); }
        }
        public int SettingDefaultTelnetPort
        {
            get { return GetSetting("SettingDefaultTelnetPort", 23); }
            set { SetSetting("SettingDefaultTelnetPort", value); }
        }
        public int SettingDefaultWinboxPort
        {
            get { return GetSetting("SettingDefaultWinboxPort", 8291); }
            set { SetSetting("SettingDefaultWinboxPort", value); }
        }
        public string SettingDefaultUserName
        {
            get { return GetSetting("SettingDefaultUserName", "admin"); }
            set { SetSetting("SettingDefaultUserName", value); }
        }
        public string SettingDefaultPassword
        {
            get { return GetSetting("SettingDefaultPassword", string.Empty); }
            set { SetSetting("SettingDefaultPassword", value); }
        }
        /// <summary>
        /// Names of the factory-default backup files of DC units, oldest first: a restore loads
        /// the latest of them that the router holds.
        /// </summary>
        public StringCollection SettingDefaultDcBackupFiles
        {
            // The default passed here is a new, empty StringCollection built on every read, never
            // a shared instance or null.
            get { return GetSetting("SettingDefaultDcBackupFiles", new StringCollection()); }
            set { SetSetting("SettingDefaultDcBackupFiles", value); }
        }
        /// <summary>
        /// Names of the factory-default backup files of AC units (units with the power script).
        /// </summary>
        public StringCollection SettingDefaultAcBackupFiles
        {
            get { return GetSetting("SettingDefaultAcBackupFiles", new StringCollection()); }
            set { SetSetting("SettingDefaultAcBackupFiles", value); }
        }
        public bool SettingUsePcTime
        {
            // Both clock options default to false.
            get { return GetSetting("SettingUsePcTime", false); }
            set { SetSetting("SettingUsePcTime", value); }
        }
        public bool SettingNtpClientEnabled
        {
            get { return GetSetting("SettingNtpClientEnabled", false); }
            set { SetSetting("SettingNtpClientEnabled", value); }
        }
        public string SettingNtpPrimaryServer
        {
            get { return GetSetting("SettingNtpPrimaryServer", string.Empty); }
            set { SetSetting("SettingNtpPrimaryServer", value); }
        }
        public string SettingNtpSecondaryServer
        {
            get { return GetSetting("SettingNtpSecondaryServer", string.Empty); }
            set { SetSetting("SettingNtpSecondaryServer", value); }
        }
        #endregion
    }
}
