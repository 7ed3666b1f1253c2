/*
 * Defines the Read/Write Multiple Registers function code 0x17; the constructor goes through the
 * parameterless base constructor and only writes a verbose trace.
 */
using System.Diagnostics;

using CommonLibrary;

namespace IoDeviceLibrary.Protocol.Modbus.Commands {
	internal class ReadWriteMultipleRegisters : ModbusCommand {
		private const string className = "ReadWriteMultipleRegisters";

		// 23 (0x17)	Read/Write Multiple Registers
		public const byte FUNCTION_CODE = 0x17;

		#region Constructor(s)
		public ReadWriteMultipleRegisters(ModbusProtocolType modbusProtocol = ModbusProtocolType.MODBUS_RTU, byte unitId = 1) {
			string spparam = "::ReadWriteMultipleRegisters";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceLevel.DEVICE, className + spparam);
		}
		#endregion Constructor(s)
	}
}
