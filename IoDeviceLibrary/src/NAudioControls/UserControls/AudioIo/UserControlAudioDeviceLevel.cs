/*
 * Shows the input level on a meter and sets the recording level with a slider, for an
 * AudioInputDeviceManager. The meter follows MaximumCalculated: the larger of the peak and the
 * absolute trough, as a percentage. The slider writes to an UnsignedMixerControl taken from
 * GetVolumeControl(xpAudioInput), fetched again whenever the manager, XpAudioInput or the acquired
 * device changes, and the slider is enabled only while such a control exists. LoadOptionSettings
 * and SaveOptionSettings move the level between the slider and DataManager's
 * SettingAudioInputLevel. Mixer errors (MmException) are traced as warnings and go no further.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using CommonControls.UserControls;
using CommonLibrary;
using NAudio.Mixer;
using NAudio;
using NAudio.Telvotec.AudioIo;

namespace NAudioControls.UserControls.AudioIo
{
    /// <summary>
    /// Level part of the audio input settings: the meter shows the input manager's maximum, and
    /// the slider sets the acquired input's recording level (through the mixer line named
    /// XpAudioInput on a Windows XP sound card), stored as SettingAudioInputLevel.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class UserControlAudioDeviceLevel : UserControlBase
    {
        private const string className = "UserControlAudioDeviceLevel";

        private AudioInputDeviceManager audioDeviceManager;
        /// <summary>
        /// Both handler delegates are created once, so the same instances are removed as were added
        /// and can be re-posted through BeginInvoke.
        /// </summary>
        private PropertyChangedEventHandler eventHandlerAudioDeviceManagerPropertyChanged;
        private EventHandler<MaxSampleEventArgs> eventHandlerMaximumCalculated;
        /// <summary>
        /// Null when there is no manager or the lookup failed; the slider is then disabled and
        /// setVolume does nothing.
        /// </summary>
        private UnsignedMixerControl volumeControl;
        private string xpAudioInput;
        private ProgressBar progressBarLevel;
        private TrackBar trackBarLevel;

        public UserControlAudioDeviceLevel()
        {
            progressBarLevel = new ProgressBar { Location = new Point(3, 3), Size = new Size(149, 20), Minimum = 0, Maximum = 100 };
            // The slider starts disabled until a volume control is found.
            trackBarLevel = new TrackBar { Location = new Point(3, 30), Size = new Size(149, 45), Minimum = 0, Maximum = 100, TickFrequency = 10, Enabled = false };
            // Scroll fires only for the user's mouse or keyboard moves, not when Value is set in
            // code. The InputLevel setter therefore calls setVolume itself.
            trackBarLevel.Scroll += trackBarLevel_Scroll;
            PanelMain.Controls.Add(progressBarLevel);
            PanelMain.Controls.Add(trackBarLevel);
            PanelMain.Dock = DockStyle.Fill;
            eventHandlerAudioDeviceManagerPropertyChanged = new PropertyChangedEventHandler(audioDeviceManager_PropertyChanged);
            eventHandlerMaximumCalculated = new EventHandler<MaxSampleEventArgs>(audioDeviceManager_MaximumCalculated);
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public AudioInputDeviceManager AudioDeviceManager
        {
            get { return audioDeviceManager; }
            set
            {
                // Both events are detached from the old manager before the new one is attached.
                if (audioDeviceManager != null)
                {
                    audioDeviceManager.PropertyChanged -= eventHandlerAudioDeviceManagerPropertyChanged;
                    audioDeviceManager.MaximumCalculated -= eventHandlerMaximumCalculated;
                }
                audioDeviceManager = value;
                if (audioDeviceManager != null)
                {
                    audioDeviceManager.PropertyChanged += eventHandlerAudioDeviceManagerPropertyChanged;
                    audioDeviceManager.MaximumCalculated += eventHandlerMaximumCalculated;
                }
                // The volume control is fetched for the new manager; with null it is cleared and
                // the slider disabled.
                initializeVolumeControl();
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string XpAudioInput
        {
            get { return xpAudioInput; }
            set
            {
                xpAudioInput = value;
                // A different line name can mean a different mixer control, so the lookup runs
                // again.
                initializeVolumeControl();
            }
        }

        /// <summary>
        /// The recording level in percent, 0 to 100, as the slider shows it.
        /// </summary>
        public double InputLevel
        {
            get { return trackBarLevel.Value; }
            set
            {
                // The value is truncated, then clamped to the slider's 0 to 100 range, since an
                // out-of-range TrackBar.Value would throw. Examples: 42.9 becomes 42, 150 becomes
                // 100, -5 becomes 0.
                trackBarLevel.Value = Math.Max(0, Math.Min(100, (int)value));
                setVolume();
            }
        }

        public void LoadOptionSettings()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::LoadOptionSettings");
            // Loading also writes the stored level to the mixer when a volume control is present.
            InputLevel = NAudio.DataManager.Instance.SettingAudioInputLevel;
        }

        public void SaveOptionSettings()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::SaveOptionSettings");
            NAudio.DataManager.Instance.SettingAudioInputLevel = InputLevel;
            // Saved at once, so the stored level survives even if nothing else saves the data
            // manager.
            NAudio.DataManager.Instance.Save();
        }

        protected override void Dispose(bool disposing)
        {
            // Assigning null detaches both event handlers from the manager.
            AudioDeviceManager = null;
            base.Dispose(disposing);
        }

        private void initializeVolumeControl()
        {
            // Cleared first so that a failed lookup does not leave the previous device's control
            // in place.
            volumeControl = null;
            try
            {
                if (audioDeviceManager != null)
                {
                    volumeControl = audioDeviceManager.GetVolumeControl(xpAudioInput);
                }
            }
            catch (MmException ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::initializeVolumeControl: " + ex.Message);
            }
            SetControlEnableState(trackBarLevel, volumeControl != null);
            // The current slider level is pushed to the newly found control, so a device that has
            // just been acquired takes the level already set.
            setVolume();
        }

        private void setVolume()
        {
            try
            {
                // The mixer is written only when its percentage differs from the slider.
                if (volumeControl != null && volumeControl.Percent != InputLevel)
                {
                    volumeControl.Percent = InputLevel;
                }
            }
            catch (MmException ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::setVolume: " + ex.Message);
            }
        }

        private void trackBarLevel_Scroll(object sender, EventArgs e)
        {
            setVolume();
        }

        private void audioDeviceManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(eventHandlerAudioDeviceManagerPropertyChanged, new object[] { sender, e });
                return;
            }
            // Only a change of the acquired device calls for a new mixer control; all other
            // properties are ignored.
            if (e.PropertyName == "AudioDeviceAcquired")
            {
                initializeVolumeControl();
            }
        }

        private void audioDeviceManager_MaximumCalculated(object sender, MaxSampleEventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(eventHandlerMaximumCalculated, new object[] { sender, e });
                return;
            }
            // Samples are taken as fractions of full scale. Example: MaxSample 0.4 and MinSample
            // -0.75 give max(0.4, 0.75) = 0.75, so the meter shows 75. Anything above 1.0 is held
            // at 100, and the result is never negative.
            progressBarLevel.Value = Math.Min(100, (int)(100 * Math.Max(e.MaxSample, Math.Abs(e.MinSample))));
        }
    }
}
