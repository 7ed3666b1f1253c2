/*
 * Defines the serial-line Get Com Event Log function code 0x0C; the constructor goes through the
 * parameterless base constructor and only writes a verbose trace.
 */
using System.Diagnostics;

using CommonLibrary;

namespace IoDeviceLibrary.Protocol.Modbus.Commands {
	internal class GetComEventLog : ModbusCommand {
		private const string className = "GetComEventLog";

		// 12 (0x0C)	Get Com Event Log ( Serial Line only)
		public const byte FUNCTION_CODE = 0x0C;

		#region Constructor(s)
		public GetComEventLog(ModbusProtocolType modbusProtocol = ModbusProtocolType.MODBUS_RTU, byte unitId = 1) {
			string spparam = "::GetComEventLog";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceLevel.DEVICE, className + spparam);
		}
		#endregion Constructor(s)
	}
}
