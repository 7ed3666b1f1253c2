/*
 * Links a CAP alert trigger to an audio-playback, CAP-resource or output action and decides when
 * that action runs. Execute tests one alert that the caller passes in. ExecuteAction walks every
 * alert held by the sending group manager and stops at the first one that both matches the trigger
 * and runs the action. Both paths share the inherited IsActive flag: a match while it is set is
 * refused as already active, a success may set it, and a trigger or action failure clears it.
 * ParseXml and FromHashtable restore the trigger and action from serialized form.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

using CommonLibrary;
using CommonLibrary.Automation;
using System.Runtime.InteropServices;

namespace ObneVex.Automation
{
    [XmlRoot("EventCapMessage")]
    [ComVisible(false)]
    public class EventCapMessage : Event
    {
        #region Public enumerations

        public enum ActionType
        {
            Activate_Output,
            Deactivate_Output,
            Initiate_Remote_Audio_File_Playback,
            Stop_Audio_Playback,
            Initiate_Audio_File_Stream,
            Initiate_Audio_Input_Device_Stream,
            Play_CAP_Alert_Resource,
        }

        #endregion

        #region Class constants

        public const string className = "EventCapMessage";

        #endregion

        #region Public properties

        // Prevent recursion error in serializer.
        [XmlIgnore]
        public CapMessageTrigger CapMessageTrigger
        {
            // Reads null whenever Trigger holds some other trigger type, and Execute and Arm test
            // for exactly that.
            get { return Trigger as CapMessageTrigger; }
        }

        #endregion

        #region Constructor

        public EventCapMessage()
        {
            const string func = "::EventCapMessage()";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + func);

            ReadXmlEndElementName = className;

            // AudioPlaybackAction is the default action in every constructor. ParseXml relies on
            // the held type, so XML for a different action type is rejected unless Action was
            // replaced first.
            Trigger = new CapMessageTrigger();
            Action = new AudioPlaybackAction();
        }

        public EventCapMessage(CommonLibrary.Protocol.XML.CAP.Alert alert)
        {
            const string func = "::EventCapMessage(Alert)";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + func);

            ReadXmlEndElementName = className;

            // The alert is handed to the trigger, which later compares incoming alerts against it
            // in Execute.
            Trigger = new CapMessageTrigger(alert);
            Action = new AudioPlaybackAction();
        }

        public EventCapMessage(string capAlertFilterName)
        {
            const string func = "::EventCapMessage(String)";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + func);

            ReadXmlEndElementName = className;

            Trigger = new CapMessageTrigger(capAlertFilterName);
            Action = new AudioPlaybackAction();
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

        public override bool Execute(object sender, object o)
        {
            const string func = "::Execute";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + func);

            // Check the incoming argument.
            CommonLibrary.Protocol.XML.CAP.Alert alert = o as CommonLibrary.Protocol.XML.CAP.Alert;
            // Only a CAP Alert is accepted; null or any other object fails without touching
            // IsActive.
            if (alert == null)
            {
                LastFailure = "alert == null";
                return false;
            }

            // Check the object state.
            if (CapMessageTrigger == null)
            {
                LastFailure = "CapMessageTrigger == null";
                return false;
            }

            // Check the object state.
            if (Action == null)
            {
                LastFailure = "Action == null";
                return false;
            }

            // Output actions are refused on this path and run only through ExecuteAction, which
            // routes them to ExecuteOutputAction.
            if (Action is OutputAction)
            {
                LastFailure = "Action is OutputAction";
                return false;
            }

            // Ready.

            // Handle the result of executing the trigger.
            // Any non-success MUST be appropriately handled!
            if (Trigger.Execute(sender, alert))
            {
                // The triggered notification is raised before the active check, so a repeated
                // match while active is still reported even though the method returns false.
                OnEventTriggered();

                // This early return skips the reset at the end, so an event that is already active
                // stays active.
                if (IsActive)
                {
                    LastFailure = "already active";
                    return false;
                }

                if (Action.Execute(DeviceManager, alert))
                {
                    OnActionExecuted();

                    // A CAP resource action always marks the event active on success. An audio
                    // action does so only while its playback state reports true; otherwise
                    // IsActive stays false, as the check above guarantees.
                    if (Action is CapResourceAction)
                    {
                        IsActive = true;
                    }
                    else if (Action is AudioPlaybackAction)
                    {
                        AudioPlaybackAction apa = Action as AudioPlaybackAction;

                        // Reset state.
                        if (apa.AudioPlaybackState)
                        {
                            IsActive = true;
                        }
                    }
                    LastFailure = string.Empty;
                    return true;
                }
                else
                {
                    // Takes the action's own failure text and falls back to "unknown" when that
                    // text is empty.
                    string s = "null action";
                    if (Action != null) 
                    { 
                        s = Action.LastFailure;
                        if (string.IsNullOrEmpty(s))
                        {
                            s = "unknown";
                        }
                    }
                    LastFailure = s;
                }
            }
            else
            {
                string s = "null trigger";
                if (CapMessageTrigger != null) 
                {
                    // The failure reason is the difference between the trigger's configured alert
                    // and the incoming one, or "unknown" if no difference text is produced.
                    s = CapMessageTrigger.Alert.GetDifferences(alert); 
                    if (string.IsNullOrEmpty(s))
                    {
                        s = "unknown";
                    }
                }
                LastFailure = s;
            }

            // Reset state.
            IsActive = false;

            return false;
        }

        /// <summary>
        /// Arm the Event.
        /// </summary>
        public override void Arm()
        {
            const string func = "::Arm";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + func);

            if (CapMessageTrigger == null)
            {
                return;
            }

            // Arms the trigger with a null argument; with no CapMessageTrigger the call is a
            // no-op.
            CapMessageTrigger.Arm(null);
        }

        /// <summary>
        /// ExecuteAction.
        ///     Execute the event action.
        /// </summary>
        protected override bool ExecuteAction(object sender, CommonLibrary.Devices.DevicePropertyChangedEventArgs e)
        {
            const string func = "::ExecuteAction";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + func);

            // Output actions leave this method here and never reach the alert loop, so they do not
            // need alerts to be present.
            if (Action is OutputAction)
            {
                return ExecuteOutputAction(sender, e);
            }

            // There can be many alerts in the datastore at any one time.
            Devices.TelvotecGroupManager manager = sender as Devices.TelvotecGroupManager;
            // The sender must be the group manager holding at least one alert; a null sender, null
            // list or empty list all fail with the same message.
            if (manager == null || manager.Alerts == null || manager.Alerts.Count <= 0) 
            {
                LastFailure = "Alerts.Count <= 0";
                return false;
            }

            if (Action is AudioPlaybackAction)
            {
                AudioPlaybackAction action = Action as AudioPlaybackAction;

                // The default case is that we want to repeat until no more alerts are found,
                // even if an alert execution fails.  NO-OP.  Then we terminate.
                foreach (CommonLibrary.Protocol.XML.CAP.Alert alert in manager.Alerts)
                {
                    // The first alert that matches and whose action succeeds ends the loop. An
                    // action failure moves on to the next alert without recording a reason.
                    if (Trigger.Execute(sender, alert))
                    {
                        OnEventTriggered();

                        if (IsActive)
                        {
                            LastFailure = "already active";
                            return false;
                        }

                        // The audio action is given the device manager for both arguments, not the
                        // matched alert.
                        if (Action.Execute(DeviceManager, DeviceManager))
                        {
                            OnActionExecuted();

                            if (action.AudioPlaybackState)
                            {
                                IsActive = true;
                            }
                            LastFailure = string.Empty;
                            return true;
                        }
                    }
                    else
                    {
                        // Only the last trigger failure survives. With three alerts that all fail
                        // to match, LastFailure holds the third one's reason.
                        LastFailure = Trigger.LastFailure;
                    }
                }
            }
            else if (Action is CapResourceAction)
            {
                CapResourceAction action = Action as CapResourceAction;

                // The default case is that we want to repeat until no more alerts are found,
                // even if an alert execution fails.  NO-OP.  Then we terminate.
                // Reverse-iterate to accommodate when alerts are moved between from the active-to-not-active-lists.
                for (int index = manager.Alerts.Count - 1; index >= 0; index--) 
                {
                    // Walking backwards visits indices 2, 1, 0 for three alerts, so an alert moved
                    // out of the list during execution does not shift the ones still to be
                    // visited.
                    CommonLibrary.Protocol.XML.CAP.Alert alert = manager.Alerts[index];

                    if (Trigger.Execute(sender, alert))
                    {
                        OnEventTriggered();

                        if (IsActive)
                        {
                            LastFailure = "already active";
                            return false;
                        }

                        // Unlike the audio branch, the matched alert itself is passed to the CAP
                        // resource action.
                        if (Action.Execute(DeviceManager, alert))
                        {
                            OnActionExecuted();

                            IsActive = true;
                            LastFailure = string.Empty;
                            return true;
                        }
                    }
                    else
                    {
                        LastFailure = Trigger.LastFailure;
                    }
                }
            }
            else
            {
                // Trigger, audio and CAP resource actions are the only non-output actions this
                // loop handles.
                LastFailure = "Action not supported";
            }

            // Reached when no alert produced a successful action, including when every action
            // failed.
            IsActive = false;
            return false;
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
                case "CapMessageTrigger":
                    if (Trigger == null) { throw new NullReferenceException(className + func + ": this.Trigger == null"); }
                    // The element name must equal the held instance's type name. For example, a
                    // "CapResourceAction" element while Action is still the constructor's
                    // AudioPlaybackAction throws TypeInitializationException.
                    if (reader.Name != Trigger.GetType().Name) { throw new TypeInitializationException(Trigger.GetType().Name, null); }
                    Trigger.ReadXml(reader);
                    break;
                case "AudioPlaybackAction":
                    if (Action == null) { throw new NullReferenceException(className + func + ": this.Action == null"); }
                    if (reader.Name != Action.GetType().Name) { throw new TypeInitializationException(Action.GetType().Name, null); }
                    Action.ReadXml(reader);
                    break;
                case "OutputAction":
                    if (Action == null) { throw new NullReferenceException(className + func + ": this.Action == null"); }
                    if (reader.Name != Action.GetType().Name) { throw new TypeInitializationException(Action.GetType().Name, null); }
                    Action.ReadXml(reader);
                    break;
                case "CapResourceAction":
                    if (Action == null) { throw new NullReferenceException(className + func + ": this.Action == null"); }
                    if (reader.Name != Action.GetType().Name) { throw new TypeInitializationException(Action.GetType().Name, null); }
                    Action.ReadXml(reader);
                    break;
                default:
                    // Element names other than the trigger and the three action types are passed
                    // to ReadXml.
                    ReadXml(reader);
                    break;
            }
        }

        /// <summary>
        /// FromHashtable.
        /// </summary>
        protected override void FromHashtable(System.Collections.DictionaryEntry entry)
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
                case "CapMessageTrigger":
                    // Unlike ParseXml, each recognized key builds a new instance, so the hashtable
                    // form can change the action type.
                    Trigger = new CapMessageTrigger();
                    Trigger.FromHashtable((System.Collections.Hashtable)entry.Value);
                    break;
                case "AudioPlaybackAction":
                    Action = new AudioPlaybackAction();
                    Action.FromHashtable((System.Collections.Hashtable)entry.Value);
                    break;
                case "OutputAction":
                    Action = new OutputAction();
                    Action.FromHashtable((System.Collections.Hashtable)entry.Value);
                    break;
                case "CapResourceAction":
                    Action = new CapResourceAction();
                    Action.FromHashtable((System.Collections.Hashtable)entry.Value);
                    break;
                default:
                    base.FromHashtable(entry);
                    break;
            }
        }
        #endregion
    }
}
