/*
 * Defines the Read File Record function code 0x14; the constructor goes through the parameterless
 * base constructor and only writes a verbose trace.
 */
using System.Diagnostics;

using CommonLibrary;

namespace IoDeviceLibrary.Protocol.Modbus.Commands {
	internal class ReadFileRecord : ModbusCommand {
		private const string className = "ReadFileRecord";

		// 20 (0x14)	Read File Record
		public const byte FUNCTION_CODE = 0x14;

		#region Constructor(s)
		public ReadFileRecord(ModbusProtocolType modbusProtocol = ModbusProtocolType.MODBUS_RTU, byte unitId = 1) {
			string spparam = "::ReadFileRecord";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceLevel.DEVICE, className + spparam);
		}
		#endregion Constructor(s)
	}
}
