namespace IoDeviceLibrary.Common
{
	/// <summary>
	/// Trace event ids of the I/O device library; each id carries the level of its event
	/// (Error 2, Warning 4), as the literal ids in the code do.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public enum TraceEventID
	{
		GENERAL_USER_ERROR = 2,
		GENERAL_USER_ALERT = 4
	}
}
