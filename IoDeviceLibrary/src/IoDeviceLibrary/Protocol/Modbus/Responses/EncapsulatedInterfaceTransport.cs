/*
 * Parses a Modbus function 0x2B reply into a Message string and a Version substring.
 * UpdateProperties copies the raw bytes into Data and renders Message, writing bytes above 31 as
 * characters and lower bytes as two hex digits. The constructor compares the stored CRC with one
 * computed over every byte except the last two, and under RTU framing only it throws on a
 * mismatch. The matching request's CreateResponse catches that exception.
 */
using System;
using System.Diagnostics;

using CommonLibrary;
using static IoDeviceLibrary.Protocol.Modbus.ModbusCrc;

namespace IoDeviceLibrary.Protocol.Modbus.Responses {
	internal class EncapsulatedInterfaceTransport : ModbusResponse {
		#region Constants
		private const string className = "EncapsulatedInterfaceTransport";
		#endregion Constants

		#region Properties
		public string Version { get; protected set; }
		#endregion Properties

		#region Constructor(s)
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="dataBuffer">a byte array of arbitrary length.</param>
		/// <param name="startIndex">starting location in dataBuffer.</param>
		/// <param name="dataLength">length of the data to be parsed.</param>
		/// <param name="modbusProtocol">Enum defining Modbus protocol type.</param>
		public EncapsulatedInterfaceTransport(byte[] dataBuffer, int startIndex, int dataLength, ModbusProtocolType modbusProtocol = ModbusProtocolType.MODBUS_RTU) : base(dataBuffer, startIndex, dataLength, modbusProtocol) {
			string	spparam = "::EncapsulatedInterfaceTransport";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceLevel.DEVICE, className + spparam);

			Version = string.Empty;
			ushort calculatedCrc = ModbusRtuCrc(Data, 0, DataLength - 2);

			if (modbusProtocol == ModbusProtocolType.MODBUS_RTU && Crc != calculatedCrc) {
				Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Debugging.TraceLevel.ERROR, className + spparam + ": Invalid CRC: " + Message);
				throw new Exception();
			}

			// Version is Message without its first 19 and last 2 characters, and it is taken only
			// when Message is longer than 21. Because low bytes expand to two hex digits, these
			// are character counts, not byte counts.
			if (!string.IsNullOrEmpty(Message) && Message.Length > 21) {
				Version = Message.Substring(19, Message.Length - 21);
			}
		}
		#endregion Constructor(s)

		#region Protected Methods
		protected override void UpdateProperties(byte[] dataBuffer, int startIndex, int dataLength) {
			string spparam = "::UpdateProperties(byte[], int, int)";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceLevel.DEVICE, className + spparam);

			// A null buffer or a non-positive length throws; a startIndex plus dataLength past the
			// buffer end surfaces as an IndexOutOfRangeException from the copy loop.
			if (dataBuffer == null) {
				throw new ArgumentNullException(className + spparam + ": Invalid dataBuffer");
			}

			if (dataLength <= 0) {
				throw new ArgumentOutOfRangeException(className + spparam + ": Invalid data length: " + dataLength.ToString());
			}

			// Properties are reset before Data and Message are replaced, so each parse starts from
			// defaults.
			InitializeProperties();

			DataLength = dataLength;

			Data = new byte[DataLength];
			Message = string.Empty;

			for (int i = 0; i < DataLength; i++) {
				Data[i] = dataBuffer[startIndex++];

				// Example: bytes 0x01 0x41 0x0E render as "01A0E".
				if (Data[i] > 31) {
					Message = Message + ((char)Data[i]).ToString();
				} else {
					Message = Message + Data[i].ToString("X02");
				}
			}
		}
		#endregion Protected Methods
	}
}
