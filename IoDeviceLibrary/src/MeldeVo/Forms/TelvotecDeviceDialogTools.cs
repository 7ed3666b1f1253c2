/*
 * Keeps three lists in step with their sources, and the buttons in step with the lists. The local
 * file list mirrors the settings: it is read at construction and by LoadAudioFileList, and each
 * add or remove writes the whole list back and raises AudioFileListChanged. The stored-file list
 * is rebuilt whenever RemotePlayer is set, and also when a device change alters its count. After
 * each of these, and after a selection change in any of the three lists, setButtonState recomputes
 * the play, stop and remove buttons from the streamer, the player and the selections.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using AudioStreamerControls.Components;
using AudioStreamerLibrary.AudioIo;
using AudioStreamerLibrary.Devices;
using CommonLibrary;
using IoDeviceLibrary.Devices;
using NAudio.Telvotec.AudioIo;
using NAudio.Telvotec.Devices;

namespace MeldeVo.Forms
{
    /// <summary>
    /// Audio tools of the selected unit (or, in the group schemes, of the multicaster): the audio
    /// file list (kept in AudioStreamerLibrary's SettingAudioFiles) and the audio presets, each of
    /// which can be played on AudioStreamer. PlayAudio is raised before playback starts, so the
    /// main window can prepare the units (power, mute); a preset passes its SetVolume with it.
    /// Below them: the files stored on the unit (RemotePlayer, or the unit itself while none is
    /// handed over), each of which the unit plays, and the status of its I/O device (Barionet).
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TelvotecDeviceDialogTools : TelvotecDeviceDialog, ITelvotecDeviceDialogTools
    {
        /// <summary>
        /// Prefixed to each method name in the trace messages, and also used as the form's Name.
        /// </summary>
        private const string className = "TelvotecDeviceDialogTools";

        private IAudioStreamerDevice audioStreamer;
        private ListBox listBoxAudioFiles;
        private ListBox listBoxAudioPresets;
        private Button buttonAdd;
        private Button buttonRemove;
        private Button buttonPlay;
        private Button buttonPlayPreset;
        private Button buttonStop;
        private ListBox listBoxRemoteFiles;
        private Button buttonPlayRemote;
        private IoDeviceControls.UserControls.IoDeviceUserControlStatus ioDeviceUserControlStatus;
        private OpenFileDialog openFileDialog;
        /// <summary>
        /// Null means no player was handed over, and the player property then falls back to the
        /// unit shown.
        /// </summary>
        private IRemoteAudioPlayer remotePlayer;
        /// <summary>
        /// Keeps the value exactly as set, even when the status control shows the shown unit's own
        /// I/O device instead.
        /// </summary>
        private IDiscreteIoDevice barionet;

        public event EventHandler SelectedAudioFileChanged;
        public event EventHandler AudioFileListChanged;
        /// <summary>
        /// Handlers run synchronously inside the click, before the play call. Only the preset path
        /// sends PlayAudioEventArgs; the file and stored-file paths send EventArgs.Empty, so a
        /// handler checks the type before reading a volume.
        /// </summary>
        public event EventHandler PlayAudio;

        /// <summary>
        /// InitializeComponent has to run first, because both loads and setButtonState read the
        /// list boxes and buttons, which are still null before it.
        /// </summary>
        public TelvotecDeviceDialogTools()
        {
            string methodName = "::TelvotecDeviceDialogTools";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            InitializeComponent();

            LoadAudioFileList();
            LoadAudioPresetList();
        }

        #region Properties
        /// <summary>
        /// The streamer that plays: the selected unit's, or the multicaster.
        /// </summary>
        public IAudioStreamerDevice AudioStreamer
        {
            get { return audioStreamer; }
            set
            {
                audioStreamer = value;
                // Play, preset play and Stop depend on a streamer being present, so the buttons
                // are recomputed on every set, null included.
                setButtonState();
            }
        }

        public IRemoteAudioPlayer RemotePlayer
        {
            get { return remotePlayer; }
            set
            {
                remotePlayer = value;
                // Setting null does not empty the list: player then falls back to the unit, and
                // the unit's files are listed instead.
                loadRemoteFileList();
            }
        }

        /// <summary>
        /// The unit's discrete I/O device, shown by the I/O status control; one the control cannot
        /// show (none, or the group manager in the group schemes) gives way to the I/O device of
        /// the unit shown, as the player falls back to the unit.
        /// </summary>
        public IDiscreteIoDevice Barionet
        {
            get { return barionet; }
            set
            {
                barionet = value;
                ObneVex.Devices.ITelvotecIoDevice shown = Telvotec as ObneVex.Devices.ITelvotecIoDevice;
                // Any value that is not an IIoDevice, null included, is replaced by the shown
                // unit's IoDevice. If the shown unit is not an ITelvotecIoDevice, the control gets
                // null.
                ioDeviceUserControlStatus.IoDevice = (value as IIoDevice) ?? ((shown == null) ? null : shown.IoDevice);
            }
        }

        /// <summary>
        /// The player of the stored files: the one handed over, else the unit shown.
        /// </summary>
        private IRemoteAudioPlayer player
        {
            // The as-cast binds tighter than ??, so a handed-over player wins. The unit is used
            // only when it implements IRemoteAudioPlayer; otherwise the result is null and the
            // remote play button stays disabled.
            get { return remotePlayer ?? TelvotecDevice as IRemoteAudioPlayer; }
        }

        /// <summary>
        /// The full path of the selected audio file; empty when none is selected.
        /// </summary>
        public string SelectedAudioFile
        {
            get { return listBoxAudioFiles.SelectedItem as string ?? string.Empty; }
            // A path that is not in the list clears the selection rather than being added. A
            // change of selection raises SelectedIndexChanged, and with it
            // SelectedAudioFileChanged.
            set { listBoxAudioFiles.SelectedItem = listBoxAudioFiles.Items.Contains(value) ? value : null; }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Reads the audio file list from the settings; the selection is kept when the file is
        /// still listed.
        /// </summary>
        public void LoadAudioFileList()
        {
            string methodName = "::LoadAudioFileList";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // Clearing the items drops the selection, so it is read first. The empty string
            // returned for no selection matches no item, so nothing ends up selected.
            string selected = SelectedAudioFile;
            listBoxAudioFiles.Items.Clear();
            foreach (string file in AudioStreamerLibrary.DataManager.Instance.SettingAudioFiles)
            {
                // Null and empty entries of the setting are skipped. Example: settings a, empty, c
                // with b selected give a list of a and c and no selection, since b is gone.
                if (!string.IsNullOrEmpty(file)) listBoxAudioFiles.Items.Add(file);
            }
            SelectedAudioFile = selected;
            setButtonState();
        }

        /// <summary>
        /// Reads the audio presets again (AudioStreamerControls' ApplicationDataManager).
        /// </summary>
        public void LoadAudioPresetList()
        {
            string methodName = "::LoadAudioPresetList";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            listBoxAudioPresets.Items.Clear();
            AudioStreamerControls.ApplicationDataManager dataManager =
                AudioStreamerControls.ApplicationDataManager.Instance as AudioStreamerControls.ApplicationDataManager;
            if (dataManager != null)
            {
                // Presets are reloaded before listing. The items are the preset objects
                // themselves, shown through DisplayMember Name, and the earlier selection is not
                // kept.
                dataManager.LoadAudioPresets();
                foreach (AudioPresetType preset in dataManager.AudioPresets)
                {
                    listBoxAudioPresets.Items.Add(preset);
                }
            }
            setButtonState();
        }
        #endregion

        #region Base Class Overrides
        /// <summary>
        /// The tools follow AudioStreamer, not the unit's connection: the dialog stays enabled.
        /// </summary>
        protected override void HandleDevicePropertyChanged()
        {
            string methodName = "::HandleDevicePropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            IRemoteAudioPlayer remote = player;
            // Only the counts are compared. A change of files that keeps their number leaves the
            // list as it is, while a player going away gives 0 and empties the list.
            if (listBoxRemoteFiles.Items.Count != (remote == null ? 0 : remote.RemoteAudioFiles.Count))
            {
                loadRemoteFileList();
            }
            setButtonState();
        }
        #endregion

        #region Private Methods
        private void setButtonState()
        {
            // Add is never disabled. Stop needs only a streamer or a player, since it stops either
            // one, while each play button also needs a selection in its own list.
            bool streamer = audioStreamer != null;
            SetControlEnableState(buttonRemove, listBoxAudioFiles.SelectedIndex >= 0);
            SetControlEnableState(buttonPlay, streamer && listBoxAudioFiles.SelectedIndex >= 0);
            SetControlEnableState(buttonPlayPreset, streamer && listBoxAudioPresets.SelectedIndex >= 0);
            SetControlEnableState(buttonStop, streamer || player != null);
            SetControlEnableState(buttonPlayRemote, player != null && listBoxRemoteFiles.SelectedIndex >= 0);
        }

        /// <summary>
        /// Lists the names of the files stored on the unit; the selection is kept when the file is
        /// still there.
        /// </summary>
        private void loadRemoteFileList()
        {
            // Items are plain file names, so the selection is restored by name. Example: files x
            // and y with y selected, reloaded as y and z, keep y selected.
            string selected = listBoxRemoteFiles.SelectedItem as string;
            listBoxRemoteFiles.Items.Clear();
            IRemoteAudioPlayer remote = player;
            if (remote != null)
            {
                foreach (AudioFileInfoType file in remote.RemoteAudioFiles)
                {
                    listBoxRemoteFiles.Items.Add(file.Name);
                }
            }
            if (selected != null && listBoxRemoteFiles.Items.Contains(selected))
            {
                listBoxRemoteFiles.SelectedItem = selected;
            }
            setButtonState();
        }

        private void saveAudioFileList()
        {
            // The whole list replaces the setting in display order, and Save runs before the
            // event, so listeners reading the settings already see the new list.
            StringCollection files = new StringCollection();
            foreach (string file in listBoxAudioFiles.Items)
            {
                files.Add(file);
            }
            AudioStreamerLibrary.DataManager.Instance.SettingAudioFiles = files;
            AudioStreamerLibrary.DataManager.Instance.Save();

            EventHandler handler = AudioFileListChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        private void onPlayAudio(EventArgs e)
        {
            EventHandler handler = PlayAudio;
            if (handler != null) handler(this, e);
        }
        #endregion

        #region Control Event Handlers
        private void listBoxAudioFiles_SelectedIndexChanged(object sender, EventArgs e)
        {
            setButtonState();

            EventHandler handler = SelectedAudioFileChanged;
            // Raised on every selection change, including the ones made in code through
            // SelectedAudioFile.
            if (handler != null) handler(this, EventArgs.Empty);
        }

        private void listBoxAudioPresets_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Also wired to the stored-file list, whose selection only needs the play button
            // beside it refreshed.
            setButtonState();
        }

        private void buttonAdd_Click(object sender, EventArgs e)
        {
            string methodName = "::buttonAdd_Click";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // Cancel leaves both the list and the settings untouched.
            if (openFileDialog.ShowDialog(this) != DialogResult.OK) return;

            foreach (string file in openFileDialog.FileNames)
            {
                // Contains compares strings exactly, so a path that differs only in letter case is
                // added as a second entry. The list is saved even when nothing new was added.
                if (!listBoxAudioFiles.Items.Contains(file)) listBoxAudioFiles.Items.Add(file);
            }
            saveAudioFileList();
            // With several files chosen, FileName is the first of them, and it is selected whether
            // it was new or already listed.
            SelectedAudioFile = openFileDialog.FileName;
        }

        private void buttonRemove_Click(object sender, EventArgs e)
        {
            string methodName = "::buttonRemove_Click";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            if (listBoxAudioFiles.SelectedIndex < 0) return;

            // The selection is gone after the removal, so the buttons are recomputed after the
            // save.
            listBoxAudioFiles.Items.RemoveAt(listBoxAudioFiles.SelectedIndex);
            saveAudioFileList();
            setButtonState();
        }

        private void buttonPlay_Click(object sender, EventArgs e)
        {
            string methodName = "::buttonPlay_Click";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            string file = SelectedAudioFile;
            // These checks repeat the button rules, so a click that gets past a stale button state
            // does nothing.
            if (audioStreamer == null || string.IsNullOrEmpty(file)) return;

            // The path is checked on this machine before the event is raised, so a missing file
            // shows an error and the units are not prepared.
            if (!File.Exists(file))
            {
                ShowErrorDialog("File not found: " + file);
                return;
            }

            onPlayAudio(EventArgs.Empty);
            audioStreamer.Play(file);
        }

        private void buttonPlayPreset_Click(object sender, EventArgs e)
        {
            string methodName = "::buttonPlayPreset_Click";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            AudioPresetType preset = listBoxAudioPresets.SelectedItem as AudioPresetType;
            if (audioStreamer == null || preset == null) return;

            onPlayAudio(new PlayAudioEventArgs(preset.SetVolume));
            audioStreamer.Play(preset);
        }

        private void buttonStop_Click(object sender, EventArgs e)
        {
            string methodName = "::buttonStop_Click";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            if (audioStreamer != null) audioStreamer.Stop();
            // A unit playing one of its stored files stops as well.
            IAudioPlayer remote = player as IAudioPlayer;
            // The reference check keeps an object that is both the streamer and the player from
            // getting Stop twice.
            if (remote != null && remote != audioStreamer) remote.Stop();
        }

        private void buttonPlayRemote_Click(object sender, EventArgs e)
        {
            string methodName = "::buttonPlayRemote_Click";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // The item is the file name listed by loadRemoteFileList, and that name is what
            // PlayRemoteFile receives.
            string file = listBoxRemoteFiles.SelectedItem as string;
            IRemoteAudioPlayer remote = player;
            if (remote == null || file == null) return;

            onPlayAudio(EventArgs.Empty);
            remote.PlayRemoteFile(file);
        }
        #endregion

        #region Designer
        /// <summary>
        /// Creates a 75 by 23 button with its click handler already attached and places it on
        /// PanelMain, so callers give only the name, the text and the position.
        /// </summary>
        private Button addButton(string name, string text, int x, int y, EventHandler click)
        {
            Button button = new Button();
            button.Name = name;
            button.Text = text;
            button.Location = new Point(x, y);
            button.Size = new Size(75, 23);
            button.Click += click;
            PanelMain.Controls.Add(button);
            return button;
        }

        /// <summary>
        /// Builds the layout in code: the file list at the top, the presets at y 145 with Stop
        /// beside their lower end, the stored-file list at 252 and the I/O status at 359. The three
        /// Play buttons share one text and are told apart only by position. The stored-file list's
        /// selection is wired to the preset handler, and the file dialog allows several files at
        /// once.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.listBoxAudioFiles = new ListBox();
            this.listBoxAudioFiles.Name = "listBoxAudioFiles";
            this.listBoxAudioFiles.HorizontalScrollbar = true;
            this.listBoxAudioFiles.Location = new Point(12, 12);
            this.listBoxAudioFiles.Size = new Size(300, 121);
            this.listBoxAudioFiles.SelectedIndexChanged += new EventHandler(listBoxAudioFiles_SelectedIndexChanged);
            this.listBoxAudioPresets = new ListBox();
            this.listBoxAudioPresets.Name = "listBoxAudioPresets";
            this.listBoxAudioPresets.DisplayMember = "Name";
            this.listBoxAudioPresets.Location = new Point(12, 145);
            this.listBoxAudioPresets.Size = new Size(300, 95);
            this.listBoxAudioPresets.SelectedIndexChanged += new EventHandler(listBoxAudioPresets_SelectedIndexChanged);
            this.PanelMain.Controls.Add(this.listBoxAudioFiles);
            this.PanelMain.Controls.Add(this.listBoxAudioPresets);
            this.buttonAdd = addButton("buttonAdd", CommonControls.StringResourceManager.GetString("StringAdd"), 320, 12, new EventHandler(buttonAdd_Click));
            this.buttonRemove = addButton("buttonRemove", CommonControls.StringResourceManager.GetString("StringRemove"), 320, 41, new EventHandler(buttonRemove_Click));
            this.buttonPlay = addButton("buttonPlay", CommonControls.StringResourceManager.GetString("StringPlay"), 320, 70, new EventHandler(buttonPlay_Click));
            this.buttonPlayPreset = addButton("buttonPlayPreset", CommonControls.StringResourceManager.GetString("StringPlay"), 320, 145, new EventHandler(buttonPlayPreset_Click));
            this.buttonStop = addButton("buttonStop", CommonControls.StringResourceManager.GetString("StringStop"), 320, 217, new EventHandler(buttonStop_Click));
            this.listBoxRemoteFiles = new ListBox();
            this.listBoxRemoteFiles.Name = "listBoxRemoteFiles";
            this.listBoxRemoteFiles.Location = new Point(12, 252);
            this.listBoxRemoteFiles.Size = new Size(300, 95);
            this.listBoxRemoteFiles.SelectedIndexChanged += new EventHandler(listBoxAudioPresets_SelectedIndexChanged);
            this.PanelMain.Controls.Add(this.listBoxRemoteFiles);
            this.buttonPlayRemote = addButton("buttonPlayRemote", CommonControls.StringResourceManager.GetString("StringPlay"), 320, 252, new EventHandler(buttonPlayRemote_Click));
            this.ioDeviceUserControlStatus = new IoDeviceControls.UserControls.IoDeviceUserControlStatus();
            this.ioDeviceUserControlStatus.Name = "ioDeviceUserControlStatus";
            this.ioDeviceUserControlStatus.Location = new Point(12, 359);
            this.ioDeviceUserControlStatus.Size = new Size(383, 160);
            this.PanelMain.Controls.Add(this.ioDeviceUserControlStatus);
            this.openFileDialog = new OpenFileDialog();
            this.openFileDialog.Multiselect = true;
            this.openFileDialog.Filter = "Audio files (*.wav;*.mp3)|*.wav;*.mp3|All files (*.*)|*.*";
            this.ClientSize = new Size(407, 531);
            this.Name = className;
            this.Text = CommonControls.StringResourceManager.GetString("StringTools");
            this.ResumeLayout(false);
        }
        #endregion
    }
}
