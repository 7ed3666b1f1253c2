using System;

namespace IoDeviceLibrary.Protocol.Modbus
{
	/// <summary>
	/// The Modbus RTU frame check: CRC-16 with the reflected polynomial 0xA001, starting at
	/// 0xFFFF. The frame carries the result low byte first.
	/// </summary>
	internal static class ModbusCrc
	{
		/// <summary>
		/// The CRC of length bytes of data from startIndex.
		/// </summary>
		internal static ushort ModbusRtuCrc(byte[] data, int startIndex, int length)
		{
			if (data == null)
				throw new ArgumentNullException("data");

			ushort crc = 0xFFFF;
			for (int i = startIndex; i < startIndex + length; i++)
			{
				crc ^= data[i];
				for (int bit = 0; bit < 8; bit++)
				{
					crc = (crc & 0x0001) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
				}
			}
			return crc;
		}
	}
}
