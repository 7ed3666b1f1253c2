/*
 * Holds the mass notification library's settings in one store, reached through the singleton
 * base's Instance. Each property reads its value with GetSetting and writes it with SetSetting,
 * both under one string key. The literal passed with the key is the property's default. The key is
 * a literal that matches the property name, so renaming a property in code leaves its stored value
 * reachable. The device classes read these values, for example in LoadOptionSettings, to seed
 * their per-device options.
 */
using System.Runtime.InteropServices;
using CommonLibrary;

namespace MassNotificationLibrary
{
    /// <summary>
    /// Settings of the mass notification library: the defaults the TELVOTEC mass notification devices
    /// and simulators load in LoadOptionSettings. Instance creates and loads the store on first use.
    /// </summary>
    [ComVisible(false)]
    public class DataManager : DataManagerSingleton<DataManager>
    {
        #region Constants
        /// <summary>
        /// Passed to the base constructor as the name of the store these settings are kept in;
        /// changing it points every property at a different store.
        /// </summary>
        private const string STORE_NAME = "MassNotificationLibrary";
        #endregion

        #region Construction
        /// <summary>
        /// Protected so instances come only through the singleton base's Instance rather than
        /// direct construction.
        /// </summary>
        protected DataManager()
            : base(STORE_NAME)
        {
        }
        #endregion

        #region Public properties
        public string SettingDefaultDeviceName
        {
            get { return GetSetting("SettingDefaultDeviceName", "TELVOTEC Mass Notification"); }
            set { SetSetting("SettingDefaultDeviceName", value); }
        }
        public string SettingDefaultDeviceDescription
        {
            get { return GetSetting("SettingDefaultDeviceDescription", "TELVOTEC Mass Notification Device"); }
            set { SetSetting("SettingDefaultDeviceDescription", value); }
        }
        public string SettingDefaultNetworkProtocol
        {
            get { return GetSetting("SettingDefaultNetworkProtocol", "TCP"); }
            set { SetSetting("SettingDefaultNetworkProtocol", value); }
        }
        public int SettingDefaultPort
        {
            get { return GetSetting("SettingDefaultPort", 10000); }
            set { SetSetting("SettingDefaultPort", value); }
        }
        public int SettingDefaultWebPagePort
        {
            get { return GetSetting("SettingDefaultWebPagePort", 8060); }
            set { SetSetting("SettingDefaultWebPagePort", value); }
        }
        public int SettingDefaultSocketTimeout
        {
            get { return GetSetting("SettingDefaultSocketTimeout", 3000); }
            set { SetSetting("SettingDefaultSocketTimeout", value); }
        }
        public int SettingDefaultSendBufferSize
        {
            get { return GetSetting("SettingDefaultSendBufferSize", 1024); }
            set { SetSetting("SettingDefaultSendBufferSize", value); }
        }
        /// <summary>
        /// The cast makes the default a ushort, so the call's value type matches this property's
        /// type instead of int.
        /// </summary>
        public ushort SettingMaxMessageLength
        {
            get { return GetSetting("SettingMaxMessageLength", (ushort)2500); }
            set { SetSetting("SettingMaxMessageLength", value); }
        }
        /// <summary>
        /// Milliseconds; the device copies it into StatusTimerInterval in LoadOptionSettings, which
        /// paces HandleStatusTimerElapsed polling.
        /// </summary>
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
        /// Read and written on every access by the device's VolumePercentageLimit, which caps the
        /// VolumePercentage setter; with 85, a request for 100 % is sent as 85 %.
        /// </summary>
        public int SettingDefaultVolumePercentageLimit
        {
            get { return GetSetting("SettingDefaultVolumePercentageLimit", 85); }
            set { SetSetting("SettingDefaultVolumePercentageLimit", value); }
        }
        public int SettingAmplifierPowerOnDelay
        {
            get { return GetSetting("SettingAmplifierPowerOnDelay", 1000); }
            set { SetSetting("SettingAmplifierPowerOnDelay", value); }
        }
        #endregion
    }
}
