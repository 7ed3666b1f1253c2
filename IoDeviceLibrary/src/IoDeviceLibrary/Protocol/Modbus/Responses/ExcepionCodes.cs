using System.Runtime.InteropServices;

namespace IoDeviceLibrary.Protocol.Modbus.Responses
{
    /// <summary>
    /// Modbus exception codes
    /// </summary>
    [ComVisible(false)]
    public enum ExcepionCodes : byte
    {
        /// <summary>
        /// Unknown exception
        /// </summary>
        unknown = 0x00,

        /// <summary>
        /// Illegal Function
        /// </summary>
        ILLEGAL_CODE = 0x01,

        /// <summary>
        /// Codes 0x02 to 0x06 follow the Modbus exception codes; the trailing comments give the
        /// meaning and the suggested response.
        /// </summary>
        ILLEGAL_DATA_ADDRESS = 0x02,  //* | illegal register address, function code | check query for errors */
        ILLEGAL_DATA_VALUE = 0x03,	//* | illegal value being sent to device | not currently used */
        SERVER_FAILURE = 0x04,		//* | error taking action requested command | take action to bring remote device on line */
        ACKNOWLEDGE = 0x05,			//* | remote device has accepted command, will return error message after command execution | no
						            //		action required (advises device is still active). Used for long duration commands.*/

        /// <summary>
        /// Server busy
        /// </summary>
        SERVER_BUSY = 0x06,			//* | remote device has received command but has no buffer to hold the command (busy, receiving response) | no action
						            //		required (advises device is still active). Not currently used.*/
									
		//CODES 0x07 - 0x09 are unused and reserved
        GATEWAY_PROBLEM1 = 0x0A,
        /// <summary>
        /// Codes 0x07 to 0x09 have no member, so casting them gives an unnamed value.
        /// </summary>
        GATEWAY_PROBLEM2 = 0x0B
    }
}
