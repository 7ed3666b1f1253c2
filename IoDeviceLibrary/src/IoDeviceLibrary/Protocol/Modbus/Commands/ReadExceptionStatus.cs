/*
 * Builds a Modbus Read Exception Status request (function 0x07) with an empty payload, so the RTU
 * frame is only the unit id, function code and CRC, 4 bytes in all.
 */
using System;
using System.Diagnostics;

using CommonLibrary;

namespace IoDeviceLibrary.Protocol.Modbus.Commands {
	internal class ReadExceptionStatus : ModbusCommand {
		private const string className = "ReadExceptionStatus";

		// 7 (0x07)	Read Exception Status [Serial Line Only]
		public const byte FUNCTION_CODE = 0x07;

		#region Constructor(s)
		public ReadExceptionStatus(ModbusProtocolType modbusProtocol = ModbusProtocolType.MODBUS_RTU, byte unitId = 1)
			:	base(FUNCTION_CODE, new byte[] { }, modbusProtocol, unitId) {
			string spparam = "::ReadExceptionStatus";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceLevel.DEVICE, className + spparam);
		}
		#endregion Constructor(s)
	}
}
