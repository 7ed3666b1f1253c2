/*
 * Builds a Modbus Write Single Coil request (function 0x05). The static getValue turns the address
 * and the on/off flag into the four-byte payload before the base constructor frames it, and the
 * instance keeps both inputs. CreateResponse hands reply bytes to Responses.WriteSingleCoil. It
 * returns dataLength on success and 0 if parsing throws, and in the failing case
 * WaitingForResponse keeps its previous value.
 */
using System;
using System.Diagnostics;

using CommonLibrary;

using IoDeviceLibrary.Protocol.Modbus.Responses;

namespace IoDeviceLibrary.Protocol.Modbus.Commands {
	internal class WriteSingleCoil : ModbusCommand {
		#region Constants
		private const string className = "WriteSingleCoil";

		// 5 (0x05)	Write Single Coil
		public const byte FUNCTION_CODE = 0x05;
		#endregion

		#region Properties
		public int Address { get; protected set; }

		public bool Value { get; protected set; }
		#endregion Properties

		#region Constructor(s)
		/// <param name="modbusProtocol">Enum defining Modbus protocol type</param>
		public WriteSingleCoil(int address, bool value, ModbusProtocolType modbusProtocol = ModbusProtocolType.MODBUS_RTU, byte unitId = 1)
			:	base(FUNCTION_CODE, getValue(address, value), modbusProtocol, unitId) {
			string	spparam = "::WriteSingleCoil";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceLevel.DEVICE, className + spparam);

			Address	= address;
			Value	= value;
		}
		#endregion Constructor(s)

		#region Public Methods
		public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength) {
			string	spparam = "::CreateResponse";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceLevel.DEVICE, className + spparam);

			try {
				Response	= new Responses.WriteSingleCoil(dataBuffer, startIndex, dataLength, ModbusProtocol);
				WaitingForResponse = false;
			} catch (Exception ex) {
				Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Debugging.TraceLevel.ERROR, className + spparam + ": " + ex.Message);
				return 0;
			}

			return dataLength;
		}
		#endregion Public Methods

		#region Private Methods
		/// <summary>
		/// Example: address 0x00AC set to true gives payload 0x00 0xAC 0xFF 0x00, and false gives
		/// 0x00 0xAC 0x00 0x00. Only the low 16 bits of the address reach the frame.
		/// </summary>
		private static byte[] getValue(int address, bool value) {
			string	spparam = "::getValue";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceLevel.DEVICE, className + spparam);

			// data:	[StartAddress][0xff 00]		--> Set
			//			[StartAddress][0x00 00]		--> Reset
			if (value)
				return new byte[] { (byte)(address >> 8), (byte)(address), 0xff, 0x00 };

			return new byte[] { (byte)(address >> 8), (byte)(address), 0x00, 0x00 };
		}
		#endregion Private Methods
	}
}
