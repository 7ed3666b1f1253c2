/*
 * Defines the Write Multiple Coils function code 0x0F; the constructor goes through the
 * parameterless base constructor and only writes a verbose trace.
 */
using System.Diagnostics;

using CommonLibrary;

namespace IoDeviceLibrary.Protocol.Modbus.Commands {
	internal class WriteMultipleCoils : ModbusCommand {
		private const string className = "WriteMultipleCoils";

		// 15 (0x0F)	Write Multiple Coils
		public const byte FUNCTION_CODE = 0x0F;

		#region Constructor(s)
		public WriteMultipleCoils(ModbusProtocolType modbusProtocol = ModbusProtocolType.MODBUS_RTU, byte unitId = 1) {
			string spparam = "::WriteMultipleCoils";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceLevel.DEVICE, className + spparam);
		}
		#endregion Constructor(s)
	}
}
