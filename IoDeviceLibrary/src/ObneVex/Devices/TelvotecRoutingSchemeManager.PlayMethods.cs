/*
 * Sends audio playback requests (IPAWS messages, sine tones, network streams, network downloads
 * and files stored on devices) either to the one selected device or to the group players,
 * depending on RoutingScheme. Each play method traces entry, reports status through
 * logPlaybackInitiating and PlaybackInitiating(true), then takes one of two paths. In Unicast mode
 * it hands the request to SelectedTelvotec. In the other modes it first calls
 * updateUnicastGroupConnections and then hands the request to AudioUnicaster. Overloads taking an
 * endpoint set RoutingScheme and the endpoint enable states on AudioMulticaster before the shared
 * path runs, and that state persists after the call. Defining TRACE compiles in calls that are
 * conditional on that symbol for this file.
 */
#define TRACE
using System;
using System.ComponentModel;
using System.Linq;
using AudioStreamerLibrary.Devices;
using CommonLibrary;
using CommonLibrary.BaseTypes;
using AudioStreamerLibrary.AudioIo;
using CommonLibrary.Devices;
using NAudio.Telvotec.AudioIo;
using NAudio.Telvotec.Devices;
using PanTiltLibrary.Devices;

namespace ObneVex.Devices
{
    public partial class TelvotecRoutingSchemeManager : RoutingSchemeManager, ITelvotecRoutingSchemeManager, IRemoteAudioPlayer, IAudioPlayer, INotifyPropertyChanged, IAudioStreamPlayer, IPanTilt, IVolumeControl
    {
        #region public IpawsAudioPlayer Members

        #region IAudioStreamPlayer Members

        /// <summary>
        /// Calls IpawsAudioConverter to merge the voice message with the precursor sound into one
        /// buffer; the converter also supplies the RTP payload type. The buffer is then played with
        /// the tag "ipaws". Once the target has been chosen, failures are traced and logged but not
        /// thrown, so the caller gets no sign that playback did not start.
        /// </summary>
        public void PlayIpawsAudio(byte[] voiceMessage, string voiceMessageMimeType,
            int repeatCount, byte[] precursorSound, string precursorSoundMimeType,
            bool repeatPrecursorSound = false)
        {
            const string methodName = "PlayIpawsAudio";
            // cn prefixes every trace line from this method; for example, it gives className +
            // "::PlayIpawsAudio".
            var cn = className + "::" + methodName;

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, TraceLevel.METHOD_BOUNDARY, cn);

            // The initial value only satisfies the out parameter; CreateIpawsAudioFile assigns the
            // real payload type.
            RtpPayloadType rtpPayloadType = RtpPayloadType.unknown;
            // The conversion runs outside any try block and before the routing check, so an
            // exception thrown here reaches the caller before any status update is made.
            var sound = IpawsAudioConverter.CreateIpawsAudioFile(voiceMessage, voiceMessageMimeType,
                repeatCount, precursorSound, precursorSoundMimeType, repeatPrecursorSound, out rtpPayloadType);

            // update status
            logPlaybackInitiating(methodName);
            // Status is marked as initiating before the target is checked. The early returns below
            // therefore leave this status raised even though nothing plays.
            PlaybackInitiating(true);

            // Only Unicast goes to the single selected device; Broadcast and Multicast both take
            // the else branch and play through AudioUnicaster.
            if (RoutingScheme == RoutingSchemeType.Unicast)
            {
                // The as cast gives null both when nothing is selected and when the selection is
                // not an ITelvotecDevice; the two cases are handled alike.
                ITelvotecDevice selectedDevice = SelectedTelvotec as ITelvotecDevice;
                if (selectedDevice == null)
                {
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, TraceLevel.CRITICAL_ERROR, cn + ": Invalid TELVOTEC selected.");
                    return;
                }

                try
                {
                    string s = selectedDevice.EndpointDescription + ": starting IPAWS audio stream: " + rtpPayloadType.ToString();
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, TraceLevel.BASIC, cn + ": " + s);
                    WriteLine(s, "DeviceManager");

                    // The payload type from the converter is passed through so the device can
                    // interpret the buffer; "ipaws" labels the stream.
                    selectedDevice.PlayAudioStream(sound, rtpPayloadType, "ipaws");
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, TraceLevel.CRITICAL_ERROR, cn + ": " + ex.Message);
                    return;
                }
            }
            else // audio multicast mode
            {
                // Without AudioUnicaster there is no group path, so the request is dropped after a
                // trace entry.
                if (AudioUnicaster == null)
                {
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, TraceLevel.CRITICAL_ERROR, cn + ": Multicaster == null");
                    return;
                }

                // check for missed connections
                try
                {
                    // Group connections are refreshed inside the try block, so an exception here
                    // is traced and the stream is not started.
                    updateUnicastGroupConnections();

                    string s = "AudioUnicaster,starting IPAWS audio stream: " + rtpPayloadType.ToString();
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, TraceLevel.BASIC, cn + ": " + s);
                    WriteLine(s, "DeviceManager");

                    // One call to AudioUnicaster covers the whole group; the endpoint enable
                    // states decide which members receive the stream.
                    AudioUnicaster.PlayAudioStream(sound, rtpPayloadType, "ipaws");
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, TraceLevel.CRITICAL_ERROR, cn + ": " + ex.Message);
                    return;
                }
            }
        }

        /// <summary>
        /// Chooses the routing scheme from the given endpoint, then delegates to the overload
        /// without an endpoint. Endpoints are compared by their ToString output, so two distinct
        /// objects match when their text forms are equal.
        /// </summary>
        public void PlayIpawsAudio(NetworkDeviceEndPoint multicastEndpoint,
            byte[] voiceMessage, string voiceMessageMimeType,
            int repeatCount, byte[] precursorSound,
            string precursorSoundMimeType, bool repeatPrecursorSound = false)
        {
            const string methodName = "::PlayIpawsAudio";
            const string cn = className + methodName;

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, TraceLevel.METHOD_BOUNDARY, cn);

            // A broadcast match changes only the scheme; the enable states on AudioMulticaster
            // stay as they were.
            if (BroadcastEndPoint.ToString() == multicastEndpoint.ToString())
            {
                RoutingScheme = RoutingSchemeType.Broadcast;
            }
            else // multicast endpoint
            {
                // The first pass only checks membership. An unknown endpoint returns before any
                // enable state or RoutingScheme changes, so the earlier configuration stays intact
                // and nothing plays.
                bool found = false;
                foreach (var ep in Multicaster.MulticastEndPoints)
                    if (ep.ToString() == multicastEndpoint.ToString())
                    {
                        found = true;
                        break;
                    }

                if (!found)
                {
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, TraceLevel.ERROR, cn + ": didn't find multicast endpoint");
                    return;
                }

                // The second pass enables the one matching endpoint and disables all others. With
                // endpoints A, B and C and a request for B, A is turned off, B on and C off. The
                // list is read from Multicaster while the states are set on AudioMulticaster.
                foreach (var ep in Multicaster.MulticastEndPoints)
                {
                    if (ep.ToString() != multicastEndpoint.ToString()) // then disable endpoint
                        AudioMulticaster.SetEndPointEnableState(ep, false);
                    else
                        AudioMulticaster.SetEndPointEnableState(ep, true);
                }

                // The scheme is set after the enable states, so the delegated call sees Multicast
                // and follows the AudioUnicaster path with the new states already in place.
                RoutingScheme = RoutingSchemeType.Multicast;
            }

            // The routing scheme stays changed after this returns, so later plays without an
            // endpoint use the same scheme and endpoint selection.
            PlayIpawsAudio(voiceMessage, voiceMessageMimeType, repeatCount, precursorSound, precursorSoundMimeType, repeatPrecursorSound);
        }

        /// <summary>
        /// Uses the same routing as PlayIpawsAudio. frequency and duration are passed on unchanged,
        /// and the log text labels them as Hz and sec.
        /// </summary>
        public void PlaySineWave(float frequency, int duration)
        {
            const string methodName = "PlaySineWave";
            var cn = className + "::" + methodName;

            // Entry is traced at Information level here, where the other play methods use Verbose.
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, TraceLevel.BASIC, cn);

            // update status
            logPlaybackInitiating(methodName);
            PlaybackInitiating(true);

            if (RoutingScheme == RoutingSchemeType.Unicast)
            {
                // As in the IPAWS path, a missing selection and a selection of the wrong type both
                // end in the same trace entry.
                ITelvotecDevice selectedDevice = SelectedTelvotec as ITelvotecDevice;
                if (selectedDevice == null)
                {
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, TraceLevel.CRITICAL_ERROR, cn + ": Invalid TELVOTEC selected.");
                    return;
                }

                try
                {
                    string s = selectedDevice.EndpointDescription + ": starting sine wave audio stream: " +
                               frequency.ToString() + " Hz, " + duration.ToString() + " sec";

                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, TraceLevel.BASIC, cn + ": " + s);

                    WriteLine(s, "DeviceManager");

                    selectedDevice.PlaySineWave(frequency, duration);
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, TraceLevel.CRITICAL_ERROR, cn + ": " + ex.Message);
                    return;
                }
            }
            else // audio multicast mode
            {
                if (AudioUnicaster == null)
                {
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, TraceLevel.CRITICAL_ERROR, cn + ": Multicaster == null");
                    return;
                }

                // check for missed connections
                try
                {
                    // A failed refresh of group connections skips the tone, and the catch below
                    // traces the exception.
                    updateUnicastGroupConnections();

                    string s = "AudioUnicaster,starting sine wave audio stream: " + frequency.ToString() + " Hz, " + duration.ToString() + " sec";
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, TraceLevel.BASIC, cn + ": " + s);

                    WriteLine(s, "DeviceManager");

                    AudioUnicaster.PlaySineWave(frequency, duration);
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, TraceLevel.CRITICAL_ERROR, cn + ": " + ex.Message);
                    return;
                }

                // This check runs after AudioUnicaster.PlaySineWave has returned, and it only adds
                // a trace entry before the method ends.
                if (!AudioStreamerConnected)
                {
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, TraceLevel.CRITICAL_ERROR, cn + ": Audio Streamer Not Connected");
                    return;
                }
            }
        }

        /// <summary>
        /// Works like the IPAWS endpoint overload: a broadcast match sets Broadcast, a known
        /// multicast endpoint becomes the only enabled one, and an unknown one returns without
        /// playing.
        /// </summary>
        public void PlaySineWave(NetworkDeviceEndPoint multicastEndpoint, float frequency, int duration)
        {
            const string methodName = "::PlaySineWave";
            const string cn = className + methodName;

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, TraceLevel.METHOD_BOUNDARY, cn);

            if (BroadcastEndPoint.ToString() == multicastEndpoint.ToString())
            {
                RoutingScheme = RoutingSchemeType.Broadcast;
            }
            else // multicast endpoint
            {
                bool found = false;
                foreach (var ep in Multicaster.MulticastEndPoints)
                    if (ep.ToString() == multicastEndpoint.ToString())
                    {
                        found = true;
                        break;
                    }

                if (!found)
                {
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, TraceLevel.ERROR, cn + ": didn't find multicast endpoint");
                    return;
                }

                foreach (var ep in Multicaster.MulticastEndPoints)
                {
                    if (ep.ToString() != multicastEndpoint.ToString()) // then disable endpoint
                        AudioMulticaster.SetEndPointEnableState(ep, false);
                    else
                        AudioMulticaster.SetEndPointEnableState(ep, true);
                }

                RoutingScheme = RoutingSchemeType.Multicast;
            }

            // Delegates with the scheme and enable states already updated, so the tone goes to the
            // chosen endpoint.
            PlaySineWave(frequency, duration);
        }

        /// <summary>
        /// Forwards with setVolume false, so the current volume on the device or group is left
        /// unchanged.
        /// </summary>
        public void PlayNetworkStream(string url)
        {
            const string methodName = "::PlayNetworkStream";
            const string cn = className + methodName;

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, TraceLevel.METHOD_BOUNDARY, cn);

            // The two constants above only serve the entry trace; the overload called here traces
            // again under its own name.
            PlayNetworkStream(url, false, 0);
        }

        /// <summary>
        /// Plays audio from a URL. Unlike the IPAWS and sine paths, a bad argument or a
        /// disconnected manager throws instead of being logged. Volume is applied before playback
        /// starts, so the stream begins at the requested level.
        /// </summary>
        public void PlayNetworkStream(string url, bool setVolume = false, int volumePercentage = 0)
        {
            const string methodName = "PlayNetworkStream";
            const string cn = className + "::" + methodName;

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, TraceLevel.METHOD_BOUNDARY, cn);

            if (string.IsNullOrEmpty(url))
            {
                // An empty string also raises ArgumentNullException, with cn as the parameter
                // text.
                throw new ArgumentNullException(cn);
            }

            // This checks the manager-level Connected flag, before any status change, so a throw
            // here leaves PlaybackInitiating unraised.
            if (!Connected)
            {
                throw new InvalidOperationException("not connected");
            }

            // update status
            logPlaybackInitiating(methodName);
            PlaybackInitiating(true);

            if (RoutingScheme == RoutingSchemeType.Unicast)
            {
                ITelvotecDevice selectedDevice = SelectedTelvotec as ITelvotecDevice;
                if (selectedDevice == null)
                {
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, TraceLevel.CRITICAL_ERROR, cn + ": Invalid TELVOTEC selected.");
                    return;
                }

                try
                {
                    string s = selectedDevice.EndpointDescription + ": starting network audio stream: " + url;

                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, TraceLevel.BASIC, cn + ": " + s);
                    WriteLine(s, "DeviceManager");
                    // When setVolume is false, volumePercentage is ignored. The value is not
                    // range-checked here; it goes straight to the device.
                    if (setVolume)
                    {
                        selectedDevice.VolumePercentage = volumePercentage;
                    }

                    selectedDevice.PlayNetworkStream(url);
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, TraceLevel.CRITICAL_ERROR, cn + ": " + ex.Message);
                    return;
                }
            }
            else // audio multicast mode
            {
                if (AudioUnicaster == null)
                {
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, TraceLevel.CRITICAL_ERROR, cn + ": Multicaster == null");
                    return;
                }

                // check for missed connections
                try
                {
                    updateUnicastGroupConnections();

                    string s = "AudioUnicaster,starting network audio stream: " + url;

                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, TraceLevel.BASIC, cn + ": " + s);
                    WriteLine(s, "DeviceManager");
                    if (setVolume)
                    {
                        // In group mode the volume goes through setAudioUnicasterVolumePercentage
                        // rather than to a single device.
                        setAudioUnicasterVolumePercentage(volumePercentage);
                    }

                    AudioUnicaster.PlayNetworkStream(url);
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, TraceLevel.CRITICAL_ERROR, cn + ": " + ex.Message);
                    return;
                }
            }
        }

        /// <summary>
        /// Forwards with setVolume and setRepeat both false, so neither volume nor repeat state
        /// changes.
        /// </summary>
        public void PlayNetworkDownload(string url,
            RtpPayloadType rtpPayloadType = RtpPayloadType.unknown)
        {
            const string methodName = "::PlayNetworkStream";
            const string cn = className + methodName;

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, TraceLevel.METHOD_BOUNDARY, cn);

            PlayNetworkDownload(url, rtpPayloadType, false, 0, false, false);
        }

        /// <summary>
        /// Has the device or AudioUnicaster fetch and play the URL with the given payload type. The
        /// volume and repeat arguments are applied only in the non-unicast branch; the unicast call
        /// passes just url and rtpPayloadType.
        /// </summary>
        public void PlayNetworkDownload(string url,
            RtpPayloadType rtpPayloadType = RtpPayloadType.unknown,
            bool setVolume = false, int volumePercentage = 0,
            bool setRepeat = false, bool repeat = false)
        {
            const string methodName = "PlayNetworkStream";
            const string cn = className + "::" + methodName;

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, TraceLevel.METHOD_BOUNDARY, cn);

            // An empty URL is rejected in the same way as in PlayNetworkStream, before any status
            // update.
            if (string.IsNullOrEmpty(url))
            {
                throw new ArgumentNullException(cn);
            }

            if (!Connected)
            {
                throw new InvalidOperationException("not connected");
            }

            // update status
            logPlaybackInitiating(methodName);
            PlaybackInitiating(true);

            if (RoutingScheme == RoutingSchemeType.Unicast)
            {
                ITelvotecDevice selectedDevice = SelectedTelvotec as ITelvotecDevice;
                if (selectedDevice == null)
                {
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, TraceLevel.CRITICAL_ERROR, cn + ": Invalid TELVOTEC selected.");
                    return;
                }

                try
                {
                    string s = selectedDevice.EndpointDescription + ": starting network audio stream: " + url + ", rtpPayloadType: " + rtpPayloadType.ToString();
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, TraceLevel.BASIC, cn + ": " + s);
                    WriteLine(s, "DeviceManager");

                    // Only the URL and payload type reach the selected device here.
                    selectedDevice.PlayNetworkDownload(url, rtpPayloadType);
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, TraceLevel.CRITICAL_ERROR, cn + ": " + ex.Message);
                    return;
                }
            }
            else // audio multicast mode
            {
                if (AudioUnicaster == null)
                {
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, TraceLevel.CRITICAL_ERROR, cn + ": Multicaster == null");
                    return;
                }

                // check for missed connections
                try
                {
                    updateUnicastGroupConnections();

                    string s = "AudioUnicaster,starting text to speech audio stream: " + url + ", rtpPayloadType: " + rtpPayloadType.ToString();
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, TraceLevel.BASIC, cn + ": " + s);
                    WriteLine(s, "DeviceManager");
                    // Volume and repeat are both set before PlayNetworkDownload, so the download
                    // starts with them in effect.
                    if (setVolume)
                    {
                        setAudioUnicasterVolumePercentage(volumePercentage);
                    }

                    // Repeat changes only when setRepeat is true; setRepeat true with repeat false
                    // turns repeat off explicitly.
                    if (setRepeat)
                    {
                        setAudioUnicasterRepeat(repeat);
                    }

                    AudioUnicaster.PlayNetworkDownload(url, rtpPayloadType);
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, TraceLevel.CRITICAL_ERROR, cn + ": " + ex.Message);
                    return;
                }
            }
        }
        #endregion

        #region public IRemoteAudioFilePlayer Members

        /// <summary>
        /// Plays a file already stored on the devices. Unicast checks that the selected device is
        /// connected and implements IRemoteAudioPlayer, then forwards all arguments. Broadcast
        /// tries every device in DeviceList on its own, so one failure does not stop the rest.
        /// Multicast plays on a device only when one of its StreamSources is enabled on
        /// AudioMulticaster. Per-device problems are logged, not thrown.
        /// </summary>
        public virtual void PlayRemoteFile(string fileName,
            bool setVolume = false, int volumePercentage = 0,
            bool setRepeat = false, bool repeat = false)
        {
            const string methodName = "PlayRemoteFile";
            const string cn = className + "::" + methodName;

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, TraceLevel.METHOD_BOUNDARY, cn);

            // Only argument and manager-connection problems throw in this method; every later
            // problem is logged and ends playback for that device.
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException(cn);
            }

            if (!Connected)
            {
                throw new InvalidOperationException("not connected");
            }

            // update status
            logPlaybackInitiating(methodName);
            PlaybackInitiating(true);

            if (RoutingScheme == RoutingSchemeType.Unicast)
            {
                ITelvotecDevice selectedDevice = SelectedTelvotec as ITelvotecDevice;
                if (selectedDevice == null)
                {
                    // Log lines are delimited records: a source field, an event name
                    // ("PlaybackFailed" or "PlayRemoteFile"), then the detail text. When there is
                    // no device, className fills the source field.
                    string s = className + DeviceEventLoggerDelimiter +
                        "PlaybackFailed" + DeviceEventLoggerDelimiter + ": remote audio file playback failed: invalid device type";
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, TraceLevel.ERROR, cn + ": " + s);
                    WriteLine(s, "DeviceManager");
                    return;
                }

                try
                {
                    // The device's own ConnectionState is checked in addition to the manager-level
                    // Connected flag tested above.
                    if (selectedDevice.ConnectionState != ConnectionStateType.Connected)
                    {
                        string s = selectedDevice.RemoteIpAddress + DeviceEventLoggerDelimiter +
                            "PlaybackFailed" + DeviceEventLoggerDelimiter + selectedDevice.EndpointDescription + ": remote audio file playback failed: not connected";
                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, TraceLevel.ERROR, cn + ": " + s);
                        WriteLine(s, "DeviceManager");
                        return;
                    }

                    // Playback of stored files needs IRemoteAudioPlayer on the device itself; a
                    // device without it is logged and skipped.
                    var rafp = selectedDevice as IRemoteAudioPlayer;
                    if (rafp == null)
                    {
                        string s = selectedDevice.RemoteIpAddress + DeviceEventLoggerDelimiter +
                            "PlaybackFailed" + DeviceEventLoggerDelimiter + selectedDevice.EndpointDescription + ": remote audio file playback failed: TELVOTEC does not support remote audio playback";
                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, TraceLevel.ERROR, cn + ": " + s);
                        WriteLine(s, "DeviceManager");

                        return;
                    }

                    string t = selectedDevice.RemoteIpAddress + DeviceEventLoggerDelimiter +
                        "PlayRemoteFile" + DeviceEventLoggerDelimiter + selectedDevice.EndpointDescription + ": starting remote audio file playback: " +
                            fileName + ',' + setVolume.ToString() + ',' + volumePercentage.ToString() + ',' + setRepeat.ToString() + ',' + repeat.ToString();
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, TraceLevel.BASIC, cn + ": " + t);
                    WriteLine(t, "DeviceManager");
                    // All five arguments are forwarded unchanged, so the device applies the volume
                    // and repeat flags itself.
                    rafp.PlayRemoteFile(fileName, setVolume, volumePercentage, setRepeat, repeat);
                }
                catch (Exception ex)
                {
                    // An exception from the device is turned into a PlaybackFailed record carrying
                    // its message, and the method returns normally.
                    string s = selectedDevice.RemoteIpAddress + DeviceEventLoggerDelimiter +
                        "PlaybackFailed" + DeviceEventLoggerDelimiter + selectedDevice.EndpointDescription + ": remote audio file playback failed: " + ex.Message;
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, TraceLevel.ERROR, cn + ": " + s);
                    WriteLine(s, "DeviceManager");

                    return;
                }
            }
            else if (Multicaster == null)
            {
                string s = className + DeviceEventLoggerDelimiter +
                "PlayRemoteFile" + DeviceEventLoggerDelimiter + "Multicaster == null";

                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, TraceLevel.ERROR, cn + ": " + s);
                WriteLine(s, "DeviceManager");
                return;
            }
            else if (RoutingScheme == RoutingSchemeType.Broadcast)
            {
                // Each device is handled on its own; every failure path uses continue, so the
                // remaining devices are still tried.
                foreach (var subscriber in DeviceList)
                {
                    ITelvotecDevice device = subscriber as ITelvotecDevice;
                    // Devices with null StreamSources are skipped even in broadcast, where
                    // StreamSources is not otherwise read.
                    if (device == null || device.StreamSources == null)
                    {
                        string s = (device == null ? className : device.RemoteIpAddress) + DeviceEventLoggerDelimiter +
                            "PlaybackFailed" + DeviceEventLoggerDelimiter + (device == null ? string.Empty : device.EndpointDescription) + ": remote audio file playback failed: invalid device type";

                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, TraceLevel.ERROR, cn + ": " + s);
                        WriteLine(s, "DeviceManager");
                        continue;
                    }

                    // A disconnected device gets a PlaybackFailed record and the loop moves on to
                    // the next device.
                    if (device.ConnectionState != ConnectionStateType.Connected)
                    {
                        string s = device.RemoteIpAddress + DeviceEventLoggerDelimiter +
                            "PlaybackFailed" + DeviceEventLoggerDelimiter + device.EndpointDescription + ": remote audio file playback failed: not connected";

                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, TraceLevel.ERROR, cn + ": " + s);
                        WriteLine(s, "DeviceManager");
                        continue;
                    }

                    try
                    {
                        var rafp = device as IRemoteAudioPlayer;
                        if (rafp == null)
                        {
                            string s = device.RemoteIpAddress + DeviceEventLoggerDelimiter +
                                "PlaybackFailed" + DeviceEventLoggerDelimiter + device.EndpointDescription + ": remote audio file playback failed: TELVOTEC does not support remote audio playback";
                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, TraceLevel.ERROR, cn + ": " + s);
                            WriteLine(s, "DeviceManager");
                            continue;
                        }

                        string s1 = device.RemoteIpAddress + DeviceEventLoggerDelimiter +
                            "PlayRemoteFile" + DeviceEventLoggerDelimiter + device.EndpointDescription + ": starting remote audio file playback: " +
                            fileName + ',' + setVolume.ToString() + ',' + volumePercentage.ToString() + ',' + setRepeat.ToString() + ',' + repeat.ToString();
                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, TraceLevel.BASIC, cn + ": " + s1);
                        WriteLine(s1, "DeviceManager");

                        // Each connected device that supports playback receives its own
                        // PlayRemoteFile call with the same arguments.
                        rafp.PlayRemoteFile(fileName, setVolume, volumePercentage, setRepeat, repeat);
                    }
                    catch (Exception ex)
                    {
                        string s = device.RemoteIpAddress + DeviceEventLoggerDelimiter +
                            "PlaybackFailed" + DeviceEventLoggerDelimiter + device.EndpointDescription + ": remote audio file playback failed: " + ex.Message;
                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, TraceLevel.ERROR, cn + ": " + s);
                        WriteLine(s, "DeviceManager");

                        continue;
                    }
                }
            }
            else if (RoutingScheme == RoutingSchemeType.Multicast)
            {
                // Uses the same device filter as broadcast, but playback also depends on the
                // enable state of each device's stream sources.
                foreach (var subscriber in DeviceList)
                {
                    ITelvotecDevice device = subscriber as ITelvotecDevice;
                    if (device == null || device.StreamSources == null)
                    {
                        string s = className + DeviceEventLoggerDelimiter +
                            "PlayRemoteFile" + DeviceEventLoggerDelimiter + (device == null ? string.Empty : device.EndpointDescription) + ": remote audio file playback failed: invalid device type";
                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, TraceLevel.ERROR, cn + ": " + s);
                        WriteLine(s, "DeviceManager");
                        continue;
                    }

                    // Finds the first stream source of the device that is enabled on
                    // AudioMulticaster. A device with no enabled source is skipped without a log
                    // entry. Once an enabled source is found, every outcome breaks, so each device
                    // gets at most one play call. With sources X disabled, Y enabled and Z
                    // enabled, X is skipped, playback starts at Y and Z is never examined.
                    foreach (var ep in device.StreamSources)
                    {
                        if (!AudioMulticaster.GetEndPointEnableState(ep))
                            continue;

                        // The connection check is reached only after an enabled source is found,
                        // so a disconnected device without enabled sources produces no log line.
                        if (device.ConnectionState != ConnectionStateType.Connected)
                        {
                            string s = device.EndpointDescription + ": remote audio file playback failed: not connected";
                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, TraceLevel.ERROR, cn + ": " + s);
                            WriteLine(s, "DeviceManager");
                            break;
                        }

                        try
                        {
                            var rafp = device as IRemoteAudioPlayer;
                            if (rafp == null)
                            {
                                string s = className + DeviceEventLoggerDelimiter +
                                    "PlayRemoteFile" + DeviceEventLoggerDelimiter + device.EndpointDescription + ": remote audio file playback failed: not connected";

                                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, TraceLevel.ERROR, cn + ": " + s);
                                WriteLine(s, "DeviceManager");
                                break;
                            }

                            // In this branch the source field of the record is className rather
                            // than the device address used in broadcast.
                            string s1 = className + DeviceEventLoggerDelimiter +
                                "PlayRemoteFile" + DeviceEventLoggerDelimiter + device.EndpointDescription + ": starting remote audio file playback: " +
                                fileName + ',' + setVolume.ToString() + ',' + volumePercentage.ToString() + ',' + setRepeat.ToString() + ',' + repeat.ToString();

                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, TraceLevel.BASIC, cn + ": " + s1);
                            WriteLine(s1, "DeviceManager");
                            rafp.PlayRemoteFile(fileName, setVolume, volumePercentage, setRepeat, repeat);
                        }
                        catch (Exception ex)
                        {
                            // A failing device breaks out of its source loop, and the outer loop
                            // continues with the next device.
                            string s = device.EndpointDescription + DeviceEventLoggerDelimiter +
                                "PlaybackFailed" + DeviceEventLoggerDelimiter + ": remote audio file playback failed: " + ex.Message;
                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, TraceLevel.ERROR, cn + ": " + s);
                            WriteLine(s, "DeviceManager");

                            break;
                        }

                        break; // only a single ep is processed
                    }

                }
            }
        }

        /// <summary>
        /// Turns an index into a file name and then calls the overload that takes a file name. In
        /// Unicast the list comes from the selected device, which must be an ITelvotecMnsDevice;
        /// otherwise the manager's own RemoteAudioFiles is used. Unlike the overload that takes a
        /// name, a missing device here throws.
        /// </summary>
        public virtual void PlayRemoteFile(int remoteFileIndex,
            bool setVolume = false, int volumePercentage = 0,
            bool setRepeat = false, bool repeat = false)
        {
            const string methodName = "PlayRemoteFile";
            const string cn = className + "::" + methodName;

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, TraceLevel.METHOD_BOUNDARY, cn);

            // Negative indexes are rejected here; the upper bound is checked below against the
            // list that applies.
            if (remoteFileIndex < 0)
            {
                throw new ArgumentNullException(cn);
            }

            if (!Connected)
            {
                throw new InvalidOperationException("not connected");
            }

            // update status
            logPlaybackInitiating(methodName);
            // Status is raised before the index is checked against the list, so an index out of
            // range throws after playback has been reported as initiating. The delegated call
            // raises it a second time.
            PlaybackInitiating(true);

            String remoteFileName = string.Empty;

            if (RoutingScheme == RoutingSchemeType.Unicast)
            {
                // The cast requires ITelvotecMnsDevice here, a narrower type than the
                // ITelvotecDevice the other methods accept, since the file list comes from that
                // device.
                ITelvotecMnsDevice selectedDevice = SelectedTelvotec as ITelvotecMnsDevice;
                if (selectedDevice == null)
                {
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, TraceLevel.CRITICAL_ERROR, cn + ": Invalid TELVOTEC selected.");
                    throw new InvalidOperationException(cn + ": Invalid TELVOTEC selected.");
                }

                // The valid range is 0 to Count - 1. With 3 files, index 2 plays the third file
                // and index 3 throws.
                if (remoteFileIndex >= selectedDevice.RemoteAudioFiles.Count)
                    throw new ArgumentOutOfRangeException(cn + ": remoteFileIndex > " + selectedDevice.RemoteAudioFiles.Count.ToString());

                remoteFileName = selectedDevice.RemoteAudioFiles[remoteFileIndex].Name;
            }
            else
            {
                // In Broadcast and Multicast the name comes from the manager's own list, and each
                // device is then asked to play that name.
                if (remoteFileIndex >= RemoteAudioFiles.Count)
                    throw new ArgumentOutOfRangeException(cn + ": remoteFileIndex > " + RemoteAudioFiles.Count.ToString());

                remoteFileName = RemoteAudioFiles[remoteFileIndex].Name;
            }

            // The overload taking a name repeats the Connected check, logging and
            // PlaybackInitiating, then routes by the same RoutingScheme read here.
            PlayRemoteFile(remoteFileName, setVolume, volumePercentage, setRepeat, repeat);
        }
        #endregion
        #endregion
    }
}
