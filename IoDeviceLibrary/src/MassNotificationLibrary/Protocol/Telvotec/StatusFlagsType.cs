/*
 * Keeps a device status byte and shows it as eight named boolean flags, each property setting,
 * clearing or testing the bits of one StatusFlagsValueType member within that byte. The byte is
 * the only state, so the flag properties, XML writing and parsing, hashtable conversion,
 * difference listing, equality and hashing all read or write the same value. WriteXml emits one
 * element per flag with True or False text, and ParseXml reads one such element per call, chosen
 * by the reader's current element name. ToHashtable and FromHashtable use the same element names
 * as keys with boxed bool values, so a table produced by one can be fed back through the other.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;

using CommonLibrary;
using CommonLibrary.Protocol.JSON;

namespace MassNotificationLibrary.Protocol.Telvotec
{
	[XmlRoot(XML_StatusFlags)]
	[ComVisible(false)]
	public class StatusFlagsType : JsonSerializableBase
	{
		/// <summary>
		/// Prefix for every trace message written by this class, joined with a per-method name.
		/// </summary>
		private const string className = "StatusFlagsType";

		/// <summary>
		/// The flag names below are used both as XML element names and as hashtable keys, so
		/// renaming one changes the wire format and the keys of any stored tables at once.
		/// </summary>
		public const string XML_StatusFlags = "StatusFlags";
		public const string XML_AudioOn = "AudioOn";
		public const string XML_MuteOn = "MuteOn";
		public const string XML_RepeatOn = "RepeatOn";
		private const string XML_DiagOn = "DiagOn";
		private const string XML_DioOn = "DioOn";
		public const string XML_AmpsOn = "AmpsOn";
		private const string XML_FansOn = "FansOn";
		private const string XML_BatCharging = "BatCharging";

		/// <summary>
		/// Sole backing store; zero means every flag is clear, and bits not covered by the eight
		/// properties are kept as they are.
		/// </summary>
		private byte statusFlags;
		#region Public Properties
		//---------------------------------------------------
		[XmlIgnore()]
		public byte StatusFlagsRaw
		{
			// Reads and writes the whole byte unchanged, which is how a value received from a
			// device is loaded in one step.
			get { return this.statusFlags; }
			set { this.statusFlags = value; }
		}
		//---------------------------------------------------
		[XmlIgnore()]
		public StatusFlagsValueType StatusFlags
		{
			// Plain cast with no check, so a byte carrying bits outside the defined enum members
			// passes through unchanged.
			get { return (StatusFlagsValueType)this.statusFlags; }
			set { this.statusFlags = (byte)value; }
		}
		//---------------------------------------------------
		[XmlElement(XML_AudioOn, IsNullable = false)]
		public bool AudioActive
		{
			// Masking and then comparing with the mask means the result is true only when every
			// bit of the member is set, not merely one of them.
			get { return ((this.StatusFlags & StatusFlagsValueType.Audio_Active) == StatusFlagsValueType.Audio_Active); }
			set
			{
				if (value == true)
				{
					// OR sets this member's bits and leaves all other flags as they were.
					this.statusFlags |= (byte)StatusFlagsValueType.Audio_Active;
				}
				else
				{
					// The complement of the member is cast to byte and ANDed, clearing only this
					// member's bits; if the mask were 0x04, the complement would be 0xFB and a
					// byte of 0x07 would become 0x03.
					this.statusFlags &= (byte)~StatusFlagsValueType.Audio_Active;
				}
			}
		}
		//---------------------------------------------------
		[XmlElement(XML_MuteOn, IsNullable = false)]
		public bool MuteEnable
		{
			// Same test-and-mask pattern as AudioActive, applied to the Muted member.
			get { return ((this.StatusFlags & StatusFlagsValueType.Muted) == StatusFlagsValueType.Muted); }
			set
			{
				if (value == true)
				{
					this.statusFlags |= (byte)StatusFlagsValueType.Muted;
				}
				else
				{
					this.statusFlags &= (byte)~StatusFlagsValueType.Muted;
				}
			}
		}
		//---------------------------------------------------
		[XmlElement(XML_RepeatOn, IsNullable = false)]
		public bool RepeatEnabled
		{
			// Same pattern for the Repeating member; setting true twice leaves the byte unchanged.
			get { return ((this.StatusFlags & StatusFlagsValueType.Repeating) == StatusFlagsValueType.Repeating); }
			set
			{
				if (value == true)
				{
					this.statusFlags |= (byte)StatusFlagsValueType.Repeating;
				}
				else
				{
					this.statusFlags &= (byte)~StatusFlagsValueType.Repeating;
				}
			}
		}
		//---------------------------------------------------
		[XmlElement(XML_DiagOn, IsNullable = false)]
		public bool DiagnosticsActive
		{
			// Same pattern for Diagnostics_Active; its element name constant is private, unlike
			// the public names above.
			get { return ((this.StatusFlags & StatusFlagsValueType.Diagnostics_Active) == StatusFlagsValueType.Diagnostics_Active); }
			set
			{
				if (value == true)
				{
					this.statusFlags |= (byte)StatusFlagsValueType.Diagnostics_Active;
				}
				else
				{
					this.statusFlags &= (byte)~StatusFlagsValueType.Diagnostics_Active;
				}
			}
		}
		//---------------------------------------------------
		[XmlElement(XML_DioOn, IsNullable = false)]
		public bool DioAlertActive
		{
			// Same pattern for DIO_Alerts.
			get { return ((this.StatusFlags & StatusFlagsValueType.DIO_Alerts) == StatusFlagsValueType.DIO_Alerts); }
			set
			{
				if (value == true)
				{
					this.statusFlags |= (byte)StatusFlagsValueType.DIO_Alerts;
				}
				else
				{
					this.statusFlags &= (byte)~StatusFlagsValueType.DIO_Alerts;
				}
			}
		}
		//---------------------------------------------------
		[XmlElement(XML_AmpsOn, IsNullable = false)]
		public bool AmplifiersOn
		{
			// Same pattern for Amplifiers_On.
			get { return ((this.StatusFlags & StatusFlagsValueType.Amplifiers_On) == StatusFlagsValueType.Amplifiers_On); }
			set
			{
				if (value == true)
				{
					this.statusFlags |= (byte)StatusFlagsValueType.Amplifiers_On;
				}
				else
				{
					this.statusFlags &= (byte)~StatusFlagsValueType.Amplifiers_On;
				}
			}
		}
		//---------------------------------------------------
		[XmlElement(XML_FansOn, IsNullable = false)]
		public bool FansOn
		{
			// Same pattern for Fans_On.
			get { return ((this.StatusFlags & StatusFlagsValueType.Fans_On) == StatusFlagsValueType.Fans_On); }
			set
			{
				if (value == true)
				{
					this.statusFlags |= (byte)StatusFlagsValueType.Fans_On;
				}
				else
				{
					this.statusFlags &= (byte)~StatusFlagsValueType.Fans_On;
				}
			}
		}
		//---------------------------------------------------
		[XmlElement(XML_BatCharging, IsNullable = false)]
		public bool BatteriesCharging
		{
			// Same pattern for Batteries_Charging, the last of the eight flags written, parsed and
			// compared below.
			get { return ((this.StatusFlags & StatusFlagsValueType.Batteries_Charging) == StatusFlagsValueType.Batteries_Charging); }
			set
			{
				if (value == true)
				{
					this.statusFlags |= (byte)StatusFlagsValueType.Batteries_Charging;
				}
				else
				{
					this.statusFlags &= (byte)~StatusFlagsValueType.Batteries_Charging;
				}
			}
		}
		#endregion

		#region Constructors
		//---------------------------------------------------
		public StatusFlagsType()
			: base()
		{
			String methodName = "::StatusFlagsType()";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

			// Starts from the all-clear state.
			initializeProperties();
		}
		//---------------------------------------------------
		public StatusFlagsType(byte flags)
			: base()
		{
			String methodName = "::StatusFlagsType(byte)";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

			initializeProperties();
			// Assigned after initializeProperties, because that call zeroes the byte and would
			// otherwise wipe the passed flags.
			this.statusFlags = flags;
		}
		//---------------------------------------------------
		public StatusFlagsType(StatusFlagsType statusFlags)
			: base()
		{
			String methodName = "::StatusFlagsType(StatusFlagsType)";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

			initializeProperties();
			// A null source leaves the new instance at zero rather than throwing.
			if (statusFlags != null)
			{
				this.statusFlags = statusFlags.StatusFlagsRaw;
			}
		}
		#endregion

		#region Public Methods
		//---------------------------------------------------
		public StatusFlagsType Clone()
		{
			String methodName = "::Clone";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

			// The copy constructor copies the byte itself, so later changes to the clone do not
			// affect this instance.
			return new StatusFlagsType(this);
		}
		//---------------------------------------------------
		public override string ToString()
		{
			String methodName = "::ToString";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

			// Formats the enum view of the byte and turns each underscore into a space, so a name
			// such as Audio_Active reads as Audio Active.
			return this.StatusFlags.ToString().Replace('_', ' ');
		}
		//---------------------------------------------------
		public override bool Equals(object obj)
		{
			String methodName = "::Equals";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

			if (obj == null)
			{
				return false;
			}

			// Any object that is not a StatusFlagsType, or a type derived from it, falls out here
			// as unequal.
			StatusFlagsType value = obj as StatusFlagsType;
			if (value == null)
			{
				return false;
			}
			else
			{
				// Equality rests only on the raw byte, so two instances with identical bits
				// compare equal whatever their history.
				return this.equals(this, value);
			}
		}
		//---------------------------------------------------
		public virtual bool Equals(StatusFlagsType value)
		{
			String methodName = "::Equals";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

			// A null argument is never equal, matching the object overload.
			if (value == null)
			{
				return false;
			}
			else
			{
				return this.equals(this, value);
			}
		}
		//---------------------------------------------------
		public override int GetHashCode()
		{
			String methodName = "::GetHashCode";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

			// The hash comes from the flags value, matching what Equals compares.
			return this.statusFlags.GetHashCode();
		}
		#endregion

		#region Xml Parsing Methods
		//---------------------------------------------------
		public override void WriteXml(XmlWriter writer)
		{
			String methodName = "::WriteXml";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

			// Writes the eight flags in a fixed order; bool.ToString gives True or False, which
			// Boolean.Parse in ParseXml reads back.
			WriteString(writer, StatusFlagsType.XML_AudioOn, this.AudioActive.ToString());
			WriteString(writer, StatusFlagsType.XML_MuteOn, this.MuteEnable.ToString());
			WriteString(writer, StatusFlagsType.XML_RepeatOn, this.RepeatEnabled.ToString());
			WriteString(writer, StatusFlagsType.XML_DiagOn, this.DiagnosticsActive.ToString());
			WriteString(writer, StatusFlagsType.XML_DioOn, this.DioAlertActive.ToString());
			WriteString(writer, StatusFlagsType.XML_AmpsOn, this.AmplifiersOn.ToString());
			WriteString(writer, StatusFlagsType.XML_FansOn, this.FansOn.ToString());
			WriteString(writer, StatusFlagsType.XML_BatCharging, this.BatteriesCharging.ToString());
		}
		//---------------------------------------------------
		public Hashtable GetDifferences(StatusFlagsType data)
		{
			String methodName = "::GetDifferences";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

			// With nothing to compare against, every flag is reported, taken from the base
			// ToHashtable result.
			if (data == null)
			{
				return this.ToHashtable();
			}

			Hashtable differences = new Hashtable();

			// Each entry holds this instance's value under the flag's element name, and only for
			// flags that differ; if this has AudioOn true and data has it false, the table gets
			// AudioOn mapped to true.
			if (this.AudioActive != data.AudioActive)
			{
				differences.Add(StatusFlagsType.XML_AudioOn, this.AudioActive);
			}
			if (this.MuteEnable != data.MuteEnable)
			{
				differences.Add(StatusFlagsType.XML_MuteOn, this.MuteEnable);
			}
			if (this.RepeatEnabled != data.RepeatEnabled)
			{
				differences.Add(StatusFlagsType.XML_RepeatOn, this.RepeatEnabled);
			}
			if (this.DiagnosticsActive != data.DiagnosticsActive)
			{
				differences.Add(StatusFlagsType.XML_DiagOn, this.DiagnosticsActive);
			}
			if (this.DioAlertActive != data.DioAlertActive)
			{
				differences.Add(StatusFlagsType.XML_DioOn, this.DioAlertActive);
			}
			if (this.AmplifiersOn != data.AmplifiersOn)
			{
				differences.Add(StatusFlagsType.XML_AmpsOn, this.AmplifiersOn);
			}
			if (this.FansOn != data.FansOn)
			{
				differences.Add(StatusFlagsType.XML_FansOn, this.FansOn);
			}
			// Only the eight named flags are compared here, while Equals compares the whole byte,
			// so an empty table can come back for two instances that Equals treats as different.
			if (this.BatteriesCharging != data.BatteriesCharging)
			{
				differences.Add(StatusFlagsType.XML_BatCharging, this.BatteriesCharging);
			}

			// An empty table means all eight named flags match.
			return differences;
		}
		//---------------------------------------------------
		protected override void ParseXml(XmlReader reader)
		{
			String methodName = "::ParseXml";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

			String text = String.Empty;

			// Handles only the element the reader is positioned on; the caller is expected to call
			// this once per child element.
			switch (reader.Name)
			{
				case XML_AudioOn:
					text = this.GetXmlText(reader);
					// Boolean.Parse accepts true or false in any case with surrounding spaces and
					// throws FormatException for anything else, which leaves the flag unchanged.
					this.AudioActive = Boolean.Parse(text);
					Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, 16, className + methodName + ": " + reader.Name + ": " + text);
					break;
				case XML_MuteOn:
					text = this.GetXmlText(reader);
					this.MuteEnable = Boolean.Parse(text);
					Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, 16, className + methodName + ": " + reader.Name + ": " + text);
					break;
				case XML_RepeatOn:
					text = this.GetXmlText(reader);
					this.RepeatEnabled = Boolean.Parse(text);
					Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, 16, className + methodName + ": " + reader.Name + ": " + text);
					break;
				case XML_DiagOn:
					text = this.GetXmlText(reader);
					this.DiagnosticsActive = Boolean.Parse(text);
					Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, 16, className + methodName + ": " + reader.Name + ": " + text);
					break;
				case XML_DioOn:
					text = this.GetXmlText(reader);
					this.DioAlertActive = Boolean.Parse(text);
					Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, 16, className + methodName + ": " + reader.Name + ": " + text);
					break;
				case XML_AmpsOn:
					text = this.GetXmlText(reader);
					this.AmplifiersOn = Boolean.Parse(text);
					Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, 16, className + methodName + ": " + reader.Name + ": " + text);
					break;
				case XML_FansOn:
					text = this.GetXmlText(reader);
					this.FansOn = Boolean.Parse(text);
					Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, 16, className + methodName + ": " + reader.Name + ": " + text);
					break;
				case XML_BatCharging:
					text = this.GetXmlText(reader);
					this.BatteriesCharging = Boolean.Parse(text);
					Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, 16, className + methodName + ": " + reader.Name + ": " + text);
					break;
				default:
					// An unknown element only produces an error trace; no flag changes, and
					// GetXmlText is still called to include its text in the message.
					Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 2, className + methodName + ": " + reader.Value + ": " + this.GetXmlText(reader));
					break;
			}
		}
		//---------------------------------------------------
		protected override void ToHashtable(Hashtable hashtable)
		{
			String methodName = "::ToHashtable";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

			// Hashtable.Add throws ArgumentException on a key already present, so the table passed
			// in must not already hold any of these names.
			hashtable.Add(XML_AudioOn, this.AudioActive);
			hashtable.Add(XML_MuteOn, this.MuteEnable);
			hashtable.Add(XML_RepeatOn, this.RepeatEnabled);
			hashtable.Add(XML_DiagOn, this.DiagnosticsActive);
			hashtable.Add(XML_DioOn, this.DioAlertActive);
			hashtable.Add(XML_AmpsOn, this.AmplifiersOn);
			hashtable.Add(XML_FansOn, this.FansOn);
			hashtable.Add(XML_BatCharging, this.BatteriesCharging);
		}
		//---------------------------------------------------
		protected override void FromHashtable(DictionaryEntry entry)
		{
			String methodName = "::FromHashtable";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

			// The cast throws InvalidCastException if a key is not a string.
			String result = (String)entry.Key;

			switch (result)
			{
				case XML_AudioOn:
					// Unboxing throws InvalidCastException for a non-bool value and
					// NullReferenceException for a null one, so every value must be a boxed bool.
					this.AudioActive = (Boolean)entry.Value;
					break;
				case XML_MuteOn:
					this.MuteEnable = (Boolean)entry.Value;
					break;
				case XML_RepeatOn:
					this.RepeatEnabled = (Boolean)entry.Value;
					break;
				case XML_DiagOn:
					this.DiagnosticsActive = (Boolean)entry.Value;
					break;
				case XML_DioOn:
					this.DioAlertActive = (Boolean)entry.Value;
					break;
				case XML_AmpsOn:
					this.AmplifiersOn = (Boolean)entry.Value;
					break;
				case XML_FansOn:
					this.FansOn = (Boolean)entry.Value;
					break;
				case XML_BatCharging:
					this.BatteriesCharging = (Boolean)entry.Value;
					break;
				default:
					// Keys outside the eight names are traced as errors and otherwise ignored.
					Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 2, className + methodName);
					break;
			}
		}
		#endregion

		#region Private Methods
		//---------------------------------------------------
		private void initializeProperties()
		{
			String methodName = "::initializeProperties";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

			// Zero clears every flag; the constructors depend on this running before they copy any
			// value in.
			this.statusFlags = 0;
		}
		//---------------------------------------------------
		private bool equals(StatusFlagsType a, StatusFlagsType b)
		{
			String methodName = "::equals";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

			// Both arguments null counts as equal, one null as unequal.
			if (a == null && b == null)
			{
				return true;
			}
			else if (a == null || b == null)
			{
				return false;
			}
			else
			{
				// Compares the full byte, including any bits outside the eight named flags.
				if (a.StatusFlagsRaw != b.StatusFlagsRaw)
				{
					return false;
				}
				else
				{
					return true;
				}
			}
		}
		#endregion
	}
}
