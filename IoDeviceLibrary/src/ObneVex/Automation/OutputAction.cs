/*
 * Represents one automation step that switches a single relay or digital output on a device,
 * identified by its Guid, to on or off. An instance is filled by a constructor, by Parse from a
 * text command that names a device known to the device manager, by ParseXml from stored XML, or by
 * FromHashtable from older persisted data. Execute is later called with the device or group that
 * raised the automation, and it acts only when that sender's Guid equals DeviceGuid. WriteXml and
 * ToHashtable write the same four values under the same keys that ParseXml and FromHashtable read
 * back.
 */
#region using
using System;
using System.Collections;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.Automation;
using ObneVex.Devices;
#endregion

namespace ObneVex.Automation
{
	[XmlRoot("OutputAction")]
	[ComVisible(false)]
	public class OutputAction : CommonLibrary.Automation.Action
	{
		#region Constants/Enumerations
		private const String className = "OutputAction";

		/// <summary>
		/// These element names serve as both the XML element names and the hashtable keys, so
		/// renaming one changes both stored formats.
		/// </summary>
		private const String XML_DeviceGuid = "Guid";
		private const String XML_OutputNumber = "Number";
		private const String XML_OutputState = "State";
		private const String XML_OutputType = "Type";
		#endregion
		
		#region Properties
		private Guid deviceGuid = default(Guid);
		[XmlElement(XML_DeviceGuid, IsNullable = false)]
		public Guid DeviceGuid
		{
			get { return deviceGuid; } 
			// Like the other setters, this raises OnPropertyChanged only when the value actually
			// differs, so reassigning the same value is silent.
			set { if(deviceGuid != value) { deviceGuid = value; OnPropertyChanged("DeviceGuid"); } }
		}

		/// <summary>
		/// output relay number
		/// </summary>
		private int outputNumber;
		[XmlElement(XML_OutputNumber, IsNullable = false)]
		public int OutputNumber
		{
			get { return outputNumber; }
			// The number is 1-based: Execute rejects values of 0 or less and reads index
			// OutputNumber - 1.
			set { if(outputNumber != value) { outputNumber = value; OnPropertyChanged("OutputNumber"); } }
		}

		/// <summary>
		/// output relay state -- true = on, false = off
		/// </summary>
		private bool outputState = false;
		[XmlElement(XML_OutputState, IsNullable = false)]
		public bool OutputState
		{
			get { return outputState; }
			set { if(outputState != value) { outputState = value; OnPropertyChanged("OutputState"); } }
		}

		/// <summary>
		/// OutputType? : relay, digital_output, unknown_output
		/// </summary>
		private OutputType outputType;
		[XmlElement(XML_OutputType, IsNullable = false)]
		public OutputType OutputType
		{
			get { return outputType; }
			set { if(outputType != value) { outputType = value; OnPropertyChanged("OutputType"); } }
		}
		#endregion

		#region Constructor
		public OutputAction()
		{
			string methodName = "::" + "OutputAction";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ObneVexTrace.ACTIONS, className + methodName);

			ReadXmlEndElementName = className;
			OutputState = false;
			DeviceGuid = default(Guid);
			// -1 marks the output as unset; Execute refuses to run until a positive number is
			// assigned.
			OutputNumber = -1;
			OutputType = OutputType.unknown_output; //relay, digital output
		}

		public OutputAction(ITelvotecIoDevice telvotec, int outputNumber, bool outputState, OutputType outputType)
		{
			string methodName = "::" + "OutputAction";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ObneVexTrace.ACTIONS, className + methodName);

			ReadXmlEndElementName = className;
			OutputState = outputState; 
			// The display name prefers the I/O device's own name followed by the remote address in
			// brackets, and falls back to the address followed by the device description when the
			// name is empty.
			if(!string.IsNullOrEmpty(telvotec.IoDevice.DeviceName))
			{
				Name = telvotec.IoDevice.DeviceName + " (" + telvotec.RemoteIpAddress + ")";
			}

			else
			{
				Name = telvotec.RemoteIpAddress + " (" + telvotec.DeviceDescription + ")"; //unknown
			}
			DeviceGuid = telvotec.Guid;
			OutputNumber = outputNumber;
			OutputType = outputType;
		}

		public OutputAction(Guid guid, int outputNumber, bool outputState, OutputType outputType)
		{
			string methodName = "::" + "OutputAction";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ObneVexTrace.ACTIONS, className + methodName);

			ReadXmlEndElementName = className;
			OutputState = outputState;
			DeviceGuid = guid;
			OutputNumber = outputNumber;
			OutputType = outputType;
		}
		#endregion

		#region Methods
		/// <summary>
		/// return string containing parameters of IAction
		/// </summary>
		public override string ToString()
		{
			string methodName = "::" + "ToString";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ObneVexTrace.ACTIONS, className + methodName);

			// The underscore in the enum name becomes a space, so relay 3 on a device named Pump
			// gives "Activate relay 3 on Pump", and digital output 2 gives "digital output 2 on
			// ...".
			string temp = OutputType.ToString().Replace('_',' ') + " " + OutputNumber.ToString() + " on " + Name;

			if(OutputState == true)
			{
				return ("Activate " + temp);
			}

			else
			{
				return("Deactivate " + temp);
			}
		}

		public override void Parse(string action, object o)
		{
			string methodName = "::" + "Parse";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ObneVexTrace.ACTIONS, className + methodName);

			if(string.IsNullOrEmpty(action))
			{
				// Empty input and input with the wrong prefix both raise ArgumentNullException, so
				// callers catching that type see both cases.
				throw new ArgumentNullException(className + methodName + ": invalid action: " + action);
			}

			//lowercase it
			action = action.ToLower();

			//use startswith instead of contains -- since "ACtivate Output 1" contains "output 1" and "output"!
			if(!(action.StartsWith("activate")||(action.StartsWith("deactivate"))))
			{
				throw new ArgumentNullException(className + methodName + ": invalid action: " + action);
			}

			//get state
			bool state = true;
			// "deactivate" also contains "activate", so the state has to be found by looking for
			// the longer word.
			if(action.Contains("deactivate"))
			{
				state = false;
			}

			//get output type and number
			int base_index = 0;
			OutputType outputType = OutputType.unknown_output;
			if(action.Contains(OutputType.relay.ToString()))
			{
				outputType = OutputType.relay;
				// For "activate relay 3 on pump", "relay " starts at 9, so base_index = 9 + 5 + 1
				// = 15, which points at "3".
				base_index = action.IndexOf(OutputType.relay.ToString() + " ") + OutputType.relay.ToString().Length + 1;
			}

			else
			{
				// Any text without "relay" is treated as a digital output, and the number is taken
				// after the first "output ".
				outputType = OutputType.digital_output;
				base_index = action.IndexOf("output ") + "output ".Length;
			}

			// The number runs up to the next space. For the example, IndexOf(' ', 15) is 16, so
			// the length is 1 and the result is "3". If no space follows the number, the length is
			// negative and Substring throws.
			string numberString = action.Substring(base_index, (action.IndexOf(' ', base_index) - base_index));
			int number = int.Parse(numberString);

			//get device
			ICommunicationsDevice device = AutomationBase.getTelvotecDevice(action, (IDeviceManager)o);

			ObneVex.Devices.ITelvotecIoDevice telvotec = device as ObneVex.Devices.ITelvotecIoDevice;
			if (telvotec == null || telvotec.HasIoDevice == false)
			{
				throw new System.FormatException(className + methodName);
			}

			// Properties are assigned only after every check and lookup has passed, so a failed
			// parse leaves this instance unchanged.
			OutputState = state;
			if(!string.IsNullOrEmpty(telvotec.IoDevice.DeviceName))
			{
				Name = telvotec.IoDevice.DeviceName + " (" + telvotec.RemoteIpAddress + ")";
			}

			else
			{
				Name = telvotec.RemoteIpAddress + " (" + telvotec.DeviceDescription + ")"; //unknown
			}
			DeviceGuid = telvotec.Guid;
			OutputNumber = number;
			OutputType = outputType;
		}

		public override IAction Clone()
		{
			string methodName = "::" + "Clone";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ObneVexTrace.ACTIONS, className + methodName);

			// The parameterless constructor sets the defaults; among base-class members, only Name
			// is copied explicitly.
			OutputAction clone = new OutputAction();
			clone.Name = Name;
			clone.OutputState = OutputState;
			clone.DeviceGuid = DeviceGuid;
			clone.OutputNumber = OutputNumber;
			clone.OutputType = OutputType;
			return clone;
		}

		public override bool Execute(object sender, object o)
		{
			string methodName = "::" + "Execute";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ObneVexTrace.ACTIONS, className + methodName);

			// This stays the empty Guid for group senders, so a group passes the Guid check below
			// only when DeviceGuid is also the empty Guid.
			Guid sourceGuid = default(Guid);

			IoDeviceLibrary.Devices.IDiscreteIoDevice discrete = null;

			if (sender is ITelvotecIoDevice)
			{
				ITelvotecIoDevice telvotec = sender as ITelvotecIoDevice;
				sourceGuid = telvotec.Guid;

				if (telvotec.HasIoDevice == false)
				{
					LastFailure = "HasIoDevice == false";
					return false;
				}
				if (telvotec.ConnectionState != CommonLibrary.Devices.ConnectionStateType.Connected)
				{
					LastFailure = "ConnectionState != Connected";
					return false;
				}
				discrete = telvotec.IoDevice;
			}

			//support grouping
			else if(sender is ITelvotecGroupManager)
			{
				// For a group, the manager itself is used as the I/O device, and no connection or
				// HasIoDevice checks are made.
				discrete = sender as IoDeviceLibrary.Devices.IDiscreteIoDevice;
			}

			else
			{
				LastFailure = "sender not ITelvotecIoDevice";
				return false;
			}


			// A Guid mismatch means the action belongs to another device; LastFailure is cleared
			// so this case is not reported as an error.
			if (DeviceGuid != sourceGuid)
			{
				LastFailure = String.Empty;
				return false;
			}

			if (OutputNumber <= 0)
			{
				CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, Debugging.ObneVexTrace.EXCEPTION, className + methodName + ": OutputNumber <= 0");
				LastFailure = "OutputNumber <= 0";
				return false;
			}

			if(this.OutputType == OutputType.relay)
			{
				// With three relays, numbers 1 to 3 are accepted and map to indexes 0 to 2.
				if (OutputNumber > discrete.RelayCount)
				{
					CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, Debugging.ObneVexTrace.EXCEPTION, className + methodName + ": OutputNumber > RelayCount");
					LastFailure = "OutputNumber > RelayCount";
					return false;
				}

				//execute
				if (OutputState == discrete.Relays[OutputNumber - 1])
				{
					// An output that is already in the requested state is only traced; the set
					// call below is still made.
					CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, Debugging.AutomationTrace.ACTIONS, className + methodName + ": OutputState == Relays[OutputNumber - 1]]");
				}

				try
				{
					//set state (even if redundant)
					discrete.SetRelay(OutputNumber, OutputState);
				}

				catch (Exception e)
				{
					CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, Debugging.ObneVexTrace.EXCEPTION, className + methodName + ": " + e.ToString());
					LastFailure = e.ToString();
					// Exceptions from SetRelay are turned into a false result, with the exception
					// text kept in LastFailure.
					return false;
				}
			}

			//digital_outputs
			else if(this.OutputType == OutputType.digital_output)
			{
				if (OutputNumber > discrete.DigitalOutputCount)
				{
					CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, Debugging.ObneVexTrace.EXCEPTION, className + methodName + ": OutputNumber > DigitalOutputCount");
					LastFailure = "OutputNumber > DigitalOutputCount";
					return false;
				}

				//execute
				if (OutputState == discrete.DigitalOutputs[OutputNumber - 1])
				{
					CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, Debugging.AutomationTrace.ACTIONS, className + methodName + ": OutputState == DigitalOutputs[OutputNumber - 1]]");
				}

				// Unlike the relay path, this call is not wrapped in try, so exceptions from
				// SetDigitalOutput reach the caller of Execute.
				discrete.SetDigitalOutput(OutputNumber, OutputState);
				LastFailure = String.Empty;
			}

			//unknown
			else
			{
				// This branch is reached by unknown_output, for example from the parameterless
				// constructor, and by any integer cast to OutputType from stored data.
				CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, Debugging.ObneVexTrace.EXCEPTION, className + methodName + ": unknown output type: " + this.OutputType.ToString());
				LastFailure = "unknown output type: " + this.OutputType.ToString();
				return false;
			}

			return true;
		}

		public override void WriteXml(XmlWriter writer)
		{
			string methodName = "::" + "WriteXml";
			CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ObneVexTrace.ACTIONS, className + methodName);

			WriteString(writer, XML_DeviceGuid, DeviceGuid.ToString());
			// bool.ToString writes "True" or "False", which bool.Parse in ParseXml accepts.
			WriteString(writer, XML_OutputState, OutputState.ToString());
			WriteString(writer, XML_OutputNumber, OutputNumber.ToString());
			// The type is stored as its integer value rather than its name, so ParseXml and
			// FromHashtable cast the number back.
			WriteString(writer, XML_OutputType, ((int)OutputType).ToString());

			base.WriteXml(writer);
		}

		protected override void ParseXml(XmlReader reader)
		{
			string methodName = "::" + "ParseXml";
			CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ObneVexTrace.ACTIONS, className + methodName);

			string xml_text = string.Empty;

			// This handles one element per call, chosen by the reader's current element name;
			// names it does not recognise go to the base class.
			switch (reader.Name)
			{
				case XML_DeviceGuid:
					{
						xml_text = GetXmlText(reader);
						// An unreadable Guid, number or bool text makes the Guid constructor,
						// Int32.Parse or bool.Parse throw, and nothing is caught here.
						DeviceGuid = new Guid(xml_text);
						CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, Debugging.ObneVexTrace.ACTIONS, className + methodName + ": " + reader.Name + ": " + xml_text);
					}
					break;

				case XML_OutputNumber:
					{
						xml_text = GetXmlText(reader);
						OutputNumber = Int32.Parse(xml_text);
						CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, Debugging.ObneVexTrace.ACTIONS, className + methodName + ": " + reader.Name + ": " + xml_text);
					}
					break;

				case XML_OutputType:
					{
						xml_text = GetXmlText(reader);
						// The cast accepts any integer, whether or not it matches a defined
						// OutputType member.
						OutputType = (OutputType)Int32.Parse(xml_text);
						CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, Debugging.ObneVexTrace.ACTIONS, className + methodName + ": " + reader.Name + ": " + xml_text);
					}
					break;

				case XML_OutputState:
					{
						xml_text = GetXmlText(reader);
						OutputState = bool.Parse(xml_text);
						CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, Debugging.ObneVexTrace.ACTIONS, className + methodName + ": " + reader.Name + ": " + xml_text);
					}
					break;

				default:
					//do base class version of ParseXml
					base.ParseXml(reader);
					break;
			}
		}

		protected override void ToHashtable(Hashtable hashtable)
		{
			string methodName = "::" + "ToHashtable";
			CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ObneVexTrace.ACTIONS, className + methodName);

			// Hashtable.Add throws if a key is already present, so the table passed in must not
			// already hold these keys.
			hashtable.Add(XML_DeviceGuid, DeviceGuid.ToString());
			hashtable.Add(XML_OutputNumber, OutputNumber);
			hashtable.Add(XML_OutputType, (int)OutputType);
			hashtable.Add(XML_OutputState, OutputState);
			//call base method as end, so that it can set ActionType if necessary
			base.ToHashtable(hashtable);
		}

		/// <summary>
		/// populate this class from hashtable of persisted serialized list of IActions -- for migration
		/// </summary>
		/// <param name="entry"></param>
		protected override void FromHashtable(DictionaryEntry entry)
		{
			string methodName = "::" + "FromHashtable";
			CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ObneVexTrace.ACTIONS, className + methodName);

			// The key must be a string, otherwise this cast throws InvalidCastException.
			string key = (string)entry.Key;
			switch (key)
			{
				case XML_DeviceGuid:
					DeviceGuid = new Guid((string)entry.Value);
					break;
				case XML_OutputNumber:
					// Numbers in this data are boxed doubles; they must be unboxed as double
					// before conversion to int, and the conversion drops any fraction (3.7 becomes
					// 3).
					OutputNumber = (int)(double)entry.Value;
					break;
				case XML_OutputType:
					OutputType = (OutputType)(int)(double)entry.Value;
					break;
				case XML_OutputState:
					// The value must be a boxed bool, otherwise the cast throws.
					OutputState = (bool)entry.Value;
					break;

				//handle AutomationTools.ActionType enum mapping as value to handle ActionType's, which are no longer set in this class
				case CommonLibrary.Automation.Action.XML_ActionType:
					// Older data stores the action kind as a number. The two relay kinds set the
					// state, any other value is ignored, and the break keeps this entry from
					// reaching the base class.
					if ((double)entry.Value == (double)AutomationTools.ActionType.DeviceTurnRelayOn)
					{
						OutputState = true;
					}
					else if ((double)entry.Value == (double)AutomationTools.ActionType.DeviceTurnRelayOff)
					{
						OutputState = false;
					}
					break;

				default:
					//do base class version of FromHashtable
					base.FromHashtable(entry);
					break;
			}
		}
		#endregion
	}
}
