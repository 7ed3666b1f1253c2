/*
 * Defines the Read FIFO Queue function code 0x18; the constructor goes through the parameterless
 * base constructor and only writes a verbose trace.
 */
using System.Diagnostics;

using CommonLibrary;

namespace IoDeviceLibrary.Protocol.Modbus.Commands {
	internal class ReadFifoQueue : ModbusCommand {
		private const string className = "ReadFifoQueue";

		// 24 (0x18)	Read FIFO Queue
		public const byte FUNCTION_CODE = 0x18;

		#region Constructor(s)
		public ReadFifoQueue(ModbusProtocolType modbusProtocol = ModbusProtocolType.MODBUS_RTU, byte unitId = 1) {
			string spparam = "::ReadFifoQueue";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceLevel.DEVICE, className + spparam);
		}
		#endregion Constructor(s)
	}
}
