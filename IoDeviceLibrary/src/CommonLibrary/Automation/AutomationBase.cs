using CommonLibrary.Devices;
using CommonLibrary.Protocol.JSON;
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;

namespace CommonLibrary.Automation
{
	/// <summary>Trace ids of the automation classes (triggers, actions, events).</summary>
	public enum TraceVerbosity : uint
	{
		Automation_Error = 2,
		Automation_Warning = 4,
		Automation_Trigger = 8,
		Automation_Method = 16
	}

	/// <summary>
	/// Shared base of triggers and actions: a Name, the reason the last Execute failed, property
	/// change notification and XML/JSON persistence of the Name. Subclasses add their own fields and
	/// pass unknown elements and entries on to this class.
	/// </summary>
	[ComVisible(false)]
	public abstract class AutomationBase : JsonSerializableBase, IAutomation
	{
		#region Fields

		private const string className = "AutomationBase";
		private const string XML_Name = "Name";

		private string name;
		private string lastFailure;

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion Fields

		#region Properties

		[XmlElement(XML_Name, IsNullable = false)]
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
		public string LastFailure
		{
			get { return lastFailure; }
			protected set
			{
				if (lastFailure != value)
				{
					lastFailure = value;
					OnPropertyChanged("LastFailure");
				}
			}
		}

		#endregion Properties

		#region Constructors

		protected AutomationBase()
		{
			string traceMsg = "::AutomationBase";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (uint)TraceVerbosity.Automation_Method, className + traceMsg);

			name = string.Empty;
			lastFailure = string.Empty;
		}

		#endregion Constructors

		#region Methods

		public abstract bool Execute(object sender, object o);

		/// <summary>
		/// Finds the device a trigger or action text names after its last " on ": ToString writes
		/// it as "device name (ip address)" or "ip address (description)". The address decides
		/// first, then the name. Returns null when no device in the manager's list matches.
		/// </summary>
		public static ICommunicationsDevice getTelvotecDevice(string text, IDeviceManager deviceManager)
		{
			string traceMsg = "::getTelvotecDevice";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (uint)TraceVerbosity.Automation_Method, className + traceMsg);

			if (string.IsNullOrEmpty(text) || deviceManager == null || deviceManager.DeviceList == null)
			{
				return null;
			}

			int index = text.LastIndexOf(" on ", StringComparison.OrdinalIgnoreCase);
			string target = (index < 0 ? text : text.Substring(index + 4)).Trim().ToLower();

			foreach (ICommunicationsDevice device in deviceManager.DeviceList)
			{
				INetworkDevice networkDevice = device as INetworkDevice;
				string address = networkDevice == null ? null : networkDevice.RemoteIpAddress;
				if (string.IsNullOrEmpty(address))
				{
					continue;
				}
				address = address.ToLower();
				if (target == address || target.StartsWith(address + " ") || target.EndsWith("(" + address + ")"))
				{
					return device;
				}
			}

			foreach (ICommunicationsDevice device in deviceManager.DeviceList)
			{
				string deviceName = device == null ? null : device.DeviceName;
				if (string.IsNullOrEmpty(deviceName))
				{
					continue;
				}
				deviceName = deviceName.ToLower();
				if (target == deviceName || target.StartsWith(deviceName + " ("))
				{
					return device;
				}
			}

			Debugging.TRACE_EVENT(TraceEventType.Warning, (uint)TraceVerbosity.Automation_Warning, className + traceMsg + ": no device for: " + text);
			return null;
		}

		/// <summary>
		/// Group a device guid stands for: Guid.Empty (0) is every device of the group manager,
		/// 00000000-0000-0000-0000-00000000000N is group N, and any other guid names a single
		/// device (-1).
		/// </summary>
		public static int GetGroupIndex(Guid deviceGuid)
		{
			byte[] bytes = deviceGuid.ToByteArray();
			for (int i = 0; i < 10; i++)
			{
				if (bytes[i] != 0)
				{
					return -1;
				}
			}
			long index = 0;
			for (int i = 10; i < 16; i++)
			{
				index = (index << 8) | bytes[i];
			}
			return index > int.MaxValue ? -1 : (int)index;
		}

		protected virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		public override void WriteXml(XmlWriter writer)
		{
			string traceMsg = "::WriteXml";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (uint)TraceVerbosity.Automation_Method, className + traceMsg);

			WriteString(writer, XML_Name, Name);
		}

		protected override void ParseXml(XmlReader reader)
		{
			string traceMsg = "::ParseXml";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (uint)TraceVerbosity.Automation_Method, className + traceMsg);

			switch (reader.Name)
			{
				case XML_Name:
					Name = GetXmlText(reader);
					break;
				default:
					Debugging.TRACE_EVENT(TraceEventType.Warning, (uint)TraceVerbosity.Automation_Warning, className + traceMsg + ": unknown element: " + reader.Name);
					break;
			}
		}

		protected override void ToHashtable(Hashtable hashtable)
		{
			string traceMsg = "::ToHashtable";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (uint)TraceVerbosity.Automation_Method, className + traceMsg);

			hashtable.Add(XML_Name, Name);
		}

		protected override void FromHashtable(DictionaryEntry entry)
		{
			string traceMsg = "::FromHashtable";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (uint)TraceVerbosity.Automation_Method, className + traceMsg);

			switch ((string)entry.Key)
			{
				case XML_Name:
					Name = (string)entry.Value;
					break;
				default:
					Debugging.TRACE_EVENT(TraceEventType.Warning, (uint)TraceVerbosity.Automation_Warning, className + traceMsg + ": unknown key: " + entry.Key);
					break;
			}
		}

		#endregion Methods
	}
}
