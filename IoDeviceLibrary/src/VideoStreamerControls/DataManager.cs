using System.Runtime.InteropServices;
using CommonLibrary;

namespace VideoStreamerControls
{
    /// <summary>
    /// Settings of the video streamer controls: the account a video panel signs in with until its
    /// streamer gives one. Instance creates and loads the store on first use.
    /// </summary>
    [ComVisible(false)]
    public class DataManager : DataManagerSingleton<DataManager>
    {
        #region Constants
        private const string STORE_NAME = "VideoStreamerControls";
        #endregion

        #region Construction
        protected DataManager()
            : base(STORE_NAME)
        {
        }
        #endregion

        #region Public properties
        public string SettingVideoStreamerUserName
        {
            get { return GetSetting("SettingVideoStreamerUserName", string.Empty); }
            set { SetSetting("SettingVideoStreamerUserName", value); }
        }
        public string SettingVideoStreamerPassword
        {
            get { return GetSetting("SettingVideoStreamerPassword", string.Empty); }
            set { SetSetting("SettingVideoStreamerPassword", value); }
        }
        #endregion
    }
}
