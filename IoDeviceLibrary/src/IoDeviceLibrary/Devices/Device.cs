namespace IoDeviceLibrary.Devices
{
	/// <summary>
	/// Trace event ids of the device classes; each id carries the level of its event (Error 2,
	/// Information 8, Verbose 16), as the literal ids in the code do.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public static class Device
	{
		public const int DEBUG_ERROR_EVENT_ID = 2;
		public const int DEBUG_INFORMATION_EVENT_ID = 8;
		public const int DEBUG_CONSTRUCTORS_EVENT_ID = 16;
	}
}
