using System.Runtime.InteropServices;
using CommonLibrary;
using CommonLibrary.IO;

namespace NmeaLibrary
{
    /// <summary>
    /// Settings of the NMEA library: whether a radar is used, how it is reached, and the defaults
    /// the radar devices load in LoadOptionSettings. Instance creates and loads the store on first use.
    /// </summary>
    [ComVisible(false)]
    public class DataManager : DataManagerSingleton<DataManager>
    {
        #region Constants
        private const string STORE_NAME = "NmeaLibrary";
        #endregion

        #region Construction
        protected DataManager()
            : base(STORE_NAME)
        {
        }
        #endregion

        #region Public properties
        public bool SettingRadarEnabled
        {
            get { return GetSetting("SettingRadarEnabled", false); }
            set { SetSetting("SettingRadarEnabled", value); }
        }
        public InterfacePortTypes SettingRadarCommunicationInterfaceType
        {
            get { return GetSetting("SettingRadarCommunicationInterfaceType", InterfacePortTypes.socket_interface); }
            set { SetSetting("SettingRadarCommunicationInterfaceType", value); }
        }
        public string SettingDefaultIpAddress
        {
            get { return GetSetting("SettingDefaultIpAddress", "127.0.0.1"); }
            set { SetSetting("SettingDefaultIpAddress", value); }
        }
        /// <summary>
        /// Port of the radar's sentences; 10110 is the port registered for NMEA 0183 over the network.
        /// </summary>
        public int SettingDefaultPort
        {
            get { return GetSetting("SettingDefaultPort", 10110); }
            set { SetSetting("SettingDefaultPort", value); }
        }
        public string SettingDefaultNetworkProtocol
        {
            get { return GetSetting("SettingDefaultNetworkProtocol", "UDP"); }
            set { SetSetting("SettingDefaultNetworkProtocol", value); }
        }
        public SerialPortProperties SettingDefaultSerialPort
        {
            get { return GetSetting("SettingDefaultSerialPort", new SerialPortProperties { BaudRate = 4800 }); }
            set { SetSetting("SettingDefaultSerialPort", value); }
        }
        public string SettingDefaultDeviceName
        {
            get { return GetSetting("SettingDefaultDeviceName", "Radar"); }
            set { SetSetting("SettingDefaultDeviceName", value); }
        }
        public string SettingDefaultDeviceDescription
        {
            get { return GetSetting("SettingDefaultDeviceDescription", "NMEA Radar Device"); }
            set { SetSetting("SettingDefaultDeviceDescription", value); }
        }
        /// <summary>
        /// Milliseconds the radar's port waits for an answer to the message that starts the
        /// listening; the radar never answers it, so after this time what arrives is radar data.
        /// </summary>
        public double SettingDefaultResponseTimeout
        {
            get { return GetSetting("SettingDefaultResponseTimeout", 1000.0); }
            set { SetSetting("SettingDefaultResponseTimeout", value); }
        }
        public int SettingDefaultRetryAttempts
        {
            get { return GetSetting("SettingDefaultRetryAttempts", 0); }
            set { SetSetting("SettingDefaultRetryAttempts", value); }
        }
        public double SettingDefaultStatusTimerInterval
        {
            get { return GetSetting("SettingDefaultStatusTimerInterval", 5000.0); }
            set { SetSetting("SettingDefaultStatusTimerInterval", value); }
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
        public int SettingDefaultWebPagePort
        {
            get { return GetSetting("SettingDefaultWebPagePort", 80); }
            set { SetSetting("SettingDefaultWebPagePort", value); }
        }
        #endregion
    }
}
