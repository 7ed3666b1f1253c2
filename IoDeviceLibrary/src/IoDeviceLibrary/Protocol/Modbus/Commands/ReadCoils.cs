/*
 * Builds a Modbus Read Coils request (function 0x01) whose payload is the start address and count,
 * packed big-endian by the base GetValue, and keeps both values on the instance. CreateResponse
 * hands reply bytes to Responses.ReadCoils. It returns dataLength when that parses and 0 when it
 * throws, and in the failing case WaitingForResponse keeps its previous value.
 */
using System;
using System.Diagnostics;

using CommonLibrary;

using IoDeviceLibrary.Protocol.Modbus.Responses;

namespace IoDeviceLibrary.Protocol.Modbus.Commands {
	internal class ReadCoils : ModbusCommand {
		#region Constants
		private const string className = "ReadCoils";

		// 1 (0x01)	Read Coils
		public const byte FUNCTION_CODE = 0x01;
		#endregion Constants

		#region Properties
		public int StartAddress { get; protected set; }

		public int Count { get; protected set; }
		#endregion Properties

		#region Constructor(s)
		/// <param name="modbusProtocol">Enum defining Modbus protocol type</param>
		public ReadCoils(int startAddress, int count, ModbusProtocolType modbusProtocol = ModbusProtocolType.MODBUS_RTU, byte unitId = 1)
			:	base(FUNCTION_CODE, GetValue(startAddress, count), modbusProtocol, unitId) {
			string	spparam = "::ReadCoils";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceLevel.DEVICE, className + spparam);

			// The properties keep the caller's values as given, while the frame holds only their
			// low 16 bits, and nothing at all when the count is zero or negative.
			StartAddress	= startAddress;
			Count			= count;
		}
		#endregion Constructor(s)

		#region Public Methods
		public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength) {
			string	spparam = "::CreateResponse";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceLevel.DEVICE, className + spparam);

			try {
				Response	= new Responses.ReadCoils(dataBuffer, startIndex, dataLength, ModbusProtocol);
				WaitingForResponse = false;
			} catch (Exception ex) {
				Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Debugging.TraceLevel.ERROR, className + spparam + ": " + ex.Message);
				return 0;
			}

			return dataLength;
		}
		#endregion Public Methods
	}
}
