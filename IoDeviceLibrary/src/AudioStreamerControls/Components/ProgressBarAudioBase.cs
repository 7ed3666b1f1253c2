/*
 * Binds a WinForms progress bar to at most one audio streamer and turns the streamer's
 * PropertyChanged events into calls of the virtual HandleDevicePropertyChanged on the control's UI
 * thread, so subclasses only decide what the bar shows. Setting AudioStreamer, or Device, moves
 * the subscription from the old streamer to the new one and calls the handler with null to refresh
 * at once. Dispose removes the subscription. Enable and Disable touch Enabled only when it
 * differs, which avoids needless EnabledChanged work.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using AudioStreamerControls.UserControls;
using AudioStreamerLibrary.Devices;
using CommonLibrary;
using CommonLibrary.Devices;
#endregion Using Directives

namespace AudioStreamerControls.Components
{
    /// <summary>
    /// A progress bar bound to an audio streamer: it follows the streamer's property changes (on
    /// the control's own thread) and hands each one to HandleDevicePropertyChanged.
    /// </summary>
    [ComVisible(false)]
    public class ProgressBarAudioBase : ProgressBar, IAudioStreamerUserControl
    {
        const string className = nameof(ProgressBarAudioBase);

        /// <summary>
        /// The one bound streamer; it is null when the bar is unbound, and subclasses must handle
        /// that.
        /// </summary>
        IAudioStreamerDevice audioStreamer;

        /// <summary>
        /// Created once in the constructor; the same delegate is used for subscribing,
        /// unsubscribing and re-posting itself through BeginInvoke.
        /// </summary>
        PropertyChangedEventHandler audioStreamerPropertyChangedEventHandler;

        #region Properties

        [EditorBrowsable( EditorBrowsableState.Advanced )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        [Browsable( false )]
        public IAudioStreamerDevice AudioStreamer
        {
            get { return this.audioStreamer; }
            set
            {
                // Reassigning the same streamer returns here and skips the refresh.
                if( this.audioStreamer == value )
                {
                    return;
                }
                if( this.audioStreamer != null )
                {
                    this.audioStreamer.PropertyChanged -= this.audioStreamerPropertyChangedEventHandler;
                }
                this.audioStreamer = value;
                if( this.audioStreamer != null )
                {
                    this.audioStreamer.PropertyChanged += this.audioStreamerPropertyChangedEventHandler;
                }
                // Called directly on the setter's thread, not marshalled, and also when the new
                // value is null, so overrides must cope with a missing streamer.
                this.HandleDevicePropertyChanged( null );
            }
        }

        [EditorBrowsable( EditorBrowsableState.Advanced )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        [Browsable( false )]
        public ICommunicationsDevice Device
        {
            get { return this.AudioStreamer; }
            // The as cast turns any device that is not an audio streamer into null, which unbinds
            // the bar.
            set { this.AudioStreamer = value as IAudioStreamerDevice; }
        }
        #endregion Properties

        #region Methods

        public ProgressBarAudioBase()
        {
            const string methodName = className + "::" + nameof(ProgressBarAudioBase);

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

            this.audioStreamerPropertyChangedEventHandler = new PropertyChangedEventHandler(this.audioStreamer_PropertyChanged);
        }

        public virtual void Enable()
        {
            if( !this.Enabled )
            {
                this.Enabled = true;
            }
        }

        public virtual void Disable()
        {
            if( this.Enabled )
            {
                this.Enabled = false;
            }
        }

        /// <summary>
        /// Runs on the control's thread for each property change of the streamer (null when the
        /// streamer itself was set).
        /// </summary>
        protected virtual void HandleDevicePropertyChanged( string propertyName )
        {
        }

        private void audioStreamer_PropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            const string methodName = className + "::" + nameof(audioStreamer_PropertyChanged);

            // Events raised on another thread are posted asynchronously to the UI thread with the
            // same sender and arguments, and this handler runs again there. BeginInvoke throws
            // when the control has no window handle; the change is then traced and dropped.
            if( this.InvokeRequired )
            {
                try
                {
                    this.BeginInvoke( this.audioStreamerPropertyChangedEventHandler, sender, e );
                }
                catch( Exception ex )
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, 2, methodName + ": BeginInvoke Exception: " + ex.ToString());
                }
                return;
            }

            // Exceptions from the subclass handler are traced and stopped here, so they never
            // reach the code in the streamer that raised the event.
            try
            {
                this.HandleDevicePropertyChanged( e == null ? null : e.PropertyName );
            }
            catch( Exception ex )
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, methodName + ": " + ex.ToString());
            }
        }

        /// <summary>
        /// Unsubscribing first stops the streamer from holding and posting to a disposed control;
        /// this runs whether or not disposing is true.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( this.audioStreamer != null )
            {
                this.audioStreamer.PropertyChanged -= this.audioStreamerPropertyChangedEventHandler;
                this.audioStreamer = null;
            }
            base.Dispose( disposing );
        }
        #endregion Methods
    }
}
