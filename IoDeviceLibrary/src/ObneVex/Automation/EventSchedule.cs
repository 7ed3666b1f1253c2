/*
 * Extends the common timer-driven schedule event with the actions this library supports. Parse
 * builds the trigger and action from specification strings through the Trigger and Action
 * factories. HandleTimerElapsed then runs the action against the device manager or a single
 * device. IsActive follows audio playback state and is cleared when an output, power or routing
 * action fails. ParseXml and FromHashtable rebuild the action from serialized form, creating a new
 * instance for each name they recognize.
 */
using System;
using System.Collections;
using System.Timers;
using System.Xml;
using System.Xml.Serialization;

using CommonLibrary;
using CommonLibrary.Automation;

namespace ObneVex.Automation
{
    [XmlRoot("EventSchedule")]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class EventSchedule : CommonLibrary.Automation.EventSchedule
    {
        #region Constructor

        /// <summary>
        /// EventSchedule class default constructor.
        /// </summary>
        /// <remarks>
        /// This constructor is needed for serialization.
        /// </remarks>
        public EventSchedule()
        {
            const string func = "::EventSchedule()";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + func);
        }

        /// <summary>
        /// EventSchedule class constructor.
        /// </summary>
        /// <param name="schedule">The date/time of the event.</param>
        /// <param name="scheduleType">The schedule interval.</param>
        /// <param name="scheduleInterval">The number of schedule times between events.</param>
        public EventSchedule(DateTime schedule, ScheduleType scheduleType = ScheduleType.one_time, uint scheduleInterval = 1)
            : base(schedule, scheduleType, scheduleInterval)
        {
            const string func = "::EventSchedule(DateTime, ScheduleType)";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + func);
        }

        #endregion

        #region Public enumerations

        public enum ActionType
        {
            Activate_Output,
            Deactivate_Output,
            Initiate_Remote_Audio_File_Playback,
            Stop_Audio_Playback,
            Initiate_Audio_File_Stream,
            Initiate_Audio_Input_Device_Stream,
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

            // An empty trigger or action string throws ArgumentNullException before anything is
            // replaced.
            if (string.IsNullOrEmpty(trigger))
            {
                throw new ArgumentNullException(className + func + ": trigger == null");
            }

            if (string.IsNullOrEmpty(action))
            {
                throw new ArgumentNullException(className + func + ": action == null");
            }

            // The factory lowercases the string and picks a type by prefix. For example, "Schedule
            // daily" becomes "schedule daily" and yields a ScheduleTrigger, while an unrecognized
            // prefix throws FormatException.
            Trigger = ObneVex.Automation.Trigger.Create(trigger, o);

            if (Trigger == null)
            {
                throw new ArgumentNullException(className + func + ": invalid trigger: " + trigger);
            }

            // If building the action throws here, Trigger has already been replaced but Name and
            // Enabled keep their earlier values.
            Action = ObneVex.Automation.Action.Create(action, o);

            if (Action == null)
            {
                throw new ArgumentNullException(className + func + ": invalid action: " + action);
            }
            Name = name;
            // A null or empty enabled string leaves the schedule disabled.
            if (String.IsNullOrEmpty(enabled) || enabled.ToLower() != " enabled")
            {
                Enabled = false;
            }
            else
            {
                Enabled = true;
            }
        }
        #endregion

        #region Protected methods

        /// <summary>
        /// Handle a timer event.
        /// </summary>
        protected override void HandleTimerElapsed(object state)
        {
            const string func = "::HandleTimerElapsed";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + func);

            // The triggered notification is raised before the Enabled check, so a disabled
            // schedule still reports that it fired. It then only logs and runs nothing.
            OnEventTriggered();
            if (!Enabled)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, 8, className + func + ": diabled");
            }
            else
            {
                // Handle the result of executing the trigger.
                // Any non-success MUST be appropriately handled!
                object o = null;
                // o stays null unless an output or power action resolves a target below.
                if (Action is AudioPlaybackAction)
                {
                    AudioPlaybackAction action = Action as AudioPlaybackAction;

                    // The audio action receives the device manager for both arguments. On success,
                    // IsActive mirrors the playback state.
                    if (action.Execute(DeviceManager, DeviceManager))
                    {
                        OnActionExecuted();

                        // Reset state.
                        if (action.AudioPlaybackState)
                        {
                            IsActive = true;
                        }
                        else
                        {
                            IsActive = false;
                        }
                    }
                    else
                    {
                        LastFailure = Action.LastFailure;

                        // The logged line has the form "<event text>,failed to execute,<action
                        // failure>" and goes both to the trace and to the event log.
                        string message = ToString() + ",failed to execute," + LastFailure;

                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, 8, className + func + ": " + message);

                        OnWriteEventLogLine(message);

                        // Reset state.
                        IsActive = false;
                    }
                }
                else if (Action is OutputAction)
                {
                    OutputAction action = Action as OutputAction;
                    // A non-negative group index means the GUID names a group, so the whole device
                    // manager becomes the target.
                    int index = GetGroupIndex(action.DeviceGuid);
                    if (index >= 0)
                    {
                        o = DeviceManager;
                    }
                    else
                    {
                        // Otherwise the first ITelvotecBase device with a matching GUID is the
                        // target. If none matches, o stays null and the action is executed with a
                        // null target.
                        foreach (var device in DeviceManager.DeviceList)
                        {
                            Devices.ITelvotecBase candidate = device as Devices.ITelvotecBase;
                            if (candidate == null)
                            {
                                continue;
                            }

                            if (candidate.Guid == action.DeviceGuid)
                            {
                                o = candidate;
                                break;
                            }
                        }
                    }

                    // Success leaves IsActive unchanged; failure clears it without copying the
                    // action's failure text.
                    if (action.Execute(o, null))
                    {
                        OnActionExecuted();
                    }
                    else
                    {
                        // Reset state.
                        IsActive = false;
                    }
                }
                else if (Action is PowerControlAction)
                {
                    PowerControlAction action = Action as PowerControlAction;
                    // Resolves the target the same way as the output branch: the device manager
                    // for a group, otherwise the first device with the matching GUID.
                    int index = GetGroupIndex(action.DeviceGuid);
                    if (index >= 0)
                    {
                        o = DeviceManager;
                    }
                    else
                    {
                        foreach (var device in DeviceManager.DeviceList)
                        {
                            Devices.ITelvotecBase candidate = device as Devices.ITelvotecBase;
                            if (candidate == null)
                            {
                                continue;
                            }

                            if (candidate.Guid == action.DeviceGuid)
                            {
                                o = candidate;
                                break;
                            }
                        }
                    }

                    if (action.Execute(o, null))
                    {
                        OnActionExecuted();
                    }
                    else
                    {
                        // Reset state.
                        IsActive = false;
                    }
                }
                else if (Action is RoutingSchemeAction)
                {
                    RoutingSchemeAction action = Action as RoutingSchemeAction;

                    // The routing action always targets the whole device manager. Any action type
                    // not handled by these four branches does nothing when the timer fires.
                    if (action.Execute(DeviceManager, null))
                    {
                        OnActionExecuted();
                    }
                    else
                    {
                        // Reset state.
                        IsActive = false;
                    }
                }
            }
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
                case "AudioPlaybackAction":
                    // A new instance is created before reading, so unlike the event classes there
                    // is no check against a previously held action type.
                    Action = new AudioPlaybackAction();
                    ((IXmlSerializable)Action).ReadXml(reader);
                    break;
                case "OutputAction":
                    Action = new OutputAction();
                    ((IXmlSerializable)Action).ReadXml(reader);
                    break;
                // Only audio playback and output action elements are recognized here; every other
                // element name, including PowerControlAction, goes to ReadXml.
                default:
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
                case "AudioPlaybackAction":
                    Action = new AudioPlaybackAction();
                    Action.FromHashtable((Hashtable)entry.Value);
                    break;
                case "OutputAction":
                    Action = new OutputAction();
                    Action.FromHashtable((Hashtable)entry.Value);
                    break;
                // The hashtable form also accepts a power control action, replacing Action with a
                // new instance filled from the nested Hashtable.
                case "PowerControlAction":
                    Action = new PowerControlAction();
                    Action.FromHashtable((Hashtable)entry.Value);
                    break;
                default:
                    // Unrecognized keys, including any trigger key, are left to the base schedule.
                    base.FromHashtable(entry);
                    break;
            }
        }
        #endregion
    }
}
