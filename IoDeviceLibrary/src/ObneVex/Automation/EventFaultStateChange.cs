/*
 * Runs an output action when the sending group manager reports a change to FaultActive,
 * ConnectionState or StartupComplete. Execute only screens its inputs: the event arguments, the
 * presence of a FaultStateChangeTrigger and an OutputAction, and the sender type. It then hands
 * the arguments to the inherited ExecuteOutputAction and returns its result. The typed properties
 * view the inherited Trigger and Action and read null when those hold other types, which is what
 * the null checks catch. ParseXml fills the instances made by the constructors, while
 * FromHashtable replaces them with new ones.
 */
using System;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;

using CommonLibrary;
using CommonLibrary.Automation;
using System.Runtime.InteropServices;

namespace ObneVex.Automation
{
    [XmlRoot("EventFaultStateChange")]
    [ComVisible(false)]
    public class EventFaultStateChange : Event
    {
        #region Public enumerations

        public enum ActionType
        {
            Activate_Output,
            Deactivate_Output,
        }

        #endregion

        #region Class constants

        public const string className = "EventFaultStateChange";

        #endregion

        #region Public properties

        // Prevent recursion error in serializer.
        [XmlIgnore]
        public FaultStateChangeTrigger FaultStateChangeTrigger
        {
            get { return Trigger as FaultStateChangeTrigger; }
        }

        // Prevent recursion error in serializer.
        [XmlIgnore]
        public OutputAction OutputAction
        {
            get { return Action as OutputAction; }
        }

        #endregion

        #region Constructor

        public EventFaultStateChange()
        {
            const string func = "::EventFaultStateChange()";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + func);

            ReadXmlEndElementName = className;

            // Both constructors install an OutputAction, the only action type ParseXml and
            // FromHashtable recognize here.
            Trigger = new FaultStateChangeTrigger();
            Action = new OutputAction();
        }

        public EventFaultStateChange(bool faultActiveState)
        {
            const string func = "::EventFaultStateChange()";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + func);

            ReadXmlEndElementName = className;

            // The fault state is handed to the trigger unchanged.
            Trigger = new FaultStateChangeTrigger(faultActiveState);
            Action = new OutputAction();
        }


        #endregion

        #region Public methods

        /// <summary>
        /// Parse the incoming specification strings for the trigger and action.
        /// </summary>
        public override void Parse(string name, string trigger, string action, string enabled, object o)
        {
            const string func = "::Parse";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + func);

            // Adds only a trace; all parsing is done by the base Event.
            base.Parse(name, trigger, action, enabled, o);
        }
        #endregion

        #region Class methods

        /// <summary>
        /// Execute the event.
        /// </summary>
        public override bool Execute(object sender, object o)
        {
            const string func = "::Execute";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + func);

            // A null argument, arguments of another type and an empty property name all fail with
            // the same message.
            if ((o as CommonLibrary.Devices.DevicePropertyChangedEventArgs == null) || string.IsNullOrEmpty((o as CommonLibrary.Devices.DevicePropertyChangedEventArgs).PropertyName))
            {
                LastFailure = "PropertyName empty";
                return false;
            }

            if (FaultStateChangeTrigger == null)
            {
                // A missing trigger or action is also written to the trace as a warning, unlike
                // the input checks above.
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, className + func + ": FaultStateChangeTrigger == null");

                LastFailure = "FaultStateChangeTrigger == null";
                return false;
            }

            if (OutputAction == null)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 4, className + func + ": OutputAction == null");

                LastFailure = "OutputAction == null";
                return false;
            }

            if (sender is Devices.TelvotecGroupManager)
            {
                Devices.TelvotecGroupManager o1 = (sender as Devices.TelvotecGroupManager);

                switch ((o as CommonLibrary.Devices.DevicePropertyChangedEventArgs).PropertyName)
                {
                    // All three property names take the same path; the decision to drive the
                    // output is left to ExecuteOutputAction.
                    case "FaultActive":
                        return ExecuteOutputAction(sender, (o as CommonLibrary.Devices.DevicePropertyChangedEventArgs));
                    case "ConnectionState":
                        return ExecuteOutputAction(sender, (o as CommonLibrary.Devices.DevicePropertyChangedEventArgs));
                    case "StartupComplete":
                        return ExecuteOutputAction(sender, (o as CommonLibrary.Devices.DevicePropertyChangedEventArgs));
                    default:
                        // Any other property name is recorded in LastFailure together with the
                        // name itself.
                        LastFailure = "PropertyName: " + (o as CommonLibrary.Devices.DevicePropertyChangedEventArgs).PropertyName;
                        break;
                }
            }
            else
            {
                // Changes from any sender other than the group manager are ignored and reported as
                // a failure.
                LastFailure = "sender is TelvotecGroupManager == false";
            }
            return false;
        }

        /// <summary>
        /// Arm the Event.
        /// </summary>
        public override void Arm()
        {
            const string func = "::Arm";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + func);

            if (FaultStateChangeTrigger == null)
            {
                return;
            }

            // Arms the trigger with a null argument; with no FaultStateChangeTrigger the call is a
            // no-op.
            FaultStateChangeTrigger.Arm(null);
        }

        /// <summary>
        /// Parse XML serialization string.
        /// </summary>
        protected override void ParseXml(XmlReader reader)
        {
            const string func = "::ParseXml";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + func);

            string s = string.Empty;

            //
            // Lame XmlSerializer deserialziation string support.
            //
            switch (reader.Name)
            {
                case "FaultStateChangeTrigger":
                    if (Trigger == null) { throw new NullReferenceException(className + func + ": this.Trigger == null"); }
                    // The element name must match the held instance's type name, otherwise
                    // TypeInitializationException is thrown; a null Trigger or Action throws
                    // NullReferenceException first.
                    if (reader.Name != Trigger.GetType().Name) { throw new TypeInitializationException(Trigger.GetType().Name, null); }
                    Trigger.ReadXml(reader);
                    break;
                case "OutputAction":
                    if (Action == null) { throw new NullReferenceException(className + func + ": this.Action == null"); }
                    if (reader.Name != Action.GetType().Name) { throw new TypeInitializationException(Action.GetType().Name, null); }
                    Action.ReadXml(reader);
                    break;
                default:
                    // Other element names are passed to ReadXml.
                    ReadXml(reader);
                    break;
            }
        }

        /// <summary>
        /// FromHashtable.
        /// </summary>
        protected override void FromHashtable(DictionaryEntry entry)
        {
            const string func = "::FromHashtable";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + func);

            //
            // Because we can't get around JavaScriptSerializer string sharing,
            // we do the same lame string check as we do for XmlSerializer - for now.
            //
            string s = (string)entry.Key;
            switch (s)
            {
                case "FaultStateChangeTrigger":
                    // Each recognized key replaces the trigger or action with a new instance
                    // filled from the nested hashtable; the value must be a Hashtable or the cast
                    // throws.
                    Trigger = new FaultStateChangeTrigger();
                    Trigger.FromHashtable((Hashtable)entry.Value);
                    break;
                case "OutputAction":
                    Action = new OutputAction();
                    Action.FromHashtable((Hashtable)entry.Value);
                    break;
                default:
                    base.FromHashtable(entry);
                    break;
            }
        }
        #endregion
    }
}
