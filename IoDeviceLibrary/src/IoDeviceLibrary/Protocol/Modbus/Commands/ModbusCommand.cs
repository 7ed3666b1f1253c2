/*
 * Lays out a Modbus request frame in Data for either RTU or TCP framing and hands reply bytes to a
 * response object. Setting ModbusProtocol picks the byte offsets. The main constructor sizes Data
 * from those offsets, writes the TCP header or reserves the RTU CRC slot, then fills in the unit
 * id, function code and payload, and finally the CRC and the hex Message. Subclasses supply their
 * payload through static helpers such as GetValue and override CreateResponse to choose their
 * response type. A static transaction counter is shared by all instances and advanced in
 * InitializeProperties.
 */
using System;
using System.Diagnostics;

using CommonLibrary;
using IoDeviceLibrary.Protocol.Modbus.Responses;
using static IoDeviceLibrary.Protocol.Modbus.ModbusCrc;

namespace IoDeviceLibrary.Protocol.Modbus.Commands
{
	internal class ModbusCommand : CommonLibrary.Protocol.DeviceCommand
	{
		#region Constants
		private const string className = "ModbusCommand";

		/// <summary>
		/// Minimum lengths returned by MinimumDataLength: 8 for TCP framing, 4 for serial framing.
		/// </summary>
		public const int MINIMUM_DATA_LENGTH	= 8;
		protected const	int MINIMUM_SERIAL_DATA_LENGTH = 4;

		public const int PORT = 502;

		/// <summary>
		/// Aliases of the function codes declared on the request subclasses.
		/// </summary>
		public const byte READ_COILS_COMMAND = ReadCoils.FUNCTION_CODE;
		public const byte READ_DISCRETE_INPUTS_COMMAND = ReadDiscreteInputs.FUNCTION_CODE;
		public const byte READ_MULTIPLE_HOLDING_REGISTERS_COMMAND = ReadMultipleHoldingRegisters.FUNCTION_CODE;
		public const byte READ_INPUT_REGISTERS_COMMAND = ReadInputRegisters.FUNCTION_CODE;
		public const byte WRITE_SINGLE_COIL_COMMAND = WriteSingleCoil.FUNCTION_CODE;
		public const byte READ_WRITE_MULTIPLE_REGISTERS_COMMAND = ReadWriteMultipleRegisters.FUNCTION_CODE;

		// offsets for Modbus TCP
		private const	int indexOfTransactionIdentifier	= 0;
		private const	int indexOfProtocolIdentifier		= 2;
		private const	int indexOfLength					= 4;

		// offsets for Modbus TCP or RTU
		private	const	int defaultIndexOfUnitIdentifier	= 6;
		private const	int defaultIndexOfFunctionCode		= 7;
		private const	int defaultIndexOfData				= 8;
		#endregion Constants

		#region Variables
		/// <summary>
		/// Shared by every command; its current value is written as the TCP transaction id. It is a
		/// ushort, so incrementing past 65535 wraps to 0 unless overflow checking is on.
		/// </summary>
		private static	ushort transactionId;

		/// <summary>
		/// Bytes the frame adds around the payload: 4 for RTU (unit id, function code, two CRC
		/// bytes) and 8 for TCP (six header bytes, unit id, function code).
		/// </summary>
		private int dataLengthOffset;

		private int indexOfUnitIdentifier;
		private int indexOfFunctionCode;
		private int indexOfData;
		/// <summary>
		/// Set only for RTU, in the constructor, to point at the last two bytes of Data.
		/// </summary>
		private int indexOfCrc;
		private	ModbusProtocolType _modbusProtocol;
		#endregion Variables

		#region Properties
		public ModbusProtocolType ModbusProtocol {
			get {
				return _modbusProtocol;
			}
			// Re-derives the layout on every set: RTU puts the unit id at 0, TCP puts it at 6
			// after the header, and the function code and data follow at +1 and +2. Any other
			// protocol value throws NotSupportedException before any offset is changed.
			protected set {
				_modbusProtocol	= value;

				if (_modbusProtocol == ModbusProtocolType.MODBUS_RTU) {
					indexOfUnitIdentifier	= 0;
					dataLengthOffset		= 4;
				} else if (_modbusProtocol == ModbusProtocolType.MODBUS_TCP) {
					indexOfUnitIdentifier	= defaultIndexOfUnitIdentifier;
					dataLengthOffset		= 8;
				} else {
					throw new NotSupportedException("ASCII MODBUS protocol not supported");
				}

				indexOfFunctionCode			= indexOfUnitIdentifier + 1;
				indexOfData					= indexOfFunctionCode + 1;
			}
		}

		public int MinimumDataLength {
			get {
				if (ModbusProtocol == ModbusProtocolType.MODBUS_TCP)
					return MINIMUM_DATA_LENGTH;
				else
					return MINIMUM_SERIAL_DATA_LENGTH;
			}
		}

		protected int IndexOfData {
			get {
				return indexOfData;
			}
		}

		/// <summary>
		/// TCP-only header fields are stored big-endian, high byte first, and reading or writing
		/// them under RTU throws InvalidOperationException. They index Data directly, so Data must
		/// already be allocated.
		/// </summary>
		public ushort TransactionIdentifier {
			get {
				if (ModbusProtocol != ModbusProtocolType.MODBUS_TCP)
					throw new InvalidOperationException("ModbusCommand::TransactionIdentifier.get");

				return (ushort)(Data[indexOfTransactionIdentifier] << 8 | Data[indexOfTransactionIdentifier + 1]);
			}
			set {
				if (ModbusProtocol != ModbusProtocolType.MODBUS_TCP)
					throw new InvalidOperationException("ModbusCommand::TransactionIdentifier.set");

				Data[indexOfTransactionIdentifier]		= (byte)(value >> 8);
				Data[indexOfTransactionIdentifier + 1]	= (byte)(value);
			}
		}

		public ushort ProtocolIdentifier {
			get {
				if (ModbusProtocol != ModbusProtocolType.MODBUS_TCP)
					throw new InvalidOperationException("ModbusCommand::ProtocolIdentifier.get");

				return (ushort)(Data[indexOfProtocolIdentifier] << 8 | Data[indexOfProtocolIdentifier + 1]);
			}
			set {
				if (ModbusProtocol != ModbusProtocolType.MODBUS_TCP)
					throw new InvalidOperationException("ModbusCommand::ProtocolIdentifier.set");

				Data[indexOfProtocolIdentifier]			= (byte)(value >>8 );
				Data[indexOfProtocolIdentifier + 1]		= (byte)(value);
			}
		}

		public ushort Length {
			get {
				if (ModbusProtocol != ModbusProtocolType.MODBUS_TCP)
					throw new InvalidOperationException("ModbusCommand::Length.get");

				return (ushort)(Data[indexOfLength] << 8 | Data[indexOfLength + 1]);
			}
			set {
				if (ModbusProtocol != ModbusProtocolType.MODBUS_TCP)
					throw new InvalidOperationException("ModbusCommand::Length.set");

				Data[indexOfLength]			= (byte)(value >> 8);
				Data[indexOfLength + 1]		= (byte)(value);
			}
		}

		public byte UnitIdentifier {
			get {
				return Data[indexOfUnitIdentifier];
			}
			set {
				Data[indexOfUnitIdentifier] = value;
			}
		}

		public byte FunctionCode {
			get {
				return Data[indexOfFunctionCode];
			}
			set {
				Data[indexOfFunctionCode] = value;
			}
		}

		/// <summary>
		/// The CRC is stored low byte first at indexOfCrc and high byte at indexOfCrc + 1, so
		/// 0x1234 is written as 0x34 then 0x12. TCP framing has no CRC, so access under TCP throws.
		/// </summary>
		public ushort Crc {
			get {
				if (ModbusProtocol == ModbusProtocolType.MODBUS_TCP)
					throw new InvalidOperationException("ModbusCommand::Crc.get");

				return (ushort)(Data[indexOfCrc + 1] << 8 | Data[indexOfCrc]);
			}
			set {
				if (ModbusProtocol == ModbusProtocolType.MODBUS_TCP)
					throw new InvalidOperationException("ModbusCommand::Crc.set");

				Data[indexOfCrc + 1]		= (byte)(value >> 8);
				Data[indexOfCrc]			= (byte)(value);
			}
		}

		/// <summary>
		/// Reports an error whenever Response is not a ModbusResponse, which includes the time
		/// before any reply has been parsed.
		/// </summary>
		public bool Error {
			get {
				ModbusResponse modbusResponse = Response as ModbusResponse;

				if (modbusResponse == null)
					return true;

				return modbusResponse.Error;
			}
		}

		/// <summary>
		/// Falls back to unknown under the same condition that makes Error true.
		/// </summary>
		public	Responses.ExcepionCodes	ExcepionCode {
			get {
				ModbusResponse modbusResponse = Response as ModbusResponse;

				if (modbusResponse == null)
					return Responses.ExcepionCodes.unknown;

				return modbusResponse.ExcepionCode;
			}
		}
		#endregion Properties

		#region Constuctor(s)
		/// <param name="functionCode">function code</param>
		/// <param name="data">variable length byte array containing data associated with the function code</param>
		/// <param name="modbusProtocol">Enum defining Modbus protocol type</param>
		/// <param name="unitId">unit ID</param>
		public ModbusCommand(byte functionCode, byte[] data, ModbusProtocolType modbusProtocol = ModbusProtocolType.MODBUS_RTU, byte unitId = 1) {
			// Worked layout for a 4-byte payload: RTU gives DataLength 8, with the unit id at 0,
			// function code at 1, payload at 2 to 5 and CRC at 6 and 7. TCP gives DataLength 12,
			// with the header at 0 to 5 (Length 6), unit id at 6, function code at 7 and payload
			// at 8 to 11.
			string	spparam = "::ModbusCommand";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceLevel.DEVICE, className + spparam);

			// A null payload throws; an empty one is allowed and only logged, which gives a frame
			// with no data bytes.
			if (data == null)
				throw new ArgumentNullException(className + spparam + ": Invalid data");

			if (data.Length == 0) {
				Debugging.TRACE_EVENT(TraceEventType.Information, (int)Debugging.TraceLevel.INFO, className + spparam + ": data length: " + data.Length.ToString());
			}

			// Must run before DataLength is computed, because the setter fills dataLengthOffset
			// and the field offsets.
			ModbusProtocol		= modbusProtocol;

			DataLength = data.Length + dataLengthOffset;
			Data = new byte[DataLength];

			// The TCP header is written first; its Length counts the unit id, function code and
			// payload, hence data.Length + 2. RTU instead records the CRC slot position that is
			// needed below.
			if (ModbusProtocol == ModbusProtocolType.MODBUS_TCP) {
				TransactionIdentifier = transactionId;
				ProtocolIdentifier	= 0x0000;
				Length				= (ushort)(data.Length + 2);
			} else {
				indexOfCrc			= DataLength - 2;
			}

			// These setters and the copy loop rely on Data being allocated and on the offsets set
			// above.
			UnitIdentifier = unitId;
			FunctionCode = functionCode;

			for (int i = 0; i < data.Length; i++) {
				Data[i + indexOfData] = data[i];
			}

			// The CRC is computed last because it covers the unit id, function code and payload
			// already written at offsets 0 up to indexOfCrc.
			if (ModbusProtocol == ModbusProtocolType.MODBUS_RTU) {
				Crc					= ModbusRtuCrc(Data, 0, indexOfCrc);
			}

			// Message becomes the whole frame as uppercase hex, two digits per byte; for example,
			// bytes 0x01 0x05 give "0105".
			Message					= string.Empty;

			for (int i = 0; i < DataLength; i++) {
				Message				= Message + Data[i].ToString("X02");
			}

			Debugging.TRACE_EVENT(TraceEventType.Information, (int)Debugging.TraceLevel.INFO, className + spparam + ": " + Message);
		}
		#endregion Constructor(s)

		#region Public Methods
		/// <summary>
		/// Default reply handling builds a plain ModbusResponse and returns dataLength when parsing
		/// succeeds. When parsing throws, it returns 0 and leaves WaitingForResponse as it was.
		/// </summary>
		public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength) {
			string	spparam = "::CreateResponse";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceLevel.DEVICE, className + spparam);

			try {
				Response	= new ModbusResponse(dataBuffer, startIndex, dataLength, ModbusProtocol);
				WaitingForResponse = false;
			} catch (Exception ex) {
				Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Debugging.TraceLevel.ERROR, className + spparam + ": " + ex.Message);
				return 0;
			}

			return dataLength;
		}
		#endregion Public Methods

		#region Protected Methods
		/// <summary>
		/// Used by subclasses that do not pass a payload to the base; it only traces, so it does
		/// not set Data or the frame offsets.
		/// </summary>
		protected ModbusCommand() {
			string	spparam = "::ModbusCommand()";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceLevel.DEVICE, className + spparam);
		}

		/// <summary>
		/// Advances the shared transaction counter, marks the command as binary rather than string,
		/// and resets the protocol to RTU, which reruns the setter and its offset layout.
		/// </summary>
		protected override void InitializeProperties() {
			string	spparam = "::InitializeProperties";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceLevel.DEVICE, className + spparam);

			base.InitializeProperties();

			transactionId++;

			IsString			= false;
			ModbusProtocol		= ModbusProtocolType.MODBUS_RTU;
		}

		// [startAddress 2Bytes][count 2Bytes]
		//
		// function code 1, 2, 3 and 4
		protected static byte[] GetValue(int startAddress, int count) {
			string	spparam = "::GetValue";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceLevel.DEVICE, className + spparam);

			// A zero or negative count yields an empty payload, so no address or count bytes are
			// sent. Otherwise both values go out big-endian, keeping only their low 16 bits; for
			// example, start 0x0102 with count 10 gives 0x01 0x02 0x00 0x0A.
			if (count <= 0)
				return new byte[0];

			return new byte[] { (byte)(startAddress >> 8), (byte)(startAddress), (byte)(count >> 8), (byte)(count) };
		}

		private void createCommand(string data) {
			string	spparam = "::createCommand";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceLevel.DEVICE, className + spparam);

			if (data == null)
				throw new ArgumentNullException("Invalid data");

			if (data.Length < MinimumDataLength)
				throw new ArgumentOutOfRangeException("Invalid data length: " + data.Length.ToString());

			DataLength		= data.Length + 1;
			Data			= new byte[DataLength];

			for (int i = 0; i < data.Length; i++) {
				Data[i]		= (byte)data[i];
			}

			Message			= data;
		}
		#endregion Protected Methods
	}
}
