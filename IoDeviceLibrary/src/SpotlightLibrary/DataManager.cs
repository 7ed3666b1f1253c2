/*
 * Keeps the default connection and behaviour values for new MaxaBeam spotlights and lasers in a
 * named settings store, one property for each value. Every property reads through GetSetting with
 * a key and a fallback literal, and writes through SetSetting under the same key. The spotlight
 * and laser values use separate keys, so changing one device kind's default leaves the other's
 * alone. The class is a singleton, so every caller shares the same values.
 */
using System.Runtime.InteropServices;
using CommonLibrary;

namespace SpotlightLibrary
{
    /// <summary>
    /// Settings of the spotlight library: the defaults the MaxaBeam spotlight and the lasers load in
    /// LoadOptionSettings. Instance creates and loads the store on first use.
    /// </summary>
    [ComVisible(false)]
    public class DataManager : DataManagerSingleton<DataManager>
    {
        #region Constants
        /// <summary>
        /// Name of the store that holds these values; the VideoStreamerControls manager passes its
        /// own name, so the two sets of keys stay apart.
        /// </summary>
        private const string STORE_NAME = "SpotlightLibrary";
        #endregion

        #region Construction
        /// <summary>
        /// Protected so that callers go through the singleton's Instance instead of creating stores
        /// of their own.
        /// </summary>
        protected DataManager()
            : base(STORE_NAME)
        {
        }
        #endregion

        #region Public properties
        #region MaxaBeam spotlight
        /// <summary>
        /// The key string, not the property name, identifies the stored entry. Renaming the
        /// property is harmless, but changing the string makes it read a different entry.
        /// </summary>
        public string SettingDefaultDeviceName
        {
            get { return GetSetting("SettingDefaultDeviceName", "MaxaBeam"); }
            set { SetSetting("SettingDefaultDeviceName", value); }
        }
        public string SettingDefaultDeviceDescription
        {
            get { return GetSetting("SettingDefaultDeviceDescription", "Maxa Beam Spotlight"); }
            set { SetSetting("SettingDefaultDeviceDescription", value); }
        }
        /// <summary>
        /// Spotlight socket port 10002 by default; the lasers use 10000.
        /// </summary>
        public int SettingDefaultPort
        {
            get { return GetSetting("SettingDefaultPort", 10002); }
            set { SetSetting("SettingDefaultPort", value); }
        }
        public string SettingDefaultNetworkProtocol
        {
            get { return GetSetting("SettingDefaultNetworkProtocol", "TCP"); }
            set { SetSetting("SettingDefaultNetworkProtocol", value); }
        }
        /// <summary>
        /// The fallback's type fixes the type that is read and written: the buffer size and the
        /// socket timeout are int, while the response timeout and the status interval below are
        /// double.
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
        /// Web page port 8063 by default, next to the lasers' 8062, so both kinds of device can
        /// keep separate web ports.
        /// </summary>
        public int SettingDefaultWebPagePort
        {
            get { return GetSetting("SettingDefaultWebPagePort", 8063); }
            set { SetSetting("SettingDefaultWebPagePort", value); }
        }
        /// <summary>
        /// A double, unlike the int socket timeout above, so callers must pass a double value here.
        /// </summary>
        public double SettingDefaultResponseTimeout
        {
            get { return GetSetting("SettingDefaultResponseTimeout", 1000.0); }
            set { SetSetting("SettingDefaultResponseTimeout", value); }
        }
        /// <summary>
        /// One retry by default; the value is not range-checked here, so zero or a negative value
        /// is stored as given.
        /// </summary>
        public int SettingDefaultRetryAttempts
        {
            get { return GetSetting("SettingDefaultRetryAttempts", 1); }
            set { SetSetting("SettingDefaultRetryAttempts", value); }
        }
        public double SettingDefaultStatusTimerInterval
        {
            get { return GetSetting("SettingDefaultStatusTimerInterval", 5000.0); }
            set { SetSetting("SettingDefaultStatusTimerInterval", value); }
        }
        /// <summary>
        /// On by default, like the laser's SettingDefaultLaserPowerOffOnClose.
        /// </summary>
        public bool SettingDefaultPowerOffOnClose
        {
            get { return GetSetting("SettingDefaultPowerOffOnClose", true); }
            set { SetSetting("SettingDefaultPowerOffOnClose", value); }
        }
        /// <summary>
        /// True: a spotlight switched on from off gets its stored strobe settings again.
        /// </summary>
        public bool SettingUpdateSpotlightValues
        {
            get { return GetSetting("SettingUpdateSpotlightValues", true); }
            set { SetSetting("SettingUpdateSpotlightValues", value); }
        }
        #endregion

        #region Lasers
        /// <summary>
        /// The laser properties mirror the spotlight ones key for key with "Laser" in the name; a
        /// new default should be added to both groups if both device kinds need it.
        /// </summary>
        public string SettingDefaultLaserDeviceName
        {
            get { return GetSetting("SettingDefaultLaserDeviceName", "Laser"); }
            set { SetSetting("SettingDefaultLaserDeviceName", value); }
        }
        public string SettingDefaultLaserDeviceDescription
        {
            get { return GetSetting("SettingDefaultLaserDeviceDescription", "Priletra-Systems Laser"); }
            set { SetSetting("SettingDefaultLaserDeviceDescription", value); }
        }
        public int SettingDefaultLaserPort
        {
            get { return GetSetting("SettingDefaultLaserPort", 10000); }
            set { SetSetting("SettingDefaultLaserPort", value); }
        }
        /// <summary>
        /// Protocol name is kept as free text ("TCP") and is not checked against any list here.
        /// </summary>
        public string SettingDefaultLaserNetworkProtocol
        {
            get { return GetSetting("SettingDefaultLaserNetworkProtocol", "TCP"); }
            set { SetSetting("SettingDefaultLaserNetworkProtocol", value); }
        }
        public int SettingDefaultLaserSendBufferSize
        {
            get { return GetSetting("SettingDefaultLaserSendBufferSize", 1024); }
            set { SetSetting("SettingDefaultLaserSendBufferSize", value); }
        }
        public int SettingDefaultLaserSocketTimeout
        {
            get { return GetSetting("SettingDefaultLaserSocketTimeout", 3000); }
            set { SetSetting("SettingDefaultLaserSocketTimeout", value); }
        }
        public int SettingDefaultLaserWebPagePort
        {
            get { return GetSetting("SettingDefaultLaserWebPagePort", 8062); }
            set { SetSetting("SettingDefaultLaserWebPagePort", value); }
        }
        /// <summary>
        /// Same 1000.0 and 5000.0 fallbacks as the spotlight timeouts, kept under separate keys so
        /// each can be tuned on its own.
        /// </summary>
        public double SettingDefaultLaserResponseTimeout
        {
            get { return GetSetting("SettingDefaultLaserResponseTimeout", 1000.0); }
            set { SetSetting("SettingDefaultLaserResponseTimeout", value); }
        }
        public int SettingDefaultLaserRetryAttempts
        {
            get { return GetSetting("SettingDefaultLaserRetryAttempts", 1); }
            set { SetSetting("SettingDefaultLaserRetryAttempts", value); }
        }
        public double SettingDefaultLaserStatusTimerInterval
        {
            get { return GetSetting("SettingDefaultLaserStatusTimerInterval", 5000.0); }
            set { SetSetting("SettingDefaultLaserStatusTimerInterval", value); }
        }
        public bool SettingDefaultLaserPowerOffOnClose
        {
            get { return GetSetting("SettingDefaultLaserPowerOffOnClose", true); }
            set { SetSetting("SettingDefaultLaserPowerOffOnClose", value); }
        }
        #endregion
        #endregion
    }
}
