namespace IoDeviceLibrary.Protocol.Meanwell
{
	/// <summary>
	/// Trace event ids of the Meanwell protocol; each id carries the level of its event
	/// (Error 2, Verbose 16), as the literal ids in the code do.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	internal static class MeanwellManager
	{
		internal enum Event : uint
		{
			ERROR = 2,
			CTOR = 16
		}
	}
}
