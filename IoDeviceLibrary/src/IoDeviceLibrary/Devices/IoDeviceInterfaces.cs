using System.Runtime.InteropServices;
using CommonLibrary.Devices;

namespace IoDeviceLibrary.Devices
{
	/// <summary>
	/// The contract every I/O device, I/O board and serial port server shares: a communications
	/// device whose connection state the status controls show.
	/// </summary>
	[ComVisible(false)]
	public interface IIoDevice : ICommunicationsDevice
	{
	}

	/// <summary>A Modbus I/O device reached over the network.</summary>
	[ComVisible(false)]
	public interface IModbusIoNetworkDevice : IModbusIoDevice
	{
	}

	/// <summary>A Modbus I/O device reached over a serial port.</summary>
	[ComVisible(false)]
	public interface IModbusIoSerialDevice : IModbusIoDevice
	{
	}

	/// <summary>A Barionet device reached over a serial port.</summary>
	[ComVisible(false)]
	public interface IBarionetIoSerialDevice : IBarionetIoDevice
	{
	}

	/// <summary>A TriStar charge controller reached over the network.</summary>
	[ComVisible(false)]
	public interface ITristarNetworkDevice : ITristarDevice
	{
	}

	/// <summary>A TriStar charge controller reached over a serial port.</summary>
	[ComVisible(false)]
	public interface ITristarSerialDevice : ITristarDevice
	{
	}
}
