/*
 * Routes version-1 HTTP requests for the web information server and holds the helpers those routes
 * use to filter objects and choose output fields. The request handler first splits the query
 * parameters into a list of requested field names (the "fields" parameter) and a collection of
 * filter expressions (every other parameter), and URL-decodes the body. It then dispatches on the
 * first path segment, then the HTTP method, then the number of segments and their literal values,
 * to one per-route handler method, and returns as soon as one runs. For routes with a device uid
 * in the path, the uid is first checked by constructing a Guid and then spliced into the JSON
 * body, so the route handler receives it as a body property. The filter helpers treat a key ending
 * in "!" as a negated match and a '|' inside a value as an OR over alternatives; an empty field
 * list means every field. Any request that reaches no handler ends in a "Request not supported"
 * exception.
 */
#define TRACE
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Web;
using NAudio.Dsp;
using NAudio.Telvotec.Devices;
using NAudio.Telvotec.AudioIo;
using AudioStreamerLibrary.Devices;
using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.Servers;
using Newtonsoft.Json.Linq;
using CommonLibrary.Protocol.JSON;
using System.Collections.Specialized;
using System.Reflection;
using ObneVex.Utilities;

namespace ObneVex.Devices
{
    public partial class WebInformationServer : CommonLibrary.Servers.WebInformationServer
    {
        /// <summary>
        /// Adds the owner's remote audio file list, with each entry converted by ToString, at
        /// hashtableRootElement["MnsState"]["AudioFileInfoList"]. Nothing is added when the owner
        /// is not an MNS device, has no mass notifier, has a null or empty file list, or reports
        /// NotConnected. An existing "MnsState" entry is reused and must be a Hashtable.
        /// Hashtable.Add throws if that table already holds "AudioFileInfoList", so this should run
        /// at most once per root table.
        /// </summary>
        private void addAudioFileInfoListToHashtable(Object owner, System.Collections.Hashtable hashtableRootElement)
        {
            string method = "::addAudioFileInfoListToHashtable";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 0x10, className + method);

            // Stays empty when the file list is null, which leads to the early return further
            // down.
            ArrayList stringList = new ArrayList();
            ITelvotecMnsDevice iMnsDevice = null;
            System.Collections.Hashtable mnsHashtable = new System.Collections.Hashtable();

            // Key of the per-device state table in the root. If the key is already present, its
            // table is extended rather than replaced, so the entries it already holds are kept.
            string key = "MnsState";

            // Get the mns device of the owner
            iMnsDevice = owner as ITelvotecMnsDevice;

            // if owner doesn't have an mns device, don't serialize it
            if (iMnsDevice == null || !iMnsDevice.HasMassNotifier)
            {
                return;
            }

            // Read once. A null list is only logged as a warning and is not treated as an error.
            ReadOnlyCollection<AudioFileInfoType> audioFileInfoList = iMnsDevice.MassNotifier.RemoteAudioFiles;

            if (audioFileInfoList == null)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 0x04, className + method + ": audioFileInfoList == null");
            }
            else
            {
                stringList.Clear();
                // Only each entry's ToString form is stored, so the output carries plain strings
                // rather than nested objects.
                for (int i = 0; i < audioFileInfoList.Count; i++)
                {
                    stringList.Add(audioFileInfoList[i].ToString());
                }
            }

            // A null or empty list ends here, so no empty "MnsState" entry is created for a device
            // that has no files.
            if (stringList.Count <= 0)
            {
                return;
            }

            // if the self owned state doesn't exist yet, initialize it so it can be filled in
            if (iMnsDevice.NotConnected == false)
            {
                // Reached only for a connected device. A disconnected device with files adds
                // nothing.
                if (hashtableRootElement.Contains(key))
                {
                    ((System.Collections.Hashtable)hashtableRootElement[key]).Add("AudioFileInfoList", stringList);
                }
                else
                {
                    // Creates the state table on first use, so that later writers can find it
                    // under the same key.
                    mnsHashtable = new System.Collections.Hashtable();
                    mnsHashtable.Add("AudioFileInfoList", stringList);
                    hashtableRootElement.Add(key, mnsHashtable);
                }
            }
        }

        /// <summary>
        /// Null when DeviceManager is not a TelvotecGroupManager.
        /// </summary>
        protected TelvotecGroupManager TelvotecGroupManager
        {
            // Because of the "as" cast, callers such as AudioMulticaster must check for null
            // before using the result.
            get { return DeviceManager as TelvotecGroupManager; }
        }

        /// <summary>
        /// Returns null when the device manager is not a group manager. Otherwise it returns that
        /// manager's multicaster, which may itself be null.
        /// </summary>
        protected MulticastAudioStreamDevice AudioMulticaster
        {
            get
            {
                if (TelvotecGroupManager == null)
                    return null;

                return TelvotecGroupManager.AudioMulticaster;
            }
        }
        /// <summary>
        /// Throws UNKNOWN_PARAMETER for the first query key whose base name, the key with one
        /// trailing "!" removed, is not in validQueries. Null or empty queries pass. Example: with
        /// validQueries {"Name","Type"}, the keys "Name!" and "Type" pass, while "Color" throws
        /// "Unknown parameter: Color". The message uses the raw key, including any "!". Array
        /// Contains uses the default string equality, so the match is case-sensitive.
        /// </summary>
        private void AssertAreValidQueries(System.Collections.Specialized.NameValueCollection queries, string[] validQueries)
        {
            if (queries != null && queries.Count > 0)
            {
                foreach (string key in queries)
                {
                    // Only one trailing "!" is stripped. For example, "Name!!" becomes "Name!",
                    // which is then looked up as is.
                    string keyWithoutNot = key.EndsWith("!") ? key.Substring(0, key.Length - 1) : key;
                    if (!validQueries.Contains(keyWithoutNot))
                    {
                        throw new TelvotecException(TelvotecException.ERROR_CODE.UNKNOWN_PARAMETER, "Unknown parameter: " + key);
                    }
                }
            }
        }

        /// <summary>
        /// Can apply all query values to a paramter and see if the server contains those same queries from a device/audiostream/etc.
        /// </summary>
        /// <param name="obj">Device/AudioStream/etc</param>
        /// <param name="queries">All the queries from the parameter</param>
        /// <param name="validQueries">A list of valid queries</param>
        /// <param name="getValueFunction">A function that returns an object as a string value for a passed in query</param>
        /// <returns></returns>
        private bool isInQueries(object obj, System.Collections.Specialized.NameValueCollection queries, string[] validQueries, Func<object, string, string> getValueFunction)
        {
            // for each query, check against the action query
            if (queries != null && queries.Count > 0)
            {
                // Each recognized key acts as an AND condition: the object passes only if every
                // one of them matches. Keys not in validQueries are skipped here rather than
                // rejected, because rejecting is done by AssertAreValidQueries. Null or empty
                // queries let every object pass.
                foreach (string key in queries)
                {
                    // A trailing "!" marks negation. The base name selects which value
                    // getValueFunction returns for the object.
                    string keyWithoutNot = key.EndsWith("!") ? key.Substring(0, key.Length - 1) : key;
                    if (!validQueries.Contains(keyWithoutNot))
                    {
                        continue;
                    }

                    // Must not return null, because isInQuery calls Equals on this value.
                    string pullValue = getValueFunction(obj, keyWithoutNot);

                    // to support the OR pattern, the big | is reserved for an | operator
                    string queryKey = key.EndsWith("!") ? "!" + queries[key] : queries[key];
                    // OR form. The value is split on '|'. The first piece is a plain value for
                    // this key. Each later piece is a full "name=value" or "name!=value"
                    // expression against another property. Example: key "Type" with value
                    // "speaker|Name!=lobby" passes when Type equals "speaker" or Name is not
                    // "lobby".
                    if (queries[key].Contains('|'))
                    {
                        string[] values = queries[key].Split('|');
                        // The first alternative takes this key's own negation: for key "Type!",
                        // "!speaker" is tested against Type.
                        queryKey = key.EndsWith("!") ? "!" + values[0] : values[0];
                        bool isAnyTrue = isInQuery(pullValue, queryKey);
                        for (int c = 1; c < values.Count(); c++)
                        {
                            // Each later piece must contain '='. A piece without one leaves a
                            // single element, and reading keyValue[1] then throws
                            // IndexOutOfRangeException.
                            string[] keyValue = values[c].Split('=');
                            // Names in the OR pieces are not checked against validQueries, so
                            // getValueFunction receives them exactly as written.
                            if (keyValue[0].EndsWith("!"))
                            {
                                string subKeyWithoutNot = keyValue[0].Substring(0, keyValue[0].Length - 1);
                                string subPullValue = getValueFunction(obj, subKeyWithoutNot);
                                // The result is accumulated with |=, so every alternative is
                                // evaluated even after one has matched.
                                isAnyTrue |= isInQuery(subPullValue, "!" + keyValue[1]);
                            }
                            else
                            {
                                string subPullValue = getValueFunction(obj, keyValue[0]);
                                isAnyTrue |= isInQuery(subPullValue, keyValue[1]);
                            }
                        }
                        // If no alternative matched, the whole filter fails for this object.
                        // Otherwise the next key is checked, and the plain test below is skipped.
                        if (!isAnyTrue)
                            return false;
                        else
                            continue;
                    }

                    // Plain single-value case. Any failing key rejects the object at once.
                    if (!isInQuery(pullValue, queryKey))
                        return false;
                }
            }
            // otherwise, nothing to filter against
            return true;
        }

        /// <summary>
        /// URL-decodes the query value and returns true when it equals objValue exactly. It also
        /// returns true when the decoded value starts with "!" and objValue differs from the rest.
        /// Example: objValue "on" with "!off" gives true; with "!on", the first test compares "on"
        /// with "!on" (false) and the second finds equality (false), so the result is false.
        /// Comparison is ordinal and case-sensitive, and a null objValue throws.
        /// </summary>
        private bool isInQuery(string objValue, string value)
        {
            // Because of the decoding, "%21" acts as a negating "!" and "+" becomes a space before
            // the comparison.
            string valueParsed = HttpUtility.UrlDecode(value);
            if (objValue.Equals(valueParsed))
                return true;
            else if (valueParsed.StartsWith("!") && !objValue.Equals(valueParsed.Substring(1)))
                return true;
            return false;
        }

        /// <summary>
        /// Throws UNKNOWN_PARAMETER for a field that is not in validFields and does not start with
        /// prefix, but only when prefix is non-empty. With a null or empty prefix, no field is ever
        /// rejected. Example: with validFields {"Name"} and prefix "Audio", "Name" and "AudioX"
        /// pass and "Foo" throws "Unknown field: Foo".
        /// </summary>
        private void AssertAreValidFields(System.Collections.Generic.List<string> fields, string[] validFields, string prefix)
        {
            if (fields != null && fields.Count > 0)
            {
                foreach (string field in fields)
                {
                    if (!validFields.Contains(field) && !string.IsNullOrEmpty(prefix) && !field.StartsWith(prefix))
                    {
                        throw new TelvotecException(TelvotecException.ERROR_CODE.UNKNOWN_PARAMETER, "Unknown field: " + field);
                    }
                }
            }
        }

        /// <summary>
        /// A null or empty list means the caller asked for no particular fields, so every field is
        /// included. Otherwise membership is exact and case-sensitive.
        /// </summary>
        private bool shouldAddField(System.Collections.Generic.List<string> fields, string field)
        {
            if (fields != null && fields.Count > 0)
            {
                return fields.Contains(field);
            }
            return true;
        }

        /// <summary>
        /// Builds a hashtable from the public properties named in validFields that shouldAddField
        /// selects, read through reflection. A property whose declared type implements
        /// IJsonSerializable is nested as its ToHashtable result; any other property is stored as
        /// its ToString text. Requested names outside validFields never appear. Each name must be a
        /// public property of obj's runtime type, because a missing one makes info null and the
        /// next line throws. A null property value also throws.
        /// </summary>
        private System.Collections.Hashtable parseFieldsHashtable(object obj, System.Collections.Generic.List<string> fields, string[] validFields)
        {
            System.Collections.Hashtable hashtable = new System.Collections.Hashtable();
            foreach (string key in validFields)
            {
                if (shouldAddField(fields, key))
                {
                    System.Reflection.PropertyInfo info = obj.GetType().GetProperty(key);
                    if (typeof(IJsonSerializable).IsAssignableFrom(info.PropertyType))
                        hashtable.Add(key, ((IJsonSerializable)info.GetValue(obj)).ToHashtable());
                    else
                        hashtable.Add(key, info.GetValue(obj).ToString());
                }
            }
            return hashtable;
        }

        /// <summary>
        /// Adds value.ToString under firstKey when that field is selected. Otherwise it adds it
        /// under secondKey if secondKey is given and selected, so at most one entry is added.
        /// Example: fields ["Vol"] with firstKey "Volume" and secondKey "Vol" stores the value as
        /// "Vol". An empty field list always uses firstKey. Add throws on a key already present.
        /// </summary>
        private void addSinglePropertyToHashtable(Hashtable hashtable, List<string> fields, string firstKey, string secondKey, Object value)
        {
            if (shouldAddField(fields, firstKey))
                hashtable.Add(firstKey, value.ToString());
            else if (secondKey != null && shouldAddField(fields, secondKey))
                hashtable.Add(secondKey, value.ToString());
        }

        #region Http Request Handlers
        /// <summary>
        /// Entry point for v1 requests. rawUri holds the path segments, parameters holds the query
        /// parameters, and rawRequestString holds the body. Each matched route calls its handler
        /// and returns. Every unmatched combination breaks out of both switches and reaches the
        /// final throw. A uid segment that is not a valid Guid throws FormatException from the Guid
        /// constructor before any handler runs.
        /// </summary>
        private void handleWebListenerServerRequestV1(NameValueCollection headers, string httpMethod, List<string> rawUri, NameValueCollection parameters, string rawRequestString)
        {
            string method = "::handleWebListenerServerRequestV1";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 0x10, className + method);
            // Sets the process-wide ServicePointManager protocol on every request. This affects
            // outgoing connections made by the process, not the incoming request being handled
            // here.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

            // /radio is default route
            if (rawUri == null || rawUri.Count <= 0)
            {
                // Rejects a null or empty segment list before rawUri[0] is read below.
                throw new TelvotecException(TelvotecException.ERROR_CODE.EMPTY_API_ROUTE, "Empty API route");
            }

            // fields collects the requested output field names, and queries collects every other
            // parameter as a filter expression. Both are passed to the handlers that accept them.
            var fields = new List<string>();
            NameValueCollection queries = new NameValueCollection();

            // parameters is read without a null check, so the caller must always pass a
            // collection.
            if (parameters.Count > 0)
            {
                foreach (string key in parameters)
                {
                    // Null or empty keys are dropped, so they never reach queries, where a null
                    // key would make EndsWith throw in the filter helpers.
                    if (string.IsNullOrEmpty(key))
                    {
                        // Hack: Seems to be an auto-generated and unused paramter "!" for queries that don't end with a value
                    }
                    // handle fields array
                    else if (key == "fields")
                    {
                        // Splits a comma list into separate names: "fields=a,b" gives ["a","b"].
                        // NameValueCollection returns repeated parameters joined with commas, so
                        // "fields=a&fields=b" gives the same result. Empty pieces such as in
                        // "a,,b" are kept as "".
                        if (parameters[key].Contains(','))
                        {
                            fields.AddRange(parameters[key].Split(','));
                        }
                        else if (!string.IsNullOrEmpty(parameters[key]))
                        {
                            // An empty value adds nothing, so fields stays empty and all fields
                            // are returned.
                            fields.Add(parameters[key]);
                        }
                    }
                    // handle rest, which are all query expressions
                    else
                    {
                        // A repeated filter key arrives here with its values already comma-joined
                        // into one value, so it is stored as a single expression.
                        queries.Add(key, parameters[key]);
                    }
                }
            }

            // Decoded once here. Most routes receive decodedBody, but audio play, rtp,
            // attenuation, DELETE /devices and the collection-level remote and stream file routes
            // receive the undecoded rawRequestString.
            string decodedBody = HttpUtility.UrlDecode(rawRequestString);
            // The first segment names the resource. Any value not listed in this switch skips it
            // entirely and ends in "Request not supported".
            switch (rawUri[0])
            {
                #region Controls
                case ("devices"):
                    // Within devices, the route is chosen by method, then by segment count, then
                    // by literal segments. A device uid always sits at index 1.
                    switch (httpMethod)
                    {
                        case ("POST"):
                            // POST /devices passes the whole decoded body to the generic device
                            // handler.
                            if (rawUri.Count == 1)
                            {
                                // /devices
                                // Handles: any device post
                                devicesPostV1(decodedBody);
                                return;
                            }
                            else if (rawUri.Count == 2)
                            {
                                // With two segments only "cco" is accepted. POST
                                // /devices/{anything else} falls through to "Request not
                                // supported".
                                if (rawUri[1] == "cco")
                                {
                                    // /devices/cco
                                    ccoPostV1(decodedBody);
                                    return;
                                }
                            }
                            else if (rawUri.Count == 3)
                            {
                                // Three-segment POST routes are the audio stop and play actions
                                // for all targets described in the body.
                                if (rawUri[1] == "audio" && rawUri[2] == "stop")
                                {
                                    // /devices/audio/stop
                                    // Handles: STA_Devices and all strategies from the web
                                    audioStopV1(decodedBody);
                                    return;
                                }
                                else if (rawUri[1] == "audio" && rawUri[2] == "play")
                                {
                                    // /devices/audio/play
                                    // Handles: STA_Devices and all strategies from the web
                                    audioPlayV1(rawRequestString);
                                    return;
                                }
                            }
                            else if (rawUri.Count == 4)
                            {
                                // Four segments cover either /devices/audio/... collection routes
                                // or /devices/{uid}/audio/stop. The uid branch tests only indexes
                                // 2 and 3, so index 1 is accepted as a uid if it parses as a Guid.
                                if (rawUri[1] == "audio" && rawUri[2] == "remote" && rawUri[3] == "play")
                                {
                                    // /devices/audio/remote/play
                                    // Handles: Everbridge/Audio/Remote/Play
                                    audioRemotePlayV1(decodedBody);
                                    return;
                                }
                                else if (rawUri[1] == "audio" && rawUri[2] == "stream" && rawUri[3] == "play")
                                {
                                    // /devices/audio/stream/play
                                    // Handles: Everbridge/Audio/Stream/Play
                                    audioStreamPlayV1(decodedBody);
                                    return;
                                }
                                else if (rawUri[2] == "audio" && rawUri[3] == "stop")
                                {
                                    // /{uid}/audio/stop
                                    // Handles: STA_Devices and all strategies from the web
                                    var guid = new Guid(rawUri[1]);
                                    // The Guid built above only validates the segment; the raw
                                    // segment text is what gets spliced in. An empty body becomes
                                    // {"Guid":"<uid>"}. Otherwise the property is inserted after
                                    // the first character, which is assumed to be '{'. Example:
                                    // {"Volume":5} becomes {"Guid":"<uid>","Volume":5}. An
                                    // existing Guid property is not removed.
                                    if (string.IsNullOrEmpty(decodedBody))
                                        decodedBody = "{\"Guid\":\"" + rawUri[1] + "\"}";
                                    else
                                        decodedBody = decodedBody.Insert(1, "\"Guid\":\"" + rawUri[1] + "\",");

                                    // Same handler as the collection stop route, so a per-device
                                    // stop differs only by the spliced Guid.
                                    audioStopV1(decodedBody);
                                    return;
                                }
                                else if (rawUri[1] == "audio" && rawUri[2] == "remote" && rawUri[3] == "files")
                                {
                                    // /devices/audio/remote/files
                                    // Handles: RemoteAudioFiles on all Everbridge devices
                                    audioRemoteFilesPostV1(rawRequestString, fields);
                                    // The collection route passes the undecoded body together with
                                    // the requested fields.
                                    return;
                                }
                                else if (rawUri[1] == "audio" && rawUri[2] == "stream" && rawUri[3] == "files")
                                {
                                    // /devices/audio/stream/files
                                    // Handles: All AudioStreams
                                    audioStreamFilesPostV1(rawRequestString);
                                    return;
                                }
                                else if (rawUri[1] == "audio" && rawUri[2] == "stream" && rawUri[3] == "rtp")
                                {
                                    // /devices/audio/stream/rtp
                                    // Handles: All strategies
                                    audioStreamRtpV1(rawRequestString);
                                    return;
                                }
                            }
                            else if (rawUri.Count == 5)
                            {
                                // All five-segment routes carry a uid at index 1 and apply the
                                // same validate-then-splice pattern before calling the collection
                                // handler.
                                if (rawUri[2] == "audio" && rawUri[3] == "remote" && rawUri[4] == "play")
                                {
                                    // /devices/{uid}/audio/remote/play
                                    // Handles: Everbridge/Audio/Remote/Play
                                    var guid = new Guid(rawUri[1]);
                                    if (string.IsNullOrEmpty(decodedBody))
                                        decodedBody = "{\"Guid\":\"" + rawUri[1] + "\"}";
                                    else
                                        decodedBody = decodedBody.Insert(1, "\"Guid\":\"" + rawUri[1] + "\",");
                                    audioRemotePlayV1(decodedBody);
                                    return;
                                }
                                else if (rawUri[2] == "audio" && rawUri[3] == "stream" && rawUri[4] == "play")
                                {
                                    // /devices/{uid}/audio/stream/play
                                    // Handles: Everbridge/Audio/Stream/Play
                                    var guid = new Guid(rawUri[1]);
                                    if (string.IsNullOrEmpty(decodedBody))
                                        decodedBody = "{\"Guid\":\"" + rawUri[1] + "\"}";
                                    else
                                        decodedBody = decodedBody.Insert(1, "\"Guid\":\"" + rawUri[1] + "\",");
                                    audioStreamPlayV1(decodedBody);
                                    return;
                                }
                                else if (rawUri[2] == "audio" && rawUri[3] == "remote" && rawUri[4] == "files")
                                {
                                    // /devices/{uid}/audio/remote/files
                                    // Handles: RemoteAudioFiles for a specific device by guid
                                    var guid = new Guid(rawUri[1]);
                                    // Remote-file routes wrap the uid as a one-element Uids array
                                    // of {"Uid": ...} objects rather than as a Guid property. An
                                    // empty body becomes {"Uids":[{"Uid":"<uid>"}]}.
                                    if (string.IsNullOrEmpty(decodedBody))
                                        decodedBody = "{\"Uids\":[{\"Uid\":\"" + rawUri[1] + "\"}]}";
                                    else
                                        decodedBody = decodedBody.Insert(1, "\"Uids\":[{\"Uid\":\"" + rawUri[1] + "\"}],");
                                    // This passes the spliced decoded body, whereas the collection
                                    // route at the four-segment level passes the raw body.
                                    audioRemoteFilesPostV1(decodedBody, fields);
                                    return;
                                }
                                else if (rawUri[2] == "audio" && rawUri[3] == "stream" && rawUri[4] == "files")
                                {
                                    // /devices/{uid}/audio/stream/files
                                    // Handles: AudioStreamFilesPostV1
                                    var guid = new Guid(rawUri[1]);
                                    if (string.IsNullOrEmpty(decodedBody))
                                        decodedBody = "{\"Guid\":\"" + rawUri[1] + "\"}";
                                    else
                                        decodedBody = decodedBody.Insert(1, "\"Guid\":\"" + rawUri[1] + "\",");
                                    audioStreamFilesPostV1(decodedBody);
                                    return;
                                }
                            }
                            // An unmatched POST breaks to the outer break and then to the final
                            // throw.
                            break;

                        case ("GET"):
                            // GET /devices uses fields to choose the returned properties and
                            // queries to filter devices.
                            if (rawUri.Count == 1)
                            {
                                // /devices
                                // Handles: any device get
                                devicesGetV1(fields, queries);
                                return;
                            }
                            else if (rawUri.Count == 2)
                            {
                                // An empty string asks the cco handler for no particular device.
                                if (rawUri[1] == "cco")
                                {
                                    // /devices/cco
                                    ccoGetV1(string.Empty);
                                    return;
                                }
                                else
                                {
                                    // /devices/{uid}
                                    var guid = new Guid(rawUri[1]);
                                    // Any second segment other than "cco" is treated as a uid, so
                                    // a non-Guid name such as /devices/abc throws FormatException
                                    // rather than "Request not supported".
                                    devicesIdGetV1(guid, fields);
                                    return;
                                }
                            }
                            else if (rawUri.Count == 3)
                            {
                                // /devices/{uid}/...
                                if (rawUri[2] == "cco")
                                {
                                    // /devices/{uid}/cco
                                    var guid = new Guid(rawUri[1]);
                                    // A fresh {"Uid": "<uid>"} object replaces decodedBody, so any
                                    // body sent with this GET is discarded.
                                    decodedBody = "{\"Uid\": \"" + rawUri[1] + "\"}";
                                    ccoGetV1(decodedBody);
                                    return;
                                }
                            }
                            else if (rawUri.Count == 4)
                            {
                                // /devices/...
                                if (rawUri[1] == "audio" && rawUri[2] == "remote" && rawUri[3] == "files")
                                {
                                    // /devices/audio/remote/files
                                    // Handles: RemoteAudioFiles on all Everbridge devices
                                    audioRemoteFilesGetV1(rawRequestString, fields);
                                    return;
                                }
                                else if (rawUri[1] == "audio" && rawUri[2] == "stream" && rawUri[3] == "files")
                                {
                                    // /devices/audio/stream/files
                                    // Handles: All AudioStreams
                                    audioStreamFilesGetV1();
                                    return;
                                }
                            }
                            else if (rawUri.Count == 5)
                            {
                                if (rawUri[2] == "audio" && rawUri[3] == "remote" && rawUri[4] == "files")
                                {
                                    // /devices/{uid}/audio/remote/files
                                    // Handles: RemoteAudioFiles for specific device
                                    var guid = new Guid(rawUri[1]);
                                    decodedBody = "{\"Uid\": \"" + rawUri[1] + "\"}";
                                    // As with the cco route, the body is rebuilt from the uid
                                    // alone before the handler is called.
                                    audioRemoteFilesGetV1(decodedBody, fields);
                                    return;
                                }
                                else if (rawUri[2] == "audio" && rawUri[3] == "stream" && rawUri[4] == "files")
                                {
                                    // /devices/{uid}/audio/stream/files
                                    // Handles: AudioStreamFiles for specific device
                                    var guid = new Guid(rawUri[1]);
                                    audioStreamFilesGetV1();
                                    return;
                                }
                            }
                            break;

                        case ("DELETE"):
                            // If no body included for the delete, then check URIs
                            if (rawUri.Count == 1)
                            {
                                // DELETE /devices needs a body listing the devices. An empty body
                                // is rejected with MISSING_PARAMETER_GUID instead of falling
                                // through.
                                if (!string.IsNullOrEmpty(rawRequestString))
                                {
                                    // /devices
                                    // Handle devices array, of uids or guids
                                    devicesDeleteV1(rawRequestString);
                                    return;
                                }
                                else
                                {
                                    throw new TelvotecException(TelvotecException.ERROR_CODE.MISSING_PARAMETER_GUID, "No Uid or Guid parameter");
                                }
                            }
                            else if (rawUri.Count == 2)
                            {
                                // /devices/{uid}
                                var guid = new Guid(rawUri[1]);
                                // The single-device delete takes the parsed Guid directly rather
                                // than a spliced body.
                                devicesDeleteV1(guid);
                                return;
                            }
                            else if (rawUri.Count == 4)
                            {
                                // /devices/audio
                                if (rawUri[1] == "audio" && rawUri[2] == "remote" && rawUri[3] == "files")
                                {
                                    // /devices/audio/remote/files
                                    // AudioRemoteFilesDeleteV1 
                                    audioRemoteFilesDeleteV1(rawRequestString, fields);
                                    return;
                                }
                                else if (rawUri[1] == "audio" && rawUri[2] == "stream" && rawUri[3] == "files")
                                {
                                    // /devices/audio/stream/files
                                    audioStreamFilesDeleteV1(rawRequestString);
                                    return;
                                }
                            }
                            else if (rawUri.Count == 5)
                            {
                                if (rawUri[2] == "audio" && rawUri[3] == "remote" && rawUri[4] == "files")
                                {
                                    // /devices/{uid}/audio/remote/files
                                    var guid = new Guid(rawUri[1]);
                                    // The body gets the same Uids wrapping as the remote-file POST
                                    // and PUT routes.
                                    if (string.IsNullOrEmpty(decodedBody))
                                        decodedBody = "{\"Uids\":[{\"Uid\":\"" + rawUri[1] + "\"}]}";
                                    else
                                        decodedBody = decodedBody.Insert(1, "\"Uids\":[{\"Uid\":\"" + rawUri[1] + "\"}],");
                                    audioRemoteFilesDeleteV1(decodedBody, fields);
                                    return;
                                }
                                else if (rawUri[2] == "audio" && rawUri[3] == "stream" && rawUri[4] == "files")
                                {
                                    // /devices/{uid}/audio/stream/files
                                    var guid = new Guid(rawUri[1]);
                                    // The stream-file delete uses the Guid property form, like the
                                    // other stream routes.
                                    if (string.IsNullOrEmpty(decodedBody))
                                        decodedBody = "{\"Guid\":\"" + rawUri[1] + "\"}";
                                    else
                                        decodedBody = decodedBody.Insert(1, "\"Guid\":\"" + rawUri[1] + "\",");
                                    audioStreamFilesDeleteV1(decodedBody);
                                    return;
                                }
                            }
                            break;

                        case ("PUT"):
                            // PUT /devices updates the devices described in the decoded body and
                            // takes fields for the response.
                            if (rawUri.Count == 1)
                            {
                                // /devices
                                // Handles: any device put
                                devicesPutV1(decodedBody, fields);
                                return;
                            }
                            else if (rawUri.Count == 2)
                            {
                                // /devices/{uid}
                                if (rawUri[1] == "mute")
                                {
                                    // /devices/mute
                                    // Handles devices/mute w/ request body
                                    devicesMuteV1(decodedBody, fields);
                                    return;
                                }
                                else if (rawUri[1] == "attenuation")
                                {
                                    // /devices/attenuation
                                    // taken by express server
                                    devicesPutAttenuationV1(rawRequestString);
                                    // The attenuation handler receives the undecoded body.
                                    return;
                                }
                                else
                                {
                                    // assume body contains a single uid or guid object, since this is /{uid}, test whether that matches here
                                    if (!string.IsNullOrEmpty(decodedBody) && decodedBody[0] == '{')
                                    {
                                        // PUT /devices/{uid} requires a JSON object body. An empty
                                        // body or one not starting with '{', such as an array,
                                        // skips this branch and ends in "Request not supported".
                                        // This route does not parse the uid as a Guid, so its text
                                        // is inserted as is.
                                        decodedBody = decodedBody.Insert(1, "\"Guid\":\"" + rawUri[1] + "\",");
                                        devicesPutV1(decodedBody, fields);
                                        return;
                                    }
                                }
                            }
                            else if (rawUri.Count == 3)
                            {
                                // /devices/{uid}/mute
                                // Handles /{uid}/mute w/ request body
                                if (!string.IsNullOrEmpty(decodedBody) && decodedBody[0] == '{')
                                {
                                    // The third segment is not compared with anything, so any
                                    // three-segment PUT with an object body reaches devicesMuteV1
                                    // with segment 1 spliced in as Guid.
                                    decodedBody = decodedBody.Insert(1, "\"Guid\":\"" + rawUri[1] + "\",");
                                    devicesMuteV1(decodedBody, fields);
                                    return;
                                }
                            }
                            else if (rawUri.Count == 4)
                            {
                                if (rawUri[1] == "audio" && rawUri[2] == "remote" && rawUri[3] == "files")
                                {
                                    // /devices/audio/remote/files
                                    // Handles: RemoteAudioFiles for all devices
                                    audioRemoteFilesPutV1(rawRequestString, fields);
                                    return;
                                }
                                else if (rawUri[1] == "audio" && rawUri[2] == "stream" && rawUri[3] == "files")
                                {
                                    // /devices/audio/stream/files
                                    // taken by http/rest.js for All AudioStreams updates
                                    audioStreamFilesPostV1(rawRequestString);
                                    return;
                                }
                            }
                            else if (rawUri.Count == 5)
                            {
                                if (rawUri[2] == "audio" && rawUri[3] == "remote" && rawUri[4] == "files")
                                {
                                    // /devices/{uid}/audio/remote/files
                                    var guid = new Guid(rawUri[1]);
                                    // the uid passed in decodedBody here for example:
                                    // /express/devices/{uid}/audio/remote/files, passes the body in decodedBody
                                    if (string.IsNullOrEmpty(decodedBody))
                                        decodedBody = "{\"Uids\":[{\"Uid\":\"" + rawUri[1] + "\"}]}";
                                    else
                                        decodedBody = decodedBody.Insert(1, "\"Uids\":[{\"Uid\":\"" + rawUri[1] + "\"}],");
                                    // Same Uids wrapping as the POST and DELETE remote-file
                                    // routes, here feeding the update handler.
                                    audioRemoteFilesPutV1(decodedBody, fields);
                                    return;
                                }
                                else if (rawUri[2] == "audio" && rawUri[3] == "stream" && rawUri[4] == "files")
                                {
                                    // /devices/{uid}/audio/stream/files
                                    var guid = new Guid(rawUri[1]);
                                    // the uid passed in decodedBody here for example:
                                    // /express/devices/{uid}/audio/stream/files, passes the body in decodedBody
                                    if (string.IsNullOrEmpty(decodedBody))
                                        decodedBody = "{\"Guid\":\"" + rawUri[1] + "\"}";
                                    else
                                        decodedBody = decodedBody.Insert(1, "\"Guid\":\"" + rawUri[1] + "\",");
                                    // The per-device stream-file PUT also goes to the POST
                                    // handler, with the Guid property spliced in.
                                    audioStreamFilesPostV1(decodedBody);
                                    return;
                                }
                            }
                            break;

                        case ("HEAD"):
                            // HEAD and PATCH are only logged and then fall through to "Request not
                            // supported".
                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, 0x08, className + method + ":HEAD: " + decodedBody);
                            break;

                        case ("PATCH"):
                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, 0x08, className + method + ":PATCH: " + decodedBody);
                            break;

                        case ("OPTIONS"):
                            {
                                // seems to be important, front end waits for this response
                                foreach (string k in headers)
                                {
                                    // Only a preflight asking for DELETE gets 200 OK with an empty
                                    // body. Both the header name and the value are compared
                                    // exactly and case-sensitively. Any other OPTIONS request is
                                    // logged and then rejected as unsupported.
                                    if (k == "Access-Control-Request-Method")
                                    {
                                        if (headers[k] == "DELETE")
                                        {
                                            // A direct response is sent here and the method
                                            // returns, so the final throw is not reached.
                                            PostWebListenerClientResponse(200, "OK", string.Empty);
                                            return;
                                        }
                                    }
                                }
                            }
                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, 0x08, className + method + ":OPTIONS: " + decodedBody);
                            break;

                        default:
                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 0x04, className + method + ": HttpMethod not supported: " + httpMethod);
                            break;

                    }
                    break;
                #endregion

                #region Discovery
                // Discovery supports only POST and GET on /discovery; every other method is logged
                // and rejected.
                case ("discovery"):
                    switch (httpMethod)
                    {
                        case ("POST"):
                            if (rawUri.Count == 1)
                            {
                                // /discovery
                                // start discovery and block while waiting, this 
                                // could eventually be a different HTTP call
                                DeviceManager.StartDiscovery();
                                // No response is posted in this branch, unlike discovery GET. The
                                // flag is set only after StartDiscovery returns.
                                waitingForDiscoveryPostResponse = true;
                                return;
                            }
                            break;
                        case ("GET"):
                            if (rawUri.Count == 1)
                            {
                                // /discovery
                                // return hashtable of discovered devices
                                ArrayList discArrayList = getDiscoveredDevicesArrayList(fields, queries);
                                string json = Json.JsonEncode(discArrayList);
                                // A null or empty encoding is reported as
                                // ERROR_DISCOVERING_DEVICE_LIST. The message appends decodedBody,
                                // which is usually empty for a GET.
                                if (string.IsNullOrEmpty(json))
                                {
                                    throw new TelvotecException(TelvotecException.ERROR_CODE.ERROR_DISCOVERING_DEVICE_LIST, "Error encoding discovered device list: " + decodedBody);
                                }
                                // The discovery list is sent directly as the response body with
                                // status 200.
                                PostWebListenerClientResponse(200, "OK", json);
                                return;
                            }
                            break;

                        case ("DELETE"):
                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, 0x08, className + method + ":DELETE: " + decodedBody);
                            break;

                        case ("PUT"):
                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, 0x08, className + method + ":PUT: " + decodedBody);
                            break;

                        case ("HEAD"):
                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, 0x08, className + method + ":HEAD: " + decodedBody);
                            break;

                        case ("PATCH"):
                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, 0x08, className + method + ":PATCH: " + decodedBody);
                            break;

                        case ("OPTIONS"):
                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, 0x08, className + method + ":OPTIONS: " + decodedBody);
                            break;

                        default:
                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 0x04, className + method + ": HttpMethod not supported: " + httpMethod);
                            break;

                    }
                    break;
                #endregion

                #region Caps
                // Only POST /cap with the decoded body is handled. Every other method is logged
                // and rejected.
                case ("cap"):
                    switch (httpMethod)
                    {
                        case ("POST"):
                            if (rawUri.Count == 1)
                            {
                                // /cap
                                capPostV1(decodedBody);
                                return;
                            }
                            break;

                        case ("GET"):
                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, 0x08, className + method + ":GET: " + decodedBody);
                            break;

                        case ("DELETE"):
                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, 0x08, className + method + ":DELETE: " + decodedBody);
                            break;

                        case ("PUT"):
                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, 0x08, className + method + ":PUT: " + decodedBody);
                            break;

                        case ("HEAD"):
                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, 0x08, className + method + ":HEAD: " + decodedBody);
                            break;

                        case ("PATCH"):
                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, 0x08, className + method + ":PATCH: " + decodedBody);
                            break;

                        case ("OPTIONS"):
                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, 0x08, className + method + ":OPTIONS: " + decodedBody);
                            break;

                        default:
                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 0x04, className + method + ": HttpMethod not supported: " + httpMethod);
                            break;

                    }
                    break;
                #endregion

                #region Everbridge
                // Only a one-segment POST with the decoded body is handled. Every other method is
                // logged and rejected.
                case ("everbridge"):
                    switch (httpMethod)
                    {
                        case ("POST"):
                            if (rawUri.Count == 1)
                            {
                                // /everbridge
                                everbridgePostV1(decodedBody);
                                return;
                            }
                            break;

                        case ("GET"):
                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, 0x08, className + method + ":GET: " + decodedBody);
                            break;

                        case ("DELETE"):
                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, 0x08, className + method + ":DELETE: " + decodedBody);
                            break;

                        case ("PUT"):
                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, 0x08, className + method + ":PUT: " + decodedBody);
                            break;

                        case ("HEAD"):
                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, 0x08, className + method + ":HEAD: " + decodedBody);
                            break;

                        case ("PATCH"):
                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, 0x08, className + method + ":PATCH: " + decodedBody);
                            break;

                        case ("OPTIONS"):
                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, 0x08, className + method + ":OPTIONS: " + decodedBody);
                            break;

                        default:
                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 0x04, className + method + ": HttpMethod not supported: " + httpMethod);
                            break;

                    }
                    break;
                #endregion

                #region System
                // Only GET /system is handled. Every other method is logged and rejected.
                case ("system"):
                    switch (httpMethod)
                    {
                        case ("POST"):
                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, 0x08, className + method + ":DELETE: " + decodedBody);
                            break;

                        case ("GET"):
                            if (rawUri.Count == 1)
                            {
                                // /system
                                systemGetV1(fields);
                                return;
                            }
                            break;

                        case ("DELETE"):
                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, 0x08, className + method + ":DELETE: " + decodedBody);
                            break;

                        case ("PUT"):
                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, 0x08, className + method + ":PUT: " + decodedBody);
                            break;

                        case ("HEAD"):
                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, 0x08, className + method + ":HEAD: " + decodedBody);
                            break;

                        case ("PATCH"):
                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, 0x08, className + method + ":PATCH: " + decodedBody);
                            break;

                        case ("OPTIONS"):
                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, 0x08, className + method + ":OPTIONS: " + decodedBody);
                            break;

                        default:
                            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 0x04, className + method + ": HttpMethod not supported: " + httpMethod);
                            break;
                    }
                     
                    break;
                #endregion
            }
            // Reached by every request that did not return: an unknown resource, an unmatched
            // segment count or literal, a body check that failed, or a method that is only logged.
            throw new TelvotecException(TelvotecException.ERROR_CODE.REQUEST_NOT_SUPPORTED, "Request not supported");
        }
        #endregion
    }
}
