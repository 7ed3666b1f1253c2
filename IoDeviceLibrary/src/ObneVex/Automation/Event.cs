/*
 * Defines the abstract base for automation events: each one pairs a Trigger with an Action and
 * runs the action only after the trigger accepts a device property change. The two static Create
 * methods choose a concrete event type from a trigger phrase or from a JSON prefix, instantiate it
 * by reflection and let it fill itself from the input. The protected Execute helpers share one
 * pattern: check the Action's type, run the Trigger, raise OnEventTriggered, run the Action, then
 * record IsActive and LastFailure for callers to read.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Dynamic;

namespace ObneVex.Automation
{
    [System.Xml.Serialization.XmlRootAttribute("Event")]
    [ComVisible(false)]
    public abstract class Event : CommonLibrary.Automation.Event

    {
        #region Properties
        #endregion   // Properties


        #region Constructors/Destructors
        /// <summary>
        /// Prefix for every trace message written by this class.
        /// </summary>
        private const string className = "Event";

        public Event()
        {
            string methodName = "::Event";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            // Sets the element name at which XML reading stops, so a derived constructor that runs
            // later can replace it with its own.
            ReadXmlEndElementName = className;
        }   // Event
        #endregion   // Constructors/Destructors


        #region Methods
        /// <summary>
        /// Builds an event from four text fields; only the trigger text picks the type, and the
        /// same strings are then handed to the new instance's Parse.
        /// </summary>
        public static CommonLibrary.Automation.IEvent Create(string name, string trigger, string action, string enabled, object o)
        {
            string methodName = "::GetEventType";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            if ((string.IsNullOrEmpty(trigger) == true))
                throw new System.ArgumentNullException(className + methodName + ": trigger == null");

            Type type = null;
            // Lowercasing makes the prefix tests case-insensitive, so "Schedule 08:00" and
            // "schedule 08:00" both pick EventSchedule; the lowercased text is also what Parse
            // receives.
            trigger = trigger.ToLower();
            // Tests run in order and the first matching prefix wins; "fault " and "cap alert: "
            // need their trailing space or separator to match.
            if (trigger.StartsWith("schedule") == true)
                type = typeof(EventSchedule);
            else if (trigger.StartsWith("audio playback") == true)
                type = typeof(EventAudioPlayback);
            else if (trigger.StartsWith("digital input") == true)
                type = typeof(EventInputChange);
            else if (trigger.StartsWith("fault ") == true)
                type = typeof(EventFaultStateChange);
            else if (trigger.StartsWith("cap alert: ") == true)
                type = typeof(EventCapMessage);

            // A trigger with none of these prefixes gives a FormatException rather than a null
            // result.
            if (type == null)
                throw new System.FormatException(className + methodName + ": unknown trigger string: " + trigger);

            // The chosen type needs a public parameterless constructor, since CreateInstance is
            // called without arguments.
            CommonLibrary.Automation.IEvent _event = (CommonLibrary.Automation.IEvent)System.Activator.CreateInstance(type);
            _event.Parse(name, trigger, action, enabled, o);
            return _event;
        }   // Create

        /// <summary>
        /// Picks the type from the opening characters only, so the JSON must start with an opening
        /// brace directly followed by a quoted event type name; leading whitespace or another first
        /// key gives a FormatException.
        /// </summary>
        public static CommonLibrary.Automation.IEvent Create(string json)
        {
            string methodName = "::GetEventType";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            if (string.IsNullOrEmpty(json) == true)
                throw new System.ArgumentNullException(className + methodName + ": json == null");

            Type type = null;
            if (json.StartsWith("{\"EventSchedule") == true)
                type = typeof(EventSchedule);
            else if (json.StartsWith("{\"EventAudioPlayback") == true)
                type = typeof(EventAudioPlayback);
            else if (json.StartsWith("{\"EventInputChange") == true)
                type = typeof(EventInputChange);
            else if (json.StartsWith("{\"EventFaultStateChange") == true)
                type = typeof(EventFaultStateChange);
            else if (json.StartsWith("{\"EventCapMessage") == true)
                type = typeof(EventCapMessage);

            if (type == null)
                throw new System.FormatException(className + methodName + ": unknown json string: " + json);

            CommonLibrary.Automation.IEvent _event = (CommonLibrary.Automation.IEvent)System.Activator.CreateInstance(type);
            _event.ParseJson(json);
            return _event;
        }   // Create

        /// <summary>
        /// Builds the Trigger and the Action from their text through their own factories, and
        /// throws if either text is empty or either factory gives null.
        /// </summary>
        public override void Parse(string name, string trigger, string action, string enabled, object o)
        {
            string methodName = "::Parse";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            if ((string.IsNullOrEmpty(trigger) == true))
                throw new System.ArgumentNullException(className + methodName + ": trigger == null");

            if ((string.IsNullOrEmpty(action) == true))
                throw new System.ArgumentNullException(className + methodName + ": action == null");

            Trigger = ObneVex.Automation.Trigger.Create(trigger, o);
            if (Trigger == null)
                throw new System.ArgumentNullException(className + methodName + ": invalid trigger: " + trigger);

            Action = ObneVex.Automation.Action.Create(action, o);
            if (Action == null)
                throw new System.ArgumentNullException(className + methodName + ": invalid action: " + action);

            // Name is taken as given, so a null or empty name is accepted.
            Name = name;
			// Enabled becomes true only when the lowercased text equals the literal exactly; null,
			// empty or any other text gives false.
			Enabled = (((string.IsNullOrEmpty(enabled) == false) && (enabled.ToLower() == " enabled")) ? true : false);
		}   // Parse

        /// <summary>
        /// Runs an OutputAction on the device manager (group guid) or on the one device its guid
        /// names.
        /// </summary>
        protected virtual bool ExecuteOutputAction(object sender, CommonLibrary.Devices.DevicePropertyChangedEventArgs e)
        {
            string methodName = "::ExecuteAction";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            if ((Action is ObneVex.Automation.OutputAction) == false)
            {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + methodName + ": Action is not OutputAction ");
                return false;
            }
            OutputAction outputAction = Action as OutputAction;

            // The action's DeviceGuid may name either a group or a single device, and that decides
            // what the action acts on.
            Guid deviceGuid = outputAction.DeviceGuid;

            int iGroup = GetGroupIndex(deviceGuid);
            // A group guid (index 0 or more) hands the action the device manager; a device guid
            // hands it that device of the manager's list.
            object target = DeviceManager;
            if (iGroup < 0)
                target = System.Linq.Enumerable.FirstOrDefault(DeviceManager.DeviceList, d => (d as ObneVex.Devices.ITelvotecBase)?.Guid == deviceGuid);

            // The trigger runs after the target is resolved; a refused trigger marks the event
            // inactive and copies the trigger's reason.
            if (Trigger.Execute(sender, e) == false) 
            {
				IsActive = false;
				LastFailure = Trigger.LastFailure;
                return false;
            }
            OnEventTriggered();

            // On success the event stays active and its failure text is cleared; on failure the
            // action's own reason is kept.
            if (Action.Execute(target, e) == true)
            {
                OnActionExecuted();
                IsActive = true;
                LastFailure = string.Empty;
                return true;
            }
            LastFailure = Action.LastFailure;
			IsActive = false;
			return false;
        }   // ExecuteOutputAction

        /// <summary>
        /// Runs an AudioPlaybackAction against the device manager, keeping IsActive true while
        /// playback is on so the action is not repeated.
        /// </summary>
        protected virtual bool ExecuteAudioPlaybackAction(object sender, CommonLibrary.Devices.DevicePropertyChangedEventArgs e)
        {
            string methodName = "::ExecuteAudioPlaybackAction";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            if (Action is ObneVex.Automation.AudioPlaybackAction == false)
            {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + methodName + ": Action is not AudioPlaybackAction ");
                return false;
            }
            AudioPlaybackAction action = Action as AudioPlaybackAction;

            if (Trigger.Execute(sender, e) == false)
            {
                // A refused trigger clears IsActive only when the action turns playback off; for
                // an action that turns playback on, the active state holds until a later run.
                if (action.AudioPlaybackState == false)
                    IsActive = false;
                LastFailure = Trigger.LastFailure;
                return false;
            }
            OnEventTriggered();

            // An event that is already active does not run its action again and reports "already
            // active".
            if (IsActive)
            {
				LastFailure = "already active";
				return false;
            }

            try
            {
                // The device manager is passed both as the target and as the event data.
                if (Action.Execute(DeviceManager, DeviceManager) == true)
                {
                    OnActionExecuted();

                    // Only an action that turns playback on leaves the event active; one that
                    // turns it off returns true with IsActive unchanged.
                    if (action.AudioPlaybackState == true)
                        IsActive = true;

					LastFailure = string.Empty;
					return true;
                }

                LastFailure = Action.LastFailure;
            }
            catch (System.ArgumentOutOfRangeException ex)
            {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + methodName + ": " + ex.Message);
                LastFailure = Action.LastFailure;
                string s = "Automation event action failed" + Delimiter + LastFailure + Delimiter + ToString();
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Critical, 8, className + methodName + ": " + s);
                OnWriteEventLogLine(s);
            }
            catch (System.Exception ex)
            {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + methodName + ": " + ex.Message);
                LastFailure = Action.LastFailure;
            }

            // Reached after a failed action or any caught exception, so each failure path ends
            // inactive.
            IsActive = false;
            return false;
        }   // ExecuteAudioPlaybackAction

        /// <summary>
        /// Runs a RoutingSchemeAction against the device manager; a refused trigger leaves IsActive
        /// unchanged, so an active scheme stays marked active.
        /// </summary>
        protected virtual bool ExecuteRoutingSchemeAction(object sender, CommonLibrary.Devices.DevicePropertyChangedEventArgs e)
        {
            string methodName = "::ExecuteRoutingSchemeAction";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            if (Action is ObneVex.Automation.RoutingSchemeAction == false)
            {
                CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + methodName + ": Action is not RoutingSchemeAction ");
                return false;
            }

            if (Trigger.Execute(sender, e) == false)
            {
                LastFailure = Trigger.LastFailure;
                return false;
            }
            OnEventTriggered();

            if (IsActive)
            {
				LastFailure = "already active";
				return false;
            }

            // The device manager is passed both as the target and as the event data; success marks
            // the event active until IsActive is cleared elsewhere.
            if (Action.Execute(DeviceManager, DeviceManager) == true)
            {
                OnActionExecuted();
                IsActive = true;
				LastFailure = string.Empty;
                return true;
            }

            IsActive = false;
            return false;
        }   // ExecuteRoutingSchemeAction
        #endregion   // Methods
    }   // Event
}   // ObneVex.Automation
