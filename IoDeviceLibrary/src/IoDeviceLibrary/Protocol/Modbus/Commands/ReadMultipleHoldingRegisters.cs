/*
 * Builds a Modbus Read Holding Registers request (function 0x03) from a start address and register
 * count, packed big-endian by the base GetValue. CreateResponse holds back short RTU replies
 * before handing the bytes to Responses.ReadMultipleHoldingRegisters. It returns dataLength when
 * the reply is accepted and parsed, and 0 when the reply is short or parsing throws.
 */
using System;
using System.Diagnostics;

using CommonLibrary;

using IoDeviceLibrary.Protocol.Modbus.Responses;

namespace IoDeviceLibrary.Protocol.Modbus.Commands {
	internal class ReadMultipleHoldingRegisters : ModbusCommand {
		#region Constants
		private const string className = "ReadMultipleHoldingRegisters";

		// 3 (0x03)	Read Holding Registers
		public const byte FUNCTION_CODE = 0x03;
		#endregion Constants

		#region Properties
		public int StartAddress { get; protected set; }

		public int Count { get; protected set; }
		#endregion Properties

		#region Constructor(s)
		/// <param name="modbusMode">Enum defining Modbus protocol type</param>
		public ReadMultipleHoldingRegisters(int startAddress, int length, ModbusProtocolType modbusMode = ModbusProtocolType.MODBUS_RTU, byte unitIdentifier = 1)
			:	base(FUNCTION_CODE, GetValue(startAddress, length), modbusMode, unitIdentifier) {
			string	spparam = "::ReadMultipleHoldingRegisters";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceLevel.DEVICE, className + spparam);

			// The constructor's length argument is stored as Count.
			StartAddress	= startAddress;
			Count			= length;
		}
		#endregion Constructor(s)

		#region Public Methods
		public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength) {
			string	spparam = "::CreateResponse";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceLevel.DEVICE, className + spparam);

			try {
				// adjusting for responses with invalid length
				if (ModbusProtocol == ModbusProtocolType.MODBUS_RTU && dataLength < DataLength - 1) {
					// Under RTU, a reply shorter than DataLength - 1 is not parsed yet. With a
					// 4-byte payload the request is 8 bytes long, so fewer than 7 received bytes
					// return 0 and keep the command waiting.
					WaitingForResponse = true;
					return 0;
				}

				Response	= new Responses.ReadMultipleHoldingRegisters(dataBuffer, startIndex, dataLength, ModbusProtocol);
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
