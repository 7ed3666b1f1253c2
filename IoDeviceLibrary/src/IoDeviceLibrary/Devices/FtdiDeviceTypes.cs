namespace IoDeviceLibrary.Devices
{
	/// <summary>
	/// The FTDI chip types a device info node reports, numbered as the FTDI D2XX driver numbers
	/// them (FT_DEVICE).
	/// </summary>
	[System.Runtime.InteropServices.ComVisibleAttribute(false)]
	public enum FtdiDeviceTypes
	{
		FT_DEVICE_BM = 0,
		FT_DEVICE_AM = 1,
		FT_DEVICE_100AX = 2,
		FT_DEVICE_UNKNOWN = 3,
		FT_DEVICE_2232 = 4,
		FT_DEVICE_232R = 5,
		FT_DEVICE_2232H = 6,
		FT_DEVICE_4232H = 7,
		FT_DEVICE_232H = 8
	}
}
