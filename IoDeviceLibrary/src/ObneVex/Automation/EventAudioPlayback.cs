/*
 * Implements the event that reacts to audio playback changes reported by audio streamers or a
 * routing scheme manager and drives an output in response. Execute checks which kind of sender
 * raised a property change and which property it names, then either arms or disarms the
 * AudioPlaybackTrigger or hands the change to the base ExecuteOutputAction. The constructors
 * preset an AudioPlaybackTrigger and an OutputAction, so XML reading can fill those instances,
 * while hashtable loading replaces them with new ones.
 */
using CommonLibrary.Devices;
using ObneVex.Devices;
using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace ObneVex.Automation
{
    [System.Xml.Serialization.XmlRootAttribute("EventAudioPlayback")]
    [ComVisible(false)]
    public class EventAudioPlayback : Event
    {
        public enum ActionType
        {
            Activate_Output,
            Deactivate_Output
        }   // ActionType

        public const string className = "EventAudioPlayback";

        #region Fields
        #endregion   // Fields


        #region Properties
        /// <summary>
        /// Typed view of the base Trigger; null when Trigger holds another type.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public AudioPlaybackTrigger AudioPlaybackTrigger
        {
            get { return Trigger as AudioPlaybackTrigger; }
        }   // AudioPlaybackTrigger

        /// <summary>
        /// Typed view of the base Action; null when Action holds another type.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public OutputAction OutputAction
        {
            get { return Action as OutputAction; }
        }   // OutputAction
        #endregion   // Properties


        #region Constructors/Destructors
        /// <summary>
        /// Presets both parts, since ParseXml reads into the existing Trigger and Action and throws
        /// when they are null.
        /// </summary>
        public EventAudioPlayback()
        {
            string methodName = "::EventAudioPlayback()";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            ReadXmlEndElementName = className;
            Trigger = new AudioPlaybackTrigger();
            Action = new OutputAction();
        }   // EventAudioPlayback

        /// <summary>
        /// Same as the parameterless constructor, except that the playback state is passed to the
        /// new trigger.
        /// </summary>
        public EventAudioPlayback(bool audioPlaybackState)
        {
            string methodName = "::EventAudioPlayback()";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            ReadXmlEndElementName = className;
            Trigger = new AudioPlaybackTrigger(audioPlaybackState);
            Action = new OutputAction();
        }   // EventAudioPlayback
        #endregion   // Constructors/Destructors


        #region Methods
        /// <summary>
        /// After the base builds both parts from text, a trigger that is not an
        /// AudioPlaybackTrigger is rejected; the action type is not checked here.
        /// </summary>
        public override void Parse(string name, string trigger, string action, string enabled, object o)
        {
            string methodName = "::Parse";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            base.Parse(name, trigger, action, enabled, o);
            if ((Trigger is AudioPlaybackTrigger) == false)
                throw new System.ArgumentNullException(className + methodName + ": invalid trigger");
        }   // Parse

        /// <summary>
        /// Returns true only when a property change reaches ExecuteOutputAction and it succeeds;
        /// arming, disarming and unknown properties all return false.
        /// </summary>
        public override bool Execute(object sender, object o)
        {
            string methodName = "::Execute";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            DevicePropertyChangedEventArgs eventArgs = o as DevicePropertyChangedEventArgs;
            if ((eventArgs == null) || (string.IsNullOrEmpty(eventArgs.PropertyName) == true))
            {
                LastFailure = "PropertyName empty";
                return false;
            }

            if (AudioPlaybackTrigger == null)
            {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName + ": AudioPlaybackTrigger == null");
                LastFailure = "AudioPlaybackTrigger == null";
                return false;
            }

            if (OutputAction == null)
            {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName + ": OutputAction == null");
                LastFailure = "OutputAction == null";
                return false;
            }

            // Preset so that a false return with no reason of its own reports which property
            // arrived.
            LastFailure = "PropertyName: " + eventArgs.PropertyName;
            // From the routing scheme manager, an AudioActive change runs the action and a lost
            // connection disarms the trigger; after the disarm the sender checks below still run.
            if (sender is TelvotecRoutingSchemeManager)
            {
                TelvotecRoutingSchemeManager manager = sender as TelvotecRoutingSchemeManager;
                switch (eventArgs.PropertyName)
                {
                    case "AudioActive":
                        return ExecuteAction(sender, eventArgs);

                    case "ConnectionState":
                        if (manager.Connected == false)
                            AudioPlaybackTrigger.Disarm();
                        break;
                }
            }

            // The multicast device is tested first; the interface test that follows is an else-if,
            // so a sender matching both is handled only here.
            if (sender is AudioStreamerLibrary.Devices.MulticastAudioStreamDevice)
            {
                AudioStreamerLibrary.Devices.MulticastAudioStreamDevice multicast = sender as AudioStreamerLibrary.Devices.MulticastAudioStreamDevice;
                switch (eventArgs.PropertyName)
                {
                    case "AdditionalStatus":
                        CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Critical, 16, multicast.GetType().Name + ": " + eventArgs.PropertyName);
                        break;

                    case "AudioStreamState":
                        return ExecuteAction(sender, eventArgs);
                }
            }
            else if (sender is AudioStreamerLibrary.Devices.IAudioStreamerDevice)
            {
                AudioStreamerLibrary.Devices.IAudioStreamerDevice audioStreamer = sender as AudioStreamerLibrary.Devices.IAudioStreamerDevice;
                switch (eventArgs.PropertyName)
                {
                    case "AdditionalStatus":
                        CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Critical, 16, audioStreamer.GetType().Name + ": " + eventArgs.PropertyName);
                        break;

                    case "AudioActive":
                        return ExecuteAction(sender, eventArgs);

                    case "AudioStreamState":
                        return ExecuteAction(sender, eventArgs);

                    case "Status":
                        return ExecuteAction(sender, eventArgs);

                    // Arms the trigger with this streamer once it reports startup complete and
                    // disarms it otherwise; a streamer that is not an IControlDevice is refused.
                    case "StartupComplete":
                        if (audioStreamer is IControlDevice == false)
                        {
                            LastFailure = "audioStreamer is IControlDevice == false";
                            return false;
                        }

                        if ((audioStreamer as IControlDevice).StartupComplete == true)
                            AudioPlaybackTrigger.Arm(audioStreamer);
                        else
                            AudioPlaybackTrigger.Disarm();
                        break;

                    // A lost connection disarms the trigger so it does not stay armed with a
                    // disconnected streamer.
                    case "ConnectionState":
                        if (audioStreamer.NotConnected == true)
                            AudioPlaybackTrigger.Disarm();
                        break;
                }
            }
            else
                LastFailure = "sender not supported";

            return false;
        }   // Execute

        /// <summary>
        /// Arms with no streamer; a later StartupComplete change arms it again with the actual
        /// device.
        /// </summary>
        public override void Arm()
        {
            string methodName = "::Arm";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            if (AudioPlaybackTrigger == null)
                return;

            AudioPlaybackTrigger.Arm(null);
        }   // Arm

        /// <summary>
        /// Each change accepted by Execute is routed to the base output path, which runs the
        /// trigger, then the OutputAction.
        /// </summary>
        protected override bool ExecuteAction(object sender, DevicePropertyChangedEventArgs e)
        {
            string methodName = "::ExecuteAction";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            return ExecuteOutputAction(sender, e);
        }   // ExecuteAction

        /// <summary>
        /// Reads a child element into the preset trigger or action; the element name must equal the
        /// type name of the instance already held, or a TypeInitializationException is thrown.
        /// </summary>
        protected override void ParseXml(XmlReader reader)
        {
            string methodName = "::ParseXml";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            switch (reader.Name)
            {
                case "AudioPlaybackTrigger":
                    if (Trigger == null)
                        throw new System.NullReferenceException(className + methodName + ": this.Trigger == null");

                    if (reader.Name != Trigger.GetType().Name)
                        throw new System.TypeInitializationException(Trigger.GetType().Name, null);

                    Trigger.ReadXml(reader);
                    break;

                case "OutputAction":
                    if (Action == null)
                        throw new System.NullReferenceException(className + methodName + ": this.Action == null");

                    if (reader.Name != Action.GetType().Name)
                        throw new System.TypeInitializationException(Action.GetType().Name, null);

                    Action.ReadXml(reader);
                    break;

                // Any other element is left to ReadXml.
                default:
                    ReadXml(reader);
                    break;
            }
        }   // ParseXml

        /// <summary>
        /// Each recognised key builds a fresh part and fills it from the nested table, replacing
        /// what the constructor set; a key that is not a string or a value that is not a Hashtable
        /// throws InvalidCastException.
        /// </summary>
        protected override void FromHashtable(DictionaryEntry entry)
        {
            string methodName = "::FromHashtable";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            string keyStr = (string)entry.Key;
            switch (keyStr)
            {
                case "AudioPlaybackTrigger":
                    Trigger = new AudioPlaybackTrigger();
                    Trigger.FromHashtable((Hashtable)entry.Value);
                    break;

                case "OutputAction":
                    Action = new OutputAction();
                    Action.FromHashtable((Hashtable)entry.Value);
                    break;

                // Keys other than the two part names are handled by the base class.
                default:
                    base.FromHashtable(entry);
                    break;
            }
        }   // FromHashtable
        #endregion   // Methods
    }   // EventAudioPlayback
}   // ObneVex.Automation
