using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.Layout;
using AudioStreamerLibrary.AudioIo;
using CommonControls;
using CommonControls.UserControls;
using CommonLibrary;

namespace AudioStreamerControls.UserControls.Presets
{
    /// <summary>
    /// The list of audio presets being edited: a panel of preset controls laid out by its
    /// PresetListManagerLayoutEngine (with the OK, Cancel, Add and Remove buttons below it).
    /// The panel holds the alert and microphone entries, then one BarixUserControlPreset per
    /// audio preset. OK is enabled only while every audio preset has its file.
    /// </summary>
    [ComVisible(false)]
    public class PresetListManagerUserControl : UserControlBase
    {
        private const string className = "PresetListManagerUserControl";

        private readonly PresetListManagerLayoutEngine layoutEngine = new PresetListManagerLayoutEngine();
        private PresetConfigureToolStripButtonAlert presetConfigureAlert;
        private PresetConfigureToolStripButtonMicrophone presetConfigureMicrophone;
        private readonly List<BarixUserControlPreset> presetEntries = new List<BarixUserControlPreset>();

        public PresetListManagerUserControl()
        {
            const string methodName = "::PresetListManagerUserControl";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TracePoints.NO_TRACE, className + methodName);

            InitializeComponent();

            ApplicationDataManager dataManager = ApplicationDataManager.Instance as ApplicationDataManager;
            if (dataManager != null)
            {
                foreach (AudioPresetType preset in dataManager.AudioPresets)
                {
                    AddPreset(preset);
                }
            }
            updateButtonOk(this, EventArgs.Empty);
        }

        #region Properties
        public override LayoutEngine LayoutEngine
        {
            get { return layoutEngine; }
        }

        [Browsable(false)]
        public Button ButtonOK { get { return layoutEngine.ButtonOK; } }

        [Browsable(false)]
        public Button ButtonCancel { get { return layoutEngine.ButtonCancel; } }

        [Browsable(false)]
        public Button ButtonAddPreset { get { return layoutEngine.ButtonAddPreset; } }

        [Browsable(false)]
        public Button ButtonRemovePreset { get { return layoutEngine.ButtonRemovePreset; } }

        [Browsable(false)]
        public PresetConfigureToolStripButtonAlert PresetConfigureAlert { get { return presetConfigureAlert; } }

        [Browsable(false)]
        public PresetConfigureToolStripButtonMicrophone PresetConfigureMicrophone { get { return presetConfigureMicrophone; } }

        /// <summary>
        /// The audio preset entries, in list order.
        /// </summary>
        [Browsable(false)]
        public IList<BarixUserControlPreset> PresetEntries
        {
            get { return presetEntries.AsReadOnly(); }
        }

        /// <summary>
        /// The audio presets as edited, numbered by their place in the list (from 0).
        /// </summary>
        [Browsable(false)]
        public List<AudioPresetType> AudioPresets
        {
            get
            {
                List<AudioPresetType> presets = new List<AudioPresetType>();
                for (int i = 0; i < presetEntries.Count; i++)
                {
                    presets.Add(presetEntries[i].PresetConfigure.ToPreset(i));
                }
                return presets;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Adds an entry for the preset at the end of the list.
        /// </summary>
        public BarixUserControlPreset AddPreset(AudioPresetType preset)
        {
            const string methodName = "::AddPreset";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TracePoints.NO_TRACE, className + methodName);

            BarixUserControlPreset entry = new BarixUserControlPreset();
            entry.Name = "barixUserControlPreset" + (presetEntries.Count + 1).ToString();
            entry.PresetConfigure.PresetNumber = presetEntries.Count + 1;
            entry.PresetConfigure.LoadPreset(preset);
            entry.PresetConfigure.FilePathChanged += new EventHandler(updateButtonOk);
            presetEntries.Add(entry);
            PanelMain.Controls.Add(entry);
            updateButtonOk(this, EventArgs.Empty);
            PerformLayout();
            return entry;
        }

        /// <summary>
        /// Removes the entries marked for removal.
        /// </summary>
        public void RemoveSelectedPresets()
        {
            const string methodName = "::RemoveSelectedPresets";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TracePoints.NO_TRACE, className + methodName);

            foreach (BarixUserControlPreset entry in presetEntries.FindAll(e => e.Selected))
            {
                presetEntries.Remove(entry);
                PanelMain.Controls.Remove(entry);
                entry.Dispose();
            }
            for (int i = 0; i < presetEntries.Count; i++)
            {
                presetEntries[i].PresetConfigure.PresetNumber = i + 1;
            }
            updateButtonOk(this, EventArgs.Empty);
            // The layout engine stacks the entries from the top of the panel as it shows now.
            PanelMain.AutoScrollPosition = new Point(0, 0);
            PerformLayout();
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // The layout engine places only the entries that show.
            PerformLayout();
        }
        #endregion

        #region Event handlers
        /// <summary>
        /// An audio preset with no file is refused: OK waits until each entry has its file.
        /// </summary>
        private void updateButtonOk(object sender, EventArgs e)
        {
            SetControlEnableState(ButtonOK, presetEntries.TrueForAll(entry => entry.PresetConfigure.HasFile));
        }

        private void buttonAddPreset_Click(object sender, EventArgs e)
        {
            int number = presetEntries.Count + 1;
            AudioPresetType preset = new AudioPresetType("Preset " + number.ToString(), string.Empty,
                AudioStreamerLibrary.DataManager.Instance.SettingDefaultAudioPresetVolume, false, false, number - 1);
            BarixUserControlPreset entry = AddPreset(preset);
            PanelMain.ScrollControlIntoView(entry);
        }

        private void buttonRemovePreset_Click(object sender, EventArgs e)
        {
            RemoveSelectedPresets();
        }
        #endregion

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.presetConfigureAlert = new PresetConfigureToolStripButtonAlert();
            this.presetConfigureMicrophone = new PresetConfigureToolStripButtonMicrophone();
            this.layoutEngine.ButtonOK = new Button();
            this.layoutEngine.ButtonCancel = new Button();
            this.layoutEngine.ButtonAddPreset = new Button();
            this.layoutEngine.ButtonRemovePreset = new Button();
            this.SuspendLayout();
            // The entries' width (as the font scales them) and room for the scroll bar.
            this.Size = new Size(this.presetConfigureAlert.Width + 2 * SystemInformation.VerticalScrollBarWidth, 560);
            this.PanelMain.AutoScroll = true;
            this.PanelMain.Controls.Add(this.presetConfigureAlert);
            this.PanelMain.Controls.Add(this.presetConfigureMicrophone);
            this.presetConfigureAlert.Name = "presetConfigureAlert";
            this.presetConfigureMicrophone.Name = "presetConfigureMicrophone";
            // Where the layout engine puts them; it places nothing while the list has no audio
            // preset.
            this.presetConfigureAlert.Location = new Point((this.Width - this.presetConfigureAlert.Width) / 2, 0);
            this.presetConfigureMicrophone.Location = new Point(this.presetConfigureAlert.Left, this.presetConfigureAlert.Bottom);
            this.ButtonOK.Name = "buttonOk";
            this.ButtonOK.Text = StringResourceManager.Instance.OK;
            this.ButtonCancel.Name = "buttonCancel";
            this.ButtonCancel.Text = StringResourceManager.Instance.Cancel;
            this.ButtonCancel.DialogResult = DialogResult.Cancel;
            this.ButtonAddPreset.Name = "buttonAddPreset";
            this.ButtonAddPreset.Text = StringResourceManager.Instance.AddNew;
            this.ButtonAddPreset.Click += new EventHandler(this.buttonAddPreset_Click);
            this.ButtonRemovePreset.Name = "buttonRemovePreset";
            this.ButtonRemovePreset.Text = StringResourceManager.Instance.Remove;
            this.ButtonRemovePreset.Click += new EventHandler(this.buttonRemovePreset_Click);
            this.Controls.Add(this.ButtonAddPreset);
            this.Controls.Add(this.ButtonRemovePreset);
            this.Controls.Add(this.ButtonOK);
            this.Controls.Add(this.ButtonCancel);
            this.Name = className;
            this.ResumeLayout(false);
        }
        #endregion
    }
}
