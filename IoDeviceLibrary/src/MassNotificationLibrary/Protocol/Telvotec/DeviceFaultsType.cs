using System;
using System.Xml;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Collections;


using CommonLibrary;


using Protocols = CommonLibrary.Protocol;
using MassNotificationLibrary.Protocol.Telvotec;


namespace MassNotificationLibrary.Protocol.Telvotec
{
	/// <summary>
	/// Device fault flags as defined in the API.
	/// </summary>
	/// <remarks>
	/// An XmLRoot attribute is needed to differentiate this type from others.
	/// By default, serialization of  generic boolean array used the same root as did other members.
	/// </remarks>
    [XmlRoot ("DeviceFaults")]
    [System.Runtime.InteropServices.ComVisible (false)]
    public class DeviceFaultsType : Protocols.JSON.JsonSerializableBase
	{
		#region constants

		/// <summary>
		/// Serialized class name string.
		/// </summary>
		const string className = "FaultFlagsType";

		/// <summary>
		/// XML string used to identify a group of data.
		/// </summary>
		public const string XML_DeviceFaults = "DeviceFaults";

        /// <summary>
        /// Amplifier1 XML string constant.
        /// </summary>
		const string XML_Amp1 = "Amp1";

        /// <summary>
        /// Amplifier2 XML string constant.
        /// </summary>
		const string XML_Amp2 = "Amp2";

        /// <summary>
        /// Amplifier3 XML string constant.
        /// </summary>
		const string XML_Amp3 = "Amp3";

        /// <summary>
        /// Amplifier4 XML string constant.
        /// </summary>
		const string XML_Amp4 = "Amp4";

        /// <summary>
        /// Amplifier5 XML string constant.
        /// </summary>
		const string XML_Amp5 = "Amp5";

        /// <summary>
        /// Amplifier6 XML string constant.
        /// </summary>
		const string XML_Amp6 = "Amp6";

        /// <summary>
        /// Amplifier7 XML string constant.
        /// </summary>
		const string XML_Amp7 = "Amp7";

        /// <summary>
        /// Amplifier8 XML string constant.
        /// </summary>
		const string XML_Amp8 = "Amp8";

        /// <summary>
        /// Amplifier9 XML string constant.
        /// </summary>
		const string XML_Amp9 = "Amp9";

        /// <summary>
        /// Amplifier10 XML string constant.
        /// </summary>
		const string XML_Amp10 = "Amp10";

		/// <summary>
		/// Host communication device XML string constant.
		/// </summary>
		const string XML_HostComm = "HostComm";

        /// <summary>
        /// Data acquisition module XML string constant.
        /// </summary>
		const string XML_Dam = "Dam";

        /// <summary>
        /// Temperature sensor XML string constant.
        /// </summary>
		const string XML_TempSensor = "TempSensor";

        /// <summary>
        /// Power module XML string constant.
        /// </summary>
		const string XML_PowerModule = "PwrModule";

        /// <summary>
        /// Satellite terminal XML string constant.
        /// </summary>
		const string XML_SatelliteTerminal = "SatTerm";

        /// <summary>
        /// Watchdog timer use XML string constant.
        /// </summary>
		const string XML_WatchdogTimer = "WatchdogTimer";

        /// <summary>
        /// Audio output hardware XML string constant.
        /// </summary>
		const string XML_AudioOutputHardware = "AudioOutputHardware";

		/// <summary>
		/// One flag per bit of the uint raw value, so this must equal the bit width of
		/// deviceFaultsRaw.
		/// </summary>
		const int COUNT = 32;

		#endregion

		/// <summary>
		/// Possible device faults.
		/// </summary>
		[Flags]
		public enum DeviceFaultsIndexType : int
		{
			//WARNING: the names of the following must correspond to symbols defined in the API document
			Amplifier1 = 0x000000000,
			/// <summary>
			/// The enum values are bit positions used as indexer arguments, not bit masks.
			/// Amplifier1 is 0 even though the type carries the Flags attribute, so these values
			/// must not be combined with OR.
			/// </summary>
			Amplifier2 = 0x000000001,
			Amplifier3 = 0x000000002,
			Amplifier4 = 0x000000003,
			HostCommunicationsDevice = 0x000000004,
			DataAcquisitionModule = 0x000000005,
			TemperatureSensor = 0x000000006,
			/// <summary>
			/// Position 7 is left unused between the temperature sensor and the power module. The
			/// amplifier bits therefore do not run continuously: amplifiers 1 to 4 are at 0 to 3
			/// and amplifiers 5 to 10 are at 11 to 16.
			/// </summary>
			Reserved08 = 0x000000007,
			PowerModule = 0x000000008,
			SatelliteTerminal = 0x000000009,
			WatchdogTimerDevice = 0x0000000A,
			/// <summary>
			/// GetAmplifierFault's 0x800 starting mask and SetAmplifierFault's rebasing both assume
			/// Amplifier5 is at position 11. Moving this value breaks both methods.
			/// </summary>
			Amplifier5 = 0x0000000B,
			Amplifier6 = 0x0000000C,
			Amplifier7 = 0x0000000D,
			Amplifier8 = 0x0000000E,
			Amplifier9 = 0x0000000F,
			Amplifier10 = 0x000000010,
			AudioOutputHardware = 0x000000011,
			Reserved18 = 0x000000012,
			Reserved19 = 0x000000013,
			Reserved20 = 0x000000014,
			Reserved21 = 0x000000015,
			Reserved22 = 0x000000016,
			Reserved23 = 0x000000017,
			Reserved24 = 0x000000018,
			Reserved25 = 0x000000019,
			Reserved26 = 0x00000001A,
			Reserved27 = 0x00000001B,
			Reserved28 = 0x00000001C,
			Reserved29 = 0x00000001D,
			Reserved30 = 0x00000001E,
			Reserved31 = 0x00000001F,
		};//DeviceFaultsTypeIndex


		#region fields

		/// <summary>
		/// Pack or unpack raw bit flags.
		/// </summary>
		uint deviceFaultsRaw;

		#endregion

		#region properties

        /// <summary>
        /// Allow access to nth flag.
        /// </summary>
        [XmlIgnore ()]
		public bool this[int index]
		{
			get
			{
				// Count is 32, matching the width of the raw uint. Any index outside 0 to 31 is
				// rejected before shifting.
				if ((index < 0) || (index >= this.Count))
					throw new System.ArgumentOutOfRangeException ();

				// The index is a bit position, not a mask. Worked example: index 3 gives 0x1 << 3
				// = 0x8. The range check above keeps the shift within the 32 bits of a uint.
				UInt32 flag = 0x000000001U << index;

				if ((flag & this.DeviceFaultsRaw) == flag)
					return true;

				return false;

			}//get

			set
			{
				if ((index < 0) || (index >= this.Count))
					throw new System.ArgumentOutOfRangeException ();

				// The same position-to-mask conversion as the getter, so reading and writing one
				// index always touch the same bit.
				UInt32 flag = 0x000000001U << index;

				// Only the addressed bit changes. OR sets it and AND with the complement clears
				// it, leaving all other 31 flags as they were.
				if (value)
					this.DeviceFaultsRaw |= flag;
				else
					this.DeviceFaultsRaw &= ~flag;

			}//set

		}//[i]


		/// <summary>
		/// Raw flags as received/sent from/to media content.
		/// </summary>
		[XmlIgnore ()]
		public uint DeviceFaultsRaw
		{
			get{ return deviceFaultsRaw;  }
			set{ deviceFaultsRaw = value; }
		}


		/// <summary>
		/// Odd name to avoid conflict with field.
		/// </summary>
		[XmlIgnore ()]
		public DeviceFaultsValueType FaultFlags
		{
			// A direct reinterpretation of the raw bits, so any bit set in the raw value, reserved
			// ones included, shows up in this view.
			get{ return (DeviceFaultsValueType) deviceFaultsRaw; }
		}

		/// <summary>
		/// The number of allowable device flags.
		/// </summary>
		[XmlIgnore ()]
		public int Count
		{
			get{ return COUNT; }
		}


		#region named access

        /// <summary>
        /// Value of Amplifier1 fault flag.
        /// </summary>
        [XmlElement (XML_Amp1, IsNullable=false)]
		public bool Amplifier1
		{
			get{ return this [ (int) DeviceFaultsType.DeviceFaultsIndexType.Amplifier1 ]; }
			set{ this [ (int) DeviceFaultsType.DeviceFaultsIndexType.Amplifier1 ] = value; }
		}


        /// <summary>
        /// Value of Amplifier2 fault flag.
        /// </summary>
        [XmlElement (XML_Amp2, IsNullable=false)]
		public bool Amplifier2
		{
			get { return this [ (int) DeviceFaultsType.DeviceFaultsIndexType.Amplifier2 ]; }
			set { this [ (int) DeviceFaultsType.DeviceFaultsIndexType.Amplifier2 ] = value; }
		}


        /// <summary>
        /// Value of Amplifier3 fault flag.
        /// </summary>
        [XmlElement (XML_Amp3, IsNullable=false)]
		public bool Amplifier3
		{
			get { return this [ (int) DeviceFaultsType.DeviceFaultsIndexType.Amplifier3 ]; }
			set { this [ (int) DeviceFaultsType.DeviceFaultsIndexType.Amplifier3 ] = value; }
		}


        /// <summary>
        /// Value of Amplifier4 fault flag.
        /// </summary>
        [XmlElement (XML_Amp4, IsNullable=false)]
		public bool Amplifier4
		{
			get { return this [ (int) DeviceFaultsType.DeviceFaultsIndexType.Amplifier4 ]; }
			set { this [ (int) DeviceFaultsType.DeviceFaultsIndexType.Amplifier4 ] = value; }
		}



        /// <summary>
        /// Value of Host communication device fault flag.
        /// </summary>
        [XmlElement (XML_HostComm, IsNullable=false)]
		public bool HostCommunicationsDevice
		{
			get { return this [ (int) DeviceFaultsType.DeviceFaultsIndexType.HostCommunicationsDevice ]; }
			set { this [ (int) DeviceFaultsType.DeviceFaultsIndexType.HostCommunicationsDevice ] = value; }
		}


        /// <summary>
        /// Value of Data acquisition module fault flag.
        /// </summary>
        [XmlElement (XML_Dam, IsNullable=false)]
		public bool DataAcquisitionModule
		{
			get { return this [ (int) DeviceFaultsType.DeviceFaultsIndexType.DataAcquisitionModule ]; }
			set { this [ (int) DeviceFaultsType.DeviceFaultsIndexType.DataAcquisitionModule ] = value; }
		}


        /// <summary>
        /// Value of Temperature sensor fault flag.
        /// </summary>
        [XmlElement (XML_TempSensor, IsNullable=false)]
		public bool TemperatureSensor
		{
			get { return this [ (int) DeviceFaultsType.DeviceFaultsIndexType.TemperatureSensor ]; }
			set { this [ (int) DeviceFaultsType.DeviceFaultsIndexType.TemperatureSensor ] = value; }
		}


        /// <summary>
        /// Reserved device fault flag.
        /// </summary>
        [XmlIgnore ()]
		public bool Reserved08
		{
			get { return this [ (int) DeviceFaultsType.DeviceFaultsIndexType.Reserved08 ]; }
			set { this [ (int) DeviceFaultsType.DeviceFaultsIndexType.Reserved08 ] = value; }
		}


        /// <summary>
        /// Value of power module fault flag.
        /// </summary>
        [XmlElement (XML_PowerModule, IsNullable=false)]
		public bool PowerModule
		{
			get { return this [ (int) DeviceFaultsType.DeviceFaultsIndexType.PowerModule ]; }
			set { this [ (int) DeviceFaultsType.DeviceFaultsIndexType.PowerModule ] = value; }
		}


        /// <summary>
        /// Value of satellite terminal fault flag.
        /// </summary>
        [XmlElement (XML_SatelliteTerminal, IsNullable=false)]
		public bool SatelliteTerminal
		{
			get { return this [ (int) DeviceFaultsType.DeviceFaultsIndexType.SatelliteTerminal ]; }
			set { this [ (int) DeviceFaultsType.DeviceFaultsIndexType.SatelliteTerminal ] = value; }
		}


        /// <summary>
        /// Value of watchdog timer fault flag.
        /// </summary>
        [XmlElement (XML_WatchdogTimer, IsNullable=false)]
		public bool WatchdogTimerDevice
		{
			get { return this [ (int) DeviceFaultsType.DeviceFaultsIndexType.WatchdogTimerDevice ]; }
			set { this [ (int) DeviceFaultsType.DeviceFaultsIndexType.WatchdogTimerDevice ] = value; }
		}


        /// <summary>
        /// Value of Amplifier5 fault flag.
        /// </summary>
        [XmlElement (XML_Amp5, IsNullable=false)]
		public bool Amplifier5
		{
			get { return this [ (int) DeviceFaultsType.DeviceFaultsIndexType.Amplifier5 ]; }
			set { this [ (int) DeviceFaultsType.DeviceFaultsIndexType.Amplifier5 ] = value; }
		}


        /// <summary>
        /// Value of Amplifier6 fault flag.
        /// </summary>
        [XmlElement (XML_Amp6, IsNullable=false)]
		public bool Amplifier6
		{
			get { return this [ (int) DeviceFaultsType.DeviceFaultsIndexType.Amplifier6 ]; }
			set { this [ (int) DeviceFaultsType.DeviceFaultsIndexType.Amplifier6 ] = value; }
		}


        /// <summary>
        /// Value of Amplifier7 fault flag.
        /// </summary>
        [XmlElement (XML_Amp7, IsNullable=false)]
		public bool Amplifier7
		{
			get { return this [ (int) DeviceFaultsType.DeviceFaultsIndexType.Amplifier7 ]; }
			set { this [ (int) DeviceFaultsType.DeviceFaultsIndexType.Amplifier7 ] = value; }
		}


        /// <summary>
        /// Value of Amplifier8 fault flag.
        /// </summary>
        [XmlElement (XML_Amp8, IsNullable=false)]
		public bool Amplifier8
		{
			get { return this [ (int) DeviceFaultsType.DeviceFaultsIndexType.Amplifier8 ]; }
			set { this [ (int) DeviceFaultsType.DeviceFaultsIndexType.Amplifier8 ] = value; }
		}


        /// <summary>
        /// Value of Amplifier9 fault flag.
        /// </summary>
        [XmlElement (XML_Amp9, IsNullable=false)]
		public bool Amplifier9
		{
			get { return this [ (int) DeviceFaultsType.DeviceFaultsIndexType.Amplifier9 ]; }
			set { this [ (int) DeviceFaultsType.DeviceFaultsIndexType.Amplifier9 ] = value; }
		}


        /// <summary>
        /// Value of Amplifier10 fault flag.
        /// </summary>
        [XmlElement (XML_Amp10, IsNullable=false)]
		public bool Amplifier10
		{
			get { return this [ (int) DeviceFaultsType.DeviceFaultsIndexType.Amplifier10 ]; }
			set { this [ (int) DeviceFaultsType.DeviceFaultsIndexType.Amplifier10 ] = value; }
		}


        /// <summary>
        /// Audio output hardware fault flag.
        /// </summary>
        [XmlIgnore ()]
		public bool AudioOutputHardware
		{
			get { return this [ (int) DeviceFaultsType.DeviceFaultsIndexType.AudioOutputHardware ]; }
			set { this [ (int) DeviceFaultsType.DeviceFaultsIndexType.AudioOutputHardware ] = value; }
		}

        /// <summary>
        /// Reserved device fault flag.
        /// </summary>
        [XmlIgnore ()]
		public bool Reserved18
		{
			get { return this [ (int) DeviceFaultsType.DeviceFaultsIndexType.Reserved18 ]; }
			set { this [ (int) DeviceFaultsType.DeviceFaultsIndexType.Reserved18 ] = value; }
		}

        /// <summary>
        /// Reserved device fault flag.
        /// </summary>
        [XmlIgnore ()]
		public bool Reserved19
		{
			get { return this [ (int) DeviceFaultsType.DeviceFaultsIndexType.Reserved19 ]; }
			set { this [ (int) DeviceFaultsType.DeviceFaultsIndexType.Reserved19 ] = value; }
		}

        /// <summary>
        /// Reserved device fault flag.
        /// </summary>
        [XmlIgnore ()]
		public bool Reserved20
		{
			get { return this [ (int) DeviceFaultsType.DeviceFaultsIndexType.Reserved20 ]; }
			set { this [ (int) DeviceFaultsType.DeviceFaultsIndexType.Reserved20 ] = value; }
		}

        /// <summary>
        /// Reserved device fault flag.
        /// </summary>
        [XmlIgnore ()]
		public bool Reserved21
		{
			get { return this [ (int) DeviceFaultsType.DeviceFaultsIndexType.Reserved21 ]; }
			set { this [ (int) DeviceFaultsType.DeviceFaultsIndexType.Reserved21 ] = value; }
		}

        /// <summary>
        /// Reserved device fault flag.
        /// </summary>
        [XmlIgnore ()]
		public bool Reserved22
		{
			get { return this [ (int) DeviceFaultsType.DeviceFaultsIndexType.Reserved22 ]; }
			set { this [ (int) DeviceFaultsType.DeviceFaultsIndexType.Reserved22 ] = value; }
		}

        /// <summary>
        /// Reserved device fault flag.
        /// </summary>
        [XmlIgnore ()]
		public bool Reserved23
		{
			get { return this [ (int) DeviceFaultsType.DeviceFaultsIndexType.Reserved23 ]; }
			set { this [ (int) DeviceFaultsType.DeviceFaultsIndexType.Reserved23 ] = value; }
		}

        /// <summary>
        /// Reserved device fault flag.
        /// </summary>
        [XmlIgnore ()]
		public bool Reserved24
		{
			get { return this [ (int) DeviceFaultsType.DeviceFaultsIndexType.Reserved24 ]; }
			set { this [ (int) DeviceFaultsType.DeviceFaultsIndexType.Reserved24 ] = value; }
		}

        /// <summary>
        /// Reserved device fault flag.
        /// </summary>
        [XmlIgnore ()]
		public bool Reserved25
		{
			get { return this [ (int) DeviceFaultsType.DeviceFaultsIndexType.Reserved25 ]; }
			set { this [ (int) DeviceFaultsType.DeviceFaultsIndexType.Reserved25 ] = value; }
		}

        /// <summary>
        /// Reserved device fault flag.
        /// </summary>
        [XmlIgnore ()]
		public bool Reserved26
		{
			get { return this [ (int) DeviceFaultsType.DeviceFaultsIndexType.Reserved26 ]; }
			set { this [ (int) DeviceFaultsType.DeviceFaultsIndexType.Reserved26 ] = value; }
		}

        /// <summary>
        /// Reserved device fault flag.
        /// </summary>
        [XmlIgnore ()]
		public bool Reserved27
		{
			get { return this [ (int) DeviceFaultsType.DeviceFaultsIndexType.Reserved27 ]; }
			set { this [ (int) DeviceFaultsType.DeviceFaultsIndexType.Reserved27 ] = value; }
		}

        /// <summary>
        /// Reserved device fault flag.
        /// </summary>
        [XmlIgnore ()]
		public bool Reserved28
		{
			get { return this [ (int) DeviceFaultsType.DeviceFaultsIndexType.Reserved28 ]; }
			set { this [ (int) DeviceFaultsType.DeviceFaultsIndexType.Reserved28 ] = value; }
		}

        /// <summary>
        /// Reserved device fault flag.
        /// </summary>
        [XmlIgnore ()]
		public bool Reserved29
		{
			get { return this [ (int) DeviceFaultsType.DeviceFaultsIndexType.Reserved29 ]; }
			set { this [ (int) DeviceFaultsType.DeviceFaultsIndexType.Reserved29 ] = value; }
		}

        /// <summary>
        /// Reserved device fault flag.
        /// </summary>
        [XmlIgnore ()]
		public bool Reserved30
		{
			get { return this [ (int) DeviceFaultsType.DeviceFaultsIndexType.Reserved30 ]; }
			set { this [ (int) DeviceFaultsType.DeviceFaultsIndexType.Reserved30 ] = value; }
		}

        /// <summary>
        /// Reserved device fault flag.
        /// </summary>
        [XmlIgnore ()]
		public bool Reserved31
		{
			get { return this [ (int) DeviceFaultsType.DeviceFaultsIndexType.Reserved31 ]; }
			set { this [ (int) DeviceFaultsType.DeviceFaultsIndexType.Reserved31 ] = value; }
		}
		#endregion



		/// <summary>
		/// At least one amplifier fault flag is set.
		/// </summary>
		[XmlIgnore()]
		public bool Amplifier
		{
			get
			{
				// Only the ten amplifier flags are combined; a fault on any other part does not
				// make this true.
				return this.Amplifier1 || 
					this.Amplifier2 || 
					this.Amplifier3 ||
					this.Amplifier4 ||
					this.Amplifier5 ||
					this.Amplifier6 ||
					this.Amplifier7 ||
					this.Amplifier8 ||
					this.Amplifier9 ||
					this.Amplifier10;
			}
		}

		#endregion

		/// <summary>
		/// Default constructor.
		/// </summary>
		public DeviceFaultsType ()
		{
			// The traced name is built from the serialized class name, not the C# type name, so
			// log entries show it.
			string method = "::FaultFlagsType()";
			Debugging.TRACE_EVENT (TraceEventType.Verbose, 16, className + method);

			this.initializeProperties ();
		}


		/// <summary>
		/// Recirculate the raw flags.
		/// </summary>
		/// <param name="flags">flags to be unpacked and stored</param>
		public DeviceFaultsType (uint flags)
		{
			string method = "::FaultFlagsType(uint)";
			Debugging.TRACE_EVENT (TraceEventType.Verbose, 16, className + method);

			// Clearing first and then assigning leaves the raw value equal to exactly the flags
			// passed in.
			this.initializeProperties ();

			// Raw flags are stored as given, so reserved bits from the source are kept and take
			// part in equality.
			this.deviceFaultsRaw = flags;
		}


		/// <summary>
		/// Copy constructor.
		/// </summary>
		/// <param name="faultFlags">fault flags instance to copy</param>
		public DeviceFaultsType (DeviceFaultsType faultFlags)
		{
			string method = "::FaultFlagsType(FaultFlagsType)";
			Debugging.TRACE_EVENT (TraceEventType.Verbose, 16, className + method);

			this.initializeProperties ();

			// A null source leaves every flag cleared instead of throwing.
			if (faultFlags != null)
				this.deviceFaultsRaw = faultFlags.DeviceFaultsRaw;
		}

		
		/// <summary>
		/// Force a deep copy (clone).
		/// </summary>
		/// <returns>clone</returns>
		public DeviceFaultsType Clone()
		{
			string method = "::Clone";
			Debugging.TRACE_EVENT (TraceEventType.Verbose, 16, className + method);

			// The copy constructor copies the single raw uint, so the clone shares no state with
			// this instance.
			return new DeviceFaultsType (this);
		}


		/// <summary>
		/// Query for a specific fault.
		/// </summary>
		/// <param name="ampNumber">Zero-based amplifier number</param>
		/// <returns>fault condition</returns>
		public bool GetAmplifierFault (int ampNumber)
		{
			string method = "::GetAmplifierFault";
			Debugging.TRACE_EVENT (TraceEventType.Verbose, 16, className + method);

			// The amplifier number is zero-based, so 0 is Amplifier1. Nothing here checks the
			// range; this method tests bits directly and does not go through the indexer's bounds
			// check.
			int offset = ampNumber;
			uint mask = 0x00000001;

			// Amplifiers 0 to 3 sit in bits 0 to 3, but the later amplifiers start at bit 11
			// (0x800), after the host, module, sensor and watchdog flags. Numbers above 3 are
			// therefore rebased to zero and shifted up from that starting mask.
			if (ampNumber > 3)
			{
				offset = ampNumber - 4;
				mask = 0x000000800; //skip bits of nonvolatile flags
			}

			// Worked example: ampNumber 5 gives offset 1 and mask 0x800 << 1 = 0x1000, which is
			// bit 12, the Amplifier6 position in DeviceFaultsIndexType. ampNumber 2 gives 0x1 << 2
			// = 0x4, bit 2, Amplifier3.
			mask <<= offset;

			DeviceFaultsValueType index = (DeviceFaultsValueType)mask;

			// Each bit in the mask must be set in the flags; with a single-bit mask this is true
			// exactly when that one amplifier bit is set.
			return (this.FaultFlags & index) == index;
		}


		/// <summary>
		/// Change the value of specified amplifier fault.
		/// </summary>
		/// <param name="ampNumber">Zero-based amplifier number</param>
		/// <param name="value">new condition</param>
		public void SetAmplifierFault (int ampNumber, bool value)
		{
			string method = "::SetAmplifierFault";
			Debugging.TRACE_EVENT (TraceEventType.Verbose, 16, className + method);

			int offset = ampNumber;

			// The same split as GetAmplifierFault, expressed as an index rather than a mask.
			// Worked example: ampNumber 5 gives 5 - 4 + 11 = 12, the Amplifier6 bit. This must
			// stay in step with the mask arithmetic there, or a set followed by a get would read a
			// different bit.
			if (ampNumber > 3)
				offset = ampNumber - 4 + (int) DeviceFaultsType.DeviceFaultsIndexType.Amplifier5;

			// The indexer enforces 0 to 31, so a negative or too-large amplifier number throws
			// ArgumentOutOfRangeException here.
			this[offset] = value;
		}


		/// <summary>
		/// Human readable string.
		/// </summary>
		/// <returns>fault flags in string format</returns>
		public override string ToString()
		{
			string method = "::ToString";
			Debugging.TRACE_EVENT (TraceEventType.Verbose, 16, className + method);

			// Underscores in the flag names become spaces so the text reads as words.
			return this.FaultFlags.ToString().Replace('_',' ');
		}


		/// <summary>
		/// Compare for equality.
		/// </summary>
		/// <param name="obj">fault flags to compare</param>
		/// <returns>true if equal, false otherwise</returns>
		public override bool Equals(object obj)
		{
			string method = "::Equals";
			Debugging.TRACE_EVENT (TraceEventType.Verbose, 16, className + method);

			if (obj == null)
				return false;

			// Instances of other types, and derived types that the cast rejects, compare unequal.
			DeviceFaultsType FaultFlags = obj as DeviceFaultsType;

			if (FaultFlags == null)
				return false;

			// Equality is decided by the whole 32-bit raw value, including reserved bits that have
			// no named XML element.
			return this.equals (this, FaultFlags);
		}


		/// <summary>
		/// Compare for equality.
		/// </summary>
		/// <param name="value">fault flags to compare</param>
		/// <returns>true if equal, false otherwise</returns>
		public virtual bool Equals(DeviceFaultsType value)
		{
			string method = "::Equals";
			Debugging.TRACE_EVENT (TraceEventType.Verbose, 16, className + method);

			if (value == null)
				return false;

			return this.equals (this, value);
		}
		

		/// <summary>
		/// Automatic implementation.
		/// </summary>
		/// <returns>hash code</returns>
		public override int GetHashCode ()
		{
			string method = "::GetHashCode";
			Debugging.TRACE_EVENT (TraceEventType.Verbose, 16, className + method);

			// The hash is taken from the raw flags, matching the equality test.
			return this.deviceFaultsRaw.GetHashCode();
		}

		#region XML

		/// <summary>
		/// Serialize this structure to XML.
		/// </summary>
		/// <param name="writer">XML target</param>
		public override void WriteXml (XmlWriter writer)
		{
			string method = "::WriteXml";
			Debugging.TRACE_EVENT (TraceEventType.Verbose, 16, className + method);

			
			//If changed, update the specification!

			//hardware
			WriteString (writer, XML_Amp1,				this.Amplifier1.ToString());
			WriteString (writer, XML_Amp2,				this.Amplifier2.ToString());
			WriteString (writer, XML_Amp3,				this.Amplifier3.ToString());
			WriteString (writer, XML_Amp4,				this.Amplifier4.ToString());
			WriteString (writer, XML_HostComm,			this.HostCommunicationsDevice.ToString());
			WriteString (writer, XML_Dam,				this.DataAcquisitionModule.ToString());
			WriteString (writer, XML_TempSensor,		this.TemperatureSensor.ToString());
			WriteString (writer, XML_PowerModule,		this.PowerModule.ToString());
			WriteString (writer, XML_SatelliteTerminal,	this.SatelliteTerminal.ToString());
			WriteString (writer, XML_WatchdogTimer,		this.WatchdogTimerDevice.ToString());
			WriteString (writer, XML_Amp5,				this.Amplifier5.ToString());
			WriteString (writer, XML_Amp6,				this.Amplifier6.ToString());
			WriteString (writer, XML_Amp7,				this.Amplifier7.ToString());
			WriteString (writer, XML_Amp8,				this.Amplifier8.ToString());
			WriteString (writer, XML_Amp9,				this.Amplifier9.ToString());
			WriteString (writer, XML_Amp10,				this.Amplifier10.ToString());
			// This element is written here and read back by ParseXml.
			WriteString (writer, XML_AudioOutputHardware, this.AudioOutputHardware.ToString());
		}


		/// <summary>
		/// Determine what has changed.
		/// </summary>
		/// <param name="data">original data</param>
		/// <returns>changed values, empty if nothing changed</returns>
		public Hashtable GetDifferences (DeviceFaultsType data)
		{
			string method = "::GetDifferences";
			Debugging.TRACE_EVENT (TraceEventType.Verbose, 16, className + method);

			// With no earlier data to compare, everything counts as changed and the full table is
			// returned. That table uses the summary layout of ToHashtable, with a combined
			// Amplifier entry, rather than per-amplifier keys.
			if (data == null)
				return this.ToHashtable();

			// Keys are the XML element names, so callers can match entries with the names that
			// FromHashtable accepts. Each key is added at most once.
			Hashtable table = new Hashtable();

			if (this.Amplifier1 != data.Amplifier1)
				table.Add (XML_Amp1, this.Amplifier1);

			if (this.Amplifier2 != data.Amplifier2)
				table.Add (XML_Amp2, this.Amplifier2);

			if (this.Amplifier3 != data.Amplifier3)
				table.Add (XML_Amp3, this.Amplifier3);

			if (this.Amplifier4 != data.Amplifier4)
				table.Add (XML_Amp4, this.Amplifier4);

			if (this.HostCommunicationsDevice != data.HostCommunicationsDevice)
				table.Add (XML_HostComm, this.HostCommunicationsDevice);

			if (this.DataAcquisitionModule != data.DataAcquisitionModule)
				table.Add (XML_Dam, this.DataAcquisitionModule);

			if (this.TemperatureSensor != data.TemperatureSensor)
				table.Add (XML_TempSensor, this.TemperatureSensor);

			if (this.PowerModule != data.PowerModule)
				table.Add (XML_PowerModule, this.PowerModule);

			if (this.SatelliteTerminal != data.SatelliteTerminal)
				table.Add (XML_SatelliteTerminal, this.SatelliteTerminal);

			if (this.WatchdogTimerDevice != data.WatchdogTimerDevice)
				table.Add (XML_WatchdogTimer, this.WatchdogTimerDevice);

			if (this.Amplifier5 != data.Amplifier5)
				table.Add (XML_Amp5, this.Amplifier5);

			if (this.Amplifier6 != data.Amplifier6)
				table.Add (XML_Amp6, this.Amplifier6);

			if (this.Amplifier7 != data.Amplifier7)
				table.Add (XML_Amp7, this.Amplifier7);

			if (this.Amplifier8 != data.Amplifier8)
				table.Add (XML_Amp8, this.Amplifier8);

			if (this.Amplifier9 != data.Amplifier9)
				table.Add (XML_Amp9, this.Amplifier9);

			if (this.Amplifier10 != data.Amplifier10)
				table.Add (XML_Amp10, this.Amplifier10);

			// Only the named parts are compared, so a change limited to reserved bits produces an
			// empty table.
			if (this.AudioOutputHardware != data.AudioOutputHardware)
				table.Add (XML_AudioOutputHardware, this.AudioOutputHardware);


			return table;
		}

		
		/// <summary>
		/// Marshal member XML text to data.
		/// </summary>
		/// <param name="reader">XML source</param>
		protected override void ParseXml(XmlReader reader)
		{
			string method = "::ParseXml";
			Debugging.TRACE_EVENT (TraceEventType.Verbose, 16, className + method);

			string text = string.Empty;

			// Dispatch is by element name, and each element sets only its own bit, so elements can
			// arrive in any order. A missing element leaves its flag at the value it already had.
			switch (reader.Name)
			{
			case XML_Amp1:
				text = GetXmlText (reader); 
				// Boolean.Parse accepts "True" or "False" in any case, with surrounding
				// whitespace. Any other text, or null, throws, so a malformed element stops the
				// parse.
				this.Amplifier1 = Boolean.Parse (text);
				
				Debugging.TRACE_EVENT (TraceEventType.Information, 16, className + method + ": " + reader.Name + ": " + text);
				break;
				
			case XML_Amp2:
				text = GetXmlText (reader); 
				this.Amplifier2 = Boolean.Parse (text);
				
				Debugging.TRACE_EVENT (TraceEventType.Information, 16, className + method + ": " + reader.Name + ": " + text);
				break;
				
			case XML_Amp3:
				text = GetXmlText (reader); 
				this.Amplifier3 = Boolean.Parse (text);
				
				Debugging.TRACE_EVENT (TraceEventType.Information, 16, className + method + ": " + reader.Name + ": " + text);
				break;
				
			case XML_Amp4:
				text = GetXmlText (reader); 
				this.Amplifier4 = Boolean.Parse (text);
				
				Debugging.TRACE_EVENT (TraceEventType.Information, 16, className + method + ": " + reader.Name + ": " + text);
				break;
				
			case XML_HostComm:
				text = GetXmlText (reader); 
				this.HostCommunicationsDevice = Boolean.Parse (text);
				
				Debugging.TRACE_EVENT (TraceEventType.Information, 16, className + method + ": " + reader.Name + ": " + text);
				break;
				
			case XML_Dam:
				text = GetXmlText (reader); 
				this.DataAcquisitionModule = Boolean.Parse (text);
				
				Debugging.TRACE_EVENT (TraceEventType.Information, 16, className + method + ": " + reader.Name + ": " + text);
				break;
				
			case XML_TempSensor:
				text = GetXmlText (reader); 
				this.TemperatureSensor = Boolean.Parse (text);
				
				Debugging.TRACE_EVENT (TraceEventType.Information, 16, className + method + ": " + reader.Name + ": " + text);
				break;
				
			case XML_PowerModule:
				text = GetXmlText (reader); 
				this.PowerModule = Boolean.Parse (text);
				
				Debugging.TRACE_EVENT (TraceEventType.Information, 16, className + method + ": " + reader.Name + ": " + text);
				break;
				
			case XML_SatelliteTerminal:
				text = GetXmlText (reader); 
				this.SatelliteTerminal = Boolean.Parse (text);
				
				Debugging.TRACE_EVENT (TraceEventType.Information, 16, className + method + ": " + reader.Name + ": " + text);
				break;
				
			case XML_WatchdogTimer:
				text = GetXmlText (reader); 
				this.WatchdogTimerDevice = Boolean.Parse (text);
				
				Debugging.TRACE_EVENT (TraceEventType.Information, 16, className + method + ": " + reader.Name + ": " + text);
				break;
				
			case XML_Amp5:
				text = GetXmlText (reader); 
				this.Amplifier5 = Boolean.Parse (text);
				
				Debugging.TRACE_EVENT (TraceEventType.Information, 16, className + method + ": " + reader.Name + ": " + text);
				break;
				
			case XML_Amp6:
				text = GetXmlText (reader); 
				this.Amplifier6 = Boolean.Parse (text);
				
				Debugging.TRACE_EVENT (TraceEventType.Information, 16, className + method + ": " + reader.Name + ": " + text);
				break;
				
			case XML_Amp7:
				text = GetXmlText (reader); 
				this.Amplifier7 = Boolean.Parse (text);
				
				Debugging.TRACE_EVENT (TraceEventType.Information, 16, className + method + ": " + reader.Name + ": " + text);
				break;
				
			case XML_Amp8:
				text = GetXmlText (reader); 
				this.Amplifier8 = Boolean.Parse (text);
				
				Debugging.TRACE_EVENT (TraceEventType.Information, 16, className + method + ": " + reader.Name + ": " + text);
				break;
				
			case XML_Amp9:
				text = GetXmlText (reader); 
				this.Amplifier9 = Boolean.Parse (text);
				
				Debugging.TRACE_EVENT (TraceEventType.Information, 16, className + method + ": " + reader.Name + ": " + text);
				break;
				
			case XML_Amp10:
				text = GetXmlText (reader); 
				this.Amplifier10 = Boolean.Parse (text);
				
				Debugging.TRACE_EVENT (TraceEventType.Information, 16, className + method + ": " + reader.Name + ": " + text);
				break;
			
			case XML_AudioOutputHardware:
				text = GetXmlText (reader); 
				this.AudioOutputHardware = Boolean.Parse (text);

				Debugging.TRACE_EVENT (TraceEventType.Information, 16, className + method + ": " + reader.Name + ": " + text);
				break;

			// An unknown element is logged as an error and skipped rather than failing the whole
			// parse. Its text is still read so that the reader moves past it.
			default:
				Debugging.TRACE_EVENT (TraceEventType.Error, 2, className + method + ": " + reader.Value + ": " + GetXmlText(reader));
				break;
			}
		}



		//if changed, update the specification!

		/// <summary>
		/// Serialize this structure to a hash table.
		/// </summary>
		/// <param name="hashtable">content to populate</param>
		protected override void ToHashtable(Hashtable hashtable)
		{
			string method = "::ToHashtable";
			Debugging.TRACE_EVENT (TraceEventType.Verbose, 16, className + method);


			// The ten amplifier flags collapse into one entry under this literal key.
			// FromHashtable has no case for it, so feeding this table back in does not restore the
			// amplifier flags.
			hashtable.Add ("Amplifier",					this.Amplifier);
			hashtable.Add (XML_HostComm,				this.HostCommunicationsDevice);
			hashtable.Add (XML_Dam,						this.DataAcquisitionModule);
			hashtable.Add (XML_TempSensor,				this.TemperatureSensor);
			hashtable.Add (XML_PowerModule,				this.PowerModule);
			hashtable.Add (XML_SatelliteTerminal,		this.SatelliteTerminal);
			// The audio output hardware flag and the reserved bits are not included in this table.
			hashtable.Add (XML_WatchdogTimer,			this.WatchdogTimerDevice);
		}
		

		/// <summary>
		/// Update local data from hashtable.
		/// </summary>
		/// <param name="entry">data to parse</param>
		protected override void FromHashtable(DictionaryEntry entry)
		{
			string method = "::FromHashtable";
			Debugging.TRACE_EVENT (TraceEventType.Verbose, 16, className + method);

			// The key must be a string, and each value must be a boxed bool; any other type throws
			// InvalidCastException.
			string key = (string) entry.Key;

			switch (key)
			{
			case XML_Amp1:
				this.Amplifier1 = (bool) entry.Value;
				break;
				
			case XML_Amp2:
				this.Amplifier2 = (bool) entry.Value;
				break;
				
			case XML_Amp3:
				this.Amplifier3 = (bool) entry.Value;
				break;
				
			case XML_Amp4:
				this.Amplifier4 = (bool) entry.Value;
				break;
				
			case XML_HostComm:
				this.HostCommunicationsDevice = (bool) entry.Value;
				break;
				
			case XML_Dam:
				this.DataAcquisitionModule = (bool) entry.Value;
				break;
				
			case XML_TempSensor:
				this.TemperatureSensor = (bool) entry.Value;
				break;
				
			case XML_PowerModule:
				this.PowerModule = (bool) entry.Value;
				break;
				
			case XML_SatelliteTerminal:
				this.SatelliteTerminal = (bool) entry.Value;
				break;
				
			case XML_WatchdogTimer:
				this.WatchdogTimerDevice = (bool) entry.Value;
				break;
				
			case XML_Amp5:
				this.Amplifier5 = (bool) entry.Value;
				break;
				
			case XML_Amp6:
				this.Amplifier6 = (bool) entry.Value;
				break;
				
			case XML_Amp7:
				this.Amplifier7 = (bool) entry.Value;
				break;
				
			case XML_Amp8:
				this.Amplifier8 = (bool) entry.Value;
				break;
				
			case XML_Amp9:
				this.Amplifier9 = (bool) entry.Value;
				break;
				
			case XML_Amp10:
				this.Amplifier10 = (bool) entry.Value;
				break;
			
				
			// Unknown keys are logged and ignored, so entries such as the combined Amplifier key
			// from ToHashtable are silently dropped.
			default:
				Debugging.TRACE_EVENT (TraceEventType.Error, 2, className + method);
				break;
			}
		}

		#endregion

		#region utilties

		/// <summary>
		/// Do any initial setup of instance.
		/// </summary>
		void initializeProperties()
		{
			string method = "::initializeProperties";
			Debugging.TRACE_EVENT (TraceEventType.Verbose, 16, className + method);

			// All flags start cleared, meaning no faults. Every constructor runs this before
			// applying any source value.
			this.deviceFaultsRaw = 0;
		}

		/// <summary>
		/// Test for equality.
		/// </summary>
		/// <param name="a">object a</param>
		/// <param name="b">object b</param>
		/// <returns>true if a == b, false otherwise</returns>
		bool equals(DeviceFaultsType a, DeviceFaultsType b)
		{
			string method = "::equals";
			Debugging.TRACE_EVENT (TraceEventType.Verbose, 16, className + method);

			// Two nulls count as equal here, although the public Equals overloads return false
			// before a null ever reaches this method.
			if (a == null && b == null)
				return true;

			if ( (a == null) || (b == null))
				return false;

			// Comparing the raw words compares all 32 flags at once, reserved and unnamed bits
			// included.
			if (!(a.DeviceFaultsRaw == b.DeviceFaultsRaw))
				return false;

			return true;
		}

		#endregion
	}//DeviceFaultsType
}//MassNotificationLibrary.Protocol.Telvotec namespace
