/*
 * Holds framing constants for a Meanwell line protocol: the CR and LF characters, their
 * two-character terminator string, and a minimum data length of 2.
 */
using System.Runtime.InteropServices;

namespace IoDeviceLibrary.Protocol.Meanwell {
	[ComVisible(false)]
	public static class MeanwellConstants {
		#region Constants
		private const string className = "MeanwellConstants";

		public const char	CARRIAGE_RETURN			= (char)0x0D;
		public const char	LINE_FEED				= (char)0x0A;

		public static string	TERMINATION_SEQUENCE	= "\r\n";

		public const	int		MINIMUM_DATA_LENGTH		= 2;
		#endregion Constants
	}
}
