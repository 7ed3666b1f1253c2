/*
 * Defines the Report Slave ID function code 0x11; the constructor goes through the parameterless
 * base constructor and only writes a verbose trace.
 */
using System.Diagnostics;

using CommonLibrary;

namespace IoDeviceLibrary.Protocol.Modbus.Commands {
	internal class ReportSlaveId : ModbusCommand {
		private const string className = "ReportSlaveId";

		// 17 (0x11)	Report Slave ID
		public const byte FUNCTION_CODE = 0x11;

		#region Constructor(s)
		public ReportSlaveId(ModbusProtocolType modbusProtocol = ModbusProtocolType.MODBUS_RTU, byte unitId = 1) {
			string spparam = "::ReportSlaveId";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceLevel.DEVICE, className + spparam);
		}
		#endregion Constructor(s)
	}
}
