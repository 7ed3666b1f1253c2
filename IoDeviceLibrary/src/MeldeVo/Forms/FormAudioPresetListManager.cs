using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using AudioStreamerControls.UserControls.Presets;
using CommonControls.Forms;
using CommonLibrary;

namespace MeldeVo.Forms
{
    /// <summary>
    /// Edits the preset list: the alert and microphone presets (name, file, volume, hotkey,
    /// button and image) and the audio presets, which Add and Remove put in and take out
    /// (PresetListManagerUserControl). OK saves all three through AudioStreamerControls'
    /// ApplicationDataManager. AlertTonePathModified tells the main window that the alert tone
    /// file changed, so the streamers load their alert tone again.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class FormAudioPresetListManager : DialogBase
    {
        private const string className = "FormAudioPresetListManager";

        private PresetListManagerUserControl presetListManagerUserControl;

        public FormAudioPresetListManager()
        {
            string methodName = "::FormAudioPresetListManager";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            InitializeComponent();
        }

        /// <summary>
        /// True when OK saved another alert tone file.
        /// </summary>
        public bool AlertTonePathModified { get; private set; }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            string methodName = "::buttonOk_Click";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            AudioStreamerControls.ApplicationDataManager dataManager =
                AudioStreamerControls.ApplicationDataManager.Instance as AudioStreamerControls.ApplicationDataManager;
            if (dataManager != null)
            {
                // Read before saving: afterwards the saved alert preset holds the new path.
                AlertTonePathModified = presetListManagerUserControl.PresetConfigureAlert.AlertTonePathModified;
                dataManager.SaveAudioPresets(
                    presetListManagerUserControl.AudioPresets,
                    presetListManagerUserControl.PresetConfigureAlert.ToPreset(),
                    presetListManagerUserControl.PresetConfigureMicrophone.ToPreset());
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        private void InitializeComponent()
        {
            this.presetListManagerUserControl = new PresetListManagerUserControl();
            this.SuspendLayout();
            this.presetListManagerUserControl.Name = "presetListManagerUserControl";
            this.presetListManagerUserControl.Dock = DockStyle.Fill;
            this.presetListManagerUserControl.ButtonOK.Click += new EventHandler(buttonOk_Click);
            this.ClientSize = this.presetListManagerUserControl.Size;
            this.PanelMain.Controls.Add(this.presetListManagerUserControl);
            this.AcceptButton = this.presetListManagerUserControl.ButtonOK;
            this.CancelButton = this.presetListManagerUserControl.ButtonCancel;
            this.Name = className;
            this.Text = CommonControls.StringResourceManager.GetString("StringAudioPresets");
            this.ResumeLayout(false);
        }
    }
}
