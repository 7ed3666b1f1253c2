/*
 * Turns CAP parameters and Everbridge JSON posts into audio playback on the shared
 * TelvotecGroupManager, and answers a system status request as JSON. The CAP paths choose local
 * file streaming, remote file playback or text-to-speech, reading their switches from
 * DataManager.Instance. When no target endpoints are given, playback goes through the group
 * manager as a whole. Otherwise PlaybackInitiating(true) is called once, and then each endpoint is
 * matched by IP address to a device that plays on its own. Everbridge posts are decoded, checked,
 * force broadcast routing and are answered 200 OK; a rejected post raises TelvotecException. A
 * nested class reads audio playback info from a decoded JSON hashtable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using CommonLibrary.Protocol.JSON;
using CommonLibrary.Protocol.XML.CAP;
using ObneVex.Protocol.Everbridge;
using ObneVex.Utilities;
using AudioStreamerLibrary.Devices;
using NAudio.Telvotec.Devices;

namespace ObneVex.Devices
{
    public partial class WebInformationServer : CommonLibrary.Servers.WebInformationServer
	{
        #region constants



        #endregion

        #region properties



        #endregion

        #region methods

        /// <summary>
        /// Returns true when playback was started or a stop was issued. An explicit ValueName of
        /// remote or stream picks that path. Otherwise SettingCapStreamAudio decides. In every case
        /// parameter.Value is passed on as the file name.
        /// </summary>
        private bool playCapParameter ( Parameter parameter , List<NetworkDeviceEndPoint> devices , bool setVolume , int volume , bool setRepeat , bool repeat )
        {
            const string subName = "::playCapParameter";
            Debugging.TRACE_EVENT ( System.Diagnostics.TraceEventType.Verbose , 16 , className + subName );

            #region validation of parameters

            // This branch needs both fields to be empty. A parameter carrying only a ValueName
            // passes and reaches a play method with an empty Value: the stream path then fails,
            // and the remote path forwards the empty name.
            if ( parameter == null || ( string.IsNullOrEmpty ( parameter.Value ) && string.IsNullOrEmpty ( parameter.ValueName ) ) )
            {
                if ( DataManager.Instance.SettingCapStopOnNull )
                {
                    // CAP stop on null
                    Debugging.TRACE_EVENT ( System.Diagnostics.TraceEventType.Critical , 8 , className + subName + ": CAP stop on null parameter" );
                    // Stop(null) is issued when SettingCapStopOnNull is on, so an empty CAP
                    // parameter counts as a handled stop request and true is returned.
                    TelvotecGroupManager.Stop ( null );
                    return true;
                }
                else
                {
                    // CAP ignore null
                    Debugging.TRACE_EVENT ( System.Diagnostics.TraceEventType.Warning , 4 , className + subName + ": CAP parameter null" );
                    return false;
                }
            }

            #endregion

            // A null ValueName becomes empty here, so neither constant can match and the stream
            // setting decides.
            string paramName = ( parameter.ValueName ?? string.Empty ).ToLower();

            // Both sides are lowercased, so "PLAY AUDIO REMOTE" style casing differences do not
            // matter, and an explicit name overrides the stream setting.
            if ( paramName == CAP_PLAY_AUDIO_REMOTE.ToLower () )
            {
                return playCapParameterRemote ( parameter.Value , devices , setVolume , volume , setRepeat , repeat );
            }
            else if ( paramName == CAP_PLAY_AUDIO_STREAM.ToLower () )
            {
                return playCapParameterStream ( parameter.Value , devices , setVolume , volume , setRepeat , repeat );
            }
            else if ( DataManager.Instance.SettingCapStreamAudio )
            {
                return playCapParameterStream ( parameter.Value , devices , setVolume , volume , setRepeat , repeat );
            }
            else
            {
                return playCapParameterRemote ( parameter.Value , devices , setVolume , volume , setRepeat , repeat );
            }
        }

        /// <summary>
        /// Streams a local file. Returns false when there is no group manager, the name is empty,
        /// or the file exists neither as given nor under the configured stream directory.
        /// </summary>
        private bool playCapParameterStream ( string fileName , List<NetworkDeviceEndPoint> devices , bool setVolume , int volume , bool setRepeat , bool repeat )
        {
            const string subName = "::playCapParameterStream";
            Debugging.TRACE_EVENT ( System.Diagnostics.TraceEventType.Verbose , 16 , className + subName );

            if ( TelvotecGroupManager == null )
            {
                Debugging.TRACE_EVENT ( System.Diagnostics.TraceEventType.Warning , 4 , className + subName + ": TelvotecGroupManager == null" );
                return false;
            }

            if ( string.IsNullOrEmpty ( fileName ) )
            {
                Debugging.TRACE_EVENT ( System.Diagnostics.TraceEventType.Warning , 4 , className + subName + ": CAP speaker empty path" );
                WriteLine ( $"CAP speaker empty path" , System.Diagnostics.TraceEventType.Critical , 8 );
                return false;
            }

            string fn = fileName;

            // The name is first tried as given, relative to the process working directory or as an
            // absolute path. Example: "alert.wav" is missing there, the directory setting is
            // "C:\Audio" and that folder exists, so "C:\Audio\alert.wav" is tried next and
            // streamed if present.
            if ( !File.Exists ( fn ) )
            {
                fn = DataManager.Instance.SettingCapStreamAudioFileDirectory;
                if ( string.IsNullOrEmpty ( fn ) )
                {
                    WriteLine ( $"CAP speaker path not found: {fn}" , System.Diagnostics.TraceEventType.Warning , 4 );
                    return false;
                }
                else if ( !Directory.Exists ( fn ) )
                {
                    WriteLine ( $"CAP speaker path not found: {fn}" , System.Diagnostics.TraceEventType.Warning , 4 );
                    return false;
                }

                // The separator is a literal backslash, so a directory setting that already ends
                // in one yields a doubled separator.
                fn = fn + "\\" + fileName;
                if ( !File.Exists ( fn ) )
                {
                    WriteLine ( $"CAP speaker path not found: {fn}" , System.Diagnostics.TraceEventType.Warning , 4 );
                    return false;
                }
            }

            // With no target endpoints the whole group plays. The volume and repeat flags go
            // straight into the group call, and true is returned without checking the outcome.
            if ( devices == null || devices.Count <= 0 )
            {
                if ( setVolume )
                {
                    WriteLine ( "CAP setting volume to: " + volume , System.Diagnostics.TraceEventType.Critical , 8 );
                }
                if ( setRepeat )
                {
                    WriteLine ( "CAP setting repeat to: " + repeat , System.Diagnostics.TraceEventType.Critical , 8 );
                }
                WriteLine ( "CAP starting audio file stream: " + fileName , System.Diagnostics.TraceEventType.Critical , 8 );
                // fn, the resolved path, is played, while the log above shows the name as the
                // caller passed it.
                TelvotecGroupManager.Play ( fn , setVolume , volume , setRepeat , repeat );
                return true;
            }

            // Called only on the per-device path, once before any device is started, and not once
            // per endpoint.
            TelvotecGroupManager.PlaybackInitiating ( true );

            bool retVal = false;

            // Each endpoint is matched by exact string equality between the device's
            // RemoteIpAddress and the endpoint's AddressString, so both must use the same text
            // form. Only the first matching device plays. For example, endpoints A and B where
            // only A matches: A plays, B is logged as not found, and the method returns true.
            foreach ( NetworkDeviceEndPoint device in devices )
            {
                bool found = false;

                foreach ( ICommunicationsDevice dev in TelvotecGroupManager.DeviceList )
                {
                    // Devices that are not ITelvotecDevice cannot carry an address to compare and
                    // are skipped.
                    if ( !( dev is ITelvotecDevice ) ) continue;
                    ITelvotecDevice telvotecDevice = ( ITelvotecDevice )dev;

                    if ( telvotecDevice.RemoteIpAddress != device.AddressString ) continue;

                    if ( setVolume )
                    {
                        WriteLine ( "CAP setting volume to: " + volume , System.Diagnostics.TraceEventType.Critical , 8 );
                    }
                    if ( setRepeat )
                    {
                        WriteLine ( "CAP setting repeat to: " + repeat , System.Diagnostics.TraceEventType.Critical , 8 );
                    }
                    WriteLine ( "CAP starting audio file stream: " + fileName , System.Diagnostics.TraceEventType.Critical , 8 );

                    // Volume and repeat reach the device as properties set before Play. The Play
                    // call itself passes false, 0, false, false, so it adds no settings of its
                    // own.
                    if ( setVolume )
                    {
                        telvotecDevice.VolumePercentage = volume;
                    }
                    if ( setRepeat )
                    {
                        telvotecDevice.Repeat = repeat;
                    }
                    ( ( ITelvotecNetworkAudioDevice )telvotecDevice ).Play ( fn , false , 0, false, false);
                    found = true;
                    // Any single successful match makes the whole call report success, even if
                    // other endpoints were not found.
                    retVal = true;
                    break;
                }

                // The not-found warning does not change the return value.
                if ( !found )
                {
                    WriteLine ( $"CAP speaker endpoint not found: {device.ToString ()}" , System.Diagnostics.TraceEventType.Warning , 4 );
                }
            }

            return retVal;
        }

        /// <summary>
        /// Asks devices to play a file by name without resolving or checking it locally, so an
        /// empty or unknown name is forwarded unchanged. Returns false, with no log line, only when
        /// there is no group manager.
        /// </summary>
        private bool playCapParameterRemote ( string fileName , List<NetworkDeviceEndPoint> devices , bool setVolume , int volume , bool setRepeat , bool repeat )
        {
            const string subName = "::playCapParameterRemote";
            Debugging.TRACE_EVENT ( System.Diagnostics.TraceEventType.Verbose , 16 , className + subName );

            if ( TelvotecGroupManager == null )
                return false;

            // The group-wide path passes the volume and repeat flags in the call and reports true
            // without checking the outcome.
            if ( devices == null || devices.Count <= 0 )
            {
                if ( setVolume )
                {
                    WriteLine ( "CAP setting volume to: " + volume , System.Diagnostics.TraceEventType.Critical , 8 );
                }
                if ( setRepeat )
                {
                    WriteLine ( "CAP setting repeat to: " + repeat , System.Diagnostics.TraceEventType.Critical , 8 );
                }
                WriteLine ( "CAP starting remote audio file playback: " + fileName , System.Diagnostics.TraceEventType.Critical , 8 );
                TelvotecGroupManager.PlayRemoteFile ( fileName , setVolume , volume , setRepeat , repeat );
                return true;
            }

            TelvotecGroupManager.PlaybackInitiating ( true );

            bool retVal = false;

            foreach ( NetworkDeviceEndPoint device in devices )
            {
                bool found = false;

                foreach ( ICommunicationsDevice dev in TelvotecGroupManager.DeviceList )
                {
                    if ( !( dev is ITelvotecDevice ) ) continue;
                    ITelvotecDevice telvotecDevice = ( ITelvotecDevice )dev;

                    if ( telvotecDevice.RemoteIpAddress != device.AddressString ) continue;

                    if ( setVolume )
                    {
                        WriteLine ( "CAP setting volume to: " + volume , System.Diagnostics.TraceEventType.Critical , 8 );
                    }
                    if ( setRepeat )
                    {
                        WriteLine ( "CAP setting repeat to: " + repeat , System.Diagnostics.TraceEventType.Critical , 8 );
                    }

                    // A device whose IP matches but which cannot play remote files is skipped with
                    // continue, so the search goes on for another device with the same IP. If none
                    // fits, found stays false and "not found" is logged as well, after the volume
                    // and repeat lines were already written.
                    if ( !( telvotecDevice is IRemoteAudioPlayer ) )
                    {
                        WriteLine ( $"CAP speaker endpoint does not support remote audio playback: {device.ToString ()}" , System.Diagnostics.TraceEventType.Warning , 4 );
                        continue;
                    }

                    IRemoteAudioPlayer remoteAudioPlayer = ( IRemoteAudioPlayer )telvotecDevice;

                    if ( setVolume )
                    {
                        telvotecDevice.VolumePercentage = volume;
                    }
                    if ( setRepeat )
                    {
                        telvotecDevice.Repeat = repeat;
                    }

                    WriteLine ( "CAP starting remote audio file playback: " + fileName , System.Diagnostics.TraceEventType.Critical , 8 );

                    // As in the stream path, the settings were applied as properties and the call
                    // passes them cleared.
                    remoteAudioPlayer.PlayRemoteFile ( fileName , false , 0, false, false);
                    found = true;
                    retVal = true;
                    break;
                }

                if ( !found )
                {
                    WriteLine ( $"CAP speaker endpoint not found: {device.ToString ()}" , System.Diagnostics.TraceEventType.Warning , 4 );
                }
            }

            return retVal;
        }

        /// <summary>
        /// Speaks the given text using the same pattern as the file paths: group-wide when there
        /// are no endpoints, otherwise the first device matching each endpoint's IP. Every matched
        /// device must implement ITelvotecNetworkAudioDevice, or the cast on that device throws
        /// InvalidCastException. Returns false only when there is no group manager or no endpoint
        /// matched.
        /// </summary>
        private bool playCapTextToSpeech ( string text , List<NetworkDeviceEndPoint> devices , bool setVolume , int volume , bool setRepeat , bool repeat )
        {
            const string subName = "::playCapTextToSpeech";
            Debugging.TRACE_EVENT ( System.Diagnostics.TraceEventType.Verbose , 16 , className + subName );

            if ( TelvotecGroupManager == null )
                return false;

            if ( devices == null || devices.Count <= 0 )
            {
                if ( setVolume )
                {
                    WriteLine ( "CAP setting volume to: " + volume , System.Diagnostics.TraceEventType.Critical , 8 );
                }
                if ( setRepeat )
                {
                    WriteLine ( "CAP setting repeat to: " + repeat , System.Diagnostics.TraceEventType.Critical , 8 );
                }
                WriteLine ( "CAP starting text-to-speech playback: " + text , System.Diagnostics.TraceEventType.Critical , 8 );
                TelvotecGroupManager.PlayTextToSpeech ( text , setVolume , volume , setRepeat , repeat );
                return true;
            }

            TelvotecGroupManager.PlaybackInitiating ( true );

            bool retVal = false;

            foreach ( NetworkDeviceEndPoint device in devices )
            {
                bool found = false;

                foreach ( ICommunicationsDevice dev in TelvotecGroupManager.DeviceList )
                {
                    if ( !( dev is ITelvotecDevice ) ) continue;
                    ITelvotecDevice telvotecDevice = ( ITelvotecDevice )dev;

                    if ( telvotecDevice.RemoteIpAddress != device.AddressString ) continue;

                    if ( setVolume )
                    {
                        WriteLine ( "CAP setting volume to: " + volume , System.Diagnostics.TraceEventType.Critical , 8 );
                    }
                    if ( setRepeat )
                    {
                        WriteLine ( "CAP setting repeat to: " + repeat , System.Diagnostics.TraceEventType.Critical , 8 );
                    }
                    WriteLine ( "CAP starting text-to-speech playback: " + text , System.Diagnostics.TraceEventType.Critical , 8 );

                    if ( setVolume )
                    {
                        telvotecDevice.VolumePercentage = volume;
                    }
                    if ( setRepeat )
                    {
                        telvotecDevice.Repeat = repeat;
                    }

                    ( ( ITelvotecNetworkAudioDevice )telvotecDevice ).PlayTextToSpeech ( text , false , 0, false, false);
                    found = true;
                    retVal = true;
                    break;
                }

                if ( !found )
                {
                    WriteLine ( $"CAP speaker endpoint not found: {device.ToString ()}" , System.Diagnostics.TraceEventType.Warning , 4 );
                }
            }

            return retVal;
        }

        /// <summary>
        /// Handles an Everbridge JSON post. The checks run in order: empty request, decode, body
        /// present, group manager connected. Then routing is forced to broadcast and playback
        /// starts, with the 200 response posted only at the end after success. Each rejection
        /// throws TelvotecException with its own error code for the caller to report.
        /// </summary>
        private void everbridgePostV1 ( string requestString )
        {
            const string subName = "::everbridgePostV1";
            Debugging.TRACE_EVENT ( System.Diagnostics.TraceEventType.Verbose , 16 , className + subName );

            if ( string.IsNullOrEmpty ( requestString ) )
            {
                throw new TelvotecException ( TelvotecException.ERROR_CODE.EMPTY_REQUEST , "Empty request" );
            }

            string value = "OK";

            var notification = new Notification ();

            // The decoded JSON must be an object so that it casts to Hashtable.
            var hashTable = ( Hashtable )Json.JsonDecode ( requestString );
            // A request that decodes to null returns quietly here with only a trace, so no
            // response is posted from this method.
            if ( hashTable == null )
            {
                Debugging.TRACE_EVENT ( System.Diagnostics.TraceEventType.Warning , 4 , className + subName );
                return;
            }

            notification.FromHashtable ( hashTable );

            if ( notification == null )
            {
                throw new TelvotecException ( TelvotecException.ERROR_CODE.NULL_NOTIFICATION , "Null Notification" );
            }

            // Body is required because it is used either as the text to speak or as the audio file
            // name.
            if ( string.IsNullOrEmpty ( notification.Body ) )
            {
                throw new TelvotecException ( TelvotecException.ERROR_CODE.NULL_NOTIFICATION_BODY , "Empty Notification Body" );
            }

            // Checked before routing is changed, so a disconnected manager is never altered.
            if ( TelvotecGroupManager == null || !TelvotecGroupManager.Connected )
            {
                throw new TelvotecException ( TelvotecException.ERROR_CODE.GROUP_MANAGER_NOT_CONNECTED , "TelvotecGroupManager not connected" );
            }

            // The routing change is made on the shared group manager and is not undone, so it
            // stays in effect for every later playback.
            if ( TelvotecGroupManager.RoutingScheme != RoutingSchemeType.Broadcast )
            {
                Debugging.TRACE_EVENT ( System.Diagnostics.TraceEventType.Critical , 8 , className + subName +
                                        ": everbridge changing to broadcast routing scheme" );
                TelvotecGroupManager.RoutingScheme = RoutingSchemeType.Broadcast;
            }

            // SettingCapPlayTextToSpeech decides whether Body is read aloud or treated as a file
            // name.
            bool playTextToSpeech = DataManager.Instance.SettingCapPlayTextToSpeech;
            if ( playTextToSpeech )
            {
                if ( !playEverbridgeTextToSpeech ( notification.Body ) )
                {
                    throw new TelvotecException ( TelvotecException.ERROR_CODE.INVALID_REQUEST_FORMAT , "Invalid request format" );
                }
            }
            else
            {
                if ( !playEverbridgeNotification ( notification ) )
                {
                    throw new TelvotecException ( TelvotecException.ERROR_CODE.INVALID_REQUEST_FORMAT , "Invalid request format" );
                }
            }

            PostWebListenerClientResponse ( 200 , "OK" , value );
        }

        /// <summary>
        /// Streams the named local file when everything needed is in place. These are: streaming
        /// on, a multicaster present, a configured directory that exists, a non-empty body, and the
        /// file directory\body existing. Any missing condition falls back to remote playback of the
        /// body as a file name. Example: directory "D:\Clips" and body "fire.wav" stream
        /// "D:\Clips\fire.wav"; if that file is missing, the devices are asked to play "fire.wav".
        /// Repeat is always off.
        /// </summary>
        private bool playEverbridgeNotification ( Notification notification )
        {
            const string subName = "::playEverbridgeNotification";
            Debugging.TRACE_EVENT ( System.Diagnostics.TraceEventType.Verbose , 16 , className + subName );

            if ( string.IsNullOrEmpty ( notification.Body ) && string.IsNullOrEmpty ( notification.Title ) )
            {
                // With no body and no title, SettingCapStopOnNull turns the post into a stop of
                // all playback, mirroring the CAP null rule.
                if ( DataManager.Instance.SettingCapStopOnNull )
                {
                    TelvotecGroupManager.Stop ( null );
                    return true;
                }
                else
                    return false;
            }

            bool streamAudio = DataManager.Instance.SettingCapStreamAudio;
            if ( !streamAudio )
            {
                return playEverbridgeNotificationRemote ( notification );
            }

            // Local streaming requires the multicaster even though the play call goes to the group
            // manager.
            if ( AudioMulticaster == null )
            {
                return playEverbridgeNotificationRemote ( notification );
            }

            var fileDirectory = DataManager.Instance.SettingCapStreamAudioFileDirectory;
            if ( string.IsNullOrEmpty ( fileDirectory ) )
            {
                return playEverbridgeNotificationRemote ( notification );
            }

            if ( !Directory.Exists ( fileDirectory ) )
            {
                return playEverbridgeNotificationRemote ( notification );
            }

            if ( string.IsNullOrEmpty ( notification.Body ) )
            {
                return playEverbridgeNotificationRemote ( notification );
            }

            // Unlike the CAP stream path, the body is not tried as a full path first; only the
            // configured directory is searched.
            string filePath = fileDirectory + "\\" + notification.Body;
            if ( !File.Exists ( filePath ) )
            {
                return playEverbridgeNotificationRemote ( notification );
            }

            bool setVolume = DataManager.Instance.SettingCapSetAudioVolume;
            int volume = DataManager.Instance.SettingCapAudioVolume;

            if ( setVolume )
            {
                Debugging.TRACE_EVENT ( System.Diagnostics.TraceEventType.Critical , 8 , className + subName +
                                        ": everbridge setting volume to: " + volume );
            }

            Debugging.TRACE_EVENT ( System.Diagnostics.TraceEventType.Critical , 8 , className + subName +
                                    ": everbridge starting audio file stream" );
            // Plays to the whole group, since Everbridge posts carry no target endpoints.
            TelvotecGroupManager.Play ( filePath , setVolume , volume, false, false);
            return true;
        }

        /// <summary>
        /// Always returns true and starts remote playback of the body as a file name, using the
        /// configured volume and repeat off. It relies on the caller having already confirmed that
        /// TelvotecGroupManager is non-null and connected.
        /// </summary>
        private bool playEverbridgeNotificationRemote ( Notification notification )
        {
            const string subName = "::playEverbridgeNotificationRemote";
            Debugging.TRACE_EVENT ( System.Diagnostics.TraceEventType.Verbose , 16 , className + subName );

            var setVolume = DataManager.Instance.SettingCapSetAudioVolume;
            var volume = DataManager.Instance.SettingCapAudioVolume;

            if ( setVolume )
            {
                Debugging.TRACE_EVENT ( System.Diagnostics.TraceEventType.Critical , 8 , className + subName +
                                        ": everbridge setting volume to: " + volume );
            }

            Debugging.TRACE_EVENT ( System.Diagnostics.TraceEventType.Critical , 8 , className + subName +
                                    ": everbridge starting remote audio file playback" );
            TelvotecGroupManager.PlayRemoteFile ( notification.Body , setVolume , volume, false, false);

            return true;
        }

        /// <summary>
        /// Always returns true after starting group-wide text-to-speech of the given text, with the
        /// configured volume and repeat off. It also relies on the caller's connection check.
        /// </summary>
        private bool playEverbridgeTextToSpeech ( string text )
        {
            const string subName = "::playEverbridgeTextToSpeech";
            Debugging.TRACE_EVENT ( System.Diagnostics.TraceEventType.Verbose , 16 , className + subName );

            var setVolume = DataManager.Instance.SettingCapSetAudioVolume;
            var volume = DataManager.Instance.SettingCapAudioVolume;

            if ( setVolume )
            {
                Debugging.TRACE_EVENT ( System.Diagnostics.TraceEventType.Critical , 8 , className + subName +
                                        ": everbridge setting volume to: " + volume );
            }

            Debugging.TRACE_EVENT ( System.Diagnostics.TraceEventType.Critical , 8 , className + subName +
                                    ": everbridge starting text-to-speech audio stream" );
            TelvotecGroupManager.PlayTextToSpeech ( text , setVolume , volume, false, false);

            return true;
        }

        /// <summary>
        /// Builds one JSON object whose sections are each added only when shouldAddField accepts
        /// the section name for the requested fields. It then posts that object as a 200 response.
        /// </summary>
        private void systemGetV1 ( List<string> fields )
        {
            const string subName = "::systemGetV1";
            Debugging.TRACE_EVENT ( System.Diagnostics.TraceEventType.Verbose , 16 , className + subName );

            string result = string.Empty;

            var hashTable = new Hashtable ();

            // Device Manager
            if ( shouldAddField ( fields , "DeviceManager" ) )
            {
                string[] telvotecFields =
                {
                    "State" ,
                    "Connected" ,
                    "Reconnecting" ,
                    "DelayBetweenDeviceConnects" ,
                    "StartupComplete" ,
                    "SendElapsedMilliseconds" ,
                    "SendCount" ,
                    "ReceiveElapsedMilliseconds" ,
                    "ReceiveCount"
                };
                // Copies the listed properties of the group manager. The resulting table must not
                // already hold "StatusTimerInterval", or the Add below throws ArgumentException.
                var dmHashTable = parseFieldsHashtable ( TelvotecGroupManager , null , telvotecFields );

                // The reported interval is the largest status timer among the server's Telvotec
                // devices and their control sub-devices. For example, intervals 1000 and 500 plus
                // a sub-device at 2000 give "2000"; with no such devices it stays "0".
                var statusTimerInterval = 0.0;
                // Walks the server's own DeviceList, not TelvotecGroupManager.DeviceList as the
                // playback paths do.
                foreach ( ICommunicationsDevice device in DeviceList )
                {
                    if ( !( device is ITelvotecDevice ) ) continue;
                    var telvotecDevice = ( ITelvotecDevice )device;

                    statusTimerInterval = Math.Max ( statusTimerInterval , telvotecDevice.StatusTimerInterval );

                    foreach ( ICommunicationsDevice subDevice in telvotecDevice.DeviceList )
                    {
                        if ( !( subDevice is IControlDevice ) ) continue;
                        var controlDevice = ( IControlDevice )subDevice;

                        statusTimerInterval = Math.Max ( statusTimerInterval , controlDevice.StatusTimerInterval );
                    }
                }

                dmHashTable.Add ( "StatusTimerInterval" , statusTimerInterval.ToString () );

                hashTable.Add ( "DeviceManager" , dmHashTable );
            }

            // Automation Manager
            if ( shouldAddField ( fields , "AutomationManager" ) )
            {
                // This section and the AthocIim one need the group manager's AutomationManager and
                // AthocIimDevice to be non-null. Only the Multicaster section is skipped when its
                // object is absent.
                hashTable.Add ( "AutomationManager" , TelvotecGroupManager.AutomationManager.ToHashtable ());
            }

            // AthocIim
            if ( shouldAddField ( fields , "AthocIim" ) )
            {
                hashTable.Add ( "AthocIim" , TelvotecGroupManager.AthocIimDevice.ToHashtable () );
            }

            // Multicaster
            if ( shouldAddField ( fields , "Multicaster" ) && AudioMulticaster != null )
            {
                hashTable.Add ( "Multicaster" , AudioMulticaster.ToHashtable () );
            }

            // version
            if ( shouldAddField ( fields , "Version" ) )
            {
                // The version reported is that of the assembly containing this code.
                hashTable.Add ( "Version" , Assembly.GetExecutingAssembly ().GetName ().Version.ToString () );
            }

            // connected
            if ( shouldAddField ( fields , "Connected" ) )
            {
                hashTable.Add ( "Connected" , DeviceManager.Connected);
            }

            // The result starts empty, so it ends up holding exactly one encoded object.
            result += Json.JsonEncode ( hashTable );

            PostWebListenerClientResponse ( 200 , "OK" , result );
        }

        #region operation classes

        /// <summary>
        /// Holds one audio playback request decoded from JSON. AttenuationIsValid and RepeatIsValid
        /// become true once their value has been set, which tells an explicit 0 or false apart from
        /// a value that was never given.
        /// </summary>
        private class AudioPlaybackInfoTypeV1
        {
            /// <summary>
            /// The outer class name is used so that trace lines from this class read as coming from
            /// the server.
            /// </summary>
            private const string className = "WebInformationServer";
            private int attenuation = 0;
            private bool repeat = false;

            /// <summary>
            /// Stays Guid.Empty until a guid or uid key is decoded.
            /// </summary>
            public Guid Guid { get; private set; } = default (Guid);
            public string FileKey { get; private set; } = string.Empty;
            public string FileName { get; private set; } = string.Empty;

            public int Attenuation
            {
                get { return attenuation; }
                set
                {
                    attenuation = value;
                    AttenuationIsValid = true;
                }
            }

            public bool AttenuationIsValid { get; private set; } = false;

            public bool Repeat
            {
                get { return repeat; }
                set
                {
                    repeat = value;
                    RepeatIsValid = true;
                }
            }

            public bool RepeatIsValid { get; private set; } = false;

            /// <summary>
            /// A decoded "amplifiers" value replaces this list rather than adding to it.
            /// </summary>
            public ArrayList Amplifiers { get; private set; } = new ArrayList ();

            public AudioPlaybackInfoTypeV1 ()
            {
            }

            public AudioPlaybackInfoTypeV1 ( Guid guid , string fileKey , string fileName )
            {
                Guid = guid;
                FileKey = fileKey;
                FileName = fileName;
            }

            /// <summary>
            /// Reads keys case-insensitively and accepts the aliases guid/uid, name/filename and
            /// repeat/repeaton. Unknown keys are logged and do not count as matches. If no key
            /// matched, including an empty table, it throws ERROR_DECODING_AUDIO. Each value must
            /// have exactly the type cast for it, or an InvalidCastException escapes. A null
            /// hashtable throws when enumerated.
            /// </summary>
            public void FromHashtable ( Hashtable hashtable )
            {
                const string subName = "::FromHashtable";
                Debugging.TRACE_EVENT ( System.Diagnostics.TraceEventType.Verbose , 16 , className + subName );

                bool matched = false;
                foreach ( var obj in hashtable )
                {
                    if ( !( obj is DictionaryEntry ) ) continue;
                    var pair = ( DictionaryEntry )obj;

                    if ( !( pair.Key is string ) ) continue;
                    string key = ( ( string )pair.Key ).ToLower ();

                    switch ( key )
                    {
                        case "guid":
                        case "uid":
                            // The string must be in a format that new Guid() accepts, otherwise a
                            // FormatException escapes.
                            Guid = new Guid ( ( string )pair.Value );
                            matched = true;
                            break;
                        case "key":
                            FileKey = ( string )pair.Value;
                            matched = true;
                            break;
                        case "name":
                        case "filename":
                            FileName = ( string )pair.Value;
                            matched = true;
                            break;
                        case "attenuation":
                            // The value must be a boxed double and is truncated toward zero; for
                            // example 3.7 gives 3 and -2.9 gives -2. A boxed int here would fail
                            // the cast.
                            Attenuation = ( int )( double )pair.Value;
                            matched = true;
                            break;
                        case "repeat":
                        case "repeaton":
                            Repeat = ( bool )pair.Value;
                            matched = true;
                            break;
                        case "amplifiers":
                            Amplifiers = ( ArrayList )pair.Value;
                            matched = true;
                            break;
                        default:
                            Debugging.TRACE_EVENT ( System.Diagnostics.TraceEventType.Warning , 8 , className + subName +
                                                    ": unknown property: " + ( string )pair.Key );
                            break;
                    }
                }

                if ( !matched )
                    throw new TelvotecException ( TelvotecException.ERROR_CODE.ERROR_DECODING_AUDIO , "Failed to decode audio playback info" );
            }
        }

        #endregion

        #endregion
    }
}
