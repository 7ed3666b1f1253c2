namespace IoDeviceLibrary.Protocol.Meanwell
{
	/// <summary>
	/// The number of bytes that end a Meanwell frame: the single carriage return.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	internal enum TerminationLength
	{
		Length = 1
	}
}
