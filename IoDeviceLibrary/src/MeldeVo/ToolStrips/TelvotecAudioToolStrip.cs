/*
 * The main window's audio toolbar. Its file list is loaded from
 * AudioStreamerLibrary.DataManager.SettingAudioFiles and grows through the browse button. Its
 * preset buttons are rebuilt from the ApplicationDataManager presets, and the volume track bar
 * mirrors the streamer's IVolumeDevice. Play, alert and preset clicks raise PlayAudio, then apply
 * any preset volume, then start playback on AudioStreamer, in that order. Changes the code makes
 * itself run with updatingControls set, so the combo box and track bar handlers do not echo them
 * back as user actions. LoadSettings goes through the shared TelvotecToolStripSettings and refills
 * the list and the presets after the base load.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using AudioStreamerControls.Components;
using AudioStreamerControls.ToolStrips;
using AudioStreamerControls.UserControls;
using AudioStreamerLibrary.AudioIo;
using CommonControls.Components.ToolStripControlHosts;
using CommonLibrary;
using NAudio.Telvotec.Devices;

namespace MeldeVo.ToolStrips
{
    /// <summary>
    /// The audio (Stream) toolbar of the main window: the audio file list with a browse button,
    /// play, stop and alert tone, one button per preset that asks for a button, the preset editor
    /// button and a volume control. Play raises PlayAudio (the main window prepares the speakers)
    /// and then plays on the audio streamer the main window binds (IAudioStreamerUserControl).
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TelvotecAudioToolStrip : AudioStreamerDeviceToolStrip, IAudioStreamerUserControl
    {
        private const string className = "TelvotecAudioToolStrip";

        private ToolStripControlHostComboBox comboBoxAudioFile;
        private TschPictureBoxButton toolStripButtonBrowse;
        private TschPictureBoxButton toolStripButtonPlay;
        private TschPictureBoxButton toolStripButtonStop;
        private ToolStripButton toolStripButtonAlert;
        private ToolStripSeparator toolStripSeparatorPresets;
        private ToolStripButton toolStripButtonModifyPresets;
        private ToolStripControlHostAsynchronousTrackBar trackBarVolume;
        /// <summary>
        /// Holds only the buttons LoadAudioPresets made, so the next rebuild removes and disposes
        /// exactly those and leaves the fixed items alone.
        /// </summary>
        private readonly List<ToolStripButton> presetButtons = new List<ToolStripButton>();

        /// <summary>
        /// One static instance for all audio strips, naming this strip's visibility and location
        /// settings.
        /// </summary>
        private static readonly TelvotecToolStripSettings settings = new TelvotecToolStripSettings(
            nameof(MeldeVo.Properties.Settings.SettingTelvotecAudioToolStripVisible),
            nameof(MeldeVo.Properties.Settings.SettingTelvotecAudioToolStripLocation));

        /// <summary>
        /// True while code changes the combo box or track bar. It stops
        /// comboBoxAudioFile_SelectedIndexChanged from raising SelectedAudioFileChanged and stops
        /// trackBarVolume_ValueChanged from writing the value back to the device. Every setter
        /// resets it in a finally block.
        /// </summary>
        private bool updatingControls = false;
        /// <summary>
        /// Starts true, matching trackBarVolume.Available = false in InitializeComponent.
        /// </summary>
        private bool hideVolumeControl = true;

        #region Events
        public event EventHandler PlayAudio;
        public event EventHandler SelectedAudioFileChanged;
        public event EventHandler AudioFileListChanged;
        public event EventHandler ModifyAudioPresetList;
        #endregion

        public TelvotecAudioToolStrip()
        {
            const string methodName = "::TelvotecAudioToolStrip";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            InitializeComponent();
            // The strip starts as if no device were connected: only the file list, browse and
            // preset editor are usable.
            this.Disable();
        }

        #region Properties
        /// <summary>
        /// The audio file chosen in the list (empty if none).
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public string SelectedAudioFile
        {
            get
            {
                // SelectedItem is null when nothing is selected, and that is returned as an empty
                // string.
                string file = comboBoxAudioFile.SelectedItem as string;
                return file ?? string.Empty;
            }
            set
            {
                // Set from outside (the Tools dialog), so SelectedAudioFileChanged is not raised
                // back to it.
                if (SelectedAudioFile == (value ?? string.Empty))
                {
                    return;
                }
                updatingControls = true;
                try
                {
                    if (string.IsNullOrEmpty(value))
                    {
                        comboBoxAudioFile.SelectedIndex = -1;
                    }
                    else
                    {
                        // A value missing from the list is added to the combo box only, not to the
                        // saved SettingAudioFiles. The next loadAudioFileList drops it and falls
                        // back to the first file.
                        if (!comboBoxAudioFile.Items.Contains(value))
                        {
                            comboBoxAudioFile.Items.Add(value);
                        }
                        comboBoxAudioFile.SelectedItem = value;
                    }
                }
                finally
                {
                    updatingControls = false;
                }
            }
        }

        /// <summary>
        /// Hides the volume control of the strip.
        /// </summary>
        [DefaultValue(true)]
        public bool HideVolumeControl
        {
            get { return hideVolumeControl; }
            set
            {
                hideVolumeControl = value;
                // Available, not Visible, so the item stays hidden or shown regardless of whether
                // the strip is on screen.
                trackBarVolume.Available = !value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Always)]
        [Browsable(false)]
        public override bool Focused
        {
            get
            {
                try
                {
                    // Non-short-circuit OR reads both values. If reading either one fails, the
                    // strip reports that it is not focused.
                    return base.Focused | comboBoxAudioFile.Focused;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Null when no streamer is bound or the streamer has no volume. Every volume step below
        /// then does nothing.
        /// </summary>
        private IVolumeDevice VolumeDevice
        {
            get { return AudioStreamer as IVolumeDevice; }
        }

        private AudioStreamerControls.ApplicationDataManager applicationDataManager
        {
            // The as cast yields null if the shared Instance is some other data manager, and
            // LoadAudioPresets and the alert click both check for that.
            get { return AudioStreamerControls.ApplicationDataManager.Instance as AudioStreamerControls.ApplicationDataManager; }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// While a dialog of the main window is up, the strip takes no input.
        /// </summary>
        public void SetNativeEnabled(bool enabled)
        {
            Enabled = enabled;
        }

        /// <summary>
        /// The file list, the browse and the preset editor work without a device; the items that
        /// play wait for a connected streamer.
        /// </summary>
        public override void Disable()
        {
            base.Disable();
            // These calls come after base.Disable, so these three items end up enabled whatever
            // the base did to them.
            SetControlEnableState(comboBoxAudioFile, true);
            SetControlEnableState(toolStripButtonBrowse, true);
            SetControlEnableState(toolStripButtonModifyPresets, true);
        }

        /// <summary>
        /// Rebuilds one button per preset that asks for a button (AudioPresetType.ShowButton).
        /// </summary>
        public void LoadAudioPresets()
        {
            const string methodName = "::LoadAudioPresets";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // Each old preset button is removed and disposed before the list is cleared, so a
            // second call never duplicates buttons.
            foreach (ToolStripButton button in presetButtons)
            {
                Items.Remove(button);
                button.Dispose();
            }
            presetButtons.Clear();

            try
            {
                AudioStreamerControls.ApplicationDataManager dataManager = applicationDataManager;
                if (dataManager != null)
                {
                    dataManager.LoadAudioPresets();
                    // New buttons go right after the separator, before the preset editor button,
                    // in preset order, because index++ keeps each one after the last. If the
                    // separator were missing, IndexOf gives -1, so insertion starts at 0.
                    int index = Items.IndexOf(toolStripSeparatorPresets) + 1;
                    foreach (AudioPresetType preset in dataManager.AudioPresets)
                    {
                        if (!preset.ShowButton)
                        {
                            continue;
                        }
                        ToolStripButton button = new ToolStripButton(preset.Name);
                        button.Name = "toolStripButtonPreset" + preset.Index;
                        button.Tag = preset;
                        button.ToolTipText = preset.Name;
                        // Set from the connection state when the button is made. A preset button
                        // created while disconnected starts disabled.
                        button.Enabled = DeviceConnected;
                        button.Click += new EventHandler(toolStripButtonPreset_Click);
                        Items.Insert(index++, button);
                        presetButtons.Add(button);
                    }
                }
            }
            catch (Exception exception)
            {
                // Only logged. Buttons added before the failure stay, and the old ones are already
                // gone.
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + methodName + ": Error loading presets: " + exception.ToString());
            }
        }

        public override void LoadSettings()
        {
            // Passes the base load and a step that refills the file list and the preset buttons.
            settings.LoadSettings(this, className, base.LoadSettings, () =>
            {
                loadAudioFileList();
                LoadAudioPresets();
            });
        }

        public override void SaveSettings()
        {
            settings.SaveSettings(this, className);
        }

        public override void LoadLocation()
        {
            settings.LoadLocation(this, base.LoadLocation);
        }

        public override void SaveLocation()
        {
            settings.SaveLocation(this, base.SaveLocation);
        }
        #endregion

        #region Device
        protected override void HandleDevicePropertyChanged(string propertyName)
        {
            const string methodName = "::HandleDevicePropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            base.HandleDevicePropertyChanged(propertyName);

            // The volume control follows the streamer's reported volume.
            IVolumeDevice volumeDevice = VolumeDevice;
            // An empty property name counts as "everything changed", so the volume is refreshed.
            if (volumeDevice != null && (string.IsNullOrEmpty(propertyName) || propertyName == "VolumePercentage"))
            {
                updatingControls = true;
                try
                {
                    // Math.Round uses round-half-to-even, so 42.5 shows as 42 and 43.5 as 44. The
                    // flag keeps this update from being sent back to the device.
                    trackBarVolume.Value = (int)Math.Round(volumeDevice.VolumePercentage);
                }
                finally
                {
                    updatingControls = false;
                }
            }
        }
        #endregion

        #region Private methods
        private void loadAudioFileList()
        {
            // The selection is kept across the reload when its file is still listed. Otherwise the
            // first file is selected, and an empty list leaves nothing selected.
            string selected = SelectedAudioFile;
            updatingControls = true;
            try
            {
                comboBoxAudioFile.Items.Clear();
                StringCollection files = AudioStreamerLibrary.DataManager.Instance.SettingAudioFiles;
                if (files != null)
                {
                    foreach (string file in files)
                    {
                        // Empty entries and duplicates in the saved collection are skipped.
                        // Contains compares strings exactly, so paths that differ in case both
                        // stay.
                        if (!string.IsNullOrEmpty(file) && !comboBoxAudioFile.Items.Contains(file))
                        {
                            comboBoxAudioFile.Items.Add(file);
                        }
                    }
                }
                if (comboBoxAudioFile.Items.Contains(selected))
                {
                    comboBoxAudioFile.SelectedItem = selected;
                }
                else if (comboBoxAudioFile.Items.Count > 0)
                {
                    comboBoxAudioFile.SelectedIndex = 0;
                }
            }
            finally
            {
                updatingControls = false;
            }
        }

        /// <summary>
        /// Raises PlayAudio; with a preset that sets the volume the listeners get
        /// PlayAudioEventArgs(true), else no arguments.
        /// </summary>
        private void onPlayAudio(object sender, bool setVolume)
        {
            if (PlayAudio != null)
            {
                // Listeners get null, not EventArgs.Empty, when no volume is set, so they must
                // accept a null e.
                PlayAudioEventArgs args = null;
                if (setVolume)
                {
                    args = new PlayAudioEventArgs(true);
                }
                PlayAudio(sender, args);
            }
        }

        private void applyPresetVolume(AudioPresetType preset)
        {
            IVolumeDevice volumeDevice = VolumeDevice;
            if (preset != null && preset.SetVolume && volumeDevice != null)
            {
                // The device is unmuted first, so a muted device plays at the preset volume.
                volumeDevice.Mute = false;
                volumeDevice.VolumePercentage = preset.Volume;
            }
        }
        #endregion

        #region Event handlers
        private void toolStripButtonPlay_Click(object sender, EventArgs e)
        {
            const string methodName = "::toolStripButtonPlay_Click";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            string file = SelectedAudioFile;
            // Nothing happens without a bound streamer or a selected file.
            if (AudioStreamer == null || string.IsNullOrEmpty(file))
            {
                return;
            }
            // PlayAudio comes before Play, so the window's preparation is done before the sound
            // starts. setVolume is false because a plain file carries no preset volume.
            onPlayAudio(this, false);
            AudioStreamer.Play(file);
        }

        private void toolStripButtonStop_Click(object sender, EventArgs e)
        {
            const string methodName = "::toolStripButtonStop_Click";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            if (AudioStreamer != null)
            {
                AudioStreamer.Stop();
            }
        }

        private void toolStripButtonAlert_Click(object sender, EventArgs e)
        {
            const string methodName = "::toolStripButtonAlert_Click";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            if (AudioStreamer == null)
            {
                return;
            }
            // With no data manager or no alert preset, the tone plays at the current volume and
            // PlayAudio gets null arguments.
            AudioPresetType alert = applicationDataManager != null ? applicationDataManager.AlertPreset : null;
            onPlayAudio(this, alert != null && alert.SetVolume);
            applyPresetVolume(alert);
            AudioStreamer.PlayAlertTone();
        }

        private void toolStripButtonPreset_Click(object sender, EventArgs e)
        {
            const string methodName = "::toolStripButtonPreset_Click";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            AudioPresetType preset = ((ToolStripItem)sender).Tag as AudioPresetType;
            if (AudioStreamer == null || preset == null)
            {
                return;
            }
            onPlayAudio(this, preset.SetVolume);
            applyPresetVolume(preset);
            AudioStreamer.Play(preset);
        }

        private void toolStripButtonBrowse_Click(object sender, EventArgs e)
        {
            const string methodName = "::toolStripButtonBrowse_Click";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = "Audio files (*.wav;*.mp3)|*.wav;*.mp3|All files (*.*)|*.*";
                if (dialog.ShowDialog(FindForm()) != DialogResult.OK)
                {
                    return;
                }
                // The chosen file joins the saved list (once) and becomes the selection.
                StringCollection files = AudioStreamerLibrary.DataManager.Instance.SettingAudioFiles ?? new StringCollection();
                if (!files.Contains(dialog.FileName))
                {
                    files.Add(dialog.FileName);
                    AudioStreamerLibrary.DataManager.Instance.SettingAudioFiles = files;
                    AudioStreamerLibrary.DataManager.Instance.Save();
                }
                loadAudioFileList();
                // Selected outside updatingControls, so SelectedAudioFileChanged is raised if the
                // selection moved to the new file.
                comboBoxAudioFile.SelectedItem = dialog.FileName;
                if (AudioFileListChanged != null)
                {
                    AudioFileListChanged(this, EventArgs.Empty);
                }
            }
        }

        private void toolStripButtonModifyPresets_Click(object sender, EventArgs e)
        {
            if (ModifyAudioPresetList != null)
            {
                ModifyAudioPresetList(this, EventArgs.Empty);
            }
        }

        private void comboBoxAudioFile_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Skips selection changes the code made itself, such as the Clear and refill in
            // loadAudioFileList.
            if (updatingControls)
            {
                return;
            }
            if (SelectedAudioFileChanged != null)
            {
                SelectedAudioFileChanged(this, EventArgs.Empty);
            }
        }

        private void trackBarVolume_ValueChanged(object sender, EventArgs e)
        {
            IVolumeDevice volumeDevice = VolumeDevice;
            // Only user moves reach the device; values set from HandleDevicePropertyChanged are
            // skipped.
            if (updatingControls || volumeDevice == null)
            {
                return;
            }
            volumeDevice.VolumePercentage = trackBarVolume.Value;
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// The order of Items.Add is the order on screen. toolStripSeparatorPresets marks where
        /// LoadAudioPresets inserts preset buttons. The track bar spans 0 to 100 and stays hidden
        /// until HideVolumeControl is set false. The strip's caption is Audio, while the main menu
        /// lists it as Stream.
        /// </summary>
        private void InitializeComponent()
        {
            this.comboBoxAudioFile = new ToolStripControlHostComboBox();
            this.toolStripButtonBrowse = new TschPictureBoxButton();
            this.toolStripButtonPlay = new TschPictureBoxButton();
            this.toolStripButtonStop = new TschPictureBoxButton();
            this.toolStripButtonAlert = new ToolStripButton();
            this.toolStripSeparatorPresets = new ToolStripSeparator();
            this.toolStripButtonModifyPresets = new ToolStripButton();
            this.trackBarVolume = new ToolStripControlHostAsynchronousTrackBar();
            this.SuspendLayout();
            //
            // comboBoxAudioFile
            //
            this.comboBoxAudioFile.Name = "comboBoxAudioFile";
            this.comboBoxAudioFile.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxAudioFile.ComboBoxControl.Width = 220;
            this.comboBoxAudioFile.SelectedIndexChanged += new EventHandler(comboBoxAudioFile_SelectedIndexChanged);
            //
            // toolStripButtonBrowse
            //
            this.toolStripButtonBrowse.Name = "toolStripButtonBrowse";
            this.toolStripButtonBrowse.Image = (Image)CommonControls.Properties.Resources.select_16x16;
            this.toolStripButtonBrowse.ToolTipText = CommonControls.StringResourceManager.GetString("StringBrowse");
            this.toolStripButtonBrowse.Click += new EventHandler(toolStripButtonBrowse_Click);
            //
            // toolStripButtonPlay
            //
            this.toolStripButtonPlay.Name = "toolStripButtonPlay";
            this.toolStripButtonPlay.Image = (Image)CommonControls.Properties.Resources.play;
            this.toolStripButtonPlay.ToolTipText = CommonControls.StringResourceManager.Instance.Play;
            this.toolStripButtonPlay.Click += new EventHandler(toolStripButtonPlay_Click);
            //
            // toolStripButtonStop
            //
            this.toolStripButtonStop.Name = "toolStripButtonStop";
            this.toolStripButtonStop.Image = (Image)CommonControls.Properties.Resources.stop_out;
            this.toolStripButtonStop.ToolTipText = CommonControls.StringResourceManager.Instance.Stop;
            this.toolStripButtonStop.Click += new EventHandler(toolStripButtonStop_Click);
            //
            // toolStripButtonAlert
            //
            this.toolStripButtonAlert.Name = "toolStripButtonAlert";
            this.toolStripButtonAlert.Text = CommonControls.StringResourceManager.Instance.Alert;
            this.toolStripButtonAlert.ToolTipText = CommonControls.StringResourceManager.Instance.AlertTone;
            this.toolStripButtonAlert.Click += new EventHandler(toolStripButtonAlert_Click);
            //
            // toolStripButtonModifyPresets
            //
            this.toolStripButtonModifyPresets.Name = "toolStripButtonModifyPresets";
            this.toolStripButtonModifyPresets.Image = (Image)CommonControls.Properties.Resources.cogs;
            this.toolStripButtonModifyPresets.ToolTipText = CommonControls.StringResourceManager.GetString("StringEditPresets");
            this.toolStripButtonModifyPresets.Click += new EventHandler(toolStripButtonModifyPresets_Click);
            //
            // trackBarVolume
            //
            this.trackBarVolume.Name = "trackBarVolume";
            this.trackBarVolume.Minimum = 0;
            this.trackBarVolume.Maximum = 100;
            this.trackBarVolume.TickFrequency = 10;
            this.trackBarVolume.ToolTipText = CommonControls.StringResourceManager.Instance.Volume;
            this.trackBarVolume.Available = false;
            this.trackBarVolume.ValueChanged += new EventHandler(trackBarVolume_ValueChanged);
            //
            // TelvotecAudioToolStrip
            //
            this.Items.Add(this.comboBoxAudioFile);
            this.Items.Add(this.toolStripButtonBrowse);
            this.Items.Add(this.toolStripButtonPlay);
            this.Items.Add(this.toolStripButtonStop);
            this.Items.Add(this.toolStripButtonAlert);
            this.Items.Add(this.toolStripSeparatorPresets);
            this.Items.Add(this.toolStripButtonModifyPresets);
            this.Items.Add(this.trackBarVolume);
            this.Text = CommonControls.StringResourceManager.Instance.Audio;
            this.ResumeLayout(false);
        }
        #endregion
    }
}
