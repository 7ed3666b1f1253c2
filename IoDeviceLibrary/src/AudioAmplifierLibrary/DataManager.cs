/*
 * Exposes the amplifier library's persisted settings as typed properties over one named store.
 * Each getter reads its key through the base class's GetSetting, passing a literal of the
 * property's type as the second argument. Each setter writes the value back with SetSetting under
 * the same key. The protected constructor means instances come only from the singleton base class.
 */
using System.Runtime.InteropServices;
using CommonLibrary;

namespace AudioAmplifierLibrary
{
    /// <summary>
    /// Settings of the audio amplifier library: the defaults the amplifier devices and simulators
    /// load in LoadOptionSettings, and the volume percentage limit the program keeps. Instance
    /// creates and loads the store on first use.
    /// </summary>
    [ComVisible(false)]
    public class DataManager : DataManagerSingleton<DataManager>
    {
        #region Constants
        /// <summary>
        /// Handed to the base constructor as the store's name; every key below is read and written
        /// within that store.
        /// </summary>
        private const string STORE_NAME = "AudioAmplifierLibrary";
        #endregion

        #region Construction
        /// <summary>
        /// Protected, so outside code cannot call new DataManager(); only the singleton base class
        /// and derived classes can construct it.
        /// </summary>
        protected DataManager()
            : base(STORE_NAME)
        {
        }
        #endregion

        #region Public properties
        /// <summary>
        /// The getter and setter spell the key separately and must match exactly, otherwise the
        /// setter writes a key the getter never reads.
        /// </summary>
        public string SettingDefaultDeviceName
        {
            get { return GetSetting("SettingDefaultDeviceName", "Audio Amplifier"); }
            set { SetSetting("SettingDefaultDeviceName", value); }
        }
        public string SettingDefaultDeviceDescription
        {
            get { return GetSetting("SettingDefaultDeviceDescription", "SAM Audio Amplifier"); }
            set { SetSetting("SettingDefaultDeviceDescription", value); }
        }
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
        public double SettingDefaultStatusTimerInterval
        {
            get { return GetSetting("SettingDefaultStatusTimerInterval", 5000.0); }
            set { SetSetting("SettingDefaultStatusTimerInterval", value); }
        }
        public bool SettingDefaultMuteOnClose
        {
            get { return GetSetting("SettingDefaultMuteOnClose", true); }
            set { SetSetting("SettingDefaultMuteOnClose", value); }
        }
        public int SettingDefaultSplTargetDistance
        {
            get { return GetSetting("SettingDefaultSplTargetDistance", 1); }
            set { SetSetting("SettingDefaultSplTargetDistance", value); }
        }
        /// <summary>
        /// Nothing here checks the range: the setter stores any int, so 150 or -5 are kept as
        /// given, and any limit must be enforced by the code that uses the value.
        /// </summary>
        public int SettingDefaultVolumePercentageLimit
        {
            get { return GetSetting("SettingDefaultVolumePercentageLimit", 100); }
            set { SetSetting("SettingDefaultVolumePercentageLimit", value); }
        }
        public string SettingDefaultNetworkProtocol
        {
            get { return GetSetting("SettingDefaultNetworkProtocol", "TCP"); }
            set { SetSetting("SettingDefaultNetworkProtocol", value); }
        }
        /// <summary>
        /// The device port and the web page port are separate keys, so changing one never changes
        /// the other.
        /// </summary>
        public int SettingDefaultPort
        {
            get { return GetSetting("SettingDefaultPort", 10001); }
            set { SetSetting("SettingDefaultPort", value); }
        }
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
        public int SettingDefaultWebPagePort
        {
            get { return GetSetting("SettingDefaultWebPagePort", 8063); }
            set { SetSetting("SettingDefaultWebPagePort", value); }
        }
        #endregion
    }
}
