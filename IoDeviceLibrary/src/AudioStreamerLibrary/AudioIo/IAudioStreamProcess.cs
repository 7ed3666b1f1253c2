/*
 * Defines the high-level audio state, the states of the playback thread, delegates for errors and
 * outgoing packets, and a stream process contract. That contract extends the stream player with
 * statistics, source details, repeat, companding, recording, listening, playback delay and a
 * parameterless Play.
 */
using System.Runtime.InteropServices;
using CommonLibrary.IO;
using NAudio.Telvotec.AudioIo;

namespace AudioStreamerLibrary.AudioIo
{
    [ComVisible(false)]
    public enum AudioStateType
    {
        /// <summary>
        /// Apart from Stopped and Paused, each value names the kind of source that is currently
        /// active.
        /// </summary>
        Stopped,
        Paused,
        Playing_TextToSpeech,
        Playing_File,
        Playing_MemoryStream,
        Playing_Preset,
        Mic_On,
        Playing_Multicast,
        Playing_Remote_File,
        Playing_NetworkStream
    }

    [ComVisible(false)]
    public enum AudioStreamThreadStateType
    {
        S_IDLE,
        S_WAIT_TO_PLAY,
        S_STREAM_INIT,
        S_STREAMING,
        S_STREAM_WAIT,
        S_PAUSED,
        S_CHECK_FOR_REPEAT,
        S_IMMEDIATE_WAIT_TO_STOP, // audio is playing and transition to stop is imminent
        S_WAIT_TO_STOP,
        S_STOP,
        S_FLUSH_BUFFERS,
        S_CLOSE,
        S_SHUTDOWN
    }

    /// <summary>
    /// Signature for reporting an exception raised during stream processing.
    /// </summary>
    [ComVisible(false)]
    public delegate void AudioStreamProcessErrorHandler(System.Exception e);

    /// <summary>
    /// Carries the buffer together with a separate count of the bytes to send from it.
    /// </summary>
    [ComVisible(false)]
    public delegate void SendAudioPacketHandler(byte[] dataToSend, int dataLength);

    [ComVisible(false)]
    public interface IAudioStreamProcess : IAudioStreamPlayer
    {
        AudioStreamStatisticsType AudioStreamStatistics { get; }
        string AudioFilePath { get; }
        RtpPayloadType AudioFileType { get; }
        AudioStateType AudioStreamState { get; }
        AudioStreamThreadStateType ThreadState { get; }
        bool Repeat { get; set; }
        CompandingType AudioCompanding { get; set; }
        bool Record { get; set; }
        string RecordPath { get; set; }
        bool Listen { get; set; }
        /// <summary>
        /// Read-only, unlike Record and Listen, so callers cannot select MP3 through this contract.
        /// </summary>
        bool MP3 { get; }
        NetworkProtocolType OutputStreamNetworkProtocol { get; }
        string TextToSpeech { get; }
        int PlaybackDelay { get; set; }
        bool WaitingToPlay { get; }

        #region Play Methods

        /// <summary>
        /// Plays most recently accessed audio source (file or stream). 
        /// </summary>
        void Play();

        #endregion
    }
}
