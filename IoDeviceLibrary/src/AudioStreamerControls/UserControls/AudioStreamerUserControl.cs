/*
 * Gives user controls one bound audio streamer. Setting AudioStreamer or Device moves the
 * PropertyChanged subscription from the old streamer to the new one and calls HandleDeviceChanged,
 * which by default refreshes through HandleDevicePropertyChanged(null). Changes raised on other
 * threads are posted back to the control's thread with BeginInvoke before the handler runs, and
 * handler exceptions are traced, not rethrown. Dispose drops the subscription.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using AudioStreamerLibrary.Devices;
using CommonControls.UserControls;
using CommonLibrary;
using CommonLibrary.Devices;

namespace AudioStreamerControls.UserControls
{
    /// <summary>
    /// A user control bound to an audio streamer: HandleDeviceChanged runs when another streamer
    /// is set, HandleDevicePropertyChanged for each property change of the streamer, both on the
    /// control's own thread.
    /// </summary>
    [ComVisible(false)]
    public class AudioStreamerUserControl : UserControlBase, IAudioStreamerUserControl
    {
        private const string className = "AudioStreamerUserControl";

        private IAudioStreamerDevice audioStreamer;
        /// <summary>
        /// One delegate instance serves subscribing, unsubscribing and re-posting through
        /// BeginInvoke.
        /// </summary>
        private readonly PropertyChangedEventHandler eventHandlerAudioStreamerPropertyChanged;

        public AudioStreamerUserControl()
        {
            this.eventHandlerAudioStreamerPropertyChanged = new PropertyChangedEventHandler(this.audioStreamer_PropertyChanged);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IAudioStreamerDevice AudioStreamer
        {
            get { return this.audioStreamer; }
            set
            {
                // Reassigning the same streamer returns here, so HandleDeviceChanged does not run
                // again.
                if (this.audioStreamer == value)
                {
                    return;
                }
                if (this.audioStreamer != null)
                {
                    this.audioStreamer.PropertyChanged -= this.eventHandlerAudioStreamerPropertyChanged;
                }
                this.audioStreamer = value;
                if (this.audioStreamer != null)
                {
                    this.audioStreamer.PropertyChanged += this.eventHandlerAudioStreamerPropertyChanged;
                }
                // Runs on the setter's thread and also when the new value is null, so overrides
                // must cope with a missing streamer.
                this.HandleDeviceChanged();
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public ICommunicationsDevice Device
        {
            get { return this.AudioStreamer; }
            // The as cast makes any device that is not an audio streamer null, which unbinds the
            // control.
            set { this.AudioStreamer = value as IAudioStreamerDevice; }
        }

        /// <summary>
        /// Another streamer was set: the control shows it as after any property change.
        /// </summary>
        protected virtual void HandleDeviceChanged()
        {
            this.HandleDevicePropertyChanged(null);
        }

        protected virtual void HandleDevicePropertyChanged(string propertyName)
        {
        }

        /// <summary>
        /// A copy of the image scaled to the percentage of its size (e.g. 150: one and a half times).
        /// </summary>
        protected Image ResizeImage(Image image, int percentage)
        {
            // Example: 200x100 at 150 gives 300x150. Integer division truncates, so 33 wide at 50
            // gives 16. A zero width or height makes the Bitmap constructor throw. The caller owns
            // the new bitmap.
            return new Bitmap(image, new Size(image.Width * percentage / 100, image.Height * percentage / 100));
        }

        private void audioStreamer_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            const string methodName = "::audioStreamer_PropertyChanged";

            // Calls from other threads are re-posted asynchronously with the same arguments; if
            // the control has no handle yet, BeginInvoke throws and the change is traced and lost.
            if (this.InvokeRequired)
            {
                try
                {
                    this.BeginInvoke(this.eventHandlerAudioStreamerPropertyChanged, sender, e);
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + methodName + ": BeginInvoke Exception: " + ex.ToString());
                }
                return;
            }

            try
            {
                // A null event argument is passed on as a null name, the same signal
                // HandleDeviceChanged sends.
                this.HandleDevicePropertyChanged(e == null ? null : e.PropertyName);
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + methodName + ": " + ex.ToString());
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Unsubscribing before the base dispose keeps the streamer from holding or posting to
            // a disposed control.
            if (this.audioStreamer != null)
            {
                this.audioStreamer.PropertyChanged -= this.eventHandlerAudioStreamerPropertyChanged;
                this.audioStreamer = null;
            }
            base.Dispose(disposing);
        }
    }
}
