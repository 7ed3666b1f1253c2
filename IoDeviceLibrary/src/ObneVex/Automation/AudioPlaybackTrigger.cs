/*
 * Decides, from device property-change notifications, whether audio playback has started or
 * stopped so that an automation trigger can fire. Execute picks one of three paths by
 * PropertyName: stream-state changes on an IAudioStreamerDevice, an AudioActive flag from the
 * routing or mass-notification types, or the Status of a BarixStreamingDevice whose controller has
 * the custom firmware interface. On each path, the first notification while disarmed only arms the
 * trigger and returns false. The lastAudioState field is set by Arm and updated by Execute, and it
 * is the only state kept between calls. Parameters persist through the XML and Hashtable
 * overrides, and keys this class does not know go to the base Trigger.
 */
using CommonLibrary;
using CommonLibrary.Automation;
using CommonLibrary.Devices;
using AudioStreamerLibrary.AudioIo;
using AudioStreamerLibrary.Devices;
using ObneVex.Devices;
using MassNotificationLibrary.Devices;
using AudioStreamerLibrary.Protocol.Barix.Custom;
using System;
using System.Collections;
using System.Diagnostics;
using System.Xml;
using System.Xml.Serialization;

namespace ObneVex.Automation
{
    /// <summary>
    /// The XmlRoot name is the same string each constructor assigns to ReadXmlEndElementName, and
    /// ComVisible(false) keeps the class out of COM.
    /// </summary>
    [XmlRoot("AudioPlaybackTrigger"), System.Runtime.InteropServices.ComVisible(false)]
    public class AudioPlaybackTrigger : Trigger
    {
        private const string className = "AudioPlaybackTrigger";

        /// <summary>
        /// These element names are shared by WriteXml, ParseXml, ToHashtable and FromHashtable, so
        /// renaming one changes the stored format in all four; InputTrigger uses the same four
        /// names for its own fields.
        /// </summary>
        private const string XML_DeviceGuid = "Guid";
        private const string XML_AudioPresetNumber = "Number";
        private const string XML_AudioPlaybackType = "Type";
        private const string XML_AudioPlaybackState = "State";

        /// <summary>
        /// Holds the stream state seen at the last Arm or at the last change accepted in Execute;
        /// the stream-state path only fires when the current state differs from it. It starts as
        /// Stopped and is never copied by Clone.
        /// </summary>
        private AudioStateType lastAudioState;

        #region parameters

        private Guid deviceGuid;
        [XmlElement(XML_DeviceGuid, IsNullable = false)]
        public Guid DeviceGuid
        {
            get { return deviceGuid; }
            set
            {
                // OnPropertyChanged is raised only on a real change, so assigning the current
                // value, as the constructors may do, raises nothing; the other three parameters
                // follow the same pattern.
                if (deviceGuid != value)
                {
                    deviceGuid = value;
                    OnPropertyChanged(nameof(DeviceGuid));
                }
            }
        }

        /// <summary>
        /// The parameterless constructors leave this at -1; it is persisted and cloned with the
        /// other parameters.
        /// </summary>
        private Int32 audioPresetNumber;
        [XmlElement(XML_AudioPresetNumber, IsNullable = false)]
        public Int32 AudioPresetNumber
        {
            get { return audioPresetNumber; }
            set
            {
                if (audioPresetNumber != value)
                {
                    audioPresetNumber = value;
                    OnPropertyChanged(nameof(AudioPresetNumber));
                }
            }
        }

        /// <summary>
        /// Sets the direction to fire on: true fires when playback starts and false when it stops,
        /// shown by ToString and read by Parse as "initiated" and "terminated".
        /// </summary>
        private bool audioPlaybackState;
        [XmlElement(XML_AudioPlaybackState, IsNullable = false)]
        public bool AudioPlaybackState
        {
            get { return audioPlaybackState; }
            set
            {
                if (audioPlaybackState != value)
                {
                    audioPlaybackState = value;
                    OnPropertyChanged(nameof(AudioPlaybackState));
                }
            }
        }

        /// <summary>
        /// Stored as its integer value in both XML and the Hashtable; the parameterless
        /// constructors set it to all.
        /// </summary>
        private AudioPlaybackType audioPlaybackType;
        [XmlElement(XML_AudioPlaybackType, IsNullable = false)]
        public AudioPlaybackType AudioPlaybackType
        {
            get { return audioPlaybackType; }
            set
            {
                if (audioPlaybackType != value)
                {
                    audioPlaybackType = value;
                    OnPropertyChanged(nameof(AudioPlaybackType));
                }
            }
        }
        #endregion

        /// <summary>
        /// Gives the defaults for deserialization: disarmed, last state Stopped, preset -1, type
        /// all and firing on stop. ParseXml or FromHashtable then overwrite the parameters.
        /// </summary>
        public AudioPlaybackTrigger()
            : base()
        {
            String methodName = "::AudioPlaybackTrigger";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int)TraceEventType.Verbose,
                                  className + methodName);

            ReadXmlEndElementName = "AudioPlaybackTrigger";
            Armed = false;
            lastAudioState = AudioStateType.Stopped;
            DeviceGuid = new Guid();
            AudioPresetNumber = -1;
            AudioPlaybackType = AudioPlaybackType.all;
            AudioPlaybackState = false;
        }

        /// <summary>
        /// Uses the same defaults as the parameterless constructor, except that the firing
        /// direction comes from the argument.
        /// </summary>
        public AudioPlaybackTrigger(bool audioPlaybackState)
            : base()
        {
            String methodName = "::AudioPlaybackTrigger";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int)TraceEventType.Verbose,
                                  className + methodName);

            ReadXmlEndElementName = "AudioPlaybackTrigger";
            Armed = false;
            lastAudioState = AudioStateType.Stopped;
            DeviceGuid = new Guid();
            AudioPresetNumber = -1;

            AudioPlaybackState = audioPlaybackState;
            AudioPlaybackType = AudioPlaybackType.all;
        }

        /// <summary>
        /// Clone uses this constructor, so every new instance and every copy starts disarmed with
        /// lastAudioState Stopped, and re-arms on its first notification.
        /// </summary>
        public AudioPlaybackTrigger(String name,
                                    Guid deviceGuid,
                                    int audioPlaybackNumber,
                                    bool audioPlaybackState,
                                    AudioPlaybackType audioPlaybackType) : base()
        {
            String methodName = "::AudioPlaybackTrigger";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int)TraceEventType.Verbose,
                                  className + methodName);

            ReadXmlEndElementName = className;
            Armed = false;
            lastAudioState = AudioStateType.Stopped;
            DeviceGuid = deviceGuid;
            AudioPresetNumber = audioPlaybackNumber;
            AudioPlaybackState = audioPlaybackState;
            AudioPlaybackType = audioPlaybackType;
            Name = name;
        }

        #region ITrigger Members

        /// <summary>
        /// Records the current stream state so that the next Execute compares against a fresh
        /// value. An object that is not an IAudioStreamerDevice, including null, only sets Armed
        /// and leaves lastAudioState alone.
        /// </summary>
        public override void Arm(object o)
        {
            String methodName = "::Arm";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int)TraceEventType.Verbose,
                                  className + methodName);

            if (o is IAudioStreamerDevice)
            {
                IAudioStreamerDevice audioStreamerDevice = o as IAudioStreamerDevice;
                if (audioStreamerDevice == null)
                {
                    return;
                }

                lastAudioState = audioStreamerDevice.AudioStreamProperties.State;
                Debugging.TRACE_EVENT(TraceEventType.Information,
                                      (int)TraceEventType.Information,
                                      className + methodName +
                                      ": intialize lastAudioState: " +
                                      lastAudioState.ToString());
            }

            // Armed is set even when o is not an audio streamer; the AudioActive and Status paths
            // rely on this to arm with their own sender types.
            Armed = true;
        }

        /// <summary>
        /// Leaves lastAudioState unchanged; the next Arm with an audio streamer replaces it.
        /// </summary>
        public override void Disarm()
        {
            String methodName = "::Disarm";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int)TraceEventType.Verbose,
                                  className + methodName);

            Armed = false;
        }

        /// <summary>
        /// Produces text that Parse reads back: lowercased, "Audio playback initiated" ends in
        /// "initiated" and gives true, and "Audio playback terminated" gives false.
        /// </summary>
        public override string ToString()
        {
            String methodName = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int)TraceEventType.Verbose,
                                  className + methodName);

            if (AudioPlaybackState == false)
                return "Audio playback terminated";

            return "Audio playback initiated";
        }

        /// <summary>
        /// Sets only AudioPlaybackState and ignores o, the device and the other parameters. Null or
        /// empty text, or text that does not start with "audio playback" once lowercased, throws
        /// ArgumentNullException.
        /// </summary>
        public override void Parse(string trigger,
                                   object o = null)
        {
            String methodName = "::Parse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int)TraceEventType.Verbose,
                                  className + methodName);

            if (string.IsNullOrEmpty(trigger))
                throw new ArgumentNullException(className + methodName +
                                                ": invalid trigger: " +
                                                trigger);

            trigger = trigger.ToLower();

            if (!trigger.StartsWith("audio playback"))
                throw new ArgumentNullException(className + methodName +
                                                ": invalid trigger: " +
                                                trigger);

            // Only the ending counts: "audio playback initiated" gives true, while "audio playback
            // terminated", a bare "audio playback" or any other ending gives false.
            if (trigger.EndsWith("initiated"))
                AudioPlaybackState = true;
            else
                AudioPlaybackState = false;
        }

        /// <summary>
        /// Copies Name and the four parameters through the full constructor; Armed and
        /// lastAudioState are not carried over, so the copy starts disarmed.
        /// </summary>
        public override ITrigger Clone()
        {
            String methodName = "::Clone";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int)TraceEventType.Verbose,
                                  className + methodName);

            ITrigger audioPlaybackTrigger =
                new AudioPlaybackTrigger(base.Name,
                                         this.DeviceGuid,
                                         this.AudioPresetNumber,
                                         this.AudioPlaybackState,
                                         this.AudioPlaybackType);

            return audioPlaybackTrigger;
        }

        /// <summary>
        /// Returns true when the notification shows playback reaching the configured direction;
        /// otherwise it returns false and puts the reason in LastFailure, or clears it for
        /// rejections that are not to be recorded. The three PropertyName blocks are separate ifs,
        /// so a name that matches none of them skips them all and reaches the final return true.
        /// </summary>
        public override bool Execute(Object sender,
                                     Object o)
        {
            String methodName = "::Execute";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int)TraceEventType.Verbose,
                                  className + methodName);

            // A null argument or any type other than DevicePropertyChangedEventArgs is rejected
            // before the property name is read.
            DevicePropertyChangedEventArgs devicePropertyChangedEventArgs =
                     o as DevicePropertyChangedEventArgs;
            if (devicePropertyChangedEventArgs == null)
            {
                LastFailure = "e == null";
                return false;
            }

            // Stream-state path: the sender must be an IAudioStreamerDevice, and the trigger fires
            // only on a change of its stream state in the configured direction.
            if (devicePropertyChangedEventArgs.PropertyName == "AudioStreamState")
            {
                IAudioStreamerDevice audioStreamer = sender as IAudioStreamerDevice;
                if (audioStreamer == null)
                {
                    LastFailure = "audioStreamer == null";
                    return false;
                }

                // The first notification while disarmed only records the stream state through Arm
                // and fails; a later change is needed before anything can fire.
                if (!Armed)
                {
                    Arm(audioStreamer);
                    LastFailure = "Armed == false";
                    return false;
                }

                // An unchanged state is not an edge, so repeated notifications that carry the same
                // state are rejected here.
                if (lastAudioState == audioStreamer.AudioStreamProperties.State)
                {
                    LastFailure = "lastAudioState == audioStreamer.AudioStreamState";
                    return false;
                }

                // The new state is recorded before the direction checks, so a change rejected
                // below still becomes the baseline. With AudioPlaybackState true, a change from
                // Stopped to Paused is recorded and rejected; a later change from Paused to a
                // state other than Stopped, Paused or Playing_Multicast then differs from the
                // baseline and can fire.
                lastAudioState = audioStreamer.AudioStreamProperties.State;

                // These two checks split by direction. With true, entering Stopped is rejected;
                // with false, entering any state other than Stopped is rejected. A stop trigger
                // therefore fires only when the stream enters Stopped.
                if ((audioStreamer.AudioStreamProperties.State == AudioStateType.Stopped) &&
                    (AudioPlaybackState == true))
                {
                    LastFailure = "AudioStreamState == Stopped && this.AudioPlaybackState == true";
                    return false;
                }

                if ((audioStreamer.AudioStreamProperties.State != AudioStateType.Stopped) &&
                    (AudioPlaybackState == false))
                {
                    LastFailure = "AudioStreamState != Stopped && this.AudioPlaybackState == false";
                    return false;
                }

                // These checks are reached only with AudioPlaybackState true, so they stop Paused
                // and Playing_Multicast from counting as playback having started.
                if (audioStreamer.AudioStreamProperties.State == AudioStateType.Paused)
                {
                    LastFailure = "AudioStreamState == Paused";
                    return false;
                }
                if (audioStreamer.AudioStreamProperties.State == AudioStateType.Playing_Multicast)
                {
                    LastFailure = "AudioStreamState == Playing_Multicast";
                    return false;
                }
            }

            // This path has no edge detection: it fires on every AudioActive notification while
            // the reported flag equals AudioPlaybackState, and it does not touch lastAudioState.
            if (devicePropertyChangedEventArgs.PropertyName == "AudioActive")
            {
                bool audioActive = false;

                // The sender type decides where the flag comes from: AudioActive on the routing
                // manager, RemotePlaybackActive on the mass-notification device. Any other sender
                // is rejected before arming.
                if (sender is TelvotecRoutingSchemeManager)
                {
                    TelvotecRoutingSchemeManager telvotecRoutingSchemeManager = sender as TelvotecRoutingSchemeManager;
                    audioActive = telvotecRoutingSchemeManager.AudioActive;
                }
                else if (sender is TelvotecMassNotificationDevice)
                {
                    TelvotecMassNotificationDevice telvotecMassNotificationDevice = sender as TelvotecMassNotificationDevice;
                    audioActive = telvotecMassNotificationDevice.RemotePlaybackActive;
                }
                else
                {
                    LastFailure = "unknown sender";
                    return false;
                }

                // Arm records a stream state only when the sender is an IAudioStreamerDevice;
                // otherwise it just sets Armed, so the next notification can fire.
                if (!Armed)
                {
                    Arm(sender);
                    LastFailure = "Armed == false";
                    return false;
                }

                // A mismatch is a quiet rejection: LastFailure is cleared instead of given a
                // reason.
                if (audioActive != AudioPlaybackState)
                {
                    LastFailure = string.Empty;
                    return false;
                }
            }

            // Uses the same level rule as AudioActive and also has no edge detection:
            // playing_local_file counts as playing, and every other Status value counts as not
            // playing.
            if (devicePropertyChangedEventArgs.PropertyName == "Status")   // custom Barix firmware
            {
                bool playingLocal = false;

                if (!(sender is BarixStreamingDevice))
                {
                    LastFailure = string.Empty;     // do not audit this attempt
                    return false;
                }

                // cast the sender as a BarixStreamingDevice and test if it is custom Telvotec firmware
                BarixStreamingDevice barixStreamingDevice = sender as BarixStreamingDevice;
                // If the sender's AudioController lacks the custom firmware interface, the
                // rejection gets a reason. Senders of other types were already turned away quietly
                // above.
                IBarixControllerCustomTelvotecFirmware barixCustomFirmware = barixStreamingDevice.AudioController as IBarixControllerCustomTelvotecFirmware;

                if (barixCustomFirmware == null)
                {
                    LastFailure = "custom == null";
                    return false;
                }

                // check the playing local file flag
                if (barixCustomFirmware.Status == BarixCustomFirmwareStatus.playing_local_file)
                    playingLocal = true;

                // must be Armed
                if (!Armed)
                {
                    Arm(sender);
                    LastFailure = "Armed == false";
                    return false;
                }

                // must be equal to AudioPlaybackState
                if (playingLocal != AudioPlaybackState)
                {
                    LastFailure = string.Empty;     // do not audit this attempt
                    return false;
                }
            }

            // Reached when the matching path accepted the notification, or when PropertyName
            // matched none of the three names.
            LastFailure = string.Empty;
            return true;
        }

        #endregion

        #region IXmlSerializable Members

        /// <summary>
        /// Writes the four parameters as text elements ahead of the base fields. The enum is
        /// written as its integer and the bool as "True" or "False", which ParseXml reads back.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            String methodName = "::WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int)TraceEventType.Verbose,
                                  className + methodName);

            WriteString(writer, XML_DeviceGuid, DeviceGuid.ToString());
            WriteString(writer, XML_AudioPresetNumber, AudioPresetNumber.ToString());
            WriteString(writer, XML_AudioPlaybackType, ((Int32)AudioPlaybackType).ToString());
            WriteString(writer, XML_AudioPlaybackState, AudioPlaybackState.ToString());

            base.WriteXml(writer);
        }

        /// <summary>
        /// Handles one element per call: a known name fills its parameter and any other name goes
        /// to base.ParseXml. Malformed text makes new Guid, Int32.Parse or bool.Parse throw.
        /// </summary>
        protected override void ParseXml(XmlReader reader)
        {
            String methodName = "::ParseXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int)TraceEventType.Verbose,
                                  className + methodName);

            String text = String.Empty;

            switch (reader.Name)
            {
                case XML_DeviceGuid:
                    text = GetXmlText(reader);
                    this.DeviceGuid = new Guid(text);
                    Debugging.TRACE_EVENT(TraceEventType.Information,
                                          (int)TraceEventType.Verbose,
                                          className + methodName +
                                          ": " + reader.Name +
                                          ": " + text);
                    break;

                case XML_AudioPresetNumber:
                    text = GetXmlText(reader);
                    this.AudioPresetNumber = Int32.Parse(text);
                    Debugging.TRACE_EVENT(TraceEventType.Information,
                                          (int)TraceEventType.Verbose,
                                          className + methodName +
                                          ": " + reader.Name +
                                          ": " + text);
                    break;

                case XML_AudioPlaybackType:
                    text = GetXmlText(reader);
                    // The integer is cast without a range check, so a number with no matching
                    // AudioPlaybackType member is kept as it is.
                    this.AudioPlaybackType = (AudioPlaybackType)Int32.Parse(text);
                    Debugging.TRACE_EVENT(TraceEventType.Information,
                                          (int)TraceEventType.Verbose,
                                          className + methodName +
                                          ": " + reader.Name +
                                          ": " + text);
                    break;

                case XML_AudioPlaybackState:
                    text = GetXmlText(reader);
                    this.AudioPlaybackState = bool.Parse(text);
                    Debugging.TRACE_EVENT(TraceEventType.Information,
                                          (int)TraceEventType.Verbose,
                                          className + methodName +
                                          ": " + reader.Name +
                                          ": " + text);
                    break;

                default:
                    base.ParseXml(reader);
                    break;
            }
        }

        #endregion

        #region ISerializable Members

        /// <summary>
        /// The Guid is stored as its string form, the enum as an int and the bool as a bool, and
        /// the base entries are added after them.
        /// </summary>
        protected override void ToHashtable(Hashtable hashtable)
        {
            String methodName = "::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int)TraceEventType.Verbose,
                                  className + methodName);

            hashtable.Add(XML_DeviceGuid, this.DeviceGuid.ToString());
            hashtable.Add(XML_AudioPresetNumber, this.AudioPresetNumber);
            hashtable.Add(XML_AudioPlaybackType, (int)AudioPlaybackType);
            hashtable.Add(XML_AudioPlaybackState, AudioPlaybackState);

            base.ToHashtable(hashtable);
        }

        /// <summary>
        /// Handles one entry at a time. Numeric values are unboxed as double and then narrowed to
        /// int, so the stored value must be a boxed double; for example 3.0 gives preset 3.
        /// </summary>
        protected override void FromHashtable(DictionaryEntry entry)
        {
            String methodName = "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int)TraceEventType.Verbose,
                                  className + methodName);

            String key = (String)entry.Key;

            // A matched key returns from inside the switch, so only keys the switch does not
            // handle reach base.FromHashtable after it.
            switch (key)
            {
                case XML_DeviceGuid:
                    this.DeviceGuid = new Guid((string)entry.Value);
                    return;

                case XML_AudioPresetNumber:
                    this.AudioPresetNumber = (int)(double)entry.Value;
                    return;

                case XML_AudioPlaybackType:
                    this.AudioPlaybackType = (AudioPlaybackType)(int)(double)entry.Value;
                    return;

                case XML_AudioPlaybackState:
                    this.AudioPlaybackState = (bool)entry.Value;
                    return;

                // TriggerType sets the direction: AudioPlaybackStart gives true and
                // AudioPlaybackStop gives false. Any other value is used up without a change and
                // is not passed to the base.
                case "TriggerType":
                    if ((double)entry.Value == (double)TriggerType.AudioPlaybackStart)
                    {
                        this.AudioPlaybackState = true;
                        return;
                    }

                    if ((double)entry.Value == (double)TriggerType.AudioPlaybackStop)
                    {
                        this.AudioPlaybackState = false;
                        return;
                    }

                    return;
            }
            // all other processing

            base.FromHashtable(entry);
        }
        #endregion
    }
}
