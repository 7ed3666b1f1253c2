/*
 * Edits the alert-tone preset in a WinForms control. It loads the stored values from
 * ApplicationDataManager.AlertPreset into its check boxes, volume box, audio file browser and name
 * box, and exposes the edited values as properties. CheckForPresetChange compares those values
 * with the stored preset, and ToPreset packs them into a new AudioPresetType. A preset name is
 * generated from the AlertTone resource string and the volume until the user types a name, which
 * textBoxToolTipModified records. Hotkey keystrokes arrive from the shared input event manager,
 * are marshalled to the UI thread, and the subscriptions are removed on Dispose.
 */
using AudioStreamerLibrary.AudioIo;
using CommonControls;
using CommonControls.Components;
using CommonControls.UserControls;
using CommonLibrary;
using CommonLibrary.Utilities;
using NAudioControls;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace AudioStreamerControls.UserControls.Presets
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class PresetConfigureToolStripButtonAlert : UserControlBase
    {
        /// <summary>
        /// Prefix for every trace message written by this control's methods.
        /// </summary>
        private const string className = "PresetConfigureToolStripButtonAlert";

        private const string DEFAULT_PRESET_LIST_FILE_NAME = "presets.telvotec";

        /// <summary>
        /// Hotkey text captured on KeyDown before the box is cleared; passed as the previous value
        /// in HotkeyEventArgs when HotkeyChanged is raised.
        /// </summary>
        protected string lastHotkey;

        /// <summary>
        /// True once the name box holds user text, or once a custom stored name was loaded; while
        /// true, updatePresetName leaves the name alone.
        /// </summary>
        private bool textBoxToolTipModified;
        /// <summary>
        /// Kept so setToolTipPreviewText can detach and reattach this same delegate instance around
        /// programmatic writes.
        /// </summary>
        private EventHandler eventHandlerTextBoxToolTipTextChanged = null;
        /// <summary>
        /// Source of global key events; if still null when InitializePropterties runs, the
        /// InputEventManager singleton is used.
        /// </summary>
        protected IInputEventManager inputEventManager = null;
        /// <summary>
        /// Stored delegates so that dispose removes exactly the instances that were added, and
        /// BeginInvoke can re-enter the handler on the UI thread.
        /// </summary>
        KeyEventHandler eventHandlerLocalInputEventManagerKeyUp = null;
        KeyEventHandler eventHandlerLocalInputEventManagerKeyDown = null;

        #region controlMembers:
        private Label labelButtonNumber;
        private CheckBox checkBoxShowButton;
        private Label labelButton;
        private PictureBox pictureBoxButtonImage;
        private TextBoxNumericInput textBoxNumericInputVolume;
        private Label labelCustomAlertTone;
        private CheckBox checkBoxDefaultAlertTone;
        private AudioFileBrowserUserControl audioFileBrowserUserControlAlertTone;
        private CheckBox checkBoxShowImage;
        private Label labelHotkey;
        protected TextBox textBoxHotkey;
        private Label labelToolTip;
        private TextBox textBoxToolTip;
        private CheckBox checkBoxSetVolume;
        #endregion

        #region EventHandlerMembers
        /// <summary>
        /// When it has subscribers, a new hotkey is only offered to them, with the old value,
        /// instead of being written to the box.
        /// </summary>
        public event EventHandler HotkeyChanged;
        #endregion

        /// <summary>
        /// Stored alert preset source, used both to load the control and as the baseline for change
        /// checks.
        /// </summary>
        private ApplicationDataManager applicationDataManager
        {
            get { return ApplicationDataManager.Instance as ApplicationDataManager; }
        }

        /// <summary>
        /// Backed by the numeric box, which the designer limits to 0–100 with no decimal places;
        /// the setter skips the write when the value already matches.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public decimal Volume
        {
            get
            {
                return textBoxNumericInputVolume.Value;
            }
            set
            {
                if (textBoxNumericInputVolume.Value != value)
                {
                    textBoxNumericInputVolume.Value = value;
                }
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public bool ShowButton
        {
            get
            {
                return checkBoxShowButton.Checked;
            }
            set
            {
                if (checkBoxShowButton.Checked != value)
                {
                    checkBoxShowButton.Checked = value;
                }
            }
        }

        /// <summary>
        /// Empty string stands for "use the default tone": the getter returns it when the default
        /// check box is checked or the browser still shows the "Enter Text" placeholder, so
        /// comparisons and ToPreset treat both cases alike.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string FilePath
        {
            get
            {
                if (checkBoxDefaultAlertTone.Checked)
                {
                    return string.Empty;
                }
                else if (audioFileBrowserUserControlAlertTone.FilePath == "Enter Text")
                {
                    return string.Empty;
                }
                else
                {
                    return audioFileBrowserUserControlAlertTone.FilePath;
                }
            }
            set
            {
                // The equality check means the FilePathChanged handler, which writes the browser's
                // own path back here, does not write it a second time.
                if (audioFileBrowserUserControlAlertTone.FilePath != value)
                {
                    audioFileBrowserUserControlAlertTone.FilePath = value;
                }
            }
        }

        /// <summary>
        /// Setting this writes the box directly and does not raise HotkeyChanged.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string Hotkey
        {
            get
            {
                return textBoxHotkey.Text;
            }
            set
            {
                textBoxHotkey.Text = value;
            }
        }

        /// <summary>
        /// Setting a different text here raises TextChanged, which marks the name as user-modified.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public string PresetName
        {
            get
            {
                return textBoxToolTip.Text;
            }
            set
            {
                textBoxToolTip.Text = value;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public bool SetVolume
        {
            get
            {
                return checkBoxSetVolume.Checked;
            }
            set
            {
                checkBoxSetVolume.Checked = value;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public bool ShowImage
        {
            get
            {
                return checkBoxShowImage.Checked;
            }
            set
            {
                checkBoxShowImage.Checked = value;
            }
        }

        /// <summary>
        /// Compares through the FilePath getter, so a stored empty path with the default tone
        /// checked counts as unmodified.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public bool AlertTonePathModified
        {
            get
            {
                return (applicationDataManager.AlertPreset.FilePath != FilePath);
            }
        }


        /// <summary>
        /// Designer container; disposed in Dispose when disposing is true.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// InitializeComponent must run first because InitializePropterties reads and writes the
        /// designer-created controls.
        /// </summary>
        public PresetConfigureToolStripButtonAlert()
        {
            const string methodName = "::PresetConfigureToolStripButtonAlert";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TracePoints.NO_TRACE, className + methodName);

            InitializeComponent();
            InitializePropterties();
        }

        /// <summary>
        /// The browser is enabled only if the whole control is enabled and the default tone is not
        /// chosen, so re-enabling the control does not unlock the browser while the default tone is
        /// on.
        /// </summary>
        public override void SetNativeEnabled(bool enabled)
        {
            const string methodName = "::SetNativeEnabled";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TracePoints.NO_TRACE, className + methodName);

            base.SetNativeEnabled(enabled);

            if (audioFileBrowserUserControlAlertTone != null)
            {
                audioFileBrowserUserControlAlertTone.SetNativeEnabled(enabled && !checkBoxDefaultAlertTone.Checked);
            }
        }

        /// <summary>
        /// Returns true if any of the six listed fields differs from the stored preset; PresetName
        /// is not compared, so an edit to the name alone returns false.
        /// </summary>
        public bool CheckForPresetChange()
        {
            const string methodName = "::CheckForPresetChange";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TracePoints.NO_TRACE, className + methodName);

            if
            (
                applicationDataManager.AlertPreset.ShowButton == ShowButton &&
                applicationDataManager.AlertPreset.Volume == Volume &&
                applicationDataManager.AlertPreset.Hotkey == Hotkey &&
                applicationDataManager.AlertPreset.SetVolume == SetVolume &&
                applicationDataManager.AlertPreset.ShowImage == ShowImage &&
                applicationDataManager.AlertPreset.FilePath == FilePath
            )
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Volume is cast to int, for example 75 gives 75; the fixed arguments true, -1 and
        /// string.Empty are passed on every call.
        /// </summary>
        public AudioPresetType ToPreset()
        {
            const string methodName = "::ToPreset";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TracePoints.NO_TRACE, className + methodName);

            return new AudioPresetType
            (
                PresetName,
                FilePath,
                (int)Volume,
                true,
                ShowButton,
                -1,
                ShowImage,
                Hotkey,
                SetVolume,
                string.Empty
            );
        }

        /// <summary>
        /// Loads the stored preset into the controls. The order matters: handlers are wired first,
        /// values are then loaded through setters whose change events regenerate the name, and the
        /// name is decided last.
        /// </summary>
        protected virtual void InitializePropterties()
        {
            const string methodName = "::InitializePropterties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TracePoints.NO_TRACE, className + methodName);

            if (inputEventManager == null)
            {
                inputEventManager = InputEventManager.Instance as InputEventManager;
            }

            // The delegates are created before subscribing so that the instances stored in the
            // fields are the ones later removed.
            eventHandlerLocalInputEventManagerKeyUp = new KeyEventHandler(localInputEventManager_KeyUp);
            eventHandlerLocalInputEventManagerKeyDown = new KeyEventHandler(localInputEventManager_KeyDown);
            if (inputEventManager != null)
            {
                inputEventManager.KeyUp += eventHandlerLocalInputEventManagerKeyUp;
                inputEventManager.KeyDown += eventHandlerLocalInputEventManagerKeyDown;
            }

            // The hotkey row is hidden, and the key handlers act only while textBoxHotkey has
            // focus, which a hidden control cannot receive.
            SetControlVisibleState(labelHotkey, false);
            SetControlVisibleState(textBoxHotkey, false);

            textBoxToolTipModified = false;

            textBoxNumericInputVolume.Value = 100;
            pictureBoxButtonImage.Image = NAudioControls.Properties.Resources.music_note_sm;

            // The handler is attached after the designer has set the initial text, so that text
            // does not count as a user edit.
            eventHandlerTextBoxToolTipTextChanged = new EventHandler(textBoxToolTip_TextChanged);
            textBoxToolTip.TextChanged += eventHandlerTextBoxToolTipTextChanged;

            // Goes through setToolTipPreviewText so this programmatic write does not set
            // textBoxToolTipModified.
            setToolTipPreviewText(StringResourceManager.Instance.AlertTone);

            pictureBoxButtonImage.Image = NAudioControls.Properties.Resources.alert_tone_off;
            Volume = applicationDataManager.AlertPreset.Volume;
            ShowButton = applicationDataManager.AlertPreset.ShowButton;
            Hotkey = applicationDataManager.AlertPreset.Hotkey;
            // If this changes the check box, CheckedChanged fires, updating the volume box's
            // enabled state and regenerating the name while textBoxToolTipModified is still false.
            SetVolume = applicationDataManager.AlertPreset.SetVolume;
            ShowImage = applicationDataManager.AlertPreset.ShowImage;

            // A failure while loading the file path is logged, and loading continues with the
            // remaining steps.
            try
            {
                // An empty stored path means the default tone: checking the box fires its
                // CheckedChanged handler, which disables the browser and its label.
                if (string.IsNullOrEmpty(applicationDataManager.AlertPreset.FilePath))
                {
                    checkBoxDefaultAlertTone.Checked = true;
                    audioFileBrowserUserControlAlertTone.ResetFile();
                }
                else
                {
                    checkBoxDefaultAlertTone.Checked = false;
                    audioFileBrowserUserControlAlertTone.FilePath = applicationDataManager.AlertPreset.FilePath;
                }

                if (!string.IsNullOrEmpty(applicationDataManager.AlertPreset.FilePath))
                {
                    if (applicationDataManager.AlertPreset.FilePath != "Enter Text")
                    {
                        FilePath = applicationDataManager.AlertPreset.FilePath;
                    }
                }
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)Debugging.TracePoints.ERROR, className + methodName + ": " + ex.Message);
            }

            // Called directly because the SetVolume setter raises CheckedChanged only when the
            // value changes; this keeps the volume box state and the name in step either way.
            checkBoxSetVolume_CheckedChanged(this, new EventArgs());

            // A stored name that is empty or equal to the generated one is treated as automatic
            // and kept regenerating. Any other stored name is shown and locked as a custom name.
            if (string.IsNullOrEmpty(applicationDataManager.AlertPreset.Name) || applicationDataManager.AlertPreset.Name == getDefaultName())
            {
                textBoxToolTipModified = false;
                updatePresetName();
            }
            else
            {
                textBoxToolTipModified = true;
                setToolTipPreviewText(applicationDataManager.AlertPreset.Name);
            }
        }

        /// <summary>
        /// An empty hotkey is written straight to the box without raising HotkeyChanged; a
        /// non-empty one goes through OnHotkeyChanged.
        /// </summary>
        protected void SetHotkeyText(string hotkey)
        {
            const string methodName = "::SetHotkeyText";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TracePoints.NO_TRACE, className + methodName);

            if (string.IsNullOrEmpty(hotkey))
            {
                textBoxHotkey.Text = hotkey;
            }
            else
            {
                OnHotkeyChanged(hotkey);
            }
        }

        /// <summary>
        /// With no subscribers, the key is written to the box; otherwise only the event is raised,
        /// and a subscriber must assign Hotkey itself to accept the key.
        /// </summary>
        protected virtual void OnHotkeyChanged(string hotkey)
        {
            const string methodName = "::OnHotkeyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TracePoints.NO_TRACE, className + methodName);

            if (HotkeyChanged == null)
            {
                textBoxHotkey.Text = hotkey;
            }
            else
            {
                HotkeyChanged(this, new HotkeyEventArgs(hotkey, lastHotkey));
            }
        }

        /// <summary>
        /// Unsubscribes from the long-lived input manager so it no longer holds this control or
        /// calls into it after disposal.
        /// </summary>
        private void dispose()
        {
            const string methodName = "::dispose";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TracePoints.NO_TRACE, className + methodName);

            if (inputEventManager != null)
            {
                inputEventManager.KeyUp -= eventHandlerLocalInputEventManagerKeyUp;
                inputEventManager.KeyDown -= eventHandlerLocalInputEventManagerKeyDown;
            }
        }

        /// <summary>
        /// Regenerates the name only while the user has not supplied one.
        /// </summary>
        private void updatePresetName()
        {
            const string methodName = "::updatePresetName";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TracePoints.NO_TRACE, className + methodName);

            if (textBoxToolTipModified)
            {
                // use modified text ... don't overwrite it.
            }
            else
            {
                setToolTipPreviewText(getDefaultName());
            }
        }

        /// <summary>
        /// Builds the automatic name. With SetVolume checked and a volume of 75, the result is the
        /// AlertTone string followed by " 75%"; with SetVolume unchecked, it is the AlertTone
        /// string alone.
        /// </summary>
        private string getDefaultName()
        {
            const string methodName = "::getDefaultName";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TracePoints.NO_TRACE, className + methodName);

            string result = StringResourceManager.Instance.AlertTone;

            if (SetVolume)
            {
                result += " " + Volume.ToString() + "%";
            }

            return result;
        }

        /// <summary>
        /// Detaching the handler around the write keeps generated names from being mistaken for
        /// user edits.
        /// </summary>
        private void setToolTipPreviewText(string text)
        {
            const string methodName = "::setToolTipPreviewText";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TracePoints.NO_TRACE, className + methodName);

            textBoxToolTip.TextChanged -= eventHandlerTextBoxToolTipTextChanged;
            textBoxToolTip.Text = text;
            textBoxToolTip.TextChanged += eventHandlerTextBoxToolTipTextChanged;
        }

        /// <summary>
        /// A volume change regenerates the automatic name, because the name includes the volume.
        /// </summary>
        private void textBoxNumericInputVolume_ValueChanged(object sender, EventArgs e)
        {
            const string methodName = "::textBoxNumericInputVolume_ValueChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TracePoints.NO_TRACE, className + methodName);

            updatePresetName();
        }

        private void checkBoxRepeat_CheckedChanged(object sender, EventArgs e)
        {
            const string methodName = "::checkBoxRepeat_CheckedChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TracePoints.NO_TRACE, className + methodName);

            updatePresetName();
        }

        private void checkBoxShowButton_CheckedChanged(object sender, EventArgs e)
        {
            const string methodName = "::checkBoxShowButton_CheckedChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TracePoints.NO_TRACE, className + methodName);
        }

        /// <summary>
        /// A path that does not exist, including the placeholder or an empty path, unchecks and
        /// disables ShowButton. An existing file is adopted as FilePath and re-enables ShowButton.
        /// </summary>
        private void audioFileBrowserUserControl_FilePathChangedEvent(object sender, EventArgs e)
        {
            const string methodName = "::audioFileBrowserUserControl_FilePathChangedEvent";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TracePoints.NO_TRACE, className + methodName);

            if (!File.Exists(audioFileBrowserUserControlAlertTone.FilePath))
            {
                if (checkBoxShowButton.Checked)
                {
                    checkBoxShowButton.Checked = false;
                }

                SetControlEnableState(checkBoxShowButton, false);
            }
            else
            {
                FilePath = audioFileBrowserUserControlAlertTone.FilePath;
                SetControlEnableState(checkBoxShowButton, true);
                updatePresetName();
            }
        }

        /// <summary>
        /// Enables or disables the custom tone label and browser together, following the
        /// default-tone check box.
        /// </summary>
        private void checkBoxDefaultAlertTone_CheckedChanged(object sender, EventArgs e)
        {
            const string methodName = "::checkBoxDefaultAlertTone_CheckedChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TracePoints.NO_TRACE, className + methodName);

            if (checkBoxDefaultAlertTone.Checked)
            {
                SetControlEnableState(labelCustomAlertTone, false);
                SetControlEnableState(audioFileBrowserUserControlAlertTone, false);
            }
            else
            {
                SetControlEnableState(labelCustomAlertTone, true);
                SetControlEnableState(audioFileBrowserUserControlAlertTone, true);
            }
        }

        private void pictureBoxButtonImage_Click(object sender, EventArgs e)
        {
            const string methodName = "::pictureBoxButtonImage_Click";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TracePoints.NO_TRACE, className + methodName);
        }

        private void updateImage(string imageName)
        {
            const string methodName = "::updateImage";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TracePoints.NO_TRACE, className + methodName);
        }

        /// <summary>
        /// Fires only while the handler is attached, so it sees user typing and PresetName
        /// assignments, never setToolTipPreviewText writes.
        /// </summary>
        private void textBoxToolTip_TextChanged(object sender, EventArgs e)
        {
            const string methodName = "::textBoxToolTip_TextChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TracePoints.NO_TRACE, className + methodName);

            textBoxToolTipModified = true;
        }

        /// <summary>
        /// Runs on key press. It acts only when the hotkey box has focus, and it records lastHotkey
        /// before clearing the box for a printable key, so KeyUp then writes a fresh single key.
        /// </summary>
        private void localInputEventManager_KeyDown(object sender, KeyEventArgs e)
        {
            const string methodName = "::localInputEventManager_KeyDown";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TracePoints.NO_TRACE, className + methodName);

            // Events raised off the UI thread are re-posted to this same handler on the UI thread;
            // a BeginInvoke failure is logged and the event is dropped.
            if (InvokeRequired)
            {
                try
                {
                    BeginInvoke(eventHandlerLocalInputEventManagerKeyDown, new object[] { sender, e });
                }
                catch (Exception ex)
                {
                    string message = ": BeginInvoke Exception: " + ex.ToString();
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)Debugging.TracePoints.ERROR, className + methodName + message);
                }
                return;
            }

            if (e == null)
            {
                return;
            }

            if (!textBoxHotkey.Focused)
            {
                return;
            }

            lastHotkey = textBoxHotkey.Text;

            // Return keeps the current text so KeyUp can end editing without losing the hotkey.
            if (e.KeyCode == Keys.Return)
            {
                return;
            }
            else if (e.KeyValue < 32 || e.KeyValue > 126)
            {
                // ignore the key
                return;
            }
            else
            {
                textBoxHotkey.Text = string.Empty;
            }
        }

        /// <summary>
        /// Runs on key release and decides the new hotkey. Return moves focus to checkBoxShowImage,
        /// Back or Delete clear the box, and non-printable keys are ignored. A printable KeyValue
        /// becomes its character, for example 65 gives "A".
        /// </summary>
        private void localInputEventManager_KeyUp(object sender, KeyEventArgs e)
        {
            const string methodName = "::localInputEventManager_KeyUp";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TracePoints.NO_TRACE, className + methodName);

            if (InvokeRequired)
            {
                try
                {
                    BeginInvoke(eventHandlerLocalInputEventManagerKeyUp, new object[] { sender, e });
                }
                catch (Exception ex)
                {
                    string message = ": BeginInvoke Exception: " + ex.ToString();
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)Debugging.TracePoints.ERROR, className + methodName + message);
                }
                return;
            }

            if (e == null)
            {
                return;
            }

            if (!textBoxHotkey.Focused)
            {
                return;
            }

            if (e.KeyCode == Keys.Return)
            {
                // stop editing
                checkBoxShowImage.Focus();
            }
            else if (e.KeyCode == Keys.Back || e.KeyCode == Keys.Delete)
            {
                textBoxHotkey.Text = string.Empty;
            }
            else if (e.KeyValue < 32 || e.KeyValue > 126)
            {
                // ignore the key
                return;
            }
            else
            {
                char key = (char)e.KeyValue;
                string keyValue = key.ToString();

                // Space has KeyValue 32 and would otherwise become a blank string, so it is named
                // "space" instead.
                if (e.KeyCode == Keys.Space)
                {
                    keyValue = "space";
                }

                SetHotkeyText(keyValue);
            }
        }

        /// <summary>
        /// The volume box is editable only while SetVolume is checked; the name is regenerated
        /// because getDefaultName includes the volume only in that case.
        /// </summary>
        private void checkBoxSetVolume_CheckedChanged(object sender, EventArgs e)
        {
            const string methodName = "::checkBoxSetVolume_CheckedChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TracePoints.NO_TRACE, className + methodName);

            SetControlEnableState(textBoxNumericInputVolume, checkBoxSetVolume.Checked);
            updatePresetName();
        }

        /// <summary>
        /// The designer components and the base control are disposed first, then the input manager
        /// subscriptions are removed through dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);

            dispose();
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelButtonNumber = new System.Windows.Forms.Label();
            this.checkBoxShowButton = new System.Windows.Forms.CheckBox();
            this.labelButton = new System.Windows.Forms.Label();
            this.textBoxNumericInputVolume = new CommonControls.Components.TextBoxNumericInput();
            this.pictureBoxButtonImage = new System.Windows.Forms.PictureBox();
            this.labelCustomAlertTone = new System.Windows.Forms.Label();
            this.checkBoxDefaultAlertTone = new System.Windows.Forms.CheckBox();
            this.audioFileBrowserUserControlAlertTone = new AudioFileBrowserUserControl();
            this.checkBoxShowImage = new System.Windows.Forms.CheckBox();
            this.labelHotkey = new System.Windows.Forms.Label();
            this.textBoxHotkey = new System.Windows.Forms.TextBox();
            this.labelToolTip = new System.Windows.Forms.Label();
            this.textBoxToolTip = new System.Windows.Forms.TextBox();
            this.checkBoxSetVolume = new System.Windows.Forms.CheckBox();
            this.PanelMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxButtonImage)).BeginInit();
            this.SuspendLayout();
            // 
            // PanelMain
            // 
            this.PanelMain.BackColor = System.Drawing.SystemColors.Control;
            this.PanelMain.Controls.Add(this.checkBoxSetVolume);
            this.PanelMain.Controls.Add(this.labelHotkey);
            this.PanelMain.Controls.Add(this.textBoxHotkey);
            this.PanelMain.Controls.Add(this.labelToolTip);
            this.PanelMain.Controls.Add(this.textBoxToolTip);
            this.PanelMain.Controls.Add(this.checkBoxShowImage);
            this.PanelMain.Controls.Add(this.labelCustomAlertTone);
            this.PanelMain.Controls.Add(this.checkBoxDefaultAlertTone);
            this.PanelMain.Controls.Add(this.audioFileBrowserUserControlAlertTone);
            this.PanelMain.Controls.Add(this.textBoxNumericInputVolume);
            this.PanelMain.Controls.Add(this.checkBoxShowButton);
            this.PanelMain.Controls.Add(this.labelButton);
            this.PanelMain.Controls.Add(this.pictureBoxButtonImage);
            this.PanelMain.Controls.Add(this.labelButtonNumber);
            this.PanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PanelMain.Margin = new System.Windows.Forms.Padding(4);
            this.PanelMain.Size = new System.Drawing.Size(442, 129);
            // 
            // labelButtonNumber
            // 
            this.labelButtonNumber.AutoSize = true;
            this.labelButtonNumber.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelButtonNumber.Location = new System.Drawing.Point(2, 0);
            this.labelButtonNumber.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelButtonNumber.Name = "labelButtonNumber";
            this.labelButtonNumber.Size = new System.Drawing.Size(37, 17);
            this.labelButtonNumber.TabIndex = 0;
            this.labelButtonNumber.Text = CommonControls.StringResourceManager.Instance.Alert;
            // 
            // checkBoxShowButton
            // 
            this.checkBoxShowButton.AutoSize = true;
            this.checkBoxShowButton.Checked = true;
            this.checkBoxShowButton.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxShowButton.Location = new System.Drawing.Point(5, 77);
            this.checkBoxShowButton.Margin = new System.Windows.Forms.Padding(2);
            this.checkBoxShowButton.Name = "checkBoxShowButton";
            this.checkBoxShowButton.Size = new System.Drawing.Size(87, 17);
            this.checkBoxShowButton.TabIndex = 4;
            this.checkBoxShowButton.Text = CommonControls.StringResourceManager.Instance.ShowButton;
            this.checkBoxShowButton.UseVisualStyleBackColor = true;
            this.checkBoxShowButton.CheckedChanged += new System.EventHandler(this.checkBoxShowButton_CheckedChanged);
            // 
            // labelButton
            // 
            this.labelButton.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.labelButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelButton.Location = new System.Drawing.Point(438, 71);
            this.labelButton.Name = "labelButton";
            this.labelButton.Size = new System.Drawing.Size(27, 27);
            this.labelButton.TabIndex = 8;
            this.labelButton.Text = "P?";
            this.labelButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.labelButton.Visible = false;
            // 
            // textBoxNumericInputVolume
            // 
            this.textBoxNumericInputVolume.DecimalPlaces = 0;
            this.textBoxNumericInputVolume.Location = new System.Drawing.Point(176, 75);
            this.textBoxNumericInputVolume.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
            this.textBoxNumericInputVolume.Maximum = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.textBoxNumericInputVolume.Minimum = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.textBoxNumericInputVolume.Name = "textBoxNumericInputVolume";
            this.textBoxNumericInputVolume.Size = new System.Drawing.Size(45, 20);
            this.textBoxNumericInputVolume.TabIndex = 3;
            this.textBoxNumericInputVolume.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.textBoxNumericInputVolume.Units = " %";
            this.textBoxNumericInputVolume.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.textBoxNumericInputVolume.ValueChanged += new System.EventHandler(this.textBoxNumericInputVolume_ValueChanged);
            // 
            // pictureBoxButtonImage
            // 
            this.pictureBoxButtonImage.Location = new System.Drawing.Point(405, 71);
            this.pictureBoxButtonImage.Name = "pictureBoxButtonImage";
            this.pictureBoxButtonImage.Size = new System.Drawing.Size(27, 27);
            this.pictureBoxButtonImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureBoxButtonImage.TabIndex = 9;
            this.pictureBoxButtonImage.TabStop = false;
            this.pictureBoxButtonImage.Click += new System.EventHandler(this.pictureBoxButtonImage_Click);
            // 
            // labelCustomAlertTone
            // 
            this.labelCustomAlertTone.AutoSize = true;
            this.labelCustomAlertTone.Enabled = false;
            this.labelCustomAlertTone.Location = new System.Drawing.Point(6, 44);
            this.labelCustomAlertTone.Name = "labelCustomAlertTone";
            this.labelCustomAlertTone.Size = new System.Drawing.Size(92, 13);
            this.labelCustomAlertTone.TabIndex = 12;
            this.labelCustomAlertTone.Text = CommonControls.StringResourceManager.Instance.CustomAlertTone + " ";
            // 
            // checkBoxDefaultAlertTone
            // 
            this.checkBoxDefaultAlertTone.AutoSize = true;
            this.checkBoxDefaultAlertTone.Checked = true;
            this.checkBoxDefaultAlertTone.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxDefaultAlertTone.Location = new System.Drawing.Point(5, 20);
            this.checkBoxDefaultAlertTone.Name = "checkBoxDefaultAlertTone";
            this.checkBoxDefaultAlertTone.Size = new System.Drawing.Size(127, 17);
            this.checkBoxDefaultAlertTone.TabIndex = 11;
            this.checkBoxDefaultAlertTone.Text = CommonControls.StringResourceManager.Instance.UseDefaultAlertTone;
            this.checkBoxDefaultAlertTone.UseVisualStyleBackColor = true;
            this.checkBoxDefaultAlertTone.CheckedChanged += new System.EventHandler(this.checkBoxDefaultAlertTone_CheckedChanged);
            // 
            // audioFileBrowserUserControlAlertTone
            // 
            this.audioFileBrowserUserControlAlertTone.BackColor = System.Drawing.Color.Transparent;
            this.audioFileBrowserUserControlAlertTone.Enabled = false;
            this.audioFileBrowserUserControlAlertTone.Location = new System.Drawing.Point(104, 24);
            this.audioFileBrowserUserControlAlertTone.Name = "audioFileBrowserUserControlAlertTone";
            this.audioFileBrowserUserControlAlertTone.ShowFullPath = true;
            this.audioFileBrowserUserControlAlertTone.Size = new System.Drawing.Size(332, 45);
            this.audioFileBrowserUserControlAlertTone.TabIndex = 13;
            this.audioFileBrowserUserControlAlertTone.Title = "";
            this.audioFileBrowserUserControlAlertTone.FilePathChanged += new System.EventHandler(this.audioFileBrowserUserControl_FilePathChangedEvent);
            // 
            // checkBoxShowImage
            // 
            this.checkBoxShowImage.AutoSize = true;
            this.checkBoxShowImage.Checked = true;
            this.checkBoxShowImage.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxShowImage.Location = new System.Drawing.Point(315, 77);
            this.checkBoxShowImage.Margin = new System.Windows.Forms.Padding(2);
            this.checkBoxShowImage.Name = "checkBoxShowImage";
            this.checkBoxShowImage.Size = new System.Drawing.Size(85, 17);
            this.checkBoxShowImage.TabIndex = 14;
            this.checkBoxShowImage.Text = CommonControls.StringResourceManager.Instance.ShowImage;
            this.checkBoxShowImage.UseVisualStyleBackColor = true;
            // 
            // labelHotkey
            // 
            this.labelHotkey.AutoSize = true;
            this.labelHotkey.Location = new System.Drawing.Point(317, 106);
            this.labelHotkey.Name = "labelHotkey";
            this.labelHotkey.Size = new System.Drawing.Size(41, 13);
            this.labelHotkey.TabIndex = 17;
            this.labelHotkey.Text = CommonControls.StringResourceManager.Instance.Hotkey;
            // 
            // textBoxHotkey
            // 
            this.textBoxHotkey.AcceptsReturn = true;
            this.textBoxHotkey.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.textBoxHotkey.Location = new System.Drawing.Point(364, 104);
            this.textBoxHotkey.Name = "textBoxHotkey";
            this.textBoxHotkey.Size = new System.Drawing.Size(68, 20);
            this.textBoxHotkey.TabIndex = 18;
            // 
            // labelToolTip
            // 
            this.labelToolTip.AutoSize = true;
            this.labelToolTip.Location = new System.Drawing.Point(6, 106);
            this.labelToolTip.Name = "labelToolTip";
            this.labelToolTip.Size = new System.Drawing.Size(28, 13);
            this.labelToolTip.TabIndex = 15;
            this.labelToolTip.Text = CommonControls.StringResourceManager.Instance.Text;
            // 
            // textBoxToolTip
            // 
            this.textBoxToolTip.AcceptsReturn = true;
            this.textBoxToolTip.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.textBoxToolTip.Location = new System.Drawing.Point(40, 104);
            this.textBoxToolTip.Name = "textBoxToolTip";
            this.textBoxToolTip.Size = new System.Drawing.Size(271, 20);
            this.textBoxToolTip.TabIndex = 16;
            this.textBoxToolTip.Text = CommonControls.StringResourceManager.Instance.Text;
            // 
            // checkBoxSetVolume
            // 
            this.checkBoxSetVolume.AutoSize = true;
            this.checkBoxSetVolume.Checked = true;
            this.checkBoxSetVolume.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxSetVolume.Location = new System.Drawing.Point(96, 77);
            this.checkBoxSetVolume.Margin = new System.Windows.Forms.Padding(2, 2, 0, 2);
            this.checkBoxSetVolume.Name = "checkBoxSetVolume";
            this.checkBoxSetVolume.Size = new System.Drawing.Size(80, 17);
            this.checkBoxSetVolume.TabIndex = 19;
            this.checkBoxSetVolume.Text = CommonControls.StringResourceManager.Instance.SetVolume;
            this.checkBoxSetVolume.UseVisualStyleBackColor = true;
            this.checkBoxSetVolume.CheckedChanged += new System.EventHandler(this.checkBoxSetVolume_CheckedChanged);
            // 
            // PresetConfigureToolStripButtonAlert
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "PresetConfigureToolStripButtonAlert";
            this.Size = new System.Drawing.Size(442, 129);
            this.PanelMain.ResumeLayout(false);
            this.PanelMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxButtonImage)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
