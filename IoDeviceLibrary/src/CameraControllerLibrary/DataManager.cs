/*
 * Default settings for the camera controller library, kept in the store named by STORE_NAME
 * through DataManagerSingleton. Each property reads its key with GetSetting, passing a built-in
 * default, and writes with SetSetting under the same key string. Every key equals its property's
 * name. The values are defaults for devices: name, description, timeouts, retry count, status
 * timer interval, network protocol, ports and send buffer size.
 */
using System.Runtime.InteropServices;
using CommonLibrary;

namespace CameraControllerLibrary
{
    /// <summary>
    /// Settings of the camera controller library: the defaults the VISCA camera devices and
    /// simulators load in LoadOptionSettings. Instance creates and loads the store on first use.
    /// </summary>
    [ComVisible(false)]
    public class DataManager : DataManagerSingleton<DataManager>
    {
        #region Constants
        private const string STORE_NAME = "CameraControllerLibrary";
        #endregion

        #region Construction
        /// <summary>
        /// Protected, so other code cannot write new DataManager(). STORE_NAME goes to the base as
        /// the store name, and renaming it points the class at a different store.
        /// </summary>
        protected DataManager()
            : base(STORE_NAME)
        {
        }
        #endregion

        #region Public properties
        /// <summary>
        /// The getter and setter must use the same key string. Changing only one of them would
        /// write values that the getter never reads back.
        /// </summary>
        public string SettingDefaultDeviceName
        {
            get { return GetSetting("SettingDefaultDeviceName", "VISCA Camera"); }
            set { SetSetting("SettingDefaultDeviceName", value); }
        }
        public string SettingDefaultDeviceDescription
        {
            get { return GetSetting("SettingDefaultDeviceDescription", "VISCA Camera Controller"); }
            set { SetSetting("SettingDefaultDeviceDescription", value); }
        }
        /// <summary>
        /// Both timing defaults here and the status timer interval are doubles, while SocketTimeout
        /// below is an int. Keep each property's type when changing its default.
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
        public double SettingDefaultStatusTimerInterval
        {
            get { return GetSetting("SettingDefaultStatusTimerInterval", 5000.0); }
            set { SetSetting("SettingDefaultStatusTimerInterval", value); }
        }
        public string SettingDefaultNetworkProtocol
        {
            get { return GetSetting("SettingDefaultNetworkProtocol", "TCP"); }
            set { SetSetting("SettingDefaultNetworkProtocol", value); }
        }
        /// <summary>
        /// 4000 is the default control port. The web page port below has its own key and default,
        /// 8061, so changing one does not move the other.
        /// </summary>
        public int SettingDefaultPort
        {
            get { return GetSetting("SettingDefaultPort", 4000); }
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
            get { return GetSetting("SettingDefaultWebPagePort", 8061); }
            set { SetSetting("SettingDefaultWebPagePort", value); }
        }
        #endregion
    }
}
