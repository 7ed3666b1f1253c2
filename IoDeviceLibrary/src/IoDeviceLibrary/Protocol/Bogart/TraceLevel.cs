namespace IoDeviceLibrary.Protocol.Bogart
{
	/// <summary>
	/// Trace event ids of the Bogart battery monitor protocol; each id carries the level of its
	/// event (Error 2, Verbose 16), as the literal ids in the code do.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	internal enum TraceLevel
	{
		Error = 2,
		Method = 16
	}
}
