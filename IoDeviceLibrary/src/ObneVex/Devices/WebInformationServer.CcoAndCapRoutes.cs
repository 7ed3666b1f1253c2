/*
 * Handles web requests that act on Gen2 mass-notifier devices, CCO relays and CAP alerts,
 * answering through PostWebListenerClientResponse or by throwing TelvotecException. The three
 * audio-file helpers walk DeviceManager.DeviceList and touch either every TelvotecMnsDeviceGen2 or
 * only those whose Guid matches the request. They collect per-device failures in the caller's
 * error list and return a comma-joined status string. The CCO routes parse JSON into uid lists and
 * pass them to TelvotecGroupManager to read or set relays. capPostV1 reads a CAP alert from XML
 * and stores it with the group manager, lets parseCapAlertCode switch the shared routing scheme
 * and pick targets, then plays the first Info that yields an event; nameToEndpoint resolves alert
 * codes that are names rather than addresses.
 */
using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using CommonLibrary.Protocol.JSON;
using ObneVex.Utilities;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;
using CommonLibrary.Protocol.XML;
using CommonLibrary.Protocol.XML.CAP;
using System.Linq;
using AudioStreamerLibrary.Devices;
using System.Net;

namespace ObneVex.Devices
{
    public partial class WebInformationServer : CommonLibrary.Servers.WebInformationServer
    {
        /// <summary>
        /// Starts an upload of path to each connected, idle Gen2 device, or only to devices whose
        /// Guid matches guid when one is given, and returns one status entry per device it touched.
        /// Failures go into errorList instead of being thrown, so the caller decides how to report
        /// a partial success. Each error carries the requested guid, not the device's own. A
        /// malformed guid string makes the Guid constructor throw a FormatException before any
        /// device is visited.
        /// </summary>
        private string modifyDeviceAudioFilesV1(string guid, string path, List<TelvotecException> errorList, string description = "")
        {
            const string methodName = "::modifyDeviceAudioFilesV1";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.BRANCH, className + methodName);

            // uid is compared only when guid is non-empty, so its initial value never selects a
            // device.
            Guid uid = new Guid();
            if (!String.IsNullOrEmpty(guid))
            {
                uid = new Guid(guid);
            }
            string response = string.Empty;
            // found stays false when guid is empty, which is also the case where the
            // GUID_NOT_FOUND check below is skipped.
            bool found = false;

            foreach (ICommunicationsDevice device in DeviceManager.DeviceList)
            {
                TelvotecMnsDeviceGen2 telvotecMnsDevice = device as TelvotecMnsDeviceGen2;
                if (telvotecMnsDevice == null)
                {
                    // error: BaseDevice is not a mass notifier compatible device
                    if (device is ITelvotecBase)
                    {
                        // Other ITelvotecBase devices are reported even when a specific guid was
                        // asked for. A targeted request can therefore carry WRONG_GUID_TYPE errors
                        // for unrelated devices.
                        errorList.Add(new TelvotecException(TelvotecException.ERROR_CODE.WRONG_GUID_TYPE, ((ITelvotecBase)device).Guid.ToString() + " not TelvotecMnsDeviceGen2", guid));
                    }
                }
                else
                {
                    // With a guid, every non-matching Gen2 device is skipped here, so the checks
                    // below run only for matching devices; with no guid they run for all Gen2
                    // devices.
                    if (!String.IsNullOrEmpty(guid)) // find the specified device
                    {
                        if (telvotecMnsDevice.Guid != uid)
                        {
                            // not found yet
                            continue;
                        }
                    }

                    // found is set before the connection and transfer checks, so a matching device
                    // that is disconnected or busy still counts as found and adds only its own
                    // error, not GUID_NOT_FOUND.
                    if (!String.IsNullOrEmpty(guid)) // only trigger if looking for a specific device
                    {
                        if (telvotecMnsDevice.Guid == uid)
                        {
                            found = true;
                        }
                    }

                    if (!telvotecMnsDevice.MassNotifierConnected)
                    {
                        // error: mass notifier not connected
                        errorList.Add(new TelvotecException(TelvotecException.ERROR_CODE.MASS_NOTIFIER_NOT_CONNECTED, "Mass notifier not connected", guid));
                    }
                    else if (telvotecMnsDevice.FileTransferStatus.IsActive)
                    {
                        // error: transfer already in progress
                        response += telvotecMnsDevice.Guid.ToString() + ": FTP in progress: " + telvotecMnsDevice.FileTransferStatus.ToString() + ",";
                        // A busy device gets both a status entry in response and an error entry,
                        // so the returned text can name it even though its upload was refused.
                        errorList.Add(new TelvotecException(TelvotecException.ERROR_CODE.TRANSFER_ALREADY_IN_PROGRESS, "FTP already in progress", guid));
                    }
                    else
                    {
                        // Any exception from starting the upload is logged and recorded as
                        // ERROR_WRITTING_AUDIO, and the loop moves on to the next device.
                        try
                        {
                            telvotecMnsDevice.AddRemoteAudioFile(path, description);
                            response += telvotecMnsDevice.Guid.ToString() + " transferring,";
                        }
                        catch (Exception ex)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.ERROR, className + methodName + ": Error transferring audio data to device(" + telvotecMnsDevice.Guid.ToString() + "): " + ex.Message);
                            errorList.Add(new TelvotecException(TelvotecException.ERROR_CODE.ERROR_WRITTING_AUDIO, "Error transferring audio data to device(" + telvotecMnsDevice.Guid.ToString() + ")", guid));
                        }
                    }
                }
            }
            // Only a targeted request can report GUID_NOT_FOUND; an untargeted request on a list
            // with no Gen2 devices simply returns an empty string.
            if (!found && !String.IsNullOrEmpty(guid))
            {
                // error: Guid not found
                errorList.Add(new TelvotecException(TelvotecException.ERROR_CODE.GUID_NOT_FOUND, "Guid not found", guid));
            }

            // Each entry is appended with a trailing comma, so the last one is trimmed: "A
            // transferring,B transferring," becomes "A transferring,B transferring"; an empty
            // response is returned unchanged.
            if (response.Length > 0 && response[response.Length - 1] == ',')
            {
                response = response.Substring(0, response.Length - 1);
            }

            return response;
        }

        /// <summary>
        /// Asks each connected, idle Gen2 device, or only the device matching guid, to remove
        /// fileName, and returns the comma-joined status entries. Unlike the upload helper it keeps
        /// no found flag, so a guid that matches no device adds no GUID_NOT_FOUND error and just
        /// yields an empty string. A device with a transfer already running is listed in the
        /// response but gets no error entry.
        /// </summary>
        private string deleteDeviceAudioFilesV1(string guid, string fileName, List<TelvotecException> errorList)
        {
            const string methodName = "::deleteDeviceAudioFilesV1";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.BRANCH, className + methodName);

            Guid uid = new Guid();
            if (!String.IsNullOrEmpty(guid))
            {
                uid = new Guid(guid);
            }
            string response = string.Empty;

            foreach (ICommunicationsDevice device in DeviceManager.DeviceList)
            {
                TelvotecMnsDeviceGen2 telvotecMnsDevice = device as TelvotecMnsDeviceGen2;

                if (telvotecMnsDevice == null)
                {
                    // error: BaseDevice is not a mass notifier compatible device
                    if (device is ITelvotecBase)
                    {
                        errorList.Add(new TelvotecException(TelvotecException.ERROR_CODE.WRONG_GUID_TYPE, ((ITelvotecBase)device).Guid.ToString() + " not TelvotecMnsDeviceGen2", guid));
                    }
                }
                else
                {
                    if (!String.IsNullOrEmpty(guid)) // find the specified device
                    {
                        if (telvotecMnsDevice.Guid != uid)
                        {
                            // not found yet
                            continue;
                        }
                    }

                    if (!telvotecMnsDevice.MassNotifierConnected)
                    {
                        // error: mass notifier not connected
                        errorList.Add(new TelvotecException(TelvotecException.ERROR_CODE.MASS_NOTIFIER_NOT_CONNECTED, "Mass notifier not connected", guid));
                    }
                    else if (telvotecMnsDevice.FileTransferStatus.IsActive)
                    {
                        // ignore: transfer already in progress
                        response += telvotecMnsDevice.Guid.ToString() + ": FTP in progress: " + telvotecMnsDevice.FileTransferStatus.ToString() + ",";
                    }
                    else
                    {
                        try
                        {
                            telvotecMnsDevice.RemoveRemoteAudioFile(fileName);
                            response += telvotecMnsDevice.Guid.ToString() + " deleting,";
                        }
                        catch (Exception ex)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.ERROR, className + methodName + ": Error deleting audio data to device(" + telvotecMnsDevice.Guid.ToString() + "): " + ex.Message);
                            // A FileNotFoundException from the device is reported as
                            // AUDIO_FILE_NOT_FOUND; any other failure becomes
                            // ERROR_DELETING_AUDIO.
                            if (ex is FileNotFoundException)
                            {
                                errorList.Add(new TelvotecException(TelvotecException.ERROR_CODE.AUDIO_FILE_NOT_FOUND, "Audio not found", guid));
                            }
                            else
                            {
                                errorList.Add(new TelvotecException(TelvotecException.ERROR_CODE.ERROR_DELETING_AUDIO, "FTP delete failed", guid));
                            }
                        }

                        // The loop ends early only after a delete attempt on the matching device;
                        // if that device is disconnected or busy, the loop carries on, and later
                        // non-Gen2 ITelvotecBase devices still add WRONG_GUID_TYPE errors.
                        if (!String.IsNullOrEmpty(guid))
                        {
                            if (telvotecMnsDevice.Guid == uid)
                            {
                                break; // found
                            }
                        }
                    }
                }
            }

            // Drops the comma left by the last entry, as in the upload helper.
            if (response.Length > 0 && response[response.Length - 1] == ',')
            {
                response = response.Substring(0, response.Length - 1);
            }

            return response;
        }

        /// <summary>
        /// Sets the description of the audio file named path on each connected Gen2 device, or only
        /// on the device matching guid, returning comma-joined status entries and putting
        /// per-device failures in errorList. An empty path is rejected by throwing before any
        /// device is visited. Unlike the upload and delete helpers it does not look at
        /// FileTransferStatus, so a device with a transfer in progress is still asked to change the
        /// description.
        /// </summary>
        private string modifyDeviceAudioFileDescriptionV1(string guid, string path, List<TelvotecException> errorList, string description = "")
        {
            const string methodName = "::modifyDeviceAudioFileDescriptionV1";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.BRANCH, className + methodName);

            if (string.IsNullOrEmpty(path))
            {
                throw new TelvotecException(TelvotecException.ERROR_CODE.MISSING_NAME, "Name is null or empty");
            }

            Guid uid = new Guid();
            if (!String.IsNullOrEmpty(guid))
            {
                uid = new Guid(guid);
            }
            string response = string.Empty;
            bool found = false;

            foreach (ICommunicationsDevice device in DeviceManager.DeviceList)
            {
                TelvotecMnsDeviceGen2 telvotecMnsDevice = device as TelvotecMnsDeviceGen2;
                if (telvotecMnsDevice == null)
                {
                    // error: BaseDevice is not a mass notifier compatible device
                    if (device is ITelvotecBase)
                    {
                        errorList.Add(new TelvotecException(TelvotecException.ERROR_CODE.WRONG_GUID_TYPE, ((ITelvotecBase)device).Guid.ToString() + " not TelvotecMnsDeviceGen2", guid));
                    }
                }
                else
                {
                    if (!String.IsNullOrEmpty(guid)) // find the specified device
                    {
                        if (telvotecMnsDevice.Guid != uid)
                        {
                            // not found yet
                            continue;
                        }
                    }

                    if (!telvotecMnsDevice.MassNotifierConnected)
                    {
                        // error: mass notifier not connected
                        errorList.Add(new TelvotecException(TelvotecException.ERROR_CODE.MASS_NOTIFIER_NOT_CONNECTED, "Mass notifier not connected", guid));
                    }
                    else
                    {
                        try
                        {
                            telvotecMnsDevice.SetAudioFileDescription(path, description);
                            response += telvotecMnsDevice.Guid.ToString() + " changing file description,";
                        }
                        catch (Exception ex)
                        {
                            // Failures are logged and recorded with ERROR_WRITTING_AUDIO, the same
                            // code the upload helper uses, and the loop continues with the next
                            // device.
                            Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.ERROR, className + methodName + ": Error transferring audio data to device(" + telvotecMnsDevice.Guid.ToString() + "): " + ex.Message);
                            errorList.Add(new TelvotecException(TelvotecException.ERROR_CODE.ERROR_WRITTING_AUDIO, "Error changing audio description for device(" + telvotecMnsDevice.Guid.ToString() + ")", guid));
                        }

                        // found is set only after a connected device was tried, so a matching
                        // device whose mass notifier is not connected adds both
                        // MASS_NOTIFIER_NOT_CONNECTED and GUID_NOT_FOUND. The break ends the loop
                        // at the first match.
                        if (!String.IsNullOrEmpty(guid)) // only trigger if looking for a specific device
                        {
                            if (telvotecMnsDevice.Guid == uid)
                            {
                                found = true;
                                break;
                            }
                        }
                    }
                }
            }
            if (!found && !String.IsNullOrEmpty(guid))
            {
                // error: Guid not found
                errorList.Add(new TelvotecException(TelvotecException.ERROR_CODE.GUID_NOT_FOUND, "Guid not found", guid));
            }

            // Same trailing-comma trim as in the other helpers.
            if (response.Length > 0 && response[response.Length - 1] == ',')
            {
                response = response.Substring(0, response.Length - 1);
            }

            return response;
        }

        /// <summary>
        /// Answers a relay status query with a JSON-encoded list from
        /// TelvotecGroupManager.GetRelays: all relays when the body is empty, otherwise only those
        /// for the uids parsed from the body. TelvotecExceptions are logged and rethrown unchanged;
        /// any other exception is wrapped as UNKNOWN_ERROR carrying the original message.
        /// </summary>
        private void ccoGetV1(string requestString)
        {
            const string methodName = "::ccoGetV1";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.BRANCH, className + methodName);

            List<TelvotecException> localErrorList = new List<TelvotecException>();

            try
            {
                ArrayList relayList = null;

                // The device manager must be connected before any relay is read; otherwise
                // DEVICE_MANAGER_NOT_CONNECTED is thrown and nothing is posted.
                if (!DeviceManager.Connected) throw new TelvotecException(TelvotecException.ERROR_CODE.DEVICE_MANAGER_NOT_CONNECTED, "Device manager not connected");

                if (string.IsNullOrEmpty(requestString))
                {
                    // Get every CCO relay status
                    relayList = TelvotecGroupManager.GetRelays(null);
                }
                else // requestString in the form of "Uids": [{"Uid": "92CAA2312790064604400100E064C595"}]
                {
                    #region Parse
                    string foundName = string.Empty;

                    // getUids fills foundName as well as returning the uid list; a non-empty
                    // foundName rejects the whole request as GUID_NOT_FOUND rather than returning
                    // a partial list.
                    List<string> foundGuids = getUids(requestString, out foundName);
                    if (!string.IsNullOrEmpty(foundName)) throw new TelvotecException(TelvotecException.ERROR_CODE.GUID_NOT_FOUND, "Guid not found");
                    #endregion

                    // Get some CCO relay statuses
                    relayList = TelvotecGroupManager.GetRelays(foundGuids);
                }

                // The relay list goes out as the JSON body of a 200 reply.
                string response = Json.JsonEncode(relayList);

                PostWebListenerClientResponse(200, "OK", response);
            }
            catch (TelvotecException ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.ERROR, className + methodName + ": " + ex.Message);
                // throw; keeps the original TelvotecException and its error code for the caller
                // after logging it.
                throw;
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.ERROR, className + methodName + ": " + ex.Message);
                // Any other exception is reported as UNKNOWN_ERROR carrying only its message.
                throw new TelvotecException(TelvotecException.ERROR_CODE.UNKNOWN_ERROR, ex.Message);
            }
        }

        /// <summary>
        /// Sets CCO relays from a JSON body that holds a Uids array of {"Uid": ...} objects and a
        /// Ccos array of {"Cco": n, "Value": b} objects; each Ccos entry is applied to every
        /// collected uid through TelvotecGroupManager.SetRelay. Bad array entries are collected in
        /// localErrorList and skipped, while a missing Uids or Ccos key, or no uid at all, aborts
        /// at once. Collected errors are thrown together as INVALID_REQUEST_FORMAT only after the
        /// Ccos loop, so relays set by valid entries stay set even when the request is then
        /// rejected.
        /// </summary>
        private void ccoPostV1(string requestString)
        {
            const string methodName = "::ccoPostV1";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.BRANCH, className + methodName);

            string response = string.Empty;
            List<TelvotecException> localErrorList = new List<TelvotecException>();

            try
            {
                if (!DeviceManager.Connected) throw new TelvotecException(TelvotecException.ERROR_CODE.DEVICE_MANAGER_NOT_CONNECTED, "Device manager not connected");
                if (string.IsNullOrEmpty(requestString)) throw new TelvotecException(TelvotecException.ERROR_CODE.EMPTY_REQUEST, "Empty request");

                #region Parse
                // Anything other than a Hashtable from JsonDecode is rejected as
                // INVALID_REQUEST_FORMAT by the check below.
                object json = Json.JsonDecode(requestString);

                // {"Uids": [{"Uid":"92CAA2312790064604400100E0701DC2"}] }, {"Ccos": [{"Cco":1,"Value":true}]}
                Hashtable jsonTable = json as Hashtable;
                if (jsonTable == null) throw new TelvotecException(TelvotecException.ERROR_CODE.INVALID_REQUEST_FORMAT, "Invalid request format");

                string key = "Uids";
                if (!jsonTable.ContainsKey(key))
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.ERROR, className + methodName + ": object type not supported");
                    throw new TelvotecException(TelvotecException.ERROR_CODE.MISSING_GUID_ARRAY, "Uids must be an array of objects");
                }

                // If Uids is present but not an ArrayList, gAr is null and the foreach throws,
                // which the generic catch reports as UNKNOWN_ERROR.
                ArrayList gAr = jsonTable[key] as ArrayList;

                List<string> foundGuids = new List<string>();
                foreach (object device in gAr)
                {
                    if (!(device is Hashtable))
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.ERROR, className + methodName + ": object type not supported");
                        localErrorList.Add(new TelvotecException(TelvotecException.ERROR_CODE.MISSING_GUID_ARRAY, "Uids must be an array of objects"));
                        continue;
                    }
                    Hashtable gHashTable = device as Hashtable;

                    // Enumerating a Hashtable yields DictionaryEntry items, so each key of one
                    // Uids object is checked in turn; because the key is lower-cased below, "Uid",
                    // "uid" and "UID" are all accepted.
                    foreach (object o in gHashTable)
                    {
                        if (!(o is DictionaryEntry))
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.ERROR, className + methodName + ": object type not supported");
                            localErrorList.Add(new TelvotecException(TelvotecException.ERROR_CODE.MISSING_GUID_ARRAY, "Uids must be an array of objects"));
                            continue;
                        }

                        DictionaryEntry de = (DictionaryEntry)o;
                        if (!(de.Key is string))
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.ERROR, className + methodName + ": object type not supported");
                            localErrorList.Add(new TelvotecException(TelvotecException.ERROR_CODE.MISSING_GUID_ARRAY, "Uids must be an array of objects"));
                            continue;
                        }

                        // key is reused here for the inner field name and is reset to "Ccos"
                        // below. A Uid value that is not a string makes the cast throw, which ends
                        // as UNKNOWN_ERROR.
                        key = ((string)de.Key).ToLower();
                        switch (key)
                        {
                            case "uid":
                                foundGuids.Add((string)de.Value);
                                break;

                            default:
                                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.ERROR, className + methodName + ": key not supported: " + key);
                                localErrorList.Add(new TelvotecException(TelvotecException.ERROR_CODE.KEY_NOT_SUPPORTED, "Key not supported: " + key));
                                break;
                        }
                    }
                }

                // Objects with only unsupported keys leave foundGuids empty, and that aborts the
                // request here, before any relay is set, even though their own errors were only
                // collected.
                if (foundGuids.Count <= 0)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.ERROR, className + methodName + ": object type not supported");
                    throw new TelvotecException(TelvotecException.ERROR_CODE.MISSING_GUID_ARRAY, "Uids must be an array of objects");
                }

                key = "Ccos";
                if (!jsonTable.ContainsKey(key))
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.ERROR, className + methodName + ": object type not supported");
                    throw new TelvotecException(TelvotecException.ERROR_CODE.MISSING_CCO_ARRAY, "Ccos must be an array of objects");
                }
                gAr = jsonTable[key] as ArrayList;
                foreach (object gDevice in gAr)
                {
                    if (!(gDevice is Hashtable))
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.ERROR, className + methodName + ": object type not supported");
                        localErrorList.Add(new TelvotecException(TelvotecException.ERROR_CODE.MISSING_CCO_ARRAY, "Ccos must be an array of objects"));
                        continue;
                    }
                    Hashtable gHashTable = gDevice as Hashtable;

                    // Cco and Value are looked up with ContainsKey and no lower-casing, unlike the
                    // Uid key above.
                    if (!gHashTable.ContainsKey("Cco"))
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.ERROR, className + methodName + ": object type not supported");
                        localErrorList.Add(new TelvotecException(TelvotecException.ERROR_CODE.MISSING_CCO_FIELD, "Cco field is not found"));
                        continue;
                    }

                    if (!gHashTable.ContainsKey("Value"))
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.ERROR, className + methodName + ": object type not supported");
                        localErrorList.Add(new TelvotecException(TelvotecException.ERROR_CODE.MISSING_CCO_VALUE_FIELD, "Cco Value field is not found"));
                        continue;
                    }

                    // Convert accepts numbers or numeric strings for Cco, and booleans,
                    // "true"/"false" strings or numbers for Value, where 0 gives false and any
                    // other number true. A value Convert cannot handle throws and ends as
                    // UNKNOWN_ERROR.
                    int cco = Convert.ToInt32(gHashTable["Cco"]);
                    bool state = Convert.ToBoolean(gHashTable["Value"]);

                    // Each relay command covers the whole uid list at once: {"Ccos":
                    // [{"Cco":1,"Value":true},{"Cco":2,"Value":false}]} makes two SetRelay calls,
                    // each for all uids.
                    TelvotecGroupManager.SetRelay(foundGuids, cco, state);
                }

                // The collected errors travel inside the thrown exception, so each one can be
                // reported.
                if (localErrorList.Count > 0)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.ERROR, className + methodName + ": Invalid request format");
                    throw new TelvotecException(TelvotecException.ERROR_CODE.INVALID_REQUEST_FORMAT, "Invalid request format", localErrorList);
                }
                #endregion

                // Success is a 200 reply with an empty body.
                PostWebListenerClientResponse(200, "OK", string.Empty);
            }
            catch (TelvotecException ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.ERROR, className + methodName + ": " + ex.Message);
                throw;
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.ERROR, className + methodName + ": " + ex.Message);
                throw new TelvotecException(TelvotecException.ERROR_CODE.UNKNOWN_ERROR, ex.Message);
            }
        }

        /// <summary>
        /// Accepts a CAP alert as XML and handles Cancel and AllClear by stopping playback through
        /// TelvotecGroupManager.Stop. Otherwise it plays the first Info block that produces an
        /// event, either as text to speech or as an audio file named in a parameter. Defaults for
        /// volume, repeat and text to speech come from DataManager settings, and alert parameters
        /// can override them per Info. Every reply this method posts is 200 "OK"; every rejection
        /// is a thrown TelvotecException.
        /// </summary>
        private void capPostV1(string requestString)
        {
            const string methodName = "::capPostV1";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.BRANCH, className + methodName);

            if (string.IsNullOrEmpty(requestString)) throw new TelvotecException(TelvotecException.ERROR_CODE.EMPTY_REQUEST, "Empty request");

            string response = "OK";

            CommonLibrary.Protocol.XML.CAP.Alert alert = null;
            using (StringReader s = new StringReader(requestString))
            {
                using (XmlReader reader = XmlReader.Create(s))
                {
                    // MoveToContent skips a declaration, comments and whitespace, so ReadXml
                    // starts on the root element.
                    reader.MoveToContent();
                    alert = new CommonLibrary.Protocol.XML.CAP.Alert();
                    try
                    {
                        // A parse failure is logged and the request is rejected, so a partly read
                        // alert never reaches the checks below. ReadXml logs and swallows an XML
                        // error it can read past, so the reader's state is checked too. The null
                        // check that follows cannot fail once the Alert has been constructed.
                        alert.ReadXml(reader);
                        if (reader.ReadState == ReadState.Error)
                        {
                            throw new XmlException("Invalid request format");
                        }
                    }
                    catch (Exception ex)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.ERROR, ex.Message);
                        throw new TelvotecException(TelvotecException.ERROR_CODE.INVALID_REQUEST_FORMAT, "Invalid request format");
                    }
                }
            }

            if (alert == null) throw new TelvotecException(TelvotecException.ERROR_CODE.NULL_ALERT, "Null Alert");

            // Step: Check for Cancel alert message
            if (!string.IsNullOrEmpty(alert.MsgType)
                && alert.MsgType.ToLower() == Alert.AlertMsgType.Cancel.ToString().ToLower())
            {
                // Cancel is matched against the enum name without regard to case. It stops all
                // groups and returns before Info is checked or the alert is stored, so a Cancel
                // alert needs no Info.
                WriteLine("CAP Cancel alert msgtype received: " + alert.MsgType, TraceEventType.Critical, Debugging.WARNING);
                TelvotecGroupManager.Stop(null);
                PostWebListenerClientResponse((int)HttpStatusCode.OK, "OK", response);

                return;
            }

            // Any non-cancel alert needs at least one Info block, and this is checked before the
            // alert is handed to the group manager.
            if (alert.Info == null || alert.Info.Length == 0)
            {
                throw new TelvotecException(TelvotecException.ERROR_CODE.NULL_ALERT_INFO, "Null Alert Info");
            }

            // The group manager holds the received alerts; its automation runs the CAP message
            // events on them.
            TelvotecGroupManager.AddAlert(alert);

            // Step 1: Parse Alert for multicast groups or unicast devices
            // list will be null if it's a broadcast message
            List<NetworkDeviceEndPoint> targetEndpoints = parseCapAlertCode(alert);

            // Step 2: Parse Alert
            bool triggeredEvent = false;
            // Info blocks are tried in order, and the loop stops at the first one that triggers an
            // event; later blocks are ignored. parseCapAlertCode runs once before the loop, so
            // every Info plays to the same targets. If it throws, for example because the group
            // manager is not connected, the alert has already been added.
            foreach (Info alertInfo in alert.Info)
            {
                // Step: Check for AllClear
                if (!string.IsNullOrEmpty(alertInfo.ResponseType))
                {
                    WriteLine(alertInfo.ResponseType, TraceEventType.Critical, Debugging.WARNING);
                    string lowerCase = alertInfo.ResponseType.ToLower();
                    // AllClear is found by a substring test on the lower-cased ResponseType, so a
                    // value that contains it among other text also stops playback. The break
                    // leaves triggeredEvent true, so no later Info is played.
                    if (lowerCase.Contains(Info.ResponseTypeTypes.AllClear.ToString().ToLower()))
                    {
                        WriteLine("CAP AllClear alert.info.ResponseType received: " + lowerCase, TraceEventType.Critical, Debugging.WARNING);
                        TelvotecGroupManager.Stop(null);
                        triggeredEvent = true;
                        break;
                    }
                }

                // Defaults are read again from DataManager for every Info, so overrides from one
                // Info's parameters do not carry over to the next.
                bool settingsAudioVolume = DataManager.Instance.SettingCapSetAudioVolume;
                int settingsAudioVolumeValue = DataManager.Instance.SettingCapAudioVolume;
                bool settingsAudioRepeat = DataManager.Instance.SettingCapSetAudioRepeat;
                bool settingsAudioRepeatValue = DataManager.Instance.SettingCapAudioRepeat;
                bool playTextToSpeech = DataManager.Instance.SettingCapPlayTextToSpeech;

                Parameter audioParameter = null;

                // Parameters are scanned in order, and later ones win: with two audio parameters
                // whose values end in .wav or .mp3, the last one is kept.
                if (alertInfo.Parameter != null && alertInfo.Parameter.Length > 0)
                {
                    foreach (Parameter parameter in alertInfo.Parameter)
                    {
                        if (string.IsNullOrEmpty(parameter.ValueName)) continue;
                        string lowerCase = parameter.ValueName.ToLower();
                        if (lowerCase == CAP_PLAY_AUDIO_STREAM.ToLower()
                            || lowerCase == CAP_PLAY_AUDIO_REMOTE.ToLower()
                            || lowerCase == CAP_PLAY_AUDIO_DEFAULT.ToLower())
                        {
                            // Only a value ending in .wav or .mp3, in any case, selects the
                            // parameter and turns off text to speech; other values under these
                            // names are skipped without effect.
                            string value = parameter.Value.ToLower();
                            if (value.EndsWith(".wav") || value.EndsWith(".mp3"))
                            {
                                audioParameter = parameter;
                                playTextToSpeech = false;
                            }
                            continue;
                        }
                        if (lowerCase == CAP_AUDIO_REPEAT.ToLower())
                        {
                            // bool.TryParse writes false to the out value when it fails, so an
                            // unreadable repeat value turns the repeat override off, while "True"
                            // or "false" turns it on with that value.
                            if (bool.TryParse(parameter.Value, out settingsAudioRepeatValue))
                            {
                                settingsAudioRepeat = true;
                            }
                            else
                            {
                                settingsAudioRepeat = false;
                            }

                            continue;
                        }
                        if (lowerCase == CAP_AUDIO_VOLUME.ToLower())
                        {
                            // Likewise an unparsable volume turns the volume override off and
                            // leaves the value 0, while "40" turns it on with 40.
                            if (int.TryParse(parameter.Value, out settingsAudioVolumeValue))
                            {
                                settingsAudioVolume = true;
                            }
                            else
                            {
                                settingsAudioVolume = false;
                            }

                            continue;
                        }
                    }
                }

                if (playTextToSpeech)
                {
                    // Step: Check for text in specific fields, in order of priority
                    if (!string.IsNullOrEmpty(alertInfo.Headline))
                    {
                        triggeredEvent = playCapTextToSpeech(alertInfo.Headline, targetEndpoints, settingsAudioVolume, settingsAudioVolumeValue, settingsAudioRepeat, settingsAudioRepeatValue);
                    }
                    else if (!string.IsNullOrEmpty(alertInfo.Description))
                    {
                        triggeredEvent = playCapTextToSpeech(alertInfo.Description, targetEndpoints, settingsAudioVolume, settingsAudioVolumeValue, settingsAudioRepeat, settingsAudioRepeatValue);
                    }
                    else if (!string.IsNullOrEmpty(alertInfo.Instruction))
                    {
                        triggeredEvent = playCapTextToSpeech(alertInfo.Instruction, targetEndpoints, settingsAudioVolume, settingsAudioVolumeValue, settingsAudioRepeat, settingsAudioRepeatValue);
                    }
                    else
                    {
                        // Throwing here ends the whole request, so later Info blocks are not tried
                        // even if one could have played.
                        throw new TelvotecException(TelvotecException.ERROR_CODE.REQUEST_NOT_SUPPORTED, "Request not supported");
                    }
                }
                else
                {
                    // audioParameter can be null here when text to speech was off from the
                    // DataManager setting and no audio parameter was found.
                    triggeredEvent = playCapParameter(audioParameter, targetEndpoints, settingsAudioVolume, settingsAudioVolumeValue, settingsAudioRepeat, settingsAudioRepeatValue);
                }

                if (triggeredEvent) break;
            }

            // No Info produced an event, for instance when every play call returned false, so the
            // request is refused.
            if (!triggeredEvent)
            {
                throw new TelvotecException(TelvotecException.ERROR_CODE.REQUEST_NOT_SUPPORTED, "Request not supported");
            }

            PostWebListenerClientResponse((int)HttpStatusCode.OK, "OK", response);
        }

        /// <summary>
        /// Turns the alert's Code entries into a routing choice on TelvotecGroupManager and returns
        /// unicast targets: null for broadcast or multicast, or a list of device endpoints for
        /// unicast. Each code is parsed as an endpoint address, or failing that resolved as a group
        /// or device name through nameToEndpoint. It is then classed as the multicaster's own
        /// remote endpoint, a multicast group or a known device address. The routing scheme is
        /// shared state and is changed only when it differs, with a trace line each time.
        /// </summary>
        private List<NetworkDeviceEndPoint> parseCapAlertCode(CommonLibrary.Protocol.XML.CAP.Alert alert)
        {
            const string methodName = "::parseCapAlertCode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.BRANCH, className + methodName);

            if (alert == null) throw new TelvotecException(TelvotecException.ERROR_CODE.NULL_ALERT, "Null Alert");

            // The group manager must be connected because this method changes its routing scheme;
            // a null manager is reported the same way.
            if (TelvotecGroupManager == null || !(TelvotecGroupManager.Connected))
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.ERROR, className + methodName + ": TelvotecGroupManager not connected. Can't play CAP audio.");
                throw new TelvotecException(TelvotecException.ERROR_CODE.GROUP_MANAGER_NOT_CONNECTED, "TelvotecGroupManager not connected");
            }

            List<NetworkDeviceEndPoint> targetEndpoints = null;

            /*
See CAP Protocol
Broadcast messages:
<cap:code>FLAME ALL</cap:code>
<cap:code>AMBER SPECIAL ALL</cap:code>

Multicast messages:
<cap:code>FLAME #################</cap:code>
<cap:code>AMBER SPECIAL #################</cap:code>
Notes that code replaces ZONE

Unicast Message
<cap:code>FLAME IP ###.###.###.###</cap:code>
<cap:code>AMBER SPECIAL IP ###.###.###.###</cap:code>
*/

            // ZONE xxxx routingScheme == multicast
            // IP xxxxx:port routingScheme == unicast
            // none routingScheme == broadcast

            #region Alert Code Processing
            if (alert.Code == null || alert.Code.Count <= 0)
            {
                // Broadcast all
                if (TelvotecGroupManager.RoutingScheme != RoutingSchemeType.Broadcast)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.WARNING, className + methodName + ": CAP changing to broadcast routing scheme");
                    TelvotecGroupManager.RoutingScheme = RoutingSchemeType.Broadcast;
                }
            }
            else // parse CAP Alert Code
            {
                List<NetworkDeviceEndPoint> endpointList = new List<NetworkDeviceEndPoint>();
                // broadcast starts true and is cleared only when a code resolves to a multicast
                // group or a known device, so an alert whose codes all fail to resolve falls back
                // to broadcast.
                bool broadcast = true;
                foreach (string value in alert.Code)
                {
                    if (string.IsNullOrEmpty(value)) continue;
                    NetworkDeviceEndPoint endpoint = null;
                    // Codes are lower-cased before parsing, and nameToEndpoint compares against
                    // lower-cased names, so name matching ignores case.
                    string lowerCase = value.ToLower();
                    try
                    {
                        endpoint = NetworkDeviceEndPoint.Parse(lowerCase);
                    }
                    catch (Exception ex)
                    {
                        // it could be a group name
                        endpoint = nameToEndpoint(lowerCase);
                        // A code that is neither a parsable address nor a known name is logged and
                        // skipped.
                        if (endpoint == null)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.ERROR, className + methodName + ": CAP Alert Code exception: " + ex.Message);
                            continue; // continue to next alert code
                        }
                    }

                    try
                    {
                        // A code equal to the multicaster's own remote endpoint forces broadcast
                        // and stops the scan, even if earlier codes had already picked groups or
                        // devices.
                        if (AudioMulticaster.RemoteEndPoint.Equals(endpoint))
                        {
                            broadcast = true;
                            break;
                        }
                        else
                        {
                            // Multicast groups are checked before devices, so an address that is
                            // both a configured group endpoint and a device address is treated as
                            // multicast.
                            if (AudioMulticaster.ContainsEndPoint(endpoint))
                            {
                                broadcast = false;
                                endpointList.Add(endpoint);
                            }
                            else
                            {
                                bool found = false;
                                foreach (ICommunicationsDevice device in TelvotecGroupManager.DeviceList)
                                {
                                    INetworkDevice networkDevice = device as INetworkDevice;
                                    // A device matches when its RemoteIpAddress equals the
                                    // endpoint's AddressString; the port is not compared, and the
                                    // first matching device wins.
                                    if (networkDevice == null) continue;
                                    else if (networkDevice.RemoteIpAddress == endpoint.AddressString)
                                    {
                                        // found valid unicast reception device
                                        if (targetEndpoints == null)
                                        {
                                            targetEndpoints = new List<NetworkDeviceEndPoint>();
                                        }
                                        targetEndpoints.Add(endpoint);
                                        found = true;
                                        broadcast = false;
                                        break;
                                    }
                                }

                                if (!found)
                                {
                                    Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.ERROR, className + methodName + ": CAP speaker endpoint not found: " + endpoint.ToString());
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure while classing one code is logged, and only that code is
                        // skipped.
                        Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.ERROR, className + methodName + ": CAP Alert Code exception: " + ex.Message);
                        // ignore and continue
                    }
                }

                // Precedence is broadcast, then multicast, then unicast: when the codes named both
                // groups and devices, the multicast branch clears targetEndpoints, so only the
                // groups are used.
                if (broadcast)
                {
                    targetEndpoints = null;
                    if (TelvotecGroupManager.RoutingScheme != RoutingSchemeType.Broadcast)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.WARNING, className + methodName + ": CAP changing to broadcast routing scheme");
                        TelvotecGroupManager.RoutingScheme = RoutingSchemeType.Broadcast;
                    }
                }
                else if (endpointList != null && endpointList.Count > 0)
                {
                    targetEndpoints = null;
                    if (TelvotecGroupManager.RoutingScheme != RoutingSchemeType.Multicast)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.WARNING, className + methodName + ": CAP changing to multicast routing scheme");
                        TelvotecGroupManager.RoutingScheme = RoutingSchemeType.Multicast;
                    }

                    // Every multicaster endpoint is disabled first, so only the groups named in
                    // this alert stay enabled and none left on by an earlier alert remain.
                    for (int i = 0; i < AudioMulticaster.EndPointCount; i++)
                    {
                        AudioMulticaster.SetEndPointEnableState(i, false);
                    }

                    int ccount = 0;
                    foreach (NetworkDeviceEndPoint endpoint in endpointList)
                    {
                        try
                        {
                            // A group the multicaster rejects with an exception is logged and
                            // skipped; ccount counts only the groups actually enabled, which the
                            // trace below reports.
                            AudioMulticaster.SetEndPointEnableState(endpoint, true);
                            ccount++;
                        }
                        catch (Exception)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.ERROR, className + methodName + ": CAP group not found: " + endpoint.ToString());
                            // ignore an continue with command string
                        }
                    }
                    Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.WARNING, className + methodName + ": CAP multicast group count: " + ccount.ToString());
                }
                else
                {
                    // Reaching this branch means broadcast was cleared by a device match, so
                    // targetEndpoints holds at least one endpoint.
                    if (TelvotecGroupManager.RoutingScheme != RoutingSchemeType.Unicast)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.WARNING, className + methodName + ": CAP changing to unicast routing scheme");
                        TelvotecGroupManager.RoutingScheme = RoutingSchemeType.Unicast;
                    }
                }
            }
            #endregion

            // The result is null unless the unicast branch was taken.
            return targetEndpoints;
        }

        /// <summary>
        /// Resolves a lower-cased name to an endpoint, first against the group names in
        /// TelvotecGroupManager.MulticastEndPoints, then against device names in its device list.
        /// The first match wins, so a group and a device sharing a name resolve to the group. value
        /// must already be lower-case, as parseCapAlertCode passes it, because only the stored
        /// names are lower-cased here. Returns null after a trace line when nothing matches.
        /// </summary>
        private NetworkDeviceEndPoint nameToEndpoint(string value)
        {
            const string methodName = "::nameToEndpoint";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.BRANCH, className + methodName);

            // Look for same name in array of MulticastEndPoints
            foreach (MulticastEndPoint endpoint in TelvotecGroupManager.MulticastEndPoints)
            {
                if (string.IsNullOrEmpty(endpoint.GroupName)) continue;
                else if (endpoint.GroupName.ToLower() == value)
                {
                    return new NetworkDeviceEndPoint(endpoint.Address, endpoint.Port);
                }
            }

            // Look in device list
            foreach (ICommunicationsDevice device in TelvotecGroupManager.DeviceList)
            {
                INetworkDevice networkDevice = device as INetworkDevice;
                if (networkDevice == null) continue;
                else if (string.IsNullOrEmpty(networkDevice.DeviceName)) continue;
                else if (networkDevice.DeviceName.ToLower() == value)
                {
                    // A device match yields the device's RemoteEndPoint address and port, which
                    // the caller then classes against the multicaster and the device list like any
                    // parsed address.
                    return new NetworkDeviceEndPoint(networkDevice.RemoteEndPoint.Address, networkDevice.RemoteEndPoint.Port);
                }
            }

            Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.ERROR, className + methodName + ": CAP speaker endpoint not found: " + value);
            return null;
        }
    }
}
