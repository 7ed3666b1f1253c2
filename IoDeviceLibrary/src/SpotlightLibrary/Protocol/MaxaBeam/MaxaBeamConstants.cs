/*
 * Protocol constants shared by the MaxaBeam command classes.
 */
using System.Runtime.InteropServices;
using CommonLibrary;
using CommonLibrary.Protocol;

namespace SpotlightLibrary.Protocol.MaxaBeam
{
    [ComVisible(false)]
    public static class MaxaBeamConstants
    {
        static string className = @"MaxaBeamConstants";

        /// <summary>
        /// A verbatim literal, so it holds backslash, r, backslash, n as text, unlike the
        /// CARRIAGE_RETURN and LINE_FEED characters.
        /// </summary>
        public static string TERMINATION_SEQUENCE = @"\r\n";

        public const char CARRIAGE_RETURN = '\r';
        public const char LINE_FEED = '\n';
        public const int MINIMUM_DATA_LENGTH = 0x2;
    }
}
