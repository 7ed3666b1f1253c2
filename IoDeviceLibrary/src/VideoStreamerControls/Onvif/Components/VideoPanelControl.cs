/*
 * Plays an ONVIF camera stream in a picture-box panel, and restarts playback by itself when the
 * connection fails or frames stop arriving. play() runs an asynchronous chain: create a session,
 * pick a media profile, request a stream URI, then start a native player that fills a shared
 * VideoBuffer. initPlayback runs a background loop that posts one frame at a time to the captured
 * dispatcher, where drawFrame copies the buffer into a Bitmap, may draw crosshairs, and assigns it
 * to Image. Every error path clears the image and calls Restart, which waits on a BackgroundWorker
 * and then calls play again. Subscriptions and player resources sit in two CompositeDisposables
 * that Shutdown disposes and replaces, and a WinForms timer raises the property-change
 * notifications that were queued while playing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Net;
using System.Reactive.Disposables;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using VideoStreamerLibrary;
using CommonLibrary;
using odm.core;
using video.player;
using onvif.services;
using System.Net.Http;
using System.Windows.Threading;
using utils;
using static utils.Apm;
using static utils.DispatcherExtensions;
using static System.Diagnostics.TraceEventType;

namespace VideoStreamerControls.Onvif.Components
{
    [System.ComponentModel.DefaultEvent("Enter")]
    [System.ComponentModel.DesignTimeVisible(true)]
    [System.ComponentModel.ToolboxItem(true)]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [ComVisible(true)]
    public class VideoPanelControl : VideoStreamerPanel, IPlaybackController
    {
        /// <summary>
        /// Tracks rendering rate and loss of signal for one playback run; initPlayback creates a
        /// new instance each time it starts its render loop, and Update is called once per rendered
        /// frame on the dispatcher thread.
        /// </summary>
        private class PlaybackStatistics
        {
            /// <summary>
            /// Callback run from inside Update when no signal has been seen for longer than
            /// noSignalRestartTimout; if it is null, the no-signal state is still reported but
            /// nothing is restarted.
            /// </summary>
            Action Restart;

            /// <summary>
            /// Timestamps of the latest rendered frames, used to average the rendering rate;
            /// decodeTimes gets a timestamp on each pass of the no-signal processor that sees a
            /// signal.
            /// </summary>
            CircularBuffer<long> renderTimes = new CircularBuffer<long>(128);
            CircularBuffer<long> decodeTimes = new CircularBuffer<long>(128);

            /// <summary>
            /// The fields are set before the iterator is created, so the first UpdateNoSignal call
            /// runs one pass with signal zero and a freshly started stopwatch, which leaves
            /// isNoSignal false at the start.
            /// </summary>
            PlaybackStatistics(Action Restart, bool isInitial)
            {
                this.signal = 0;
                this.Restart = Restart;
                this.isInitial = isInitial;

                noSignalProcessor = NoSignalProcessor().GetEnumerator();
                UpdateNoSignal();
            }

            /// <summary>
            /// Factory used by the render task; it passes this control's Restart method as the
            /// callback.
            /// </summary>
            public static PlaybackStatistics Start(Action Restart, bool isInitial) => new PlaybackStatistics(Restart, isInitial);

            public bool isInitial { get; private set;}
            public bool isNoSignal { get; private set; }
            /// <summary>
            /// The signal flag read from the latest frame in Update; any nonzero value counts as a
            /// signal seen since the previous read.
            /// </summary>
            public byte signal { get; private set; }
            /// <summary>
            /// Frames per second over the render-time window, copied to FramesPerSecond after each
            /// drawn frame.
            /// </summary>
            public double avgRenderingFps { get; private set; }

            /// <summary>
            /// Converts Stopwatch ticks to seconds; for example, with a Frequency of 10,000,000,
            /// 5,000,000 ticks gives 0.5 s.
            /// </summary>
            static double SecondsFromTicks(long ticks) => (double)ticks / (double)Stopwatch.Frequency;

            public const long noSignalDelay = 200;      // noSignalProcessor updates rate, ms.
            public const long noSignalTimeout = 1 * 5000;    // No signal reaction delay, ms.
            public const long noSignalTimeoutInitial = 1 * 5000;    // No signal reaction delay for the initial signal, ms.
            public const long noSignalRestartTimout = 1 * 10000;    // No signal restart delay, ms.

            /// <summary>
            /// The enumerator is kept open so that its local stopwatch keeps running between calls;
            /// each MoveNext runs exactly one loop pass.
            /// </summary>
            IEnumerator<bool> noSignalProcessor;

            /// <summary>
            /// Advances the processor one pass and publishes the value it yielded.
            /// </summary>
            void UpdateNoSignal()
            {
                noSignalProcessor.MoveNext();
                isNoSignal = noSignalProcessor.Current;
            }

            /// <summary>
            /// State machine that is advanced once per frame. For example, if the signal stays zero
            /// from t = 0, isNoSignal becomes true on the first pass after 5000 ms. Once more than
            /// 10000 ms have passed, Restart is called and the stopwatch is reset, so while the
            /// signal stays absent Restart fires again only after another 10 s.
            /// </summary>
            IEnumerable<bool> NoSignalProcessor()
            {
                var sw = Stopwatch.StartNew();

                while (true)
                {
                    // A signal resets the silence timer and clears the no-signal state.
                    if (signal != 0)
                    {
                        decodeTimes.Enqueue(Stopwatch.GetTimestamp());
                        isNoSignal = false;
                        sw.Restart();
                    }
                    else
                    {
                        if (sw.ElapsedMilliseconds > noSignalTimeout)
                        {
                            isNoSignal = true;

                            // The restart check is nested inside the 5000 ms check, and because it
                            // needs the larger 10000 ms value, a restart always comes after the
                            // no-signal state has been shown.
                            if (sw.ElapsedMilliseconds > noSignalRestartTimout)
                            {
                                if (Restart != null)
                                {
                                    // The stopwatch is restarted before the callback so the next
                                    // restart needs another full 10 s of silence.
                                    sw.Restart();
                                    Restart();
                                }
                            }
                        }
                    }

                    // Yields the state after every pass, whether or not it changed.
                    yield return isNoSignal;
                }
            }

            /// <summary>
            /// Records a render timestamp, refreshes the average rate, takes and clears the frame's
            /// signal flag, then advances the no-signal processor.
            /// </summary>
            public void Update(VideoBuffer videoBuffer)
            {
                renderTimes.Enqueue(Stopwatch.GetTimestamp());
                // The buffer's length divided by the seconds between its first and last
                // timestamps; for example, 128 entries spanning 4.25 s give about 30.1 fps.
                avgRenderingFps = renderTimes.length / SecondsFromTicks(renderTimes.last - renderTimes.first);

                // The flag is read and reset under the buffer lock, so each signal the flag
                // carries is counted once, and a zero means nothing has set it since the last
                // update.
                using (var frame = videoBuffer.Lock())
                {
                    signal = frame.value.signal;
                    frame.value.signal = 0;
                }

                UpdateNoSignal();
            }
        }
        
        /// <summary>
        /// Copies count bytes from src to dest; count is passed both as the destination size and as
        /// the number of bytes to copy, so the caller must make sure dest really has room for count
        /// bytes.
        /// </summary>
        public static unsafe void CopyMemory(IntPtr dest, IntPtr src, int count) => Buffer.MemoryCopy((void*)src, (void*)dest, count, count);

        #region Construct/Copy/Destruct

        /// <summary>
        /// Default constructor; initializeProperties must run after InitializeComponent because it
        /// creates the UI timer inside the components container.
        /// </summary>
        public VideoPanelControl()
        {
            string method = "::VideoPanelControl";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_POINTS.METHOD_ARGS, className + method);

            InitializeComponent();
            initializeProperties();
        }
        /// <summary>
        /// Designer constructor: registers the control with the given container, then runs the same
        /// setup as the default constructor.
        /// </summary>
        public VideoPanelControl(IContainer container)
        {
            container.Add(this);
            InitializeComponent();
            initializeProperties();
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The components container owns uiUpdateTimer, so disposing it also disposes the timer
            // before dispose() runs.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            // dispose() runs after the base cleanup; it stops playback, nulls the timer and
            // cancels any pending restart worker.
            dispose();
        }
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Starts playback of a video stream.
        /// </summary>
        public override void Play()
        {
            string method = "::Play";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_POINTS.METHOD_ARGS, className + method);

            // reconnect is set before play() so that any failure inside the connection chain is
            // allowed to schedule an automatic restart.
            try
            {
                reconnect = true;
                play();
            }
            catch (Exception err)
            {
                // Only the first playback error is shown and traced; hideErrorMessage is not reset
                // in this class, so later errors return here silently.
                if (hideErrorMessage) return;

                hideErrorMessage = true;
                string msg = err.Message;
                string title = "Video Playback Error";
                MessageBoxIcon img = MessageBoxIcon.Hand;
                MessageBoxButtons btn = MessageBoxButtons.OK;
                DialogResult result = MessageBox.Show(msg, title, btn, img);
                Debugging.TRACE_EVENT(TraceEventType.Error, TRACE_POINTS.EXCEPTION_ERROR, className + method + ": " + err.ToString());
            }
        }
        /// <summary>
        /// Stops playback of a video stream.
        /// </summary>
        public override void Stop()
        {
            string method = "::Stop";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_POINTS.METHOD_ARGS, className + method);

            try
            {
                // Clearing reconnect first means Restart will not start a new worker, and a worker
                // that is already waiting leaves its loop within about 100 ms without replaying.
                reconnect = false;
                stop();
            }
            catch (Exception err)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, TRACE_POINTS.EXCEPTION_INFO, className + method + ": " + err.ToString());
            }
        }
        #endregion
        #region IPlaybackController public implementation
        /// <summary>
        /// Stores the session given by the playback host; this control is passed as the controller
        /// to player.Play in initPlayer.
        /// </summary>
        public bool Initialized(IPlaybackSession playbackSession)
        {
            this.playbackSession = playbackSession;
            return true;
        }
        /// <summary>
        /// Tears down one playback run: disposes the session subscriptions and the player
        /// resources, which also cancels the render loop's token, and installs fresh containers so
        /// the next play() can add to them.
        /// </summary>
        public void Shutdown()
        {
            string method = "::Shutdown";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_POINTS.METHOD_ARGS, className + method);

            if (disposables != null)
            {
                disposables.Dispose();
            }
            
            // New containers are needed because a disposed CompositeDisposable disposes anything
            // added to it later.
            disposables = new CompositeDisposable();

            if (playerDisposables != null)
            {
                playerDisposables.Dispose();
            }
            
            playerDisposables = new CompositeDisposable();

            // While a restart is in progress the Image is left alone here; Restart clears it
            // itself.
            if (!restarting) Image = null;
            if (uiUpdateTimer != null)
            {
                uiUpdateTimer.Stop();
            }

            // Resetting this flag lets the next play() pass its guard.
            playCommandSent = false;
        }
        #endregion
        #region Protected Methods
        /// <summary>
        /// Handles a change of the video streamer device and takes over its credentials.
        /// </summary>
        protected override void HandleDeviceChanged()
        {
            // Clears the restarting state before the base class handles the change, then takes the
            // user name and password from the new streamer, or blanks them so play() connects
            // without credentials.
            string method = "::HandleDeviceChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_POINTS.METHOD_ARGS, className + method);

            restarting = false;
            base.HandleDeviceChanged();
            if (OnvifVideoStreamer != null)
            {
                valuenameText = OnvifVideoStreamer.UserName;
                valuepassText = OnvifVideoStreamer.Password;
            }
            else
            {
                valuenameText = "";
                valuepassText = "";
            }
        }
        /// <summary>
        /// Raises the PropertyChanged event directly when not playing, otherwise queues it for the UI update timer.
        /// </summary>
        /// <param name="propertyName">Name of the changed property</param>
        protected override void OnPropertyChanged(string propertyName)
        {
            string method = "::OnPropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_POINTS.METHOD_ARGS, className + method);

            // When not playing, the event is raised at once; while playing, names are queued and
            // uiUpdateTimer_Tick raises them on the UI thread.
            if (!IsPlaying)
            {
                base.OnPropertyChanged(propertyName);
            }
            else
            {
                lock (propertyChangedQueueLock)
                {
                    // Duplicates are dropped, so a property that changes several times between two
                    // timer ticks is raised once.
                    if (propertyChangedQueue != null && !propertyChangedQueue.Contains(propertyName))
                    {
                        propertyChangedQueue.Add(propertyName);
                    }
                }
            }
        }
        #endregion
        #region Properties
        /// <summary>
        /// Gets the configuration for the video encoder.
        /// </summary>
        public VideoEncoderConfiguration videoEncoderConfiguration { get; set; }
        /// <summary>
        /// Gets or sets an image to be displayed.
        /// </summary>
        /// <value>
        /// The image to be displayed.
        /// </value>
        public new Image Image
        {
            get
            {
                return base.Image;
            }
            set
            {
                // Every assignment, including the one for each drawn frame, refreshes ImageCenter
                // and ImageSize.
                base.Image = value;
                if (value != null)
                {
                    // For example, a 1920 x 1080 frame gives a center of (960, 540); odd sizes
                    // round down, so 1281 wide gives X = 640.
                    ImageCenter = new Point(Image.Width / 2, Image.Height / 2);
                    ImageSize = Image.Size;
                }
                else
                {
                    ImageCenter = Point.Empty;
                    ImageSize = Size.Empty;
                }
            }
        }
        /// <summary>
        /// Gets the center pixel point of this image.
        /// </summary>
        public Point ImageCenter
        {
            get
            {
                return imageCenter;
            }
            private set
            {
                imageCenter = value;
            }
        }
        /// <summary>
        /// Gets the size of the current image.
        /// </summary>
        public Size ImageSize
        {
            get
            {
                return imageSize;
            }
            private set
            {
                imageSize = value;
            }
        }
        /// <summary>
        /// Gets or sets the update interval in ms between screen updates.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public override int UiUpdateTimerInterval
        {
            get
            {
                return base.UiUpdateTimerInterval;
            }
            protected set
            {
                // Assigning the current value does nothing; a new value is passed on to the
                // running timer as soon as the timer exists.
                if (base.UiUpdateTimerInterval != value)
                {
                    base.UiUpdateTimerInterval = value;
                    if (uiUpdateTimer != null)
                    {
                        uiUpdateTimer.Interval = value;
                    }
                }
            }
        }
        /// <summary>
        /// Gets or sets whether to show crosshairs over the image.
        /// </summary>
        public bool ShowCrosshairs { get; set; }
        /// <summary>
        /// Gets or sets the color of the crosshairs if they are visible.
        /// </summary>
        public Color CrosshairColor { get; set; }
        /// <summary>
        /// Gets or sets the profile index in use by onvif service
        /// </summary>
        public int OnvifServicesProfileIndex { get; set; }
        #endregion
        #region Constants
        private static Color DEFAULT_CROSSHAIR_COLOR = Color.Red;  // Default crosshair color
        private const string className = "VideoPanelControl";
        private const int MAX_RETRY_FRAMES_SKIPPED = 12;  // Maximum frames skipped during processing before giving up with signal lost.
        #endregion
        #region Private Variables
        /// <summary>
        /// sync is not used by the code shown here.
        /// </summary>
        object sync = new object();
        CompositeDisposable disposables = new CompositeDisposable();
        CompositeDisposable playerDisposables = new CompositeDisposable();
        /// <summary>
        /// Non-null while a restart is pending; Restart checks it so that only one worker runs at a
        /// time, and RunWorkerCompleted clears it.
        /// </summary>
        private BackgroundWorker restartBackgroundWorker;  // Thread that restarts the playback
        /// <summary>
        /// Allows automatic restarts; Play sets it and Stop clears it.
        /// </summary>
        private bool reconnect;
        /// <summary>
        /// Number of frames dropped after a restart; drawFrame compares it with
        /// MAX_RETRY_FRAMES_SKIPPED.
        /// </summary>
        private int skipCount;
        /// <summary>
        /// Set by Restart; while true, Shutdown and initPlayback leave Image untouched and
        /// drawFrame skips frames. It is cleared by the skip logic, HandleDeviceChanged and
        /// dispose.
        /// </summary>
        private bool restarting;
        /// <summary>
        /// Measures a restart from the start of the restart worker to the first frame drawn after
        /// the skipped ones.
        /// </summary>
        private Stopwatch stopwatch;
        private NetworkCredential account = null;
        private bool hideErrorMessage;
        private HostedPlayer player;
        /// <summary>
        /// Buffer the native player writes into and the render loop reads; processFrame takes its
        /// copy size from this field.
        /// </summary>
        private VideoBuffer videoBuff;
        IPlaybackSession playbackSession;
        /// <summary>
        /// Dispatcher of the thread that built the control; the render task posts every frame to
        /// it.
        /// </summary>
        private Dispatcher disp;
        /// <summary>
        /// Bitmap created in initPlayback and refilled in place for each frame.
        /// </summary>
        private Image img;
        private string valuenameText;  // The user name in an atomic value
        private string valuepassText;  // The password in an atomic string
        private List<string> propertyChangedQueue;
        private object propertyChangedQueueLock;  // Lock object to protect access to the propertyChangedQueue
        private System.Windows.Forms.Timer uiUpdateTimer;  // Message queue processing periodic timer
        private EventHandler uiUpdateTimerTickEventHandler;
        private bool enableStatusUpdates;  // Can update the status of this object by PropertyChanged events
        private bool playCommandSent;  // Is set to true when the Play() or play() command is send to odm.core.  False after Stop().
        private Size imageSize;  // The current size of the Image
        private Point imageCenter;  // The center point of the Image
        private IContainer components = null;

        #endregion
        #region Event Handlers
        /// <summary>
        /// Handles the uiUpdateTimer tick event.  This routine updates the VideoStreamerPanel derived
        /// video panel object with new status information.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void uiUpdateTimer_Tick(object sender, EventArgs e)
        {
            // Runs on the UI thread; raises each queued property name once and empties the queue,
            // all under the lock so that names queued meanwhile wait for the next tick.
            string method = "::uiUpdateTimer_Tick";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_POINTS.METHOD_ARGS, className + method);

            try
            {
                lock (propertyChangedQueueLock)
                {
                    foreach (string propertyName in propertyChangedQueue)
                    {
                        base.OnPropertyChanged(propertyName);
                    }
                    propertyChangedQueue.Clear();
                }
            }
            catch (Exception err)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, TRACE_POINTS.EXCEPTION_ERROR, className + method + ": " + err.Message);
            }
        }
        #endregion
        #region Private Methods

        /// <summary>
        /// Puts the control in its idle state with automatic reconnect on, and creates the queue,
        /// the lock and the disabled UI timer.
        /// </summary>
        private void initializeProperties()
        {
            string method = "::initializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_POINTS.METHOD_ARGS, className + method);

            this.reconnect = true;
            this.skipCount = 0;
            this.restarting = false;
            this.stopwatch = new Stopwatch();
            this.hideErrorMessage = false;

            this.CrosshairColor = DEFAULT_CROSSHAIR_COLOR;
            this.ShowCrosshairs = false;
            propertyChangedQueueLock = new object();
            propertyChangedQueue = new List<string>();
            videoEncoderConfiguration = new VideoEncoderConfiguration();
            // Captured on the constructing thread, so the control must be created on the thread
            // whose dispatcher should draw the frames.
            disp = Dispatcher.CurrentDispatcher;
            // Default credentials come from the stored streamer settings; HandleDeviceChanged may
            // replace them later.
            this.valuenameText = DataManager.Instance.SettingVideoStreamerUserName;
            this.valuepassText = DataManager.Instance.SettingVideoStreamerPassword;
            playCommandSent = false;
            // The timer is created disabled and is started only by uiUpdateTimerStart during
            // play().
            uiUpdateTimer = new System.Windows.Forms.Timer(components);
            uiUpdateTimer.Enabled = false;
            uiUpdateTimerTickEventHandler = new System.EventHandler(uiUpdateTimer_Tick);
            uiUpdateTimer.Tick += uiUpdateTimerTickEventHandler;
            uiUpdateTimer.Interval = UiUpdateTimerInterval;

            enableStatusUpdates = true;

            OnvifServicesProfileIndex = 0; // Return the default setting Profile
        }
        /// <summary>
        /// Begins playback of video stream
        /// </summary>
        void play()
        {
            // Starts the connection chain unless a play command is already active. Any previous
            // run is stopped first, the credentials are built, and the session is created for
            // MediaURL; the result goes to getProfiles, and an error clears the image and
            // schedules a restart.
            string method = "::play";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_POINTS.METHOD_ARGS, className + method);

            // Makes repeated calls harmless until stop() or Shutdown clears the flag.
            if (playCommandSent) return;

            stop();
            Debugging.TRACE_EVENT(TraceEventType.Start, TRACE_POINTS.MESSAGE, EndpointDescription + ": VideoPanelControl" + method);
            playCommandSent = true;

            // Initialize credentials if available.
            if (!string.IsNullOrEmpty(valuenameText))
                account = new NetworkCredential(valuenameText, valuepassText);
            else
                account = null;

            // Create nvt session factory.
            NvtSessionFactory factory = new NvtSessionFactory(account);
            // The subscription is kept in disposables so that Shutdown can end it; an empty user
            // name means the factory gets a null credential.
            disposables.Add(factory.CreateSession(new[] { new Uri(MediaURL) }).ObserveOnCurrentDispatcher().Subscribe(getProfiles, err =>
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, TRACE_POINTS.EXCEPTION_ERROR, className + method + ": " + err.Message);
                Image = null;
                Restart();
            }));

            // The panel is shown and the timer started as soon as the request is sent, before any
            // frame arrives.
            this.Visible = true;
            uiUpdateTimerStart();
        }
        /// <summary>
        /// Stops playback of a video stream
        /// </summary>
        void stop()
        {
            // Does nothing unless a play command is active; otherwise Shutdown releases
            // everything, and IsPlaying is cleared so property changes are raised directly again.
            string method = "::stop";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_POINTS.METHOD_ARGS, className + method);

            if (!playCommandSent) return;

            Debugging.TRACE_EVENT(TraceEventType.Stop, TRACE_POINTS.MESSAGE_END, className + method);
            Shutdown();
            IsPlaying = false;
        }
        
        /// <summary>
        /// Starts the UI update timer [uiUpdateTimer] if it is not already running.
        /// </summary>
        void uiUpdateTimerStart()
        {
            // Enabling an already running timer is skipped; status updates must also be enabled.
            string method = "::uiUpdateTimerStart";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_POINTS.METHOD_ARGS, className + method);

            if (!uiUpdateTimer.Enabled && enableStatusUpdates)
            {
                uiUpdateTimer.Enabled = true;
                uiUpdateTimer.Start();
            }
        }
        /// <summary>
        /// Disposes of resources used by this object
        /// </summary>
        void dispose()
        {
            // restarting is cleared first so that Shutdown, reached through stop(), also clears
            // the Image.
            string method = "::dispose";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_POINTS.METHOD_ARGS, className + method);

            restarting = false;
            stop();

            if (uiUpdateTimer != null)
            {
                uiUpdateTimer.Stop();
                uiUpdateTimer.Dispose();
                // Nulling the timer matters because Shutdown and the UiUpdateTimerInterval setter
                // test it for null.
                uiUpdateTimer = null;
            }

            // Cancelling makes a waiting worker leave its sleep loop within about 100 ms instead
            // of calling play.
            if (restartBackgroundWorker != null && restartBackgroundWorker.IsBusy)
            {
                restartBackgroundWorker.CancelAsync();
            }

            if (restartBackgroundWorker != null)
            {
                restartBackgroundWorker.Dispose();
                restartBackgroundWorker = null;
            }
        }

        /// <summary>
        /// Second step of the chain: picks a profile, records its encoder configuration and
        /// resolution, and asks for its stream URI.
        /// </summary>
        private void getProfiles(INvtSession session)
        {
            var method = "::getProfiles";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_POINTS.METHOD_ARGS, className + method);

            disposables.Add(session.GetProfiles().ObserveOnCurrentDispatcher().Subscribe(profs =>
            {
                Profile prof = null;
                // Profile choice: an index of 0 or less, or one past the end, falls back to the
                // first profile. For example, an index of 5 with three profiles traces a warning
                // and uses profile 0.
                if (OnvifServicesProfileIndex <= 0)
                {
                    prof = profs.FirstOrDefault();
                }
                else if (OnvifServicesProfileIndex >= profs.Length)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, TRACE_POINTS.EXCEPTION_INFO, className + method + ": ProfileIndex >= profs.Length: " + profs.Length.ToString());
                    prof = profs.FirstOrDefault(); // Switch back to the default profile
                }
                else
                {
                    try
                    {
                        prof = (Profile)profs.GetValue(OnvifServicesProfileIndex);
                    }
                    catch (Exception err)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Error, TRACE_POINTS.EXCEPTION_INFO, className + method + ": Switching to default profile: " + err.ToString());
                        prof = profs.FirstOrDefault(); // Switch back to the default profile
                    }
                }
                // videoEncoderConfiguration is read again by initPlayback to choose the render
                // rate.
                if (prof != null)
                {
                    videoEncoderConfiguration = prof.videoEncoderConfiguration;
                    VideoResolution = new Size(
                        videoEncoderConfiguration.resolution.width,
                        videoEncoderConfiguration.resolution.height);
                }

                // With no profiles at all, FirstOrDefault gives null and the chain stops here with
                // only a trace; no restart is scheduled.
                if (prof == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, TRACE_POINTS.EXCEPTION_ERROR, className + method + ": Profile is empty");
                }
                else
                {
                    getStreamUri(session, prof);
                }
            }, err =>
            {
                // An endpoint that cannot be reached is traced as a warning and other errors as
                // errors; both clear the image and schedule a restart.
                Image = null;
                if (err is System.ServiceModel.EndpointNotFoundException)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, TRACE_POINTS.EXCEPTION_INFO, className + method + ": " + err.Message);
                }
                else
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, TRACE_POINTS.EXCEPTION_ERROR, className + method + ": " + err.Message);
                }
                Restart();
            }));
        }

        /// <summary>
        /// Third step: requests the stream URI for the chosen profile token and passes it to
        /// initPlayer together with the profile's resolution.
        /// </summary>
        private void getStreamUri(INvtSession session, Profile prof)
        {
            string method = "::getStreamUri";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_POINTS.METHOD_ARGS, className + method);

            // The request asks for an RTP unicast stream described with UDP transport; initPlayer
            // later sets the transport it hands to the player separately.
            var stream_setup = new StreamSetup
            {
                stream = StreamType.RTPUnicast,
                transport = new Transport { protocol = TransportProtocol.UDP }
            };

            disposables.Add(session.GetStreamUri(stream_setup, prof.token).ObserveOnCurrentDispatcher().Subscribe(muri =>
            {
                // The size is read from the profile given to this method, so the VideoBuffer
                // matches the encoder's frame size.
                Size imageSize = new Size(
                    prof.videoEncoderConfiguration.resolution.width,
                    prof.videoEncoderConfiguration.resolution.height);
                initPlayer(muri.uri.ToString(), account, imageSize);
            }, err =>
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, TRACE_POINTS.EXCEPTION_ERROR, className + method + ": " + err.Message);
                Image = null;
                Restart();
            }));
            return;
        }
        
        /// <summary>
        /// Last step of the chain: builds the native player and its frame buffer, starts the
        /// stream, then starts the render loop.
        /// </summary>
        private void initPlayer(string videoUri, NetworkCredential account, Size sz = default(Size))
        {
            string method = "::initPlayer";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_POINTS.METHOD_ARGS, className + method);

            // Instantiate native player.
            player = new HostedPlayer();
            // Registering the player in playerDisposables means Shutdown disposes it.
            playerDisposables.Add(player);
            // A default size of (0, 0) falls back to the default resolution constants.
            if (sz != default(Size))
                videoBuff = new VideoBuffer(sz.Width, sz.Height, PixFrmt.bgra32);
            else
            {
                videoBuff = new VideoBuffer(
                    DEFAULT_VIDEO_RESOLUTION_HORIZONTAL,
                    DEFAULT_VIDEO_RESOLUTION_VERTICAL,
                    PixFrmt.bgra32);
            }
            
            // The bgra32 buffer layout matches the Format32bppArgb bitmap that processFrame copies
            // into byte for byte.
            player.SetVideoBuffer(videoBuff);

            // Setup medianetinfo, with a user name token when credentials are available.
            var mediaTransport = MediaStreamInfo.Transport.TCP;
            MediaStreamInfo medianetinfo = null;
            // A user name token is attached only when credentials exist.
            if (account != null)
            {
                medianetinfo = new MediaStreamInfo(videoUri, mediaTransport,
                  new UserNameToken(account.UserName, account.Password)
                );
            }
            else
            {
                medianetinfo = new MediaStreamInfo(videoUri, mediaTransport, null);
            }

            // The disposable returned by Play is registered too, so Shutdown ends the stream.
            playerDisposables.Add(player.Play(medianetinfo, this));
            // isInitial is always true from this call site.
            initPlayback(videoBuff, true);
        }
        /// <summary>
        /// Attempts to restart playback; restart thread function
        /// </summary>
        void Restart()
        {
            // Schedules a reconnect. It marks the control as restarting and clears the image in
            // any case, but starts a worker only when reconnect is on and no worker is already
            // pending.
            string method = "::Restart";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_POINTS.METHOD_ARGS, className + method);

            restarting = true;
            Image = null;
            // After Stop the control stays marked as restarting but no worker is started.
            if (!reconnect) return;
            if (restartBackgroundWorker != null) return;
            restartBackgroundWorker = new BackgroundWorker();
            restartBackgroundWorker.WorkerSupportsCancellation = true;
            restartBackgroundWorker.DoWork += new DoWorkEventHandler(restartBackgroundWorker_DoWork);
            restartBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(restartBackgroundWorker_RunWorkerCompleted);
            // The worker raises DoWork on a pool thread; RunWorkerCompleted later releases the
            // reference so a new restart can be scheduled.
            restartBackgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on the worker thread: resets the rate counters and the restart timer, stops
        /// playback, waits, and then asks the UI thread to call play().
        /// </summary>
        private void restartBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            string method = "::restartBackgroundWorker_DoWork";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_POINTS.METHOD_ARGS, className + method);

            FramesPerSecond = 0;
            stopwatch.Restart();
            skipCount = 0;
            // Stopping here also disposes the current player and cancels its render loop before
            // the wait.
            stop();

            int ms = 0;
            if (restartBackgroundWorker == null) { return; }
            // Waits up to 100 slices of 100 ms, about 10 s, checking cancellation and reconnect
            // between slices so that Stop or dispose can end the wait early.
            while (!restartBackgroundWorker.CancellationPending && ms < 100 && reconnect)
            {
                System.Threading.Thread.Sleep(100);
                ms++;
            }
            // A cancelled or disabled restart returns without replaying.
            if (restartBackgroundWorker.CancellationPending || reconnect == false)
            {
                return;
            }
            // play() is posted to the control's thread with BeginInvoke because the subscriptions
            // and the timer it creates belong to that thread.
            if (this.InvokeRequired)
            {
                try
                {
                    this.BeginInvoke(new Action(this.play));
                } catch (Exception Ex) { 
                String err = ": BeginInvoke Exception: " + Ex.ToString();
                Debugging.TRACE_EVENT(TraceEventType.Error, TRACE_POINTS.EXCEPTION_ERROR, className + method + err);
                }
            }
        }

        /// <summary>
        /// Dropping the reference lets the next Restart call start a new worker.
        /// </summary>
        private void restartBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            string method = "::restartBackgroundWorker_RunWorkerCompleted";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_POINTS.METHOD_ARGS, className + method);

            if (restartBackgroundWorker != null)
            {
                restartBackgroundWorker.Dispose();
                restartBackgroundWorker = null;
            }
        }
        /// <summary>
        /// Starts the render loop for one run. The loop's cancellation is tied to
        /// playerDisposables, so Shutdown or stop() ends it.
        /// </summary>
        private void initPlayback(VideoBuffer videoBuffer, bool isInitial)
        {
            string method = "::initPlayback";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_POINTS.METHOD_ARGS, className + method);
            // A null buffer throws; callers inside the subscription handlers would get the
            // exception there.
            if (videoBuffer == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, TRACE_POINTS.EXCEPTION_ERROR, className + method + ": video buffer is null");
                throw new Exception("video buffer is null");
            }
            FramesDrawn = 0;

            TimeSpan renderinterval;
            int updatesPerSecond;
            try
            {
                updatesPerSecond = 30;
                if (videoEncoderConfiguration != null)
                {
                    if (videoEncoderConfiguration.resolution.width == RESOLUTION_720P.Width)
                    {
                        updatesPerSecond = 30;
                    }
                    else if (videoEncoderConfiguration.resolution.width >= RESOLUTION_1080P.Width)
                    {
                        updatesPerSecond = 30;
                    }
                }
                // Rates outside 1 to 100 become 100; the interval is
                // DEFAULT_UI_UPDATE_TIMER_INTERVAL divided by the rate, and on any exception 33
                // ms, about 30 frames per second, is used instead.
                updatesPerSecond = (updatesPerSecond > 0 && updatesPerSecond <= 100) ? updatesPerSecond : 100;
                renderinterval = TimeSpan.FromMilliseconds(DEFAULT_UI_UPDATE_TIMER_INTERVAL / updatesPerSecond);
            }
            catch
            {
                renderinterval = TimeSpan.FromMilliseconds(33);
            }

            var cancellationTokenSource = new CancellationTokenSource();
            // Disposing playerDisposables cancels this token, which ends both the wait between
            // frames and the wait for the UI.
            playerDisposables.Add(Disposable.Create(() => cancellationTokenSource.Cancel()));

			Debugging.TRACE_EVENT(TraceEventType.Start, TRACE_POINTS.MESSAGE, className + method + ": initializing img Bitmap.");
            // The bitmap is created at the buffer's size and reused for every frame.
            img = new System.Drawing.Bitmap(videoBuffer.width, videoBuffer.height);
			
			// During a restart, Image is set only when drawFrame produces its first frame.
			if (!restarting) Image = img;

            var cancellationToken = cancellationTokenSource.Token;

            Task.Factory.StartNew(() =>
            {
                // The statistics object is built on the render task and gets Restart as its
                // callback, so a long loss of signal restarts playback from inside Update on the
                // dispatcher thread.
                var statistics = PlaybackStatistics.Start(Restart, isInitial);

                // The buffer lock is held for the whole lifetime of the loop.
                using (videoBuffer.Lock())
                {
                    try
                    {
						Debugging.TRACE_EVENT(TraceEventType.Information, TRACE_POINTS.MESSAGE, className + method + ": videoBuffer.Lock()");
                        // Each pass posts one frame to the UI thread, blocks until it is done,
                        // then sleeps renderinterval unless cancelled. At most one frame is in
                        // flight, and the pace is the drawing time plus the interval.
                        for(;
                            !cancellationToken.IsCancellationRequested;
                            cancellationToken.WaitHandle.WaitOne(renderinterval)
                        ) using (var processingEvent = new ManualResetEventSlim())
                        {
                            var uiTask = DispatcherExtensions.BeginInvoke(disp, () =>
                            {
                                // The event is set on dispose whether the frame is drawn, skipped
                                // after cancellation or fails, so the loop never waits on a frame
                                // that will not finish.
                                using (Disposable.Create(() => processingEvent.Set()))
                                if (!cancellationToken.IsCancellationRequested)
                                {
                                    statistics.Update(videoBuffer);
                                    drawFrame(videoBuffer, statistics);
                                    FramesPerSecond = statistics.avgRenderingFps;
                                    FramesDrawn++;
                                }
                            });

                            // If the token is cancelled, Wait throws OperationCanceledException,
                            // which ends the loop and is traced by the first catch.
                            processingEvent.Wait(cancellationToken);
                        }
                        Debugging.TRACE_EVENT(TraceEventType.Information, TRACE_POINTS.MESSAGE_END, className + method + ": videoBuffer.Lock()");
                    }
                    catch (OperationCanceledException canceled)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Error, TRACE_POINTS.EXCEPTION_ERROR, className + method + ": Exception: " + canceled.Message);
                    }
                    catch (Exception err)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Error, TRACE_POINTS.EXCEPTION_ERROR, className + method + ": Exception: " + err.Message);
                    }
                }
            }, cancellationToken);
        }
        /// <summary>
        /// Runs on the dispatcher thread for each posted frame: marks the control as playing, skips
        /// frames right after a restart, then copies the buffer into the shared bitmap and shows
        /// it.
        /// </summary>
        private void drawFrame(VideoBuffer videoBuffer, PlaybackStatistics statistics)
        {
            string method = "::drawFrame";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_POINTS.METHOD_ARGS, className + method);

            // From now on OnPropertyChanged queues names for the timer instead of raising them.
            this.IsPlaying = true;

            if (restarting)
            {
                skipCount++;
                // After a restart, calls 1 through 11 return at once and the 12th frame is drawn,
                // since skipCount must reach MAX_RETRY_FRAMES_SKIPPED (12).
                if (skipCount < MAX_RETRY_FRAMES_SKIPPED)
                {
                    return;
                }
                // The elapsed restart time is traced at Critical level, and the skip state is
                // reset so later frames are drawn normally.
                stopwatch.Stop();
                TimeSpan ts = new TimeSpan(stopwatch.ElapsedTicks);
                Debugging.TRACE_EVENT(TraceEventType.Critical, TRACE_POINTS.METHOD_RETVAL, className + method + ": " + ts.ToString());
                restarting = false;
                skipCount = 0;
            }

            // img is null or not a Bitmap only before initPlayback has run.
            Bitmap bmp = img as Bitmap;
            if (bmp == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, TRACE_POINTS.EXCEPTION_ERROR, className + method + ": bmp==null");
                return;
            }
            try
            {
                // processFrame returns null when the copy fails, and that clears the displayed
                // image.
                Image = processFrame(bmp, videoBuffer);
            }
            catch (Exception Ex) { 
                Debugging.TRACE_EVENT(TraceEventType.Error, TRACE_POINTS.EXCEPTION_ERROR, className + method + ": Exception occured during processFrame: " + Ex.ToString());
            }
        }
        /// <summary>
        /// Copies the whole video buffer into the bitmap's pixels, then draws crosshairs if they
        /// are enabled. Returns the same bitmap, or null if the copy fails.
        /// </summary>
        protected virtual Bitmap processFrame(Bitmap bmp, VideoBuffer videoBuffer)
        {
            string method = "::processFrame";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_POINTS.METHOD_ARGS, className + method);

            BitmapData bmpData = null;
            try
            {
                // The bits are locked write-only as 32-bit ARGB, the format the Bitmap was created
                // with in initPlayback.
                bmpData = bmp.LockBits(new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                using (var lck = videoBuffer.Lock())
                {
                    // The copy is stride times height bytes taken from videoBuff, which assumes
                    // the bitmap's row stride equals the buffer's.
                    CopyMemory(bmpData.Scan0, lck.value.scan0Ptr, videoBuff.stride * videoBuff.height);
                }
            }
            catch (Exception Ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, TRACE_POINTS.EXCEPTION_ERROR, className + method + ": " + Ex.Message);
                // The finally block still runs before this return and tries to unlock the bits.
                return null;
            }
            finally
            {
                if (bmp == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, TRACE_POINTS.EXCEPTION_ERROR, className + method + ": bmp==null (2)");
                }
                try
                {
                    // A failed unlock is traced and ignored so that one bad frame does not stop
                    // the render loop.
                    bmp.UnlockBits(bmpData);
                }
                catch (Exception Ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, TRACE_POINTS.EXCEPTION_ERROR, className + method + ": UnlockBits threw an exception: " + Ex.Message);
                }
            }

            // Crosshair arms run over offsets from start up to but not including end, drawn at
            // center minus offset; the default range -4 to 4 gives 9 pixels each way.
            if (ShowCrosshairs)
            {
                int centerX = bmp.Width / 2;
                int centerY = bmp.Height / 2;
                var color = CrosshairColor;
                int start = -4;
                int end = 5;
                // The arms are enlarged only when the image is scaled to fit the control, so that
                // they stay visible on screen.
                if (SizeMode == PictureBoxSizeMode.Zoom || SizeMode == PictureBoxSizeMode.StretchImage)
                {
                    if (bmp.Width == RESOLUTION_1080P.Width)
                    {
                        // Triple sized, two pixel wide crosshair
                        start *= 3;
                        // At 1080p width the range becomes -12 to 14, so 27 pixels per arm, each
                        // two pixels thick.
                        end *= 3;
                        for (int offset = start; offset < end; offset++)
                        {
                            bmp.SetPixel(centerX - offset, centerY - 1, color);
                            bmp.SetPixel(centerX - offset, centerY, color);
                            bmp.SetPixel(centerX, centerY - offset, color);
                            bmp.SetPixel(centerX - 1, centerY - offset, color);
                        }
                    }
                    else if (bmp.Width == RESOLUTION_720P.Width)
                    {
                        // Double sized, two pixel wide crosshair
                        start *= 2;
                        // At 720p width the range becomes -8 to 9, so 18 pixels per arm, each two
                        // pixels thick.
                        end *= 2;
                        for (int offset = start; offset < end; offset++)
                        {
                            bmp.SetPixel(centerX - offset, centerY - 1, color);
                            bmp.SetPixel(centerX - offset, centerY, color);
                            bmp.SetPixel(centerX, centerY - offset, color);
                            bmp.SetPixel(centerX - 1, centerY - offset, color);
                        }
                    }
                    else
                    {
                        // Other widths under Zoom or StretchImage get the plain 9 pixel, one pixel
                        // thick cross.
                        for (int offset = start; offset < end; offset++)
                        {
                            bmp.SetPixel(centerX - offset, centerY, color);
                            bmp.SetPixel(centerX, centerY - offset, color);
                        }
                    }
                }
                else
                {
                    // Normal, AutoSize and CenterImage modes show pixels unscaled, so the plain
                    // cross is used.
                    for (int offset = start; offset < end; offset++)
                    {
                        bmp.SetPixel(centerX - offset, centerY, color);
                        bmp.SetPixel(centerX, centerY - offset, color);
                    }
                }
            }
            // The same bitmap instance is returned, so each frame assignment to Image hands the
            // control the same object.
            return bmp;
        }

        #endregion
    }
}
