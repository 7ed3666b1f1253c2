/*
 * A jog pad that drives a pan/tilt device's jog speed from on-screen arrow buttons and from the
 * W/A/S/D and arrow keys, and can open a settings form. Each button click adds or subtracts a
 * fixed increment from the device's current jog percent. A key press sets a fixed keyboard speed
 * on one axis, and releasing the key sets that axis back to zero. Every jog change goes through
 * setPanTiltJog, which compares the request against currentJog, a cached copy refreshed when the
 * device reports a "Jog" property change. Device property changes also enable or disable the whole
 * control and its direction buttons.
 */
using System;
using System.Windows.Forms;

using CommonLibrary;

using PanTiltControls.Forms;
using PanTiltLibrary.Protocol.Telvotec;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace PanTiltControls.UserControls
{
	[ComVisible(false)]
	public partial class PanTiltUserControlJog : PanTiltUserControl
	{
		#region Constants...
		private const string className = "PanTiltUserControlJog";
		#endregion

		#region Fields...
		/// <summary>
		/// Cached pan/tilt jog percent: set from the device on a "Jog" change and reset to 0,0 on
		/// disconnect. Key handling starts from it, and setPanTiltJog compares requests against it.
		/// </summary>
		private PanTiltTuple<float, float> currentJog;

		/// <summary>
		/// Keyboard speeds are computed once, in the constructor; nothing shown here refreshes them
		/// later.
		/// </summary>
		private int keyboardJogSpeedPan;
		private int keyboardJogSpeedTilt;

		/// <summary>
		/// The open settings form, if any. At most one is kept, and the field is null when no form
		/// is open.
		/// </summary>
		private PanTiltFormSettings panTiltFormSettings;
		#endregion

		#region Properties...
		/// <summary>
		/// Step added to or subtracted from the device's current pan jog percent on each button
		/// click.
		/// </summary>
		public int AbsoluteJogSpeedPanIncrement { get; set; }
		public int AbsoluteJogSpeedTiltIncrement { get; set; }
		/// <summary>
		/// When true, a button click sets the other axis to 0, so only one axis moves at a time.
		/// </summary>
		public bool SingleAxis { get; set; }
		/// <summary>
		/// Gates all keyboard jog handling in ProcessKeyPreview.
		/// </summary>
		public bool KeyPressJogEnabled { get; set; }
		#endregion

		#region Constructors...
		public PanTiltUserControlJog()
		{
			const string methodName = "::PanTiltUserControlJog";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

			InitializeComponent();

			KeyPressJogEnabled = true;
			SingleAxis = false;
			AbsoluteJogSpeedPanIncrement = 1;
			AbsoluteJogSpeedTiltIncrement = 1;
			
			// Must be set before any key event or property change reads it.
			currentJog = new PanTiltTuple<float, float>(0, 0);

			updateKeyboardJogSpeeds();
		}
		#endregion

		#region Callbacks...
		protected override void HandleDevicePropertyChanged(string propertyName)
		{
			const string methodName = "::HandleDevicePropertyChanged";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

			// A "DataStats" change leaves the jog cache and the enable states untouched.
			if (propertyName == "DataStats")
			{
				return;
			}

			// With no device, or a disconnected one, the cache is reset and the whole control is
			// disabled.
			if ((PanTilt == null) || PanTilt.NotConnected)
			{
				currentJog = new PanTiltTuple<float, float>(0, 0);
				Disable();
			}
			else
			{
				if (propertyName == "Jog")
				{
					// Only a "Jog" change refreshes the cache; other property changes just
					// re-evaluate the enable states.
					currentJog = new PanTiltTuple<float, float>(PanTilt.JogPercent.Pan, PanTilt.JogPercent.Tilt);
				}

				Enable();

				// Runs only in the connected branch, because it reads PanTilt directly.
				updateEnableStates();
			}
		}
		#endregion

		#region Methods (overriding base class)...
		protected override bool ProcessKeyPreview(ref Message m)
		{
			const string methodName = "::ProcessKeyPreview";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

			KeyEventArgs e = null;

			// Character messages are skipped, so each key is handled only through its key-down and
			// key-up messages.
			if (KeyPressJogEnabled && (m.Msg != Constants.WM_CHAR) && (m.Msg != Constants.WM_SYSCHAR) && (m.Msg != Constants.WM_IME_CHAR))
			{
				// For key messages WParam carries the virtual key code; KeyCode later strips the
				// modifier bits added here.
				e = new KeyEventArgs(((Keys)(int)(long)m.WParam) | Control.ModifierKeys);

				if ((m.Msg == Constants.WM_KEYDOWN) || (m.Msg == Constants.WM_SYSKEYDOWN))
				{
					handleKeyDown(e.KeyCode);
				}
				else if ((m.Msg == Constants.WM_KEYUP) || (m.Msg == Constants.WM_SYSKEYUP))
				{
					handleKeyUp(e.KeyCode);
				}
			}

			// The message is always passed on, whether or not it caused a jog.
			return base.ProcessKeyPreview(ref m);
		}
		#endregion

		#region Methods...
		/// <summary>
		/// Disposes the settings form if one is still open and forgets it.
		/// </summary>
		private void dispose()
		{
			const string methodName = "::dispose";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

			if ((panTiltFormSettings != null) && !panTiltFormSettings.IsDisposed)
			{
				panTiltFormSettings.Dispose();
				panTiltFormSettings = null;
			}			
		}

		/// <summary>
		/// An axis at or beyond ±100 percent disables the button that would push it further. For
		/// example, Tilt = 100 disables Up but keeps Down enabled.
		/// </summary>
		private void updateEnableStates()
		{
			const string methodName = "::updateEnableStates";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

			// tilt
			if (PanTilt.JogPercent.Tilt >= 100.0f)
			{
				SetControlEnableState(buttonJogUp, false);
				SetControlEnableState(buttonJogDown, true);
			}
			else if (PanTilt.JogPercent.Tilt <= -100.0f)
			{
				SetControlEnableState(buttonJogUp, true);
				SetControlEnableState(buttonJogDown, false);
			}
			else
			{
				SetControlEnableState(buttonJogUp, true);
				SetControlEnableState(buttonJogDown, true);
			}

			// pan
			if (PanTilt.JogPercent.Pan >= 100.0f)
			{
				SetControlEnableState(buttonJogRight, false);
				SetControlEnableState(buttonJogLeft, true);
			}
			else if (PanTilt.JogPercent.Pan <= -100.0f)
			{
				SetControlEnableState(buttonJogRight, true);
				SetControlEnableState(buttonJogLeft, false);
			}
			else
			{
				SetControlEnableState(buttonJogRight, true);
				SetControlEnableState(buttonJogLeft, true);
			}

			// Stop is enabled only while the device reports MoveStatus as true.
			SetControlEnableState(buttonStop, PanTilt.MoveStatus);
		}
		#endregion

		#region Callbacks...
		private void buttonJogUp_Click(object sender, EventArgs e)
		{
			const string methodName = "::buttonJogUp_Click";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

			if ((PanTilt == null) || PanTilt.NotConnected)
			{
				return;
			}

			// Reads the device's JogPercent, not currentJog. With Pan 20, Tilt 5 and an increment
			// of 1, SingleAxis sends (0, 6); otherwise it sends (20, 6).
			if (SingleAxis)
			{
				setPanTiltJog(0, PanTilt.JogPercent.Tilt + AbsoluteJogSpeedTiltIncrement);
			}
			else
			{
				setPanTiltJog(PanTilt.JogPercent.Pan, PanTilt.JogPercent.Tilt + AbsoluteJogSpeedTiltIncrement);
			}
		}

		private void buttonJogRight_Click(object sender, EventArgs e)
		{
			const string methodName = "::buttonJogRight_Click";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

			if ((PanTilt == null) || PanTilt.NotConnected)
			{
				return;
			}

			if (SingleAxis)
			{
				// Same scheme as Up, applied to the pan axis with a positive step.
				setPanTiltJog(PanTilt.JogPercent.Pan + AbsoluteJogSpeedPanIncrement, 0);
			}
			else
			{
				setPanTiltJog(PanTilt.JogPercent.Pan + AbsoluteJogSpeedPanIncrement, PanTilt.JogPercent.Tilt);
			} 
		}

		private void buttonJogDown_Click(object sender, EventArgs e)
		{
			const string methodName = "::buttonJogDown_Click";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

			if ((PanTilt == null) || PanTilt.NotConnected)
			{
				return;
			}

			if (SingleAxis)
			{
				// Same scheme as Up, but the tilt increment is subtracted.
				setPanTiltJog(0, PanTilt.JogPercent.Tilt - AbsoluteJogSpeedTiltIncrement);
			}
			else
			{
				setPanTiltJog(PanTilt.JogPercent.Pan, PanTilt.JogPercent.Tilt - AbsoluteJogSpeedTiltIncrement);
			} 
		}

		private void buttonJogLeft_Click(object sender, EventArgs e)
		{
			const string methodName = "::buttonJogLeft_Click";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

			if ((PanTilt == null) || PanTilt.NotConnected)
			{
				return;
			}

			if (SingleAxis)
			{
				// Same scheme as Right, but the pan increment is subtracted.
				setPanTiltJog(PanTilt.JogPercent.Pan - AbsoluteJogSpeedPanIncrement, 0);
			}
			else
			{
				setPanTiltJog(PanTilt.JogPercent.Pan - AbsoluteJogSpeedPanIncrement, PanTilt.JogPercent.Tilt);
			}
		}

		private void buttonStop_Click(object sender, EventArgs e)
		{
			const string methodName = "::buttonStop_Click";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

			if ((PanTilt == null) || PanTilt.NotConnected)
			{
				return;
			}

			// Bypasses setPanTiltJog, so currentJog changes only once the device reports it.
			PanTilt.ImmediateStop();
		}

		private void buttonSettings_Click(object sender, EventArgs e)
		{
			const string methodName = "::buttonSettings_Click";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

			if ((PanTilt == null) || PanTilt.NotConnected)
			{
				return;
			}

			// A second click brings the existing form to the front instead of opening another.
			if ((panTiltFormSettings == null) || panTiltFormSettings.IsDisposed)
			{
				panTiltFormSettings = new PanTiltFormSettings();
				// The handler disposes the form and clears the field, so the next click creates a
				// fresh form.
				panTiltFormSettings.FormClosed += new FormClosedEventHandler(panTiltFormSettings_FormClosed);

				panTiltFormSettings.PanTilt = PanTilt;
				SetChildFormStartPosition(panTiltFormSettings);

				panTiltFormSettings.Show();
			}
			else
			{
				panTiltFormSettings.BringToFront();
			}
		}

		private void panTiltFormSettings_FormClosed(object sender, FormClosedEventArgs e)
		{
			const string methodName = "::panTiltFormSettings_FormClosed";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

			if ((panTiltFormSettings == null) || panTiltFormSettings.IsDisposed)
			{
				return;
			}

			panTiltFormSettings.Dispose();
			panTiltFormSettings = null;
		}
		#endregion

		#region Keyboard jog functionality...
		private void updateKeyboardJogSpeeds()
		{
			const string methodName = "::updateKeyboardJogSpeeds";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

			// Zero gives both axes a keyboard speed of 0. Otherwise the magnitude is capped at 100
			// and scaled so that 100 maps to 125. For example, 40 gives 125*40/100 = 50, and -200
			// is capped to 100 and gives 125.
			int keyboardJogSpeed = PanTiltLibrary.DataManager.Instance.SettingDefaultKeyboardJogPercent;
			if (keyboardJogSpeed == 0)
			{
				keyboardJogSpeedPan = 0;
				keyboardJogSpeedTilt = 0;
			}
			else
			{
				int kbJogSpeed = Math.Min(Math.Abs(keyboardJogSpeed), 100);

				// scale 100% to range of 125
				keyboardJogSpeedPan = (125 * kbJogSpeed) / 100;
				if (keyboardJogSpeedPan <= 0) { keyboardJogSpeedPan = 1; }

				keyboardJogSpeedTilt = (125 * kbJogSpeed) / 100;
				if (keyboardJogSpeedTilt <= 0) { keyboardJogSpeedTilt = 1; }
			}
		}

		private void handleKeyDown(Keys keyCode)
		{
			const string methodName = "::handleKeyDown";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
			
			// Key presses are ignored unless the device is connected and no tour is running.
			if ((PanTilt == null) || (PanTilt.ConnectionState != CommonLibrary.Devices.ConnectionStateType.Connected) || PanTilt.TourIsRunning)
			{
				Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + methodName +
				                      ": ignored");
				return;
			}

			// Starting from the cache keeps the untouched axis at its current jog.
			float panPercent = currentJog.Pan;
			float tiltPercent = currentJog.Tilt;

			bool isTiltJogKey = false;

			// W/Up set tilt to +speed, S/Down to -speed, A/Left set pan to -speed and D/Right to
			// +speed. Any other key returns with no jog change.
			switch (keyCode)
			{
				case Keys.W:
					isTiltJogKey = true;
					tiltPercent = keyboardJogSpeedTilt;
					break;

				case Keys.Up:
					isTiltJogKey = true;
					tiltPercent = keyboardJogSpeedTilt;
					break;

				case Keys.A:
					panPercent = -1 * keyboardJogSpeedPan;
					break;

				case Keys.Left:
					panPercent = -1 * keyboardJogSpeedPan;
					break;

				case Keys.S:
					isTiltJogKey = true;
					tiltPercent = -1 * keyboardJogSpeedTilt;
					break;

				case Keys.Down:
					isTiltJogKey = true;
					tiltPercent = -1 * keyboardJogSpeedTilt;
					break;

				case Keys.D:
					panPercent = keyboardJogSpeedPan;
					break;

				case Keys.Right:
					panPercent = keyboardJogSpeedPan;
					break;

				default:
					return;
			}

			// A press is dropped while the device's jog on that key's axis differs from
			// currentJog, that is, until the cache has caught up with the device.
			if (!isTiltJogKey && (PanTilt.JogPercent.Pan != currentJog.Pan))
			{
				Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + methodName +
				                      ": key press ignored: " + keyCode.ToString()); 
				return;
			}

			if (isTiltJogKey && (PanTilt.JogPercent.Tilt != currentJog.Tilt))
			{
				Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + methodName +
				                      ": key press ignored: " + keyCode.ToString());
				return;
			}

			setPanTiltJog(panPercent, tiltPercent);
		}

		/// <summary>
		/// Releasing a jog key zeroes only that key's axis. For example, with a current jog of (50,
		/// -50), releasing Up sends (50, 0).
		/// </summary>
		private void handleKeyUp(Keys keyCode)
		{
			const string methodName = "::handleKeyUp";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

			if ((PanTilt == null) || (PanTilt.ConnectionState != CommonLibrary.Devices.ConnectionStateType.Connected) || PanTilt.TourIsRunning)
			{
				Debugging.TRACE_EVENT(TraceEventType.Critical, 8, className + methodName +
				                      ": ignored");
				return;
			}

			float panPercent = currentJog.Pan;
			float tiltPercent = currentJog.Tilt;

			switch (keyCode)
			{
				case Keys.W:
					tiltPercent = 0.0f;
					break;

				case Keys.Up:
					tiltPercent = 0.0f;
					break;

				case Keys.A:
					panPercent = 0.0f;
					break;

				case Keys.Left:
					panPercent = 0.0f;
					break;

				case Keys.S:
					tiltPercent = 0.0f;
					break;

				case Keys.Down:
					tiltPercent = 0.0f;
					break;

				case Keys.D:
					panPercent = 0.0f;
					break;

				case Keys.Right:
					panPercent = 0.0f;
					break;

				default:
					return;
			}

			setPanTiltJog(panPercent, tiltPercent);
		}

		private void setPanTiltJog(float panPercent, float tiltPercent)
		{
			const string methodName = "::setPanTiltJog";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

			// Sends only when the target differs from currentJog. The cache is not updated here,
			// so the same target is sent again on each call until the device reports a "Jog"
			// change.
			if ((currentJog.Pan != panPercent) || (currentJog.Tilt != tiltPercent))
			{
				Debugging.TRACE_EVENT(TraceEventType.Critical, 8, className + methodName +
									  ": New jog speed = " + panPercent.ToString() + "," + tiltPercent.ToString() + 
									  ", Current jog speed = " + currentJog.ToString());
				PanTilt.SetJogPercent(panPercent, tiltPercent);
			}
		}

		private void PanelMain_Click(object sender, EventArgs e)
		{
			const string methodName = "::PanelMain_Click";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

			// Gives this control focus when its panel is clicked, so that later key presses can be
			// routed through it for keyboard jogging.
			Focus();
		}
		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose(disposing);

			// Runs after base disposal and also disposes any settings form still open.
			dispose();
		}
	}
}
