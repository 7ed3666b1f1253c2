/*
 * A Windows Forms tool strip that lets the user pick a capture device, start and stop microphone
 * streaming on the attached audio streamer, set the input volume with a trackbar and watch the
 * live input peak on a level bar. The constructors build the hosted controls and then
 * initializeProperties subscribes to the singleton microphone manager, fills the device combo and
 * calls initializeVolumeControl. initializeVolumeControl binds a mixer volume control to the
 * acquired microphone and subscribes to the manager's peak events, which feed the level bar.
 * Streamer state changes arrive through HandleDeviceChanged and HandleDevicePropertyChanged, which
 * set the button state, cursor and combo enablement. When the OS major version is below 6, a
 * second combo lists mixer source lines that can carry the volume. Manager callbacks are re-posted
 * to the UI thread with BeginInvoke before they touch any control.
 */
using CommonLibrary;
using CommonControls;
using CommonControls.Components.ToolStripControlHosts;
using CommonControls.ToolStrips;

using AudioStreamerControls.Components;
using AudioStreamerLibrary.AudioIo;

using NAudio;
using DataManager = NAudio.DataManager;
using NAudio.Dsp;
using NAudio.Telvotec.AudioIo;
using NAudio.Mixer;
using NAudio.Wave;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace AudioStreamerControls.ToolStrips
{
	/// <summary>
	/// The tool strip designer can place this item only on a ToolStrip, and the class is hidden
	/// from COM.
	/// </summary>
	[System.Windows.Forms.Design.ToolStripItemDesignerAvailability(System.Windows.Forms.Design.ToolStripItemDesignerAvailability.ToolStrip)]
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AudioStreamerToolStripMic : AudioStreamerDeviceToolStrip
	{
		#region Constants

		/// <summary>
		/// Prefix for every trace message written by this class, so log lines can be traced back to
		/// the method that wrote them.
		/// </summary>
		private const string className = "AudioStreamerToolStripMic";
		/// <summary>
		/// Hides the base member. It serves as the starting level, the trackbar maximum and the
		/// factor that turns a 0..1 peak into a percentage.
		/// </summary>
		private new const int DEFAULT_VOLUME = 100;
		/// <summary>
		/// Text that comes before the device number in a microphone combo item.
		/// getAudioInputDeviceNumber skips this many characters before it parses the number.
		/// </summary>
		private const string DEFAULT_DEVICE_INDEX_PREFIX = "Device ";

		/// <summary>
		/// Kept as a field so the same delegate can be removed in dispose and passed to BeginInvoke
		/// when the event arrives off the UI thread.
		/// </summary>
		private System.EventHandler eventHandlerMicrophoneManagerPropertyChanged;

		#endregion Constants

		#region Class Members

		/// <summary>
		/// Casts the shared instance with "as", so this returns null if the instance is some other
		/// type. The microphone button's click handler reads the microphone preset through it.
		/// </summary>
		private ApplicationDataManager applicationDataManager
		{
			get { return ApplicationDataManager.Instance as ApplicationDataManager; }
		}

		/// <summary>
		/// Set from the manager singleton in initializeProperties and set to null in dispose. Most
		/// handlers check it for null before using it.
		/// </summary>
		private NAudio.Telvotec.AudioIo.MicrophoneDeviceManager microphoneManager;
		/// <summary>
		/// The mixer volume control for the acquired microphone. It is null when no microphone is
		/// acquired or the manager returns no control, and setMicrophoneLevel then updates only the
		/// trackbar.
		/// </summary>
		private NAudio.Mixer.UnsignedMixerControl volumeControl;
		/// <summary>
		/// Input level as a percentage. The trackbar range is 0 to DEFAULT_VOLUME, and the value is
		/// stored in DataManager between sessions.
		/// </summary>
		private double microphoneLevel;
		/// <summary>
		/// Largest absolute sample from the most recent peak event, expected between 0 and 1. It is
		/// set to 0 when no microphone is acquired.
		/// </summary>
		private float lastPeak;

		/// <summary>
		/// Subscribed only while a volume control is bound. It is kept so it can be unsubscribed
		/// when the binding is rebuilt or torn down, and re-posted with BeginInvoke.
		/// </summary>
		private System.EventHandler<MaxSampleEventArgs> eventHandlerMicrophoneManagerMaximumCalculated;
		/// <summary>
		/// Name of the mixer source line chosen in the XP input combo. Below OS major version 6 it
		/// is passed to GetVolumeControl to pick which line's volume the trackbar drives.
		/// </summary>
		private string xpAudioInput;
		/// <summary>
		/// The microphone the current volume control was built for. initializeVolumeControl
		/// compares the acquired microphone with it to skip rebuilding the binding for the same
		/// device.
		/// </summary>
		private NAudio.Telvotec.AudioIo.MicrophoneProperties currentMicrophoneProperties;
		/// <summary>
		/// Wraps button_PlayAudio, which forwards to PlayAudio.
		/// </summary>
		private System.EventHandler eventHandlerPlayAudio;

		#endregion Class Members

		#region Control Members

		private System.ComponentModel.IContainer components = null;
		private CommonControls.Components.ToolStripControlHosts.ToolStripControlHostPictureBoxBinaryState toolStripButtonMicrophone;
		private CommonControls.Components.ToolStripControlHosts.ToolStripControlHostAsynchronousTrackBar asynchronousTrackBar;
		private CommonControls.Components.ToolStripControlHosts.ToolStripControlHostProgressBar progressBar;
		/// <summary>
		/// Only one of the two level bars is created, chosen by ProgressBarRenderer.IsSupported,
		/// and the other stays null. setProgressBarValue uses the same test to pick one.
		/// </summary>
		private CommonControls.Components.ToolStripControlHosts.TschProgressBarFastResponse progressBarFastResponse;
		private CommonControls.Components.ToolStripControlHosts.ToolStripControlHostComboBox comboBoxMicrophone;
		/// <summary>
		/// Created hidden and filled only when the OS major version is below 6. OnCreateControl
		/// disables and hides it on later versions.
		/// </summary>
		private CommonControls.Components.ToolStripControlHosts.ToolStripControlHostComboBox comboBoxXpAudioInput;

		#endregion Control Members

		#region Event Handling

		/// <summary>
		/// Raised from the microphone button before streaming starts. The argument is a
		/// PlayAudioEventArgs(true) when the microphone preset sets the volume, and null otherwise.
		/// </summary>
		public event EventHandler PlayAudio;

		#endregion Event Handling

		#region Public Access

		/// <summary>
		/// The value used to set the progress bar.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Advanced)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		protected int CurrentInputLevel
		{
			// Scales the 0..1 peak to a percentage and truncates it: a peak of 0.734 times 100
			// gives 73.
			get { return (int)(this.lastPeak * DEFAULT_VOLUME); }
		}

		/// <summary>
		/// Also reports focus when the microphone combo has it. Any exception is traced and the
		/// property returns false instead of throwing.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Always)]
		[Browsable(false)]
		public override bool Focused
		{
			get
			{
				try
				{
					return base.Focused | this.comboBoxMicrophone.Focused;
				}
				catch (Exception e)
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, (int)DebugTools.DebugSwitcher.TraceGeneral, className + "::Focused.get: " + e.ToString());
					return false;
				}
			}
		}

		/// <summary>
		/// Value for the microphone audio level.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Advanced)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		protected double MicrophoneLevel
		{
			// The setter skips equal values. The trackbar's ValueChanged handler writes back into
			// this property, so the check ends the update loop between setMicrophoneLevel and the
			// trackbar.
			get { return microphoneLevel; }
			set
			{
				if (microphoneLevel != value)
				{
					setMicrophoneLevel(value);
				}
			}
		}

		[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Advanced)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		protected string XpAudioInput
		{
			// Changing the input name rebinds the volume control through setXpAudioInput.
			get { return xpAudioInput; }
			set
			{
				if (xpAudioInput != value)
					setXpAudioInput(value);
			}
		}

		/// <summary>
		/// Besides resizing the strip, the setter widens both combo drop-downs for the new size.
		/// </summary>
		public override ToolStripSizeType ToolStripSize
		{
			get { return base.ToolStripSize; }
			set
			{
				if (base.ToolStripSize != value)
				{
					setToolStripSize(value);
				}
			}
		}

		/// <summary>
		/// Returned by GetMinimumSize only for the small size; every other size uses the base
		/// minimum.
		/// </summary>
		private static System.Drawing.Size MINIMUM_SIZE_SMALL = new System.Drawing.Size(277, 31);

		#endregion Public Access

		#region Constructors

		/// <summary>
		/// InitializeComponent must run first, because initializeProperties fills the combos and
		/// sets the enable state of controls it creates.
		/// </summary>
		public AudioStreamerToolStripMic()
			: base()
		{
			string markInMethod = "::AudioStreamerToolStripMic";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebugTools.DebugSwitcher.TraceAudioStreamerEntry, className + markInMethod);
			InitializeComponent();
			initializeProperties();
		}

		/// <summary>
		/// The strip is added to the container before its controls are built, so the container
		/// disposes it together with its other components.
		/// </summary>
		public AudioStreamerToolStripMic(IContainer container)
			: base()
		{
			string markInMethod = "::AudioStreamerToolStripMic(IContainer)";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebugTools.DebugSwitcher.TraceAudioStreamerEntry, className + markInMethod);
			container.Add(this);
			InitializeComponent();
			initializeProperties();
		}

		#endregion Constructors

		#region AudioStreamerDeviceToolStrip methods

		/// <summary>
		/// Adds only a trace to the base behaviour.
		/// </summary>
		public override void Disable()
		{
			string markInMethod = "::Disable";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebugTools.DebugSwitcher.TraceAudioStreamerEntry, className + markInMethod);

			base.Disable();
		}

		/// <summary>
		/// Only writes a trace; it does not call the base implementation.
		/// </summary>
		public override void Enable()
		{
			string markInMethod = "::Enable";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebugTools.DebugSwitcher.TraceAudioStreamerEntry, className + markInMethod);
		}

		/// <summary>
		/// Drop-down widths are set before the try block, so they are applied even if reading the
		/// stored settings fails. Any exception inside the try is traced, and the steps after the
		/// failing one are skipped.
		/// </summary>
		public override void LoadSettings()
		{
			string markInMethod = "::LoadOptionSettings";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebugTools.DebugSwitcher.TraceAudioStreamerEntry, className + markInMethod);

			base.LoadSettings();
			setComboBoxDropDownWidth(comboBoxMicrophone);
			setComboBoxDropDownWidth(comboBoxXpAudioInput);

			try
			{
				// Goes through the property, so the stored level reaches both the mixer control
				// and the trackbar when it differs from the current value.
				MicrophoneLevel = DataManager.Instance.SettingMicrophoneLevel;
				this.LoadLocation();

				Visible = NAudioControls.Properties.Settings.Default.SettingMicrophoneToolStripVisible;
			}
			catch (Exception e)
			{
				Debugging.TRACE_EVENT(TraceEventType.Error, (int)DebugTools.DebugSwitcher.TraceError, className + markInMethod + ": Error loading option settings: " + e.ToString());
			}
		}

		/// <summary>
		/// Tool strip visibility and location are saved to the control settings first, then the
		/// level to DataManager. An exception in the first store skips the second.
		/// </summary>
		public override void SaveSettings()
		{
			string markInMethod = "::SaveSettings";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebugTools.DebugSwitcher.TraceAudioStreamerEntry, className + markInMethod);

			try
			{
				NAudioControls.Properties.Settings.Default.SettingMicrophoneToolStripVisible = Visible;
				SaveLocation();
				NAudioControls.Properties.Settings.Default.Save();

				DataManager.Instance.SettingMicrophoneLevel = MicrophoneLevel;
				DataManager.Instance.Save();
			}
			catch (Exception e)
			{
				Debugging.TRACE_EVENT(TraceEventType.Error, (int)DebugTools.DebugSwitcher.TraceError, className + markInMethod + ": Error saving settings: " + e.ToString());
			}
		}

		/// <summary>
		/// SavedLocation is assigned from the stored settings before the base implementation is
		/// called.
		/// </summary>
		public override void LoadLocation()
		{
			string markInMethod = "::LoadLocation";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebugTools.DebugSwitcher.TraceAudioStreamerEntry, className + markInMethod);

			SavedLocation = NAudioControls.Properties.Settings.Default.SettingMicrophoneToolStripLocation;

			base.LoadLocation();
		}

		/// <remarks>
		///     Only save the toolstrip if it has moved.
		///     If it hasn't moved it will save as dock top and draw on top of the form menu.
		/// </remarks>
		public override void SaveLocation()
		{
			string markInMethod = "::SaveLocation";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebugTools.DebugSwitcher.TraceAudioStreamerEntry, className + markInMethod);

			if (Location != PointZero)
			{
				NAudioControls.Properties.Settings.Default.SettingMicrophoneToolStripLocation = Location;

				base.SaveLocation();
			}
		}

		/// <summary>
		/// Does nothing when there is no streamer or it is not connected. While it waits to play,
		/// Mic_On shows the wait cursor on the microphone button and every other state shows the
		/// default cursor. When it is not waiting, the default cursor is restored.
		/// </summary>
		protected override void HandleDeviceChanged()
		{
			string markInMethod = "::HandleDeviceChanged";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebugTools.DebugSwitcher.TraceAudioStreamerEntry, className + markInMethod);

			base.HandleDeviceChanged();

			if ((AudioStreamer == null) || AudioStreamer.NotConnected)
			{
				return;
			}
			else if (AudioStreamer.WaitingToPlay)
			{
				if (AudioStreamer.AudioStreamState == AudioStateType.Mic_On)
				{
					if (toolStripButtonMicrophone.Cursor != Cursors.WaitCursor)
						toolStripButtonMicrophone.Cursor = Cursors.WaitCursor;
				}
				else if (AudioStreamer.AudioStreamState == AudioStateType.Playing_MemoryStream)
				{
					if (toolStripButtonMicrophone.Cursor != Cursors.Default)
						toolStripButtonMicrophone.Cursor = Cursors.Default;
				}
				else
				{
					resetCursor();
				}
			}
			else
			{
				resetCursor();
			}
		}

		/// <param name="propertyName">The name of the device property that changed.</param>
		protected override void HandleDevicePropertyChanged(string propertyName)
		{
			string markInMethod = "::HandleDevicePropertyChanged";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebugTools.DebugSwitcher.TraceAudioStreamerEntry, className + markInMethod);

			if ((AudioStreamer == null) || (AudioStreamer.ConnectionState != CommonLibrary.Devices.ConnectionStateType.Connected))
			{
				Disable();

				stop();
			}
			else
			{
				Enable();

				if (!String.IsNullOrEmpty(propertyName))
				{
					if ((propertyName != "AudioStreamState")
						&& (propertyName != "WaitingToPlay")
						&& (propertyName != "StartupComplete")
						&& (propertyName != "ConnectionState"))
					{
						return;
					}
				}

				// Mic_On locks device selection and shows the button on, with a wait cursor until
				// the streamer stops waiting. Memory-stream playback disables the button. Stopped,
				// multicast and remote-file playback all go through stopped(). Any other state
				// allows device selection but disables the button.
				switch (AudioStreamer.AudioStreamState)
				{
					case AudioStateType.Mic_On:
						SetControlEnableState(this.comboBoxMicrophone, false);
						if (toolStripButtonMicrophone.State != true)
							toolStripButtonMicrophone.State = true;
						if (!AudioStreamer.WaitingToPlay)
						{
							if (toolStripButtonMicrophone.Cursor != Cursors.Default)
								toolStripButtonMicrophone.Cursor = Cursors.Default;
						}
						else
						{
							if (toolStripButtonMicrophone.Cursor != Cursors.WaitCursor)
								toolStripButtonMicrophone.Cursor = Cursors.WaitCursor;
						}
						enableMicrophoneButton();
						break;
					case AudioStateType.Playing_MemoryStream:
						SetControlEnableState(this.toolStripButtonMicrophone, false);
						toolStripButtonMicrophone.State = false;
						break;
					case AudioStateType.Stopped:
						stopped();
						break;
					case AudioStateType.Playing_Multicast:
						stopped();
						break;
					case AudioStateType.Playing_Remote_File:
						stopped();
						break;
					default:
						SetControlEnableState(this.comboBoxMicrophone, true);
						SetControlEnableState(this.toolStripButtonMicrophone, false);
						toolStripButtonMicrophone.State = false;
						break;
				}
			}
		}

		/// <summary>
		/// Returns early if either combo is missing. From OS major version 6 on, the XP input combo
		/// is disabled and hidden, matching comboBoxXpAudioInputInitialize, which fills it only on
		/// earlier versions.
		/// </summary>
		protected override void OnCreateControl()
		{
			string markInMethod = "::OnCreateControl";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebugTools.DebugSwitcher.TraceAudioStreamerEntry, className + markInMethod);

			base.OnCreateControl();
			if ((comboBoxXpAudioInput == null) || (comboBoxMicrophone == null))
			{
				return;
			}

			if (Environment.OSVersion.Version.Major >= 6) // Vista or later
			{
				this.SetControlEnableState(comboBoxXpAudioInput, false);
				this.SetControlVisibleState(comboBoxXpAudioInput, false);
			}
		}

		/// <summary>
		/// Only the small size has its own minimum (277 by 31). Medium, large and extra large fall
		/// through to the base minimum.
		/// </summary>
		protected override Size GetMinimumSize()
		{
			string markInMethod = "::GetMinimumSize";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebugTools.DebugSwitcher.TraceAudioStreamerEntry, className + markInMethod);

			switch (ToolStripSize)
			{
				case ToolStripSizeType.small:
					return MINIMUM_SIZE_SMALL;
				case ToolStripSizeType.medium:
					break;
				case ToolStripSizeType.large:
					break;
				case ToolStripSizeType.extra_large:
					break;
			}

			return base.GetMinimumSize();
		}

		#endregion AudioStreamerDeviceToolStrip methods

		#region private methods

		/// <summary>
		/// The combos are filled only when WaveIn reports at least one capture device; otherwise
		/// the strip is disabled. The level is written straight to the field, so the mixer is set
		/// only if initializeVolumeControl finds a control. The microphone button starts disabled
		/// until a state refresh enables it.
		/// </summary>
		void initializeProperties()
		{
			string markInMethod = "::initializeProperties";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebugTools.DebugSwitcher.TraceAudioStreamerEntry, className + markInMethod);

			eventHandlerPlayAudio = new System.EventHandler(this.button_PlayAudio);

			currentMicrophoneProperties = null;
			xpAudioInput = String.Empty;

			microphoneManager = NAudio.Telvotec.AudioIo.MicrophoneDeviceManager.Instance;
			if (microphoneManager != null)
			{
				eventHandlerMicrophoneManagerPropertyChanged = new System.EventHandler(this.microphoneManager_PropertyChanged);
				microphoneManager.PropertyChanged += eventHandlerMicrophoneManagerPropertyChanged;
			}

			if (WaveIn.DeviceCount > 0)
			{
				comboBoxMicrophoneInitialize();
				comboBoxXpAudioInputInitialize();
			}
			else
			{
				Disable();
			}

			microphoneLevel = DEFAULT_VOLUME;
			initializeVolumeControl();

			SetControlEnableState(this.toolStripButtonMicrophone, false);
		}

		/// <param name="value">The new microphone level.</param>
		void setMicrophoneLevel(double value)
		{
			string markInMethod = "::setMicrophoneLevel";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebugTools.DebugSwitcher.TraceAudioStreamerEntry, className + markInMethod);

			this.microphoneLevel = value;
			try
			{
				if (volumeControl != null)
				{
					if (volumeControl.Percent != this.microphoneLevel)
						volumeControl.Percent = this.microphoneLevel;
				}
			}
			catch (MmException e)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, (int)DebugTools.DebugSwitcher.TraceGeneral, className + markInMethod + ": " + e.ToString());
			}

			if (asynchronousTrackBar != null)
			{
				if (asynchronousTrackBar.Value != (int)microphoneLevel)
				{
					asynchronousTrackBar.Value = (int)microphoneLevel;
				}
			}
		}

		/// <param name="value">The new tool strip size.</param>
		void setToolStripSize(ToolStripSizeType value)
		{
			string markInMethod = "::setToolStripSize";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebugTools.DebugSwitcher.TraceAudioStreamerEntry, className + markInMethod);

			base.ToolStripSize = value;
			setComboBoxDropDownWidth(comboBoxMicrophone);
			setComboBoxDropDownWidth(comboBoxXpAudioInput);
		}

		/// <param name="value">The name of the audio input.</param>
		void setXpAudioInput(string value)
		{
			string markInMethod = "::setXpAudioInput";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebugTools.DebugSwitcher.TraceAudioStreamerEntry, className + markInMethod);

			this.xpAudioInput = value;
			initializeVolumeControl();
		}

		#region Device handlers

		/// <summary>
		/// Takes one of three paths. With no manager or no acquired microphone, the binding and
		/// peak subscription are cleared. If the acquired microphone equals the snapshot, the
		/// existing binding is kept. Otherwise the binding is rebuilt for the new device.
		/// </summary>
		void initializeVolumeControl()
		{
			string markInMethod = "::initializeVolumeControl";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebugTools.DebugSwitcher.TraceAudioStreamerEntry, className + markInMethod);

			if ((microphoneManager == null) || (microphoneManager.MicrophoneAcquired == null))
			{
				currentMicrophoneProperties = null;
				if (microphoneManager != null)
					microphoneManager.MaximumCalculated -= eventHandlerMicrophoneManagerMaximumCalculated;
				eventHandlerMicrophoneManagerMaximumCalculated = null;
				volumeControl = null;
				return;
			}
			if (microphoneManager.MicrophoneAcquired.Equals(currentMicrophoneProperties))
			{
				return;
			}

			// Clears the old binding before choosing a control. From OS major version 6 on, the
			// manager returns the device's control directly; earlier versions also need the
			// selected input line name.
			currentMicrophoneProperties = null;
			microphoneManager.MaximumCalculated -= eventHandlerMicrophoneManagerMaximumCalculated;
			eventHandlerMicrophoneManagerMaximumCalculated = null;
			volumeControl = null;
			if (Environment.OSVersion.Version.Major >= 6) // Vista or later
				volumeControl = microphoneManager.GetVolumeControl();
			else
				volumeControl = microphoneManager.GetVolumeControl(this.xpAudioInput);

			// Only a control that was found leads to the stored level being applied, the
			// microphone being recorded and peak events being subscribed. When no control is
			// found, the snapshot stays null, so the next call tries again.
			if (volumeControl != null)
			{
				setMicrophoneLevel(MicrophoneLevel);
				currentMicrophoneProperties = new MicrophoneProperties(microphoneManager.MicrophoneAcquired.DeviceNumber, microphoneManager.MicrophoneAcquired.WaveInCapabilities);
				currentMicrophoneProperties.UpdateProperties(microphoneManager.MicrophoneAcquired.CompressionType, microphoneManager.MicrophoneAcquired.SampleRate);

				Debugging.TRACE_EVENT(TraceEventType.Critical, (int)DebugTools.DebugSwitcher.TraceCritical, className + markInMethod + ": Audio input level trackbar is controlling the " + currentMicrophoneProperties.ProductName + ", " + volumeControl.ToString());

				eventHandlerMicrophoneManagerMaximumCalculated = new EventHandler<MaxSampleEventArgs>(microphoneManager_MaximumCalculated);
				microphoneManager.MaximumCalculated += eventHandlerMicrophoneManagerMaximumCalculated;
				Enable();
			}
		}

		/// <summary>
		/// Removes both manager subscriptions so the shared manager no longer calls into this
		/// disposed strip, then releases the reference.
		/// </summary>
		void dispose()
		{
			string markInMethod = "::dispose";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebugTools.DebugSwitcher.TraceAudioStreamerEntry, className + markInMethod);

			if (microphoneManager != null)
			{
				microphoneManager.PropertyChanged -= eventHandlerMicrophoneManagerPropertyChanged;
				microphoneManager.MaximumCalculated -= eventHandlerMicrophoneManagerMaximumCalculated;
				microphoneManager = null;
			}
		}

		/// <param name="value">The input level percentage.</param>
		void setProgressBarValue(int value)
		{
			string markInMethod = "::setProgressBarValue";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebugTools.DebugSwitcher.TraceAudioStreamerEntry, className + markInMethod);

			if (ProgressBarRenderer.IsSupported)
			{
				progressBarFastResponse.Percentage = value;
			}
			else
			{
				if (progressBar != null)
				{
					progressBar.Value = value;
				}
			}
		}

		#endregion Device handlers

		#region Event Handlers

		/// <summary>
		/// The event may be raised off the UI thread, so the stored delegate is re-posted with
		/// BeginInvoke. On the UI thread the peak is the larger of the maximum and the absolute
		/// minimum sample: a maximum of 0.3 and a minimum of -0.6 give 0.6, shown as 60. With no
		/// acquired microphone the bar drops to 0.
		/// </summary>
		void microphoneManager_MaximumCalculated(object sender, MaxSampleEventArgs e)
		{
			string markInMethod = "::microphoneManager_MaximumCalculated";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebugTools.DebugSwitcher.TraceAudioStreamerEntry, className + markInMethod);

			if (this.InvokeRequired)
			{
				try
				{
					this.BeginInvoke(eventHandlerMicrophoneManagerMaximumCalculated, new object[] { sender, e });
				}
				catch (Exception ex)
				{
					string exMessage = ": BeginInvoke Exception: " + ex.ToString();
					Debugging.TRACE_EVENT(TraceEventType.Error, (int)DebugTools.DebugSwitcher.TraceError, className + markInMethod + exMessage);
				}
			}
			else
			{
				try
				{
					if ((microphoneManager == null) || (microphoneManager.MicrophoneAcquired == null))
					{
						this.lastPeak = 0f;
					}
					else
					{
						// we know it will be between 0 and 1
						this.lastPeak = Math.Max(e.MaxSample, Math.Abs(e.MinSample));
					}

					setProgressBarValue(CurrentInputLevel);
				}
				catch (Exception ex)
				{
					Debugging.TRACE_EVENT(TraceEventType.Error, (int)DebugTools.DebugSwitcher.TraceError, className + markInMethod + ": " + ex.ToString());
				}
			}
		}

		/// <summary>
		/// After marshalling to the UI thread, clears the meter when no microphone is acquired,
		/// rebinds the volume control and refills both combos. The final block is outside the try,
		/// so the microphone button is switched off and reset even if the refresh throws.
		/// </summary>
		void microphoneManager_PropertyChanged(object sender, System.EventArgs e)
		{
			string markInMethod = "::microphoneManager_PropertyChanged";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebugTools.DebugSwitcher.TraceAudioStreamerEntry, className + markInMethod);

			if (this.InvokeRequired)
			{
				try
				{
					this.BeginInvoke(eventHandlerMicrophoneManagerPropertyChanged, new object[] { sender, e });
				}
				catch (Exception ex)
				{
					string exMessage = ": BeginInvoke Exception: " + ex.ToString();
					Debugging.TRACE_EVENT(TraceEventType.Error, (int)DebugTools.DebugSwitcher.TraceError, className + markInMethod + exMessage);
				}
			}
			else
			{
				try
				{
					if ((microphoneManager == null) || (microphoneManager.MicrophoneAcquired == null))
					{
						this.lastPeak = 0f;
						setProgressBarValue(CurrentInputLevel);
					}

					initializeVolumeControl();

					comboBoxMicrophoneInitialize();
					comboBoxXpAudioInputInitialize();
				}
				catch (Exception ex)
				{
					Debugging.TRACE_EVENT(TraceEventType.Error, (int)DebugTools.DebugSwitcher.TraceError, className + markInMethod + ": " + ex.ToString());
				}

				if ((microphoneManager == null) || (microphoneManager.MicrophoneAcquired == null))
				{
					SetControlEnableState(this.toolStripButtonMicrophone, false);
					if (toolStripButtonMicrophone.State)
					{
						toolStripButtonMicrophone.State = false;
					}
					if (toolStripButtonMicrophone.Cursor != Cursors.Default)
					{
						toolStripButtonMicrophone.Cursor = Cursors.Default;
					}
				}
			}
		}

		#endregion Event Handlers

		#region Control Event Handlers

		/// <summary>
		/// Re-posts itself with BeginInvoke when called off the UI thread. The level goes through
		/// MicrophoneLevel, so the mixer is updated and equal values are ignored.
		/// </summary>
		private void toolStripControlHostAsynchronousTrackBar_ValueChanged(object sender, EventArgs e)
		{
			string markInMethod = "::toolStripControlHostAsynchronousTrackBar_ValueChanged";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebugTools.DebugSwitcher.TraceAudioStreamerEntry, className + markInMethod);

			if (InvokeRequired)
			{
				try
				{
					this.BeginInvoke(new EventHandler(toolStripControlHostAsynchronousTrackBar_ValueChanged), new object[] { sender, e });
				}
				catch (Exception ex)
				{
					string exMessage = ": BeginInvoke Exception: " + ex.ToString();
					Debugging.TRACE_EVENT(TraceEventType.Error, (int)DebugTools.DebugSwitcher.TraceError, className + markInMethod + exMessage);
				}
			}
			else
			{
				try
				{
					MicrophoneLevel = asynchronousTrackBar.Value;
				}
				catch (Exception ex)
				{
					Debugging.TRACE_EVENT(TraceEventType.Error, (int)DebugTools.DebugSwitcher.TraceError, className + markInMethod + ": " + ex.ToString());
				}
			}
		}

		#endregion Control Event Handlers

		#region Microphone ComboBox

		/// <summary>
		/// An empty or missing device list disables the strip, clears the selection and shows the
		/// connect prompt. Otherwise the items are added in list order and the acquired index is
		/// selected. Setting SelectedIndex can raise SelectedIndexChanged, which acquires that list
		/// entry.
		/// </summary>
		private void comboBoxMicrophoneInitialize()
		{
			string markInMethod = "::comboBoxMicrophoneInitialize";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebugTools.DebugSwitcher.TraceAudioStreamerEntry, className + markInMethod);

			comboBoxMicrophone.Items.Clear();
			if ((microphoneManager.MicrophoneList == null) || (!(microphoneManager.MicrophoneList.Count > 0)))
			{
				if (this.Enabled)
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, (int)DebugTools.DebugSwitcher.TraceGeneral, className + markInMethod + ": No audio devices found.");
				}
				Disable();
				comboBoxMicrophone.SelectedIndex = -1;
				comboBoxMicrophone.Text = StringResourceManager.Instance.ConnectMicrophone;
			}
			else
			{
				foreach (MicrophoneProperties mp in microphoneManager.MicrophoneList)
				{
					comboBoxMicrophone.Items.Add(mp.ToString());
					Debugging.TRACE_EVENT(TraceEventType.Information, (int)DebugTools.DebugSwitcher.TraceVerbose, className + markInMethod + ": " + mp.ToString());
				}

				comboBoxMicrophone.SelectedIndex = microphoneManager.MicrophoneAcquiredIndex;
				setComboBoxDropDownWidth(comboBoxMicrophone);

				Enable();
			}
		}

		/// <param name="comboBox">The combo box whose drop down is widened to fit its items.</param>
		void setComboBoxDropDownWidth(ToolStripControlHostComboBox comboBox)
		{
			string markInMethod = "::setComboBoxDropDownWidth";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebugTools.DebugSwitcher.TraceAudioStreamerEntry, className + markInMethod);

			using (Graphics g = comboBox.CreateGraphics())
			{
				int width = comboBox.Width;
				foreach (string s in comboBox.Items)
				{
					SizeF textSize = g.MeasureString(s, comboBox.Font);
					int newWidth = (int)textSize.Width;
					if (width < newWidth)
					{
						width = newWidth;
					}
				}
				comboBox.DropDownWidth = width;
			}
		}

		/// <summary>
		/// Reads the number and product name from the selected item. If the number is outside the
		/// list, or the entry at that number has a different product name, it falls back to the
		/// first entry with the same product name. It returns null when there is no such entry or
		/// the list is empty.
		/// </summary>
		NAudio.Telvotec.AudioIo.MicrophoneProperties getSelectedMicrophoneProperties()
		{
			string markInMethod = "::getSelectedMicrophoneProperties";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebugTools.DebugSwitcher.TraceAudioStreamerEntry, className + markInMethod);

			if ((comboBoxMicrophone == null) || (comboBoxMicrophone.Items.Count < 0))
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, (int)DebugTools.DebugSwitcher.TraceGeneral, className + markInMethod + ": comboBoxMicrophone == null || comboBoxMicrophone.Items.Count < 0");
				return null;
			}
			if ((microphoneManager.MicrophoneList == null) || (!(microphoneManager.MicrophoneList.Count > 0)))
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, (int)DebugTools.DebugSwitcher.TraceGeneral, className + markInMethod + ": this.microphoneManager.MicrophoneList == null || this.microphoneManager.MicrophoneList.Count <= 0");
				return null;
			}

			int deviceIndex = getAudioInputDeviceNumber((string)comboBoxMicrophone.SelectedItem);
			string productName = getAudioInputProductName((string)comboBoxMicrophone.SelectedItem);

			if ((microphoneManager.MicrophoneList.Count <= deviceIndex)
				|| (microphoneManager.MicrophoneList[deviceIndex].ProductName != productName))
			{
				foreach (MicrophoneProperties mp in microphoneManager.MicrophoneList)
				{
					if (mp.ProductName == productName)
					{
						return mp;
					}
				}
				Debugging.TRACE_EVENT(TraceEventType.Warning, (int)DebugTools.DebugSwitcher.TraceGeneral, className + markInMethod + ": " + productName + " not found.");
				return null;
			}

			return microphoneManager.MicrophoneList[deviceIndex];
		}

		/// <summary>
		/// Gets the device number from the combo box. The device number is a zero based index.
		/// </summary>
		/// <returns>integer</returns>
		/// <remarks>
		///   Device numbers are stored as: {device}{number}{space}{colon}{space}{device name}
		/// </remarks>
		int getAudioInputDeviceNumber(string microphoneDescription)
		{
			string markInMethod = "::getAudioInputDeviceNumber";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebugTools.DebugSwitcher.TraceAudioStreamerEntry, className + markInMethod);

			if (String.IsNullOrEmpty(microphoneDescription))
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, (int)DebugTools.DebugSwitcher.TraceGeneral, className + markInMethod + ": invalid argument.");
				throw new ArgumentNullException(className + markInMethod);
			}

			string[] microphoneInfo = microphoneDescription.Split(':');
			int deviceNumber = -1;
			bool success = false;
			if (microphoneInfo.Length > 0)
			{
				success = Int32.TryParse(microphoneInfo[0].Substring(DEFAULT_DEVICE_INDEX_PREFIX.Length), out deviceNumber);
			}
			if (!success)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, (int)DebugTools.DebugSwitcher.TraceGeneral, className + markInMethod + ": failed to parse device number integer: " + microphoneDescription);
			}

			return deviceNumber;
		}

		/// <summary>
		/// Gets the product name from the combo box.
		/// </summary>
		/// <returns>string</returns>
		/// <remarks>
		///   Product names are stored as: {device}{number}{space}{colon}{space}{product name}
		/// </remarks>
		string getAudioInputProductName(string microphoneDescription)
		{
			string markInMethod = "::getAudioInputProductName";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebugTools.DebugSwitcher.TraceAudioStreamerEntry, className + markInMethod);

			if (String.IsNullOrEmpty(microphoneDescription))
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, (int)DebugTools.DebugSwitcher.TraceGeneral, className + markInMethod + ": invalid argument.");
				throw new ArgumentNullException(className + markInMethod);
			}

			string[] microphoneInfo = microphoneDescription.Split(':');
			string productName = String.Empty;
			if (microphoneInfo.Length > 0)
			{
				productName = microphoneInfo[1].Remove(0, 1);
			}
			return productName;
		}

		#endregion Microphone ComboBox

		#region Audio input ComboBox

		/// <summary>
		/// Runs only below OS major version 6 and only with an acquired microphone. It opens the
		/// mixer for that device and, for each WaveIn destination, adds every source line whose
		/// target is the microphone, once per Volume control on that line. The count check sits
		/// inside the destination loop, so it runs after each destination. Selecting the first
		/// entry can set XpAudioInput through the selection handler.
		/// </summary>
		void comboBoxXpAudioInputInitialize()
		{
			string markInMethod = "::comboBoxXpAudioInputInitialize";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebugTools.DebugSwitcher.TraceAudioStreamerEntry, className + markInMethod);

			// if windows vista or 7
			if (Environment.OSVersion.Version.Major >= 6)
			{
				return;
			}

			if ((microphoneManager == null) || (microphoneManager.MicrophoneAcquired == null))
			{
				return;
			}

			comboBoxXpAudioInput.Items.Clear();
			NAudio.Mixer.Mixer microphoneMixer = new NAudio.Mixer.Mixer(microphoneManager.MicrophoneAcquired.DeviceNumber);
			Debugging.TRACE_EVENT(TraceEventType.Information, (int)DebugTools.DebugSwitcher.TraceVerbose, className + markInMethod + ": " + microphoneMixer.ToString());
			foreach (MixerLine ml in microphoneMixer.Destinations)
			{
				Debugging.TRACE_EVENT(TraceEventType.Information, (int)DebugTools.DebugSwitcher.TraceVerbose, className + markInMethod + ": " + ml.ToString());
				if (ml.ComponentType == MixerLineComponentType.DestinationWaveIn)
				{
					foreach (MixerLine sl in ml.Sources)
					{
						if (sl.TargetName == microphoneManager.MicrophoneAcquired.ProductName)
						{
							foreach (MixerControl mc in sl.Controls)
							{
								Debugging.TRACE_EVENT(TraceEventType.Information, (int)DebugTools.DebugSwitcher.TraceVerbose, className + markInMethod + ": " + mc.ToString());
								if (mc.ControlType == MixerControlType.Volume)
								{
									comboBoxXpAudioInput.Items.Add(sl.Name);
								}
							}
						}
					}
				}
				if (comboBoxXpAudioInput.Items.Count > 0)
				{
					comboBoxXpAudioInput.SelectedIndex = 0;
					SetControlEnableState(comboBoxXpAudioInput, true);
					setComboBoxDropDownWidth(comboBoxXpAudioInput);
				}
				else
				{
					SetControlEnableState(comboBoxXpAudioInput, false);
				}
			}
		}

		#endregion Audio input ComboBox

		#region Control Event Handlers

		/// <summary>
		/// Uses the selected index directly as an index into the manager's list, which relies on
		/// the combo having been filled in list order. The XP input combo is then refilled for the
		/// newly acquired device.
		/// </summary>
		private void comboBoxMicrophone_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			string markInMethod = "::comboBoxMicrophone_SelectedIndexChanged";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebugTools.DebugSwitcher.TraceAudioStreamerEntry, className + markInMethod);

			NAudio.Telvotec.AudioIo.MicrophoneDeviceManager.Instance.AcquireMicrophone(NAudio.Telvotec.AudioIo.MicrophoneDeviceManager.Instance.MicrophoneList[comboBoxMicrophone.SelectedIndex]);
			comboBoxXpAudioInputInitialize();
		}

		/// <summary>
		/// Goes through the property, so the volume control is rebound only when the chosen line
		/// actually changes.
		/// </summary>
		private void comboBoxXpAudioInput_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			string markInMethod = "::comboBoxXpAudioInput_SelectedIndexChanged";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebugTools.DebugSwitcher.TraceAudioStreamerEntry, className + markInMethod);

			XpAudioInput = (string)comboBoxXpAudioInput.SelectedItem;
		}

		#endregion Control Event Handlers

		#region More control methods

		/// <summary>
		/// Stops the streamer unless it is already stopped, then switches off every binary-state
		/// picture box among the child controls. Only a NullReferenceException is caught and
		/// traced; other exceptions propagate.
		/// </summary>
		void stop()
		{
			string markInMethod = "::stop";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebugTools.DebugSwitcher.TraceAudioStreamerEntry, className + markInMethod);

			try
			{
				if ((this.AudioStreamer != null) && (this.AudioStreamer.AudioStreamState != AudioStateType.Stopped))
				{
					this.AudioStreamer.Stop();
				}

				if (this.Controls == null)
				{
					return;
				}

				foreach (Control ctrl in this.Controls)
				{
					if (ctrl is AudioStreamerPictureBoxBinaryStatePreset)
					{
						((AudioStreamerPictureBoxBinaryStatePreset)ctrl).State = false;
					}
					else if (ctrl is PictureBoxBinaryState)
					{
						((PictureBoxBinaryState)ctrl).State = false;
					}
				}
			}
			catch (System.NullReferenceException e)
			{
				Debugging.TRACE_EVENT(TraceEventType.Error, (int)DebugTools.DebugSwitcher.TraceError, className + markInMethod + ": " + e.ToString());
			}
		}

		/// <summary>
		/// Returns the strip to idle: the button is off with the default cursor, it is enabled only
		/// if a microphone is acquired, and device selection is allowed.
		/// </summary>
		void stopped()
		{
			string markInMethod = "::stopped";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebugTools.DebugSwitcher.TraceAudioStreamerEntry, className + markInMethod);

			toolStripButtonMicrophone.State = false;
			resetCursor();
			enableMicrophoneButton();
			SetControlEnableState(this.comboBoxMicrophone, true);
		}

		/// <summary>
		/// The microphone button is enabled only while the manager has an acquired microphone.
		/// </summary>
		void enableMicrophoneButton()
		{
			string markInMethod = "::enableMicrophoneButton";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebugTools.DebugSwitcher.TraceAudioStreamerEntry, className + markInMethod);

			if ((microphoneManager == null) || (microphoneManager.MicrophoneAcquired == null))
				SetControlEnableState(this.toolStripButtonMicrophone, false);
			else
				SetControlEnableState(this.toolStripButtonMicrophone, true);
		}

		/// <summary>
		/// Changes the cursor only when it differs from the default.
		/// </summary>
		void resetCursor()
		{
			string markInMethod = "::resetCursor";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebugTools.DebugSwitcher.TraceAudioStreamerEntry, className + markInMethod);

			if (toolStripButtonMicrophone.Cursor != Cursors.Default)
				toolStripButtonMicrophone.Cursor = Cursors.Default;
		}

		#endregion More control methods

		#region Control Event Handlers

		/// <summary>
		/// Starts streaming when the button is off and the streamer is not already waiting; any
		/// other click stops playback. When the preset sets the volume, the streamer is unmuted and
		/// given the preset volume before PlayMicrophone, provided it is a composite audio device.
		/// The wait cursor stays until a state refresh resets it.
		/// </summary>
		private void toolStripButtonMicrophone_Click(object sender, System.EventArgs e)
		{
			string markInMethod = "::toolStripButtonMicrophone_Click";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebugTools.DebugSwitcher.TraceAudioStreamerEntry, className + markInMethod);

			if (this.AudioStreamer == null)
			{
				return;
			}

			if ((toolStripButtonMicrophone.State == false) && (this.AudioStreamer.WaitingToPlay == false))
			{
				if (PlayAudio != null)
				{
					PlayAudioEventArgs eArgs = null;
					if (this.applicationDataManager.MicrophonePreset.SetVolume)
					{
						eArgs = new PlayAudioEventArgs(true);
					}
					PlayAudio(sender, eArgs);
				}
				if (toolStripButtonMicrophone.Cursor != Cursors.WaitCursor)
					toolStripButtonMicrophone.Cursor = Cursors.WaitCursor;
				if (this.applicationDataManager.MicrophonePreset.SetVolume)
				{
					NAudio.Telvotec.Devices.IAudioCompositeDevice audioDevice = this.AudioStreamer as NAudio.Telvotec.Devices.IAudioCompositeDevice;
					if (audioDevice != null)
					{
						audioDevice.Mute = false;
						audioDevice.VolumePercentage = this.applicationDataManager.MicrophonePreset.Volume;
					}
				}
				AudioStreamer.PlayMicrophone();
			}
			else
			{
				stop();
			}
		}

		/// <summary>
		/// Forwards to PlayAudio with the incoming arguments, and does nothing when there are no
		/// subscribers.
		/// </summary>
		void button_PlayAudio(object sender, EventArgs e)
		{
			string markInMethod = "::button_PlayAudio";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)DebugTools.DebugSwitcher.TraceAudioStreamerEntry, className + markInMethod);

			if (PlayAudio != null)
			{
				PlayAudio(sender, e);
			}
		}

		#endregion Control Event Handlers

		#endregion private methods

		#region Generated Code

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// dispose() runs after the base cleanup and whether or not disposing is true, so the
			// manager subscriptions are always removed.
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
			this.components = new System.ComponentModel.Container();
			this.SuspendLayout();

			// 
			// toolStripButtonMicrophone
			// 
			this.toolStripButtonMicrophone = new ToolStripControlHostPictureBoxBinaryState();
			this.toolStripButtonMicrophone.FalseStateImage = global::NAudioControls.Properties.Resources.mic_off_button;
			this.toolStripButtonMicrophone.TrueStateImage = global::NAudioControls.Properties.Resources.mic_on_button;
			this.toolStripButtonMicrophone.TrueStateToolTipText = StringResourceManager.Instance.Stop;
			this.toolStripButtonMicrophone.FalseStateToolTipText = StringResourceManager.Instance.Microphone;
			this.toolStripButtonMicrophone.Name = "toolStripButtonMicrophone";
			this.toolStripButtonMicrophone.Text = StringResourceManager.Instance.Microphone;
			this.toolStripButtonMicrophone.Click += new System.EventHandler(this.toolStripButtonMicrophone_Click);
			this.toolStripButtonMicrophone.State = true;
			this.Items.Add(this.toolStripButtonMicrophone);

			// 
			// comboBoxMicrophone
			// 
			this.comboBoxMicrophone = new ToolStripControlHostComboBox();
			this.comboBoxMicrophone.Name = "comboBoxMicrophone";
			this.comboBoxMicrophone.SelectedIndexChanged += new System.EventHandler(this.comboBoxMicrophone_SelectedIndexChanged);
			this.comboBoxMicrophone.Size = new System.Drawing.Size(155, comboBoxMicrophone.Height);
			this.Items.Add(this.comboBoxMicrophone);

			// 
			// comboBoxXpAudioInput
			// 
			this.comboBoxXpAudioInput = new ToolStripControlHostComboBox();
			this.comboBoxXpAudioInput.Name = "comboBoxXpAudioInput";
			this.comboBoxXpAudioInput.Visible = false;
			this.comboBoxXpAudioInput.SelectedIndexChanged += new System.EventHandler(this.comboBoxXpAudioInput_SelectedIndexChanged);
			this.Items.Add(this.comboBoxXpAudioInput);

			// 
			// progressBar
			// 
			if (System.Windows.Forms.ProgressBarRenderer.IsSupported)
			{
				this.progressBarFastResponse = new TschProgressBarFastResponse();
				this.progressBarFastResponse.Name = "progressBarFastResponse";
				this.progressBarFastResponse.Visible = false;
				this.Items.Add(this.progressBarFastResponse);
			}
			else
			{
				this.progressBar = new ToolStripControlHostProgressBar();
				this.progressBar.Name = "progressBar";
				this.progressBar.Visible = false;
				this.Items.Add(this.progressBar);
			}

			// 
			// asynchronousTrackBar
			// 
			this.asynchronousTrackBar = new ToolStripControlHostAsynchronousTrackBar();
			this.asynchronousTrackBar.Minimum = 0;
			this.asynchronousTrackBar.Maximum = DEFAULT_VOLUME;
			this.asynchronousTrackBar.Name = "asynchronousTrackBar";
			this.asynchronousTrackBar.TickFrequency = 5;
			this.asynchronousTrackBar.ValueChanged += new System.EventHandler(this.toolStripControlHostAsynchronousTrackBar_ValueChanged);
			this.Items.Add(this.asynchronousTrackBar);

			// 
			// AudioStreamerToolStripMic
			// 
			this.AutoSize = true;
			System.Drawing.Size minimumSize = new Size(235, this.Height);
			this.MinimumSize = minimumSize;
			this.Text = StringResourceManager.Instance.Mic;
			
			this.ResumeLayout(false);
		}

		#endregion Component Designer generated code

		#endregion Generated Code
	}
}
