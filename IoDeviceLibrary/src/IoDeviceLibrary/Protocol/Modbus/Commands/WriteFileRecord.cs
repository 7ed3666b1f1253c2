/*
 * Defines the Write File Record function code 0x15; the constructor goes through the parameterless
 * base constructor and only writes a verbose trace.
 */
using System.Diagnostics;

using CommonLibrary;

namespace IoDeviceLibrary.Protocol.Modbus.Commands {
	internal class WriteFileRecord : ModbusCommand {
		private const string className = "WriteFileRecord";

		// 21 (0x15)	Write File Record
		public const byte FUNCTION_CODE = 0x15;

		#region Constructor(s)
		public WriteFileRecord(ModbusProtocolType modbusProtocol = ModbusProtocolType.MODBUS_RTU, byte unitId = 1) {
			string spparam = "::WriteFileRecord";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceLevel.DEVICE, className + spparam);
		}
		#endregion Constructor(s)
	}
}
