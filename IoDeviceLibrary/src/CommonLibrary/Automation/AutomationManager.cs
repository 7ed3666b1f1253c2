/*
 * Holds an ordered list of automation events for one device manager and keeps a display table in
 * step with it, rebuilding the table after every insert, update, removal or clear. Setting
 * DeviceManager hooks the manager's property, device and, for a routing scheme manager,
 * multicaster changes to virtual Handle* methods, and hands the manager to each event. Each
 * event's triggered, executed, active-state and log-line notifications pass through the same
 * handlers, so a subclass overrides Handle* rather than subscribing itself. IsArmed records the
 * last ArmEvents or DisarmEvents call, and events inserted while it is true are armed at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;

using CommonLibrary.Devices;
using CommonLibrary.Protocol.JSON;

namespace CommonLibrary.Automation
{
	/// <summary>
	/// Keeps the automation events of a device manager: the event list (also as EventTable for
	/// display), arming and disarming, and the events' triggered/executed/active notifications.
	/// The device manager's property, device and multicaster changes are handed to the Handle*
	/// methods. Events are saved under their class names; a subclass builds the event classes it
	/// knows in AddEvent(DictionaryEntry) and ImportEvent.
	/// </summary>
	[XmlRoot("AutomationManager")]
	[ComVisible(false)]
	public class AutomationManager : JsonSerializableBase, IAutomationManager
	{
		#region Fields

		private const string className = "AutomationManager";
		private const string XML_Events = "Events";

		public event PropertyChangedEventHandler PropertyChanged;
		public event EventHandler EventsChanged;
		public event EventHandler ActiveStateChanged;
		public event EventHandler<AutomationEventArgs> AutomationExecuted;
		public event EventHandler<WriteEventLogLineEventArgs> WriteEventLogLine;

		/// <summary>
		/// The order here is the order of the EventTable rows, of the saved entries and of the
		/// indexes taken by InsertEvent, UpdateEvent and RemoveEvent.
		/// </summary>
		private readonly List<IEvent> events = new List<IEvent>();
		private readonly EventDataTable eventTable = new EventDataTable();
		private IDeviceManager deviceManager;
		/// <summary>
		/// Set only by ArmEvents and DisarmEvents; arming or disarming a single event leaves it
		/// unchanged.
		/// </summary>
		private bool isArmed;

		#endregion Fields

		#region Construction

		public AutomationManager(IDeviceManager deviceManager)
			: this()
		{
			DeviceManager = deviceManager;
		}

		protected AutomationManager()
		{
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (uint)TraceVerbosity.Automation_Method, className + "::AutomationManager");

			// Sets the end element name to the class name, which matches the XmlRoot
			// "AutomationManager".
			ReadXmlEndElementName = className;
		}

		#endregion Construction

		#region Properties

		/// <summary>The device manager whose devices the events watch and act on.</summary>
		[XmlIgnore]
		public IDeviceManager DeviceManager
		{
			get { return deviceManager; }
			set
			{
				// Returning on the same manager keeps its handlers from being added a second time.
				if (deviceManager == value)
				{
					return;
				}
				// The old manager's handlers come off before the new ones go on, so a replaced
				// manager no longer reports here.
				if (deviceManager != null)
				{
					deviceManager.PropertyChanged -= handleDeviceManagerPropertyChanged;
					deviceManager.DevicePropertyChanged -= HandleDevicePropertyChanged;
					IRoutingSchemeManager routing = deviceManager as IRoutingSchemeManager;
					if (routing != null) routing.MulticasterPropertyChanged -= handleMulticasterPropertyChanged;
				}
				deviceManager = value;
				if (deviceManager != null)
				{
					deviceManager.PropertyChanged += handleDeviceManagerPropertyChanged;
					deviceManager.DevicePropertyChanged += HandleDevicePropertyChanged;
					IRoutingSchemeManager routing = deviceManager as IRoutingSchemeManager;
					if (routing != null) routing.MulticasterPropertyChanged += handleMulticasterPropertyChanged;
				}
				// Each event disarms itself and re-arms on the new manager when it was armed.
				foreach (IEvent automationEvent in events)
				{
					automationEvent.DeviceManager = deviceManager;
				}
				// Called after the events already hold the new manager, including when the manager
				// is set to null.
				HandleDeviceManagerChanged();
			}
		}

		public int EventCount { get { return events.Count; } }

		[XmlIgnore]
		public EventDataTable EventTable { get { return eventTable; } }

		[XmlIgnore]
		public ReadOnlyCollection<IEvent> Events { get { return events.AsReadOnly(); } }

		public bool IsArmed { get { return isArmed; } }

		#endregion Properties

		#region Event list

		public void AddEvent(IEvent automationEvent)
		{
			// Appending uses index Count, the one position past the last that InsertEvent accepts.
			InsertEvent(automationEvent, events.Count);
		}

		/// <summary>
		/// Adds a saved event ({"ClassName": {...}}). The base knows the schedule event only; a
		/// subclass adds its own event classes and passes the rest here.
		/// </summary>
		protected virtual void AddEvent(DictionaryEntry eventEntry)
		{
			// The key is matched against the class name. For example, {"EventSchedule": {...}}
			// builds an EventSchedule from the inner table. Any other key is only traced, and its
			// entry is dropped.
			if ((string)eventEntry.Key == typeof(EventSchedule).Name)
			{
				EventSchedule automationEvent = new EventSchedule();
				automationEvent.FromHashtable((Hashtable)eventEntry.Value);
				AddEvent(automationEvent);
				return;
			}
			Debugging.TRACE_EVENT(TraceEventType.Warning, (uint)TraceVerbosity.Automation_Warning, className + "::AddEvent: unknown event: " + eventEntry.Key);
		}

		/// <summary>Builds an event from its text fields; which classes exist is up to the subclass.</summary>
		public virtual void ImportEvent(string name, string trigger, string action, string enabled)
		{
			// Every call throws unless a subclass overrides this method.
			throw new NotSupportedException(className + "::ImportEvent: no event class for: " + trigger);
		}

		public void InsertEvent(IEvent automationEvent, int index)
		{
			if (automationEvent == null)
			{
				throw new ArgumentNullException(nameof(automationEvent));
			}
			// Count itself is allowed and appends: with three events, index 3 adds a fourth and
			// index 4 throws.
			if (index < 0 || index > events.Count)
			{
				throw new ArgumentOutOfRangeException(nameof(index));
			}
			// The event gets the manager and the forwarding handlers before it joins the list. It
			// is armed here only when the whole manager is armed.
			automationEvent.DeviceManager = deviceManager;
			subscribe(automationEvent);
			events.Insert(index, automationEvent);
			if (isArmed)
			{
				automationEvent.Arm();
			}
			refreshTable();
		}

		public void UpdateEvent(IEvent automationEvent, int index)
		{
			if (index < 0 || index >= events.Count)
			{
				throw new ArgumentOutOfRangeException(nameof(index));
			}
			// The old event is disarmed and unhooked first. The new one takes the same index, and
			// InsertEvent rebuilds the table once.
			removeAt(index);
			InsertEvent(automationEvent, index);
		}

		public void ClearEvents()
		{
			// Removing from the end avoids shifting the rest of the list on each removal.
			while (events.Count > 0)
			{
				removeAt(events.Count - 1);
			}
			// This also runs when the list was already empty, so EventsChanged is raised in that
			// case too.
			refreshTable();
		}

		public void RemoveEvent(int index)
		{
			if (index < 0 || index >= events.Count)
			{
				throw new ArgumentOutOfRangeException(nameof(index));
			}
			removeAt(index);
			refreshTable();
		}

		private void removeAt(int index)
		{
			IEvent automationEvent = events[index];
			automationEvent.Disarm();
			unsubscribe(automationEvent);
			events.RemoveAt(index);
		}

		private void refreshTable()
		{
			// Every row is rebuilt rather than one row patched. EventsChanged is then raised
			// before PropertyChanged for "Events".
			eventTable.Clear();
			foreach (IEvent automationEvent in events)
			{
				eventTable.AddEventDataRow(automationEvent);
			}
			EventHandler handler = EventsChanged;
			if (handler != null) handler(this, EventArgs.Empty);
			OnPropertyChanged("Events");
		}

		#endregion Event list

		#region Arming

		public void ArmEvent(IEvent automationEvent)
		{
			automationEvent.Arm();
		}

		public void ArmEvent(int index)
		{
			// A bad index throws from the list indexer.
			events[index].Arm();
		}

		public void ArmEvents()
		{
			// Event.Arm skips disabled events and events without a trigger, yet IsArmed still
			// becomes true.
			foreach (IEvent automationEvent in events)
			{
				automationEvent.Arm();
			}
			isArmed = true;
			OnPropertyChanged("IsArmed");
		}

		public void DisarmEvent(IEvent automationEvent)
		{
			automationEvent.Disarm();
		}

		public void DisarmEvent(int index)
		{
			events[index].Disarm();
		}

		public void DisarmEvents()
		{
			foreach (IEvent automationEvent in events)
			{
				automationEvent.Disarm();
			}
			isArmed = false;
			OnPropertyChanged("IsArmed");
		}

		/// <summary>Stops what the events started; the base only disarms them.</summary>
		public virtual void Abort()
		{
			// A subclass that stops more than this must still disarm the events, or call this
			// base.
			DisarmEvents();
		}

		#endregion Arming

		#region Handlers for the subclass

		protected virtual void HandleDeviceManagerChanged()
		{
		}

		protected virtual void HandleDeviceManagerPropertyChanged(string propertyName)
		{
		}

		protected virtual void HandleDevicePropertyChanged(object sender, DevicePropertyChangedEventArgs e)
		{
		}

		protected virtual void HandleMulticasterPropertyChanged(string propertyName)
		{
		}

		protected virtual void HandleAutomationEventTriggered(object sender, AutomationEventArgs e)
		{
		}

		/// <summary>Passes an executed action on to AutomationExecuted.</summary>
		protected virtual void HandleAutomationEventActionExecuted(object sender, AutomationEventArgs e)
		{
			EventHandler<AutomationEventArgs> handler = AutomationExecuted;
			if (handler != null) handler(sender, e);
		}

		protected virtual void HandleAutomationEventActiveStateChanged(object sender, EventArgs e)
		{
			EventHandler handler = ActiveStateChanged;
			if (handler != null) handler(sender, e);
		}

		private void handleDeviceManagerPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			HandleDeviceManagerPropertyChanged(e.PropertyName);
		}

		private void handleMulticasterPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			HandleMulticasterPropertyChanged(e.PropertyName);
		}

		private void handleEventTriggered(object sender, EventArgs e)
		{
			IEvent automationEvent = sender as IEvent;
			// The trigger is passed as the automation; it is null when the sender is not an
			// IEvent.
			HandleAutomationEventTriggered(sender, new AutomationEventArgs(automationEvent == null ? null : automationEvent.Trigger));
		}

		private void handleActionExecuted(object sender, EventArgs e)
		{
			IEvent automationEvent = sender as IEvent;
			// The same applies to the action that ran.
			HandleAutomationEventActionExecuted(sender, new AutomationEventArgs(automationEvent == null ? null : automationEvent.Action));
		}

		private void handleActiveStateChanged(object sender, EventArgs e)
		{
			HandleAutomationEventActiveStateChanged(sender, e);
		}

		private void handleWriteEventLogLine(object sender, WriteEventLogLineEventArgs e)
		{
			EventHandler<WriteEventLogLineEventArgs> handler = WriteEventLogLine;
			if (handler != null) handler(sender, e);
		}

		private void subscribe(IEvent automationEvent)
		{
			// Every handler added here is removed in unsubscribe; removeAt and Dispose rely on the
			// two matching.
			automationEvent.EventTriggered += handleEventTriggered;
			automationEvent.ActionExecuted += handleActionExecuted;
			automationEvent.ActiveStateChanged += handleActiveStateChanged;
			automationEvent.WriteEventLogLine += handleWriteEventLogLine;
		}

		private void unsubscribe(IEvent automationEvent)
		{
			automationEvent.EventTriggered -= handleEventTriggered;
			automationEvent.ActionExecuted -= handleActionExecuted;
			automationEvent.ActiveStateChanged -= handleActiveStateChanged;
			automationEvent.WriteEventLogLine -= handleWriteEventLogLine;
		}

		protected virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion Handlers for the subclass

		#region XML and JSON

		/// <summary>Writes each event in an element named after its class.</summary>
		public override void WriteXml(XmlWriter writer)
		{
			foreach (IEvent automationEvent in events)
			{
				// With two schedule events, this writes two EventSchedule elements, each holding
				// what that event writes.
				writer.WriteStartElement(automationEvent.GetType().Name);
				automationEvent.WriteXml(writer);
				writer.WriteEndElement();
			}
		}

		protected override void ParseXml(XmlReader reader)
		{
			// Every element that reaches this class is traced as unknown, so no events are read
			// back from XML here.
			Debugging.TRACE_EVENT(TraceEventType.Warning, (uint)TraceVerbosity.Automation_Warning, className + "::ParseXml: unknown element: " + reader.Name);
		}

		/// <summary>"Events": a list with one {"ClassName": {...}} entry per event, in order.</summary>
		protected override void ToHashtable(Hashtable hashtable)
		{
			// For example, two events give {"Events": [{"EventSchedule": {...}}, {"EventSchedule":
			// {...}}]}. The list keeps their order, and each entry may hold the same class name.
			ArrayList list = new ArrayList();
			foreach (IEvent automationEvent in events)
			{
				Hashtable entry = new Hashtable();
				entry.Add(automationEvent.GetType().Name, automationEvent.ToHashtable());
				list.Add(entry);
			}
			hashtable.Add(XML_Events, list);
		}

		protected override void FromHashtable(DictionaryEntry entry)
		{
			if ((string)entry.Key != XML_Events)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, (uint)TraceVerbosity.Automation_Warning, className + "::FromHashtable: unknown key: " + entry.Key);
				return;
			}
			// Loading replaces the current list, and the events removed here are disarmed and
			// unhooked. The value must be an ArrayList or the cast throws.
			ClearEvents();
			foreach (object item in (ArrayList)entry.Value)
			{
				// Items that are not tables are skipped. A table with several keys adds one event
				// per key.
				Hashtable table = item as Hashtable;
				if (table == null)
				{
					continue;
				}
				foreach (DictionaryEntry eventEntry in table)
				{
					AddEvent(eventEntry);
				}
			}
		}

		#endregion XML and JSON

		public virtual void Dispose()
		{
			// Disarming first stops device changes from reaching events that are being disposed.
			DisarmEvents();
			foreach (IEvent automationEvent in events)
			{
				unsubscribe(automationEvent);
				automationEvent.Dispose();
			}
			events.Clear();
			// The list is empty by now, so this only unhooks the manager's handlers and calls
			// HandleDeviceManagerChanged. Nothing happens when no manager was set.
			DeviceManager = null;
		}
	}
}
