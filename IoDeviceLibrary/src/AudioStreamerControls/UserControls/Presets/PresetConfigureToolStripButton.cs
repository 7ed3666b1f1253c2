/*
 * Edits one audio file preset: InitializeComponent lays out a file browser, Show Button, Set
 * Volume with its 0–100 volume box, Show Image, a text box and a one-character hotkey. LoadPreset
 * copies an AudioPresetType into these controls and ToPreset builds a new one from them. The
 * controls hold the whole edited state except the image name, which is carried through in a field.
 * Whenever the browser reports a file, the handler keeps Show Button unchecked and disabled while
 * no file exists, and re-raises FilePathChanged for the owner.
 */
using AudioStreamerLibrary.AudioIo;
using CommonControls;
using CommonControls.Components;
using CommonControls.UserControls;
using CommonLibrary;
using NAudioControls;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace AudioStreamerControls.UserControls.Presets
{
    /// <summary>
    /// The settings of one audio file preset's tool strip button, as an entry of the preset list
    /// (as PresetConfigureToolStripButtonAlert and ...Microphone are for the alert and the
    /// microphone): its text, file, volume, hotkey and whether the button and its image show.
    /// </summary>
    [ComVisible(false)]
    public class PresetConfigureToolStripButton : UserControlBase
    {
        private const string className = "PresetConfigureToolStripButton";

        #region controlMembers:
        private Label labelButtonNumber;
        private AudioFileBrowserUserControl audioFileBrowserUserControl;
        private CheckBox checkBoxShowButton;
        private CheckBox checkBoxSetVolume;
        private TextBoxNumericInput textBoxNumericInputVolume;
        private CheckBox checkBoxShowImage;
        private Label labelToolTip;
        private TextBox textBoxToolTip;
        private Label labelHotkey;
        private TextBox textBoxHotkey;
        #endregion

        #region EventHandlerMembers
        /// <summary>
        /// Raised when the preset's file changes (HasFile may have changed).
        /// </summary>
        public event EventHandler FilePathChanged;
        #endregion

        /// <summary>
        /// No control edits the image name; LoadPreset stores it here so ToPreset can hand it back
        /// unchanged. It stays empty until a preset is loaded.
        /// </summary>
        private string imageName = string.Empty;

        public PresetConfigureToolStripButton()
        {
            const string methodName = "::PresetConfigureToolStripButton";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TracePoints.NO_TRACE, className + methodName);

            // Must come first, because the handler below reads the browser and the Show Button
            // box.
            InitializeComponent();
            // No file yet: the button can't be shown, as for the alert's missing tone.
            audioFileBrowserUserControl_FilePathChanged(this, EventArgs.Empty);
        }

        #region Properties
        /// <summary>
        /// The preset's number as the list shows it (from 1).
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int PresetNumber
        {
            // Drops the leading "P" that the setter adds, so "P12" reads back as 12.
            get { return int.Parse(labelButtonNumber.Text.Substring(1)); }
            set { labelButtonNumber.Text = "P" + value.ToString(); }
        }

        /// <summary>
        /// The file played; empty while the browser shows its "Enter Text" placeholder.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string FilePath
        {
            get
            {
                string path = audioFileBrowserUserControl.FilePath;
                // Turning the browser's placeholder into an empty string makes HasFile false for
                // it, since File.Exists returns false for an empty path.
                return (path == AudioPresetType.DEFAULT_AUDIO_PRESET_FILE_PATH) ? string.Empty : path;
            }
            set { audioFileBrowserUserControl.FilePath = value; }
        }

        /// <summary>
        /// True when the preset's file exists; a preset with no file can't be played.
        /// </summary>
        [Browsable(false)]
        public bool HasFile
        {
            // Checked on disk at every read, so a file deleted after it was chosen also counts as
            // missing.
            get { return File.Exists(FilePath); }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string PresetName
        {
            get { return textBoxToolTip.Text; }
            set { textBoxToolTip.Text = value; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string Hotkey
        {
            get { return textBoxHotkey.Text; }
            set { textBoxHotkey.Text = value; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ShowButton
        {
            get { return checkBoxShowButton.Checked; }
            set { checkBoxShowButton.Checked = value; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public decimal Volume
        {
            get { return textBoxNumericInputVolume.Value; }
            set { textBoxNumericInputVolume.Value = value; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Shows a preset's settings.
        /// </summary>
        public void LoadPreset(AudioPresetType preset)
        {
            const string methodName = "::LoadPreset";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TracePoints.NO_TRACE, className + methodName);

            PresetName = preset.Name;
            FilePath = preset.FilePath;
            // Clamped to the volume box's 0–100 range: a stored 150 shows as 100, and -5 shows as
            // 0.
            Volume = Math.Max(0, Math.Min(100, preset.Volume));
            checkBoxSetVolume.Checked = preset.SetVolume;
            checkBoxShowImage.Checked = preset.ShowImage;
            Hotkey = preset.Hotkey;
            imageName = preset.ImageName;
            // After the file, whose check may have cleared the box.
            ShowButton = preset.ShowButton && HasFile;
        }

        /// <summary>
        /// The preset as edited; index is its place in the list (from 0).
        /// </summary>
        public AudioPresetType ToPreset(int index)
        {
            const string methodName = "::ToPreset";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TracePoints.NO_TRACE, className + methodName);

            // Volume is cast to int, which drops any fraction; the box allows no decimals, so 75
            // stays 75. The list passes the entry's place as index.
            return new AudioPresetType(PresetName, FilePath, (int)Volume, false, ShowButton, index,
                checkBoxShowImage.Checked, Hotkey, checkBoxSetVolume.Checked, imageName);
        }
        #endregion

        #region Event handlers
        /// <summary>
        /// As for the alert tone: when the chosen file does not exist, the Show Button box is
        /// unchecked and disabled, so a button with no file cannot be shown.
        /// </summary>
        private void audioFileBrowserUserControl_FilePathChanged(object sender, EventArgs e)
        {
            const string methodName = "::audioFileBrowserUserControl_FilePathChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TracePoints.NO_TRACE, className + methodName);

            // Read once and used for both the box's state and its enabling. Only an event from the
            // browser itself checks the box; the constructor's call passes this as sender, so it
            // can clear the box but never check it.
            bool hasFile = HasFile;
            if (!hasFile)
            {
                checkBoxShowButton.Checked = false;
            }
            else if (sender == audioFileBrowserUserControl)
            {
                // A file chosen for the preset asks for its button.
                checkBoxShowButton.Checked = true;
            }
            // Enabling follows the file too, so the user can't check Show Button again while no
            // file exists.
            SetControlEnableState(checkBoxShowButton, hasFile);
            // Passed on so the owner can check every entry again, as the preset list does to
            // enable OK.
            if (FilePathChanged != null)
            {
                FilePathChanged(this, EventArgs.Empty);
            }
        }

        private void checkBoxSetVolume_CheckedChanged(object sender, EventArgs e)
        {
            // The volume box can be edited only while Set Volume is checked. It starts disabled to
            // match the unchecked box, and LoadPreset's assignment to the box updates it when the
            // value changes.
            SetControlEnableState(textBoxNumericInputVolume, checkBoxSetVolume.Checked);
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Controls sit at fixed points in three rows within the 424 by 104 frame;
        /// AutoScaleMode.Font scales their positions and sizes with the font.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelButtonNumber = new Label();
            this.audioFileBrowserUserControl = new AudioFileBrowserUserControl();
            this.checkBoxShowButton = new CheckBox();
            this.checkBoxSetVolume = new CheckBox();
            this.textBoxNumericInputVolume = new TextBoxNumericInput();
            this.checkBoxShowImage = new CheckBox();
            this.labelToolTip = new Label();
            this.textBoxToolTip = new TextBox();
            this.labelHotkey = new Label();
            this.textBoxHotkey = new TextBox();
            this.PanelMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // PanelMain
            // 
            this.PanelMain.Controls.Add(this.labelButtonNumber);
            this.PanelMain.Controls.Add(this.audioFileBrowserUserControl);
            this.PanelMain.Controls.Add(this.checkBoxShowButton);
            this.PanelMain.Controls.Add(this.checkBoxSetVolume);
            this.PanelMain.Controls.Add(this.textBoxNumericInputVolume);
            this.PanelMain.Controls.Add(this.checkBoxShowImage);
            this.PanelMain.Controls.Add(this.labelToolTip);
            this.PanelMain.Controls.Add(this.textBoxToolTip);
            this.PanelMain.Controls.Add(this.labelHotkey);
            this.PanelMain.Controls.Add(this.textBoxHotkey);
            // 
            // labelButtonNumber
            // 
            this.labelButtonNumber.AutoSize = true;
            this.labelButtonNumber.Font = new Font("Microsoft Sans Serif", 10.2F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.labelButtonNumber.Location = new Point(2, 22);
            this.labelButtonNumber.Name = "labelButtonNumber";
            this.labelButtonNumber.Text = "P1";
            // 
            // audioFileBrowserUserControl
            // 
            this.audioFileBrowserUserControl.Location = new Point(40, 0);
            this.audioFileBrowserUserControl.Name = "audioFileBrowserUserControl";
            this.audioFileBrowserUserControl.ShowFullPath = true;
            this.audioFileBrowserUserControl.Size = new Size(378, 45);
            this.audioFileBrowserUserControl.TabIndex = 0;
            this.audioFileBrowserUserControl.Title = "";
            this.audioFileBrowserUserControl.FilePathChanged += new EventHandler(this.audioFileBrowserUserControl_FilePathChanged);
            // 
            // checkBoxShowButton
            // 
            this.checkBoxShowButton.AutoSize = true;
            this.checkBoxShowButton.Location = new Point(5, 52);
            this.checkBoxShowButton.Name = "checkBoxShowButton";
            this.checkBoxShowButton.TabIndex = 1;
            this.checkBoxShowButton.Text = StringResourceManager.Instance.ShowButton;
            // 
            // checkBoxSetVolume
            // 
            this.checkBoxSetVolume.AutoSize = true;
            this.checkBoxSetVolume.Location = new Point(110, 52);
            this.checkBoxSetVolume.Name = "checkBoxSetVolume";
            this.checkBoxSetVolume.TabIndex = 2;
            this.checkBoxSetVolume.Text = StringResourceManager.Instance.SetVolume;
            this.checkBoxSetVolume.CheckedChanged += new EventHandler(this.checkBoxSetVolume_CheckedChanged);
            // 
            // textBoxNumericInputVolume
            // 
            this.textBoxNumericInputVolume.DecimalPlaces = 0;
            this.textBoxNumericInputVolume.Enabled = false;
            this.textBoxNumericInputVolume.Location = new Point(205, 50);
            this.textBoxNumericInputVolume.Maximum = 100;
            this.textBoxNumericInputVolume.Minimum = 0;
            this.textBoxNumericInputVolume.Name = "textBoxNumericInputVolume";
            this.textBoxNumericInputVolume.Size = new Size(45, 20);
            this.textBoxNumericInputVolume.TabIndex = 3;
            this.textBoxNumericInputVolume.TextAlign = HorizontalAlignment.Right;
            this.textBoxNumericInputVolume.Units = " %";
            this.textBoxNumericInputVolume.Value = 100;
            // 
            // checkBoxShowImage
            // 
            this.checkBoxShowImage.AutoSize = true;
            this.checkBoxShowImage.Checked = true;
            this.checkBoxShowImage.Location = new Point(300, 52);
            this.checkBoxShowImage.Name = "checkBoxShowImage";
            this.checkBoxShowImage.TabIndex = 4;
            this.checkBoxShowImage.Text = StringResourceManager.Instance.ShowImage;
            // 
            // labelToolTip
            // 
            this.labelToolTip.AutoSize = true;
            this.labelToolTip.Location = new Point(6, 80);
            this.labelToolTip.Name = "labelToolTip";
            this.labelToolTip.Text = StringResourceManager.Instance.Text;
            // 
            // textBoxToolTip
            // 
            this.textBoxToolTip.BorderStyle = BorderStyle.FixedSingle;
            this.textBoxToolTip.Location = new Point(40, 78);
            this.textBoxToolTip.Name = "textBoxToolTip";
            this.textBoxToolTip.Size = new Size(265, 20);
            this.textBoxToolTip.TabIndex = 5;
            // 
            // labelHotkey
            // 
            this.labelHotkey.AutoSize = true;
            this.labelHotkey.Location = new Point(317, 80);
            this.labelHotkey.Name = "labelHotkey";
            this.labelHotkey.Text = StringResourceManager.Instance.Hotkey;
            // 
            // textBoxHotkey
            // 
            // One key, as the main window reads it (the key code as a character, letters upper case).
            this.textBoxHotkey.BorderStyle = BorderStyle.FixedSingle;
            this.textBoxHotkey.CharacterCasing = CharacterCasing.Upper;
            this.textBoxHotkey.Location = new Point(362, 78);
            this.textBoxHotkey.MaxLength = 1;
            this.textBoxHotkey.Name = "textBoxHotkey";
            this.textBoxHotkey.Size = new Size(52, 20);
            this.textBoxHotkey.TabIndex = 6;
            // 
            // PresetConfigureToolStripButton
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BorderStyle = BorderStyle.FixedSingle;
            this.Margin = new Padding(0, 2, 0, 2);
            this.Name = className;
            this.Size = new Size(424, 104);
            this.PanelMain.ResumeLayout(false);
            this.PanelMain.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
