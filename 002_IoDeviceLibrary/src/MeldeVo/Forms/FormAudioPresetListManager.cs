using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using AudioStreamerControls.UserControls.Presets;
using AudioStreamerLibrary.AudioIo;
using CommonControls.Forms;
using CommonLibrary;

namespace MeldeVo.Forms
{
    /// <summary>
    /// Edits the alert and microphone presets (name, file, volume, hotkey, button and image); the
    /// audio presets are kept as they are. OK saves all three through AudioStreamerControls'
    /// ApplicationDataManager. AlertTonePathModified tells the main window that the alert tone
    /// file changed, so the streamers load their alert tone again.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class FormAudioPresetListManager : DialogBase
    {
        private const string className = "FormAudioPresetListManager";

        private PresetConfigureToolStripButtonAlert presetConfigureAlert;
        private PresetConfigureToolStripButtonMicrophone presetConfigureMicrophone;
        private Button buttonOk;
        private Button buttonCancel;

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
                AlertTonePathModified = presetConfigureAlert.AlertTonePathModified;
                dataManager.SaveAudioPresets(
                    new List<AudioPresetType>(dataManager.AudioPresets),
                    presetConfigureAlert.ToPreset(),
                    presetConfigureMicrophone.ToPreset());
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        private void InitializeComponent()
        {
            this.presetConfigureAlert = new PresetConfigureToolStripButtonAlert();
            this.presetConfigureMicrophone = new PresetConfigureToolStripButtonMicrophone();
            this.buttonOk = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            this.presetConfigureAlert.Name = "presetConfigureAlert";
            this.presetConfigureAlert.Dock = DockStyle.Top;
            this.presetConfigureMicrophone.Name = "presetConfigureMicrophone";
            this.presetConfigureMicrophone.Dock = DockStyle.Top;
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Text = CommonControls.StringResourceManager.Instance.OK;
            this.buttonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonOk.Click += new EventHandler(buttonOk_Click);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Text = CommonControls.StringResourceManager.Instance.Cancel;
            this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.PanelMain.Controls.Add(this.presetConfigureMicrophone);
            this.PanelMain.Controls.Add(this.presetConfigureAlert);
            this.PanelMain.Controls.Add(this.buttonOk);
            this.PanelMain.Controls.Add(this.buttonCancel);
            this.AcceptButton = this.buttonOk;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(560, this.presetConfigureAlert.Height + this.presetConfigureMicrophone.Height + 40);
            this.buttonOk.Location = new Point(this.ClientSize.Width - 166, this.ClientSize.Height - 32);
            this.buttonCancel.Location = new Point(this.ClientSize.Width - 85, this.ClientSize.Height - 32);
            this.Name = className;
            this.Text = CommonControls.StringResourceManager.GetString("StringAudioPresets");
            this.ResumeLayout(false);
        }
    }
}
