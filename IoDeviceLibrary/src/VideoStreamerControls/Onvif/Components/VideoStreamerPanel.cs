/*
 * Links a picture box to one video streamer device in both directions. Setting VideoStreamer stops
 * any running session, moves the play and stop event subscriptions from the old device to the new
 * one, and then calls HandleDeviceChanged. Device requests are forwarded to the abstract Play and
 * Stop on the control's thread. When a derived panel sets IsPlaying, the new state is written back
 * to the device and raised through PropertyChanged. Disposing clears the device so that its events
 * no longer reach the panel.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using CommonLibrary;
using VideoStreamerLibrary.Devices;

namespace VideoStreamerControls.Onvif.Components
{
    /// <summary>
    /// Picture box that shows the video of a video streamer device. It follows the device's play
    /// and stop requests (VideoPanelPlayEvent, VideoPanelStopEvent) and reports its own playing
    /// state back to the device (VideoPanelIsPlaying). Derived panels do the playback.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public abstract class VideoStreamerPanel : PictureBox, INotifyPropertyChanged
    {
        #region Constants
        private const string className = "VideoStreamerPanel";
        public const int DEFAULT_UI_UPDATE_TIMER_INTERVAL = 1000;  // ms
        public const int DEFAULT_VIDEO_RESOLUTION_HORIZONTAL = 640;
        public const int DEFAULT_VIDEO_RESOLUTION_VERTICAL = 480;
        public static readonly Size RESOLUTION_720P = new Size(1280, 720);
        public static readonly Size RESOLUTION_1080P = new Size(1920, 1080);
        #endregion

        #region Private Variables
        /// <summary>
        /// The device whose events this panel is subscribed to; change it only through
        /// VideoStreamer, or the subscriptions will not match it.
        /// </summary>
        private IVideoStreamerDevice videoStreamer;
        private bool isPlaying;
        private double framesPerSecond;
        private Size videoResolution;
        private int uiUpdateTimerInterval = DEFAULT_UI_UPDATE_TIMER_INTERVAL;
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        #region Properties
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IVideoStreamerDevice VideoStreamer
        {
            get { return videoStreamer; }
            set
            {
                // Assigning the same device, including null to null, does nothing, so the same
                // handlers are never attached twice.
                if (videoStreamer == value) return;
                // The running session belongs to the previous streamer.
                if (IsPlaying) Stop();
                // Stop runs while the field still points to the old device, so any IsPlaying
                // change that Stop makes is reported to the old device. The old handlers are then
                // removed, or the old device's events would keep playing and stopping this panel.
                IVideoPanelDevice panelDevice = videoStreamer as IVideoPanelDevice;
                if (panelDevice != null)
                {
                    panelDevice.VideoPanelPlayEvent -= handleVideoPanelPlayEvent;
                    panelDevice.VideoPanelStopEvent -= handleVideoPanelStopEvent;
                }
                videoStreamer = value;
                panelDevice = videoStreamer as IVideoPanelDevice;
                if (panelDevice != null)
                {
                    panelDevice.VideoPanelPlayEvent += handleVideoPanelPlayEvent;
                    panelDevice.VideoPanelStopEvent += handleVideoPanelStopEvent;
                }
                // Called after the new subscriptions are in place, and also when the device is
                // cleared to null.
                HandleDeviceChanged();
            }
        }

        [Browsable(false)]
        public IOnvifDevice OnvifVideoStreamer
        {
            // Null when there is no device or when the device does not implement IOnvifDevice.
            get { return videoStreamer as IOnvifDevice; }
        }

        /// <summary>
        /// Device service address of the streamer: http://address:port/onvif/device_service.
        /// </summary>
        [Browsable(false)]
        public string MediaURL
        {
            get
            {
                // Gives an empty string rather than a malformed URL when there is no device; the
                // port is written as its plain number.
                if (videoStreamer == null) return string.Empty;
                return "http://" + videoStreamer.RemoteIpAddress + ":" + videoStreamer.RemotePort + "/onvif/device_service";
            }
        }

        [Browsable(false)]
        public string EndpointDescription
        {
            get
            {
                // Falls back to the class name so that trace and display text is never empty.
                if (videoStreamer == null) return className;
                return videoStreamer.DeviceDescription + " (" + videoStreamer.RemoteIpAddress + ":" + videoStreamer.RemotePort + ")";
            }
        }

        [Browsable(false)]
        public bool IsPlaying
        {
            get { return isPlaying; }
            protected set
            {
                // An unchanged value returns early, so the device is not written to and
                // PropertyChanged is not raised again.
                if (isPlaying == value) return;
                isPlaying = value;
                IVideoPanelDevice panelDevice = videoStreamer as IVideoPanelDevice;
                if (panelDevice != null)
                {
                    // Only devices that implement IVideoPanelDevice receive the state; other
                    // devices are not told about it.
                    panelDevice.VideoPanelIsPlaying = value;
                    // The device's own state follows too, so its play and stop controls read
                    // the panel's playback (the panel also plays unasked, e.g. for a selected unit).
                    panelDevice.IsPlaying = value;
                }
                OnPropertyChanged("IsPlaying");
            }
        }

        [Browsable(false)]
        public double FramesPerSecond
        {
            get { return framesPerSecond; }
            protected set
            {
                // Exact double comparison, so any change in the measured rate raises
                // PropertyChanged.
                if (framesPerSecond == value) return;
                framesPerSecond = value;
                OnPropertyChanged("FramesPerSecond");
            }
        }

        /// <summary>
        /// Unlike the properties around it, this raises no PropertyChanged, so bound views see a
        /// new count only when another property changes.
        /// </summary>
        [Browsable(false)]
        public int FramesDrawn { get; protected set; }

        [Browsable(false)]
        public Size VideoResolution
        {
            get { return videoResolution; }
            protected set
            {
                if (videoResolution == value) return;
                videoResolution = value;
                OnPropertyChanged("VideoResolution");
            }
        }

        [Browsable(false)]
        public virtual int UiUpdateTimerInterval
        {
            get { return uiUpdateTimerInterval; }
            // No range check; derived panels can set any value, including zero or a negative one.
            protected set { uiUpdateTimerInterval = value; }
        }
        #endregion

        #region Methods
        public abstract void Play();

        public abstract void Stop();

        protected virtual void HandleDeviceChanged()
        {
            string method = "::HandleDeviceChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_POINTS.METHOD_ARGS, className + method);
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so a handler that unsubscribes between the
            // null check and the call cannot cause a null call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Goes through the setter, so any running playback is stopped and the handlers are
                // removed; otherwise the device's events would keep a reference to the disposed
                // panel.
                VideoStreamer = null;
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Device events can be raised on any thread, so the abstract Play is always routed through
        /// runOnControlThread.
        /// </summary>
        private void handleVideoPanelPlayEvent(object sender, EventArgs e)
        {
            runOnControlThread(Play);
        }

        private void handleVideoPanelStopEvent(object sender, EventArgs e)
        {
            runOnControlThread(Stop);
        }

        private void runOnControlThread(Action action)
        {
            if (InvokeRequired)
            {
                // BeginInvoke queues the action and returns at once, so the device's event returns
                // before Play or Stop runs, and their order follows the order the requests came
                // in.
                BeginInvoke(action);
            }
            else
            {
                action();
            }
        }
        #endregion
    }
}
