/*
 * Playback contract on top of the common audio player. It adds read-only stream properties and an
 * aggregate maximum sample. Its overloads start playback from files, presets, the microphone, an
 * alert tone, text-to-speech, raw byte buffers tagged with an RTP payload type, network URLs,
 * IPAWS messages, an embedded resource or a generated sine wave, and it also provides Pause and
 * Resume.
 */
using System.Runtime.InteropServices;
using CommonLibrary.IO;
using NAudio.Telvotec.AudioIo;
using NAudio.Telvotec.Devices;

namespace AudioStreamerLibrary.AudioIo
{
    [ComVisible(false)]
    public interface IAudioStreamPlayer : IAudioPlayer
    {
        AudioStreamPropertiesType AudioStreamProperties { get; }
        float AggregateMaxSample { get; }

        #region Play Methods

        void Play(string audioFilePath);
        /// <summary>
        /// Overload that also takes a volume percentage and a repeat flag, unlike the path-only
        /// form.
        /// </summary>
        void Play(string audioFilePath, int volumePercentage, bool repeat);
        void Play(AudioPresetType preset);
        void PlayMicrophone();
        void PlayAlertTone();
        void PlayTextToSpeech(string textToSpeech);
        /// <summary>
        /// The RTP payload type identifies the encoding of audioData, and name labels the stream.
        /// </summary>
        void PlayAudioStream(byte[] audioData, RtpPayloadType rtpPayloadType, string name);
        void PlayNetworkStream(string url);
        void PlayNetworkDownload(string url, RtpPayloadType rtpPayloadType);

        /// <summary>
        /// Plays back the Voice Message followed by the Repeat Count of the Precursor Sound.
        /// </summary>
        /// <param name="voiceMessage"></param>
        /// <param name="voiceMessageMimeType"></param>
        /// <param name="repeatCount"></param>
        /// <param name="precursorSound"></param>
        /// <param name="precursorSoundMimeType"></param>
        /// <param name="repeatPrecursorSound"></param>
        void PlayIpawsAudio(byte[] voiceMessage, string voiceMessageMimeType, int repeatCount, byte[] precursorSound, string precursorSoundMimeType, bool repeatPrecursorSound);
        void PlayEmbeddedResource();
        void PlaySineWave(float frequency, int duration);

        #endregion

        #region Other Methods
        void Pause();
        void Resume();

        #endregion
    }
}
