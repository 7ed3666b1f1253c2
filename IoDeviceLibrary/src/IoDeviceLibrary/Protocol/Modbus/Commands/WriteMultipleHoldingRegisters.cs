/*
 * Defines the Write Multiple Holding Registers function code 0x10; the constructor goes through
 * the parameterless base constructor and only writes a verbose trace.
 */
using System.Diagnostics;

using CommonLibrary;

namespace IoDeviceLibrary.Protocol.Modbus.Commands {
	internal class WriteMultipleHoldingRegisters : ModbusCommand {
		private const string className = "WriteMultipleHoldingRegisters";

		// 16 (0x10)	Write Multiple Holding Registers
		public const byte FUNCTION_CODE = 0x10;

		#region Constructor(s)
		public WriteMultipleHoldingRegisters(ModbusProtocolType modbusProtocol = ModbusProtocolType.MODBUS_RTU, byte unitId = 1) {
			string spparam = "::WriteMultipleHoldingRegisters";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceLevel.DEVICE, className + spparam);
		}
		#endregion Constructor(s)
	}
}
