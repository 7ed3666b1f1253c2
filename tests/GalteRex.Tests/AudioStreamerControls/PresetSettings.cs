using System;
using System.Collections.Specialized;
using PresetDataManager = AudioStreamerControls.ApplicationDataManager;
using StreamerDataManager = AudioStreamerLibrary.DataManager;

namespace GalteRex.Tests.AudioStreamerControls
{
    /// <summary>
    /// The presets' ApplicationDataManager for one test, made anew with no upgrade and no login;
    /// on Dispose the saved presets, the alert tone path and the two switches are put back.
    /// </summary>
    internal sealed class PresetSettings : IDisposable
    {
        private readonly bool upgrade = global::CommonLibrary.DataManager.Instance.SettingUpgrade;
        private readonly bool login = global::CommonLibrary.DataManager.Instance.SettingLoginEnabled;
        private readonly StringCollection savedPresets = StreamerDataManager.Instance.SettingAudioPresets;
        private readonly string savedAlertPath = StreamerDataManager.Instance.SettingAlertTonePath;

        public PresetSettings()
        {
            global::CommonLibrary.DataManager.Instance.SettingUpgrade = false;
            global::CommonLibrary.DataManager.Instance.SettingLoginEnabled = false;
            // The presets manager shares its singleton with CommonControls' base manager: start from none.
            global::CommonControls.ApplicationDataManager.Instance.Dispose();
            Manager = (PresetDataManager)PresetDataManager.Instance;
        }

        public PresetDataManager Manager { get; private set; }

        public void Dispose()
        {
            StreamerDataManager.Instance.SettingAudioPresets = savedPresets;
            StreamerDataManager.Instance.SettingAlertTonePath = savedAlertPath;
            StreamerDataManager.Instance.Save();
            global::CommonLibrary.DataManager.Instance.SettingLoginEnabled = login;
            global::CommonLibrary.DataManager.Instance.SettingUpgrade = upgrade;
        }
    }
}
