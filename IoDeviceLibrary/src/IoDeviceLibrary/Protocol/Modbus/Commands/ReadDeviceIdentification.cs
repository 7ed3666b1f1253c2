using System;
using System.Diagnostics;

using CommonLibrary;

namespace IoDeviceLibrary.Protocol.Modbus.Commands {
	/// <summary>
	/// This shares function code 0x2B with EncapsulatedInterfaceTransport, but its constructor
	/// builds no frame and ignores its arguments.
	/// </summary>
	internal class ReadDeviceIdentification : ModbusCommand {
		private const string className = "ReadDeviceIdentification";

		// 43 (0x2B)	Encapsulated Interface Transport
		// 14 (0x0E)	Read Device Identification
		//
		// -------- have a MODBUS Encapsulated Interface (MEI) code of 14
		public const byte FUNCTION_CODE = 0x2B;

		#region Constructor(s)
		/// <param name="modbusProtocol">Enum defining Modbus protocol type</param>
		public ReadDeviceIdentification(ModbusProtocolType modbusProtocol = ModbusProtocolType.MODBUS_RTU, byte unitId = 1) {
			string spparam = "::ReadDeviceIdentification";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceLevel.DEVICE, className + spparam);
		}
		#endregion Constructor(s)
	}
}
