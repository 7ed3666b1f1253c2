/*
 * Extends the generic power module detailed status with seven Meanwell readings: utility, solar,
 * output and DC bus voltages, output frequency, load percent and temperature. Overrides call the
 * base version for the base fields and handle the readings themselves; in the byte array, the XML
 * output and the hashtable the base part comes first. The binary form appends 13 bytes after the
 * base bytes, and XML and hashtable entries use the XML_ names as keys, so ToHashtable,
 * FromHashtable, GetDifferences, WriteXml and ParseXml must share them. Equality, cloning and
 * copying cover the readings only when both sides are this Meanwell type.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;

using CommonLibrary;
using CommonLibrary.Protocol;

using IoDeviceLibrary.Protocol;

namespace IoDeviceLibrary.Protocol.Meanwell
{
	[XmlRoot("PowerModuleDetailedStatus")]
	[ComVisible(false)]
	public class PowerModuleDetailedStatusType : IoDeviceLibrary.Protocol.PowerModuleDetailedStatusType
	{
		private const string className = "PowerModuleDetailedStatusType";
		/// <summary>
		/// Bytes added after the base data: six Int16 readings at two bytes each plus LoadPercent
		/// as one byte, 6*2+1 = 13; FromArray and ToArray must match it.
		/// </summary>
		private const int MEANWELL_DATA_LENGTH = 13;

		/// <summary>
		/// Hides the base constant; InitializeProperties stores it in Length, while code that names
		/// DATA_LENGTH through the base class still gets the base value.
		/// </summary>
		public new const int DATA_LENGTH = 25;

		private const string XML_OutputVoltage = "VOut";
		private const string XML_UtilityVoltage = "VUtil";
		private const string XML_SolarVoltage = "VSolar";
		private const string XML_OutputFrequency = "FOut";
		private const string XML_LoadPercent = "LoadPercent";
		private const string XML_DcBusVoltage = "DcBusVoltage";
		private const string XML_Temperature = "Temp";

		/// <summary>
		/// The XmlElement names match the constants used by WriteXml and ParseXml, so
		/// attribute-driven and hand-written XML share element names.
		/// </summary>
		[XmlElement(XML_OutputVoltage, IsNullable = false)]
		public double OutputVoltage { get; set; }

		[XmlElement(XML_UtilityVoltage, IsNullable = false)]
		public double UtilityVoltage { get; set; } 

		[XmlElement(XML_SolarVoltage, IsNullable = false)]
		public double SolarVoltage { get; set; } 

		[XmlElement(XML_OutputFrequency, IsNullable = false)]
		public double OutputFrequency { get; set; } 

		[XmlElement(XML_LoadPercent, IsNullable = false)]
		public uint LoadPercent { get; set; } 

		[XmlElement(XML_Temperature, IsNullable = false)]
		public double Temperature { get; set; }

		[XmlElement(XML_DcBusVoltage, IsNullable = false)]
		public double DcBusVoltage { get; set; }

		public PowerModuleDetailedStatusType() {
			string method = "::PowerModuleDetailedStatusType()";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (uint)MeanwellManager.Event.CTOR, className + method); 
		}
		
		/// <summary>
		/// Passes every argument to the base; the seven readings are not set here.
		/// </summary>
		public PowerModuleDetailedStatusType(
			OperationalStatusType status, 
			uint state, 
			uint faultDetail,
			double batteryVoltage, 
			uint batteryPercent) :
			base(
				status, 
				state, 
				faultDetail,
				batteryVoltage, 
				batteryPercent) {

			string method = "::PowerModuleDetailedStatusType()";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (uint)MeanwellManager.Event.CTOR, className + method); 


		}
		
		/// <summary>
		/// Base fields go to the base, and the seven readings are stored as given with no range
		/// check.
		/// </summary>
		public PowerModuleDetailedStatusType(
			OperationalStatusType status, 
			uint state, 
			uint faultDetail,
			double batteryVoltage, 
			uint batteryPercent,
			double outputVoltage, 
			double temperature, 
			double utilityVoltage,
			double solarVoltage, 
			double outputFrequency, 
			uint loadPercent, 
			double dcBusVoltage) :
			base(
				status, 
				state, 
				faultDetail,
				batteryVoltage, 
				batteryPercent) {

			string method = "::PowerModuleDetailedStatusType()";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (uint)MeanwellManager.Event.CTOR, className + method); 

			OutputVoltage = outputVoltage;
			UtilityVoltage = utilityVoltage;
			SolarVoltage = solarVoltage;
			OutputFrequency = outputFrequency; 
			LoadPercent = loadPercent; 
			Temperature = temperature;
			DcBusVoltage = dcBusVoltage;
		}
		
		/// <summary>
		/// Copies the base part through base(details); the readings are copied only when details is
		/// this Meanwell type and are otherwise left untouched, for example when built from a
		/// generic status.
		/// </summary>
		public PowerModuleDetailedStatusType(IPowerModuleDetailedStatusType details) :
			base(details) {
			string method = "::PowerModuleDetailedStatusType(PowerModuleDetailedStatusType)";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (uint)MeanwellManager.Event.CTOR, className + method); 

			PowerModuleDetailedStatusType serviceDetails = details as PowerModuleDetailedStatusType;
			if (serviceDetails == null) return;

			OutputVoltage = serviceDetails.OutputVoltage;
			OutputFrequency = serviceDetails.OutputFrequency;
			UtilityVoltage = serviceDetails.UtilityVoltage;
			SolarVoltage = serviceDetails.SolarVoltage;
			LoadPercent = serviceDetails.LoadPercent;
			Temperature = serviceDetails.Temperature;
			DcBusVoltage = serviceDetails.DcBusVoltage;
		}

		/// <summary>
		/// FaultDetailRaw and State are cast to enum types so their values print by enum member
		/// name where one matches.
		/// </summary>
		public override string ToString()
		{
			string method = "::ToString";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (uint)MeanwellManager.Event.CTOR, className + method); 

			return "Status: " + Status.ToString() +
				", Faults: " + ((PowerModuleFaultFlagsValueType)FaultDetailRaw).ToString() +
				", State: " + ((QFlagValuesType)State).ToString() +
				", VBatt: " + BatteryVoltage.ToString() +
				", BattPercent: " + BatteryPercent.ToString() +
				", VUtil: " + UtilityVoltage.ToString() +
				", VSolar: " + SolarVoltage.ToString() +
				", VOut: " + OutputVoltage.ToString() +
				", FOut: " + OutputFrequency.ToString() +
				", LoadPercent: " + LoadPercent.ToString() +
				", Temp: " + Temperature.ToString() +
				", DcBusVoltage: " + DcBusVoltage.ToString();
		}

		public override bool Equals(object obj)
		{
			string method = "::Equals";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (uint)MeanwellManager.Event.CTOR, className + method); 

			// Requires the exact same runtime type, so a subclass instance never equals a plain
			// instance of this class.
			if (obj == null) return false;
			if (GetType() != obj.GetType()) return false;

			PowerModuleDetailedStatusType value = obj as PowerModuleDetailedStatusType;
			if (value == null) return false;

			// Resolves to the protected two-argument Equals, which the override below handles.
			return Equals(this, value);
		}

		public virtual bool Equals(PowerModuleDetailedStatusType value)
		{
			string method = "::Equals";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (uint)MeanwellManager.Event.CTOR, className + method);

			if (value == null) return false;
			// Same exact-type rule as the object overload, so a derived-type argument is treated
			// as unequal.
			if (GetType() != value.GetType()) return false;

			return Equals(this, value);
		}

		public override int GetHashCode()
		{
			string method = "::GetHashCode";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (uint)MeanwellManager.Event.CTOR, className + method);

			// Only the base hash, offset by one; statuses that differ only in the seven readings
			// share a hash code.
			return base.GetHashCode() + 1;
		}

		public override void WriteXml(XmlWriter writer)
		{ 
			string method = "::WriteXml";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (uint)MeanwellManager.Event.CTOR, className + method);

			// Base elements are written first; each reading is formatted with the current culture,
			// which Double.Parse in ParseXml also uses.
			base.WriteXml(writer);

			WriteString(writer, XML_UtilityVoltage, UtilityVoltage.ToString());
			WriteString(writer, XML_SolarVoltage, SolarVoltage.ToString());
			WriteString(writer, XML_OutputVoltage, OutputVoltage.ToString());
			WriteString(writer, XML_OutputFrequency, OutputFrequency.ToString());
			WriteString(writer, XML_LoadPercent, LoadPercent.ToString());
			WriteString(writer, XML_Temperature, Temperature.ToString());
			WriteString(writer, XML_DcBusVoltage, DcBusVoltage.ToString());
		}

		/// <summary>
		/// Returns only entries that differ, keyed by XML name and holding this object's values.
		/// </summary>
		public override Hashtable GetDifferences(IPowerModuleDetailedStatusType data)
		{
			string method = "::GetDifferences";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (uint)MeanwellManager.Event.CTOR, className + method);

			// With nothing to compare against, every field is reported through ToHashtable().
			if (data == null) return ToHashtable(); 
			Hashtable difference = base.GetDifferences(data);

			PowerModuleDetailedStatusType other = data as PowerModuleDetailedStatusType;
			// The other status lacks the Meanwell readings, so all seven count as differing.
			// Hashtable.Add throws on a duplicate key, so these names must not also be used by the
			// base.
			if (other == null) 
			{
				difference.Add(XML_UtilityVoltage, UtilityVoltage);
				difference.Add(XML_SolarVoltage, SolarVoltage);
				difference.Add(XML_OutputVoltage, OutputVoltage);
				difference.Add(XML_OutputFrequency, OutputFrequency);
				difference.Add(XML_LoadPercent, LoadPercent);
				difference.Add(XML_Temperature, Temperature);
				difference.Add(XML_DcBusVoltage, DcBusVoltage);
				return difference; 
			}
			
			// Doubles are compared exactly, so 229.9 against 230.0 counts as a difference.
			if (UtilityVoltage != other.UtilityVoltage) 
				difference.Add(XML_UtilityVoltage, UtilityVoltage);

			if (SolarVoltage != other.SolarVoltage) 
				difference.Add(XML_SolarVoltage, SolarVoltage);

			if (OutputVoltage != other.OutputVoltage) 
				difference.Add(XML_OutputVoltage, OutputVoltage);

			if (OutputFrequency != other.OutputFrequency) 
				difference.Add(XML_OutputFrequency, OutputFrequency);

			if (LoadPercent != other.LoadPercent) 
				difference.Add(XML_LoadPercent, LoadPercent);

			if (Temperature != other.Temperature) 
				difference.Add(XML_Temperature, Temperature);

			if (DcBusVoltage != other.DcBusVoltage) 
				difference.Add(XML_DcBusVoltage, DcBusVoltage);

			return difference;
		}

		public override int FromArray(byte[] data, int startIndex)
		{
			string method = "::FromArray";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (uint)MeanwellManager.Event.CTOR, className + method);

			// base.FromArray returns the bytes it consumed, so index lands right after the base
			// data.
			int index = startIndex + base.FromArray(data, startIndex);
			try
			{
				Int16 value;

				// BitConverter reads each Int16 in platform byte order; ToArray writes low byte
				// first, so the two agree on little-endian machines. Solar, temperature and DC bus
				// values come in tenths: bytes 0x7B 0x01 give 379, stored as 37.9.
				value = BitConverter.ToInt16(data, index); UtilityVoltage = value; index += 2;
				value = BitConverter.ToInt16(data, index); SolarVoltage = (double)value / 10.0; index += 2;
				value = BitConverter.ToInt16(data, index); OutputVoltage = value; index += 2;
				value = BitConverter.ToInt16(data, index); OutputFrequency = value; index += 2;
				LoadPercent = (uint)(data[index++]);
				value = BitConverter.ToInt16(data, index); Temperature = (double)value / 10.0; index += 2;
				value = BitConverter.ToInt16(data, index); DcBusVoltage = (double)value / 10.0; index += 2; 

			}
			catch (Exception ex)
			{ 
				// Reading past the end of data throws; the error is logged and not rethrown, and
				// readings read before it stay set.
				Debugging.TRACE_EVENT(TraceEventType.Error, (uint)MeanwellManager.Event.ERROR, className + method + ": " + ex.Message);
			}

			// Counts consumed bytes including the base part; after a failure it is less than the
			// base length plus 13.
			return index - startIndex;
		}

		public override byte[] ToArray()
		{
			string method = "::ToArray";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (uint)MeanwellManager.Event.CTOR, className + method);

			byte[] baseStatus = base.ToArray(); 

			// Sized as the base bytes plus the 13 Meanwell bytes; the loop copies the base bytes
			// unchanged to the front.
			byte[] status = new byte[baseStatus.Length + MEANWELL_DATA_LENGTH];

			int index = 0;

			for(; index < baseStatus.Length; index++)
			{
				status[index] = baseStatus[index];
			}

			Int16 value;

			// Each reading is truncated to Int16 and stored low byte first. Example: Temperature
			// -5.0 gives -50, written as 0xCE 0xFF and read back as -5.0; 25.67 gives 256 and
			// reads back as 25.6.
			value = (Int16)UtilityVoltage; status[index++] = (byte)value; status[index++] = (byte)(value >> 8);
			value = (Int16)(SolarVoltage * 10.0); status[index++] = (byte)value; status[index++] = (byte)(value >> 8);
			value = (Int16)OutputVoltage; status[index++] = (byte)value; status[index++] = (byte)(value >> 8);
			value = (Int16)OutputFrequency; status[index++] = (byte)value; status[index++] = (byte)(value >> 8);
			// LoadPercent travels as one byte, so only 0 to 255 round-trip; the cast keeps the low
			// eight bits, turning 300 into 44.
			value = (byte)LoadPercent; status[index++] = (byte)value;
			value = (Int16)(Temperature * 10.0); status[index++] = (byte)value; status[index++] = (byte)(value >> 8);
			value = (Int16)(DcBusVoltage * 10.0); status[index++] = (byte)value; status[index++] = (byte)(value >> 8);

			return status;
		}

		#region Common Procedures

		public override IPowerModuleDetailedStatusType Clone()
		{
			string method = "::Clone";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (uint)MeanwellManager.Event.CTOR, className + method);

			// The copy constructor sees this Meanwell type, so the clone carries the readings too.
			return new PowerModuleDetailedStatusType(this);
		}

		protected override void InitializeProperties()
		{
			string method = "::InitializeProperties";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (uint)MeanwellManager.Event.CTOR, className + method);

			// Base properties are initialised first so the Length set here replaces the base
			// value.
			base.InitializeProperties();

			Length = DATA_LENGTH;

			UtilityVoltage = 0.0;
			SolarVoltage = 0.0;
			OutputVoltage = 0.0;
			OutputFrequency = 0.0;
			LoadPercent = 0;
			Temperature = 0.0;
			DcBusVoltage = 0.0;
		}
		
		protected override bool Equals(IoDeviceLibrary.Protocol.PowerModuleDetailedStatusType a, IoDeviceLibrary.Protocol.PowerModuleDetailedStatusType b)
		{
			string method = "::Equals";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (uint)MeanwellManager.Event.CTOR, className + method);

			// Base fields are checked first; then both must be this Meanwell type before the
			// readings are compared exactly.
			if (!base.Equals(a, b)) return false;
			if ((!(a is PowerModuleDetailedStatusType)) || (!(b is PowerModuleDetailedStatusType))) return false;

			PowerModuleDetailedStatusType st1 = a as PowerModuleDetailedStatusType;
			PowerModuleDetailedStatusType st2 = b as PowerModuleDetailedStatusType;
			
			if (st1.UtilityVoltage != st2.UtilityVoltage) return false;
			if (st1.SolarVoltage != st2.SolarVoltage) return false;
			if (st1.OutputVoltage != st2.OutputVoltage) return false;
			if (st1.OutputFrequency != st2.OutputFrequency) return false;
			if (st1.LoadPercent != st2.LoadPercent) return false;
			if (st1.Temperature != st2.Temperature) return false;
			if (st1.DcBusVoltage != st2.DcBusVoltage) return false;
			
			return true;
		}

		protected override void ParseXml(XmlReader reader)
		{
			string method = "::ParseXml";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (uint)MeanwellManager.Event.CTOR, className + method);

			string value = string.Empty;

			// Picks the reading by element name, and names not listed fall through to the base.
			// Double.Parse and uint.Parse throw on text they cannot read, and nothing here catches
			// it.
			switch(reader.Name)
			{
				case XML_UtilityVoltage:
				    value = GetXmlText(reader);
					UtilityVoltage = Double.Parse(value);
					Debugging.TRACE_EVENT(TraceEventType.Information, (uint)MeanwellManager.Event.CTOR, className + method + ": " + reader.Name + ": " + value);
					break;

				case XML_SolarVoltage:
				    value = GetXmlText(reader);
					SolarVoltage = Double.Parse(value);
					Debugging.TRACE_EVENT(TraceEventType.Information, (uint)MeanwellManager.Event.CTOR, className + method + ": " + reader.Name + ": " + value);
					break;

				case XML_OutputVoltage:
				    value = GetXmlText(reader);
					OutputVoltage = Double.Parse(value);
					Debugging.TRACE_EVENT(TraceEventType.Information, (uint)MeanwellManager.Event.CTOR, className + method + ": " + reader.Name + ": " + value);
					break;

				case XML_OutputFrequency:
				    value = GetXmlText(reader);
					OutputFrequency = Double.Parse(value);
					Debugging.TRACE_EVENT(TraceEventType.Information, (uint)MeanwellManager.Event.CTOR, className + method + ": " + reader.Name + ": " + value);
					break;

				case XML_LoadPercent:
				    value = GetXmlText(reader);
					// uint.Parse rejects negative or fractional text such as "-1" or "42.5".
					LoadPercent = uint.Parse(value);
					Debugging.TRACE_EVENT(TraceEventType.Information, (uint)MeanwellManager.Event.CTOR, className + method + ": " + reader.Name + ": " + value);
					break;

				case XML_Temperature:
				    value = GetXmlText(reader);
					Temperature = Double.Parse(value);
					Debugging.TRACE_EVENT(TraceEventType.Information, (uint)MeanwellManager.Event.CTOR, className + method + ": " + reader.Name + ": " + value);
					break;

				case XML_DcBusVoltage:
				    value = GetXmlText(reader);
					DcBusVoltage = Double.Parse(value);
					Debugging.TRACE_EVENT(TraceEventType.Information, (uint)MeanwellManager.Event.CTOR, className + method + ": " + reader.Name + ": " + value);
					break;
				
				default:
					base.ParseXml(reader); 
					break;
			}
		}

        protected override void ToHashtable(Hashtable hashtable)
        {
			string method = "::ToHashtable";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (uint)MeanwellManager.Event.CTOR, className + method);

			base.ToHashtable(hashtable);

			// Each Add throws if the table already holds that key, so a table passed in must not
			// contain these names yet.
			hashtable.Add(XML_UtilityVoltage, UtilityVoltage);
			hashtable.Add(XML_SolarVoltage, SolarVoltage);
			hashtable.Add(XML_OutputVoltage, OutputVoltage);
			hashtable.Add(XML_OutputFrequency, OutputFrequency);
			hashtable.Add(XML_LoadPercent, LoadPercent);
			hashtable.Add(XML_Temperature, Temperature);
			hashtable.Add(XML_DcBusVoltage, DcBusVoltage);
		}


		/// <summary>
		/// Keys are the XML_ names written by ToHashtable, and the (string) cast throws for a
		/// non-string key. LoadPercent example: a boxed double 42.7 becomes 42.
		/// </summary>
		protected override void FromHashtable(DictionaryEntry entry)
		{
			string method = "::FromHashtable";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (uint)MeanwellManager.Event.CTOR, className + method);

			// Unboxing needs the exact boxed type. Every recognised entry must hold a double,
			// except LoadPercent, which may hold a uint or a double that is converted to uint.
			switch ((string)entry.Key)
			{
				case XML_UtilityVoltage: UtilityVoltage = (double)entry.Value; break;
				case XML_SolarVoltage: SolarVoltage = (double)entry.Value; break;
				case XML_OutputVoltage: OutputVoltage = (double)entry.Value; break;
				case XML_OutputFrequency: OutputFrequency = (double)entry.Value; break;
				case XML_LoadPercent: LoadPercent = entry.Value is uint ? (uint)entry.Value : (uint)(double)entry.Value; break;
				case XML_Temperature: Temperature = (double)entry.Value; break;
				case XML_DcBusVoltage: DcBusVoltage = (double)entry.Value; break;
				default: base.FromHashtable(entry); break;
			}
		}

		#endregion
	}
}
