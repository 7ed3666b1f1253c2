/*
 * Extends the microphone preset editor so joystick buttons can also be captured as hotkeys. Its
 * InitializePropterties override runs from the base constructor and stores the
 * LocalInputEventManager singleton in inputEventManager before calling the base version, which
 * then keeps it and hooks its key events too. A press of joystick button N while the hotkey box
 * has focus becomes the hotkey text "button N" through SetHotkeyText.
 */
using System;
using System.Windows.Forms;
using AudioStreamerControls.Utilities;
using CommonControls.Utilities;
using CommonLibrary;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace AudioStreamerControls.UserControls.Presets
{
	[ComVisible(false)]
	public partial class PresetConfigureToolStripButtonMicrophoneDirectX : PresetConfigureToolStripButtonMicrophone
	{
		#region Constants

		private const string className = "PresetConfigureToolStripButtonMicrophoneDirectX";

		#endregion

		#region Events

		/// <summary>
		/// Kept so the same delegate can be unsubscribed in dispose and posted again by
		/// BeginInvoke.
		/// </summary>
		private PropertyChangedEventHandler eventHandlerJoystickButtonsChanged;

		#endregion

		#region Properties

		/// <summary>
		/// Null when the manager is not a LocalInputEventManager; its callers check for that.
		/// </summary>
		private LocalInputEventManager localInputEventManager 
		{
			get
            { 
                return inputEventManager as LocalInputEventManager;
            }
		}

		#endregion

		#region Constructors

		public PresetConfigureToolStripButtonMicrophoneDirectX()
		{
			string THIS = className + "::" + "PresetConfigureToolStripButtonMicrophoneDirectX";

			Debugging.TRACE_EVENT (TraceEventType.Verbose, 16, THIS);

            InitializeComponent();
		}

		#endregion

		#region Base Methods

		protected override void InitializePropterties()
		{
			string THIS = className + "::" + "InitializePropterties";

			Debugging.TRACE_EVENT (TraceEventType.Verbose, 16, THIS);

            // Assigned before base.InitializePropterties so the base's null check keeps this
            // manager; if the cast fails the field is null and the base falls back to
            // InputEventManager.
            inputEventManager = LocalInputEventManager.Instance as LocalInputEventManager;

            eventHandlerJoystickButtonsChanged = new PropertyChangedEventHandler(localInputEventManager_JoystickButtonsChanged);

            if (localInputEventManager != null)
            {
                localInputEventManager.JoystickButtonsChanged += eventHandlerJoystickButtonsChanged;
            }

            base.InitializePropterties();
        }

        private void dispose()
		{
			string THIS = className + "::" + "dispose";

			Debugging.TRACE_EVENT (TraceEventType.Verbose, 16, THIS);

            if (localInputEventManager != null)
            {
                localInputEventManager.JoystickButtonsChanged -= eventHandlerJoystickButtonsChanged;
            }
        }

		#endregion

		#region Local Event Methods

		private void localInputEventManager_JoystickButtonsChanged(object sender, PropertyChangedEventArgs e)
		{
			string THIS = className + "::" + "localInputEventManager_JoystickButtonsChanged";

			Debugging.TRACE_EVENT (TraceEventType.Verbose, 16, THIS);

			// Calls from another thread are posted to the UI thread with the same delegate; a
			// failed BeginInvoke is logged and the change dropped.
			if (this.InvokeRequired)
			{
				try
				{
					this.BeginInvoke(eventHandlerJoystickButtonsChanged, new object[] { sender, e });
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

                if (string.IsNullOrEmpty(e.PropertyName)) { return; }

                int index = -1;

                // The property name carries the button index as text; names that are not integers
                // are ignored.
                if (!int.TryParse(e.PropertyName, out index)) { return; }

                byte[] buttons = localInputEventManager.CurrentJoystickState.GetButtons();

                if (index < buttons.Length)
                {
                    lastHotkey = textBoxHotkey.Text;

                    // The index is zero-based and shown one-based: property name "0" gives "button
                    // 1". The old text is saved first so HotkeyChanged can report it.
                    SetHotkeyText("button " + (index +1).ToString());
                }
            }
		}

		#endregion

		#region Disposing helper function

		/// <summary>
		/// Base disposal, which drops the key subscriptions, runs before dispose() drops the
		/// joystick one.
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
