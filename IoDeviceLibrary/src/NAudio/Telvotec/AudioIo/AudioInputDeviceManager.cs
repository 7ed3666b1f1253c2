/*
 * Keeps one shared instance that records the acquired sound card input through NAudio's WaveIn and
 * analyses what it records. StartRecording builds a WaveIn for the acquired device and hooks its
 * events. Each recorded buffer then reaches waveIn_DataAvailable, which forwards it and feeds
 * every sample both to a SampleAggregatorType and to fftBuffer; each time fftLength samples are
 * collected, it runs a forward FFT and raises FftCalculated. waveIn doubles as the recording flag,
 * while fftBuffer and fftPosition carry a part-filled spectrum from one buffer to the next.
 * Acquiring another device stops the recording and restarts it on the new one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using CommonLibrary;
using NAudio.Dsp;
using NAudio.Mixer;
using NAudio.Telvotec.Dsp;
using NAudio.Wave;

namespace NAudio.Telvotec.AudioIo
{
    /// <summary>
    /// The sound card inputs of this computer, the one acquired and its recording: the recorded
    /// buffers are handed on as DataAvailable and analysed into the level meters' maximum
    /// (MaximumCalculated, every tenth of a second) and FftLength-sample spectra (FftCalculated).
    /// </summary>
    [ComVisible(false)]
    public sealed class AudioInputDeviceManager : AudioDeviceManagerBase
    {
        private const string className = "AudioInputDeviceManager";

        /// <summary>
        /// 256 samples per spectrum give an FFT with m = 8; at 8000 Hz that is one spectrum every
        /// 32 ms.
        /// </summary>
        private const int DEFAULT_FFT_LENGTH = 256;

        private static readonly object instanceLock = new object();
        private static AudioInputDeviceManager instance;

        private int fftLength;
        /// <summary>
        /// Non-null exactly while recording; StopRecording puts it back to null.
        /// </summary>
        private WaveIn waveIn;
        /// <summary>
        /// Made on the first buffer and kept across recordings, so its MaximumCalculated handler is
        /// hooked only once.
        /// </summary>
        private SampleAggregatorType sampleAggregator;
        /// <summary>
        /// Holds the spectrum being filled, possibly across several buffers, and fftPosition is its
        /// next free slot; null means a fresh array is made on the next data.
        /// </summary>
        private Complex[] fftBuffer;
        private int fftPosition;

        public event EventHandler<WaveInEventArgs> DataAvailable;
        public event EventHandler<StoppedEventArgs> RecordingStopped;
        public event EventHandler<MaxSampleEventArgs> MaximumCalculated;
        public event EventHandler<FftEventArgs> FftCalculated;

        private AudioInputDeviceManager()
            : base(className)
        {
            fftLength = DEFAULT_FFT_LENGTH;
        }

        public static AudioInputDeviceManager Instance
        {
            get
            {
                // Locked so that two threads asking first at the same time can't make two
                // instances.
                lock (instanceLock)
                {
                    if (instance == null)
                    {
                        instance = new AudioInputDeviceManager();
                    }
                    return instance;
                }
            }
        }

        /// <summary>
        /// Samples per spectrum, a power of two.
        /// </summary>
        public int FftLength
        {
            get { return fftLength; }
            set
            {
                if (fftLength != value)
                {
                    fftLength = value;
                    // Dropping the buffer makes the next data allocate one of the new length and
                    // restart at slot 0, discarding samples already collected for the old length.
                    fftBuffer = null;
                    OnPropertyChanged("FftLength");
                }
            }
        }

        public bool IsRecording
        {
            get { return waveIn != null; }
        }

        /// <summary>
        /// A recording goes on from the newly acquired input.
        /// </summary>
        protected override void OnAcquire(IAudioDeviceProperties audioDevice)
        {
            // WaveIn takes its device number when built, so switching means stopping, taking the
            // new device and building again. If the new device is null, StartRecording does
            // nothing and the recording ends.
            bool recording = IsRecording;
            StopRecording();
            base.OnAcquire(audioDevice);
            if (recording)
            {
                StartRecording();
            }
        }

        /// <summary>
        /// Records the acquired input at SampleRate as it is then, 16 bits mono. Without an
        /// acquired input, or when the sound card refuses it, nothing is recorded (traced).
        /// </summary>
        public void StartRecording()
        {
            if (waveIn != null || AudioDeviceAcquired == null)
            {
                return;
            }
            // Keeps a part-filled spectrum from an earlier recording out of this one.
            fftBuffer = null;
            // Buffers arrive through a driver callback rather than a window's message loop, so
            // handlers of these events that touch UI must marshal themselves.
            waveIn = new WaveIn(WaveCallbackInfo.FunctionCallback());
            waveIn.DeviceNumber = AudioDeviceAcquired.DeviceNumber;
            // Mono 16-bit means two bytes per sample, which waveIn_DataAvailable relies on.
            // SampleRate is read once here, so a later change takes effect only on the next start.
            waveIn.WaveFormat = new WaveFormat((int)SampleRate, 16, 1);
            waveIn.DataAvailable += waveIn_DataAvailable;
            waveIn.RecordingStopped += waveIn_RecordingStopped;
            try
            {
                waveIn.StartRecording();
            }
            catch (MmException ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, className + "::StartRecording: " + ex.Message);
                // Clearing waveIn keeps IsRecording false, so a later start can try again.
                StopRecording();
            }
        }

        public void StopRecording()
        {
            if (waveIn != null)
            {
                // Unhooked before Dispose, so a RecordingStopped raised while disposing isn't
                // forwarded.
                waveIn.DataAvailable -= waveIn_DataAvailable;
                waveIn.RecordingStopped -= waveIn_RecordingStopped;
                waveIn.Dispose();
                waveIn = null;
            }
        }

        /// <summary>
        /// The recording volume control of the acquired input's mixer source line named
        /// xpAudioInput (a Windows XP sound card's input lines), the input's own when the name is
        /// empty or no line has it; null without an acquired input.
        /// </summary>
        public UnsignedMixerControl GetVolumeControl(string xpAudioInput)
        {
            if (AudioDeviceAcquired == null)
            {
                return null;
            }
            MixerLine mixerLine = new MixerLine((IntPtr)AudioDeviceAcquired.DeviceNumber, 0, MixerFlags.WaveIn);
            IEnumerable<MixerControl> controls = mixerLine.Controls;
            if (!string.IsNullOrEmpty(xpAudioInput))
            {
                // There is no break: if several source lines share the name, the last one's
                // controls are used; if none does, the input's own controls stay.
                foreach (MixerLine source in mixerLine.Sources)
                {
                    if (source.Name == xpAudioInput)
                    {
                        controls = source.Controls;
                    }
                }
            }
            foreach (MixerControl control in controls)
            {
                if (control.ControlType == MixerControlType.Volume)
                {
                    // Returns the first volume control; as gives null when it isn't an
                    // UnsignedMixerControl.
                    return control as UnsignedMixerControl;
                }
            }
            return null;
        }

        public override void Dispose()
        {
            StopRecording();
        }

        protected override List<IAudioDeviceProperties> ReadAudioDeviceList()
        {
            List<IAudioDeviceProperties> list = new List<IAudioDeviceProperties>();
            // The loop index is passed as the device number, so a device's place in the list is
            // the number it was read with.
            for (int device = 0; device < WaveIn.DeviceCount; device++)
            {
                list.Add(new AudioInputProperties(device, WaveIn.GetCapabilities(device)));
            }
            return list;
        }

        /// <summary>
        /// These three properties route the base's load and save to DataManager's input entries.
        /// </summary>
        protected override string SettingAudioDevice
        {
            get { return NAudio.DataManager.Instance.SettingAudioInputDevice; }
            set { NAudio.DataManager.Instance.SettingAudioInputDevice = value; }
        }

        protected override string SettingCompressionType
        {
            get { return NAudio.DataManager.Instance.SettingAudioInputCompressionType; }
            set { NAudio.DataManager.Instance.SettingAudioInputCompressionType = value; }
        }

        protected override int SettingSampleRate
        {
            get { return NAudio.DataManager.Instance.SettingAudioInputSampleRate; }
            set { NAudio.DataManager.Instance.SettingAudioInputSampleRate = value; }
        }

        private void waveIn_DataAvailable(object sender, WaveInEventArgs e)
        {
            // Copied to a local so that an unsubscribe between the check and the call can't make
            // it null.
            EventHandler<WaveInEventArgs> handler = DataAvailable;
            if (handler != null)
            {
                handler(this, e);
            }
            if (sampleAggregator == null)
            {
                sampleAggregator = new SampleAggregatorType();
                sampleAggregator.MaximumCalculated += sampleAggregator_MaximumCalculated;
            }
            // Set on every buffer so it follows SampleRate: 8000 gives one maximum per 800
            // samples.
            sampleAggregator.NotificationCount = (int)SampleRate / 10;
            if (fftBuffer == null)
            {
                fftBuffer = new Complex[fftLength];
                fftPosition = 0;
            }
            // Steps through whole 16-bit samples only: 7 bytes give samples at 0, 2 and 4, and the
            // odd last byte is ignored.
            for (int index = 0; index + 1 < e.BytesRecorded; index += 2)
            {
                // Scaled into -1.0 up to just under 1.0: -32768 gives -1.0 and 16384 gives 0.5.
                float sample = BitConverter.ToInt16(e.Buffer, index) / 32768f;
                sampleAggregator.Add(sample);
                // The Hamming weight depends on the slot within the spectrum, tapering both ends
                // of each block of fftLength samples.
                fftBuffer[fftPosition].X = (float)(sample * FastFourierTransform.HammingWindow(fftPosition, fftLength));
                fftBuffer[fftPosition].Y = 0;
                fftPosition++;
                if (fftPosition >= fftLength)
                {
                    fftPosition = 0;
                    // true selects the forward transform, done in place; (int)Math.Log(256, 2) is
                    // 8.
                    FastFourierTransform.FFT(true, (int)Math.Log(fftLength, 2.0), fftBuffer);
                    EventHandler<FftEventArgs> fftHandler = FftCalculated;
                    if (fftHandler != null)
                    {
                        fftHandler(this, new FftEventArgs(fftBuffer));
                    }
                    // A new array rather than a cleared one, so subscribers can keep the array
                    // they were given without later samples overwriting it.
                    fftBuffer = new Complex[fftLength];
                }
            }
        }

        private void waveIn_RecordingStopped(object sender, StoppedEventArgs e)
        {
            // Forwards the WaveIn's stops with this manager as the sender.
            EventHandler<StoppedEventArgs> handler = RecordingStopped;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void sampleAggregator_MaximumCalculated(object sender, MaxSampleEventArgs e)
        {
            EventHandler<MaxSampleEventArgs> handler = MaximumCalculated;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
