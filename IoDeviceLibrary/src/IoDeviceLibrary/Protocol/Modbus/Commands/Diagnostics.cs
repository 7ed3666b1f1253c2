/*
 * Defines the serial-line Diagnostics function code 0x08; the constructor chains to the
 * parameterless base constructor and only writes a verbose trace, so no request bytes are built
 * here.
 */
using System.Diagnostics;

using CommonLibrary;

namespace IoDeviceLibrary.Protocol.Modbus.Commands {
	internal class Diagnostics : ModbusCommand {
		private const string className = "Diagnostics";

		// 8 (0x08)	Diagnostics (Serial Line only)
		public const byte FUNCTION_CODE = 0x08;

		#region Constructor(s)
		public Diagnostics(ModbusProtocolType modbusProtocol = ModbusProtocolType.MODBUS_RTU, byte unitId = 1) {
			string spparam = "::Diagnostics";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceLevel.DEVICE, className + spparam);
		}
		#endregion Constructor(s)
	}
}
