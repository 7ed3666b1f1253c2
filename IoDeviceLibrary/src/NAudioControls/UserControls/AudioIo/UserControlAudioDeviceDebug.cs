/*
 * A debug panel whose three labels show the title, whether the microphone is on, and the acquired
 * device with its compression and sample rate. Assigning AudioDeviceManager subscribes to that
 * manager's PropertyChanged and drops any earlier subscription. Any property change rebuilds the
 * device label, first moving onto the UI thread when the event arrives on another thread. Dispose
 * sets the manager to null, which removes the subscription.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CommonControls.UserControls;
using NAudio.Telvotec.AudioIo;

namespace NAudioControls.UserControls.AudioIo
{
    /// <summary>
    /// Debug panel of the audio input/output settings: its title, whether the microphone is on,
    /// and the device acquired with its format.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class UserControlAudioDeviceDebug : UserControlBase
    {
        private const string className = "UserControlAudioDeviceDebug";

        private IAudioDeviceManager audioDeviceManager;
        /// <summary>
        /// Created once so that the same delegate instance is added and removed, and reused when
        /// the call is re-posted to the UI thread.
        /// </summary>
        private PropertyChangedEventHandler eventHandlerAudioDeviceManagerPropertyChanged;
        private bool microphoneIsOn;
        private Label labelTitle;
        private Label labelMicrophoneIsOn;
        private Label labelAudioDevice;

        public UserControlAudioDeviceDebug()
        {
            labelTitle = new Label { AutoSize = true, Location = new Point(3, 3) };
            labelMicrophoneIsOn = new Label { AutoSize = true, Location = new Point(3, 23) };
            labelAudioDevice = new Label { AutoSize = true, Location = new Point(3, 43) };
            PanelMain.Controls.Add(labelTitle);
            PanelMain.Controls.Add(labelMicrophoneIsOn);
            PanelMain.Controls.Add(labelAudioDevice);
            PanelMain.Dock = DockStyle.Fill;
            eventHandlerAudioDeviceManagerPropertyChanged = new PropertyChangedEventHandler(audioDeviceManager_PropertyChanged);
            // Goes through the setter so that the label reads "Microphone on: False" from the
            // start.
            MicrophoneIsOn = false;
        }

        public string Title
        {
            get { return labelTitle.Text; }
            set { labelTitle.Text = value; }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool MicrophoneIsOn
        {
            get { return microphoneIsOn; }
            set
            {
                microphoneIsOn = value;
                // The label reads "Microphone on: True" or "Microphone on: False".
                SetControlText(labelMicrophoneIsOn, "Microphone on: " + value.ToString());
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IAudioDeviceManager AudioDeviceManager
        {
            get { return audioDeviceManager; }
            set
            {
                // The old manager is detached first, so it no longer updates this control after
                // being replaced.
                if (audioDeviceManager != null)
                {
                    audioDeviceManager.PropertyChanged -= eventHandlerAudioDeviceManagerPropertyChanged;
                }
                audioDeviceManager = value;
                if (audioDeviceManager != null)
                {
                    audioDeviceManager.PropertyChanged += eventHandlerAudioDeviceManagerPropertyChanged;
                }
                // A null property name stands for all properties. The label is refreshed at once
                // to match the new manager, or shows "No device" when the manager is null.
                audioDeviceManager_PropertyChanged(this, new PropertyChangedEventArgs(null));
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Assigning null unsubscribes from the manager, so a later PropertyChanged no longer
            // reaches a disposed control.
            AudioDeviceManager = null;
            base.Dispose(disposing);
        }

        private void audioDeviceManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Events raised on another thread are posted to the UI thread without waiting. The
            // handler then runs again there, where InvokeRequired is false.
            if (InvokeRequired)
            {
                BeginInvoke(eventHandlerAudioDeviceManagerPropertyChanged, new object[] { sender, e });
                return;
            }
            if (audioDeviceManager == null || audioDeviceManager.AudioDeviceAcquired == null)
            {
                SetControlText(labelAudioDevice, "No device");
                return;
            }
            // The sample rate is shown as the enum's integer value rather than its name, after the
            // device text and compression name, separated by commas.
            SetControlText(labelAudioDevice, audioDeviceManager.AudioDeviceAcquired.ToString() + ", " +
                audioDeviceManager.CompressionType.ToString() + ", " + ((int)audioDeviceManager.SampleRate).ToString());
        }
    }
}
