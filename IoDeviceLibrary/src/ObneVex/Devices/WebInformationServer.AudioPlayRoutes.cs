/*
 * Handles three audio operations for the web information server. Each one reads a JSON request
 * decoded into Hashtables and reports a bad request by throwing TelvotecException with a specific
 * error code after a warning trace. createAudioFileFromResource gets audio as base64 text or from
 * a URI and checks the optional Size and Digest fields. It then converts the bytes through
 * TelvotecGroupManager.CreateAudioData and writes them as an .mp3 inside the default music
 * directory. audioPlayV1 gathers a message and an optional precursor sound the same way, turns the
 * listed uids into DeviceList indexes and passes everything to
 * TelvotecGroupManager.PlayIpawsAudio. audioRemotePlayV1 instead asks each addressed device to
 * play a file it already holds, collecting per-device errors before replying.
 */
using System;
using System.Linq;
using System.Collections;
using System.Runtime.InteropServices;
using System.Net.Sockets;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using System.Diagnostics;
using CommonLibrary;
using static CommonLibrary.Debugging;
using CommonLibrary.Devices;
using CommonLibrary.Protocol.JSON;
using CommonLibrary.Utilities;
using System.Media;
using ObneVex.Utilities;

namespace ObneVex.Devices
{
    public partial class WebInformationServer : CommonLibrary.Servers.WebInformationServer
    {
        /// <summary>
        /// Checks an upload request and stores its audio as an .mp3 under the music directory,
        /// returning the full path actually written. The audio fields (MimeType, Resource or Uri,
        /// Size, Digest) may sit in a nested "AudioResource" table or directly in the request. Name
        /// is always read from the outer table. The new file is written only after every check has
        /// passed.
        /// </summary>
        private string createAudioFileFromResource(Hashtable hashtable)
        {
            string methodName = "::createAudioFileFromResource";

            TRACE_EVENT(
                TraceEventType.Verbose,
                TraceEventId.Point,
                className + methodName
                );

            Hashtable ht = null;

            // A nested "AudioResource" table takes precedence. Without it the request itself holds
            // the audio fields, so both a flat object and {"Name":...,"AudioResource":{...}} are
            // accepted.
            if (hashtable.ContainsKey("AudioResource"))
            {
                ht = hashtable["AudioResource"] as Hashtable;
            }
            else
            {
                ht = hashtable;
            }

            // MimeType must be present and non-empty because it is handed to CreateAudioData
            // together with the raw bytes.
            if (ht.ContainsKey("MimeType") == false)
            {
                TRACE_EVENT(
                    TraceEventType.Warning,
                    TraceEventId.Verbose,
                    className + methodName + ": No MimeType"
                    );

                throw new TelvotecException(TelvotecException.ERROR_CODE.MISSING_MIMETYPE, "Missing Mimetype parameter");
            }

            string mimeType = (string)ht["MimeType"];

            if (string.IsNullOrEmpty(mimeType))
            {
                TRACE_EVENT(
                    TraceEventType.Warning,
                    TraceEventId.Verbose,
                    className + methodName + ": Invalid MimeType"
                    );

                throw new TelvotecException(TelvotecException.ERROR_CODE.INVALID_MIMETYPE, "Invalid Mimetype");
            }

            // Name is taken from the outer table even when the audio fields are nested. It becomes
            // the file name relative to the music directory.
            if (hashtable.ContainsKey("Name") == false)
            {
                TRACE_EVENT(
                    TraceEventType.Warning,
                    TraceEventId.Verbose,
                    className + methodName + ": No Name"
                    );

                throw new TelvotecException(TelvotecException.ERROR_CODE.MISSING_NAME, "Missing Name parameter");
            }

            string filename = (string)hashtable["Name"];

            if (string.IsNullOrEmpty(filename))
            {
                TRACE_EVENT(
                    TraceEventType.Warning,
                    TraceEventId.Verbose,
                    className + methodName + ": Invalid Name"
                    );

                throw new TelvotecException(TelvotecException.ERROR_CODE.MISSING_NAME, "Name parameter is null or empty");
            }

            string musicDirectory = CommonUtilities.GetDefaultMusicDirectory();
            // The name is appended with a plain backslash, so it may carry subfolders or ..
            // segments. Nothing is resolved until the containment check below.
            string dstFilename = musicDirectory + @"\" + filename;

            // Stays false unless the check runs to the end and passes. A name that makes
            // Path.GetFullPath throw is therefore rejected the same way as one that leaves the
            // directory.
            bool insideMusicDirectory = false;

            try
            {
                // Both paths are normalised so that .. segments and repeated separators are
                // resolved before comparing. With music directory C:\Music, "alerts\a.wav" gives
                // C:\Music\alerts\a.wav and passes, while "..\a.wav" gives C:\a.wav and is
                // rejected. The trailing backslash keeps a sibling such as C:\Music2 from
                // matching, and the length test rejects a name that resolves to the directory
                // itself.
                string fullMusicDirectory = Path.GetFullPath(musicDirectory + @"\");
                string fullDstFilename = Path.GetFullPath(dstFilename);

                insideMusicDirectory =
                    fullDstFilename.Length > fullMusicDirectory.Length &&
                    fullDstFilename.StartsWith(fullMusicDirectory, StringComparison.OrdinalIgnoreCase);
            }
            catch (System.Exception except)
            {
                TRACE_EVENT(
                    TraceEventType.Warning,
                    TraceEventId.Verbose,
                    className + methodName + ": Invalid Name: " + except.Message
                    );
            }

            if (insideMusicDirectory == false)
            {
                TRACE_EVENT(
                    TraceEventType.Warning,
                    TraceEventId.Verbose,
                    className + methodName + ": Name outside music directory"
                    );

                throw new TelvotecException(TelvotecException.ERROR_CODE.INVALID_FILENAME, "Invalid file name");
            }

            // Any existing file under the requested name is removed before the new audio is
            // fetched. A failed delete, for example on a locked file, aborts the request.
            if (File.Exists(dstFilename))
            {
                try
                {
                    File.Delete(dstFilename);
                }
                catch (System.Exception except)
                {
                    TRACE_EVENT(
                        TraceEventType.Warning,
                        TraceEventId.Verbose,
                        className + methodName + ": Error deleting file: " + dstFilename + System.Environment.NewLine + except.Message
                        );

                    throw new TelvotecException(TelvotecException.ERROR_CODE.ERROR_DELETING_AUDIO, "Error deleting existing audio resource");
                }
            }

            // Only one source is used. An embedded base64 Resource wins when both Resource and Uri
            // are present, and a request with neither is rejected.
            byte[] data = null;

            if (ht.ContainsKey("Resource"))
            {
                string resource = (string)ht["Resource"];

                if (string.IsNullOrEmpty(resource))
                {
                    TRACE_EVENT(
                        TraceEventType.Warning,
                        TraceEventId.Verbose,
                        className + methodName + ": Null Resource"
                        );

                    throw new TelvotecException(TelvotecException.ERROR_CODE.NULL_RESOURCE, "Resource parameter is null");
                }

                try
                {
                    TRACE_EVENT(
                        TraceEventType.Critical,
                        TraceEventId.Verbose,
                        className + methodName + ": FromBase64String length: " + resource.Length.ToString()
                        );

                    // Malformed base64 makes Convert.FromBase64String throw FormatException. That
                    // exception is rewrapped as ERROR_CONVERTING_AUDIO carrying the original
                    // message.
                    data = Convert.FromBase64String(resource);
                }
                catch (System.Exception except)
                {
                    TRACE_EVENT(
                        TraceEventType.Warning,
                        TraceEventId.Verbose,
                        className + methodName + ": Error converting embedded audio resource: " + except.Message
                        );

                    throw new TelvotecException(TelvotecException.ERROR_CODE.ERROR_CONVERTING_AUDIO, "Error converting embedded audio resource: " + except.Message);
                }
            }
            else if (ht.ContainsKey("Uri"))
            {
                string uri = (string)ht["Uri"];

                if (string.IsNullOrEmpty(uri))
                {
                    TRACE_EVENT(
                        TraceEventType.Warning,
                        TraceEventId.Verbose,
                        className + methodName + ": Null Uri"
                        );

                    throw new TelvotecException(TelvotecException.ERROR_CODE.MISSING_URI, "Missing Uri parameter");
                }

                try
                {
                    TRACE_EVENT(
                        TraceEventType.Critical,
                        TraceEventId.Verbose,
                        className + methodName + ": getMemoryStreamFromUri: " + uri
                        );

                    // new System.Uri throws for text that is not an absolute URI. That error and
                    // any download failure are caught together and reported as
                    // ERROR_GETTING_AUDIO. The MemoryStream is disposed once its bytes are copied
                    // into data.
                    using (MemoryStream memStream = GetMemoryStreamFromUri(new System.Uri(uri)))
                    {
                        data = memStream.ToArray();
                    }
                }
                catch (System.Exception except)
                {
                    TRACE_EVENT(
                        TraceEventType.Warning,
                        TraceEventId.Verbose,
                        className + methodName + ": Error getting audio resource from URI: " + except.Message
                        );

                    throw new TelvotecException(TelvotecException.ERROR_CODE.ERROR_GETTING_AUDIO, "Error getting audio resource from URI: " + except.Message);
                }
            }
            else
            {
                TRACE_EVENT(
                    TraceEventType.Warning,
                    TraceEventId.Verbose,
                    className + methodName + ": No Resource or Uri"
                    );

                throw new TelvotecException(TelvotecException.ERROR_CODE.MISSING_RESOURCE_OR_URI, "Missing Resource or Uri parameter");
            }

            // Rejects a source that produced no array at all. A zero-length array passes here and
            // is only stopped if a Size field says otherwise.
            if (data == null)
            {
                TRACE_EVENT(
                    TraceEventType.Warning,
                    TraceEventId.Verbose,
                    className + methodName + ": Audio resource error: null data."
                    );

                throw new TelvotecException(TelvotecException.ERROR_CODE.NULL_RESOURCE, "Audio resource error: null data.");
            }

            if (ht.ContainsKey("Size"))
            {
                // The cast expects the JSON decoder to box numbers as double, which is then
                // truncated to int. A Size of 1024 matches a 1024-byte payload. A Size sent as a
                // string throws InvalidCastException instead of a TelvotecException.
                int size = (int)((double)(ht["Size"]));

                if (data.Length != size)
                {
                    TRACE_EVENT(
                        TraceEventType.Warning,
                        TraceEventId.Verbose,
                        className + methodName + ": Size does not match"
                        );

                    throw new TelvotecException(TelvotecException.ERROR_CODE.AUDIO_SIZE_DOES_NOT_MATCH, "Size does not match");
                }
            }

            // When Digest is present it must be a non-empty string. Its value is not compared with
            // the data in this method.
            if (ht.ContainsKey("Digest"))
            {
                string digest = (string)ht["Digest"];

                if (string.IsNullOrEmpty(digest))
                {
                    TRACE_EVENT(
                        TraceEventType.Warning,
                        TraceEventId.Verbose,
                        className + methodName + ": Invalid Digest"
                        );

                    throw new TelvotecException(TelvotecException.ERROR_CODE.INVALID_DIGEST, "Invalid Digest");
                }
            }

            // Conversion runs after the Size and Digest checks, so Size describes the bytes as
            // received, not the converted output that is written.
            data = this.TelvotecGroupManager.CreateAudioData(data, mimeType);

            string ext = Path.GetExtension(dstFilename);

            // The stored file always ends in .mp3: "alert.wav" becomes "alert.mp3" and "alert"
            // becomes "alert.mp3". Because the comparison is case-sensitive, "alert.MP3" is also
            // rewritten to "alert.mp3".
            if (ext != ".mp3")
            {
                dstFilename = Path.ChangeExtension(dstFilename, "mp3");
            }

            try
            {
                File.WriteAllBytes(dstFilename, data);
            }
            catch (System.Exception except)
            {
                TRACE_EVENT(
                    TraceEventType.Warning,
                    TraceEventId.Verbose,
                    className + methodName + ": Error writing audio data to file: " + dstFilename + System.Environment.NewLine + except.Message
                    );

                throw new TelvotecException(TelvotecException.ERROR_CODE.ERROR_WRITTING_AUDIO, "Error writing audio data to file.");
            }

            WriteLine("WebInformationServer: " + dstFilename, TraceEventType.Critical, TraceEventId.Verbose);

            // Callers get the adjusted path, which can differ from the requested Name by its
            // extension.
            return dstFilename;
        }

        /// <summary>
        /// Plays a message, optionally preceded by a precursor sound, on the devices listed by uid,
        /// then replies 200. The body must decode to a JSON object. Audio fields may be nested
        /// under "VoiceMessage" or placed at the top level, while RepeatCount, PrecursorSound and
        /// Uids are always read from the top level. Every field is checked before any device is
        /// addressed.
        /// </summary>
        private void audioPlayV1(string requestString)
        {
            string methodName = "::audioPlayV1";

            TRACE_EVENT(
                TraceEventType.Verbose,
                TraceEventId.Point,
                className + methodName
                );

            if (string.IsNullOrEmpty(requestString))
            {
                TRACE_EVENT(
                    TraceEventType.Warning,
                    TraceEventId.Verbose,
                    className + methodName + ": null requestString"
                    );

                throw new TelvotecException(TelvotecException.ERROR_CODE.EMPTY_REQUEST, "Empty request");
            }

            object o = Json.JsonDecode(requestString);

            Hashtable root = o as Hashtable;

            if (root == null)
            {
                TRACE_EVENT(
                    TraceEventType.Warning,
                    TraceEventId.Verbose,
                    className + methodName + ": No Hashtable"
                    );

                throw new TelvotecException(TelvotecException.ERROR_CODE.INVALID_REQUEST_FORMAT, "Invalid request format");
            }

            Hashtable ht = null;

            if (root.ContainsKey("VoiceMessage"))
            {
                ht = root["VoiceMessage"] as Hashtable;
            }
            else
            {
                ht = root;
            }

            // Only the presence of MimeType is checked here. Its text is passed on to
            // PlayIpawsAudio as given.
            if (ht.ContainsKey("MimeType") == false)
            {
                TRACE_EVENT(
                    TraceEventType.Warning,
                    TraceEventId.Verbose,
                    className + methodName + ": No MimeType"
                    );

                throw new TelvotecException(TelvotecException.ERROR_CODE.MISSING_MIMETYPE, "Missing Mimetype parameter");
            }

            string mimeType = (string)ht["MimeType"];

            // RepeatCount defaults to 0 when absent. Like Size, it is unboxed from a JSON double
            // and truncated, so 2.9 becomes 2.
            int repeatCount = 0;

            if (root.ContainsKey("RepeatCount"))
            {
                repeatCount = (int)((double)(root["RepeatCount"]));
            }

            byte[] data = null;

            // The message audio follows the same Resource-before-Uri rules as
            // createAudioFileFromResource. Here the bytes stay in memory and go to PlayIpawsAudio
            // with no conversion or file storage.
            if (ht.ContainsKey("Resource"))
            {
                string resource = (string)ht["Resource"];

                if (string.IsNullOrEmpty(resource))
                {
                    TRACE_EVENT(
                        TraceEventType.Warning,
                        TraceEventId.Verbose,
                        className + methodName + ": null Resource"
                        );

                    throw new TelvotecException(TelvotecException.ERROR_CODE.MISSING_RESOURCE, "Missing Resource parameter");
                }

                try
                {
                    TRACE_EVENT(
                        TraceEventType.Critical,
                        TraceEventId.Verbose,
                        className + methodName + ": FromBase64String length: " + resource.Length.ToString()
                        );

                    data = Convert.FromBase64String(resource);
                }
                catch (System.Exception except)
                {
                    TRACE_EVENT(
                        TraceEventType.Warning,
                        TraceEventId.Verbose,
                        className + methodName + ": Error converting embedded audio resource: " + except.Message
                        );

                    throw new TelvotecException(TelvotecException.ERROR_CODE.ERROR_CONVERTING_AUDIO, "Error converting embedded audio resource: " + except.Message);
                }
            }
            else if (ht.ContainsKey("Uri"))
            {
                string uri = (string)ht["Uri"];

                if (string.IsNullOrEmpty(uri))
                {
                    TRACE_EVENT(
                        TraceEventType.Warning,
                        TraceEventId.Verbose,
                        className + methodName + ": null Uri"
                        );

                    throw new TelvotecException(TelvotecException.ERROR_CODE.MISSING_URI, "Missing Uri parameter");
                }

                try
                {
                    TRACE_EVENT(
                        TraceEventType.Critical,
                        TraceEventId.Verbose,
                        className + methodName + ": getMemoryStreamFromUri: " + uri
                        );

                    using (MemoryStream memStream = GetMemoryStreamFromUri(new System.Uri(uri)))
                    {
                        data = memStream.ToArray();
                    }
                }
                catch (System.Exception except)
                {
                    TRACE_EVENT(
                        TraceEventType.Warning,
                        TraceEventId.Verbose,
                        className + methodName + ": Error getting audio resource from URI: " + except.Message
                        );

                    throw new TelvotecException(TelvotecException.ERROR_CODE.ERROR_GETTING_AUDIO, "Error getting audio resource from URI: " + except.Message);
                }
            }
            else
            {
                TRACE_EVENT(
                    TraceEventType.Warning,
                    TraceEventId.Verbose,
                    className + methodName + ": No Resource or Uri"
                    );

                throw new TelvotecException(TelvotecException.ERROR_CODE.MISSING_RESOURCE_OR_URI, "Missing Resource or Uri parameter");
            }

            if (data == null)
            {
                TRACE_EVENT(
                    TraceEventType.Warning,
                    TraceEventId.Verbose,
                    className + methodName + ": Audio resource error: null data."
                    );

                throw new TelvotecException(TelvotecException.ERROR_CODE.NULL_RESOURCE, "Audio resource error: null data.");
            }

            if (ht.ContainsKey("Size"))
            {
                int size = (int)((double)(ht["Size"]));

                if (data.Length != size)
                {
                    TRACE_EVENT(
                        TraceEventType.Warning,
                        TraceEventId.Verbose,
                        className + methodName + ": Size does not match"
                        );

                    throw new TelvotecException(TelvotecException.ERROR_CODE.AUDIO_SIZE_DOES_NOT_MATCH, "Size does not match");
                }
            }

            if (ht.ContainsKey("Digest"))
            {
                string digest = (string)ht["Digest"];

                if (string.IsNullOrEmpty(digest))
                {
                    TRACE_EVENT(
                        TraceEventType.Warning,
                        TraceEventId.Verbose,
                        className + methodName + ": Invalid Digest"
                        );

                    throw new TelvotecException(TelvotecException.ERROR_CODE.INVALID_DIGEST, "Invalid Digest");
                }
            }

            // Precursor defaults are no data, an empty MIME type and no repetition. PlayIpawsAudio
            // receives these when the request has no PrecursorSound.
            byte[] lpSoundData = null;
            string lpSoundMimeType = string.Empty;
            bool repeatLpSoundData = false;

            // The precursor object follows the message rules: MimeType required, Resource or Uri
            // required, and Size and Digest checked when present. RepeatPrecursorSound, if given,
            // must be a JSON boolean, since it is unboxed directly as bool.
            if (root.ContainsKey("PrecursorSound"))
            {
                Hashtable ht2 = root["PrecursorSound"] as Hashtable;

                if (ht2.ContainsKey("MimeType") == false)
                {
                    TRACE_EVENT(
                        TraceEventType.Warning,
                        TraceEventId.Verbose,
                        className + methodName + ": No MimeType"
                        );

                    throw new TelvotecException(TelvotecException.ERROR_CODE.MISSING_MIMETYPE, "Missing Mimetype parameter");
                }

                lpSoundMimeType = (string)ht2["MimeType"];

                if (ht2.ContainsKey("RepeatPrecursorSound"))
                {
                    repeatLpSoundData = (bool)ht2["RepeatPrecursorSound"];
                }

                if (ht2.ContainsKey("Resource"))
                {
                    string resource = (string)ht2["Resource"];

                    if (string.IsNullOrEmpty(resource))
                    {
                        TRACE_EVENT(
                            TraceEventType.Warning,
                            TraceEventId.Verbose,
                            className + methodName + ": null Resource"
                            );

                        throw new TelvotecException(TelvotecException.ERROR_CODE.MISSING_RESOURCE, "Missing Resource parameter");
                    }

                    try
                    {
                        TRACE_EVENT(
                            TraceEventType.Critical,
                            TraceEventId.Verbose,
                            className + methodName + ": FromBase64String length: " + resource.Length.ToString()
                            );

                        lpSoundData = Convert.FromBase64String(resource);
                    }
                    catch (System.Exception except)
                    {
                        TRACE_EVENT(
                            TraceEventType.Warning,
                            TraceEventId.Verbose,
                            className + methodName + ": Error converting embedded audio resource: " + except.Message
                            );

                        throw new TelvotecException(TelvotecException.ERROR_CODE.ERROR_CONVERTING_AUDIO, "Error converting embedded audio resource: " + except.Message);
                    }
                }
                else if (ht2.ContainsKey("Uri"))
                {
                    string uri = (string)ht2["Uri"];

                    if (string.IsNullOrEmpty(uri))
                    {
                        TRACE_EVENT(
                            TraceEventType.Warning,
                            TraceEventId.Verbose,
                            className + methodName + ": Null Uri"
                            );

                        throw new TelvotecException(TelvotecException.ERROR_CODE.MISSING_URI, "Missing Uri parameter");
                    }

                    try
                    {
                        TRACE_EVENT(
                            TraceEventType.Critical,
                            TraceEventId.Verbose,
                            className + methodName + ": getMemoryStreamFromUri: " + uri
                            );

                        using (MemoryStream memStream = GetMemoryStreamFromUri(new System.Uri(uri)))
                        {
                            lpSoundData = memStream.ToArray();
                        }
                    }
                    catch (System.Exception except)
                    {
                        TRACE_EVENT(
                            TraceEventType.Warning,
                            TraceEventId.Verbose,
                            className + methodName + ": Error getting audio resource from URI: " + except.Message
                            );

                        throw new TelvotecException(TelvotecException.ERROR_CODE.ERROR_GETTING_AUDIO, "Error getting audio resource from URI: " + except.Message);
                    }
                }
                else
                {
                    TRACE_EVENT(
                        TraceEventType.Warning,
                        TraceEventId.Verbose,
                        className + methodName + ": No Resource or Uri"
                        );

                    throw new TelvotecException(TelvotecException.ERROR_CODE.MISSING_RESOURCE_OR_URI, "Missing Resource or Uri parameter");
                }

                if (ht2.ContainsKey("Size"))
                {
                    int size = (int)((double)(ht2["Size"]));

                    if (lpSoundData.Length != size)
                    {
                        TRACE_EVENT(
                            TraceEventType.Warning,
                            TraceEventId.Verbose,
                            className + methodName + ": Size does not match"
                            );

                        throw new TelvotecException(TelvotecException.ERROR_CODE.AUDIO_SIZE_DOES_NOT_MATCH, "Size does not match");
                    }
                }

                if (ht2.ContainsKey("Digest"))
                {
                    string digest = (string)ht2["Digest"];

                    if (string.IsNullOrEmpty(digest))
                    {
                        TRACE_EVENT(
                            TraceEventType.Warning,
                            TraceEventId.Verbose,
                            className + methodName + ": Invalid Digest"
                            );

                        throw new TelvotecException(TelvotecException.ERROR_CODE.INVALID_DIGEST, "Invalid Digest");
                    }
                }
            }

            // uidList collects uid strings in request order. res opens a JSON array that is closed
            // and posted at the end.
            List<string> uidList = new List<string>();
            string res = string.Empty;
            // key first names the top-level Uids array and is then reused for each lowercased
            // entry key inside the loop. The ContainsKey test below runs before it is overwritten.
            string key = "Uids";

            res = "[";

            // Uids is read as an array of objects such as {"Uid":"..."}. Elements that are not
            // objects and keys that are not strings are traced and skipped rather than failing the
            // request.
            if (root.ContainsKey(key))
            {
                ArrayList al = root[key] as ArrayList;

                foreach (object aln in al)
                {
                    if (aln is Hashtable == false)
                    {
                        TRACE_EVENT(
                            TraceEventType.Warning,
                            TraceEventId.Verbose,
                            className + methodName + ": object type not supported"
                            );

                        continue;
                    }

                    Hashtable uid = aln as Hashtable;

                    foreach (object o2 in uid)
                    {
                        if (o2 is DictionaryEntry == false)
                        {
                            TRACE_EVENT(
                                TraceEventType.Warning,
                                TraceEventId.Verbose,
                                className + methodName + ": object type not supported"
                                );

                            continue;
                        }

                        DictionaryEntry de = (DictionaryEntry)o2;

                        if ((de.Key is string) == false)
                        {
                            TRACE_EVENT(
                                TraceEventType.Warning,
                                TraceEventId.Verbose,
                                className + methodName + ": object type not supported"
                                );

                            continue;
                        }

                        // Keys are lowercased first, so "Uid", "UID" and "uid" all take the uid
                        // branch. Amplifiers is accepted silently, and any other key only produces
                        // a warning trace.
                        key = ((string)de.Key).ToLower();

                        switch (key)
                        {
                            case "uid":
                                // The value is cast directly to string, so a uid given as a number
                                // throws InvalidCastException.
                                uidList.Add((string)de.Value);
                                break;

                            case "amplifiers":
                                break;

                            default:
                                TRACE_EVENT(
                                    TraceEventType.Warning,
                                    TraceEventId.Verbose,
                                    className + methodName + ": key not supported: " + key
                                    );
                                break;
                        }
                    }
                }
            }

            // devices holds positions in DeviceList rather than device objects; PlayIpawsAudio
            // receives those positions.
            List<int> devices = new List<int>();

            // Each uid is compared by ordinal string equality with Guid.ToString(), which yields
            // lowercase hyphenated 8-4-4-4-12 text. An uppercase or brace-wrapped uid therefore
            // matches nothing. The first matching index is taken, unmatched uids are dropped
            // without error, and a uid listed twice adds its index twice.
            foreach (string uid in uidList)
            {
                for (int i = 0; i < DeviceCount; i++)
                {
                    ITelvotecDevice d = DeviceList[i] as ITelvotecDevice;

                    if (null == d)
                    {
                        continue;
                    }

                    if (d.Guid.ToString() == uid)
                    {
                        devices.Add(i);

                        break;
                    }
                }
            }

            // Playback is handed over even when devices is empty, for example when no uid matched.
            TelvotecGroupManager.PlayIpawsAudio(devices, data, mimeType, repeatCount, lpSoundData, lpSoundMimeType, repeatLpSoundData);

            if (string.IsNullOrEmpty(res))
            {
                throw new TelvotecException(TelvotecException.ERROR_CODE.ERROR_WRITTING_AUDIO, "Error writing audio data to devices.");
            }

            // Entries appended to the array would end with a comma, so a trailing comma is trimmed
            // before the closing bracket. With no entries the body is "[]".
            if (res[res.Length - 1] == ',')
            {
                res = res.Substring(0, res.Length - 1);
            }

            res += "]";

            this.PostWebListenerClientResponse(
                200,
                "OK",
                res
                );
        }

        /// <summary>
        /// Asks devices to play files they already hold. The request is one JSON object or an array
        /// of them, each read into AudioPlaybackInfoTypeV1 with a device Guid, a file name or key,
        /// and optional attenuation and repeat settings. Every entry is tried even when earlier
        /// ones fail. Once all are processed, the first recorded error is thrown with the whole
        /// list attached; a 200 reply is posted only when none failed.
        /// </summary>
        private void audioRemotePlayV1(string requestString)
        {
            string methodName = "::audioRemotePlayV1";

            TRACE_EVENT(
                TraceEventType.Verbose,
                TraceEventId.Point,
                className + methodName
                );

            string res = string.Empty;
            // Holds one TelvotecException per failed entry or device, each tagged with the entry's
            // Guid text, so the caller sees every failure rather than just the first.
            List<TelvotecException> exceptions = new List<TelvotecException>();

            try
            {
                // The device manager must be connected before anything is parsed, because
                // DeviceManager.DeviceList is searched for each entry.
                if (DeviceManager.Connected == false)
                {
                    throw new TelvotecException(TelvotecException.ERROR_CODE.DEVICE_MANAGER_NOT_CONNECTED, "Device manager not connected");
                }

                if (string.IsNullOrEmpty(requestString))
                {
                    throw new TelvotecException(TelvotecException.ERROR_CODE.EMPTY_REQUEST, "Empty request");
                }

                List<AudioPlaybackInfoTypeV1> apitl = new List<AudioPlaybackInfoTypeV1>();

                object o = Json.JsonDecode(requestString);

                // A single object is treated as a one-entry list. In an array, non-object elements
                // are skipped without error. An array holding only numbers yields no entries and,
                // with nothing failing, a 200 reply.
                if (o is Hashtable)
                {
                    AudioPlaybackInfoTypeV1 api = new AudioPlaybackInfoTypeV1();

                    api.FromHashtable(o as Hashtable);

                    apitl.Add(api);
                }
                else if (o is ArrayList)
                {
                    ArrayList al = o as ArrayList;

                    if (al.Count <= 0)
                    {
                        throw new TelvotecException(TelvotecException.ERROR_CODE.EMPTY_REQUEST, "Empty array list");
                    }

                    foreach (Object o2 in al)
                    {
                        if (o2 is Hashtable)
                        {
                            AudioPlaybackInfoTypeV1 api = new AudioPlaybackInfoTypeV1();

                            api.FromHashtable(o2 as Hashtable);

                            apitl.Add(api);
                        }
                    }
                }
                else
                {
                    throw new TelvotecException(TelvotecException.ERROR_CODE.INVALID_REQUEST_FORMAT, "Invalid request format");
                }

                // foundDevice is set when a connected device with the entry's Guid is reached.
                // devicePlaybackErrors marks a matching but disconnected device, so the entry is
                // not also reported as not found. Both flags are reset for every entry.
                bool foundDevice = false;
                bool devicePlaybackErrors = false;

                foreach (AudioPlaybackInfoTypeV1 api in apitl)
                {
                    string fileName = api.FileName;

                    if (string.IsNullOrEmpty(fileName))
                    {
                        // FileKey is the fallback when FileName is missing or empty. The chosen
                        // text is passed to the device unchanged.
                        fileName = api.FileKey;
                    }

                    if (string.IsNullOrEmpty(fileName))
                    {
                        // Each error object has the form {"Guid":"...","Error":"..."} followed by
                        // a comma. Every append to res is paired with an entry in exceptions.
                        res = res + "{\"Guid\":\"" + api.Guid.ToString() + "\",\"Error\":\"Invalid file name or key\"},";

                        exceptions.Add(new TelvotecException(TelvotecException.ERROR_CODE.INVALID_FILENAME_OR_KEY, "Invalid file name or key", api.Guid.ToString()));

                        continue;
                    }

                    foundDevice = false;
                    devicePlaybackErrors = false;

                    // Devices are scanned in DeviceManager order. A disconnected match, a busy
                    // device or an out-of-range attenuation records an error and the scan moves
                    // on, so a later device with the same Guid can still be tried. A device
                    // without remote playback, or the play attempt itself, ends the scan for this
                    // entry.
                    foreach (ICommunicationsDevice cd in DeviceManager.DeviceList)
                    {
                        ITelvotecDevice device = cd as ITelvotecDevice;

                        if (null == device)
                        {
                            continue;
                        }

                        if (device.Guid != api.Guid)
                        {
                            continue;
                        }

                        if (device.ConnectionState != ConnectionStateType.Connected)
                        {
                            res = res + "{\"Guid\":\"" + api.Guid.ToString() + "\",\"Error\":\"Device not connected\"},";

                            exceptions.Add(new TelvotecException(TelvotecException.ERROR_CODE.DEVICE_NOT_CONNECTED, "Device not connected", api.Guid.ToString()));

                            devicePlaybackErrors = true;

                            continue;
                        }

                        foundDevice = true;

                        if (device.AudioActive)
                        {
                            // A device that is already playing is left untouched. Its error goes
                            // into exceptions only, with nothing added to res.
                            exceptions.Add(new TelvotecException(TelvotecException.ERROR_CODE.ERROR_DEVICE_IS_PLAYING, "Device is playing", api.Guid.ToString()));

                            continue;
                        }

                        // Attenuation must lie in -100..0 and is turned into a volume percentage
                        // by adding 100, so -30 gives 70, 0 gives 100 and -100 gives 0. An
                        // out-of-range value skips this device without changing its volume.
                        if (api.AttenuationIsValid)
                        {
                            if (api.Attenuation < -100 || api.Attenuation > 0)
                            {
                                exceptions.Add(new TelvotecException(TelvotecException.ERROR_CODE.INVALID_REQUEST_FORMAT, "Attenuation must be between -100 and 0", api.Guid.ToString()));

                                continue;
                            }

                            device.VolumePercentage = 100 + api.Attenuation;
                        }

                        // Volume and repeat are set before the remote-player check and the play
                        // call. They stay changed even when the device cannot play remotely or the
                        // call fails.
                        if (api.RepeatIsValid)
                        {
                            device.Repeat = api.Repeat;
                        }

                        if (api.Amplifiers.Count > 0)
                        {
                        }

                        // Remote playback needs the IRemoteAudioPlayer interface. A device without
                        // it is reported, and the scan stops for this entry.
                        NAudio.Telvotec.Devices.IRemoteAudioPlayer rap = device as NAudio.Telvotec.Devices.IRemoteAudioPlayer;

                        if (null == rap)
                        {
                            res = res + "{\"Guid\":\"" + api.Guid.ToString() + "\",\"Error\":\"Remote file playback not supported\"},";

                            exceptions.Add(new TelvotecException(TelvotecException.ERROR_CODE.REMOTE_AUDIO_PLAY_NOT_SUPPORTED, "Remote file playback not supported", api.Guid.ToString()));

                            break;
                        }

                        // Play errors are mapped by exception type. ArgumentNullException and
                        // FileNotFoundException become INVALID_FILENAME, InvalidOperationException
                        // becomes MASS_NOTIFIER_NOT_CONNECTED, and anything else becomes
                        // UNKNOWN_ERROR with its message. None of them escape, so the remaining
                        // entries are still processed.
                        try
                        {
                            // Start Remote Audio Play
                            rap.PlayRemoteFile(fileName, false, 0, false, false);
                        }
                        catch (ArgumentNullException e)
                        {
                            res = res + "{\"Guid\":\"" + api.Guid.ToString() + "\",\"Error\":\"Invalid file name: " + e.Message + "\"},";

                            exceptions.Add(new TelvotecException(TelvotecException.ERROR_CODE.INVALID_FILENAME, "Invalid file name", api.Guid.ToString()));
                        }
                        catch (InvalidOperationException e)
                        {
                            res = res + "{\"Guid\":\"" + api.Guid.ToString() + "\",\"Error\":\"Invalid operation: " + e.Message + "\"},";

                            exceptions.Add(new TelvotecException(TelvotecException.ERROR_CODE.MASS_NOTIFIER_NOT_CONNECTED, "Invalid operation", api.Guid.ToString()));
                        }
                        catch (FileNotFoundException e)
                        {
                            res = res + "{\"Guid\":\"" + api.Guid.ToString() + "\",\"Error\":\"Invalid file name: " + e.Message + "\"},";

                            exceptions.Add(new TelvotecException(TelvotecException.ERROR_CODE.INVALID_FILENAME, "Invalid file name", api.Guid.ToString()));
                        }
                        catch (Exception e)
                        {
                            res = res + "{\"Guid\":\"" + api.Guid.ToString() + "\",\"Error\":\"" + e.Message + "\"},";

                            exceptions.Add(new TelvotecException(TelvotecException.ERROR_CODE.UNKNOWN_ERROR, e.Message, api.Guid.ToString()));
                        }

                        // At most one play call is made per entry, whether or not it succeeded.
                        break;
                    }

                    // A disconnected match has already produced its error, so the not-found report
                    // is skipped.
                    if (devicePlaybackErrors)
                    {
                        continue;
                    }

                    if (foundDevice == false)
                    {
                        res = res + "{\"Guid\":\"" + api.Guid.ToString() + "\",\"Error\":\"Device not found\"},";

                        exceptions.Add(new TelvotecException(TelvotecException.ERROR_CODE.DEVICE_NOT_FOUND, "Device not found", api.Guid.ToString()));
                    }
                }
            }
            catch (TelvotecException e)
            {
                // Errors raised above, such as not connected, empty request or bad format, are
                // traced and rethrown with their original code.
                TRACE_EVENT(
                    TraceEventType.Warning,
                    TraceEventId.Verbose,
                    className + methodName + ": " + e.Message
                    );

                throw;
            }
            catch (Exception e)
            {
                TRACE_EVENT(
                    TraceEventType.Warning,
                    TraceEventId.Verbose,
                    className + methodName + ": " + e.Message
                    );

                // Other exceptions are classified by the type that declares the failing method.
                // One raised inside a System.Guid member, such as a Guid parse, becomes
                // GUID_BAD_FORMAT, and everything else becomes UNKNOWN_ERROR.
                string targetType = e.TargetSite.ReflectedType.FullName;

                if (targetType.StartsWith("System.Guid"))
                {
                    throw new TelvotecException(TelvotecException.ERROR_CODE.GUID_BAD_FORMAT, "Bad Guid format: " + e.Message);
                }
                else
                {
                    throw new TelvotecException(TelvotecException.ERROR_CODE.UNKNOWN_ERROR, e.Message);
                }
            }

            // If any entry failed, the whole request fails with the first error's code and message
            // plus the full list, and res is not sent. Devices that did start playing are not
            // stopped.
            if (exceptions.Count > 0)
            {
                throw new TelvotecException(exceptions[0].ErrorCode, exceptions[0].ErrorMessage, exceptions);
            }

            PostWebListenerClientResponse(
                200,
                "OK",
                res
                );
        }

    }
}
