/*
 * Defines the Mask Write Register function code 0x16; the constructor goes through the
 * parameterless base constructor and only writes a verbose trace.
 */
using System.Diagnostics;

using CommonLibrary;

namespace IoDeviceLibrary.Protocol.Modbus.Commands {
	internal class MaskWriteRegister : ModbusCommand {
		private const string className = "MaskWriteRegister";

		// 22 (0x16)	Mask Write Register
		public const byte FUNCTION_CODE = 0x16;

		#region Constructor(s)
		public MaskWriteRegister(ModbusProtocolType modbusProtocol = ModbusProtocolType.MODBUS_RTU, byte unitId = 1) {
			string spparam = "::MaskWriteRegister";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceLevel.DEVICE, className + spparam);
		}
		#endregion Constructor(s)
	}
}
