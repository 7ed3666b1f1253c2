/*
 * Reacts to property changes from discrete IO devices and from their group manager. A
 * DigitalInputs change runs whichever action the event holds, while StartupComplete,
 * ConnectionState and Connected changes arm or disarm the InputTrigger. Arm runs at load time and
 * tries to bind the trigger through DeviceManager or DeviceList; Execute then keeps that binding
 * current as devices start, reconnect or drop off. Trigger and Action are filled in place from XML
 * by ParseXml, which relies on the defaults set in the constructors, or replaced outright from a
 * hashtable by FromHashtable. Whenever Execute returns false, LastFailure holds the reason.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using ObneVex.Devices;
using IoDeviceLibrary.Devices;
using CommonLibrary.Devices;

namespace ObneVex.Automation
{
    /// <summary>
    /// Event fired by a digital input change; the action may be output, audio playback or routing
    /// scheme.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute("EventInputChange")]
    [ComVisible(false)]
    public class EventInputChange : Event
    {
        public enum ActionType
        {
            Activate_Output,
            Deactivate_Output,
            Initiate_Remote_Audio_File_Playback,
            Stop_Audio_Playback,
            Initiate_Audio_File_Stream,
            Initiate_Audio_Input_Device_Stream
        }   // ActionType

        /// <summary>
        /// className is the prefix of every trace message here and also serves as the XML end
        /// element name set in both constructors.
        /// </summary>
        public const string className = "EventInputChange";

        #region Fields
        #endregion   // Fields


        #region Properties
        /// <summary>
        /// This is a typed view of Trigger and is null when Trigger holds any other type; Execute
        /// and Arm both stop early in that case.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public InputTrigger InputTrigger
        {
            get { return Trigger as InputTrigger; }
        }   // InputTrigger

        #endregion   // Properties


        #region Constructors/Destructors
        /// <summary>
        /// The default action is AudioPlaybackAction, so XML holding an OutputAction or
        /// RoutingSchemeAction fails the type check in ParseXml unless Action is replaced first.
        /// </summary>
        public EventInputChange()
        {
            string methodName = "::EventInputChange()";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            // The end element name is the same as the XmlRoot name, "EventInputChange".
            ReadXmlEndElementName = className;
            Trigger = new InputTrigger();
            Action = new AudioPlaybackAction();
        }   // EventInputChange

        public EventInputChange(bool inputState)
        {
            string methodName = "::EventInputChange(Boolean)";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            ReadXmlEndElementName = className;
            // Only the trigger takes the given input state; the action default is the same
            // AudioPlaybackAction the parameterless constructor sets.
            Trigger = new InputTrigger(inputState);
            Action = new AudioPlaybackAction();
        }   // EventInputChange
        #endregion   // Constructors/Destructors


        #region Methods
        public override void Parse(string name, string trigger, string action, string enabled, object o)
        {
            string methodName = "::Parse";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // Adds nothing to base.Parse apart from the trace. Unlike EventAudioPlayback, it does
            // not check the parsed trigger's type, so a non-InputTrigger stays in place and later
            // makes Execute and Arm return early.
            base.Parse(name, trigger, action, enabled, o);
        }   // Parse

        public override bool Execute(object sender, object o)
        {
            string methodName = "::Execute";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // A missing args object and an empty property name both end here with the same
            // "PropertyName empty" reason.
            DevicePropertyChangedEventArgs eventArgs = o as DevicePropertyChangedEventArgs;
            if ((eventArgs == null) || (string.IsNullOrEmpty(eventArgs.PropertyName) == true))
            {
                LastFailure = "PropertyName empty";
                return false;
            }

            if (InputTrigger == null)
            {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName + ": InputTrigger == null");
                LastFailure = "InputTrigger == null";
                return false;
            }

            if (Action == null)
            {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName + ": Action == null");
                LastFailure = "Action == null";
                return false;
            }

            // Only discrete IO devices are handled; anything else is rejected before the property
            // switch.
            if ((sender is IDiscreteIoDevice) == false)
            {
                LastFailure = "sender is IDiscreteIoDevice == false";
                return false;
            }

            // Set before the switch, so the arming cases and any property the switch does not list
            // return false with this reason still in place.
            LastFailure = "PropertyName: " + eventArgs.PropertyName;
            switch (eventArgs.PropertyName)
            {
                // Only a DigitalInputs change runs the action, and its result becomes Execute's
                // result. For example, if Action is an OutputAction, the value returned is that of
                // ExecuteOutputAction.
                case "DigitalInputs":
                        return ExecuteAction(sender, eventArgs);

                // StartupComplete and ConnectionState are ignored unless the sender's guid equals
                // the trigger's device guid, so other devices never re-arm this trigger.
                case "StartupComplete":
                    if (sender is ITelvotecIoDevice)
                    {
                        ITelvotecIoDevice telvotecIoDevice = sender as ITelvotecIoDevice;
                        if (telvotecIoDevice.Guid != InputTrigger.DeviceGuid)
                            break;

                        // True arms the trigger on this sender; false disarms it, so a restarting
                        // device stops firing until its startup completes again.
                        if ((sender as IControlDevice).StartupComplete == true)
                            InputTrigger.Arm(sender);
                        else
                            InputTrigger.Disarm();
                    }
                    break;

                case "ConnectionState":
                    if (sender is ITelvotecIoDevice)
                    {
                        ITelvotecIoDevice telvotecIoDevice = sender as ITelvotecIoDevice;
                        if (telvotecIoDevice.Guid != InputTrigger.DeviceGuid)
                            break;

                        // Only a disconnect is acted on here; a reconnect does not re-arm, so
                        // arming waits for the next StartupComplete.
                        if (telvotecIoDevice.NotConnected == true)
                            InputTrigger.Disarm();
                    }
                    break;

                // For grouped devices arming follows the group manager's connection, not the
                // single device.
                case "Connected":
                    if (sender is TelvotecGroupManager)
                    {
                        // A negative index is treated as the trigger's device having no group, so
                        // the manager's Connected change is ignored.
                        int iGroup = GetGroupIndex(InputTrigger.DeviceGuid);
                        if (iGroup < 0)
                            break;

                        // Unlike Arm, this arms for any non-negative group index, not only index
                        // 0.
                        if ((sender as TelvotecGroupManager).Connected)
                            InputTrigger.Arm(sender);
                        else
                            InputTrigger.Disarm();
                    }
                    break;
            }
            // Every case except DigitalInputs falls through to this false.
            return false;
        }   // Execute

        /// <summary>
        /// Arms at load time. A grouped trigger arms only for group index 0 and only while the
        /// group manager is connected; otherwise the first device with a matching guid is used.
        /// </summary>
        public override void Arm()
        {
            string methodName = "::Arm";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            if (InputTrigger == null)
                return;

            Guid guid = InputTrigger.DeviceGuid;

            // The same group lookup as in Execute decides between the group manager path and the
            // device list scan.
            int iGroup = GetGroupIndex(InputTrigger.DeviceGuid);
            if (iGroup >= 0)
            {
                TelvotecGroupManager groupManager = DeviceManager as TelvotecGroupManager;
                if ((groupManager == null) || (groupManager.Connected == false))
                    return;

                // For example, index 2 with the manager connected returns without arming, while
                // index 0 arms with the group manager itself as the device.
                if (iGroup == 0)
                    InputTrigger.Arm(groupManager);
            }
            else
            {
                // Devices that are not ITelvotecIoDevice, or whose Guid differs from the
                // trigger's, are skipped.
                foreach (CommonLibrary.Devices.ICommunicationsDevice device in DeviceList)
                {
                    if ((device is ObneVex.Devices.ITelvotecIoDevice) == false)
                        continue;

                    ObneVex.Devices.ITelvotecIoDevice telvotecIoDevice = device as ObneVex.Devices.ITelvotecIoDevice;
                    if (telvotecIoDevice.Guid != guid)
                        continue;

                    // The loop stops at the first guid match even if that device has not finished
                    // startup, leaving the trigger unarmed until StartupComplete arrives.
                    if ((telvotecIoDevice.IoDevice != null) && (telvotecIoDevice.IoDevice.StartupComplete == true))
                        InputTrigger.Arm(telvotecIoDevice.IoDevice);
                    break;
                }
            }
        }   // Arm

        /// <summary>
        /// Dispatches on the runtime type of Action; an unknown type clears IsActive and reports
        /// failure.
        /// </summary>
        protected override bool ExecuteAction(object sender, DevicePropertyChangedEventArgs e)
        {
            string methodName = "::ExecuteAction";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // The checks run in order and the first type that matches wins, so a subclass of one
            // of these action types is handled as that type.
            if (Action is OutputAction)
                return ExecuteOutputAction(sender, e);

            else if (Action is AudioPlaybackAction)
                return ExecuteAudioPlaybackAction(sender, e);

            else if (Action is RoutingSchemeAction)
                return ExecuteRoutingSchemeAction(sender, e);

            // Reached when Action is none of the three known types. IsActive is cleared at the
            // same time as the failure reason is recorded.
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Critical, 8, className + methodName + ": failed to trigger (unkonwn output action): " + ToString());
            LastFailure = "unkonwn output action";
            IsActive = false;
            return false;
        }   // ExecuteAction

        /// <summary>
        /// Each action element name must match the Action object already held; see the default
        /// constructor.
        /// </summary>
        protected override void ParseXml(XmlReader reader)
        {
            string methodName = "::ParseXml";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // Each known element is checked twice, first by its case label and then against the
            // type name of the object already held. For example, an OutputAction element arriving
            // while Action is still the default AudioPlaybackAction throws
            // TypeInitializationException naming "AudioPlaybackAction".
            switch (reader.Name)
            {
                case "InputTrigger":
                    if (Trigger == null)
                        throw new System.NullReferenceException(className + methodName + ": this.Trigger == null");

                    if (reader.Name != Trigger.GetType().Name)
                        throw new System.TypeInitializationException(Trigger.GetType().Name, null);

                    Trigger.ReadXml(reader);
                    break;

                case "AudioPlaybackAction":
                    if (Action == null)
                        throw new System.NullReferenceException(className + methodName + ": this.Action == null");

                    if (reader.Name != Action.GetType().Name)
                        throw new System.TypeInitializationException(Action.GetType().Name, null);

                    Action.ReadXml(reader);
                    break;

                case "OutputAction":
                    if (Action == null)
                        throw new System.NullReferenceException(className + methodName + ": this.Action == null");

                    if (reader.Name != Action.GetType().Name)
                        throw new System.TypeInitializationException(Action.GetType().Name, null);

                    Action.ReadXml(reader);
                    break;

                // This is the same check as in the other action cases, so a RoutingSchemeAction
                // element loads only if Action already holds a RoutingSchemeAction.
                case "RoutingSchemeAction":
                    if (Action == null)
                        throw new System.NullReferenceException(className + methodName + ": this.Action == null");

                    if (reader.Name != Action.GetType().Name)
                        throw new System.TypeInitializationException(Action.GetType().Name, null);

                    Action.ReadXml(reader);
                    break;

                // Elements other than the trigger and the three actions are handed back to
                // ReadXml, the same path EventAudioPlayback uses.
                default:
                    ReadXml(reader);
                    break;
            }
        }   // ParseXml

        /// <summary>
        /// Unlike ParseXml, this creates the action type named by the key, so any of the three
        /// action kinds can be loaded from a table.
        /// </summary>
        protected override void FromHashtable(DictionaryEntry entry)
        {
            string methodName = "::FromHashtable";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // The key is cast directly to string, and for the known keys the value is cast to
            // Hashtable; an entry of any other type throws InvalidCastException at the cast.
            string keyStr = (string)entry.Key;
            switch (keyStr)
            {
                case "InputTrigger":
                    // A fresh object is created before it is filled, so values from an earlier
                    // trigger are not carried over into the new one.
                    Trigger = new InputTrigger();
                    Trigger.FromHashtable((Hashtable)entry.Value);
                    break;

                case "AudioPlaybackAction":
                    Action = new AudioPlaybackAction();
                    Action.FromHashtable((Hashtable)entry.Value);
                    break;

                case "OutputAction":
                    Action = new OutputAction();
                    Action.FromHashtable((Hashtable)entry.Value);
                    break;

                case "RoutingSchemeAction":
                    Action = new RoutingSchemeAction();
                    Action.FromHashtable((Hashtable)entry.Value);
                    break;

                // Keys that name neither the trigger nor one of the actions go to the base class.
                default:
                    base.FromHashtable(entry);
                    break;
            }
        }   // FromHashtable
        #endregion   // Methods
    }   // EventInputChange
}   // ObneVex.Automation
