/*
 * Builds a Modbus function 0x2B request with a three-byte MEI payload and turns the device's reply
 * into a Responses.EncapsulatedInterfaceTransport. The static getValue supplies the payload before
 * the base constructor frames it. CreateResponse parses the received bytes, and a parse failure
 * leaves the command marked as still waiting.
 */
using System;
using System.Diagnostics;

using CommonLibrary;

using IoDeviceLibrary.Protocol.Modbus.Responses;

namespace IoDeviceLibrary.Protocol.Modbus.Commands {
	internal class EncapsulatedInterfaceTransport : ModbusCommand {
		#region Constants
		private const string className = "EncapsulatedInterfaceTransport";

		// 43	(0x2B)	Encapsulated Interface Transport
		// 14	(0x0E)	Read Device Identification
		//
		// supports a MODBUS Encapsulated Interface (MEI) code of 14
		public const byte FUNCTION_CODE = 0x2B;
		#endregion Constants

		#region
		/// <param name="modbusProtocol">Enum defining Modbus protocol type</param>
		public EncapsulatedInterfaceTransport(ModbusProtocolType	 modbusProtocol = ModbusProtocolType.MODBUS_RTU, byte unitId = 1) : base(FUNCTION_CODE, getValue(modbusProtocol), modbusProtocol, unitId) {
			string	spparam = "::EncapsulatedInterfaceTransport";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceLevel.DEVICE, className + spparam);
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Returns the count of bytes consumed: dataLength when the response parses, or 0 after any
		/// exception, such as the CRC mismatch the response constructor throws, with
		/// WaitingForResponse set back to true.
		/// </summary>
		public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength) {
			string	spparam = "::CreateResponse";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceLevel.DEVICE, className + spparam);

			try {
				Response	= new Responses.EncapsulatedInterfaceTransport(dataBuffer, startIndex, dataLength, ModbusProtocol);
				WaitingForResponse = false;
			} catch (Exception ex) {
				WaitingForResponse	= true;
				Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Debugging.TraceLevel.ERROR, className + spparam + ": " + ex.Message);
				return 0;
			}

			return dataLength;
		}
		#endregion Public Methods

		#region Private Methods
		/// <summary>
		/// The payload is MEI type 0x0E (Read Device Identification), read code 0x01 and object id
		/// 0x00; the TCP branch returns the same three bytes as the RTU path.
		/// </summary>
		private static byte[] getValue(ModbusProtocolType modbusProtocol) {
			string	spparam = "::getValue";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceLevel.DEVICE, className + spparam);

			if (modbusProtocol == ModbusProtocolType.MODBUS_TCP)
				return new byte[] { 0x0E, 0x01, 0x00 };

			return new byte[] { 0x0E, 0x01, 0x00 };
		}
		#endregion Private Methods
	}
}
