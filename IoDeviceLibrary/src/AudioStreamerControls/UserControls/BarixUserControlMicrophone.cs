/*
 * A Windows Forms control shows one image button that starts and stops an audio streamer's
 * microphone feed, and keeps the button image, enabled state and cursor in step with the
 * streamer's reported state. The constructor subscribes to the shared microphone device manager so
 * that the control disables itself whenever no microphone is acquired, and Dispose removes that
 * subscription. Streamer changes arrive through the HandleDeviceChanged and
 * HandleDevicePropertyChanged overrides, which map the audio stream state to on, off or greyed
 * out. The microphoneIsPlaying flag is the shared state: the click handler reads it to choose
 * between starting and stopping, and the state handlers set it. The on and off image fields are
 * only assigned in OnLoad.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
    
using AudioStreamerControls.Components;

using AudioStreamerLibrary.AudioIo;
using AudioStreamerLibrary.Devices;

using CommonControls;

using CommonLibrary;
using CommonLibrary.Devices;

using NAudio.Telvotec.AudioIo;
using NAudio.Telvotec.Devices;


namespace AudioStreamerControls.UserControls
{
    /// <summary>
    /// This user control provides the means to turn on/off all the audio streaming device microphone.
    /// <para>
    /// The control will display a microphone image which will then be turned ON or OFF depending upon its state.
    /// </para>
    /// </summary>
    [ComVisible(false)]
    public class BarixUserControlMicrophone : AudioStreamerUserControl
    {
        #region Private Constants...

        /// <summary>
        /// The class name.
        /// </summary>
        private const string className = nameof(BarixUserControlMicrophone);

        #endregion Private Constants...

        #region Private Properties...

        /// <summary>
        /// Gets the application data manager.
        /// </summary>
        private ApplicationDataManager applicationDataManager => ApplicationDataManager.Instance as ApplicationDataManager;

        #endregion Private Properties...

        #region Private Data Members...

        /// <summary>
        /// Indicates whether the microphone is turned on or not.
        /// </summary>
        private bool microphoneIsPlaying;

        /// <summary>
        /// An image of a microphone turned off.
        /// </summary>
        private Image microphoneOff;

        /// <summary>
        /// An image of a microphone turned on.
        /// </summary>
        private Image microphoneOn;

        /// <summary>
        /// The microphone device manager.
        /// </summary>
        private MicrophoneDeviceManager microphoneManager;

        /// <summary>
        /// The microphone manager property changed event handler.
        /// </summary>
        private EventHandler microphoneManagerPropertyChangedEventHandler;

        /// <summary>
        /// The microphone button.
        /// </summary>
        private Button buttonMicrophone;

        /// <summary>
        /// The microphone label.
        /// </summary>
        private Label labelMicrophone;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        #endregion Private Data Members...

        #region Public Events...

        /// <summary>
        /// The event which occurs when the microphone is played.
        /// </summary>
        public event EventHandler PlayAudio;

        /// <summary>
        /// The event which occurs when the microphone is stopped.
        /// </summary>
        public event EventHandler StopAudio;

        #endregion Public Events...

        #region Public Methods...

        /// <summary>
        /// Initialises the component.
        /// </summary>
        public BarixUserControlMicrophone()
        {
            var methodName = className + "::BarixUserControlMicrophone";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, EventID.BeginMethod, methodName);
            //
            // The InitializeComponent() call is required for Windows Forms designer support
            //
            InitializeComponent();
            //
            microphoneManager = MicrophoneDeviceManager.Instance;
            // The delegate is kept in a field so that Dispose can remove this exact instance from
            // the singleton manager's event. Otherwise the singleton would keep a reference to
            // this control after it is gone.
            microphoneManagerPropertyChangedEventHandler = microphoneManager_PropertyChanged;
            microphoneManager.PropertyChanged += microphoneManagerPropertyChangedEventHandler;
            //
            // Is there a microphone?
            //
            if (microphoneManager == null || microphoneManager.MicrophoneAcquired == null)
            {
                //
                // No microphone, disable the control...
                //
                Disable();
            }
        }

        /// <summary>
        /// De-initialises the component and cleans up any system resources before being destroyed.
        /// </summary>
        /// <param name="disposing">True if managed and unmanaged resoures should be disposed. Otherwise only unmanaged resources are disposed.</param>
        protected override void Dispose(bool disposing)
        {
            // The designer container is released only on an explicit dispose, not when called from
            // a finalizer.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            //
            base.Dispose(disposing);
            //
            if (microphoneManager != null && microphoneManagerPropertyChangedEventHandler != null)
            {
                // Unsubscribing happens after base.Dispose. Nulling both fields makes a repeated
                // Dispose call skip this block.
                microphoneManager.PropertyChanged -= microphoneManagerPropertyChangedEventHandler;
                microphoneManager = null;
                microphoneManagerPropertyChangedEventHandler = null;
            }
        }

        #endregion Public Methods...

        #region Device Events...

        /// <summary>
        /// Enables the device.
        /// </summary>
        public override void Enable()
        {
            // Enabling is conditional: with no acquired microphone the call does nothing, so the
            // button stays in whatever state it had.
            var methodName = className + "::Enable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, EventID.BeginMethod, methodName);
            //
            if (microphoneManager != null && microphoneManager.MicrophoneAcquired != null)
            {
                //
                base.Enable();
                //
                SetControlEnableState(buttonMicrophone, true);
            }
        }

        /// <summary>
        /// Disables the device.
        /// </summary>
        public override void Disable()
        {
            // The flag and the image are reset before the base class disables the control. When
            // the control is enabled again it shows the off image, and a click starts the
            // microphone instead of stopping it.
            var methodName = className + "::Disable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, EventID.BeginMethod, methodName);
            //
            if (microphoneIsPlaying)
            {
                microphoneIsPlaying = false;
                buttonMicrophone.Image = microphoneOff;
            }
            //
            base.Disable();
        }

        #endregion Device Events...

        #region Control Event Processing...

        /// <summary>
        /// Handles the AudioStreamer device changed event.
        /// </summary>
        protected override void HandleDeviceChanged()
        {
            // The wait cursor is shown only while the streamer is in Mic_On but still waiting to
            // play. Every other connected state restores the default cursor.
            var methodName = className + "::HandleDeviceChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, EventID.BeginMethod, methodName);
            //
            base.HandleDeviceChanged();
            //
            if ((AudioStreamer == null) || AudioStreamer.NotConnected)
            {
                // With no streamer, or with one that is not connected, the cursor is left as it
                // is.
                return;
            }
            //
            if ((AudioStreamer.AudioStreamState == AudioStateType.Mic_On) && AudioStreamer.WaitingToPlay)
            {
                // Cursor is assigned only when it differs from the wanted one, which avoids
                // redundant property sets.
                var defaultWaitCursor = Cursors.WaitCursor;
                //
                if (Cursor != defaultWaitCursor)
                {
                    Cursor = defaultWaitCursor;
                }
            }
            else
            {
                var defaultCursor = Cursors.Default;
                //
                if (Cursor != defaultCursor)
                {
                    Cursor = defaultCursor;
                }
            }
        }

        /// <summary>
        /// Handles the AudioStreamer device property changed event.
        /// </summary>
        /// <param name="propertyName">The AudioStreamer device property name.</param>
        protected override void HandleDevicePropertyChanged(string propertyName)
        {
            // Regardless of which property changed, a missing streamer, no acquired microphone or
            // any connection state other than Connected disables the whole control. The microphone
            // check reads the singleton directly, not the stored field.
            var methodName = className + "::HandleDevicePropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, EventID.BeginMethod, methodName);
            //
            if ((AudioStreamer == null) ||
                (MicrophoneDeviceManager.Instance.MicrophoneAcquired == null) ||
                (AudioStreamer.ConnectionState != ConnectionStateType.Connected))
            {
                Disable();
            }
            else
            {
                // A null or empty property name falls through to a full refresh. A named property
                // outside the four listed returns without touching the control; for example,
                // "Volume" changes nothing.
                if (!string.IsNullOrEmpty(propertyName))
                {
                    switch (propertyName)
                    {
                        case "AudioStreamState":
                        case "WaitingToPlay":
                        case "StartupComplete":
                        case "ConnectionState":
                            break;
                        default:
                            return;
                    }
                }
                //
                switch (AudioStreamer.AudioStreamState)
                {
                    // In Mic_On the control is enabled and shows the on image. The cursor shows
                    // wait while WaitingToPlay is true, as in HandleDeviceChanged.
                    case AudioStateType.Mic_On:
                        Enable();
                        //
                        if (!microphoneIsPlaying)
                        {
                            microphoneIsPlaying = true;
                            buttonMicrophone.Image = microphoneOn;
                        }
                        //
                        if (!AudioStreamer.WaitingToPlay)
                        {
                            var defaultCursor = Cursors.Default;
                            //
                            if (Cursor != defaultCursor)
                            {
                                Cursor = defaultCursor;
                            }
                        }
                        else
                        {
                            var defaultWaitCursor = Cursors.WaitCursor;
                            //
                            if (Cursor != defaultWaitCursor)
                            {
                                Cursor = defaultWaitCursor;
                            }
                        }
                        break;
                    // Stopped and the two playing states below all go through stopped(). The
                    // button is re-enabled with the off image, so a click starts the microphone.
                    case AudioStateType.Stopped:
                        stopped();
                        break;
                    case AudioStateType.Playing_Multicast:
                    case AudioStateType.Playing_Remote_File:
                        stopped();
                        break;
                    // Any other stream state clears the flag and greys out only the button. The
                    // base enabled state and the cursor are left unchanged.
                    default:
                        if (microphoneIsPlaying)
                        {
                            microphoneIsPlaying = false;
                            buttonMicrophone.Image = microphoneOff;
                        }
                        //
                        SetControlEnableState(buttonMicrophone, false);
                        break;
                }
            }
        }

        #endregion Control Event Processing...

        #region Private Event Handling...

        /// <summary>
        /// Raises the load event and sizes the microphone images to fit the button.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        protected override void OnLoad(EventArgs e)
        {
            // The images are scaled here because the button size is final only after layout and
            // load.
            var methodName = className + "::OnLoad";
            // Scale factor example: with the designer's 54-pixel button, the usable height is 48.
            // A 24-pixel image gives a ratio of 0.5, so 200 − 50 = 150 is passed to ResizeImage. A
            // 48-pixel image gives 100, and a 96-pixel image gives 0. Both keep the originals, so
            // images are only ever enlarged.
            Debugging.TRACE_EVENT(TraceEventType.Verbose, EventID.BeginMethod, methodName);
            //
            base.OnLoad(e);
            //
            var percentage = (float)NAudioControls.Properties.Resources.mic_off_large.Size.Height / (float)(buttonMicrophone.Size.Height - 6);
            //
            percentage = (200.0f) - (percentage * 100.0f);
            //
            if (percentage > 100.0f)
            {
                // The percentage is truncated to an int before resizing, so 150.7 becomes 150.
                microphoneOff = ResizeImage(NAudioControls.Properties.Resources.mic_off_large, (int)percentage);
                microphoneOn = ResizeImage(NAudioControls.Properties.Resources.mic_on_large, (int)percentage);
            }
            else
            {
                microphoneOff = NAudioControls.Properties.Resources.mic_off_large;
                microphoneOn = NAudioControls.Properties.Resources.mic_on_large;
            }
            //
            if (!microphoneIsPlaying)
            {
                // The image follows the current flag, so a Mic_On state reported before load is
                // still shown correctly.
                buttonMicrophone.Image = microphoneOff;
            }
            else
            {
                buttonMicrophone.Image = microphoneOn;
            }
        }

        /// <summary>
        /// Handles the audio no longer playing operation.
        /// </summary>
        private void stopped()
        {
            // Enable may do nothing if no microphone is acquired. The flag, image and cursor are
            // reset in either case.
            var methodName = className + "::stopped";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, EventID.BeginMethod, methodName);
            //
            Enable();
            //
            if (microphoneIsPlaying)
            {
                microphoneIsPlaying = false;
                buttonMicrophone.Image = microphoneOff;
            }
            //
            var defaultCursor = Cursors.Default;
            //
            if (Cursor != defaultCursor)
            {
                Cursor = defaultCursor;
            }
        }

        /// <summary>
        /// Handles microphone property changed events.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private void microphoneManager_PropertyChanged(object sender, EventArgs e)
        {
            // This handler only reacts to the microphone going away and never enables the control.
            // Enabling waits for the next streamer property change.
            var methodName = className + "::microphoneManager_PropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, EventID.BeginMethod, methodName);
            //
            if (microphoneManager == null || microphoneManager.MicrophoneAcquired == null)
            {
                //
                // No microphone, disable the control...
                //
                Disable();
            }
        }

        /// <summary>
        /// Handles the microphone button clicked event.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private void buttonMicrophone_Click(object sender, EventArgs e)
        {
            // Neither branch changes microphoneIsPlaying itself. The flag follows the state the
            // streamer reports back through HandleDevicePropertyChanged, so repeated clicks before
            // that report repeat the same action.
            var methodName = className + "::buttonMicrophone_Click";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, EventID.BeginMethod, methodName);
            //
            if (!microphoneIsPlaying)
            {
                //
                // A user-defined event...
                //
                if (PlayAudio != null)
                {
                    // PlayAudio handlers receive null arguments unless the microphone preset asks
                    // for the volume to be set, so they must accept null.
                    PlayAudioEventArgs pae = null;
                    if (applicationDataManager.MicrophonePreset.SetVolume)
                    {
                        pae = new PlayAudioEventArgs(true);
                    }
                    //
                    PlayAudio(this, pae);
                }
                //
                var defaultWaitCursor = Cursors.WaitCursor;
                //
                if (Cursor != defaultWaitCursor)
                {
                    // The wait cursor set here is cleared later by state updates: Mic_On without
                    // WaitingToPlay, or any path through stopped().
                    Cursor = defaultWaitCursor;
                }
                //
                if (applicationDataManager.MicrophonePreset.SetVolume)
                {
                    // The preset volume is applied only when the streamer also implements
                    // IAudioCompositeDevice. Mute is cleared first so that the new volume is
                    // audible.
                    var mixer = AudioStreamer as IAudioCompositeDevice;
                    if (mixer != null)
                    {
                        mixer.Mute = false;
                        mixer.VolumePercentage = applicationDataManager.MicrophonePreset.Volume;
                    }
                }
                //
                AudioStreamer.PlayMicrophone();
            }
            else
            {
                // The streamer is stopped before StopAudio is raised, and that event always
                // receives null arguments.
                AudioStreamer.Stop();
                //
                // A user-defined event...
                //
                if (StopAudio != null)
                {
                    StopAudio(this, null);
                }
            }
        }

        #endregion Private Event Handling...

        #region Component Designer Generated Code...

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelMicrophone = new System.Windows.Forms.Label();
            this.buttonMicrophone = new System.Windows.Forms.Button();
            this.PanelMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // PanelMain
            // 
            this.PanelMain.Controls.Add(this.labelMicrophone);
            this.PanelMain.Controls.Add(this.buttonMicrophone);
            this.PanelMain.Size = new System.Drawing.Size(109, 88);
            // 
            // labelMicrophone
            // 
            this.labelMicrophone.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.labelMicrophone.AutoSize = true;
            this.labelMicrophone.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelMicrophone.Location = new System.Drawing.Point(14, 2);
            this.labelMicrophone.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelMicrophone.Name = "labelMicrophone";
            this.labelMicrophone.Size = new System.Drawing.Size(82, 17);
            this.labelMicrophone.TabIndex = 1;
            this.labelMicrophone.Text = CommonControls.StringResourceManager.Instance.Microphone;
            // 
            // buttonMicrophone
            // 
            this.buttonMicrophone.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.buttonMicrophone.AutoSize = true;
            this.buttonMicrophone.Image = NAudioControls.Properties.Resources.mic_off_large;
            this.buttonMicrophone.Location = new System.Drawing.Point(28, 23);
            this.buttonMicrophone.Margin = new System.Windows.Forms.Padding(2);
            this.buttonMicrophone.Name = "buttonMicrophone";
            this.buttonMicrophone.Size = new System.Drawing.Size(54, 54);
            this.buttonMicrophone.TabIndex = 0;
            this.buttonMicrophone.UseVisualStyleBackColor = true;
            this.buttonMicrophone.Click += new System.EventHandler(this.buttonMicrophone_Click);
            // 
            // BarixUserControlMicrophone
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.MinimumSize = new System.Drawing.Size(109, 88);
            this.Name = className;
            this.Size = new System.Drawing.Size(109, 88);
            this.PanelMain.ResumeLayout(false);
            this.PanelMain.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion Component Designer Generated Code...
    }
}
