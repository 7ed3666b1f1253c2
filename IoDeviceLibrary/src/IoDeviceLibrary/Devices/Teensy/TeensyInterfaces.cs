using System.Runtime.InteropServices;

namespace IoDeviceLibrary.Devices.Teensy
{
	/// <summary>A Teensy board reached over a serial (USB) port.</summary>
	[ComVisible(false)]
	public interface ITeensySerialDevice : CommonLibrary.Devices.ISerialDevice
	{
	}
}

namespace IoDeviceLibrary.Devices.Teensy.Apb
{
	/// <summary>An audio power board.</summary>
	[ComVisible(false)]
	public interface IApbDevice
	{
	}

	/// <summary>An audio power board reached over the network.</summary>
	[ComVisible(false)]
	public interface IApbNetworkDevice : IApbDevice
	{
	}

	/// <summary>An audio power board reached over a serial (USB) port.</summary>
	[ComVisible(false)]
	public interface IApbSerialDevice : IApbDevice, CommonLibrary.Devices.ISerialDevice
	{
	}
}

namespace IoDeviceLibrary.Devices.Teensy.Mpb
{
	/// <summary>A main processor board reached over a serial (USB) port.</summary>
	[ComVisible(false)]
	public interface IMpbSerialDevice : CommonLibrary.Devices.ISerialDevice
	{
	}
}

namespace IoDeviceLibrary.Devices.Teensy.Pmb
{
	/// <summary>A power management board reached over a serial (USB) port.</summary>
	[ComVisible(false)]
	public interface IPmbSerialDevice : CommonLibrary.Devices.ISerialDevice
	{
	}
}
