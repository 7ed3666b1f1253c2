/*
 * Plays the audio resource of a CAP alert to a configured network endpoint as an automation
 * action, with an optional named precursor sound and a repeat count. The four settings (endpoint,
 * repeat count, precursor sound name and repeat-precursor flag) are persisted two ways: as XML
 * through WriteXml and ParseXml, and as a hashtable through ToHashtable and FromHashtable, both
 * using the same key names. Parse rebuilds the settings from the display text that ToString
 * produces. Execute takes the first resource of the alert's first info block, using its inline
 * data or downloading it over http or https. It then looks up the precursor sound file by name in
 * the settings, maps that file's extension to a content type and hands everything to the group
 * manager. Execute reports its failures through LastFailure and a false result.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Xml;
using System.Xml.Serialization;
using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Automation;
using ObneVex.Devices;
using CommonLibrary.Protocol.XML.CAP;
using ObneVex;

namespace ObneVex.Automation
{
    /// <summary>
    /// Action that sends a CAP alert's audio to one endpoint; the XML root name matches className,
    /// which is also set as ReadXmlEndElementName by both constructors.
    /// </summary>
    [XmlRoot("CapResourceAction"), System.Runtime.InteropServices.ComVisible(false)]
    public class CapResourceAction : Action
    {
        /// <summary>
        /// Prefix for every trace message in this class, and the end element name given to the XML
        /// reader.
        /// </summary>
        private const string className = "CapResourceAction";

        /// <summary>
        /// Besides being the default Name, this is the prefix Parse requires (compared in lower
        /// case), and its length is used there to skip to the endpoint text when no parentheses are
        /// present.
        /// </summary>
        public const string DEFAULT_NAME = "Play CAP Alert resource";
        public const bool DEFAULT_REPEAT_PRESOUND = false;

        #region XML fields
        /// <summary>
        /// These names are both XML element names and hashtable keys, so renaming one breaks
        /// settings that were already stored.
        /// </summary>
        private const string XML_EndPoint = "EndPoint";
        private const string XML_RepeatCount = "RepeatCnt";
        private const string XML_PrecursorSound = "PreSound";
        private const string XML_RepeatPrecursorSound = "RepeatPreSound";
        #endregion

        #region XML fields
        /// <summary>
        /// Holds either a plain NetworkDeviceEndPoint or a MulticastEndPoint; the runtime type name
        /// decides the element or key name when saving.
        /// </summary>
        private NetworkDeviceEndPoint endPoint;
        private Int32 _repeatCount;
        private string _precursorSound;
        private Boolean _repeatPrecursorSound;
        #endregion

        #region public XML fields
        [XmlElement(XML_EndPoint, IsNullable = false)]
        public NetworkDeviceEndPoint EndPoint
        {
            get
            {
                return endPoint;
            }
            set
            {
                // While the field is still null a null value is ignored; once set, the endpoint's
                // own Equals decides whether a new value is stored and a change is announced.
                if (endPoint == null)
                {
                    if (value != null)
                    {
                        endPoint = value;
                        OnPropertyChanged(XML_EndPoint);
                    }
                }
                else
                {
                    if (!endPoint.Equals(value))
                    {
                        endPoint = value;
                        OnPropertyChanged(XML_EndPoint);
                    }
                }
            }
        }

        [XmlElement(XML_RepeatCount, IsNullable = false)]
        public Int32 RepeatCount
        {
            get
            {
                return this._repeatCount;
            }
            set
            {
                // Change notification fires only on a real change, so assigning the same count
                // twice raises one event.
                if (this._repeatCount != value)
                {
                    this._repeatCount = value;
                    OnPropertyChanged("RepeatCount");
                }
            }
        }

        /// <summary>
        /// A name, not a path: Execute matches it against the names in the configured precursor
        /// sound settings, and empty means no precursor.
        /// </summary>
        [XmlElement(XML_PrecursorSound, IsNullable = false)]
        public String PrecursorSound
        {
            get
            {
                return this._precursorSound;
            }
            set
            {
                if (this._precursorSound != value)
                {
                    this._precursorSound = value;
                    OnPropertyChanged("PrecursorSound");
                }
            }
        }

        [XmlElement(XML_RepeatPrecursorSound, IsNullable = false)]
        public Boolean RepeatPrecursorSound
        {
            get
            {
                return this._repeatPrecursorSound;
            }
            set
            {
                if (this._repeatPrecursorSound != value)
                {
                    this._repeatPrecursorSound = value;
                    OnPropertyChanged("RepeatPrecursorSound");
                }
            }
        }
        #endregion

        #region constructors
        /// <summary>
        /// default constructor
        /// </summary>
        public CapResourceAction()
        {
            const string METHOD = "::" + className;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TraceMasks.METHOD_ENTERING,
                                  className + METHOD);

            this.ReadXmlEndElementName = className;
            // Gives a fresh action a non-null endpoint so that ToString and Execute have something
            // to format and send to.
            this.EndPoint = new NetworkDeviceEndPoint();
            this.RepeatCount = 0;
            this.PrecursorSound = string.Empty;
            // Unlike the parameterised constructor, the name here does not include the endpoint.
            this.Name = DEFAULT_NAME;
            this.RepeatPrecursorSound = false;
        }

        /// <summary>
        /// constructor
        /// </summary>
        public CapResourceAction(NetworkDeviceEndPoint endPoint, Int32 repeatCount = 0, string precursorSound = "", Boolean repeatPrecursorSound = false)
        {
            const string METHOD = "::" + className;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TraceMasks.METHOD_ENTERING,
                                  className + METHOD);

            this.ReadXmlEndElementName = className;
            // endPoint must not be null, because the setter leaves the field null and the name
            // building below dereferences it.
            this.EndPoint = endPoint;
            this.RepeatCount = repeatCount;
            this.PrecursorSound = precursorSound;
            this.RepeatPrecursorSound = repeatPrecursorSound;

            // Builds the same leading text as ToString, for example "Play CAP Alert resource in
            // <group> (<endpoint text>)" for a multicast group, or the endpoint text alone after
            // "in " for any other endpoint.
            this.Name = "Play CAP Alert resource in ";
            if (EndPoint is MulticastEndPoint)
            {
                this.Name = this.Name + ((MulticastEndPoint)EndPoint).GroupName + " (" + EndPoint.ToString() + ")";
            }
            else
            {
                this.Name += EndPoint.ToString();
            }
        }
        #endregion

        #region public methods

        /// <summary>
        /// convert the action to a meaningful string
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            const String METHOD = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TraceMasks.METHOD_ENTERING,
                                  className + METHOD);

            // This format is what Parse reads back; for example a repeat of 3, a precursor "bell"
            // and the repeat flag give "... in <group> (<endpoint>) repeat 3 preSound bell
            // preSoundRepeat".
            string returnValue = "Play CAP Alert resource in ";
            if (EndPoint is MulticastEndPoint)
            {
                returnValue = returnValue + ((MulticastEndPoint)EndPoint).GroupName + " (" + EndPoint.ToString() + ")";
            }
            else
            {
                returnValue += EndPoint.ToString();
            }
            // A count of zero is left out, which Parse then reads back as its default of 0.
            if (RepeatCount > 0)
            {
                returnValue = returnValue + " repeat " + RepeatCount.ToString();
            }
            if (!string.IsNullOrEmpty(this.PrecursorSound))
            {
                returnValue = returnValue + " preSound " + this.PrecursorSound;
            }
            if (this.RepeatPrecursorSound)
            {
                returnValue += " preSoundRepeat";
            }
            return returnValue;
        }

        /// <summary>
        /// Parse the Action
        /// </summary>
        /// <param name="action">string of the action</param>
        /// <param name="o">routing scheme manager including the multicaster</param>
        /// <exception cref="ArgumentNullException">if there is a fatal error</exception>
        public override void Parse(String action, Object o)
        {
            const String METHOD = "::Parse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TraceMasks.METHOD_ENTERING,
                                  className + METHOD);

            // Both an empty action and a wrong prefix raise ArgumentNullException.
            if (String.IsNullOrEmpty(action))
            {
                throw new ArgumentNullException(className + METHOD + ": invalid action: " + action);
            }
            // All later token matching uses lower-case text, so the precursor name stored from
            // this text is also lower case.
            action = action.ToLower();
            if (!action.StartsWith(DEFAULT_NAME.ToLower()))
            {
                throw new ArgumentNullException(className + METHOD + ": invalid action: " + action);
            }
            // o must be the routing scheme manager, and its Multicaster must be a
            // MulticastAudioStreamDevice; otherwise InvalidOperationException is thrown.
            TelvotecRoutingSchemeManager telvotecRoutingSchemeManager = o as TelvotecRoutingSchemeManager;
            if (telvotecRoutingSchemeManager == null)
            {
                throw new InvalidOperationException(className + METHOD);
            }
            AudioStreamerLibrary.Devices.MulticastAudioStreamDevice audioMulticaster =
                telvotecRoutingSchemeManager.Multicaster as AudioStreamerLibrary.Devices.MulticastAudioStreamDevice;
            if (audioMulticaster == null)
            {
                throw new InvalidOperationException(className + METHOD);
            }
            // find the end point: a multicast group's stands in parentheses, any other one
            // right after "in "
            Int32 index1 = action.IndexOf('(') + 1;
            // With "... in g (e) repeat 2" index1 points just past '(' and the substring up to ')'
            // is "e". Without '(' IndexOf gives -1, so index1 is 0 and the endpoint is the first
            // word after the prefix and " in ".
            string actionEndPoint = (index1 > 0)
                ? action.Substring(index1, action.IndexOf(')', index1) - index1)
                : action.Substring(DEFAULT_NAME.Length + " in ".Length).Split(' ')[0];

            Int32 repeatCount = 0;
            String preSound = String.Empty;
            // "presoundrepeat" contains "repeat" but not "repeat " followed by a space, so it does
            // not trigger the repeat-count branch below.
            Boolean repeatPreSound = action.Contains("presoundrepeat");
            if (action.Contains("repeat "))
            {
                // The search starts at index1, so "repeat " inside a group name before the
                // parentheses is skipped; for "repeat 3 presound x" the first word after it is
                // "3". A failed TryParse leaves repeatCount at 0.
                Int32 index2 = action.IndexOf("repeat ", index1) + "repeat ".Length;
                string repeatString = action.Substring(index2).Split(' ')[0];
                if (!Int32.TryParse(repeatString, out repeatCount))
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (Int32)TraceMasks.ERROR,
                        className + METHOD + ": int.TryParse failed");
                }
            }
            if (action.Contains("presound "))
            {
                Int32 index2 = action.IndexOf("presound ", index1) + "presound ".Length;
                // Takes the whole rest of the text and removes only the trailing flag, so
                // precursor names may contain spaces: "presound bell one presoundrepeat" gives
                // "bell one".
                preSound = action.Substring(index2).Replace(" presoundrepeat", String.Empty);
            }

            // If the text matches the multicaster's own remote endpoint, a new MulticastEndPoint
            // is built from the device's name, address and port.
            if (actionEndPoint == audioMulticaster.RemoteEndPoint.ToString())
            {
                this.EndPoint = new MulticastEndPoint(
                    true, audioMulticaster.DeviceName, audioMulticaster.RemoteIpAddress, audioMulticaster.RemotePort
                    );
                this.RepeatCount = repeatCount;
                this.PrecursorSound = preSound;
                this.RepeatPrecursorSound = repeatPreSound;
            }
            else
            {
                // find multicast in list
                foreach (NetworkDeviceEndPoint networkDevice in audioMulticaster.MulticastEndPoints)
                {
                    if (networkDevice.ToString() == actionEndPoint)
                    {
                        this.EndPoint = networkDevice;
                        this.RepeatCount = repeatCount;
                        this.PrecursorSound = preSound;
                        this.RepeatPrecursorSound = repeatPreSound;
                        break;
                    }
                }
            }

            // Name is rebuilt from the resulting endpoint only, without the repeat or precursor
            // parts.
            this.Name = "Play CAP Alert resource in ";
            if (EndPoint is MulticastEndPoint)
            {
                this.Name = this.Name + ((MulticastEndPoint)EndPoint).GroupName + " (" + EndPoint.ToString() + ")";
            }
            else
            {
                this.Name += EndPoint.ToString();
            }
        }

        /// <summary>
        /// create a (deep) copy
        /// </summary>
        /// <returns>copy of this Action</returns>
        public override IAction Clone()
        {
            const String METHOD = "::Clone";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TraceMasks.METHOD_ENTERING,
                                  className + METHOD);

            // The default constructor gives the copy its own default endpoint. The assignment
            // below replaces it through the setter only when the two differ by Equals, and in that
            // case the copy refers to the same endpoint object as this action.
            CapResourceAction returnValue = new CapResourceAction();
            returnValue.Name = this.Name;
            returnValue.EndPoint = this.EndPoint;
            returnValue.RepeatCount = this.RepeatCount;
            returnValue.PrecursorSound = this.PrecursorSound;
            returnValue.RepeatPrecursorSound = this.RepeatPrecursorSound;
            return returnValue;
        }

        /// <summary>
        /// Determines the action
        /// </summary>
        /// <param name="sender">The group manager sending the action</param>
        /// <param name="o">The CAP alert to send</param>
        /// <returns>true if sucessful</returns>
        public override Boolean Execute(Object sender, Object o)
        {
            const String METHOD = "::Execute";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TraceMasks.METHOD_ENTERING,
                                  className + METHOD);

            // Each check below records its reason in LastFailure and returns false instead of
            // throwing.
            if (sender == null)
            {
                this.LastFailure = "sender == null";
                return false;
            }
            TelvotecGroupManager telvotecGroupManager = sender as TelvotecGroupManager;
            if (telvotecGroupManager == null)
            {
                this.LastFailure = "telvotecGroupManager == null";
                return false;
            }

            Alert alert = o as Alert;
            if (alert == null)
            {
                this.LastFailure = "alert == null";
                return false;
            }
            // Only the first info block and its first resource are ever used; any further entries
            // are ignored.
            if (alert.Info == null ||
                alert.Info.Length == 0)
            {
                this.LastFailure = "Info == null";
                return false;
            }
            if (alert.Info[0].Resource == null ||
                alert.Info[0].Resource.Length == 0)
            {
                this.LastFailure = "Resource == null";
                return false;
            }

            // The resource needs inline data or a URI; when both are present the inline data takes
            // precedence.
            if (alert.Info[0].Resource[0].Data == null &&
                string.IsNullOrEmpty(alert.Info[0].Resource[0].Uri))
            {
                this.LastFailure = "Data == null";
                return false;
            }
            Byte[] resourceData = null;
            if (alert.Info[0].Resource[0].Data != null)
            {
                resourceData = alert.Info[0].Resource[0].Data;
            }
            else if (!string.IsNullOrEmpty(alert.Info[0].Resource[0].Uri))
            {
                try
                {
                    // An invalid or relative URI throws here, and the catch below turns the
                    // exception message into LastFailure.
                    Uri resourceUri = new Uri(alert.Info[0].Resource[0].Uri);
                    // Only http and https are fetched; any other scheme, such as file, fails the
                    // action.
                    if (resourceUri.Scheme != Uri.UriSchemeHttp &&
                        resourceUri.Scheme != Uri.UriSchemeHttps)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning, (Int32)TraceMasks.ERROR,
                            className + METHOD + ": unsupported resource URI scheme: " + resourceUri.Scheme);
                        this.LastFailure = "unsupported resource URI scheme: " + resourceUri.Scheme;
                        return false;
                    }
                    // Downloads synchronously, so Execute blocks until the whole response has been
                    // read.
                    resourceData = getByteArrayFromUri(resourceUri);
                }
                catch (Exception exception)
                {
                    this.LastFailure = exception.Message;
                    return false;
                }
            }
            else
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (Int32)TraceMasks.ERROR,
                    className + METHOD + ": no audio resource: " + alert.Identifier);
                this.LastFailure = "no audio resource: " + alert.Identifier;
                return false;
            }

            // An empty or unknown precursor name leaves the path empty, which means no precursor
            // rather than a failure.
            string prefixSoundPath = string.Empty;
            if (string.IsNullOrEmpty(this.PrecursorSound) == false)
            {
                // Each setting is a JSON text parsed into a PrecursorSound, and the first one
                // whose name equals this one exactly, case included, wins.
                foreach (string jsonSetting in DataManager.Instance.SettingCapPrecursorSounds)
                {
                    PrecursorSound preSound = new PrecursorSound();
                    preSound.ParseJson(jsonSetting);
                    if (preSound.Name == this.PrecursorSound)
                    {
                        prefixSoundPath = preSound.Path;
                        break;
                    }
                }
            }
            // 先頭音声ファイルのContentTypeを拡張子から取得する
            String preContentType = string.Empty;
            // Path.GetExtension returns an empty string for an empty path, which reaches the empty
            // case below; lower-casing lets ".WAV" map the same as ".wav".
            string preExt = Path.GetExtension(prefixSoundPath).ToLower();
            switch (preExt)
            {
                case "":
                    break;
                case ".wav":
                    preContentType = "audio/PCMU-WB";
                    break;
                case ".aac":
                    preContentType = "audio/aac";
                    break;
                case ".ac3":
                    preContentType = "audio/ac3";
                    break;
                case ".eac3":
                    preContentType = "audio/eac3";
                    break;
                case ".mp3":
                    preContentType = "audio/mpeg";
                    break;
                case ".mpa":
                    preContentType = "audio/MPA";
                    break;
                case ".m4a":
                    preContentType = "audio/mp4";
                    break;
                // An unrecognised extension fails the whole action before anything is played.
                default:
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (Int32)TraceMasks.ERROR,
                        className + METHOD + ": Invalid precursor sound extension: " + preExt);
                    this.LastFailure = "Invalid precursor sound extension: " + preExt;
                    return false;
            }

            // 先頭音声ファイルの中身をMemoryに読み込んでおく
            Byte[] prefixSoundData = null;
            // A missing file only logs a warning: playback still goes ahead with null precursor
            // data but with the content type already chosen from the extension.
            if (!string.IsNullOrEmpty(prefixSoundPath))
            {
                if (File.Exists(prefixSoundPath))
                {
                    prefixSoundData = File.ReadAllBytes(prefixSoundPath);
                }
                else
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (Int32)TraceMasks.ERROR,
                        className + METHOD + ": invalid precursor sound path: " + prefixSoundPath);
                }
            }

            try
            {
                Debugging.TRACE_EVENT(TraceEventType.Critical, (Int32)TraceMasks.ACTION,
                    className + METHOD + ": Action executing: " + this.ToString());
                // The resource MIME type is passed through unchanged from the alert, together with
                // the repeat settings and the optional precursor data.
                telvotecGroupManager.PlayIpawsAudio(EndPoint, resourceData, alert.Info[0].Resource[0].MimeType, RepeatCount,
                    prefixSoundData, preContentType, this.RepeatPrecursorSound);
                // Cleared on success so that an earlier failure message does not linger.
                this.LastFailure = string.Empty;
                return true;
            }
            catch (Exception exception)
            {
                this.LastFailure = exception.Message;
            }
            return false;
        }

        /// <summary>
        /// The XmlSerializer uses this method to serialize the Action
        /// </summary>
        /// <param name="writer"><see cref="System.Xml.XmlWriter"/> stream to which the object is serialized</param>
        public override void WriteXml(XmlWriter writer)
        {
            const String METHOD = "::WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TraceMasks.METHOD_ENTERING,
                                  className + METHOD);

            // The element is named after the endpoint's runtime type so ParseXml can tell which
            // class to create; a null endpoint is simply not written.
            if (EndPoint != null)
            {
                writer.WriteStartElement(EndPoint.GetType().Name);
                EndPoint.WriteXml(writer);
                writer.WriteEndElement();
            }
            WriteString(writer, XML_RepeatCount, RepeatCount.ToString());
            WriteString(writer, XML_PrecursorSound, this.PrecursorSound);
            // Boolean.ToString writes "True" or "False", which Boolean.Parse in ParseXml accepts.
            WriteString(writer, XML_RepeatPrecursorSound, RepeatPrecursorSound.ToString());
            base.WriteXml(writer);
        }

        /// <summary>
        /// The XmlSerializer uses this method to deserialize the Action
        /// </summary>
        /// <param name="reader"><see cref="System.Xml.XmlReader"/> stream from which the object is deserialized</param>
        protected override void ParseXml(XmlReader reader)
        {
            const String METHOD = "::ParseXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TraceMasks.METHOD_ENTERING,
                                  className + METHOD);

            string textValue = String.Empty;
            // Called once per element. Int32.Parse and Boolean.Parse throw on malformed text, and
            // names not handled here go to the base class.
            switch (reader.Name)
            {
                case XML_RepeatCount:
                    textValue = GetXmlText(reader);
                    RepeatCount = Int32.Parse(textValue);
                    Debugging.TRACE_EVENT(TraceEventType.Information, (Int32)TraceMasks.METHOD_ENTERING,
                        className + METHOD + ": " + reader.Name + ": " + textValue);
                    break;
                case XML_PrecursorSound:
                    this.PrecursorSound = GetXmlText(reader);
                    Debugging.TRACE_EVENT(TraceEventType.Information, (Int32)TraceMasks.METHOD_ENTERING,
                        className + METHOD + ": " + reader.Name + ": " + this.PrecursorSound);
                    break;
                case XML_RepeatPrecursorSound:
                    textValue = GetXmlText(reader);
                    this.RepeatPrecursorSound = Boolean.Parse(textValue);
                    Debugging.TRACE_EVENT(TraceEventType.Information, (Int32)TraceMasks.METHOD_ENTERING,
                        className + METHOD + ": " + reader.Name + ": " + textValue);
                    break;
                default:
                    if (reader.Name == typeof(NetworkDeviceEndPoint).Name)
                    {
                        // The setter keeps the current object when it Equals the new one, so
                        // ReadXml may fill the existing endpoint rather than this new instance.
                        EndPoint = new NetworkDeviceEndPoint();
                        EndPoint.ReadXml(reader);
                    }
                    else if (reader.Name == typeof(MulticastEndPoint).Name)
                    {
                        EndPoint = new MulticastEndPoint();
                        EndPoint.ReadXml(reader);
                    }
                    else
                    {
                        base.ParseXml(reader);
                    }
                    break;
            }
        }

        /// <summary>
        /// Converts the object to a dictionary entry
        /// </summary>
        /// <param name="hashtable"></param>
        protected override void ToHashtable(Hashtable hashtable)
        {
            const String METHOD = "::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TraceMasks.METHOD_ENTERING,
                                  className + METHOD);

            // Uses the same keys as the XML, with the endpoint stored as its own nested hashtable
            // under its type name.
            if (EndPoint != null)
            {
                hashtable.Add(EndPoint.GetType().Name, EndPoint.ToHashtable());
            }
            hashtable.Add(XML_RepeatCount, RepeatCount);
            hashtable.Add(XML_PrecursorSound, this.PrecursorSound);
            hashtable.Add(XML_RepeatPrecursorSound, RepeatPrecursorSound);
            base.ToHashtable(hashtable);
        }

        /// <summary>
        /// Populate the object using the JSON values
        /// </summary>
        /// <param name="entry"></param>
        protected override void FromHashtable(DictionaryEntry entry)
        {
            const String METHOD = "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TraceMasks.METHOD_ENTERING,
                                  className + METHOD);

            string jsonEntryKey = (string)entry.Key;
            switch (jsonEntryKey)
            {
                case XML_RepeatCount:
                    // Numbers arrive as double, so the value is unboxed as double first and then
                    // truncated toward zero, so 2.9 becomes 2. A value boxed as any other type
                    // throws InvalidCastException.
                    RepeatCount = (Int32)(double)entry.Value;
                    break;
                case XML_PrecursorSound:
                    this.PrecursorSound = (string)entry.Value;
                    break;
                case XML_RepeatPrecursorSound:
                    RepeatPrecursorSound = (Boolean)entry.Value;
                    break;
                default:
                    if (jsonEntryKey == typeof(NetworkDeviceEndPoint).Name)
                    {
                        EndPoint = new NetworkDeviceEndPoint();
                        EndPoint.FromHashtable((Hashtable)entry.Value);
                    }
                    else if (jsonEntryKey == typeof(MulticastEndPoint).Name)
                    {
                        // The endpoint is filled before it is assigned, so the setter's Equals
                        // check compares the complete endpoint.
                        MulticastEndPoint end = new MulticastEndPoint();
                        end.FromHashtable((Hashtable)entry.Value);
                        EndPoint = end;
                    }
                    else
                    {
                        base.FromHashtable(entry);
                    }
                    break;
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Gets the data at the URI
        /// </summary>
        /// <param name="uri">location of the data</param>
        /// <returns>data</returns>
        private Byte[] getByteArrayFromUri(Uri uri)
        {
            const String METHOD = "::getByteArrayFromUri";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TraceMasks.METHOD_ENTERING,
                                  className + METHOD);

            // The response is copied in 256-byte reads until Read returns 0, which marks the end
            // of the stream.
            Int32 CHUNK_SIZE = 256;

            Debugging.TRACE_EVENT(TraceEventType.Start, (Int32)TraceMasks.RESPONSE_SENT,
                ": WebRequest.GetResponse: " + uri);
            // Errors from the request, such as a failed HTTP status raising WebException,
            // propagate to the catch in Execute.
            WebRequest webRequest = WebRequest.Create(uri);
            using (Stream webStream = webRequest.GetResponse().GetResponseStream())
            {
                Byte[] readBuffer = new Byte[CHUNK_SIZE];
                using (MemoryStream memory = new MemoryStream())
                {
                    Int32 read = webStream.Read(readBuffer, 0, CHUNK_SIZE);
                    while (read > 0)
                    {
                        memory.Write(readBuffer, 0, read);
                        read = webStream.Read(readBuffer, 0, CHUNK_SIZE);
                    }
                    memory.Position = 0;
                    return memory.ToArray();
                }
            }
        }
        #endregion
    }
}
