/*
 * Describes one automation step that either stops audio playback or starts it on a network end
 * point. It moves between three forms: a readable sentence (ToString and Parse), XML (WriteXml and
 * ParseXml) and a hashtable (ToHashtable and FromHashtable). Each property setter raises a change
 * notification only when the value actually changes. Parse needs a routing scheme manager whose
 * multicaster resolves the end point text. Execute needs a group manager: it first picks the
 * routing scheme, then stops, plays a remote preset, streams the audio input device for a negative
 * preset, or streams a stored audio file. Preset numbers are held from 0 but written and read from
 * 1.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;
using System.Diagnostics;

using AudioStreamerLibrary;
using AudioStreamerLibrary.AudioIo;

using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Automation;
using ObneVex.Devices;
using AudioStreamerLibrary.Devices;
using CommonLibrary.Devices;

namespace ObneVex.Automation
{
    /// <summary>
    /// The root element name matches className, which every constructor also assigns to
    /// ReadXmlEndElementName.
    /// </summary>
    [XmlRoot("AudioPlaybackAction")]
    [ComVisible(false)]
    public class AudioPlaybackAction : Action
    {
        #region private member
        /// <summary>
        /// Used as the prefix of every trace message and as the value given to
        /// ReadXmlEndElementName.
        /// </summary>
        private const string className = "AudioPlaybackAction";

        /// <summary>
        /// These element names are shared by WriteXml, ParseXml, ToHashtable and FromHashtable.
        /// Renaming one changes both stored formats, and data stored under the old name would no
        /// longer be matched.
        /// </summary>
        private const string XML_EndPoint = "EndPoint";
        private const string XML_AudioPresetNumber = "Number";
        private const string XML_AudioPlaybackType = "Type";
        private const string XML_AudioPlaybackState = "State";
        private const string XML_RemoteAudioPlayback = "Remote";
        private const string XML_Repeat = "Repeat";

        /// <summary>
        /// Stays null only if a caller passes null. The constructors otherwise always give a
        /// non-null end point.
        /// </summary>
        private NetworkDeviceEndPoint endPoint = null;
        /// <summary>
        /// Held from 0. The value -1 means the audio input device rather than a stored file, and
        /// ToString prints the value plus one.
        /// </summary>
        private int audioPresetNumber = 0;
        /// <summary>
        /// True for a play action, false for a stop action.
        /// </summary>
        private bool audioPlaybackState = false;
        private AudioPlaybackType audioPlaybackType = AudioPlaybackType.multicast;

        /// <summary>
        /// When true, Execute hands the preset number to PlayRemoteFile instead of streaming it
        /// from the local preset list.
        /// </summary>
        private bool remoteAudioPlayback = false;
        private bool repeat = false;
        #endregion private member

        #region public property
        [XmlElement(XML_EndPoint, IsNullable = false)]
        public NetworkDeviceEndPoint EndPoint
        {
            get
            {
                return endPoint;
            }
            // A notification is raised only when the new value differs by Equals on the current
            // end point. While the field is null, only a non-null value is taken, so assigning
            // null to null raises nothing.
            set
            {
                if (endPoint == null)
                {
                    if (value != null)
                    {
                        endPoint = value;
                        OnPropertyChanged(XML_EndPoint);
                    }
                }
                else if (!endPoint.Equals(value))
                {
                    endPoint = value;
                    OnPropertyChanged(XML_EndPoint);
                }
            }
        }

        [XmlElement(XML_AudioPresetNumber, IsNullable = false)]
        public int AudioPresetNumber
        {
            get
            {
                return audioPresetNumber;
            }
            set
            {
                if (audioPresetNumber != value)
                {
                    audioPresetNumber = value;
                    // The property name is used here rather than the element name Number, because
                    // the two differ. EndPoint and Repeat can pass their XML constants only
                    // because those constants equal the property names.
                    OnPropertyChanged("AudioPresetNumber");
                }
            }
        }

        [XmlElement(XML_AudioPlaybackState, IsNullable = false)]
        public bool AudioPlaybackState
        {
            get
            {
                return audioPlaybackState;
            }
            set
            {
                if (audioPlaybackState != value)
                {
                    audioPlaybackState = value;
                    OnPropertyChanged("AudioPlaybackState");
                }
            }
        }

        [XmlElement(XML_AudioPlaybackType, IsNullable = false)]
        public AudioPlaybackType AudioPlaybackType
        {
            get
            {
                return audioPlaybackType;
            }
            set
            {
                if (audioPlaybackType != value)
                {
                    audioPlaybackType = value;
                    OnPropertyChanged("AudioPlaybackType");
                }
            }
        }

        [XmlElement(XML_RemoteAudioPlayback, IsNullable = false)]
        public bool RemoteAudioPlayback
        {
            get
            {
                return remoteAudioPlayback;
            }
            set
            {
                if (remoteAudioPlayback != value)
                {
                    remoteAudioPlayback = value;
                    OnPropertyChanged("RemoteAudioPlayback");
                }
            }
        }

        [XmlElement(XML_Repeat, IsNullable = false)]
        public bool Repeat
        {
            get
            {
                return repeat;
            }
            set
            {
                if (repeat != value)
                {
                    repeat = value;
                    OnPropertyChanged(XML_Repeat);
                }
            }
        }
        #endregion public property

        #region ctor
        /// <summary>
        /// Builds a stop action: an empty end point, playback off and preset -1. Assigning through
        /// the properties raises change notifications during construction.
        /// </summary>
        public AudioPlaybackAction()
        {
            string operationName = "::AudioPlaybackAction";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + operationName);

            ReadXmlEndElementName = AudioPlaybackAction.className;

            EndPoint = new NetworkDeviceEndPoint();
            AudioPlaybackState = false;
            AudioPresetNumber = -1;
            this.AudioPlaybackType = AudioPlaybackType.multicast;
            RemoteAudioPlayback = false;
            Repeat = false;
        }

        /// <summary>
        /// Builds a play action that streams the audio input device (preset -1) as multicast to the
        /// given end point. It is named after the group for a multicast end point. A null endPoint
        /// leaves EndPoint null, and the name step then throws NullReferenceException.
        /// </summary>
        public AudioPlaybackAction(NetworkDeviceEndPoint endPoint)
        {
            string operationName = "::AudioPlaybackAction";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + operationName);

            ReadXmlEndElementName = AudioPlaybackAction.className;

            EndPoint = endPoint;
            AudioPlaybackState = true;
            AudioPresetNumber = -1;
            this.AudioPlaybackType = AudioPlaybackType.multicast ;
            RemoteAudioPlayback = false;
            Repeat = false;

            // Example: a group named hall whose end point prints as a:1 gives the name "Play audio
            // in hall (a:1)".
            Name = "Play audio in ";
            if (this.EndPoint is MulticastEndPoint)
            {
                Name += (this.EndPoint as MulticastEndPoint).GroupName + " (" + this.EndPoint.ToString() + ")";
            }
            else
            {
                Name += this.EndPoint.ToString();
            }
        }

        /// <summary>
        /// Sets every field straight from the arguments. The name is taken as given rather than
        /// built from the end point.
        /// </summary>
        public AudioPlaybackAction(string name, NetworkDeviceEndPoint endPoint, int presetNumber, bool playbackState, AudioPlaybackType playbackType, bool remoteAudioPlayback = false, bool repeat = false)
        {
            string operationName = "::AudioPlaybackAction";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + operationName);

            ReadXmlEndElementName = AudioPlaybackAction.className;

            EndPoint = endPoint;
            AudioPlaybackState = playbackState;
            AudioPresetNumber = presetNumber;
            this.AudioPlaybackType = playbackType;
            Name = name;

            RemoteAudioPlayback = remoteAudioPlayback;
            Repeat = repeat;
        }
        #endregion ctor

        #region public method
        /// <summary>
        /// Builds the sentence that Parse reads back after lowercasing it. Example: preset 2, group
        /// hall at a:1 and repeat on give "Play stream preset 3 in hall (a:1) repeat".
        /// </summary>
        public override string ToString()
        {
            string operationName = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + operationName);

            if (AudioPlaybackState)
            {
                string strPlayback = "Play ";
                // Remote is checked before the -1 test, so a remote action with preset -1 prints
                // as "remote preset 0".
                if (this.RemoteAudioPlayback)
                {
                    strPlayback += "remote preset ";
                    strPlayback += (this.AudioPresetNumber + 1).ToString() + " in ";
                }
                else if (this.AudioPresetNumber == -1)
                {
                    strPlayback += "stream audio input device in ";
                }
                else
                {
                    strPlayback += "stream preset ";
                    strPlayback += (this.AudioPresetNumber + 1).ToString() + " in ";
                }

                if (this.EndPoint is MulticastEndPoint)
                {
                    strPlayback += (this.EndPoint as MulticastEndPoint).GroupName + " (" + this.EndPoint.ToString() + ")";
                }
                else
                {
                    strPlayback += this.EndPoint.ToString();
                }

                if (Repeat)
                {
                    strPlayback += " repeat";
                }

                return strPlayback;
            }

            // Every stop action prints this same text, whatever its end point or playback type.
            return "Terminate audio playback";
        }

        /// <summary>
        /// Reads the readable text form back into this action. The text is lowercased first, so
        /// keyword and endpoint matching ignore case in the input. Stop phrases reset every field
        /// to the default stop state. Play phrases need a TelvotecRoutingSchemeManager with a
        /// MulticastAudioStreamDevice multicaster, or InvalidOperationException is thrown.
        /// </summary>
        public override void Parse(string action, object o)
        {
            string operationName = "::Parse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + operationName);

            if (String.IsNullOrEmpty(action))
            {
                throw new ArgumentNullException(className + operationName + ": invalid action: " + action);
            }

            // Every later keyword test uses lower-case literals, so those tests depend on this
            // step.
            action = action.ToLower();

            // Both stop phrases give a stop of all playback (no end point), so a stop action
            // round-trips through ToString's "Terminate audio playback".
            if (action == "stop all audio playback" || action == "terminate audio playback")
            {
                EndPoint = new NetworkDeviceEndPoint();
                AudioPlaybackState = false;
                AudioPresetNumber = -1;
                this.AudioPlaybackType = AudioPlaybackType.all;
                RemoteAudioPlayback = false;
                Repeat = false;
            }
            else
            {
                // The three play branches differ in the preset rule and the flags. "play stream"
                // makes the preset optional, "play remote" sets RemoteAudioPlayback, and "play
                // audio" requires a preset and leaves Repeat as it was.
                if (action.StartsWith("play stream"))
                {
                    TelvotecRoutingSchemeManager manager = o as TelvotecRoutingSchemeManager;

                    if (manager == null)
                    {
                        throw new InvalidOperationException(className + operationName);
                    }

                    MulticastAudioStreamDevice multicaster = manager.Multicaster as MulticastAudioStreamDevice;

                    if (multicaster == null)
                    {
                        throw new InvalidOperationException(className + operationName);
                    }

                    // index stays -1 when no preset is named, and Execute reads -1 as the audio
                    // input device.
                    bool playstate = true;
                    int startPos = -1;
                    int index = -1;

                    if (action.Contains("preset"))
                    {
                        // The preset number (from 1, as ToString writes it) is the text after "preset "
                        // up to the next space: "play stream preset 3 in hall (x)" gives index 2. If no
                        // space follows the number, IndexOf returns -1, the length is negative and
                        // Substring throws.
                        startPos = action.IndexOf("preset ") + "preset ".Length;
                        string str = action.Substring(startPos, action.IndexOf(' ', startPos) - startPos);
                        index = Int32.Parse(str) - 1;
                    }
                    // The endpoint text is taken between the first '(' and the next ')'. For "play
                    // stream preset 3 in hall (a:1)" it is "a:1". Any earlier '(' in the group
                    // name would be picked up instead. An end point that is no multicast group
                    // has no parentheses and is the word after "in ".
                    string endPoint = getEndPoint(action);

                    // Repeat is set whenever the word appears anywhere in the text, including
                    // inside a group name.
                    bool repeat = action.Contains("repeat");

                    // The multicaster's own remote endpoint is matched first, and a fresh
                    // MulticastEndPoint is built from the multicaster's name, address and port.
                    // Its own end point reaches every unit, so the playback is a broadcast.
                    if (endPoint == multicaster.RemoteEndPoint.ToString())
                    {
                        EndPoint = new MulticastEndPoint(true, multicaster.DeviceName, multicaster.RemoteIpAddress, multicaster.RemotePort);
                        this.AudioPlaybackType = AudioPlaybackType.broadcast;
                    
                        AudioPresetNumber = index;
                        AudioPlaybackState = playstate;
                        RemoteAudioPlayback = false;
                        Repeat = repeat;
                    }
                    else
                    {
                        // If no listed end point matches, every field keeps its earlier value and
                        // only Name is rebuilt below.
                        foreach (NetworkDeviceEndPoint nudep in multicaster.MulticastEndPoints)
                        {
                            if (nudep.ToString() == endPoint)
                            {
                                EndPoint = nudep;

                                AudioPresetNumber = index;
                                AudioPlaybackState = playstate;
                                this.AudioPlaybackType = AudioPlaybackType.multicast;
                                RemoteAudioPlayback = false;
                                Repeat = repeat;

                                break;
                            }
                        }
                    }
                }
                else if (action.StartsWith("play remote"))
                {
                    TelvotecRoutingSchemeManager manager = o as TelvotecRoutingSchemeManager;

                    if (manager == null)
                    {
                        throw new InvalidOperationException(className + operationName);
                    }

                    MulticastAudioStreamDevice multicaster = manager.Multicaster as MulticastAudioStreamDevice;

                    if (multicaster == null)
                    {
                        throw new InvalidOperationException(className + operationName);
                    }

                    bool playstate = true;
                    // Here the preset is required. The number is read the same way as in the "play
                    // stream" branch, from 1 and stored from 0.
                    int startPos = action.IndexOf("preset ") + "preset ".Length;
                    string str = action.Substring(startPos, action.IndexOf(' ', startPos) - startPos);
                    int index = Int32.Parse(str) - 1;
                    string endPoint = getEndPoint(action);

                    bool repeat = action.Contains("repeat");

                    if (endPoint == multicaster.RemoteEndPoint.ToString())
                    {
                        EndPoint = new MulticastEndPoint(true, multicaster.DeviceName, multicaster.RemoteIpAddress, multicaster.RemotePort);
                        this.AudioPlaybackType = AudioPlaybackType.broadcast;

                        AudioPresetNumber = index;
                        AudioPlaybackState = playstate;
                        RemoteAudioPlayback = true;
                        Repeat = repeat;
                    }
                    else
                    {
                        foreach (NetworkDeviceEndPoint nudep in multicaster.MulticastEndPoints)
                        {
                            if (nudep.ToString() == endPoint)
                            {
                                EndPoint = nudep;

                                AudioPresetNumber = index;
                                AudioPlaybackState = playstate;
                                this.AudioPlaybackType = AudioPlaybackType.multicast;
                                RemoteAudioPlayback = true;
                                Repeat = repeat;

                                break;
                            }
                        }
                    }
                }
                else if (action.StartsWith("play audio"))
                {
                    TelvotecRoutingSchemeManager manager = o as TelvotecRoutingSchemeManager;

                    if (manager == null)
                    {
                        throw new InvalidOperationException(className + operationName);
                    }

                    MulticastAudioStreamDevice multicaster = manager.Multicaster as MulticastAudioStreamDevice;

                    if (multicaster == null)
                    {
                        throw new InvalidOperationException(className + operationName);
                    }

                    bool playstate = true;
                    int startPos = action.IndexOf("preset ") + "preset ".Length;
                    string str = action.Substring(startPos, action.IndexOf(' ', startPos) - startPos);
                    int index = Int32.Parse(str) - 1;
                    string endPoint = getEndPoint(action);

                    if (endPoint == multicaster.RemoteEndPoint.ToString())
                    {
                        EndPoint = new MulticastEndPoint(true, multicaster.DeviceName, multicaster.RemoteIpAddress, multicaster.RemotePort);
                        this.AudioPlaybackType = AudioPlaybackType.broadcast;

                        AudioPresetNumber = index;
                        AudioPlaybackState = playstate;
                        RemoteAudioPlayback = false;
                    }
                    else
                    {
                        foreach (NetworkDeviceEndPoint nudep in multicaster.MulticastEndPoints)
                        {
                            if (nudep.ToString() == endPoint)
                            {
                                EndPoint = nudep;

                                AudioPresetNumber = index;
                                AudioPlaybackState = playstate;
                                this.AudioPlaybackType = AudioPlaybackType.multicast;
                                RemoteAudioPlayback = false;

                                break;
                            }
                        }
                    }
                }
                else
                {
                    // Text that is neither a stop phrase nor starts with one of the three play
                    // phrases is rejected here.
                    throw new ArgumentNullException(className + operationName + ": invalid action: " + action);
                }

                // Name is rebuilt from whichever end point is now set, in the same form the
                // single-end-point constructor uses.
                Name = "Play audio in ";

                if (this.EndPoint is MulticastEndPoint)
                {
                    Name += (this.EndPoint as MulticastEndPoint).GroupName + " (" + this.EndPoint.ToString() + ")";
                }
                else
                {
                    Name += this.EndPoint.ToString();
                }
            }
        }

        /// <summary>
        /// Copies each field through the setters onto a fresh instance. The end point object is
        /// shared by reference, so a change made to it shows in both actions.
        /// </summary>
        public override IAction Clone()
        {
            string operationName = "::Clone";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + operationName);

            AudioPlaybackAction action = new AudioPlaybackAction();

            action.Name = Name;
            action.EndPoint = EndPoint;
            action.AudioPlaybackState = AudioPlaybackState;
            action.AudioPresetNumber = this.AudioPresetNumber;
            action.AudioPlaybackType = this.AudioPlaybackType;

            action.RemoteAudioPlayback = this.RemoteAudioPlayback;
            action.Repeat = this.Repeat;

            return action;
        }
        
        /// <summary>
        /// Selects the routing scheme on the TelvotecGroupManager sender first and only then stops
        /// or plays. This order ensures the stop or play applies to the broadcast, multicast group
        /// or single device chosen here. Returns false with LastFailure set on handled errors.
        /// </summary>
        public override bool Execute(object sender, object o)
        {
            string operationName = "::Execute";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + operationName);

            // o is only tested for null in this method.
            if (o == null)
            {
                this.LastFailure = "o == null";

                return false;
            }

            TelvotecGroupManager device = sender as TelvotecGroupManager;

            if (device == null)
            {
                this.LastFailure = "sender != TelvotecGroupManager";

                return false;
            }

            // A stop-all action and a broadcast both select the broadcast scheme.
            if (this.AudioPlaybackType == AudioPlaybackType.all || this.AudioPlaybackType == AudioPlaybackType.broadcast)
            {
                device.RoutingScheme = RoutingSchemeType.Broadcast;
            }
            else if (this.AudioPlaybackType == AudioPlaybackType.multicast)
            {
                MulticastAudioStreamDevice multicaster = device.Multicaster as MulticastAudioStreamDevice;

                if (multicaster == null)
                {
                    this.LastFailure = "multicaster == null";

                    return false;
                }

                bool catched = false;

                // Every group end point is visited. Groups whose address matches this action's end
                // point are enabled and all others are disabled, so the enabled set is exactly the
                // matching groups. The foreach cast throws InvalidCastException for an element
                // that is not a MulticastEndPoint.
                foreach (MulticastEndPoint endPoint in multicaster.MulticastEndPoints)
                {
                    if (endPoint.AddressString != this.EndPoint.AddressString)
                    {
                        multicaster.SetEndPointEnableState(endPoint, false);

                        continue;
                    }

                    multicaster.SetEndPointEnableState(endPoint, true);
                    catched = true;
                }

                // With no match, the routing scheme is left unchanged and nothing plays. By this
                // point every group has already been disabled.
                if (!catched)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + operationName + ": failed because multicast endpoint not found: " + this.ToString());

                    this.LastFailure = "multicast endpoint not found";

                    return false;
                }

                device.RoutingScheme = RoutingSchemeType.Multicast;
            }
            else
            {
                // For unicast, the first device in DeviceList whose RemoteIpAddress equals this
                // endpoint's address is selected. Entries that are not ITelvotecMnsDevice are
                // skipped.
                int index = -1;

                for (int i = 0; i < device.DeviceCount; ++i)
                {
                    var lead = device.DeviceList[i] as ITelvotecMnsDevice;

                    if (lead == null)
                    {
                        continue;
                    }

                    if (lead.RemoteIpAddress == this.EndPoint.AddressString)
                    {
                        index = i;
                        break;
                    }
                }

                if (index < 0)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + operationName + ": failed because device endpoint not found: " + this.ToString());

                    this.LastFailure = "device endpoint not found";

                    return false;
                }

                // The device index is selected before the scheme is switched to unicast.
                device.SelectedDeviceIndex = index;
                device.RoutingScheme = RoutingSchemeType.Unicast;
            }

            // Stop is reached only after the routing scheme is set, and it always reports success.
            if (this.AudioPlaybackState == false)
            {
                device.Stop(null);

                this.LastFailure = String.Empty;

                return true;
            }

            // Remote playback is tested before the preset number, so a remote action never streams
            // the input device.
            if (this.RemoteAudioPlayback)
            {
                try
                {
                    device.PlayRemoteFile(this.AudioPresetNumber, false, 0, true, this.Repeat);
                }
                catch (ArgumentOutOfRangeException aoore)
                {
                    this.LastFailure = "Play remote file failed: " + aoore.Message;

                    throw aoore;
                }
                catch (Exception e)
                {
                    this.LastFailure = "Play remote file failed: " + e.Message;

                    return false;
                }

                return true;
            }

            // A negative preset number means the audio input device. The constructors set -1 this
            // way, and so does Parse when no preset is named.
            if (this.AudioPresetNumber < 0)
            {
                try
                {
                    device.PlayMicrophone();
                }
                catch (Exception e)
                {
                    this.LastFailure = "Play audio input device stream failed: " + e.Message;

                    return false;
                }

                return true;
            }

            StringCollection presets = AudioStreamerLibrary.DataManager.Instance.SettingAudioFiles;

            // AudioPresetNumber is at least 0 here, so the Count test also covers an empty list.
            // Example: with 3 entries, preset 2 plays the third entry and preset 3 fails here.
            if (presets == null || presets.Count <= 0 || presets.Count <= this.AudioPresetNumber)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + operationName + ": presets == null || presets.Count <= index");
                this.LastFailure = "Play audio file stream failed: file index out of range: " + this.AudioPresetNumber.ToString();
                return false;
            }

            try
            {
                device.Play(presets[this.AudioPresetNumber], false, 0, true, this.Repeat);
            }
            catch (Exception e)
            {
                this.LastFailure = "Play audio file stream failed: " + e.Message;

                return false;
            }

            return true;
        }

        /// <summary>
        /// The end point is written under an element named after its runtime type, such as
        /// MulticastEndPoint, which is how ParseXml chooses what to create. The playback type is
        /// written as its integer value and the flags as True or False. These are the forms
        /// Int32.Parse and Boolean.Parse read back. Base fields are written last.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            string operationName = "::WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + operationName);

            if (EndPoint != null)
            {
                writer.WriteStartElement(EndPoint.GetType().Name);
                EndPoint.WriteXml(writer);
                writer.WriteEndElement();
            }

            WriteString(writer, XML_AudioPresetNumber, AudioPresetNumber.ToString ());
            WriteString(writer, XML_AudioPlaybackType, ((int)this.AudioPlaybackType).ToString());
            WriteString(writer, XML_AudioPlaybackState, AudioPlaybackState.ToString());
            WriteString(writer, XML_RemoteAudioPlayback, RemoteAudioPlayback.ToString());
            WriteString(writer, XML_Repeat, Repeat.ToString());

            base.WriteXml(writer);
        }

        /// <summary>
        /// Called once per element. Each known name sets one property and returns, and unknown
        /// names fall through to the base class. A malformed value makes Int32.Parse or
        /// Boolean.Parse throw FormatException.
        /// </summary>
        protected override void ParseXml(XmlReader reader)
        {
            string operationName = "::ParseXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + operationName);

            string responseValue = String.Empty;

            switch (reader.Name)
            {
                case XML_AudioPresetNumber:
                    responseValue = GetXmlText(reader);
                    this.AudioPresetNumber = Int32.Parse(responseValue);
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + operationName + ": " + reader.Name + ": " + responseValue);
                    return;

                case XML_AudioPlaybackType:
                    responseValue = GetXmlText(reader);
                    this.AudioPlaybackType = (AudioPlaybackType)(Int32.Parse(responseValue));
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + operationName + ": " + reader.Name + ": " + responseValue);
                    return;

                case XML_AudioPlaybackState:
                    responseValue = GetXmlText(reader);
                    this.AudioPlaybackState = Boolean.Parse(responseValue);
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + operationName + ": " + reader.Name + ": " + responseValue);
                    return;

                case XML_RemoteAudioPlayback:
                    responseValue = GetXmlText(reader);
                    this.RemoteAudioPlayback = Boolean.Parse(responseValue);
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + operationName + ": " + reader.Name + ": " + responseValue);
                    return;

                case XML_Repeat:
                    responseValue = GetXmlText(reader);
                    this.Repeat = Boolean.Parse(responseValue);
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + operationName + ": " + reader.Name + ": " + responseValue);
                    return;

                default:
                    // Case labels need constants, so the end point type names are tested with if
                    // statements: the plain end point here, and the multicast one after the
                    // switch.
                    if (reader.Name == typeof(NetworkDeviceEndPoint).Name)
                    {
                        this.EndPoint = new NetworkDeviceEndPoint();
                        this.EndPoint.ReadXml(reader);
                        return;
                    }

                    break;
            }

            if (reader.Name == typeof(MulticastEndPoint).Name)
            {
                this.EndPoint = new MulticastEndPoint();
                this.EndPoint.ReadXml(reader);
                return;
            }

            // An end point element with any other type name is not recognized above and goes to
            // the base class with the rest.
            base.ParseXml(reader);
        }

        /// <summary>
        /// Uses the same keys as the XML elements. The end point is keyed by its runtime type name
        /// and stored as its own nested hashtable. Hashtable.Add throws ArgumentException if a key
        /// is already present.
        /// </summary>
        protected override void ToHashtable(Hashtable hashtable)
        {
            string operationName = "::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + operationName);

            if (EndPoint != null)
            {
                hashtable.Add(EndPoint.GetType().Name, EndPoint.ToHashtable());
            }
            hashtable.Add(XML_AudioPresetNumber, AudioPresetNumber);
            hashtable.Add(XML_AudioPlaybackType, (int)AudioPlaybackType);
            hashtable.Add(XML_AudioPlaybackState, AudioPlaybackState);
            hashtable.Add(XML_RemoteAudioPlayback, RemoteAudioPlayback);
            hashtable.Add(XML_Repeat, Repeat);

            base.ToHashtable(hashtable);
        }

        /// <summary>
        /// Handles one entry per call. Numbers are expected boxed as double and are truncated to
        /// int, so 2.0 gives preset 2. A number boxed as another type makes the unboxing cast throw
        /// InvalidCastException.
        /// </summary>
        protected override void FromHashtable(DictionaryEntry entry)
        {
            string operationName = "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + operationName);

            string key = (string)entry.Key;

            switch (key)
            {
                case XML_AudioPresetNumber:
                    this.AudioPresetNumber = (Int32)(double)entry.Value;
                    return;

                case XML_AudioPlaybackType:
                    this.AudioPlaybackType = (AudioPlaybackType)((Int32)(double)entry.Value);
                    return;

                case XML_AudioPlaybackState:
                    this.AudioPlaybackState = (bool)entry.Value;
                    return;

                // ActionType is a second play or stop flag: 0 means play, 1 means stop, and any
                // other value leaves AudioPlaybackState unchanged.
                case "ActionType":
                    if ((double)entry.Value == 0)
                    {
                        this.AudioPlaybackState = true;
                    }
                    else if ((double)entry.Value == 1)
                    {
                        this.AudioPlaybackState = false;
                    }

                    return;

                case XML_RemoteAudioPlayback:
                    this.RemoteAudioPlayback = (bool)entry.Value;
                    return;

                case XML_Repeat:
                    this.Repeat = (bool)entry.Value;
                    return;

                default:
                    if (key == typeof(NetworkDeviceEndPoint).Name)
                    {
                        this.EndPoint = new NetworkDeviceEndPoint();
                        this.EndPoint.FromHashtable((Hashtable)entry.Value);
                        return;
                    }
                    break;
            }

            // The multicast end point is filled before it is assigned, so the setter's change
            // check sees the complete value. The plain end point above is assigned empty and
            // filled afterwards.
            if (key == typeof(MulticastEndPoint).Name)
            {
                var endpoint = new MulticastEndPoint();
                endpoint.FromHashtable((Hashtable)entry.Value);
                this.EndPoint = endpoint;
                return;
            }

            base.FromHashtable(entry);
        }
        #endregion public method

        #region private method
        /// <summary>
        /// Builds a preset by calling ParseJson on the string at index in SettingAudioPresets.
        /// Example: with 2 stored presets, index 1 gives the second, while index 2 or any negative
        /// index gives null.
        /// </summary>
        private AudioPresetType getAudioPreset(int index)
        {
            string operationName = "::getAudioPreset";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + operationName);

            if (index < 0)
            {
                return null;
            }

            StringCollection presets = AudioStreamerLibrary.DataManager.Instance.SettingAudioPresets;

            if (presets == null || presets.Count <= 0 || presets.Count <= index)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + operationName + ": presets == null || presets.Count <= index");
                return null;
            }

            AudioPresetType preset = new AudioPresetType();

            preset.ParseJson(presets[index]);

            return preset;
        }

        /// <summary>
        /// The end point text of an action: between the first '(' and the next ')' for a
        /// multicast group, else the word after "in ".
        /// </summary>
        private static string getEndPoint(string action)
        {
            string operationName = "::getEndPoint";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + operationName);

            // Example: for "play remote preset 1 in lobby" no '(' is found, so startPos is 0 and
            // the word after " in " gives "lobby". A '(' with no later ')' makes the length
            // negative, and Substring throws ArgumentOutOfRangeException.
            int startPos = action.IndexOf('(') + 1;
            return (startPos > 0)
                ? action.Substring(startPos, action.IndexOf(')', startPos) - startPos)
                : action.Substring(action.IndexOf(" in ") + " in ".Length).Split(' ')[0];
        }
        #endregion private method
    }
}
