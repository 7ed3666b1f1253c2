/*
 * Pairs one trigger with one action and runs the action when the trigger accepts a device change
 * or an Execute argument. Arm arms the trigger and, when a device manager is set, hooks its
 * DevicePropertyChanged to ExecuteAction. Disarm undoes both, and changing DeviceManager moves an
 * armed event to the new manager. Each run goes through run, which records in LastFailure why it
 * stopped, raises EventTriggered and ActionExecuted, and sets IsActive from the action's result.
 * Name and Enabled are read back from XML and JSON here, while the trigger and action are only
 * written, under their class names.
 */
using System;
using System.Collections;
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
	/// An automation event: one trigger and one action. While armed, a device change reported by
	/// the device manager goes to ExecuteAction, which runs the action when the trigger accepts
	/// the change. Enabled is the user's setting; IsActive tells whether the action is in effect.
	/// The trigger and action are saved under their class names.
	/// </summary>
	[XmlRoot("Event")]
	[ComVisible(false)]
	public abstract class Event : JsonSerializableBase, IEvent
	{
		#region Fields

		private const string className = "Event";
		private const string XML_Name = "Name";
		private const string XML_Enabled = "Enabled";

		public event PropertyChangedEventHandler PropertyChanged;
		public event EventHandler ActiveStateChanged;
		public event EventHandler EventTriggered;
		public event EventHandler ActionExecuted;
		public event EventHandler<WriteEventLogLineEventArgs> WriteEventLogLine;

		private IDeviceManager deviceManager;
		private bool enabled;
		private bool isActive;
		private string name;
		private ITrigger trigger;
		private IAction action;
		/// <summary>
		/// True from Arm on an enabled event with a trigger until Disarm; it keeps the device
		/// manager from being hooked twice.
		/// </summary>
		private bool armed;

		#endregion Fields

		#region Construction

		protected Event()
		{
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (uint)TraceVerbosity.Automation_Method, className + "::Event");

			// enabled starts false, so a new event does not arm until Enabled is set.
			ReadXmlEndElementName = className;
			name = string.Empty;
			LastFailure = string.Empty;
		}

		#endregion Construction

		#region Properties

		[XmlIgnore]
		public IDeviceManager DeviceManager
		{
			get { return deviceManager; }
			set
			{
				if (deviceManager == value)
				{
					return;
				}
				// Disarming before the swap unhooks the old manager, and Arm then hooks the new
				// one.
				bool wasArmed = armed;
				if (wasArmed) Disarm();
				deviceManager = value;
				if (wasArmed) Arm();
				OnPropertyChanged("DeviceManager");
			}
		}

		[XmlIgnore]
		public ReadOnlyCollection<ICommunicationsDevice> DeviceList
		{
			// Gives an empty list when no manager is set, so callers can enumerate without a null
			// check.
			get { return deviceManager == null ? new ReadOnlyCollection<ICommunicationsDevice>(new ICommunicationsDevice[0]) : deviceManager.DeviceList; }
		}

		[XmlElement(XML_Enabled)]
		public bool Enabled
		{
			get { return enabled; }
			set
			{
				if (enabled != value)
				{
					enabled = value;
					OnPropertyChanged("Enabled");
				}
			}
		}

		[XmlIgnore]
		public bool IsActive
		{
			get { return isActive; }
			set
			{
				if (isActive != value)
				{
					isActive = value;
					// ActiveStateChanged is raised before PropertyChanged, and only on a real
					// change.
					EventHandler handler = ActiveStateChanged;
					if (handler != null) handler(this, EventArgs.Empty);
					OnPropertyChanged("IsActive");
				}
			}
		}

		[XmlElement(XML_Name)]
		public string Name
		{
			get { return name; }
			set
			{
				if (name != value)
				{
					name = value;
					OnPropertyChanged("Name");
				}
			}
		}

		[XmlIgnore]
		public ITrigger Trigger
		{
			get { return trigger; }
			set
			{
				if (trigger != value)
				{
					trigger = value;
					OnPropertyChanged("Trigger");
				}
			}
		}

		[XmlIgnore]
		public IAction Action
		{
			get { return action; }
			set
			{
				if (action != value)
				{
					action = value;
					OnPropertyChanged("Action");
				}
			}
		}

		/// <summary>Why the last run stopped (the trigger's or the action's failure), empty after a success.</summary>
		[XmlIgnore]
		public string LastFailure { get; protected set; }

		#endregion Properties

		#region Methods

		/// <summary>
		/// Sets the event from its text fields; enabled is " enabled" when on. Trigger and action
		/// texts name classes the subclass knows, so they are parsed by the subclass.
		/// </summary>
		public virtual void Parse(string name, string trigger, string action, string enabled, object o)
		{
			Name = name;
			// Only the trimmed, lower-cased text "enabled" turns this on: " Enabled" gives true,
			// while "disabled", empty or null give false. The trigger and action texts are not
			// used here.
			Enabled = !string.IsNullOrEmpty(enabled) && enabled.Trim().ToLower() == "enabled";
		}

		/// <summary>A copy of the event with copies of its trigger and action, not armed.</summary>
		public virtual IEvent Clone()
		{
			// The runtime type needs a parameterless constructor. The manager goes straight into
			// the field, bypassing the setter, so the clone is not armed and raises no
			// DeviceManager change.
			Event clone = (Event)Activator.CreateInstance(GetType());
			clone.Name = Name;
			clone.Enabled = Enabled;
			clone.Trigger = Trigger == null ? null : Trigger.Clone();
			clone.Action = Action == null ? null : Action.Clone();
			clone.deviceManager = deviceManager;
			return clone;
		}

		/// <summary>Arms the trigger and follows the device manager's device changes.</summary>
		public virtual void Arm()
		{
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (uint)TraceVerbosity.Automation_Method, className + "::Arm");

			// A disabled or trigger-less event returns here without changing armed.
			if (!Enabled || Trigger == null)
			{
				return;
			}
			Trigger.Arm(deviceManager);
			// The trigger is armed on every call, and only the manager hook is guarded by armed.
			// With no manager, armed still becomes true but no handler is added; setting a manager
			// later re-arms through the setter while the event is still enabled.
			if (deviceManager != null && !armed)
			{
				deviceManager.DevicePropertyChanged += handleDevicePropertyChanged;
			}
			armed = true;
		}

		public virtual void Disarm()
		{
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (uint)TraceVerbosity.Automation_Method, className + "::Disarm");

			// Unhooks only while armed, so repeated calls remove nothing further. The trigger is
			// disarmed either way.
			if (deviceManager != null && armed)
			{
				deviceManager.DevicePropertyChanged -= handleDevicePropertyChanged;
			}
			armed = false;
			if (Trigger != null)
			{
				Trigger.Disarm();
			}
		}

		/// <summary>Runs the action when the trigger accepts o; see ExecuteAction.</summary>
		public virtual bool Execute(object sender, object o)
		{
			return run(sender, o);
		}

		/// <summary>A device change: the action runs when the event is enabled and the trigger accepts the change.</summary>
		protected virtual bool ExecuteAction(object sender, DevicePropertyChangedEventArgs e)
		{
			return run(sender, e);
		}

		private bool run(object sender, object o)
		{
			// Checks run in this order: enabled, trigger and action present, trigger accepts. When
			// both are missing, LastFailure reads "no trigger".
			if (!Enabled)
			{
				LastFailure = "disabled";
				return false;
			}
			if (Trigger == null || Action == null)
			{
				LastFailure = Trigger == null ? "no trigger" : "no action";
				return false;
			}
			// A rejected trigger leaves IsActive unchanged.
			if (!Trigger.Execute(sender, o))
			{
				LastFailure = Trigger.LastFailure;
				return false;
			}
			OnEventTriggered();
			// The action receives the device manager, not the original sender, together with o.
			if (!Action.Execute(deviceManager, o))
			{
				LastFailure = Action.LastFailure;
				// A failed action clears IsActive and writes a log line with the failure and this
				// event's ToString, joined by Delimiter.
				IsActive = false;
				OnWriteEventLogLine("Automation event action failed" + Delimiter + LastFailure + Delimiter + ToString());
				return false;
			}
			// ActionExecuted is raised before IsActive turns true, and LastFailure is cleared only
			// after a full success.
			OnActionExecuted();
			IsActive = true;
			LastFailure = string.Empty;
			return true;
		}

		/// <summary>Group index a device guid stands for (see AutomationBase.GetGroupIndex).</summary>
		protected static int GetGroupIndex(Guid deviceGuid)
		{
			return AutomationBase.GetGroupIndex(deviceGuid);
		}

		protected void OnEventTriggered()
		{
			EventHandler handler = EventTriggered;
			if (handler != null) handler(this, EventArgs.Empty);
		}

		protected void OnActionExecuted()
		{
			EventHandler handler = ActionExecuted;
			if (handler != null) handler(this, EventArgs.Empty);
		}

		protected void OnWriteEventLogLine(string line)
		{
			EventHandler<WriteEventLogLineEventArgs> handler = WriteEventLogLine;
			if (handler != null) handler(this, new WriteEventLogLineEventArgs(line));
		}

		protected virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
		}

		private void handleDevicePropertyChanged(object sender, DevicePropertyChangedEventArgs e)
		{
			ExecuteAction(sender, e);
		}

		public override string ToString()
		{
			// A missing trigger or action leaves an empty field between the delimiters.
			return Name + Delimiter + (Trigger == null ? string.Empty : Trigger.ToString()) + Delimiter + (Action == null ? string.Empty : Action.ToString());
		}

		public virtual void Dispose()
		{
			// Only disarms the event; the trigger and action are not disposed.
			Disarm();
		}

		#endregion Methods

		#region XML and JSON

		public override void WriteXml(XmlWriter writer)
		{
			WriteString(writer, XML_Name, Name);
			// bool.ToString writes "True" or "False", which bool.Parse in ParseXml reads back.
			WriteString(writer, XML_Enabled, Enabled.ToString());
			if (Trigger != null)
			{
				// ParseXml has no case for these class-named elements.
				writer.WriteStartElement(Trigger.GetType().Name);
				Trigger.WriteXml(writer);
				writer.WriteEndElement();
			}
			if (Action != null)
			{
				writer.WriteStartElement(Action.GetType().Name);
				Action.WriteXml(writer);
				writer.WriteEndElement();
			}
		}

		protected override void ParseXml(XmlReader reader)
		{
			switch (reader.Name)
			{
				case XML_Name:
					Name = GetXmlText(reader);
					break;
				case XML_Enabled:
					Enabled = bool.Parse(GetXmlText(reader));
					break;
				default:
					Debugging.TRACE_EVENT(TraceEventType.Warning, (uint)TraceVerbosity.Automation_Warning, className + "::ParseXml: unknown element: " + reader.Name);
					break;
			}
		}

		protected override void ToHashtable(Hashtable hashtable)
		{
			hashtable.Add(XML_Name, Name);
			// Stored as a bool. FromHashtable casts it back, so a value of any other type throws
			// there.
			hashtable.Add(XML_Enabled, Enabled);
			if (Trigger != null)
			{
				hashtable.Add(Trigger.GetType().Name, Trigger.ToHashtable());
			}
			if (Action != null)
			{
				hashtable.Add(Action.GetType().Name, Action.ToHashtable());
			}
		}

		protected override void FromHashtable(DictionaryEntry entry)
		{
			switch ((string)entry.Key)
			{
				case XML_Name:
					Name = (string)entry.Value;
					break;
				case XML_Enabled:
					Enabled = (bool)entry.Value;
					break;
				default:
					Debugging.TRACE_EVENT(TraceEventType.Warning, (uint)TraceVerbosity.Automation_Warning, className + "::FromHashtable: unknown key: " + entry.Key);
					break;
			}
		}

		#endregion XML and JSON
	}
}
