/*
 * Plays one audio source at a time on a background worker thread. Each play method builds a
 * factory that opens its source and passes it to start. start stops the current stream, waits for
 * the worker to go idle and then leaves the factory in pendingSource. threadMain takes the
 * factory, and stream reads 20 ms blocks from it, records them when asked, codes them in
 * buildPacket, raises SendAudioPacket and sleeps to keep real time. The worker and the callers
 * share stopRequested, paused and pendingSource, and wakeUp cuts every wait short so a Stop or
 * Resume takes effect within one slice. The settings go through ToHashtable/FromHashtable and
 * WriteXml/ReadXml, and every value is applied in setValue.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml;

using CommonLibrary;
using CommonLibrary.IO;
using NAudio.Codecs;
using NAudio.Telvotec.AudioIo;
using NAudio.Telvotec.Dsp;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;

namespace AudioStreamerLibrary.AudioIo
{
    /// <summary>
    /// The audio stream engine of the streaming devices. A worker thread reads the selected source
    /// (file, memory, sine wave, microphone or download), turns it into mono 16 bit samples, codes
    /// them as the payload type (linear PCM big endian, a-law or μ-law) and hands packets of
    /// PACKET_MILLISECONDS of audio to SendAudioPacket at the real playback rate. With an RTP
    /// output each packet gets the 12 byte RTP header.
    /// </summary>
    [ComVisible(false)]
    public class AudioStreamProcess : IAudioStreamProcess, IDisposable
    {
        public const string className = "AudioStreamProcess";

        /// <summary>
        /// At 8000 Hz a packet holds 8000 * 20 / 1000 = 160 samples, and at 44100 Hz it holds 882.
        /// </summary>
        private const int PACKET_MILLISECONDS = 20;
        /// <summary>
        /// Fixed RTP header with no CSRC entries, padding or extension, so the payload starts at
        /// byte 12.
        /// </summary>
        private const int RTP_HEADER_LENGTH = 12;
        /// <summary>
        /// Goes in the top two bits of byte 0, so byte 0 is always 0x80.
        /// </summary>
        private const int RTP_VERSION = 2;
        private const int DEFAULT_USER_INTERFACE_UPDATE_RATE = 250;
        private const int DEFAULT_ALERT_TONE_FREQUENCY = 1000;
        private const int DEFAULT_ALERT_TONE_DURATION = 2000;
        /// <summary>
        /// Also the rate of the generated sine and alert tones.
        /// </summary>
        private const int MICROPHONE_SAMPLE_RATE = 8000;

        /// <summary>
        /// Guards thread and pendingSource, and keeps the flag reset in start apart from Stop.
        /// </summary>
        private readonly object sync = new object();
        /// <summary>
        /// An auto-reset event: one Set releases one wait. It ends the idle, pause, delay and
        /// pacing waits early.
        /// </summary>
        private readonly AutoResetEvent wakeUp = new AutoResetEvent(false);
        private Thread thread;
        /// <summary>
        /// Ends the current stream at the next packet boundary. Only start clears it again.
        /// </summary>
        private volatile bool stopRequested;
        private volatile bool stopThreadRequested;
        private volatile bool paused;
        /// <summary>
        /// Handed over once: the worker takes it and sets it back to null under sync.
        /// </summary>
        private Func<ISampleProvider> pendingSource;
        private string lastRecordedPath;
        /// <summary>
        /// Created by the microphone factory on the worker thread and released by stopMicrophone
        /// after each stream.
        /// </summary>
        private WaveInEvent microphone;
        private BufferedWaveProvider microphoneBuffer;

        private AudioStateType audioStreamState;
        private AudioStreamThreadStateType threadState;
        /// <summary>
        /// Increments once per RTP packet and wraps from 65535 to 0 because ushort arithmetic is
        /// unchecked.
        /// </summary>
        private ushort sequenceNumber;
        /// <summary>
        /// Advances by the sample count of each packet, for example 160 for a 20 ms packet at 8
        /// kHz.
        /// </summary>
        private uint timeStamp;
        /// <summary>
        /// Chosen once per instance and kept for all of its streams. Random.Next is never negative,
        /// so the top bit is zero.
        /// </summary>
        private readonly uint synchronizationSource;

        public event PropertyChangedEventHandler PropertyChanged;
        public event SendAudioPacketHandler SendAudioPacket;
        public event AudioStreamProcessErrorHandler AudioStreamProcessError;
        public event EventHandler SendPlayCommand;

        /// <summary>
        /// The instance starts stopped with no worker. The worker is first started by start.
        /// </summary>
        public AudioStreamProcess()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + "::AudioStreamProcess");

            AudioStreamStatistics = new AudioStreamStatisticsType();
            AudioStreamProperties = new AudioStreamPropertiesType();
            AudioFilePath = string.Empty;
            AudioFileType = RtpPayloadType.unknown;
            RecordPath = Path.GetTempPath();
            TextToSpeech = string.Empty;
            EndpointDescription = string.Empty;
            OutputStreamNetworkProtocol = NetworkProtocolType.RTP;
            AudioCompanding = CompandingType.none;
            UserInterfaceUpdateRate = DEFAULT_USER_INTERFACE_UPDATE_RATE;
            audioStreamState = AudioStateType.Stopped;
            threadState = AudioStreamThreadStateType.S_SHUTDOWN;
            synchronizationSource = (uint)new Random().Next();
        }

        #region Properties

        public AudioStreamStatisticsType AudioStreamStatistics { get; private set; }
        public AudioStreamPropertiesType AudioStreamProperties { get; private set; }
        public string AudioFilePath { get; private set; }
        public RtpPayloadType AudioFileType { get; private set; }
        public bool Repeat { get; set; }
        public CompandingType AudioCompanding { get; set; }
        public bool Record { get; set; }
        public string RecordPath { get; set; }
        public bool Listen { get; set; }
        public bool MP3 { get { return false; } }
        public NetworkProtocolType OutputStreamNetworkProtocol { get; set; }
        public string TextToSpeech { get; private set; }
        public int PlaybackDelay { get; set; }
        /// <summary>
        /// True only while stream waits out PlaybackDelay.
        /// </summary>
        public bool WaitingToPlay { get { return threadState == AudioStreamThreadStateType.S_WAIT_TO_PLAY; } }
        /// <summary>
        /// Peak absolute sample of the most recent packet, from 0 to 1. It is replaced on every
        /// packet, not accumulated.
        /// </summary>
        public float AggregateMaxSample { get; private set; }
        public string EndpointDescription { get; set; }

        /// <summary>
        /// Milliseconds between AudioStreamProperties updates while streaming.
        /// </summary>
        public int UserInterfaceUpdateRate { get; set; }

        public AudioStateType AudioStreamState
        {
            get { return audioStreamState; }
            // Does nothing for an unchanged value, so no event is raised. Otherwise it rebuilds
            // the properties with the new state and keeps the name, duration and progress.
            private set
            {
                if (audioStreamState == value)
                {
                    return;
                }
                audioStreamState = value;
                AudioStreamProperties = new AudioStreamPropertiesType(AudioStreamProperties.Name, AudioStreamProperties.Duration, value, AudioStreamProperties.Progress);
                OnPropertyChanged("AudioStreamState");
            }
        }

        public AudioStreamThreadStateType ThreadState
        {
            get { return threadState; }
            // Most changes come from the worker, so PropertyChanged handlers for this property run
            // on that thread.
            private set
            {
                if (threadState == value)
                {
                    return;
                }
                threadState = value;
                OnPropertyChanged("ThreadState");
            }
        }

        #endregion

        #region Thread

        /// <summary>
        /// Does nothing while a live worker exists. The worker is a background thread, so it does
        /// not keep the process alive.
        /// </summary>
        public void StartThread()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + "::StartThread: " + EndpointDescription);

            lock (sync)
            {
                if (thread != null && thread.IsAlive)
                {
                    return;
                }
                stopThreadRequested = false;
                ThreadState = AudioStreamThreadStateType.S_IDLE;
                thread = new Thread(threadMain) { IsBackground = true, Name = className + " " + EndpointDescription };
                thread.Start();
            }
        }

        /// <summary>
        /// Sets both flags so that a running stream ends at its next check and the loop exits. It
        /// then waits up to 2 s and reports shutdown whether or not the worker has ended.
        /// </summary>
        public void StopThread()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + "::StopThread: " + EndpointDescription);

            Thread current;
            lock (sync)
            {
                current = thread;
                thread = null;
                stopThreadRequested = true;
                stopRequested = true;
            }
            wakeUp.Set();
            // The join is skipped when StopThread runs on the worker itself, for example from one
            // of its event handlers, because that thread cannot end while it waits.
            if (current != null && current != Thread.CurrentThread)
            {
                current.Join(2000);
            }
            ThreadState = AudioStreamThreadStateType.S_SHUTDOWN;
            AudioStreamState = AudioStateType.Stopped;
        }

        public void Close()
        {
            StopThread();
        }

        public void Dispose()
        {
            StopThread();
            // Releases a microphone that the worker did not get to release.
            stopMicrophone();
        }

        /// <summary>
        /// Drops the audio not yet sent: the current source is stopped.
        /// </summary>
        public void FlushBuffer()
        {
            // The worker overwrites this state as soon as it sees the stop.
            ThreadState = AudioStreamThreadStateType.S_FLUSH_BUFFERS;
            Stop();
        }

        /// <summary>
        /// Each failure from a factory, a reader or an event handler is reported through
        /// AudioStreamProcessError and the loop goes on. The finally block releases the microphone
        /// and sets Stopped after each stream, whether it ended normally, by Stop or by error.
        /// </summary>
        private void threadMain()
        {
            while (!stopThreadRequested)
            {
                ThreadState = AudioStreamThreadStateType.S_IDLE;
                // Returns at a Set or after 100 ms, so a stop of the thread is seen within that
                // time.
                wakeUp.WaitOne(100);

                Func<ISampleProvider> source;
                lock (sync)
                {
                    source = pendingSource;
                    pendingSource = null;
                }
                // A factory taken after StopThread was requested is dropped unplayed.
                if (source == null || stopThreadRequested)
                {
                    continue;
                }

                try
                {
                    stream(source);
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, className + "::threadMain: " + ex.Message);
                    AudioStreamProcessError?.Invoke(ex);
                }
                finally
                {
                    stopMicrophone();
                    AudioStreamState = AudioStateType.Stopped;
                }
            }
        }

        /// <summary>
        /// Waits out the delay, signals the play, resets the per-stream statistics and then runs
        /// one pass per repetition. A Stop makes it return from any of these steps.
        /// </summary>
        private void stream(Func<ISampleProvider> sourceFactory)
        {
            if (PlaybackDelay > 0)
            {
                ThreadState = AudioStreamThreadStateType.S_WAIT_TO_PLAY;
                // A Stop during the delay drops the stream before SendPlayCommand is raised.
                if (waitOrStop(PlaybackDelay))
                {
                    return;
                }
            }

            ThreadState = AudioStreamThreadStateType.S_STREAM_INIT;
            // Raised once per stream, not once per repetition.
            SendPlayCommand?.Invoke(this, EventArgs.Empty);
            AudioStreamStatistics.ResetCurrentStream();

            do
            {
                // Each pass calls the factory again, so every repetition reads from a newly opened
                // source.
                ISampleProvider source = sourceFactory();
                if (source.WaveFormat.Channels > 1)
                {
                    source = new StereoToMonoSampleProvider(source);
                }
                int sampleRate = source.WaveFormat.SampleRate;
                // The payload type follows the source rate. buildPacket writes it into the RTP
                // header.
                AudioFileType = payloadType(sampleRate);

                // Integer division: at 11025 Hz this gives 220500 / 1000 = 220 samples, not 220.5.
                int samplesPerPacket = sampleRate * PACKET_MILLISECONDS / 1000;
                float[] samples = new float[samplesPerPacket];
                Stopwatch clock = Stopwatch.StartNew();
                long sentMilliseconds = 0;
                // Starting one update period below zero makes the first packet trigger an update:
                // 20 - (-250) = 270, which is at least 250.
                long lastUpdate = -UserInterfaceUpdateRate;

                ThreadState = AudioStreamThreadStateType.S_STREAMING;
                WaveFileWriter recorder = null;
                // Each pass writes a new mono float WAV file named with the local time. The
                // finally block closes it even on a stop or an error.
                if (Record)
                {
                    lastRecordedPath = Path.Combine(RecordPath, "Recorded_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".wav");
                    recorder = new WaveFileWriter(lastRecordedPath, WaveFormat.CreateIeeeFloatWaveFormat(sampleRate, 1));
                }
                try
                {
                int read;
                // Read returns 0 at the end of the source. The last block may be short, so only
                // read samples are coded.
                while ((read = source.Read(samples, 0, samplesPerPacket)) > 0)
                {
                    // The block already read is held while paused. Restarting the clock and the
                    // sent time on each slice makes pacing start fresh after Resume instead of
                    // bursting to catch up.
                    while (paused && !stopRequested)
                    {
                        ThreadState = AudioStreamThreadStateType.S_PAUSED;
                        wakeUp.WaitOne(50);
                        clock = Stopwatch.StartNew();
                        sentMilliseconds = 0;
                    }
                    // A Stop during a pause ends the stream without sending the held block.
                    if (stopRequested)
                    {
                        ThreadState = AudioStreamThreadStateType.S_STOP;
                        return;
                    }
                    ThreadState = AudioStreamThreadStateType.S_STREAMING;

                    if (recorder != null)
                    {
                        recorder.WriteSamples(samples, 0, read);
                    }
                    byte[] packet = buildPacket(samples, read);
                    SendAudioPacket?.Invoke(packet, packet.Length);

                    AudioStreamStatistics.CurrentStreamBytes += packet.Length;
                    AudioStreamStatistics.TotalStreamBytes += packet.Length;
                    AudioStreamStatistics.CurrentStreamFrames++;
                    AudioStreamStatistics.TotalStreamFrames++;

                    // 160 * 1000 / 8000 = 20 ms. At 11025 Hz, 220 samples give 220000 / 11025 = 19
                    // ms after truncation.
                    long packetMilliseconds = (long)read * 1000 / sampleRate;
                    sentMilliseconds += packetMilliseconds;
                    AudioStreamStatistics.CurrentStreamTime += packetMilliseconds / 1000d;
                    AudioStreamStatistics.TotalStreamTime += packetMilliseconds / 1000d;

                    // Progress is sent at most once per UserInterfaceUpdateRate milliseconds of
                    // sent audio.
                    if (sentMilliseconds - lastUpdate >= UserInterfaceUpdateRate)
                    {
                        lastUpdate = sentMilliseconds;
                        AudioStreamProperties = new AudioStreamPropertiesType(AudioStreamProperties.Name, AudioStreamProperties.Duration, AudioStreamState, sentMilliseconds);
                        OnPropertyChanged("AudioStreamProperties");
                    }

                    // Packets leave at the playback rate, so the streamer's buffer does not overrun.
                    long ahead = sentMilliseconds - clock.ElapsedMilliseconds;
                    // Sleeps only when the stream is more than one packet ahead of the clock, and
                    // only down to a one-packet lead. For example, 200 ms sent after 150 ms
                    // elapsed is 50 ms ahead, so it waits 30 ms.
                    if (ahead > PACKET_MILLISECONDS && waitOrStop((int)ahead - PACKET_MILLISECONDS))
                    {
                        ThreadState = AudioStreamThreadStateType.S_STOP;
                        return;
                    }
                }

                }
                finally
                {
                    if (recorder != null)
                    {
                        recorder.Dispose();
                    }
                }

                // Repeat is read after each pass, so a change made mid-stream takes effect at the
                // end of the current pass.
                ThreadState = AudioStreamThreadStateType.S_CHECK_FOR_REPEAT;
            }
            while (Repeat && !stopRequested);

            // threadMain then sets Stopped and returns to S_IDLE.
            ThreadState = AudioStreamThreadStateType.S_WAIT_TO_STOP;
        }

        /// <summary>
        /// Sleeps in slices of 1 to 50 ms and wakes early on wakeUp. It returns true if a stop was
        /// requested. For a wait of zero or less it only reports the current flag.
        /// </summary>
        private bool waitOrStop(int milliseconds)
        {
            Stopwatch waited = Stopwatch.StartNew();
            while (!stopRequested && waited.ElapsedMilliseconds < milliseconds)
            {
                wakeUp.WaitOne(Math.Max(1, Math.Min(50, milliseconds - (int)waited.ElapsedMilliseconds)));
            }
            return stopRequested;
        }

        /// <summary>
        /// For a-law and μ-law, only 8000 Hz selects the plain type and any other rate gets the 24
        /// kHz variant. Linear PCM has types for 8000, 24000 and 44100 Hz; any other rate gets
        /// dynamicNAudio1.
        /// </summary>
        private RtpPayloadType payloadType(int sampleRate)
        {
            switch (AudioCompanding)
            {
                case CompandingType.a_law:
                    return sampleRate == 8000 ? RtpPayloadType.a_law : RtpPayloadType.a_law8bitMono24kHz;
                case CompandingType.μ_law:
                    return sampleRate == 8000 ? RtpPayloadType.μ_law : RtpPayloadType.μ_law8bitMono24kHz;
                default:
                    if (sampleRate == 8000) return RtpPayloadType.PCM16bitBigEndianMono8kHz;
                    if (sampleRate == 24000) return RtpPayloadType.PCM16bitBigEndianMono24kHz;
                    if (sampleRate == 44100) return RtpPayloadType.PCM;
                    return RtpPayloadType.dynamicNAudio1;
            }
        }

        /// <summary>
        /// Size example for 160 samples: RTP with linear PCM is 12 + 160 * 2 = 332 bytes, RTP with
        /// a-law is 12 + 160 = 172 bytes, and linear PCM without RTP is 320 bytes.
        /// </summary>
        private byte[] buildPacket(float[] samples, int count)
        {
            bool rtp = OutputStreamNetworkProtocol == NetworkProtocolType.RTP;
            int bytesPerSample = AudioCompanding == CompandingType.none ? 2 : 1;
            int offset = rtp ? RTP_HEADER_LENGTH : 0;
            byte[] packet = new byte[offset + count * bytesPerSample];

            if (rtp)
            {
                packet[0] = (byte)(RTP_VERSION << 6);
                // The marker bit stays zero. The payload type is the low 7 bits of the enum value.
                packet[1] = (byte)((int)AudioFileType & 0x7F);
                packet[2] = (byte)(sequenceNumber >> 8);
                packet[3] = (byte)sequenceNumber;
                // On a little-endian host HostToNetworkOrder reverses the bytes, so the timestamp
                // and the SSRC are written big-endian. The cast to int keeps all 32 bits.
                byte[] time = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((int)timeStamp));
                Buffer.BlockCopy(time, 0, packet, 4, 4);
                byte[] source = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((int)synchronizationSource));
                Buffer.BlockCopy(source, 0, packet, 8, 4);
                // The sequence number and the timestamp advance only for RTP packets.
                sequenceNumber++;
                timeStamp += (uint)count;
            }

            float maximum = 0;
            for (int index = 0; index < count; index++)
            {
                // The sample is clamped to [-1, 1] and scaled with truncation toward zero: 1.0
                // gives 32767, -1.0 gives -32767 and 0.5 gives 16383.
                float value = Math.Max(-1f, Math.Min(1f, samples[index]));
                maximum = Math.Max(maximum, Math.Abs(value));
                short sample = (short)(value * short.MaxValue);
                switch (AudioCompanding)
                {
                    case CompandingType.a_law:
                        packet[offset + index] = ALawEncoder.LinearToALawSample(sample);
                        break;
                    case CompandingType.μ_law:
                        packet[offset + index] = MuLawEncoder.LinearToMuLawSample(sample);
                        break;
                    default:
                        // Big-endian: 0x1234 is written as 0x12 and then 0x34.
                        packet[offset + 2 * index] = (byte)(sample >> 8);
                        packet[offset + 2 * index + 1] = (byte)sample;
                        break;
                }
            }
            AggregateMaxSample = maximum;
            return packet;
        }

        #endregion

        #region Play Methods

        /// <summary>
        /// A null or empty path throws ArgumentNullException. A path to a file that does not exist
        /// throws FileNotFoundException.
        /// </summary>
        public static void AssertAudioFilePath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException("path");
            }
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("Audio file not found: " + path, path);
            }
        }

        /// <summary>
        /// A paused stream resumes. Otherwise the last file is replayed, and before any file has
        /// been played the empty path makes AssertAudioFilePath throw.
        /// </summary>
        public void Play()
        {
            if (AudioStreamState == AudioStateType.Paused)
            {
                Resume();
                return;
            }
            Play(AudioFilePath);
        }

        public void Play(string audioFilePath)
        {
            AssertAudioFilePath(audioFilePath);
            AudioFilePath = audioFilePath;
            double duration;
            // Opened once here to read the duration and closed again. Errors while opening reach
            // the caller, while errors in later reads go to AudioStreamProcessError.
            using (AudioFileReader reader = openFile(audioFilePath))
            {
                duration = reader.TotalTime.TotalSeconds;
            }
            start(Path.GetFileName(audioFilePath), duration, AudioStateType.Playing_File, () => openFile(audioFilePath));
        }

        public void Play(string audioFilePath, int volumePercentage, bool repeat)
        {
            // Repeat stays set for later plays as well.
            Repeat = repeat;
            Play(audioFilePath);
        }

        /// <summary>
        /// The preset name becomes the stream name, and the preset's Repeat flag replaces the
        /// current one.
        /// </summary>
        public void Play(AudioPresetType preset)
        {
            Repeat = preset.Repeat;
            AssertAudioFilePath(preset.FilePath);
            AudioFilePath = preset.FilePath;
            double duration;
            using (AudioFileReader reader = openFile(preset.FilePath))
            {
                duration = reader.TotalTime.TotalSeconds;
            }
            start(preset.Name, duration, AudioStateType.Playing_Preset, () => openFile(preset.FilePath));
        }

        public void PlayAlertTone()
        {
            PlaySineWave(DEFAULT_ALERT_TONE_FREQUENCY, DEFAULT_ALERT_TONE_DURATION);
        }

        /// <summary>
        /// The duration is in milliseconds. Take limits the tone, so 2000 ms at 8000 Hz gives 16000
        /// samples, which is 100 packets.
        /// </summary>
        public void PlaySineWave(float frequency, int duration)
        {
            start("Sine " + frequency.ToString() + " Hz", duration / 1000d, AudioStateType.Playing_MemoryStream, () =>
            {
                SineWaveProvider32 sine = new SineWaveProvider32 { Frequency = frequency };
                sine.SetWaveFormat(MICROPHONE_SAMPLE_RATE, 1);
                return new OffsetSampleProvider(sine.ToSampleProvider()) { Take = TimeSpan.FromMilliseconds(duration) };
            });
        }

        /// <summary>
        /// The data must be a WAV file. It is parsed once for the duration, and each pass reads the
        /// same array through a new MemoryStream.
        /// </summary>
        public void PlayAudioStream(byte[] audioData, RtpPayloadType rtpPayloadType, string name)
        {
            if (audioData == null)
            {
                throw new ArgumentNullException("audioData");
            }
            double duration;
            using (WaveFileReader reader = new WaveFileReader(new MemoryStream(audioData)))
            {
                duration = reader.TotalTime.TotalSeconds;
            }
            start(name, duration, AudioStateType.Playing_MemoryStream, () => new WaveFileReader(new MemoryStream(audioData)).ToSampleProvider());
        }

        /// <summary>
        /// The download runs on the calling thread and blocks until the whole body has arrived. The
        /// body is then played as WAV data.
        /// </summary>
        public void PlayNetworkDownload(string url, RtpPayloadType rtpPayloadType)
        {
            byte[] data;
            using (WebClient client = new WebClient())
            {
                data = client.DownloadData(url);
            }
            PlayAudioStream(data, rtpPayloadType, url);
        }

        /// <summary>
        /// The reader is opened on the worker, so a stream that cannot be opened is reported
        /// through AudioStreamProcessError, not thrown.
        /// </summary>
        public void PlayNetworkStream(string url)
        {
            start(url, 0, AudioStateType.Playing_NetworkStream, () => new MediaFoundationReader(url).ToSampleProvider());
        }

        /// <summary>
        /// A repeatCount below 1 is treated as 1. The precursor comes before the first message, and
        /// before every repetition when repeatPrecursorSound is set. With 3 repeats and no
        /// precursor repeat, the order is P, V, V, V.
        /// </summary>
        public void PlayIpawsAudio(byte[] voiceMessage, string voiceMessageMimeType, int repeatCount, byte[] precursorSound, string precursorSoundMimeType, bool repeatPrecursorSound)
        {
            start("IPAWS", 0, AudioStateType.Playing_MemoryStream, () =>
            {
                System.Collections.Generic.List<ISampleProvider> parts = new System.Collections.Generic.List<ISampleProvider>();
                for (int count = 0; count < Math.Max(1, repeatCount); count++)
                {
                    if (precursorSound != null && (count == 0 || repeatPrecursorSound))
                    {
                        parts.Add(new WaveFileReader(new MemoryStream(precursorSound)).ToSampleProvider());
                    }
                    parts.Add(new WaveFileReader(new MemoryStream(voiceMessage)).ToSampleProvider());
                }
                return new ConcatenatingSampleProvider(parts);
            });
        }

        /// <summary>
        /// Plays the generated alert tone.
        /// </summary>
        public void PlayEmbeddedResource()
        {
            PlayAlertTone();
        }

        /// <summary>
        /// Before anything has been recorded the path is null, so AssertAudioFilePath throws
        /// ArgumentNullException.
        /// </summary>
        public void PlayLastRecorded()
        {
            Play(lastRecordedPath);
        }

        /// <summary>
        /// The device opens on the worker when the stream begins, using the acquired device's rate
        /// or 8000 Hz. With ReadFully, reads return silence when no data is buffered, so this
        /// stream ends only through Stop.
        /// </summary>
        public void PlayMicrophone()
        {
            start("Microphone", 0, AudioStateType.Mic_On, () =>
            {
                MicrophoneProperties acquired = MicrophoneDeviceManager.Instance.MicrophoneAcquired;
                int sampleRate = acquired == null ? MICROPHONE_SAMPLE_RATE : (int)acquired.SampleRate;
                microphone = new WaveInEvent { WaveFormat = new WaveFormat(sampleRate, 16, 1), BufferMilliseconds = PACKET_MILLISECONDS };
                if (acquired != null)
                {
                    microphone.DeviceNumber = acquired.DeviceNumber;
                }
                microphoneBuffer = new BufferedWaveProvider(microphone.WaveFormat) { ReadFully = true, DiscardOnBufferOverflow = true };
                // Runs on the capture thread. DiscardOnBufferOverflow drops data that does not fit
                // instead of throwing.
                microphone.DataAvailable += (sender, e) => microphoneBuffer.AddSamples(e.Buffer, 0, e.BytesRecorded);
                microphone.StartRecording();
                return microphoneBuffer.ToSampleProvider();
            });
        }

        /// <summary>
        /// Synthesis runs on the calling thread. If no audio is produced, the error is reported and
        /// the current stream keeps playing.
        /// </summary>
        public void PlayTextToSpeech(string textToSpeech)
        {
            TextToSpeech = textToSpeech;
            AudioInputTextToSpeechStream speech = new AudioInputTextToSpeechStream { TextToSpeech = textToSpeech };
            speech.LoadOptionSettings();
            speech.Open();
            if (speech.InputStream == null)
            {
                AudioStreamProcessError?.Invoke(new InvalidOperationException("Text to speech was not spoken: " + textToSpeech));
                return;
            }
            // The spoken text in the stream's encoding, as 16 bit samples.
            byte[] audio = ((MemoryStream)speech.InputStream).ToArray();
            speech.Close();
            if (speech.EncodingFormat != System.Speech.AudioFormat.EncodingFormat.Pcm)
            {
                // Each a-law or μ-law byte expands to one 16 bit sample stored low byte first, so
                // the buffer doubles in length to match the 16 bit PCM format below.
                byte[] coded = audio;
                audio = new byte[coded.Length * 2];
                for (int index = 0; index < coded.Length; index++)
                {
                    short sample = speech.EncodingFormat == System.Speech.AudioFormat.EncodingFormat.ALaw ? ALawDecoder.ALawToLinearSample(coded[index]) : MuLawDecoder.MuLawToLinearSample(coded[index]);
                    audio[2 * index] = (byte)sample;
                    audio[2 * index + 1] = (byte)(sample >> 8);
                }
            }
            WaveFormat format = new WaveFormat((int)speech.SampleRate, 16, speech.ChannelCount);
            start("Text to speech", speech.TotalSeconds, AudioStateType.Playing_TextToSpeech, () => new RawSourceWaveStream(new MemoryStream(audio), format).ToSampleProvider());
        }

        /// <summary>
        /// Ignored while stopped. The worker holds at its next packet boundary.
        /// </summary>
        public void Pause()
        {
            if (AudioStreamState == AudioStateType.Stopped)
            {
                return;
            }
            paused = true;
            AudioStreamState = AudioStateType.Paused;
        }

        public void Resume()
        {
            if (!paused)
            {
                return;
            }
            paused = false;
            AudioStreamState = AudioStreamProperties.Name == "Microphone" ? AudioStateType.Mic_On : AudioStateType.Playing_File;
            // Lets the pause loop see the cleared flag without waiting out its 50 ms slice.
            wakeUp.Set();
        }

        /// <summary>
        /// Returns without waiting for the worker. Clearing pendingSource drops a source that was
        /// queued but not yet taken, and clearing paused releases the pause loop.
        /// </summary>
        public void Stop()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + "::Stop: " + EndpointDescription);

            lock (sync)
            {
                pendingSource = null;
                stopRequested = true;
            }
            paused = false;
            wakeUp.Set();
        }

        private void start(string name, double duration, AudioStateType state, Func<ISampleProvider> source)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + "::start: " + name);

            // Polls every 5 ms with no timeout until the old stream has returned to idle.
            Stop();
            while (thread != null && ThreadState != AudioStreamThreadStateType.S_IDLE && ThreadState != AudioStreamThreadStateType.S_SHUTDOWN)
            {
                Thread.Sleep(5);
            }
            StartThread();

            lock (sync)
            {
                // The flag is cleared only after the worker is idle, so the old stream has already
                // seen the stop.
                stopRequested = false;
                paused = false;
                AudioStreamProperties = new AudioStreamPropertiesType(name, duration, state, 0);
            }
            AudioStreamState = state;
            OnPropertyChanged("AudioStreamProperties");
            // The stream thread gets the source only now: the Stopped it sets at the end of a
            // short source must not come before this state.
            lock (sync)
            {
                pendingSource = source;
            }
            wakeUp.Set();
        }

        private static AudioFileReader openFile(string path)
        {
            return new AudioFileReader(path);
        }

        /// <summary>
        /// The field is taken and cleared first, so a second call does nothing.
        /// </summary>
        private void stopMicrophone()
        {
            WaveInEvent current = microphone;
            microphone = null;
            if (current != null)
            {
                current.StopRecording();
                current.Dispose();
            }
        }

        #endregion

        #region Settings and Serialization

        public void LoadOptionSettings()
        {
            // Resets only the update rate.
            UserInterfaceUpdateRate = DEFAULT_USER_INTERFACE_UPDATE_RATE;
        }

        public void SaveOptionSettings()
        {
        }

        /// <summary>
        /// Holds six entries. The companding is stored as its enum name so that setValue can parse
        /// it back.
        /// </summary>
        public Hashtable ToHashtable()
        {
            Hashtable hashtable = new Hashtable();
            hashtable.Add("Repeat", Repeat);
            hashtable.Add("AudioCompanding", AudioCompanding.ToString());
            hashtable.Add("Record", Record);
            hashtable.Add("RecordPath", RecordPath);
            hashtable.Add("Listen", Listen);
            hashtable.Add("PlaybackDelay", PlaybackDelay);
            return hashtable;
        }

        public void FromHashtable(Hashtable hashtable)
        {
            // Values are converted with the invariant culture, so booleans become True or False,
            // which bool.Parse accepts.
            foreach (DictionaryEntry entry in hashtable)
            {
                setValue((string)entry.Key, Convert.ToString(entry.Value, System.Globalization.CultureInfo.InvariantCulture));
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            // Hashtable order is not fixed, so the order of the elements can vary.
            foreach (DictionaryEntry entry in ToHashtable())
            {
                writer.WriteElementString((string)entry.Key, Convert.ToString(entry.Value, System.Globalization.CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Reads the elements WriteXml wrote, up to the end of the enclosing element.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            int depth = reader.Depth;
            while (reader.Read() && reader.Depth > depth)
            {
                // Empty elements and unknown names are skipped.
                if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
                {
                    string name = reader.Name;
                    setValue(name, reader.ReadElementContentAsString());
                }
            }
        }

        /// <summary>
        /// Unknown names are ignored. Text that does not parse makes bool.Parse, int.Parse or
        /// Enum.Parse throw, and Enum.Parse matches case exactly.
        /// </summary>
        private void setValue(string name, string value)
        {
            switch (name)
            {
                case "Repeat": Repeat = bool.Parse(value); break;
                case "AudioCompanding": AudioCompanding = (CompandingType)Enum.Parse(typeof(CompandingType), value); break;
                case "Record": Record = bool.Parse(value); break;
                case "RecordPath": RecordPath = value; break;
                case "Listen": Listen = bool.Parse(value); break;
                case "PlaybackDelay": PlaybackDelay = int.Parse(value); break;
            }
        }

        #endregion

        protected void OnPropertyChanged(string propertyName)
        {
            // Raised on whichever thread changed the property, including the worker.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
