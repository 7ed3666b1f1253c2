/*
 * Defines the serial-line Get Com Event Counter function code 0x0B; the constructor goes through
 * the parameterless base constructor and only writes a verbose trace.
 */
using System.Diagnostics;

using CommonLibrary;

namespace IoDeviceLibrary.Protocol.Modbus.Commands {
	internal class GetComEventCounter : ModbusCommand {
		private const string className = "GetComEventCounter";

		// 11 (0x0B)	Get Com Event Counter ( Serial Line only)
		public const byte FUNCTION_CODE = 0x0B;

		#region Constructor(s)
		public GetComEventCounter(ModbusProtocolType modbusProtocol = ModbusProtocolType.MODBUS_RTU, byte unitId = 1) {
			string spparam = "::GetComEventCounter";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceLevel.DEVICE, className + spparam);
		}
		#endregion Constructor(s)
	}
}
