/*
 * Edits the microphone preset: it loads the stored values of the application data manager's
 * MicrophonePreset into its checkboxes, volume box, name box and hotkey box, and ToPreset and
 * CheckForPresetChange read them back out. The constructor runs InitializeComponent, then
 * initializeLocale, then the virtual InitializePropterties, so an override of it runs before a
 * derived constructor's body. The name box follows an automatic name built from the volume until
 * its text changes by any path other than setToolTipPreviewText, which textBoxToolTipModified
 * records. Hotkeys are captured from the shared input event manager's key events while the hotkey
 * box has focus, and the key handlers are detached again when the control is disposed.
 */
using System;
using System.Windows.Forms;
using AudioStreamerLibrary.AudioIo;
using CommonLibrary;
using System.Drawing;
using System.ComponentModel;
using System.Diagnostics;
using CommonControls;
using CommonLibrary.Utilities;
using NAudioControls.Properties;
using System.Runtime.InteropServices;

namespace AudioStreamerControls.UserControls.Presets
{
	[ComVisible(false)]
	public partial class PresetConfigureToolStripButtonMicrophone : CommonControls.UserControls.UserControlBase
	{
		#region Constants

		private const string className = "PresetConfigureToolStripButtonMicrophone";

		private const string DEFAULT_PRESET_LIST_FILE_NAME = "presets.telvotec";

		#endregion

		#region Variables

		/// <summary>
		/// Hotkey text as it stood before the current key or button press; it is passed as the
		/// previous value in HotkeyEventArgs.
		/// </summary>
		protected string lastHotkey;

		/// <summary>
		/// True once the name box holds text other than an automatic name; while false,
		/// updatePresetName rewrites the box. Only InitializePropterties sets it back to false.
		/// </summary>
		private bool textBoxToolTipModified;

		/// <summary>
		/// Protected so a subclass can assign its own manager before InitializePropterties runs;
		/// the base only fills it when it is still null.
		/// </summary>
		protected IInputEventManager inputEventManager;

		#endregion

		#region Events

		public event EventHandler HotkeyChanged;

		/// <summary>
		/// The handler delegates are kept in fields so the same instances can be removed later and,
		/// for the key handlers, posted again through BeginInvoke.
		/// </summary>
		private EventHandler eventHandlerTextBoxToolTipTextChanged;

		private KeyEventHandler eventHandlerLocalInputEventManagerKeyUp;

		private KeyEventHandler eventHandlerLocalInputEventManagerKeyDown;

		#endregion

		#region Properties

		private ApplicationDataManager applicationDataManager 
		{
			get
            { 
                // The as cast gives null if the singleton is of another type, and every
                // MicrophonePreset read would then throw NullReferenceException.
                return ApplicationDataManager.Instance as ApplicationDataManager;
            }
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public decimal Volume
		{
			get { return textBoxNumericInputVolume.Value; }
			// Writing the box can raise ValueChanged, whose handler writes back through this
			// setter; updatePresetName then refreshes an automatic name with the new volume.
			set 
            { 
                textBoxNumericInputVolume.Value = value;
                updatePresetName();
            }
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool ShowButton
		{
			get { return checkBoxShowButton.Checked; }
			set 
            {
                if (checkBoxShowButton.Checked != value) 
                {
                    checkBoxShowButton.Checked = value;
                }
            }
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public string Hotkey
        {
			get { return textBoxHotkey.Text; }
			set { textBoxHotkey.Text = value; }
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public string PresetName
        {
            get { return textBoxToolTip.Text; }
            set { textBoxToolTip.Text = value; }
        }

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool SetVolume
        {
            get { return checkBoxSetVolume.Checked; }
            set { checkBoxSetVolume.Checked = value; }
        }

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool ShowImage
        {
            get { return checkBoxShowImage.Checked; }
            set { checkBoxShowImage.Checked = value; }
        }

		#endregion

		#region Constructors

		public PresetConfigureToolStripButtonMicrophone()
		{
			string THIS = className + "::" + "PresetConfigureToolStripButtonMicrophone";

			Debugging.TRACE_EVENT (TraceEventType.Verbose, 16, THIS);
            
            InitializeComponent();
            
			initializeLocale();
            
            InitializePropterties();
		}

		#endregion

		#region Base Methods

        public override void SetNativeEnabled(bool enabled)
        {
            string THIS = className + "::" + "SetNativeEnabled";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, THIS);

            base.SetNativeEnabled(enabled);
        }

        /// <summary>
        /// Compares the five settings, one by one, with the stored microphone preset and returns
        /// true at the first difference; the preset name is not part of the comparison.
        /// </summary>
        public bool CheckForPresetChange()
		{
			string THIS = className + "::" + "CheckForPresetChange";

			Debugging.TRACE_EVENT (TraceEventType.Verbose, 16, THIS);

            if (applicationDataManager.MicrophonePreset.ShowButton != ShowButton) { return true; }

            if (applicationDataManager.MicrophonePreset.Volume != Volume) { return true; }

            if (applicationDataManager.MicrophonePreset.Hotkey != Hotkey) { return true; }

            if (applicationDataManager.MicrophonePreset.SetVolume != SetVolume) { return true; }

            if (applicationDataManager.MicrophonePreset.ShowImage != ShowImage) { return true; }

            return false;
		}

		public AudioPresetType ToPreset()
		{
			string THIS = className + "::" + "ToPreset";

			Debugging.TRACE_EVENT (TraceEventType.Verbose, 16, THIS);

            // The (int) cast truncates the decimal volume, e.g. 99.6 becomes 99; the designer
            // limits the box to whole numbers from 0 to 100.
            return new AudioPresetType(
                PresetName, 
                string.Empty,
                (int)Volume,
                true,
                ShowButton,
                -1,
                ShowImage,
                Hotkey,
                SetVolume,
                "");
        }

		/// <summary>
		/// Order matters here: the name box's TextChanged handler is attached only after the
		/// default text is written, and the flag is cleared after that, so setup writes are not
		/// taken as a user edit. Loading Volume below then refreshes the automatic name through
		/// updatePresetName.
		/// </summary>
		protected virtual void InitializePropterties()
		{
			string THIS = className + "::" + "InitializePropterties";

			Debugging.TRACE_EVENT (TraceEventType.Verbose, 16, THIS);
            
            // A subclass may have set the manager already; only when none is set is the shared
            // InputEventManager used, and a failed as cast leaves it null so no key events are
            // hooked.
            if (inputEventManager == null)
            {
                inputEventManager = InputEventManager.Instance as InputEventManager;
            }

            eventHandlerLocalInputEventManagerKeyUp = new System.Windows.Forms.KeyEventHandler(localInputEventManager_KeyUp);

            eventHandlerLocalInputEventManagerKeyDown = new System.Windows.Forms.KeyEventHandler(localInputEventManager_KeyDown);

            if (inputEventManager != null)
            {
                inputEventManager.KeyUp += eventHandlerLocalInputEventManagerKeyUp;
                inputEventManager.KeyDown += eventHandlerLocalInputEventManagerKeyDown;
            }

            SetControlVisibleState(labelHotkey, false);

            SetControlVisibleState(textBoxHotkey, false);

            textBoxToolTip.Text = StringResourceManager.Instance.Microphone;

            // This overwrites the localized title set by initializeLocale, which runs before this
            // method.
            labelButtonMicrophonePreset.Text = StringResourceManager.Instance.Microphone;

            labelButton.Text = StringResourceManager.Instance.Microphone;
            
			textBoxNumericInputVolume.Value = 100;

			pictureBoxButtonImage.Image = Resources.music_note_sm;

            eventHandlerTextBoxToolTipTextChanged = new EventHandler(textBoxToolTip_TextChanged);

			textBoxToolTip.TextChanged += eventHandlerTextBoxToolTipTextChanged;

            textBoxToolTipModified = false;

            pictureBoxButtonImage.Image = Resources.mic_sm;

            Volume = applicationDataManager.MicrophonePreset.Volume;

            ShowButton = applicationDataManager.MicrophonePreset.ShowButton;

            Hotkey = applicationDataManager.MicrophonePreset.Hotkey;

            SetVolume = applicationDataManager.MicrophonePreset.SetVolume;

            ShowImage = applicationDataManager.MicrophonePreset.ShowImage;

            // Called directly because assigning SetVolume raises no CheckedChanged when the value
            // is unchanged, which would leave the volume box's enabled state and the name out of
            // step.
            checkBoxSetVolume_CheckedChanged(this, new EventArgs());

            // A stored name that is empty or equals what getDefaultName now produces counts as
            // automatic, so the box keeps following the volume; any other name is shown as is and
            // frozen by setting the flag. Example: with SetVolume on and volume 80, a stored name
            // of the microphone text plus " 80%" stays automatic.
            if (string.IsNullOrEmpty(applicationDataManager.MicrophonePreset.Name) ||
                applicationDataManager.MicrophonePreset.Name == getDefaultName())
            {
                textBoxToolTipModified = false;

                updatePresetName();
            }
            else
            {
                textBoxToolTipModified = true;

                setToolTipPreviewText(applicationDataManager.MicrophonePreset.Name);
            }
        }

        /// <summary>
        /// An empty or null hotkey is written straight into the box without raising HotkeyChanged;
        /// any other text goes through OnHotkeyChanged.
        /// </summary>
        protected void SetHotkeyText(string hotkey)
        {
			string THIS = className + "::" + "SetHotkeyText";

			Debugging.TRACE_EVENT (TraceEventType.Verbose, 16, THIS);

            if (string.IsNullOrEmpty(hotkey)) { textBoxHotkey.Text = hotkey; }

            else OnHotkeyChanged(hotkey);
        }

        /// <summary>
        /// With no HotkeyChanged subscribers the text is shown directly; otherwise the event gets
        /// the new and the previous hotkey and this method leaves the box unchanged.
        /// </summary>
        protected virtual void OnHotkeyChanged(string hotkey)
        {
            string THIS = className + "::" + "OnHotkeyChanged";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, THIS);

            if (HotkeyChanged == null) { textBoxHotkey.Text = hotkey; }
            else HotkeyChanged(this, new HotkeyEventArgs(hotkey, lastHotkey));
        }

        private void initializeLocale()
		{
            labelButtonMicrophonePreset.Text = StringResourceManager.GetString("StringMicrophonePreset");

            checkBoxShowButton.Text = StringResourceManager.GetString("StringShowButton");

            checkBoxShowImage.Text = StringResourceManager.GetString("StringShowImage");

            labelHotkey.Text = StringResourceManager.GetString("StringHotkey");

            checkBoxSetVolume.Text = StringResourceManager.GetString("StringSetVolume");
        }

        /// <summary>
        /// Detaches the same key delegates that InitializePropterties attached, so the shared
        /// manager no longer calls this control; Dispose runs it after base disposal.
        /// </summary>
        private void dispose()
		{
			string THIS = className + "::" + "dispose";

			Debugging.TRACE_EVENT (TraceEventType.Verbose, 16, THIS);

            if (inputEventManager != null)
            {
                inputEventManager.KeyUp -= eventHandlerLocalInputEventManagerKeyUp;
                inputEventManager.KeyDown -= eventHandlerLocalInputEventManagerKeyDown;
            }
        }

        #endregion

        #region Local Event Methods

        /// <summary>
        /// The handler is detached around the write so programmatic text does not set
        /// textBoxToolTipModified; attaching it again afterwards keeps later edits tracked.
        /// </summary>
        void setToolTipPreviewText(string text)
        {
			string THIS = className + "::" + "setToolTipPreviewText";

			Debugging.TRACE_EVENT (TraceEventType.Verbose, 16, THIS);

			textBoxToolTip.TextChanged -= eventHandlerTextBoxToolTipTextChanged;

			textBoxToolTip.Text = text;

			textBoxToolTip.TextChanged += eventHandlerTextBoxToolTipTextChanged;
        }

        private void textBoxNumericInputVolume_ValueChanged(object sender, EventArgs e)
        {
            string THIS = className + "::" + "textBoxNumericInputVolume_ValueChanged";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, THIS);

            // Writes back through the Volume setter, truncating to int, so a volume change also
            // refreshes an automatic name.
            Volume = (int)textBoxNumericInputVolume.Value;
        }

        private void checkBoxShowButton_CheckedChanged(object sender, EventArgs e)
        {
			string THIS = className + "::" + "checkBoxShowButton_CheckedChanged";

			Debugging.TRACE_EVENT (TraceEventType.Verbose, 16, THIS);
			
			ShowButton = checkBoxShowButton.Checked;
        }

        private void pictureBoxButtonImage_Click(object sender, EventArgs e)
        {
			string THIS = className + "::" + "pictureBoxButtonImage_Click";

			Debugging.TRACE_EVENT (TraceEventType.Verbose, 16, THIS);
        }

        private void updateImage(string imageName)
        {
            string THIS = className + "::" + "updateImage";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, THIS);

            pictureBoxButtonImage.SizeMode = PictureBoxSizeMode.StretchImage;

            pictureBoxButtonImage.Image = Resources.mic_sm;
        }

        private void updatePresetName()
        {
			string THIS = className + "::" + "updatePresetName";

			Debugging.TRACE_EVENT (TraceEventType.Verbose, 16, THIS);

            // Once the name has been changed by any path other than setToolTipPreviewText, it is
            // left alone.
            if (textBoxToolTipModified == true)
            { }
            else
            {
                setToolTipPreviewText(getDefaultName());
            }
        }

        private string getDefaultName()
        {
			string THIS = className + "::" + "getDefaultName";

			Debugging.TRACE_EVENT (TraceEventType.Verbose, 16, THIS);
            
            string text = StringResourceManager.Instance.Microphone;
                        
			// Only when SetVolume is checked are a space, the volume and a percent sign appended;
			// e.g. volume 80 gives the microphone text followed by " 80%", and with SetVolume off
			// the volume is left out.
			if (SetVolume) { text += " " + Volume.ToString() + "%"; }

			return text;
        }

        private void textBoxToolTip_TextChanged(object sender, EventArgs e)
        {
            string THIS = className + "::" + "textBoxToolTip_TextChanged";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, THIS);

            // Fires for every write not routed through setToolTipPreviewText, including the
            // PresetName setter, and only InitializePropterties clears the flag again.
            textBoxToolTipModified = true;
        }

        private void localInputEventManager_KeyDown(object sender, KeyEventArgs e)
        {
			string THIS = className + "::" + "localInputEventManager_KeyDown";

			Debugging.TRACE_EVENT (TraceEventType.Verbose, 16, THIS);

			// Calls from another thread are posted to the UI thread with the same delegate, so the
			// else branch runs on the control's thread; a failed BeginInvoke is only logged and
			// the key is dropped.
			if (this.InvokeRequired)
			{
				try
				{
					this.BeginInvoke(eventHandlerLocalInputEventManagerKeyDown, new object[] { sender, e });
				}
				catch (Exception err)
				{
					string MSGID = ": BeginInvoke Exception: " + err.ToString();
					Debugging.TRACE_EVENT(TraceEventType.Error, 0002, THIS + MSGID);
				}
			}
			else
			{
				if (e == null) { return; }

				// Keys are ignored unless the hotkey box has focus.
				if (textBoxHotkey.Focused == false) { return; }

				// The old text is saved before the box is cleared so HotkeyChanged can report it.
				lastHotkey = textBoxHotkey.Text;

				if (e.KeyCode == Keys.Return) { return; }
                
                // Only key values 32 to 126 clear the box here; Back (8) and keys above 126 leave
                // it, e.g. the A key (65) clears it and its name is written on key up.
                if (e.KeyValue < 32) { return; }

                if (e.KeyValue > 126) { return; }

                textBoxHotkey.Text = string.Empty;
            }
        }

        private void localInputEventManager_KeyUp(object sender, KeyEventArgs e)
        {
			string THIS = className + "::" + "localInputEventManager_KeyUp";

			Debugging.TRACE_EVENT (TraceEventType.Verbose, 16, THIS);
			
			// Same posting to the UI thread as the key-down handler.
			if (this.InvokeRequired)
			{
				try
				{
					this.BeginInvoke(eventHandlerLocalInputEventManagerKeyUp, new object[] { sender, e });
				}
				catch (Exception err)
				{
					string MSGID = ": BeginInvoke Exception: " + err.ToString();
					Debugging.TRACE_EVENT(TraceEventType.Error, 0002, THIS + MSGID);
				}
			}
			else
			{
				if (e == null) { return; }

				if (textBoxHotkey.Focused == false) { return; }

				// Return moves focus out of the hotkey box to the Show Image checkbox; Back and
				// Delete empty the box directly, so clearing raises no HotkeyChanged.
				if (e.KeyCode == Keys.Return) { checkBoxShowImage.Focus(); }

                else if (e.KeyCode == Keys.Back) { textBoxHotkey.Text = string.Empty; }

                else if (e.KeyCode == Keys.Delete) { textBoxHotkey.Text = string.Empty; }

                else
                {
                    if (e.KeyValue < 32) { return; }

                    if (e.KeyValue > 126) { return; }

                    // The key value is taken as a character code: the A key (65) becomes "A", the
                    // 5 key (53) becomes "5"; Space (32) would give a blank, so it is named
                    // "space".
                    char keyChar = (char)e.KeyValue;

                    string name = keyChar.ToString();

                    if (e.KeyCode == Keys.Space) { name = "space"; }

                    SetHotkeyText(name);
                }
            }
        }
        
        private void checkBoxSetVolume_CheckedChanged(object sender, EventArgs e)
        {
			string THIS = className + "::" + "checkBoxSetVolume_CheckedChanged";

			Debugging.TRACE_EVENT (TraceEventType.Verbose, 16, THIS);

            // Enables the volume box only while SetVolume is checked; the name refresh after it is
            // needed because the volume suffix depends on this checkbox.
            SetControlEnableState(textBoxNumericInputVolume, checkBoxSetVolume.Checked);

            updatePresetName();
        }

        #endregion

        #region Disposing helper function

        /// <summary>
        /// Component and base disposal run first, then dispose() removes the input manager
        /// subscriptions.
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

		#endregion
    }
}
