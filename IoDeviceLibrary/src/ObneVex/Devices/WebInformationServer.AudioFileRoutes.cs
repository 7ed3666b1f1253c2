/*
 * Serves the audio-file routes of the web command server: it reads files held on remote audio
 * devices and changes their audio or description, manages the shared list of stream audio files,
 * and sets the group and volume for RTP audio streaming. Each route takes the raw JSON request
 * text, decodes it into a Hashtable and rejects empty or non-object input with a
 * TelvotecException. It then works on either every device or only the devices named in a "Uids"
 * list. Per-device failures are collected in a list of TelvotecException and thrown together after
 * all devices have been tried. Only a fully successful request posts a 200 response, built either
 * as a hand-assembled JSON array or by Json.JsonEncode on a Hashtable.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

using CommonLibrary;
using CommonLibrary.Protocol.JSON;
using CommonLibrary.Utilities;

using ObneVex.Devices;
using ObneVex.Utilities;

using NAudio.Telvotec.Devices;
using NAudio.Telvotec.AudioIo;

#endregion

namespace ObneVex.Devices
{
    /// <summary>
    /// Provides an HTTP and WebSocket server for issuing and responding
    /// to remote commands.
    /// </summary>
    public partial class WebInformationServer : CommonLibrary.Servers.WebInformationServer
    {
        #region Private Methods

        /// <summary>
        /// Writes an audio file to remote devices, or only updates a description, and answers with
        /// a JSON array of the per-device results. The fields argument is not read here.
        /// </summary>
        void audioRemoteFilesPutV1(string requestString,
            List<string> fields)
        {
            string
                methodName = "::audioRemoteFilesPutV1";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16,
                className + methodName);


            // A null or empty body is rejected before decoding, so Json.JsonDecode is never given
            // an empty string.
            if (string.IsNullOrEmpty(requestString))
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4,
                   className + methodName + ": null requestString");
                throw new TelvotecException(
                    TelvotecException.ERROR_CODE.EMPTY_REQUEST,
                    "Empty request");
            }

            // Any JSON that does not decode to an object, such as an array or a bare value, leaves
            // hashtable null and is rejected as an invalid format.
            object
                obj = Json.JsonDecode(requestString);

            Hashtable
                hashtable = obj as Hashtable;

            if (hashtable == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4,
                   className + methodName + ": No Hashtable");
                throw new TelvotecException(
                    TelvotecException.ERROR_CODE.INVALID_REQUEST_FORMAT,
                    "Invalid request format");
            }

            // if just name and description, handle special
            if (hashtable.ContainsKey("Name") &&
                hashtable.ContainsKey("Description") &&
                !hashtable.ContainsKey("AudioResource"))
            {
                // A body with Name and Description but no AudioResource changes only the
                // description of an existing file, so no audio file is created and no
                // file-existence check is made on this path.
                audioRemoteFilesPutV1(hashtable,
                    (string)hashtable["Name"], (string)hashtable["Description"]);
            }
            else
            {
                // Every other body must carry AudioResource. A body with only a Name, for example,
                // lands here and is rejected.
                if(!hashtable.ContainsKey("AudioResource"))
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4,
                   className + methodName + ": No Hashtable");
                    throw new TelvotecException(
                        TelvotecException.ERROR_CODE.INVALID_REQUEST_FORMAT,
                        "Invalid request format");
                }

                // The key is looked up before the loop below reuses this variable to hold each
                // lowered entry key, so the reuse does not affect the lookup.
                string
                uidKey = "Uids";

                // Turns the AudioResource content into a local file path. The path must exist on
                // disk before anything is sent to a device, otherwise AUDIO_FILE_NOT_FOUND is
                // thrown with the path as its message.
                string
                    audioFile = createAudioFileFromResource(hashtable);
                
                // only process existing files
                if (!File.Exists(audioFile))
                {
                    throw new TelvotecException(
                        TelvotecException.ERROR_CODE.AUDIO_FILE_NOT_FOUND,
                        audioFile);
                }

                // Description is optional here. Without it an empty string is passed on for every
                // device.
                string
                    descriptionAndName = string.Empty;

                if (hashtable.ContainsKey("Description"))
                {
                    descriptionAndName = (string)hashtable["Description"];
                }

                string
                    jsonString = string.Empty;

                // One list is shared by every modifyDeviceAudioFilesV1 call, which adds its
                // failures to it. This lets all devices be tried before any error is raised.
                List<TelvotecException>
                    errorList = new List<TelvotecException>();

                // Without a Uids list a single call is made with an empty uid, and its result
                // becomes the whole response body.
                if (!hashtable.ContainsKey(uidKey))
                {
                    // set audio to all devices
                    jsonString +=
                        modifyDeviceAudioFilesV1(string.Empty, audioFile,
                        errorList, descriptionAndName) + ",";

                    // if empty so far...
                    if (!jsonString.StartsWith("["))
                    {
                        // If the call returned {"Uid":"a"}, the text is now [{"Uid":"a"},. The
                        // trailing-comma step below then turns it into [{"Uid":"a"}].
                        jsonString = "[" + jsonString;
                    }

                }
                else
                {
                    // The bracket is opened first so each device result can be appended followed
                    // by a comma. An empty Uids array therefore yields the response [].
                    jsonString = "[";

                    // Uids is expected to be a JSON array of objects such as
                    // [{"Uid":"x"},{"Uid":"y"}]. Elements that are not objects are logged and
                    // skipped.
                    ArrayList
                        uidPairs = hashtable[uidKey] as ArrayList;

                    foreach (object uidPairObject in uidPairs)
                    {
                        if (!(uidPairObject is Hashtable))
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Warning, 4,
                                className + methodName +
                                ": object type not supported");
                            continue;
                        }

                        Hashtable
                            uidPair = uidPairObject as Hashtable;
                        // Every key in each object is examined, so an object holding several
                        // entries is processed entry by entry.
                        foreach (object entryObject in uidPair)
                        {
                            if (!(entryObject is DictionaryEntry))
                            {
                                Debugging.TRACE_EVENT(TraceEventType.Warning, 4,
                                    className + methodName +
                                    ": object type not supported");
                                continue;
                            }

                            DictionaryEntry
                                de = (DictionaryEntry)entryObject;

                            if (!(de.Key is string))
                            {
                                Debugging.TRACE_EVENT(TraceEventType.Warning,
                                    4, className + methodName +
                                    ": object type not supported");
                                continue;
                            }

                            // Lower-casing lets "Uid", "UID" or "uid" all match the case below.
                            // Any other key is only logged.
                            uidKey = ((string)de.Key).ToLower();

                            switch (uidKey)
                            {
                                default:
                                    Debugging.TRACE_EVENT(TraceEventType.Warning,
                                        4, className + methodName +
                                        ": key not supported: " + uidKey);
                                    break;
                                // The entry value is cast to string, so a uid must be sent as a
                                // JSON string. Each device result is appended with a trailing
                                // comma.
                                case "uid":

                                    jsonString +=
                                        modifyDeviceAudioFilesV1(
                                        (string)de.Value, audioFile,
                                        errorList, descriptionAndName) + ",";

                                    break;
                            }
                        }
                    }

                }


                // if exceptions found, return them
                if (errorList.Count > 0)
                {
                    // Errors are checked only after every device has been attempted. One failure
                    // discards the whole response and throws ERROR_WRITTING_AUDIO carrying all
                    // collected errors.
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4,
                        className + methodName +
                        ": Error writing audio data to devices.");

                    throw new TelvotecException(
                        TelvotecException.ERROR_CODE.ERROR_WRITTING_AUDIO,
                        "Error writing audio data to devices.", errorList);
                }

                // Removes the comma left after the last appended result. For example, [a,b,
                // becomes [a,b and then [a,b] once the bracket is closed.
                if (jsonString.Length > 0 &&
                    jsonString[jsonString.Length - 1] == ',')
                {
                    jsonString =
                        jsonString.Substring(0, jsonString.Length - 1);
                }

                jsonString += "]";

                // A 200 response is posted only when errorList stayed empty.
                PostWebListenerClientResponse(200, "OK", jsonString);

            }

        }

        /// <summary>
        /// Updates the description of the audio file given by name on all devices or on the listed
        /// uids. It follows the same uid parsing, error collection and array building as the
        /// file-writing overload above.
        /// </summary>
        void audioRemoteFilesPutV1(Hashtable hashtable, string name, string description)
        {
            string
                methodName = "::audioRemoteFilesPutV1";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16,
                className + methodName);


            string
            uidKey = "Uids";

            // response uid string
            string
                jsonString = string.Empty;

            List<TelvotecException>
                errorList = new List<TelvotecException>();

            // With no Uids key, one call with an empty uid covers the whole request, and its
            // returned text becomes the array body.
            if (!hashtable.ContainsKey(uidKey))
            {
                // set description on all devices
                jsonString +=
                    modifyDeviceAudioFileDescriptionV1(string.Empty, name,
                    errorList, description) + ",";

                // if empty so far...
                if (!jsonString.StartsWith("["))
                {
                    jsonString = "[" + jsonString;
                }

            }
            else
            {
                // Each matched uid entry appends one result and a comma, so an empty Uids array
                // produces [].
                jsonString = "[";

                ArrayList
                    uidPairs = hashtable[uidKey] as ArrayList;

                foreach (object uidPairObject in uidPairs)
                {
                    if (!(uidPairObject is Hashtable))
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning, 4,
                            className + methodName +
                            ": object type not supported");
                        continue;
                    }

                    Hashtable
                        uidPair = uidPairObject as Hashtable;
                    foreach (object entryObject in uidPair)
                    {
                        if (!(entryObject is DictionaryEntry))
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Warning, 4,
                                className + methodName +
                                ": object type not supported");
                            continue;
                        }

                        DictionaryEntry
                            de = (DictionaryEntry)entryObject;

                        if (!(de.Key is string))
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Warning, 4,
                                className + methodName +
                                ": object type not supported");
                            continue;
                        }

                        uidKey = ((string)de.Key).ToLower();

                        switch (uidKey)
                        {
                            default:
                                Debugging.TRACE_EVENT(TraceEventType.Warning, 4,
                                    className + methodName +
                                    ": key not supported: " + uidKey);
                                break;
                            // Keys are lower-cased first, so any casing of "uid" reaches this
                            // case. The value is cast to string.
                            case "uid":

                                jsonString +=
                                    modifyDeviceAudioFileDescriptionV1(
                                    (string)de.Value, name,
                                    errorList, description) + ",";

                                break;
                        }
                    }
                }

            }


            // if exceptions found, return them
            if (errorList.Count > 0)
            {
                // As with the file upload, any single device failure turns the whole request into
                // ERROR_WRITTING_AUDIO carrying every collected error.
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4,
                    className + methodName +
                    ": Error writing audio data to devices.");

                throw new TelvotecException(
                    TelvotecException.ERROR_CODE.ERROR_WRITTING_AUDIO,
                    "Error writing audio data to devices.", errorList);
            }

            // Drops the final comma so that, for example, [x, becomes [x] after the closing
            // bracket.
            if (jsonString.Length > 0 &&
                jsonString[jsonString.Length - 1] == ',')
            {
                jsonString =
                    jsonString.Substring(0, jsonString.Length - 1);
            }

            jsonString += "]";

            PostWebListenerClientResponse(200, "OK", jsonString);

        }

        /// <summary>
        /// Lists the remote audio files of every device. A null uid list makes getRemoteAudioFiles
        /// walk all devices.
        /// </summary>
        void audioRemoteFilesGetV1()
        {
            string
                methodName = "::audioRemoteFilesGetV1";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16,
                className + methodName);



            // Get all remote files

            try
            {

                // response string
                string
                    jsonString = string.Empty;

                // response array error
                string
                    errorText;

                List<TelvotecException>
                    errorList;

                // response object
                Hashtable
                    hashtableResponse = getRemoteAudioFiles(null, out errorText,
                        out errorList);

                // Errors from individual devices are raised only after every device has been read.
                if (errorList.Count > 0)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4,
                        className + methodName +
                        ": Error writing audio data to devices.");

                    throw new TelvotecException(
                        TelvotecException.ERROR_CODE.ERROR_GETTING_AUDIO,
                        "Error getting remote audio files.", errorList);
                }

                // The response has the form
                // {"RemoteAudioFiles":[{"Uid":...,"AudioFiles":[...]},...]}.
                jsonString = Json.JsonEncode(hashtableResponse);

                PostWebListenerClientResponse(200, "OK", jsonString);

            }
            catch (Exception ex)
            {
                throw new TelvotecException(
                    TelvotecException.ERROR_CODE.UNKNOWN_ERROR, ex.Message);
            }

        }

        /// <summary>
        /// Lists remote audio files for the uids named in the request body. The fields argument is
        /// not read here.
        /// </summary>
        void audioRemoteFilesGetV1(string requestString,
            List<string> fields)
        {
            string
                methodName = "::audioRemoteFilesGetV1";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16,
                className + methodName);


            if (string.IsNullOrEmpty(requestString))
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4,
                   className + methodName + ": null requestString");
                throw new TelvotecException(
                    TelvotecException.ERROR_CODE.EMPTY_REQUEST,
                    "Empty request");
            }

            object
                obj = Json.JsonDecode(requestString);

            Hashtable
                hashtable = obj as Hashtable;

            string
                jsonString = string.Empty;



            // if null, revert to full method
            if (hashtable == null)
            {
                // A body that does not decode to a JSON object is answered with the full listing
                // for all devices instead of being rejected.
                audioRemoteFilesGetV1();


                // else get specific info
            }
            else
            {


                // specific uids
                string
                    errorText;

                // The uid list is parsed again from the raw request text rather than from the
                // decoded hashtable. An empty result makes getRemoteAudioFiles fall back to all
                // devices.
                List<string>
                    uidList = getUids(requestString, out errorText);

                // response array error
                string
                    errorText2;

                List<TelvotecException>
                    errorList;

                // Any uid that is not found, or that names a device unable to play remote files,
                // adds an entry to errorList and causes the throw below.
                Hashtable
                    hashtableResponse =
                    getRemoteAudioFiles(uidList, out errorText2,
                        out errorList);

                // The parse text is combined with the lookup text, but only errorList decides the
                // outcome and only hashtableResponse is sent.
                errorText2 += errorText;

                if (errorList.Count > 0)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4,
                        className + methodName +
                        ": Error writing audio data to devices.");

                    throw new TelvotecException(
                        TelvotecException.ERROR_CODE.ERROR_GETTING_AUDIO,
                        "Error getting remote audio files.", errorList);
                }

                jsonString = Json.JsonEncode(hashtableResponse);

                PostWebListenerClientResponse(200, "OK", jsonString);

            }
        }

        /// <summary>
        /// Builds a Hashtable with one key, RemoteAudioFiles, whose value is an array of {Uid,
        /// AudioFiles} objects, one per reported device. Per-device failures go into errorList, and
        /// errorText gathers hand-built JSON fragments for uids that fail. Both out values are
        /// always assigned, even when no device matches.
        /// </summary>
        Hashtable getRemoteAudioFiles(List<string> uids, out string errorText,
            out List<TelvotecException> errorList)
        {
            string
                methodName = "::getRemoteAudioFiles";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16,
                className + methodName);


            // response array error
            errorText = string.Empty;

            errorList = new List<TelvotecException>();



            // response object
            Hashtable
                hashtableResponse = new Hashtable();

            // response object array
            ArrayList
                audioRemoteFilesArray = new ArrayList();



            // if no uids are submitted, return all uids
            if ((uids == null) || !(uids.Count > 0))
            {
                //get uids
                foreach (CommonLibrary.Devices.ICommunicationsDevice device in
                    TelvotecGroupManager.DeviceList)
                {
                    // All-devices path. Every ITelvotecDevice that also implements
                    // IRemoteAudioPlayer is reported. Devices lacking either interface are left
                    // out without adding an error.
                    ITelvotecDevice
                        oDevice = device as ITelvotecDevice;

                    // Only devices that implement ITelvotecDevice are reported. Other
                    // communication devices are skipped silently.
                    if (oDevice == null)
                    {
                        continue;
                    }

                    // rebuild array for each device
                    try
                    {
                        // response object
                        Hashtable
                            hashtableObject = new Hashtable();

                        // The uid is the Guid in its default string form, which is the same form
                        // the specific-uid path compares against.
                        hashtableObject.Add("Uid",
                            oDevice.Guid.ToString());

                        // response object
                        ArrayList
                            arrayObject = new ArrayList();

                        IRemoteAudioPlayer
                            iRap = device as IRemoteAudioPlayer;

                        // this shouldn't be possible, but just in case
                        if (iRap == null)
                        {
                            continue;
                        }

                        // Each file is converted to a Hashtable so that Json.JsonEncode can
                        // serialise it.
                        foreach (AudioFileInfoType afi in iRap.RemoteAudioFiles)
                        {
                            arrayObject.Add(afi.ToHashtable());
                        }

                        hashtableObject.Add("AudioFiles", arrayObject);

                        audioRemoteFilesArray.Add(hashtableObject);

                    }
                    catch (Exception ex)
                    {
                        // A failure on one device records an UNKNOWN_ERROR with an empty uid and
                        // the loop moves on. A device that throws partway is not added to the
                        // array.
                        Debugging.TRACE_EVENT(TraceEventType.Verbose, 16,
                            className + methodName + ": " + ex.Message);
                        errorList.Add(new TelvotecException(
                            TelvotecException.ERROR_CODE.UNKNOWN_ERROR,
                            ex.Message, string.Empty));
                    }
                }

                // The key is added even when no device qualifies, so the caller always receives
                // RemoteAudioFiles, possibly as an empty array.
                hashtableResponse.Add("RemoteAudioFiles",
                    audioRemoteFilesArray);

                return hashtableResponse;

                // specific uid requests
            }
            else
            {
                // Specific-uid path. Each requested uid is matched in turn against the whole
                // device list, so a uid given twice is reported twice.
                foreach (string uid in uids)
                {
                    // Tracks whether this uid matched any device, so that an unmatched uid can be
                    // reported as DEVICE_NOT_FOUND.
                    bool
                        bOk = false;

                    //get uids
                    foreach (CommonLibrary.Devices.ICommunicationsDevice
                        device in TelvotecGroupManager.DeviceList)
                    {
                        ITelvotecDevice
                            oDevice = device as ITelvotecDevice;

                        if (oDevice == null)
                        {
                            continue;
                        }

                        // This is an ordinal string comparison against Guid.ToString(), which
                        // gives lowercase hyphenated digits. An uppercase or brace-wrapped uid
                        // will not match.
                        if (oDevice.Guid.ToString() != uid)
                        {
                            continue;
                        }

                        // rebuild array for each device
                        try
                        {
                            // Set as soon as the Guid matches, so a device that then throws or
                            // lacks remote playback is reported with that error and not as
                            // DEVICE_NOT_FOUND.
                            bOk = true;

                            // response object
                            Hashtable
                                hashtableObject = new Hashtable();

                            hashtableObject.Add("Uid",
                                oDevice.Guid.ToString());

                            // response object
                            ArrayList
                                arrayObject = new ArrayList();

                            IRemoteAudioPlayer
                                iRap = device as IRemoteAudioPlayer;

                            // this shouldn't be possible, but just in case
                            if (iRap == null)
                            {
                                // A matched device without remote playback records both an error
                                // fragment and a REMOTE_AUDIO_PLAY_NOT_SUPPORTED exception, then
                                // stops scanning for this uid.
                                errorText += "{\"Guid\":\"" + uid + "\"," + 
                                    "\"Error\":\"Invalid device type\"},";
                                errorList.Add(new TelvotecException(
                                    TelvotecException.ERROR_CODE.REMOTE_AUDIO_PLAY_NOT_SUPPORTED,
                                    "Remote file playback not supported",
                                    uid));
                                break;
                            }

                            foreach (AudioFileInfoType afi in iRap.RemoteAudioFiles)
                            {
                                arrayObject.Add(afi.ToHashtable());
                            }

                            hashtableObject.Add("AudioFiles", arrayObject);

                            audioRemoteFilesArray.Add(hashtableObject);
                            // Stops scanning once the uid has been served, so only the first
                            // device with that Guid is reported.
                            break;


                        }
                        catch (Exception ex)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Error, 2,
                                className + methodName + ": " + ex.Message);
                            // The exception keeps the uid. Because there is no break here, the
                            // scan continues through the rest of the device list.
                            errorList.Add(new TelvotecException(
                                TelvotecException.ERROR_CODE.UNKNOWN_ERROR,
                                ex.Message, uid));
                        }
                    }

                    // errorText receives a fragment such as {"Guid":"u","Error":"Device not
                    // found"}, with a trailing comma, for every uid that matched nothing.
                    if (!bOk)
                    {
                        errorText += "{\"Guid\":\"" + uid + "\"," +
                            "\"Error\":\"Device not found\"},";
                        errorList.Add(new TelvotecException(
                            TelvotecException.ERROR_CODE.DEVICE_NOT_FOUND,
                            "Device not found", uid));
                    }


                }

                // Found devices are still returned alongside any errors. The callers shown here
                // throw whenever errorList is non-empty.
                hashtableResponse.Add("RemoteAudioFiles", audioRemoteFilesArray);

                return hashtableResponse;
            }
        }

        /// <summary>
        /// Answers with the stream audio files held by TelvotecGroupManager, as
        /// {"AudioStreamFiles":[...]}.
        /// </summary>
        void audioStreamFilesGetV1()
        {
            string
                methodName = "::audioStreamFilesGetV1";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16,
                className + methodName);


            try
            {

                // response string
                string
                    jsonString = string.Empty;

                // response object
                Hashtable
                    hashtableResponse = new Hashtable();

                // response array
                List<AudioFileInfoType>
                    files = TelvotecGroupManager.GetAudioStreamFiles();

                ArrayList
                    fileArray = new ArrayList();


                // Each entry is sent as its ToString text, not as the Hashtable form used for
                // remote files. No files gives an empty array.
                for (int i = 0; i < files.Count; i++)
                {
                    fileArray.Add(files[i].ToString());
                }

                hashtableResponse.Add("AudioStreamFiles", fileArray);


                jsonString = Json.JsonEncode(hashtableResponse);



                PostWebListenerClientResponse(200, "OK", jsonString);

            }
            catch (Exception ex)
            {
                throw new TelvotecException(
                    TelvotecException.ERROR_CODE.UNKNOWN_ERROR, ex.Message);
            }

        }

        /// <summary>
        /// Deletes one stream audio file named by FileName and answers with the files that remain,
        /// in the same form as the stream-file listing.
        /// </summary>
        void audioStreamFilesDeleteV1(string requestString)
        {
            string
                methodName = "::audioStreamFilesDeleteV1";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16,
                className + methodName);



            // Validation errors are thrown before the try block, so they reach the caller with
            // their own error codes rather than being wrapped.
            if (string.IsNullOrEmpty(requestString))
            {
                throw new TelvotecException(
                    TelvotecException.ERROR_CODE.EMPTY_REQUEST,
                    "Empty request");
            }

            object
                obj = Json.JsonDecode(requestString);

            Hashtable
                hashtable = obj as Hashtable;

            if (hashtable == null)
            {
                throw new TelvotecException(
                    TelvotecException.ERROR_CODE.INVALID_REQUEST_FORMAT,
                    "Invalid request format");
            }

            // A missing FileName gets its own MISSING_FILENAME code instead of a generic format
            // error.
            if (!hashtable.ContainsKey("FileName"))
            {
                throw new TelvotecException(
                    TelvotecException.ERROR_CODE.MISSING_FILENAME,
                    "Missing FileName parameter");
            }



            try
            {

                // A non-string FileName value fails this cast, and the general catch below reports
                // it as UNKNOWN_ERROR.
                string
                    fileName = (string)hashtable["FileName"];

                // The file list is read only after the delete, so the response shows what is left.
                TelvotecGroupManager.DeleteAudioStreamFile(
                    fileName, true);


                // response string
                string
                    jsonString = string.Empty;

                // remaining files
                List<AudioFileInfoType>
                    files = TelvotecGroupManager.GetAudioStreamFiles();

                // response object
                hashtable = new Hashtable();

                // response array
                ArrayList
                    fileArray = new ArrayList();


                // Remaining files are sent as ToString text, matching the stream listing route.
                for (int i = 0; i < files.Count; i++)
                {
                    fileArray.Add(files[i].ToString());
                }

                hashtable.Add("AudioStreamFiles", fileArray);


                jsonString = Json.JsonEncode(hashtable);

                PostWebListenerClientResponse(200, "OK", jsonString);

            }
            catch (FileNotFoundException)
            {
                // A missing file from the delete call is mapped to AUDIO_FILE_NOT_FOUND.
                throw new TelvotecException(
                    TelvotecException.ERROR_CODE.AUDIO_FILE_NOT_FOUND,
                    "Audio file not found");
            }
            catch (TelvotecException)
            {
                // Rethrows TelvotecException unchanged, keeping its code and stack. Without this
                // clause the general catch below would rewrap it as UNKNOWN_ERROR.
                throw;
            }
            catch (Exception ex)
            {
                throw new TelvotecException(
                    TelvotecException.ERROR_CODE.UNKNOWN_ERROR, ex.Message);
            }

        }

        /// <summary>
        /// Adds an audio file built from the request's resource to the stream file list, then
        /// answers with the updated list.
        /// </summary>
        void audioStreamFilesPostV1(string requestString)
        {
            string
                methodName = "::audioStreamFilesPostV1";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16,
                className + methodName);


            if (string.IsNullOrEmpty(requestString))
            {

                Debugging.TRACE_EVENT(TraceEventType.Warning, 4,
                   className + methodName + ": null requestString");

                throw new TelvotecException(
                    TelvotecException.ERROR_CODE.EMPTY_REQUEST,
                    "Empty request");
            }

            object
                obj = Json.JsonDecode(requestString);

            Hashtable
                hashtable = obj as Hashtable;

            if (hashtable == null)
            {

                Debugging.TRACE_EVENT(TraceEventType.Warning, 4,
                   className + methodName + ": No Hashtable");

                throw new TelvotecException(
                    TelvotecException.ERROR_CODE.INVALID_REQUEST_FORMAT,
                    "Invalid request format");
            }


            // The resource becomes a local file path, and the file must exist on disk before it is
            // added.
            string
                audioFile = createAudioFileFromResource(hashtable);

            // only process existing files
            if (!File.Exists(audioFile))
            {
                throw new TelvotecException(
                    TelvotecException.ERROR_CODE.AUDIO_FILE_NOT_FOUND,
                    audioFile);
            }

            try
            {
                // Both failure types of the add call are reported as AUDIO_FILE_NOT_FOUND using
                // the original message.
                TelvotecGroupManager.AddAudioStreamFile(audioFile);
            }
            catch (ArgumentNullException ex)
            {
                throw new TelvotecException(
                    TelvotecException.ERROR_CODE.AUDIO_FILE_NOT_FOUND,
                    ex.Message);
            }
            catch (FileNotFoundException ex)
            {
                throw new TelvotecException(
                    TelvotecException.ERROR_CODE.AUDIO_FILE_NOT_FOUND,
                    ex.Message);
            }


            string
                jsonString = string.Empty;

            // get stream files
            try
            {

                // response object
                List<AudioFileInfoType>
                    files = TelvotecGroupManager.GetAudioStreamFiles();

                // response object
                hashtable = new Hashtable();

                // response array
                ArrayList
                    fileArray = new ArrayList();


                // The list is read again after the add, so the response includes the new file when
                // the add succeeded.
                for (int i = 0; i < files.Count; i++)
                {
                    fileArray.Add(files[i].ToString());
                }

                // If the list is still empty, the method returns without posting any response.
                if(!(fileArray.Count > 0))
                {
                    return;
                }

                hashtable.Add("AudioStreamFiles", fileArray);

                jsonString = Json.JsonEncode(hashtable);

                PostWebListenerClientResponse(200, "OK", jsonString);
                return;

            }
            catch (Exception ex)
            {
                throw new TelvotecException(
                    TelvotecException.ERROR_CODE.UNKNOWN_ERROR, ex.Message);
            }

            if (jsonString.Length > 0 &&
                jsonString[jsonString.Length - 1] == ',')
            {
                jsonString =
                    jsonString.Substring(0, jsonString.Length - 1);
            }

            jsonString += "]";


            PostWebListenerClientResponse(200, "OK", jsonString);

        }



        /// <summary>
        /// Chooses the device group for RTP streaming and may set its volume from an attenuation in
        /// dB, then answers 200 with an empty body.
        /// </summary>
        void audioStreamRtpV1(string requestString)
        {
            string
                methodName = "::audioStreamRtpV1";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16,
                className + methodName);


            if (string.IsNullOrEmpty(requestString))
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4,
                   className + methodName + ": null requestString");
                throw new TelvotecException(
                    TelvotecException.ERROR_CODE.EMPTY_REQUEST,
                    "Empty request");
            }

            // The device manager must be connected. This check comes before the body is decoded,
            // so a malformed body sent while disconnected is reported as
            // DEVICE_MANAGER_NOT_CONNECTED.
            if (!DeviceManager.Connected)
            {
                throw new TelvotecException(
                    TelvotecException.ERROR_CODE.DEVICE_MANAGER_NOT_CONNECTED,
                    "Device manager not connected");
            }

            object
                obj = Json.JsonDecode(requestString);

            Hashtable
                hashtable = obj as Hashtable;

            if (hashtable == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4,
                   className + methodName + ": No Hashtable");
                throw new TelvotecException(
                    TelvotecException.ERROR_CODE.INVALID_REQUEST_FORMAT,
                    "Invalid request format");
            }


            // Collects uid parse text from getUids, but this text is not part of the posted
            // response.
            string
                jsonBase = string.Empty;

            // uid handling
            string
                args = string.Empty;

            string
                errorText = string.Empty;

            List<string>
                uidList = null;

            // get uid list
            foreach (object entryObject in hashtable)
            {
                // Scans the decoded object for the first key equal to "uids" in any casing. Only
                // that entry is parsed and any later matches are ignored.
                if (!(entryObject is DictionaryEntry))
                {
                    continue;
                }

                DictionaryEntry
                    de = (DictionaryEntry)entryObject;

                if (!(de.Key is string))
                {
                    continue;
                }

                string
                    key = ((string)de.Key).ToLower();

                if (key == "uids")
                {
                    uidList = getUids(de, out errorText);
                    break;
                }

            }

            // open all devices if no uidlist was submitted
            if (uidList == null)
            {
                // With no uids entry, or a null parse result, every device uid known to
                // TelvotecGroupManager forms the group.
                uidList = TelvotecGroupManager.GetDeviceUids();
            }

            jsonBase += errorText;

            // set device sound group
            TelvotecGroupManager.SetArbitraryGroup(uidList);

            // Despite its name, this holds the requested attenuation in dB until it is offset into
            // a percentage below.
            int
                volumePercentage = 0;



            // send volume if newly submitted
            if (hashtable.ContainsKey("Attenuation"))
            {
                // in dB
                volumePercentage = (int)(double)hashtable["Attenuation"];



                // The group has already been set above, so an out-of-range attenuation is rejected
                // after the group change has been made. The unboxing cast requires a boxed double,
                // and the int conversion truncates toward zero, so -20.7 becomes -20.
                if (volumePercentage < -100 || volumePercentage > 0)
                {
                    throw new TelvotecException(
                        TelvotecException.ERROR_CODE.INVALID_ATTENUATION,
                        "Attenuation must be between -100 and 0");
                }

                // Maps dB onto percent by adding 100. For example, -20 gives 80, 0 gives 100 and
                // -100 gives 0.
                TelvotecGroupManager.VolumePercentage =
                    100 + volumePercentage;

                // Each uid is looked up in DeviceManager.DeviceList, not in
                // TelvotecGroupManager.DeviceList. Uids with no matching device are skipped
                // silently.
                foreach (string uid in uidList)
                {
                    foreach (CommonLibrary.Devices.ICommunicationsDevice device
                        in DeviceManager.DeviceList)
                    {
                        ITelvotecDevice
                            oDevice = device as ITelvotecDevice;

                        if (oDevice == null)
                        {
                            continue;
                        }

                        // Matching uses the default Guid string form, so the uid must be lowercase
                        // and hyphenated to match. Only the first matching device is updated.
                        if (oDevice.Guid.ToString() != uid)
                        {
                            continue;
                        }

                        // set individual (not sure this is actually needed)
                        oDevice.VolumePercentage =
                            100 + volumePercentage;
                        break;
                    }
                }
            }



            // build return string
            string
                data = string.Empty;

            // The body is always empty, even when the uid parse reported problems.
            PostWebListenerClientResponse(200, "OK", data);

        }

        /// <summary>
        /// Decodes and validates the request text, then creates the audio file through the
        /// Hashtable overload. The decoded object is passed back so the caller can read other
        /// fields without decoding again.
        /// </summary>
        string createAudioFileFromResource(string requestString,
            out Hashtable hashtable)
        {
            string
                methodName = "::createAudioFileFromResource";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16,
                className + methodName);


            if (string.IsNullOrEmpty(requestString))
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4,
                   className + methodName + ": null requestString");
                throw new TelvotecException(
                    TelvotecException.ERROR_CODE.EMPTY_REQUEST,
                    "Empty request");
            }

            object
                obj = Json.JsonDecode(requestString);

            // The out parameter is set from the decode result before validation, so when null is
            // rejected the method throws rather than returning.
            hashtable = obj as Hashtable;

            if (hashtable == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4,
                   className + methodName + ": No Hashtable");
                throw new TelvotecException(
                    TelvotecException.ERROR_CODE.INVALID_REQUEST_FORMAT,
                    "Invalid request format");
            }

            // Delegates file creation to the Hashtable overload and returns its path unchanged.
            // Existence is checked by callers, as in the routes above.
            return createAudioFileFromResource(hashtable);

        }
        #endregion

    }
}
