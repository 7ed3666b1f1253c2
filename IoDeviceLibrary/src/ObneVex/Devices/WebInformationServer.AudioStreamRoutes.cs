/*
 * Handles HTTP requests that start and stop audio playback on network speaker devices, and builds
 * device objects from decoded JSON. audioStreamPlayV1 decodes a JSON object or array of playback
 * entries and checks whether all entries name the same file with the same repeat setting. If they
 * do, all devices get one group play call; if not, each device is started on its own. Both play
 * paths look devices up by Guid in DeviceManager.DeviceList, append JSON error fragments to a
 * result string, and add exceptions to a shared error list that the caller raises as one
 * exception. audioStopV1 stops every device on an empty request, or resolves uids through the
 * getUids overloads and uidFromObjectV1 and stops only those.
 */
using static CommonLibrary.Debugging;
using CommonLibrary.Protocol.JSON;
using ObneVex;
using ObneVex.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Forms;
using CommonLibrary.Devices;

namespace ObneVex.Devices
{
    public partial class WebInformationServer : CommonLibrary.Servers.WebInformationServer
    {
        /// <summary>
        /// Handles a play request and posts status 200 with the accumulated result string.
        /// Per-device problems gathered in errorList are raised after the try block as one
        /// exception carrying the whole list. So the OK response is posted only when no entry added
        /// an error; JSON fragments that come without an error entry are still returned in the
        /// body.
        /// </summary>
        private void audioStreamPlayV1(string requestString)
        {
            string mName = "::audioStreamPlayV1";

            TRACE_EVENT(TraceEventType.Verbose, 16, className + mName);

            string resultString = string.Empty;
            // Shared with streamSingleFile and streamSeparateFiles, which append to it instead of
            // throwing, so one bad device does not stop the others from being handled.
            List<TelvotecException> errorList = new List<TelvotecException>();

            try
            {
                // The device manager must be connected before anything is parsed; otherwise the
                // request is rejected at once.
                if (!DeviceManager.Connected)
                {
                    throw new TelvotecException(TelvotecException.ERROR_CODE.DEVICE_MANAGER_NOT_CONNECTED, "Device manager not connected");
                }

                if (string.IsNullOrEmpty(requestString))
                {
                    throw new TelvotecException(TelvotecException.ERROR_CODE.EMPTY_REQUEST, "Empty request");
                }

                List<AudioPlaybackInfoTypeV1> audioPlaybackInfoList = new List<AudioPlaybackInfoTypeV1>();
                // JsonDecode yields a Hashtable for a JSON object and an ArrayList for a JSON
                // array. A single object becomes a one-entry list. Any other result, such as a
                // bare string or number, is rejected as an invalid format below.
                object jsonObject = Json.JsonDecode(requestString);

                if (jsonObject is Hashtable)
                {
                    AudioPlaybackInfoTypeV1 audioPlaybackInfo = new AudioPlaybackInfoTypeV1();

                    audioPlaybackInfo.FromHashtable(jsonObject as Hashtable);
                    audioPlaybackInfoList.Add(audioPlaybackInfo);
                }
                else if (jsonObject is ArrayList)
                {
                    ArrayList arrayList = jsonObject as ArrayList;

                    if (arrayList.Count <= 0)
                    {
                        throw new TelvotecException(TelvotecException.ERROR_CODE.EMPTY_REQUEST, "Empty array list");
                    }

                    // Array elements that are not objects are skipped without error. An array such
                    // as [1,2] produces no entries and then fails the count check below.
                    foreach (object obj in arrayList)
                    {
                        if (obj is Hashtable)
                        {
                            AudioPlaybackInfoTypeV1 audioPlaybackInfo = new AudioPlaybackInfoTypeV1();

                            audioPlaybackInfo.FromHashtable(obj as Hashtable);
                            audioPlaybackInfoList.Add(audioPlaybackInfo);
                        }
                    }
                }
                else
                {
                    throw new TelvotecException(TelvotecException.ERROR_CODE.INVALID_REQUEST_FORMAT, "Invalid request format");
                }

                // This check guarantees that index 0 exists for the first-entry comparisons that
                // follow.
                if (audioPlaybackInfoList == null || audioPlaybackInfoList.Count <= 0)
                {
                    throw new TelvotecException(TelvotecException.ERROR_CODE.INVALID_REQUEST_FORMAT, "Invalid request format");
                }

                // The first entry is the reference for every comparison. An entry's file identity
                // is its FileName, or its FileKey when FileName is empty.
                bool singleFile = true;
                string lastFileName = audioPlaybackInfoList[0].FileName;
                if (string.IsNullOrEmpty(lastFileName))
                {
                    lastFileName = audioPlaybackInfoList[0].FileKey;
                }

                bool repeatIsValid = true;
                bool repeatIsValid0 = audioPlaybackInfoList[0].RepeatIsValid;
                bool repeat0 = audioPlaybackInfoList[0].Repeat;

                bool attenuationIsValid = true;
                bool attenuationIsValid0 = audioPlaybackInfoList[0].AttenuationIsValid;
                int attenuation0 = audioPlaybackInfoList[0].Attenuation;

                // Compares each entry with the first; the first entry also compares with itself
                // and always matches. A different file or different repeat settings break out
                // early and send the request to per-device playback. Attenuation differences only
                // clear attenuationIsValid and do not break, because per-device volumes can still
                // be set before a group play. Example: entries (file x, attenuation -10) and (file
                // x, attenuation -20) keep singleFile and repeatIsValid true but clear
                // attenuationIsValid.
                foreach (AudioPlaybackInfoTypeV1 info in audioPlaybackInfoList)
                {
                    string fileName = info.FileName;
                    if (string.IsNullOrEmpty(fileName))
                    {
                        fileName = info.FileKey;
                    }
                    if (lastFileName != fileName)
                    {
                        singleFile = false;
                        break;
                    }
                    if (repeatIsValid0 != info.RepeatIsValid)
                    {
                        repeatIsValid = false;
                        break;
                    }
                    if (repeatIsValid0)
                    {
                        if (repeat0 != info.Repeat)
                        {
                            repeatIsValid = false;
                            break;
                        }
                    }
                    if (attenuationIsValid0 != info.AttenuationIsValid)
                    {
                        attenuationIsValid = false;
                    }
                    if (attenuationIsValid0)
                    {
                        if (attenuation0 != info.Attenuation)
                        {
                            attenuationIsValid = false;
                        }
                    }

                    // Since every compared name matched, lastFileName ends up holding the common
                    // file name that group playback uses.
                    lastFileName = fileName;
                }

                // Group playback needs one shared file and matching repeat settings; attenuation
                // may still differ per entry.
                if (singleFile && repeatIsValid)
                {
                    // When attenuation differs across entries, each device's volume is set here
                    // one by one. attenuationIsValid0 is cleared so that the later group play call
                    // does not apply one shared volume over these values.
                    if (!attenuationIsValid)
                    {
                        attenuationIsValid0 = false;
                        foreach (AudioPlaybackInfoTypeV1 info in audioPlaybackInfoList)
                        {
                            foreach (ICommunicationsDevice device in DeviceManager.DeviceList)
                            {
                                if (!(device is ITelvotecDevice))
                                {
                                    continue;
                                }
                                ITelvotecDevice telvotecDevice = device as ITelvotecDevice;

                                if (telvotecDevice.Guid == info.Guid)
                                {
                                    if (info.AttenuationIsValid)
                                    {
                                        // The allowed range -100..0 maps to a volume of 0..100
                                        // through 100 + attenuation; for example -25 gives 75. An
                                        // out-of-range value is recorded in errorList under that
                                        // entry's Guid, and the device's volume is left unchanged.
                                        int minValue = -100;
                                        int maxValue = 0;

                                        if ((info.Attenuation < minValue) || (info.Attenuation > maxValue))
                                        {
                                            errorList.Add(new TelvotecException(TelvotecException.ERROR_CODE.INVALID_REQUEST_FORMAT, "Attenuation must be between -100 and 0", info.Guid.ToString()));
                                            continue;
                                        }
                                        telvotecDevice.VolumePercentage = 100 + info.Attenuation;
                                    }

                                    // Device scanning stops once the matching Guid has been
                                    // handled.
                                    break;
                                }
                            }
                        }
                    }
                    else if (attenuationIsValid && attenuationIsValid0)
                    {
                        // When all entries share one valid attenuation, it is range-checked once.
                        // An out-of-range value fails the whole request with an exception, unlike
                        // the per-entry case above, which only records an error.
                        if ((attenuation0 < -100) || (attenuation0 > 0))
                        {
                            throw new TelvotecException(TelvotecException.ERROR_CODE.INVALID_REQUEST_FORMAT, "Attenuation must be between -100 and 0");
                        }
                    }

                    // When the request carries no repeat setting, the group play call is told
                    // explicitly to play once.
                    if (!repeatIsValid0)
                    {
                        repeatIsValid0 = true;
                        repeat0 = false;
                    }

                    // The shared volume is passed as 100 + attenuation0; for example attenuation0
                    // = -30 gives 70. It is applied only while attenuationIsValid0 is still true.
                    resultString += streamSingleFile(audioPlaybackInfoList, lastFileName, attenuationIsValid0, 100 + attenuation0, repeatIsValid0, repeat0, errorList);
                }
                else
                {
                    // Mixed files or mixed repeat settings fall back to starting each device
                    // separately with its own settings.
                    resultString += streamSeparateFiles(audioPlaybackInfoList, errorList);
                }
            }
            catch (FileNotFoundException ex)
            {
                // A FileNotFoundException raised during playback is turned into the
                // audio-file-not-found error code.
                TRACE_EVENT(TraceEventType.Warning, 4, className + mName + ": " + ex.Message);
                throw new TelvotecException(TelvotecException.ERROR_CODE.AUDIO_FILE_NOT_FOUND, ex.Message);
            }
            catch (TelvotecException ex)
            {
                // Errors that already carry an error code are logged and rethrown unchanged, so
                // their codes reach the caller.
                TRACE_EVENT(TraceEventType.Warning, 4, className + mName + ": " + ex.Message);
                throw;
            }
            catch (Exception ex)
            {
                TRACE_EVENT(TraceEventType.Warning, 4, className + mName + ": " + ex.Message);

                // The type of the method that threw decides how the error is mapped. Exceptions
                // from inside System.Guid, for example while parsing a malformed Guid string,
                // become a bad-Guid-format error; everything else becomes an unknown error.
                string targetTypeFullName = ex.TargetSite.ReflectedType.FullName;

                // Do a little massaging of the messages on Guid related errors
                if (targetTypeFullName.StartsWith("System.Guid"))
                {
                    throw new TelvotecException(TelvotecException.ERROR_CODE.GUID_BAD_FORMAT, "Bad Guid format: " + ex.Message);
                }
                throw new TelvotecException(TelvotecException.ERROR_CODE.UNKNOWN_ERROR, ex.Message);
            }

            // The first collected error supplies the code and message, and the full list travels
            // with the exception.
            if (errorList.Count > 0)
            {
                throw new TelvotecException(errorList[0].ErrorCode, errorList[0].ErrorMessage, errorList);
            }

            PostWebListenerClientResponse((int)HttpStatusCode.OK, "OK", resultString);
        }


        /// <summary>
        /// Starts playback on each requested device separately, with that entry's own file, volume
        /// and repeat settings. For each entry it scans every device for a Guid match. A match that
        /// is disconnected, already playing, has no file name or key, or whose file cannot be
        /// resolved marks the entry as invalid; an entry with no connected match is reported as not
        /// found. Returns the concatenated JSON error fragments, each one ending in a comma.
        /// </summary>
        private string streamSeparateFiles(List<AudioPlaybackInfoTypeV1> audioPlaybackInfos, List<TelvotecException> errorList)
        {
            string mName = "::streamSeparateFiles";

            TRACE_EVENT(TraceEventType.Verbose, 16, className + mName);

            string resultString = string.Empty;

            bool deviceFound = false;
            bool deviceInvalid = false;

            foreach (AudioPlaybackInfoTypeV1 info in audioPlaybackInfos)
            {
                // The flags are reset for each entry so that one entry's outcome does not leak
                // into the next.
                deviceFound = false;
                deviceInvalid = false;

                foreach (ICommunicationsDevice device in DeviceManager.DeviceList)
                {
                    if (!(device is ITelvotecDevice))
                    {
                        continue;
                    }
                    ITelvotecDevice telvotecDevice = device as ITelvotecDevice;

                    if (telvotecDevice.Guid == info.Guid)
                    {
                        // A disconnected match adds both a JSON fragment and an error entry;
                        // continue moves on to the next device in the list.
                        if (telvotecDevice.ConnectionState != ConnectionStateType.Connected)
                        {
                            resultString += "{\"Guid\":\"" + info.Guid.ToString() + "\",\"Error\":\"Device not connected\"},";
                            errorList.Add(new TelvotecException(TelvotecException.ERROR_CODE.DEVICE_NOT_CONNECTED, "Device not connected", info.Guid.ToString()));
                            deviceInvalid = true;
                            continue;
                        }
                        deviceFound = true;

                        // A device that is already playing is reported only in errorList, with no
                        // JSON fragment added.
                        if (telvotecDevice.AudioActive)
                        {
                            errorList.Add(new TelvotecException(TelvotecException.ERROR_CODE.ERROR_DEVICE_IS_PLAYING, "Device is playing", info.Guid.ToString()));
                            deviceInvalid = true;
                            continue;
                        }
                        string fileName = info.FileName;
                        if (string.IsNullOrEmpty(fileName))
                        {
                            fileName = info.FileKey;
                        }
                        if (string.IsNullOrEmpty(fileName))
                        {
                            resultString += "{\"Guid\":\"" + info.Guid.ToString() + "\",\"Error\":\"Invalid file name or key\"},";
                            errorList.Add(new TelvotecException(TelvotecException.ERROR_CODE.INVALID_FILENAME_OR_KEY, "Invalid file name or key", info.Guid.ToString()));
                            deviceInvalid = true;
                            continue;
                        }

                        // getAudioStreamFilePath returns an empty string when the name matches no
                        // configured audio file. File.Exists then returns false and the entry gets
                        // a "Cannot find file" fragment.
                        string filePath = getAudioStreamFilePath(fileName);

                        // This case adds a fragment only and no errorList entry, so on its own it
                        // does not make audioStreamPlayV1 throw.
                        if (!File.Exists(filePath))
                        {
                            resultString += "{\"FileName\":\"" + fileName + "\",\"Error\":\"Cannot find file\"},";
                            deviceInvalid = true;
                            continue;
                        }

                        // A matching device that does not implement the network audio interface
                        // makes this cast throw InvalidCastException. audioStreamPlayV1 turns that
                        // into an unknown-error exception.
                        ITelvotecNetworkAudioDevice telvotecNetworkAudioDevice = (ITelvotecNetworkAudioDevice)telvotecDevice;

                        // The volume is 100 + attenuation; for example attenuation -40 plays at 60
                        // percent. Play receives the file name, not the resolved path.
                        telvotecNetworkAudioDevice.Play(fileName, info.AttenuationIsValid, 100 + info.Attenuation, info.RepeatIsValid, info.Repeat);
                    }
                }
                // Entries already reported as invalid are skipped. Only entries that matched no
                // connected device get the "Device not found" fragment and error.
                if (deviceInvalid)
                {
                    continue;
                }
                else if (!deviceFound)
                {
                    resultString += "{\"Guid\":\"" + info.Guid.ToString() + "\",\"Error\":\"Device not found\"},";
                    errorList.Add(new TelvotecException(TelvotecException.ERROR_CODE.DEVICE_NOT_FOUND, "Device not found", info.Guid.ToString()));
                }
            }

            return resultString;
        }

        /// <summary>
        /// Plays one file on a group of devices with a single call. Each entry is checked against
        /// the device list, and connected matches are collected as Guid strings. Disconnected and
        /// unknown devices are reported and left out. A device that is already playing is reported
        /// but is still added to the group, because that check does not set deviceInvalid. Returns
        /// the concatenated JSON error fragments.
        /// </summary>
        private string streamSingleFile(List<AudioPlaybackInfoTypeV1> audioPlaybackInfos, string fileName, bool setVolume = false, int volumePercentage = 0, bool setRepeat = false, bool repeat = false, List<TelvotecException> errorList = null)
        {
            string mName = "::streamSingleFile";

            TRACE_EVENT(TraceEventType.Verbose, 16, className + mName);
            string resultString = string.Empty;

            bool deviceFound = false;
            bool deviceInvalid = false;

            // Guids are collected as strings because the group manager's Play call takes a list of
            // strings.
            List<string> deviceGuids = new List<string>();

            foreach (AudioPlaybackInfoTypeV1 info in audioPlaybackInfos)
            {
                deviceFound = false;
                deviceInvalid = false;

                foreach (ICommunicationsDevice device in DeviceManager.DeviceList)
                {
                    if (!(device is ITelvotecDevice))
                    {
                        continue;
                    }
                    ITelvotecDevice telvotecDevice = device as ITelvotecDevice;

                    if (telvotecDevice.Guid == info.Guid)
                    {
                        // A disconnected match is reported, and continue moves on to the next
                        // device without setting deviceFound.
                        if (telvotecDevice.ConnectionState != ConnectionStateType.Connected)
                        {
                            resultString += "{\"Guid\":\"" + info.Guid.ToString() + "\",\"Error\":\"Device not connected\"},";
                            errorList.Add(new TelvotecException(TelvotecException.ERROR_CODE.DEVICE_NOT_CONNECTED, "Device not connected", info.Guid.ToString()));
                            deviceInvalid = true;
                            continue;
                        }

                        deviceFound = true;

                        if (telvotecDevice.AudioActive)
                        {
                            resultString += "{\"Guid\":\"" + info.Guid.ToString() + "\",\"Error\":\"Device is playing\"},";
                            if (errorList != null)
                            {
                                errorList.Add(new TelvotecException(TelvotecException.ERROR_CODE.ERROR_DEVICE_IS_PLAYING, "Device is playing", info.Guid.ToString()));
                            }
                        }
                    }
                }
                // Only entries whose Guid matched at least one connected device reach the else
                // branch and join the group.
                if (deviceInvalid)
                {
                    continue;
                }
                else if (!deviceFound)
                {
                    resultString += "{\"Guid\":\"" + info.Guid.ToString() + "\",\"Error\":\"Device not found\"},";
                    if (errorList != null)
                    {
                        errorList.Add(new TelvotecException(TelvotecException.ERROR_CODE.DEVICE_NOT_FOUND, "Device not found", info.Guid.ToString()));
                    }
                }
                else
                {
                    deviceGuids.Add(info.Guid.ToString());
                }
            }
            // When entries were given but none qualified, the fragments are returned without
            // resolving the file or playing anything.
            if (deviceGuids.Count <= 0)
            {
                if (audioPlaybackInfos.Count > 0)
                {
                    // Silenty ignore
                    return resultString;
                }
            }
            // The file is resolved by name against the configured audio files. If it is missing,
            // an audio-file-not-found error without a Guid is added and nothing plays.
            string filePath = getAudioStreamFilePath(fileName);

            if (File.Exists(filePath))
            {
                // The group manager receives the full resolved path, whereas per-device playback
                // passes only the name.
                TelvotecGroupManager.Play(deviceGuids, filePath, setVolume, volumePercentage, setRepeat, repeat);
            }
            else
            {
                errorList.Add(new TelvotecException(TelvotecException.ERROR_CODE.AUDIO_FILE_NOT_FOUND, "Audio file not found"));
            }
            return resultString;
        }

        /// <summary>
        /// Resolves a requested file name to one of the configured audio file paths in the
        /// AudioStreamerLibrary.DataManager settings. A setting matches when it equals the name
        /// ignoring case, or when its file-name part equals the name ignoring case. For example,
        /// the name "alarm.wav" matches the setting "audio\Alarm.WAV". Returns the first match in
        /// settings order, or an empty string when nothing matches. A null or empty name skips
        /// every setting and also yields an empty string.
        /// </summary>
        private string getAudioStreamFilePath(string fileName)
        {
            string mName = "::getAudioStreamFilePath";

            TRACE_EVENT(TraceEventType.Verbose, 16, className + mName);

            foreach (string audioPath in AudioStreamerLibrary.DataManager.Instance.SettingAudioFiles)
            {
                string fileName0 = Path.GetFileName(audioPath);
                if (string.IsNullOrEmpty(fileName))
                {
                    continue;
                }
                if (string.Equals(fileName, audioPath, StringComparison.OrdinalIgnoreCase))
                {
                    return audioPath;
                }
                if (fileName.ToLower() == fileName0.ToLower())
                {
                    return audioPath;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Stops playback. An empty body stops all devices; otherwise the body is decoded into
        /// device uids and only those devices are stopped. Uid problems collected as JSON fragments
        /// by getUids are returned in the response body.
        /// </summary>
        private void audioStopV1(string requestString)
        {
            string mName = "::audioStopV1";

            TRACE_EVENT(TraceEventType.Verbose, 16, className + mName);

            string resultString = string.Empty;

            try
            {
                if (!DeviceManager.Connected)
                {
                    throw new TelvotecException(TelvotecException.ERROR_CODE.DEVICE_MANAGER_NOT_CONNECTED, "Device manager not connected");
                }

                if (string.IsNullOrEmpty(requestString))
                {
                    // Casting null to List<int> selects the Stop overload that takes that list
                    // type.
                    TelvotecGroupManager.Stop((List<int>)null);

                    // The empty request string is echoed back as the response body.
                    PostWebListenerClientResponse((int)HttpStatusCode.OK, "OK", requestString);

                    return;
                }

                string errorText = string.Empty;

                // getUids throws when no uid resolves, so Stop is reached only with at least one
                // uid.
                List<string> guidList = getUids(requestString, out errorText);

                resultString += errorText;

                TelvotecGroupManager.Stop(guidList);
            }
            catch (TelvotecException ex)
            {
                TRACE_EVENT(TraceEventType.Warning, 4, className + mName + ": " + ex.Message);
                throw;
            }
            catch (Exception ex)
            {
                TRACE_EVENT(TraceEventType.Warning, 4, className + mName + ": " + ex.Message);
                throw new TelvotecException(TelvotecException.ERROR_CODE.UNKNOWN_ERROR, ex.Message);
            }

            PostWebListenerClientResponse((int)HttpStatusCode.OK, "OK", resultString);
        }

        /// <summary>
        /// Reads a "Uids" entry, with the key compared ignoring case. Its value must be an array
        /// whose elements each carry a guid or uid field. Elements that cannot be decoded are
        /// reported in errorText and skipped, while a uid the group manager does not know aborts
        /// the whole request. Also throws when the key is not "uids", the value is not an array, or
        /// no uid resolves.
        /// </summary>
        private List<string> getUids(DictionaryEntry dictionaryEntry, out string errorText)
        {
            string mName = "::getUids";

            TRACE_EVENT(TraceEventType.Verbose, 16, className + mName);

            // {"Uids":["EE298081-41F3-C784-965C-21BB596E74ED"]}
            errorText = string.Empty;
            List<string> guidList = new List<string>();

            if (!(dictionaryEntry.Key is string))
            {
                throw new TelvotecException(TelvotecException.ERROR_CODE.INVALID_REQUEST_FORMAT, "Invalid request format");
            }
            string key = ((string)dictionaryEntry.Key).ToLower();

            if (key != "uids")
            {
                throw new TelvotecException(TelvotecException.ERROR_CODE.INVALID_REQUEST_FORMAT, "Invalid request format");
            }
            if (!(dictionaryEntry.Value is ArrayList))
            {
                throw new TelvotecException(TelvotecException.ERROR_CODE.MISSING_GUID_ARRAY, "Uids must be an array of objects");
            }

            ArrayList arrayList = dictionaryEntry.Value as ArrayList;

            foreach (object obj in arrayList)
            {
                // uidFromObjectV1 returns an empty string for elements that are not objects or
                // have no guid or uid field.
                string uid = uidFromObjectV1(obj);

                if (string.IsNullOrEmpty(uid))
                {
                    errorText += "{\"Ht\":\"" + Json.JsonEncode(obj) + "\",\"Error\":\"Failed to decode UID\"},";
                    continue;
                }

                // A negative index from GetDeviceIndex means the group manager has no device with
                // this uid.
                if (TelvotecGroupManager.GetDeviceIndex(uid) < 0)
                {
                    errorText += "{\"Ht\":\"" + Json.JsonEncode(obj) + "\",\"Error\":\"Device not found\"},";
                    throw new TelvotecException(TelvotecException.ERROR_CODE.DEVICE_NOT_FOUND, "Device not found");
                }

                guidList.Add(uid);
            }

            if (guidList == null || !(guidList.Count > 0))
            {
                throw new TelvotecException(TelvotecException.ERROR_CODE.ERROR_DECODING_GUID, "Failed to decode GUID");
            }

            return guidList;
        }

        /// <summary>
        /// Handles a stop request whose body is a JSON object. A "Uids" key in any letter case is
        /// passed to the DictionaryEntry overload, and its result replaces guidList. Every other
        /// string key makes the whole object be read as one device description through its guid or
        /// uid field. Throws when the table is null, when a uid cannot be decoded or is unknown, or
        /// when nothing resolves.
        /// </summary>
        private List<string> getUids(Hashtable hashtable, out string errorText)
        {
            string mName = "::getUids";

            TRACE_EVENT(TraceEventType.Verbose, 16, className + mName);

            if (hashtable == null)
            {
                throw new TelvotecException(TelvotecException.ERROR_CODE.INVALID_REQUEST_FORMAT, "Invalid request format");
            }

            errorText = string.Empty;
            List<string> guidList = new List<string>();

            foreach (object obj in hashtable)
            {
                if (!(obj is DictionaryEntry))
                {
                    continue;
                }

                DictionaryEntry dic = (DictionaryEntry)obj;

                if (!(dic.Key is string))
                {
                    continue;
                }
                string key = ((string)dic.Key).ToLower();

                if (key == "uids")
                {
                    guidList = getUids(dic, out errorText);
                    continue;
                }

                // The whole hashtable is passed here rather than the current entry, so the uid
                // comes from the object's guid or uid field whichever key is being visited.
                string uid = uidFromObjectV1(hashtable);

                if (string.IsNullOrEmpty(uid))
                {
                    errorText += "{\"Ht\":\"" + Json.JsonEncode(hashtable) + "\",\"Error\":\"Failed to decode UID\"},";
                    throw new TelvotecException(TelvotecException.ERROR_CODE.ERROR_DECODING_GUID, "Failed to decode GUID");
                }

                if (TelvotecGroupManager.GetDeviceIndex(uid) < 0)
                {
                    errorText += "{\"Ht\":\"" + Json.JsonEncode(hashtable) + "\",\"Error\":\"Device not found\"},";
                    throw new TelvotecException(TelvotecException.ERROR_CODE.DEVICE_NOT_FOUND, "Device not found");
                }

                guidList.Add(uid);
            }
            if (guidList == null || !(guidList.Count > 0))
            {
                throw new TelvotecException(TelvotecException.ERROR_CODE.ERROR_DECODING_GUID, "Failed to decode GUID");
            }

            return guidList;
        }

        /// <summary>
        /// Entry point for uid decoding in stop requests. An object body goes to the Hashtable
        /// overload. For an array body each element is resolved on its own, and unlike the "Uids"
        /// path, both undecodable and unknown uids are only reported in errorText and skipped.
        /// Throws on an empty array, on any other JSON shape, or when no uid resolves.
        /// </summary>
        private List<string> getUids(string requestString, out string errorText)
        {
            string mName = "::getUids";

            TRACE_EVENT(TraceEventType.Verbose, 16, className + mName);

            errorText = string.Empty;
            List<string> guidList = new List<string>();
            object jsonObject = Json.JsonDecode(requestString);

            if (jsonObject is Hashtable)
            {
                guidList = getUids(jsonObject as Hashtable, out errorText);
            }
            else if (jsonObject is ArrayList)
            {
                ArrayList arrayList = jsonObject as ArrayList;

                if (arrayList.Count <= 0)
                {
                    throw new TelvotecException(TelvotecException.ERROR_CODE.EMPTY_REQUEST, "Empty array list");
                }

                foreach (object obj in arrayList)
                {
                    string uid = uidFromObjectV1(obj);

                    if (string.IsNullOrEmpty(uid))
                    {
                        errorText += "{\"Ht\":\"" + Json.JsonEncode(obj) + "\",\"Error\":\"Failed to decode UID\"},";
                        continue;
                    }

                    if (TelvotecGroupManager.GetDeviceIndex(uid) < 0)
                    {
                        errorText += "{\"Ht\":\"" + Json.JsonEncode(obj) + "\",\"Error\":\"UID not found\"},";
                        continue;
                    }

                    guidList.Add(uid);
                }
            }
            else
            {
                throw new TelvotecException(TelvotecException.ERROR_CODE.INVALID_REQUEST_FORMAT, "Invalid request format");
            }
            if (guidList == null || !(guidList.Count > 0))
            {
                throw new TelvotecException(TelvotecException.ERROR_CODE.MISSING_GUID_ARRAY, "Missing GUID Array");
            }

            return guidList;
        }

        /// <summary>
        /// Extracts a uid from a Hashtable, using the first entry met whose key is guid or uid
        /// ignoring case, or from a DictionaryEntry with such a key. Hashtable enumeration order is
        /// not insertion order, so when both keys are present either one may win. Any other input
        /// yields an empty string. A non-string value makes the cast throw; this is logged and an
        /// empty string is returned, so callers treat it as undecodable.
        /// </summary>
        private string uidFromObjectV1(object obj)
        {
            string mName = "::uidFromObjectV1";

            TRACE_EVENT(TraceEventType.Verbose, 16, className + mName);

            try
            {
                if (obj is Hashtable)
                {
                    Hashtable hashtable = obj as Hashtable;

                    foreach (object entryObject in hashtable)
                    {
                        if (!(entryObject is DictionaryEntry))
                        {
                            continue;
                        }

                        DictionaryEntry dictionaryEntry = (DictionaryEntry)entryObject;

                        if (!(dictionaryEntry.Key is string))
                        {
                            continue;
                        }
                        string key = ((string)dictionaryEntry.Key).ToLower();

                        switch (key)
                        {
                            case "guid":
                                return (string)dictionaryEntry.Value;
                            case "uid":
                                return (string)dictionaryEntry.Value;
                        }
                    }
                }
                else if (obj is DictionaryEntry)
                {
                    DictionaryEntry dictionaryEntry = (DictionaryEntry)obj;

                    if (!(dictionaryEntry.Key is string))
                    {
                        return string.Empty;
                    }
                    string key = ((string)dictionaryEntry.Key).ToLower();

                    switch (key)
                    {
                        case "guid":
                            return (string)dictionaryEntry.Value;
                        case "uid":
                            return (string)dictionaryEntry.Value;
                    }
                }
            }
            catch (Exception ex)
            {
                TRACE_EVENT(TraceEventType.Warning, 8, className + mName + ": " + ex.Message);
            }
            return string.Empty;
        }

        /// <summary>
        /// Builds a network device object from a decoded JSON object. Keys are matched ignoring
        /// case, unknown keys are ignored, and missing keys keep the defaults below. The type field
        /// accepts a string or a number, since JSON numbers decode to double, and it decides which
        /// device class is created. A malformed Guid raises an error-decoding-Guid exception; other
        /// failures, such as a field of the wrong JSON type making a cast throw, become an unknown
        /// error.
        /// </summary>
        private ITelvotecNetworkDevice deviceFromHashtableV1(Hashtable hashtable)
        {
            string mName = "::deviceFromHashtableV1";

            TRACE_EVENT(TraceEventType.Verbose, 16, className + mName);

            ITelvotecNetworkDevice telvotecDevice = null;

            try
            {
                // Defaults used when the object lacks these fields; the device type default
                // decides the class created below.
                string ipAddress = "192.168.1.140";
                string subnetMask = "255.255.255.0";
                string ipGatewayAddress = "192.168.1.1";
                TelvotecDeviceTypes telvotecDeviceType = TelvotecDeviceTypes.Ixvilix_Edge;
                SpeakerTypes speakerType = SpeakerTypes.unknown;
                string deviceName = string.Empty;
                double latitude = 0.0;
                double longitude = 0.0;
                string guidString = string.Empty;

                foreach (object obj in hashtable)
                {
                    if (!(obj is DictionaryEntry))
                    {
                        continue;
                    }

                    DictionaryEntry dic = (DictionaryEntry)obj;

                    if (!(dic.Key is string))
                    {
                        continue;
                    }
                    string key = ((string)dic.Key).ToLower();

                    switch (key)
                    {
                        case "guid":
                            guidString = (string)dic.Value;
                            break;
                        case "uid":
                            guidString = (string)dic.Value;
                            break;
                        case "ipaddress":
                            ipAddress = (string)dic.Value;
                            break;
                        case "subnetmask":
                            subnetMask = (string)dic.Value;
                            break;
                        case "ipgatewayaddress":
                            ipGatewayAddress = (string)dic.Value;
                            break;
                        // A type value that fails to convert is logged and the previous value is
                        // kept, so a bad type does not fail the whole request.
                        case "type":
                            try
                            {
                                if (dic.Value is string)
                                {
                                    telvotecDeviceType = getTelvotecType((string)dic.Value);
                                }
                                else if (dic.Value is double)
                                {
                                    telvotecDeviceType = getTelvotecType((double)dic.Value);
                                }
                                else
                                {
                                    TRACE_EVENT(TraceEventType.Warning, 8, className + mName + ": invalid TelvotecDeviceTypes dic.Value: " + dic.Value?.ToString());
                                }
                            }
                            catch (Exception ex)
                            {
                                TRACE_EVENT(TraceEventType.Warning, 8, className + mName + ": invalid TelvotecDeviceTypes: " + dic.Value?.ToString() + ", " + ex.Message);
                            }
                            // These types are not built by this method and are replaced by
                            // TELVOTEC_MNS.
                            if (telvotecDeviceType == TelvotecDeviceTypes.Axis || telvotecDeviceType == TelvotecDeviceTypes.Custom || telvotecDeviceType == TelvotecDeviceTypes.TELVOTEC_RX)
                            {
                                TRACE_EVENT(TraceEventType.Warning, 8, className + mName + ": invalid TelvotecDeviceTypes: " + dic.Value?.ToString());
                                telvotecDeviceType = TelvotecDeviceTypes.TELVOTEC_MNS;
                            }
                            break;
                        case "speakertype":
                            // A speaker type that fails to convert is logged and the value stays
                            // as it was, unknown if no earlier value was set.
                            try
                            {
                                if (dic.Value is string)
                                {
                                    speakerType = getSpeakerType((string)dic.Value);
                                }
                                else if (dic.Value is double)
                                {
                                    speakerType = getSpeakerType((double)dic.Value);
                                }
                                else
                                {
                                    TRACE_EVENT(TraceEventType.Warning, 8, className + mName + ": invalid SpeakerTypes dic.Value: " + dic.Value?.ToString());
                                }
                            }
                            catch (Exception ex)
                            {
                                TRACE_EVENT(TraceEventType.Warning, 8, className + mName + ": invalid SpeakerTypes: " + dic.Value?.ToString() + ", " + ex.Message);
                            }
                            
                            break;
                        case "name":
                            deviceName = (string)dic.Value;
                            break;
                        // Latitude and longitude must be JSON numbers; any other type makes the
                        // double cast throw, which ends in an unknown-error exception.
                        case "latitude":
                            latitude = (double)dic.Value;
                            break;
                        case "longitude":
                            longitude = (double)dic.Value;
                            break;
                    }
                }

                // The type decides which device class is created. Only Ixvilix_Edge gets the Gen2
                // class.
                if (telvotecDeviceType == TelvotecDeviceTypes.Ixvilix_Edge)
                {
                    telvotecDevice = new TelvotecMnsDeviceGen2();
                }
                else
                {
                    telvotecDevice = new TelvotecMnsDevice(telvotecDeviceType);
                }
                // Without a guid or uid field, the device keeps whatever Guid its constructor
                // assigned.
                if (!string.IsNullOrEmpty(guidString))
                {
                    try
                    {
                        telvotecDevice.Guid = new Guid(guidString);
                    }
                    catch (Exception ex)
                    {
                        TRACE_EVENT(TraceEventType.Warning, 8, className + mName + ": " + ex.Message);
                        throw new TelvotecException(TelvotecException.ERROR_CODE.ERROR_DECODING_GUID, ex.Message);
                    }
                }
                telvotecDevice.RemoteIpAddress = ipAddress;
                telvotecDevice.DeviceName = deviceName;
                // Coordinates are rounded to six decimals; for example 12.34567891 becomes
                // 12.345679.
                telvotecDevice.Latitude = Math.Round(latitude, 6);
                telvotecDevice.Longitude = Math.Round(longitude, 6);
                telvotecDevice.SpeakerType = speakerType;
            }
            catch (TelvotecException)
            {
                throw;
            }
            catch (Exception ex)
            {
                TRACE_EVENT(TraceEventType.Warning, 8, className + mName + ": " + ex.Message);
                throw new TelvotecException(TelvotecException.ERROR_CODE.UNKNOWN_ERROR, ex.Message);
            }

            return telvotecDevice;
        }
    }
}
