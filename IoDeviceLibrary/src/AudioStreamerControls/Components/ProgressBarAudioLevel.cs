/*
 * Shows an audio level on a progress bar from one of two sources. While an audio streamer is
 * connected and not stopped, the HandleDevicePropertyChanged override shows the streamer's
 * aggregate maximum sample. Otherwise, if MonitorMicrophone is set, the peak samples raised by the
 * shared microphone manager are shown. The constructor subscribes once to the manager's
 * MaximumCalculated and PropertyChanged events, and disposal unsubscribes. Handlers raised off the
 * UI thread re-post themselves through BeginInvoke, and samples are scaled by 100 before being
 * written to Value.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using AudioStreamerLibrary.AudioIo;
using CommonLibrary;

using NAudio.Telvotec.AudioIo;
#endregion Using Directives

namespace AudioStreamerControls.Components
{
    [ComVisible(false)]
    public class ProgressBarAudioLevel : ProgressBarAudioBase, IAudioLevelControl
    {
        const string className = nameof(ProgressBarAudioLevel);

        /// <summary>
        /// Kept in a field so the same delegate instance is used to subscribe, unsubscribe and
        /// re-post through BeginInvoke.
        /// </summary>
        EventHandler microphoneManagerPropertyChangedEventHandler;

        /// <summary>
        /// The singleton captured at construction; every subscription is made on this reference, so
        /// unsubscribing must use the same one.
        /// </summary>
        MicrophoneDeviceManager microphoneManager;

        /// <summary>
        /// Largest absolute sample from the latest MaximumCalculated event, or 0 when no microphone
        /// is acquired.
        /// </summary>
        float lastPeak;

        /// <summary>
        /// Doubles as the subscription flag: non-null means both manager events are attached, which
        /// makes subscribe and unsubscribe safe to repeat.
        /// </summary>
        EventHandler<MaxSampleEventArgs> maximumCalculatedEventHandler;

        #region Properties

        /// <summary>
        /// Explicit interface mapping, so callers holding IAudioLevelControl read and write the
        /// same Value the bar displays.
        /// </summary>
        int IAudioLevelControl.Value
        {
            get { return Value; }
            set { Value = value; }
        }

        [EditorBrowsable( EditorBrowsableState.Advanced )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        [Browsable( false )]
        protected int CurrentInputLevel
        {
            get
            {
                // Truncates toward zero, so a peak of 0.427 gives 42; no clamping to the bar's
                // range happens here.
                return (int)(this.lastPeak * 100);
            }
        }

        /// <summary>
        /// False by default; while false the microphone handlers return without touching Value.
        /// </summary>
        public bool MonitorMicrophone
        {
            get;
            set;
        }
        #endregion Properties
                
        #region Methods

        #region Constructor

        public ProgressBarAudioLevel()
        {
            #region Implementation

            const string methodName = className + "::" + nameof(ProgressBarAudioLevel);

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

            // Required for Windows Form Designer support
            this.InitializeComponent();

            this.MonitorMicrophone = false;

            this.microphoneManager = MicrophoneDeviceManager.Instance;

            this.microphoneManagerPropertyChangedEventHandler = new EventHandler(this.microphoneManager_PropertyChanged);

            // Subscribes immediately, so microphone events can reach this control as soon as it is
            // constructed.
            this.subscribeMicrophoneEvents();
            #endregion Implementation
        }
        #endregion Constructor

        /// <summary>
        /// Disconnected or missing streamer disables the control and resets it to Minimum; a
        /// stopped stream only resets it; otherwise AggregateMaxSample times 100 is shown, so 0.65
        /// becomes 65 after the int cast truncates.
        /// </summary>
        protected override void HandleDevicePropertyChanged( string propertyName )
        {
            const string methodName = className + "::" + nameof( HandleDevicePropertyChanged );

            Debugging.TRACE_EVENT( TraceEventType.Verbose, 16, methodName );

            // The null test comes first so NotConnected is never read through a null streamer.
            if( this.AudioStreamer == null || this.AudioStreamer.NotConnected )
            {
                Disable();
                this.resetProgressBarValue();
                return;
            }
            Enable();

            if( this.AudioStreamer.AudioStreamState == AudioStateType.Stopped )
            {
                this.resetProgressBarValue();
                return;

            }
            float dbValue = this.AudioStreamer.AggregateMaxSample;
            dbValue *= 100;  // adjust final on screen presentation for 000 to 100.
            Value = (int)dbValue;
        }

        /// <summary>
        /// Detaches from the singleton manager, whose delegates would otherwise keep referencing
        /// this control and keep calling it after disposal.
        /// </summary>
        private void dispose()
        {
            const string methodName = className + "::" + nameof(dispose);

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

            this.unsubscribeMicrophoneEvents();
        }

        private void resetProgressBarValue()
        {
            const string methodName = className + "::" + nameof(resetProgressBarValue);

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

            // Assigns only when different, so an already reset bar is not set again.
            if(Value != Minimum)
            { 
                Value = Minimum;
            }
        }
        #region Event Handling

        private void subscribeMicrophoneEvents()
        {
            const string methodName = className + "::" + nameof(subscribeMicrophoneEvents);

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

            if(this.maximumCalculatedEventHandler == null)
            { 
                this.maximumCalculatedEventHandler = this.sampleAggregator_MaximumCalculated;
                this.microphoneManager.MaximumCalculated += this.maximumCalculatedEventHandler;
                // Added inside the same guard, so both events share one flag and are attached or
                // removed together.
                this.microphoneManager.PropertyChanged += this.microphoneManagerPropertyChangedEventHandler;
            }
        }

        private void unsubscribeMicrophoneEvents()
        {
            const string methodName = className + "::" + nameof(unsubscribeMicrophoneEvents);

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

            if(this.maximumCalculatedEventHandler != null)
            { 
                this.microphoneManager.MaximumCalculated -= this.maximumCalculatedEventHandler;
                this.microphoneManager.PropertyChanged -= this.microphoneManagerPropertyChangedEventHandler;
                // Cleared so a later subscribeMicrophoneEvents call can attach the handlers again.
                this.maximumCalculatedEventHandler = null;
            }
        }

        /// <summary>
        /// Handler for when the sample aggregator has the maximum aggregated audio level available
        /// </summary>
        /// <param name="sender">The instance raising the event.</param>
        /// <param name="e">The event arguments.</param>
        private void sampleAggregator_MaximumCalculated(object sender, MaxSampleEventArgs e)
        {
            const string methodName = className + "::" + nameof(sampleAggregator_MaximumCalculated);

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

            // The event may be raised on a non-UI thread; BeginInvoke queues this same handler on
            // the UI thread, where InvokeRequired is false and the body runs. If posting throws,
            // the error is logged and this sample is dropped.
            if(this.InvokeRequired)
            {
                try
                {
                    this.BeginInvoke(this.maximumCalculatedEventHandler, sender, e);
                }
                catch(Exception ex)
                {
                    string exceptionInfo = ": BeginInvoke Exception: " + ex.ToString();

                    Debugging.TRACE_EVENT(TraceEventType.Error, 2, methodName + exceptionInfo);
                }

                return;
            }

            try
            { 
                //  If we are not monitoring the microphone, or the streamer is running, exit.
                if( !this.MonitorMicrophone || (this.AudioStreamer != null && this.AudioStreamer.AudioStreamState != AudioStateType.Stopped ) )
                { 
                    return;
                }

                // With no acquired microphone the bar is driven to 0 rather than left at a stale
                // level.
                if(this.microphoneManager == null || this.microphoneManager.MicrophoneAcquired == null)
                {
                    this.lastPeak = 0;
                    Value = this.CurrentInputLevel;
                    return;
                }

               // Uses the larger magnitude of the two extremes: MaxSample 0.3 and MinSample -0.55
               // give 0.55, so Value becomes 55.
               this.lastPeak = Math.Max( e.MaxSample, Math.Abs( e.MinSample ) );
                Value = this.CurrentInputLevel;
            }
            catch(Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, methodName + ": " + ex.ToString());
           }
        }

        /// <summary>
        /// Handler for when a property of the microphone manager has changed
        /// </summary>
        /// <param name="sender">The instance raising the event.</param>
        /// <param name="e">The event arguments.</param>
        private void microphoneManager_PropertyChanged(object sender, EventArgs e)
        {
            // Only ever zeroes the level when the microphone is no longer acquired; a new level
            // appears only with the next MaximumCalculated event.
            const string methodName = className + "::" + nameof(microphoneManager_PropertyChanged);

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

            if(this.InvokeRequired)
            {
                try
                {
                    this.BeginInvoke(this.microphoneManagerPropertyChangedEventHandler, sender, e);
                }
                catch(Exception ex)
                {
                    string exceptionInfo = ": BeginInvoke Exception: " + ex.ToString();

                    Debugging.TRACE_EVENT(TraceEventType.Error, 2, methodName + exceptionInfo);
                }

                return;
            }

            try
            { 
                //  If we are not monitoring the microphone, or the streamer is running, exit.
                if( !this.MonitorMicrophone || (this.AudioStreamer != null && this.AudioStreamer.AudioStreamState != AudioStateType.Stopped ) )
                { 
                    return;
                }

                if( this.microphoneManager == null || this.microphoneManager.MicrophoneAcquired == null )
                { 
                    this.lastPeak = 0;
                    Value = this.CurrentInputLevel;
                }
            }
            catch( Exception ex)
            { 
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, methodName + ": " + ex.ToString());
            }
        }
                
        #endregion Event Handling

        #endregion Methods

        #region Component Designer

        private System.ComponentModel.IContainer components = null;

        #region Disposal
        /// <summary>
        /// Releases designer components, then the base control, then detaches from the microphone
        /// manager; the detach runs whether disposing is true or false.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);

            this.dispose();
        }
        #endregion Disposal

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion Component Designer
    }
}
