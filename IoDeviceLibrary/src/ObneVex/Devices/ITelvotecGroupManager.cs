/*
 * Declares group commands over many devices on top of the discrete I/O contract: audio playback,
 * digital output and relay settings, and pan-tilt motion. Audio calls pick devices by a list of
 * integer indices and output and relay calls by a list of string UIDs, while most motion calls
 * come in pairs that offer both. Playback calls carry a setVolume flag next to volumePercentage
 * and, where repeat applies, a setRepeat flag next to repeat.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using IoDeviceLibrary.Devices;

using ObneVex.Devices;
using NAudio.Telvotec.AudioIo;
using PanTiltLibrary.Protocol.Telvotec;

namespace ObneVex.Devices
{
    /// <summary>
    /// Not used in TelvotecDevice
    /// </summary>
    [ComVisible(false)]
    public interface ITelvotecGroupManager : IDiscreteIoDevice, INotifyPropertyChanged
    {
        void PlaybackInitiating(bool unMute);

        void Play(List<int> deviceIndices, string fileName, bool setVolume, int volumePercentage, bool setRepeat, bool repeat);
        void PlayMicrophone(List<int> deviceIndices, bool setVolume, int volumePercentage);
        void PlayAlertTone(List<int> deviceIndices, bool setVolume, int volumePercentage);
        void PlayTextToSpeech(List<int> deviceIndices, string text, bool setVolume, int volumePercentage, bool setRepeat, bool repeat);
        /// <summary>
        /// PlayAudioStream is the only call here that takes a name, next to the RtpPayloadType that
        /// describes audioData.
        /// </summary>
        void PlayAudioStream(List<int> deviceIndices, byte[] audioData, RtpPayloadType rtpPayloadType, bool setVolume, int volumePercentage, bool setRepeat, bool repeat, string name);
        /// <summary>
        /// PlayIpawsAudio differs from the other play calls: audio arrives as byte arrays with MIME
        /// type strings, repetition is a repeatCount plus a repeatPrecursorSound flag, and there is
        /// no volume pair.
        /// </summary>
        void PlayIpawsAudio(List<int> deviceIndices, byte[] voiceMessage, string voiceMessageMimeType, int repeatCount, byte[] precursorSound, string precursorSoundMimeType, bool repeatPrecursorSound);
        void PlayNetworkStream(List<int> deviceIndices, string url, bool setVolume, int volumePercentage);
        void PlayNetworkDownload(List<int> deviceIndices, string url, RtpPayloadType rtpPayloadType, bool setVolume, int volumePercentage, bool setRepeat, bool repeat);
        void Stop(List<int> deviceIndices);

        void PlayRemoteFile(List<int> deviceIndices, string fileName, bool setVolume, int volumePercentage, bool setRepeat, bool repeat);

        /// <summary>
        /// SetDigitalOutput and SetRelay address devices only by UID, while the threshold setters
        /// below take no device list at all.
        /// </summary>
        void SetDigitalOutput(List<string> deviceUids, int outputNumber, bool value);
        void SetRelay(List<string> deviceUids, int relayNumber, bool value);
        void SetDigitalInputsActiveThreshold(int inputNumber, int value);
        void SetDigitalOutputsActiveThreshold(int outputNumber, int value);
        void SetRelaysActiveThreshold(int relayNumber, int value);

        /// <summary>
        /// Each of these calls has an index overload and a UID overload. A bare null literal is
        /// ambiguous between List&lt;int&gt; and List&lt;string&gt; and will not compile, so cast
        /// it or pass a typed list.
        /// </summary>
        void ImmediateStop(List<int> deviceIndices);
        void ImmediateStop(List<string> deviceUids);

        void Reset(List<int> deviceIndices);
        void Reset(List<string> deviceUids);

        void MoveToHome(List<int> deviceIndices);
        void MoveToHome(List<string> deviceUids);

        void MoveToStow(List<int> deviceIndices);
        void MoveToStow(List<string> deviceUids);

        void MoveToCoordinates(List<int> deviceIndices, float pan, float tilt);
        void MoveToCoordinates(List<string> deviceUids, float pan, float tilt);

        void MoveToSetpoint(List<int> deviceIndices, int number);
        void MoveToSetpoint(List<string> deviceUids, int number);

        void SetJogPercent(List<int> deviceIndices, float pan, float tilt);
        void SetJogPercent(List<string> deviceUids, float pan, float tilt);

        void SaveSetpoint(List<int> deviceIndices, int setpointNumber, float pan, float tilt);
        void SaveSetpoint(List<string> deviceUids, int setpointNumber, float pan, float tilt);

        /// <summary>
        /// The soft limit takes one AxisDirectionType value that picks both axis and direction,
        /// plus a single angle, unlike the other motion calls, which take a pan and tilt pair.
        /// </summary>
        void SetSoftLimit(List<int> deviceIndices, AxisDirectionType softLimitAxisAndDirection, float angle);
        void SetSoftLimit(List<string> deviceUids, AxisDirectionType softLimitAxisAndDirection, float angle);

        void SetSpeedLimits(List<int> deviceIndices, float pan, float tilt);
        void SetSpeedLimits(List<string> deviceUids, float pan, float tilt);

        void SetAccelerationLimits(List<int> deviceIndices, float pan, float tilt);
        void SetAccelerationLimits(List<string> deviceUids, float pan, float tilt);

        void SetDecelerationLimits(List<int> deviceIndices, float pan, float tilt);
        void SetDecelerationLimits(List<string> deviceUids, float pan, float tilt);
    }
}
