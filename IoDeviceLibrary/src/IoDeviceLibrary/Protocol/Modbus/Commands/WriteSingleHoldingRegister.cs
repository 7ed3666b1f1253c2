/*
 * Defines the Write Single Holding Register function code 0x06; the constructor goes through the
 * parameterless base constructor and only writes a verbose trace.
 */
using System;
using System.Diagnostics;

using CommonLibrary;

namespace IoDeviceLibrary.Protocol.Modbus.Commands {
	internal class WriteSingleHoldingRegister : ModbusCommand {
		private const string className = "WriteSingleHoldingRegister";

		// 6 (0x06)	Write Single Holding Register
		public const byte FUNCTION_CODE = 0x06;

		#region Constructor(s)
		public WriteSingleHoldingRegister(ModbusProtocolType modbusProtocol = ModbusProtocolType.MODBUS_RTU, byte unitId = 1) {
			string spparam = "::WriteSingleHoldingRegister";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceLevel.DEVICE, className + spparam);
		}
		#endregion Constructor(s)
	}
}
