using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using CommonLibrary;
using NAudio.Telvotec.AudioIo;

namespace NAudio.Telvotec.Dsp
{
    /// <summary>
    /// Base of the DTMF detectors: while active it has the audio input recorded at SampleRate and
    /// receives its spectra (OnFftCalculated) and level maxima (OnMaximumCalculated), and knows
    /// for each DtmfKeys key the FFT bins of its row (X) and column (Y) tone. A key must sound for
    /// OnTime and the line be quiet for OffTime (ms) between keys; Amplitude is the detection
    /// threshold in dB.
    /// </summary>
    [ComVisible(false)]
    public abstract class DtmfBase : INotifyPropertyChanged, IDisposable
    {
        private const string className = "DtmfBase";

        public const int DEFAULT_FFT_LENGTH = 256;
        public const int DEFAULT_ON_TIME = 40;
        public const int DEFAULT_OFF_TIME = 40;

        private SampleRatesSupportedType sampleRate;

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<FftEventArgs> FftCalculated;
        public event EventHandler<MaxSampleEventArgs> MaximumCalculated;

        protected DtmfBase()
        {
            EventHandlerAudioDeviceManagerPropertyChanged = new PropertyChangedEventHandler(AudioDeviceManager_PropertyChanged);
            DtmfFftIndexes = new List<Point>();
            OnTime = DEFAULT_ON_TIME;
            OffTime = DEFAULT_OFF_TIME;
        }

        protected abstract IAudioDeviceManager AudioDeviceManager { get; }

        protected PropertyChangedEventHandler EventHandlerAudioDeviceManagerPropertyChanged { get; private set; }

        public bool IsActive { get; private set; }

        public int Amplitude { get; set; }

        public int OnTime { get; set; }

        public int OffTime { get; set; }

        /// <summary>
        /// The rate the input is analysed at; setting it places the keys' tones in the FFT bins.
        /// </summary>
        public SampleRatesSupportedType SampleRate
        {
            get { return sampleRate; }
            set
            {
                sampleRate = value;
                // Row and column tone of each key: the bin just above the tone, the detector also
                // reading the one below.
                DtmfFftIndexes.Clear();
                foreach (DtmfKeys key in Enum.GetValues(typeof(DtmfKeys)))
                {
                    DtmfFftIndexes.Add(new Point(toBin(DtmfGenerator.rowFrequencies[(int)key / 4]), toBin(DtmfGenerator.columnFrequencies[(int)key % 4])));
                }
            }
        }

        protected List<Point> DtmfFftIndexes { get; private set; }

        public virtual void Dispose()
        {
            Stop();
        }

        protected virtual void Start()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::Start");
            IsActive = true;
            AudioInputDeviceManager audioInput = AudioDeviceManager as AudioInputDeviceManager;
            if (audioInput != null)
            {
                audioInput.SampleRate = SampleRate;
                audioInput.FftLength = DEFAULT_FFT_LENGTH;
                audioInput.FftCalculated += audioInput_FftCalculated;
                audioInput.MaximumCalculated += audioInput_MaximumCalculated;
                audioInput.StartRecording();
            }
        }

        protected virtual void Stop()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::Stop");
            AudioInputDeviceManager audioInput = AudioDeviceManager as AudioInputDeviceManager;
            if (audioInput != null)
            {
                audioInput.FftCalculated -= audioInput_FftCalculated;
                audioInput.MaximumCalculated -= audioInput_MaximumCalculated;
                audioInput.StopRecording();
            }
            IsActive = false;
        }

        protected abstract void UpdateWaveFormat();

        protected virtual void AudioDeviceManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::AudioDeviceManager_PropertyChanged: " + (e == null ? string.Empty : e.PropertyName));
        }

        protected virtual void OnFftCalculated(FftEventArgs e)
        {
            EventHandler<FftEventArgs> handler = FftCalculated;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnMaximumCalculated(MaxSampleEventArgs e)
        {
            EventHandler<MaxSampleEventArgs> handler = MaximumCalculated;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private int toBin(double frequency)
        {
            return (int)Math.Ceiling(frequency * DEFAULT_FFT_LENGTH / (int)sampleRate);
        }

        private void audioInput_FftCalculated(object sender, FftEventArgs e)
        {
            OnFftCalculated(e);
        }

        private void audioInput_MaximumCalculated(object sender, MaxSampleEventArgs e)
        {
            OnMaximumCalculated(e);
        }
    }
}
