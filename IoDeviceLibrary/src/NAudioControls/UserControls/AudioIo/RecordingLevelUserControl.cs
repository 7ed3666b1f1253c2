/*
 * Lets the user set the recording level of the microphone held by the shared
 * MicrophoneDeviceManager and shows the live input peak on a level meter with a clip indicator.
 * Moving the trackbar sets MicrophoneLevel, which pushes the percentage into the mixer volume
 * control that initializeVolumeControl binds to the acquired microphone. The level is loaded,
 * saved and reset through DataManager. The control listens to the manager's PropertyChanged and
 * MaximumCalculated events; each handler re-posts itself to the UI thread with BeginInvoke before
 * touching controls, and dispose removes both subscriptions.
 */
using CommonLibrary;

using NAudio;
using NAudio.Telvotec.AudioIo;
using NAudio.Mixer;
using DataManager = NAudio.DataManager;

using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace NAudioControls.UserControls.AudioIo
{
	/// <summary>
	/// Audio recording input level user control
	/// </summary>
	[System.Runtime.InteropServices.ComVisible( false )]
	public partial class RecordingLevelUserControl : CommonControls.UserControls.UserControlBase
	{
		#region Fields

		/// <summary>
		/// Also used as the control's Name in InitializeComponent and as the prefix of every trace
		/// message.
		/// </summary>
		private const string className = nameof(RecordingLevelUserControl);
		/// <summary>
		/// Scale factor that turns the peak sample into a percentage in CurrentInputLevel.
		/// </summary>
		private const int DEFAULT_VOLUME = 100;

		/// <summary>
		/// Kept in a field so the same delegate can be passed to BeginInvoke and removed again in
		/// dispose.
		/// </summary>
		private EventHandler microphoneManagerPropertyChangedEventHandler;
		private MicrophoneDeviceManager microphoneManager;
		/// <summary>
		/// Null while no microphone is acquired or no mixer control was found; the trackbar is
		/// disabled then.
		/// </summary>
		private UnsignedMixerControl volumeControl;
		/// <summary>
		/// Percentage copied into the trackbar's Value by setMicrophoneLevel, so it has to stay
		/// within the trackbar's 0 to 100 range. It is kept even while no volume control is bound.
		/// </summary>
		private double microphoneLevel;
		/// <summary>
		/// Largest absolute sample from the last MaximumCalculated event; for example, 0.42 shows
		/// as 42 on the meter.
		/// </summary>
		private float lastPeak;
		private EventHandler<MaxSampleEventArgs> maximumCalculatedEventHandler;
		/// <summary>
		/// Passed to GetVolumeControl only when the OS major version is below 6.
		/// </summary>
		private string xpAudioInput;
		/// <summary>
		/// Describes the microphone the volume control is currently bound to;
		/// initializeVolumeControl compares it with Equals to skip rebinding.
		/// </summary>
		private MicrophoneProperties recordingLevelMicrophoneProperties;

		#endregion              // Fields


		/// <exclude/>
		[Browsable( false )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		[EditorBrowsable( EditorBrowsableState.Advanced )]
		public int CurrentInputLevel
		{
			// The cast truncates, so 0.999 gives 99 and only a peak of 1.0 or more reaches 100,
			// which is the clip threshold used in sampleAggregator_MaximumCalculated.
			get { return (int)( lastPeak * DEFAULT_VOLUME ); }
		}

		/// <exclude/>
		[Browsable( false )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		[EditorBrowsable( EditorBrowsableState.Advanced )]
		public double MicrophoneLevel
		{
			get { return microphoneLevel; }
			// An equal value is ignored, so the mixer is not rewritten when nothing changed.
			set { if( microphoneLevel != value ) setMicrophoneLevel( value ); }
		}

		/// <exclude/>
		[Browsable( false )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		[EditorBrowsable( EditorBrowsableState.Advanced )]
		public string XpAudioInput
		{
			get { return xpAudioInput; }
			// A new value triggers a rebind, but initializeVolumeControl returns early if the
			// acquired microphone is unchanged, so the new input name takes effect only on the
			// next microphone change.
			set { if (xpAudioInput != value) setXpAudioInput(value); }
		}


		#region Constructors
		/// <summary>
		/// Constructor.
		/// </summary>
		public RecordingLevelUserControl()
		{
            string methodName = nameof(RecordingLevelUserControl);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::" + methodName);

            // Must run before initializeProperties, which enables or disables the trackbar and
            // writes its Value.
            InitializeComponent();

			initializeProperties();
		}
		#endregion              // Constructors


		#region Methods

		/// <summary>
		/// Loads settings read from the settings file being maintained for the application.
		/// </summary>
		public void LoadOptionSettings()
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::" + methodName);

			try
			{
				// Assigning through the property pushes the stored level to the mixer and
				// trackbar; failures are only traced.
				MicrophoneLevel = DataManager.Instance.SettingMicrophoneLevel;
			}
			catch (Exception ex)
			{
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + "::" + methodName + ": Error loading option settings: " + ex.ToString());
            }
		}


		/// <summary>
		/// Save option settings.
		/// </summary>
		public void SaveOptionSettings()
		{
            string methodName = MethodBase.GetCurrentMethod().Name;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::" + methodName);

			try
			{
				// The level is written to DataManager first, then Save persists it.
				DataManager.Instance.SettingMicrophoneLevel = MicrophoneLevel;
				DataManager.Instance.Save();
			}
			catch (Exception ex)
			{
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + "::" + methodName + ": Error saving option settings: " + ex.ToString());
            }
		}


		/// <summary>
		/// Restore default option settings for the application. Note: this forces the settings data manager to reload the original settings from the settings file.
		/// </summary>
		public void RestoreDefaultOptionSettings()
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::" + methodName);

			try
			{
				// clear settings
				DataManager.Instance.Reset();

				// reload the option settings
				LoadOptionSettings();
			}
			catch (Exception ex)
			{
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + "::" + methodName + ": Error restoring default option settings: " + ex.ToString());
            }
		}

		/// <exclude/>
		protected override void OnLayout( LayoutEventArgs e )
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::" + methodName);

            base.OnLayout(e);

			// center the clipping indicator over the level meter for the small form
			if (pictureBox1 != null && verticalProgressBarMicrophoneLevel != null)
			{
				// Centers the picture box on the meter: with widths 16 and 12 the offset is (17 -
				// 12) / 2 = 2 by integer division, so the box moves to X = 31 - 2 = 29.
				int xOffset = ((pictureBox1.Width + 1) - verticalProgressBarMicrophoneLevel.Width) / 2;
				pictureBox1.Location = new Point(verticalProgressBarMicrophoneLevel.Location.X - xOffset, pictureBox1.Location.Y);
			}
		}

		private void initializeProperties()
		{
            string methodName = MethodBase.GetCurrentMethod().Name;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::" + methodName);

            recordingLevelMicrophoneProperties = null;
			xpAudioInput = String.Empty;

			microphoneManager = MicrophoneDeviceManager.Instance;
			microphoneManagerPropertyChangedEventHandler = new EventHandler( microphoneManager_PropertyChanged );
			// This subscription lasts until dispose removes it.
			microphoneManager.PropertyChanged += microphoneManagerPropertyChangedEventHandler;

			// Starting level before LoadOptionSettings runs.
			microphoneLevel = 100.0;

			// Created here but attached to the manager only once initializeVolumeControl has bound
			// a volume control.
			maximumCalculatedEventHandler = new EventHandler<MaxSampleEventArgs>( sampleAggregator_MaximumCalculated );
			initializeVolumeControl();
		}

		private void setMicrophoneLevel(double value)
		{
            string methodName = MethodBase.GetCurrentMethod().Name;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::" + methodName);

            // Stored first so the level survives while nothing is bound and is pushed on the next
            // bind.
            microphoneLevel = value;

			try
			{
				// The mixer is written only when its percentage differs from the requested one.
				if( ( volumeControl != null ) && ( volumeControl.Percent != microphoneLevel ) )
				{
					volumeControl.Percent = microphoneLevel;
				}
			}
			catch(MmException mExc)
			{
                // A mixer failure is traced as a warning and the trackbar is still updated.
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, "RecordingLevelUserControl:MicrophoneLevel.set: " + mExc.ToString());
			}

			if( trackBarMicrophoneLevel != null )
			{
				// Truncates a fractional level, e.g. 55.7 shows as 55.
				trackBarMicrophoneLevel.Value = (int)( microphoneLevel );
			}
		}

		private void setXpAudioInput(string  value)
		{
            string methodName = MethodBase.GetCurrentMethod().Name;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::" + methodName);

            xpAudioInput = value;

			initializeVolumeControl();
		}

		private void initializeVolumeControl()
		{
            string methodName = MethodBase.GetCurrentMethod().Name;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::" + methodName);

			// With no manager or no acquired microphone, the binding is cleared and the trackbar
			// disabled. MaximumCalculated stays subscribed; its handler blanks the meter in this
			// state.
			if( ( microphoneManager == null ) || ( microphoneManager.MicrophoneAcquired == null ) )
			{
				recordingLevelMicrophoneProperties = null;
				SetControlEnableState(trackBarMicrophoneLevel, false);
                volumeControl = null;

				return;
			}

			// Same microphone as the current binding, so the existing volume control is kept.
			// After a failed lookup the properties stay null, so the next call tries again.
			if( microphoneManager.MicrophoneAcquired.Equals( recordingLevelMicrophoneProperties ) )
			{
				return;
			}
			// Cleared before the lookup so a failed lookup leaves the control unbound and the
			// trackbar disabled.
			recordingLevelMicrophoneProperties = null;
			SetControlEnableState(trackBarMicrophoneLevel, false);
            volumeControl = null;

			// Major version 6 and above uses the manager's default control; older systems look the
			// control up by the configured input name.
			if( Environment.OSVersion.Version.Major >= 6 ) // code to get Windows Vista Mixer lines
			{
				volumeControl = microphoneManager.GetVolumeControl();
			}
			else // Windows XP
			{
				volumeControl = microphoneManager.GetVolumeControl( xpAudioInput );
			}

			if( volumeControl != null )
			{
				// Called directly rather than through the property, whose equality check would
				// skip pushing the unchanged level into the new control.
				setMicrophoneLevel( MicrophoneLevel );

				// fill in the microphone (input recording) object
				recordingLevelMicrophoneProperties = new MicrophoneProperties( microphoneManager.MicrophoneAcquired.DeviceNumber, microphoneManager.MicrophoneAcquired.WaveInCapabilities );
				recordingLevelMicrophoneProperties.UpdateProperties( microphoneManager.MicrophoneAcquired.CompressionType, microphoneManager.MicrophoneAcquired.SampleRate );
                Debugging.TRACE_EVENT(TraceEventType.Critical, 8, className + "::" + methodName + ": Audio input level trackbar is controlling the " + recordingLevelMicrophoneProperties.ProductName + ", " + volumeControl.ToString());
                // The handler is removed before it is added, so a new binding leaves one
                // subscription, which dispose removes.
                microphoneManager.MaximumCalculated -= maximumCalculatedEventHandler;
                microphoneManager.MaximumCalculated += maximumCalculatedEventHandler;

				// The trackbar is enabled only after a volume control was found.
				SetControlEnableState(trackBarMicrophoneLevel, true);
			}
		}



		private void dispose()
		{
            string methodName = MethodBase.GetCurrentMethod().Name;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::" + methodName);

            // Setting the manager to null makes later calls do nothing.
            if ( microphoneManager != null )
			{
				microphoneManager.PropertyChanged -= microphoneManagerPropertyChangedEventHandler;
				microphoneManager.MaximumCalculated -= maximumCalculatedEventHandler;
				microphoneManager = null;
			}
		}

		#endregion              // Methods


		#region Event Handlers

		/// <exclude/>
		protected override void Dispose( bool disposing )
        {
            if ( disposing && ( components != null ) )
            {
                components.Dispose();
            }

            base.Dispose( disposing );

            // Runs after base.Dispose and detaches both handlers from the shared manager instance,
            // which would otherwise keep calling into this control.
            dispose();
        }

		private void trackBarMicrophoneLevel_Scroll( object sender, EventArgs e )
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::" + methodName);

			// If raised off the UI thread, the handler re-posts itself and does nothing else on
			// this call.
			if ( InvokeRequired )
			{
				try
				{
					BeginInvoke( new EventHandler( trackBarMicrophoneLevel_Scroll ), new object[] { sender, e } );
				}
				catch ( Exception ex )
                {
                    string strQualifier = ": BeginInvoke Exception: " + ex.ToString();
                    Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + "::" + methodName + strQualifier);
                }
			}
			else
            {
				try
				{
					// Goes through the property, so the mixer is written only when the value
					// changed.
					MicrophoneLevel = (double)( trackBarMicrophoneLevel.Value );
				}
				catch ( Exception ex )
				{
                    Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + "::" + methodName + ": " + ex.ToString());
                }
			}
		}

		private void sampleAggregator_MaximumCalculated( object sender, MaxSampleEventArgs e)
		{
            string methodName = MethodBase.GetCurrentMethod().Name;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::" + methodName);

			if ( InvokeRequired )
			{
				try
				{
					// Reuses the stored delegate so the re-posted call runs this same handler on
					// the UI thread.
					BeginInvoke( maximumCalculatedEventHandler, new object[] { sender, e } );
				}
				catch ( Exception ex )
				{
                    string strQualifier = ": BeginInvoke Exception: " + ex.ToString();
                    Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + "::" + methodName + strQualifier);
                }
			}
			else
            {
				try
				{
					// With no acquired microphone, the clip image and meter are cleared and the
					// sample is ignored.
					if ( ( microphoneManager == null ) || ( microphoneManager.MicrophoneAcquired == null ) )
					{
						pictureBox1.Image = null;
						lastPeak = 0.0f;
						verticalProgressBarMicrophoneLevel.Percentage = CurrentInputLevel;

						return;
					}

					// The peak is the larger magnitude of both extremes; max 0.3 and min -0.8 give
					// 0.8, shown as 80.
					lastPeak = Math.Max( e.MaxSample, Math.Abs( e.MinSample ) );

					// Above 99 means the peak reached 1.0, so the clip image is shown.
					if ( CurrentInputLevel > 99 )
					{
                        Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::" + methodName);

						pictureBox1.Image = CommonControls.Properties.Resources.record;
					}
					else
					{
						pictureBox1.Image = null;
					}

					verticalProgressBarMicrophoneLevel.Percentage = CurrentInputLevel;
				}
				catch ( Exception ex )
				{
                    Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + "::" + methodName + ": " + ex.ToString());
                }
			}
		}

		private void microphoneManager_PropertyChanged( object sender, EventArgs e )
		{
            string methodName = MethodBase.GetCurrentMethod().Name;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::" + methodName);

			if ( InvokeRequired )
			{
				try
				{
					BeginInvoke( microphoneManagerPropertyChangedEventHandler, new object[] { sender, e } );
				}
				catch ( Exception ex )
                {
                    string strQualifier = ": BeginInvoke Exception: " + ex.ToString();
                    Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + "::" + methodName + strQualifier);
                }
			}
			else
            {
				try
				{
					// handle case of microphone manager no longer having an acquired microphone
					if ( ( microphoneManager == null ) || ( microphoneManager.MicrophoneAcquired == null ) )
					{
						pictureBox1.Image = null;
						lastPeak = 0.0f;
						verticalProgressBarMicrophoneLevel.Percentage = CurrentInputLevel;
					}

					// Rebinds in both cases, so losing the microphone also disables the trackbar
					// and acquiring a new one binds it.
					initializeVolumeControl();
				}
				catch ( Exception ex )
				{
                    Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + "::" + methodName + ": " + ex.ToString());
                }
			}
		}

		#endregion              // Event Handlers
	}
}
