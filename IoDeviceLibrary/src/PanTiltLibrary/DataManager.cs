/*
 * Exposes the pan-tilt library's persisted defaults as typed properties over one named settings
 * store. Every getter calls GetSetting with a key and a fallback value of the property's type, and
 * every setter writes back through SetSetting under the same key. A getter and its setter must
 * therefore use the same key string for a saved value to be read back. The constructor is
 * protected, so code outside the class hierarchy cannot create a second instance.
 */
using System.Runtime.InteropServices;
using CommonLibrary;

namespace PanTiltLibrary
{
    /// <summary>
    /// Settings of the pan-tilt library: the defaults the MOXA pan-tilt device, the servo drives and
    /// the motor encoders load in LoadOptionSettings. Instance creates and loads the store on first use.
    /// </summary>
    [ComVisible(false)]
    public class DataManager : DataManagerSingleton<DataManager>
    {
        #region Constants
        /// <summary>
        /// Names the store that is passed to the base constructor; changing it makes the class read
        /// and write a different store.
        /// </summary>
        private const string STORE_NAME = "PanTiltLibrary";
        #endregion

        #region Construction
        protected DataManager()
            : base(STORE_NAME)
        {
        }
        #endregion

        #region Public properties
        /// <summary>
        /// Fallback names and descriptions for the device, its servo drives and its motor encoders,
        /// each under its own key.
        /// </summary>
        public string SettingDefaultDeviceName
        {
            get { return GetSetting("SettingDefaultDeviceName", "MOXA Pan-Tilt"); }
            set { SetSetting("SettingDefaultDeviceName", value); }
        }
        public string SettingDefaultDeviceDescription
        {
            get { return GetSetting("SettingDefaultDeviceDescription", "MOXA Pan-Tilt Controller"); }
            set { SetSetting("SettingDefaultDeviceDescription", value); }
        }
        public string SettingDefaultServoDriveDeviceDescription
        {
            get { return GetSetting("SettingDefaultServoDriveDeviceDescription", "Servo Drive"); }
            set { SetSetting("SettingDefaultServoDriveDeviceDescription", value); }
        }
        public string SettingDefaultMotorEncoderDeviceDescription
        {
            get { return GetSetting("SettingDefaultMotorEncoderDeviceDescription", "Motor Encoder"); }
            set { SetSetting("SettingDefaultMotorEncoderDeviceDescription", value); }
        }
        /// <summary>
        /// The fallback literal is written as 1000.0 so that it is a double, matching the property
        /// type; the retry count beside it is an int.
        /// </summary>
        public double SettingDefaultResponseTimeout
        {
            get { return GetSetting("SettingDefaultResponseTimeout", 1000.0); }
            set { SetSetting("SettingDefaultResponseTimeout", value); }
        }
        public int SettingDefaultRetryAttempts
        {
            get { return GetSetting("SettingDefaultRetryAttempts", 3); }
            set { SetSetting("SettingDefaultRetryAttempts", value); }
        }
        /// <summary>
        /// The status interval fallback of 6000.0 equals MoxaDevice.DEFAULT_STATUS_TIMER_INTERVAL;
        /// the interval used while moving has its own, shorter fallback of 750.0.
        /// </summary>
        public double SettingDefaultStatusTimerInterval
        {
            get { return GetSetting("SettingDefaultStatusTimerInterval", 6000.0); }
            set { SetSetting("SettingDefaultStatusTimerInterval", value); }
        }
        public double SettingDefaultMovingStatusTimerInterval
        {
            get { return GetSetting("SettingDefaultMovingStatusTimerInterval", 750.0); }
            set { SetSetting("SettingDefaultMovingStatusTimerInterval", value); }
        }
        public string SettingDefaultNetworkProtocol
        {
            get { return GetSetting("SettingDefaultNetworkProtocol", "TCP"); }
            set { SetSetting("SettingDefaultNetworkProtocol", value); }
        }
        public string SettingDefaultServoDriveNetworkProtocol
        {
            get { return GetSetting("SettingDefaultServoDriveNetworkProtocol", "TCP"); }
            set { SetSetting("SettingDefaultServoDriveNetworkProtocol", value); }
        }
        /// <summary>
        /// The port fallbacks match constants in MoxaDevice: 10100 for commands, 8060 for the web
        /// page, 21 for FTP and 23 for Telnet.
        /// </summary>
        public int SettingDefaultPort
        {
            get { return GetSetting("SettingDefaultPort", 10100); }
            set { SetSetting("SettingDefaultPort", value); }
        }
        /// <summary>
        /// Discovery is on by default and uses port 4800; the servo drive port has its own
        /// fallback, separate from the device command port.
        /// </summary>
        public bool SettingDefaultMoxaDiscoveryEnabled
        {
            get { return GetSetting("SettingDefaultMoxaDiscoveryEnabled", true); }
            set { SetSetting("SettingDefaultMoxaDiscoveryEnabled", value); }
        }
        public int SettingDefaultMoxaDiscoveryPort
        {
            get { return GetSetting("SettingDefaultMoxaDiscoveryPort", 4800); }
            set { SetSetting("SettingDefaultMoxaDiscoveryPort", value); }
        }
        public int SettingDefaultServoDrivePort
        {
            get { return GetSetting("SettingDefaultServoDrivePort", 52428); }
            set { SetSetting("SettingDefaultServoDrivePort", value); }
        }
        public int SettingDefaultWebPagePort
        {
            get { return GetSetting("SettingDefaultWebPagePort", 8060); }
            set { SetSetting("SettingDefaultWebPagePort", value); }
        }
        public int SettingDefaultFtpPort
        {
            get { return GetSetting("SettingDefaultFtpPort", 21); }
            set { SetSetting("SettingDefaultFtpPort", value); }
        }
        public int SettingDefaultTelnetPort
        {
            get { return GetSetting("SettingDefaultTelnetPort", 23); }
            set { SetSetting("SettingDefaultTelnetPort", value); }
        }
        public string SettingDefaultUserName
        {
            get { return GetSetting("SettingDefaultUserName", "root"); }
            set { SetSetting("SettingDefaultUserName", value); }
        }
        public string SettingDefaultPassword
        {
            get { return GetSetting("SettingDefaultPassword", ""); }
            set { SetSetting("SettingDefaultPassword", value); }
        }
        /// <summary>
        /// Buffer size and socket timeout fallbacks are ints, 1024 and 3000, unlike the
        /// double-valued timer intervals above.
        /// </summary>
        public int SettingDefaultSendBufferSize
        {
            get { return GetSetting("SettingDefaultSendBufferSize", 1024); }
            set { SetSetting("SettingDefaultSendBufferSize", value); }
        }
        public int SettingDefaultSocketTimeout
        {
            get { return GetSetting("SettingDefaultSocketTimeout", 3000); }
            set { SetSetting("SettingDefaultSocketTimeout", value); }
        }
        /// <summary>
        /// The false fallback agrees with the default value of MoxaDevice's stowOnClose field.
        /// </summary>
        public bool SettingDefaultStowOnClose
        {
            get { return GetSetting("SettingDefaultStowOnClose", false); }
            set { SetSetting("SettingDefaultStowOnClose", value); }
        }
        /// <summary>
        /// Stored as a whole-number percent, 50 unless it has been changed.
        /// </summary>
        public int SettingDefaultKeyboardJogPercent
        {
            get { return GetSetting("SettingDefaultKeyboardJogPercent", 50); }
            set { SetSetting("SettingDefaultKeyboardJogPercent", value); }
        }
        #endregion
    }
}
