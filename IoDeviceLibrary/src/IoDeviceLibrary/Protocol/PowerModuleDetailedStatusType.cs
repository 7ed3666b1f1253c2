/*
 * Holds a power module's detailed status and moves it between four forms: a fixed 12-byte binary
 * frame (FromArray, ToArray), XML elements (WriteXml, ParseXml), a Hashtable keyed by the XML
 * element names (ToHashtable, FromHashtable, GetDifferences) and a display string. Each form reads
 * or writes the same five properties, and the fault flags travel as the raw 32-bit word of a
 * PowerModuleFaultsType. The constructors chain to the parameterless one, which runs
 * InitializeProperties, so values are reset before anything is copied in. The virtual members are
 * where a derived type can add its own fields.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;

using CommonLibrary;
using CommonLibrary.Protocol;
using CommonLibrary.Protocol.JSON;

namespace IoDeviceLibrary.Protocol
{
	/// <summary>
	/// The detailed status every power module reports (inverter, charge controller, battery
	/// monitor): operational status, state flags, fault flags, battery voltage and charge. The
	/// frame is DATA_LENGTH bytes, low byte first: status (1), state (4), faults (4), battery
	/// voltage in tenths of a volt (2), battery percent (1). Derived types append their fields.
	/// </summary>
	[XmlRoot("PowerModuleDetailedStatus")]
	[ComVisible(false)]
	public class PowerModuleDetailedStatusType : JsonSerializableBase, IPowerModuleDetailedStatusType
	{
		private const string className = "PowerModuleDetailedStatusType";

		/// <summary>
		/// The number of bytes of the base frame.
		/// </summary>
		public const int DATA_LENGTH = 12;

		/// <summary>
		/// These names serve both as XML element names and as Hashtable keys, so renaming one
		/// changes both formats and stops older data from being read into that member.
		/// </summary>
		protected const string XML_Status = "Status";
		protected const string XML_State = "State";
		protected const string XML_FaultDetail = "Faults";
		protected const string XML_BatteryVoltage = "VBat";
		protected const string XML_BatteryPercent = "BatPercent";

		public int Length { get; protected set; }

		public OperationalStatusType Status { get; set; }

		public PowerModuleFaultsType FaultDetail { get; set; }

		/// <summary>
		/// The raw fault flags of FaultDetail.
		/// </summary>
		public uint FaultDetailRaw
		{
			get { return FaultDetail.FaultsRaw; }
			// Setting the raw word replaces FaultDetail with a new object rather than changing the
			// current one, so a reference held to the old FaultDetail keeps its old flags.
			set { FaultDetail = new PowerModuleFaultsType(value); }
		}

		public uint State { get; set; }

		public double BatteryVoltage { get; set; }

		public uint BatteryPercent { get; set; }

		public PowerModuleDetailedStatusType()
			: base()
		{
			string methodName = "::PowerModuleDetailedStatusType()";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

			InitializeProperties();
		}

		public PowerModuleDetailedStatusType(OperationalStatusType status, uint state, uint faultDetail, double batteryVoltage, uint batteryPercent)
			: this()
		{
			Status = status;
			State = state;
			FaultDetail = new PowerModuleFaultsType(faultDetail);
			BatteryVoltage = batteryVoltage;
			BatteryPercent = batteryPercent;
		}

		public PowerModuleDetailedStatusType(IPowerModuleDetailedStatusType details)
			: this()
		{
			// A null source leaves the defaults in place.
			if (details == null) return;
			Status = details.Status;
			State = details.State;
			// Copying into a new PowerModuleFaultsType keeps the copy from sharing the source's
			// fault object; a null FaultDetail on the source becomes a zero word.
			FaultDetail = new PowerModuleFaultsType(details.FaultDetail);
			BatteryVoltage = details.BatteryVoltage;
			BatteryPercent = details.BatteryPercent;
		}

		/// <summary>
		/// The enumeration the State flags are named by; derived modules name their own.
		/// </summary>
		protected virtual Type GetPowerModuleStateType()
		{
			return typeof(PowerModuleStateType);
		}

		public override string ToString()
		{
			// State is shown through the enum that GetPowerModuleStateType names, so it reads as
			// member names where the bits match and as a number otherwise.
			return "Status=" + Status
				+ ", State=" + Enum.Format(GetPowerModuleStateType(), Enum.ToObject(GetPowerModuleStateType(), State), "G")
				+ ", Faults=" + FaultDetail
				+ ", BatteryVoltage=" + BatteryVoltage
				+ ", BatteryPercent=" + BatteryPercent;
		}

		public override bool Equals(object obj)
		{
			return Equals(this, obj as PowerModuleDetailedStatusType);
		}

		protected virtual bool Equals(PowerModuleDetailedStatusType a, PowerModuleDetailedStatusType b)
		{
			if (ReferenceEquals(a, b)) return true;
			if (a is null || b is null) return false;
			// A derived type overrides this to compare its own fields, and Equals(object) reaches
			// that override through the virtual call.
			return a.Status == b.Status && a.State == b.State && a.FaultDetail.Equals(b.FaultDetail)
				&& a.BatteryVoltage == b.BatteryVoltage && a.BatteryPercent == b.BatteryPercent;
		}

		public override int GetHashCode()
		{
			// The hash mixes only State, the fault word and BatteryPercent, which Equals also
			// compares, so equal objects hash alike.
			return (int)State ^ (int)FaultDetail.FaultsRaw ^ (int)BatteryPercent;
		}

		public override void WriteXml(XmlWriter writer)
		{
			writer.WriteElementString(XML_Status, Status.ToString());
			writer.WriteElementString(XML_State, State.ToString());
			writer.WriteElementString(XML_FaultDetail, FaultDetail.FaultsRaw.ToString());
			// Double.ToString here and Double.Parse in ParseXml both use the current culture, so
			// the voltage text reads back only under the same culture settings.
			writer.WriteElementString(XML_BatteryVoltage, BatteryVoltage.ToString());
			writer.WriteElementString(XML_BatteryPercent, BatteryPercent.ToString());
		}

		/// <summary>
		/// The members that differ from data under their XML names; all of them when data is null.
		/// </summary>
		public virtual Hashtable GetDifferences(IPowerModuleDetailedStatusType data)
		{
			Hashtable hashtable = new Hashtable();
			// With nothing to compare against, every member is reported, the same set ToHashtable
			// fills.
			if (data == null) { ToHashtable(hashtable); return hashtable; }
			if (Status != data.Status) hashtable.Add(XML_Status, Status);
			if (State != data.State) hashtable.Add(XML_State, State);
			if (!FaultDetail.Equals(data.FaultDetail)) hashtable.Add(XML_FaultDetail, FaultDetail.FaultsRaw);
			if (BatteryVoltage != data.BatteryVoltage) hashtable.Add(XML_BatteryVoltage, BatteryVoltage);
			if (BatteryPercent != data.BatteryPercent) hashtable.Add(XML_BatteryPercent, BatteryPercent);
			return hashtable;
		}

		/// <summary>
		/// Reads the base frame at startIndex; returns the number of bytes read.
		/// </summary>
		public virtual int FromArray(byte[] data, int startIndex)
		{
			// data must hold DATA_LENGTH bytes from startIndex; a shorter buffer throws partway
			// through, after the fields read before that point have already changed.
			int index = startIndex;
			Status = (OperationalStatusType)data[index++];
			State = BitConverter.ToUInt32(data, index);
			index += 4;
			FaultDetail = new PowerModuleFaultsType(BitConverter.ToUInt32(data, index));
			index += 4;
			// The voltage is a signed count of tenths: raw 500 gives 50.0 V and raw -5 gives -0.5
			// V.
			BatteryVoltage = BitConverter.ToInt16(data, index) / 10.0;
			index += 2;
			BatteryPercent = data[index++];
			return index - startIndex;
		}

		public virtual byte[] ToArray()
		{
			byte[] data = new byte[DATA_LENGTH];
			data[0] = (byte)Status;
			BitConverter.GetBytes(State).CopyTo(data, 1);
			BitConverter.GetBytes(FaultDetail.FaultsRaw).CopyTo(data, 5);
			// Rounding before the cast turns 12.34 V into 123, which reads back as 12.3 V; values
			// beyond about ±3276.7 V do not fit the 16-bit field.
			BitConverter.GetBytes((short)Math.Round(BatteryVoltage * 10.0)).CopyTo(data, 9);
			// Only the low 8 bits of BatteryPercent are kept, so 300 would be written as 44.
			data[11] = (byte)BatteryPercent;
			return data;
		}

		public virtual IPowerModuleDetailedStatusType Clone()
		{
			// This builds the base type, so a derived type must override it to keep its extra
			// fields in the clone.
			return new PowerModuleDetailedStatusType(this);
		}

		/// <summary>
		/// An override in a derived type runs from the base constructor, before that derived type's
		/// own constructor body.
		/// </summary>
		protected virtual void InitializeProperties()
		{
			ReadXmlEndElementName = "PowerModuleDetailedStatus";
			Length = DATA_LENGTH;
			Status = OperationalStatusType.INACTIVE;
			State = 0;
			FaultDetail = new PowerModuleFaultsType();
			BatteryVoltage = 0;
			BatteryPercent = 0;
		}

		protected override void ParseXml(XmlReader reader)
		{
			switch (reader.Name)
			{
				case XML_Status:
					// Enum.Parse accepts the member name that WriteXml writes, and also a plain
					// number.
					Status = (OperationalStatusType)Enum.Parse(typeof(OperationalStatusType), GetXmlText(reader));
					break;
				case XML_State:
					State = UInt32.Parse(GetXmlText(reader));
					break;
				case XML_FaultDetail:
					FaultDetail = new PowerModuleFaultsType(UInt32.Parse(GetXmlText(reader)));
					break;
				case XML_BatteryVoltage:
					BatteryVoltage = Double.Parse(GetXmlText(reader));
					break;
				case XML_BatteryPercent:
					BatteryPercent = UInt32.Parse(GetXmlText(reader));
					break;
				default:
					// Unknown elements are skipped whole, so XML with extra elements still loads.
					reader.Skip();
					break;
			}
		}

		protected override void ToHashtable(Hashtable hashtable)
		{
			hashtable.Add(XML_Status, Status);
			hashtable.Add(XML_State, State);
			hashtable.Add(XML_FaultDetail, FaultDetail.FaultsRaw);
			hashtable.Add(XML_BatteryVoltage, BatteryVoltage);
			hashtable.Add(XML_BatteryPercent, BatteryPercent);
		}

		protected override void FromHashtable(DictionaryEntry entry)
		{
			// Keys with no case are ignored, and a table from GetDifferences changes only the
			// members it holds.
			switch ((string)entry.Key)
			{
				case XML_Status: Status = (OperationalStatusType)Enum.Parse(typeof(OperationalStatusType), entry.Value.ToString()); break;
				case XML_State: State = Convert.ToUInt32(entry.Value); break;
				case XML_FaultDetail: FaultDetail = new PowerModuleFaultsType(Convert.ToUInt32(entry.Value)); break;
				case XML_BatteryVoltage: BatteryVoltage = Convert.ToDouble(entry.Value); break;
				case XML_BatteryPercent: BatteryPercent = Convert.ToUInt32(entry.Value); break;
			}
		}
	}
}
