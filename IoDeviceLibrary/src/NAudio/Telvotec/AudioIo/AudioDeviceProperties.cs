/*
 * Two property holders describe one audio output device and one audio input device, both built on
 * AudioDeviceProperties, whose DeviceNumber, ProductName and OnPropertyChanged members they use.
 * Each class stores the NAudio capabilities struct for its device and raises a change notification
 * when that struct is assigned. The parameterless constructors set default values, and the device
 * constructors store the device number and capabilities and then copy ProductName out of the
 * capabilities. The output class also holds a latency value, which starts at a fixed default.
 */
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Windows;

using CommonLibrary;
using NAudio.Wave;

namespace NAudio.Telvotec.AudioIo
{
    [ComVisible(false)]
    public class AudioOutputProperties : AudioDeviceProperties
    {
        private const string className = /* no namespace */ "AudioOutputProperties";

        /// <summary>
        /// Starting value for DesiredLatency, assigned by both output constructors.
        /// </summary>
        private const int DEFAULT_WAVE_OUT_DESIRED_LATENCY = 100;

        private int desiredLatency;
        private WaveOutCapabilities waveOutCapabilities;

        public int DesiredLatency
        {
            get { return this.desiredLatency; }
            set
            {
                // Assigning the value already held raises no notification, but the constructors'
                // first assignment of 100 to a fresh field of 0 does raise one.
                if (this.desiredLatency != value)
                {
                    this.desiredLatency = value;
                    this.OnPropertyChanged("DesiredLatency");
                }
            }
        }

        public WaveOutCapabilities WaveOutCapabilities
        {
            get { return this.waveOutCapabilities; }
            // Unlike DesiredLatency, this setter raises the notification on every assignment, even
            // when the value is unchanged.
            private set
            {
                this.waveOutCapabilities = value;
                this.OnPropertyChanged("WaveOutCapabilities");
            }
        }

        public AudioOutputProperties()
        {
            string scope = "::AudioOutputProperties()";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + scope);

            this.DesiredLatency = AudioOutputProperties.DEFAULT_WAVE_OUT_DESIRED_LATENCY;
            // The default capabilities struct gives no device details, so this constructor leaves
            // ProductName unset.
            this.WaveOutCapabilities = new WaveOutCapabilities();
        }

        public AudioOutputProperties(int deviceNumber, WaveOutCapabilities capabilities)
        {
            string scope = "::AudioOutputProperties(int, WaveOutCapabilities, int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + scope);

            this.DesiredLatency = AudioOutputProperties.DEFAULT_WAVE_OUT_DESIRED_LATENCY;

            this.DeviceNumber = deviceNumber;
            this.WaveOutCapabilities = capabilities;
            // ProductName is read back from the stored capabilities, so it always matches what
            // WaveOutCapabilities returns.
            this.ProductName = this.WaveOutCapabilities.ProductName;
        }
    }

    [ComVisible(false)]
    public class AudioInputProperties : AudioDeviceProperties
    {
        private const string className = /* no namespace */ "AudioInputProperties";

        private WaveInCapabilities waveInCapabilities;

        public WaveInCapabilities WaveInCapabilities
        {
            get { return this.waveInCapabilities; }
            private set
            {
                this.waveInCapabilities = value;
                this.OnPropertyChanged("WaveInCapabilities");
            }
        }

        public AudioInputProperties()
        {
            string scope = "::AudioInputProperties()";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + scope);
            
            // As on the output side, ProductName stays unset when the capabilities are default.
            this.WaveInCapabilities = new WaveInCapabilities();
        }

        public AudioInputProperties(int deviceNumber, WaveInCapabilities waveInCapabilities)
        {
            string scope = "::AudioInputProperties(int, WaveInCapabilities)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + scope);

            this.DeviceNumber = deviceNumber;
            this.WaveInCapabilities = waveInCapabilities;
            // The name is taken from the capabilities just stored, so the two values stay in step.
            this.ProductName = this.WaveInCapabilities.ProductName;
        }
    }
}
