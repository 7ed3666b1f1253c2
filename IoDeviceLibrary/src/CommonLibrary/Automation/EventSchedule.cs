using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;

namespace CommonLibrary.Automation
{
	/// <summary>
	/// An automation event whose trigger is a schedule: armed, the schedule's timer calls
	/// HandleTimerElapsed, which runs the action. The action is set by the subclass.
	/// </summary>
	[XmlRoot("EventSchedule")]
	[ComVisible(false)]
	public class EventSchedule : Event
	{
		protected const string className = "EventSchedule";
		private const string XML_ScheduleTrigger = "ScheduleTrigger";

		public EventSchedule()
		{
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (uint)TraceVerbosity.Automation_Method, className + "::EventSchedule");

			ReadXmlEndElementName = className;
		}

		/// <summary>An event on the given schedule (see ScheduleTrigger).</summary>
		public EventSchedule(DateTime schedule, ScheduleType scheduleType = ScheduleType.one_time, uint scheduleInterval = 1)
			: this()
		{
			Trigger = new ScheduleTrigger(schedule, scheduleType, scheduleInterval);
		}

		[XmlIgnore]
		public ScheduleTrigger ScheduleTrigger { get { return Trigger as ScheduleTrigger; } }

		/// <summary>Sets name, enabled state and the schedule from the trigger text ("schedule ...").</summary>
		public override void Parse(string name, string trigger, string action, string enabled, object o)
		{
			base.Parse(name, trigger, action, enabled, o);
			ScheduleTrigger schedule = new ScheduleTrigger();
			schedule.Parse(trigger, o);
			Trigger = schedule;
		}

		/// <summary>Arms the schedule; each time it fires, HandleTimerElapsed runs.</summary>
		public override void Arm()
		{
			ScheduleTrigger schedule = ScheduleTrigger;
			if (!Enabled || schedule == null)
			{
				return;
			}
			schedule.TimerElapsed = HandleTimerElapsed;
			schedule.Arm(DateTime.Now);
		}

		public override void Disarm()
		{
			ScheduleTrigger schedule = ScheduleTrigger;
			if (schedule != null)
			{
				schedule.Disarm();
				schedule.TimerElapsed = null;
			}
		}

		/// <summary>The schedule fired: runs the action on the device manager.</summary>
		protected virtual void HandleTimerElapsed(object state)
		{
			OnEventTriggered();
			if (!Enabled || Action == null)
			{
				return;
			}
			if (Action.Execute(DeviceManager, DeviceManager))
			{
				OnActionExecuted();
				IsActive = true;
				LastFailure = string.Empty;
			}
			else
			{
				LastFailure = Action.LastFailure;
				IsActive = false;
				OnWriteEventLogLine(ToString() + ",failed to execute," + LastFailure);
			}
		}

		protected override void ParseXml(XmlReader reader)
		{
			if (reader.Name == XML_ScheduleTrigger)
			{
				ScheduleTrigger schedule = new ScheduleTrigger();
				schedule.ReadXml(reader);
				Trigger = schedule;
				return;
			}
			base.ParseXml(reader);
		}

		protected override void FromHashtable(DictionaryEntry entry)
		{
			if ((string)entry.Key == XML_ScheduleTrigger)
			{
				ScheduleTrigger schedule = new ScheduleTrigger();
				schedule.FromHashtable((Hashtable)entry.Value);
				Trigger = schedule;
				return;
			}
			base.FromHashtable(entry);
		}
	}
}
