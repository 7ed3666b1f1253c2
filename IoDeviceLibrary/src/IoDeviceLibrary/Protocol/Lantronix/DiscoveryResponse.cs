/*
 * Parses a device discovery reply, given as a byte buffer plus the sender's address, into the
 * properties of the shared DiscoveryResponse base class. The parsing constructor first checks a
 * fixed leading header, then reads a unit-type byte. Only for one unit type, and only at an exact
 * 30-byte length, does it fill FirmwareVersion, DeviceName, MacAddress and IpAddress from fixed
 * offsets; DeviceName comes from LantronixDeviceType's id lookup. A hex rendering of the bytes
 * read builds up in Message throughout, so it records how far parsing got. A bad header, another
 * unit type or a wrong length ends the constructor quietly instead of throwing.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using CommonLibrary;
using CommonLibrary.Protocol;
using System.Net;

namespace IoDeviceLibrary.Protocol.Lantronix
{
    /// <summary>
    /// ComVisible(false) hides this type from COM clients.
    /// </summary>
    [ComVisible(false)]
    public class DiscoveryResponse : CommonLibrary.Protocol.DiscoveryResponse
    {
        #region Constructors

        /// <summary>
        /// Builds an empty reply; it only traces, so property values are whatever the base
        /// constructor leaves.
        /// </summary>
        public DiscoveryResponse() :
            base()
        {
            const string
            METHOD = "::LantronixDiscoveryResponse()";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose, Debugging.BASIC_LEVEL,
                className + METHOD
                );
        }

        /// <summary>
        /// Parses data, of which the first length bytes are meaningful, sent from ipAddress; apart
        /// from null or non-positive input, failures end construction silently, so callers must
        /// inspect the resulting properties.
        /// </summary>
        public DiscoveryResponse(IPAddress ipAddress, byte[] data, int length)
        {
            const string
            METHOD = "::LantronixDiscoveryResponse(IPAddress, byte[], int)";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose, Debugging.BASIC_LEVEL,
                className + METHOD
                );

            // Both null data and a length of zero or less raise ArgumentNullException.
            if (data == null || length <= 0)
            {
                throw new ArgumentNullException("Invalid data");
            }

            // indexOfLength is shared by the header loop and the unit-type read: when the loop
            // finishes it points just past the header.
            int indexOfLength = 0;
            for (; indexOfLength < DISCOVERY_RESPONSE_DATA_HEADER.Length; indexOfLength++)
            {
                // The byte is appended to Message before it is compared, so after a mismatch at
                // index 1 Message holds two hex pairs, four characters, showing where the header
                // failed.
                Message += data[indexOfLength].ToString("X02");
                if (data[indexOfLength] != DISCOVERY_RESPONSE_DATA_HEADER[indexOfLength])
                {
                    Debugging.TRACE_EVENT(
                        TraceEventType.Information, Debugging.DETAILED_LEVEL,
                        "Invalid Lantronix Discovery response: " + Message
                        );
                    // Returns without throwing; this constructor assigns none of the parsed
                    // properties on this path.
                    return;
                }
            }

            // With the three-byte header array the unit type is read from index 3, and the index
            // is advanced past it.
            byte
            unitType = data[indexOfLength++];
            Message += unitType.ToString("X02");

            // Only this unit type is decoded; any other value leaves just Message filled in.
            if (unitType == 0xF7)
            {
                // The reply must be exactly 30 bytes because fields are read at fixed offsets
                // ending at index 29. FirmwareVersion, set next, joins byte 7 in decimal with the
                // high nibble of byte 6: byte 6 of 0x12 and byte 7 of 0x06 give "6.1".
                if (length != 30)
                {
                    Debugging.TRACE_EVENT(
                        TraceEventType.Critical, Debugging.DETAILED_LEVEL,
                        "Invalid Lantronix Discovery response length: " + data.Length.ToString()
                        );
                    return;
                }

                #region 2 octets at index(6)
                /*
                 * Description: Lantronix firmware type, length, and value indicating firmware version
                 */
                FirmwareVersion = data[7].ToString() + "." + (data[6] >> 4).ToString();
                #endregion 2 octets at index(6)

                #region 2 octets starting at index(8)
                /*
                 * Description: Two ASCII characters identifying Lantronix device type
                 */
                string
                    typeId = string.Empty;
                // Each byte becomes the char with the same code value, and the two-character id
                // must match a known id exactly, including case, or the lookup yields "unknown".
                typeId += ((char)data[8]).ToString();
                typeId += ((char)data[9]).ToString();
                DeviceName = LantronixDeviceType.GetLantronixDeviceDescription(typeId);
                #endregion 2 octets starting at index(8)

                #region 6 octets from index(24)
                // MacAddress is twelve uppercase hex digits with no separators; bytes 00 1A 2B 3C
                // 4D 5E give "001A2B3C4D5E".
                MacAddress =
                    data[24].ToString("X02") +
                    data[25].ToString("X02") +
                    data[26].ToString("X02") +
                    data[27].ToString("X02") +
                    data[28].ToString("X02") +
                    data[29].ToString("X02");
                #endregion 6 octets from index(24)

                // For debugging...
                indexOfLength = 0;
                // Appends a hex dump of all length bytes after the header and unit-type hex
                // already in Message, so a 30-byte reply adds 60 more characters.
                while (indexOfLength < length)
                {
                    Message += data[indexOfLength++].ToString("X02");
                }

                // The IP address comes from the sender address passed in, not from the payload;
                // ipAddress must be non-null on this path or ToString throws.
                IpAddress = ipAddress.ToString();
            }
        }

        #endregion // Constructors

        #region Methods

        /// <summary>
        /// Calls the base first so the values set here replace its defaults; the fixed description
        /// and control port apply to every reply of this type.
        /// </summary>
        protected internal
        override
        void
        InitializeProperties()
        {
            const string
            METHOD = "::InitializeProperties";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose, Debugging.BASIC_LEVEL,
                className + METHOD
                );

            base.InitializeProperties();

            FirmwareVersion = string.Empty;
            Message = string.Empty;

            DeviceDescription = "Lantronix Serial Port Server";
            ControlPort = 9999;
        }
        #endregion // Methods

        // Properties:
        public
        string
        FirmwareVersion
        {
            get;
            // Only this class sets FirmwareVersion, either to empty in InitializeProperties or
            // from the reply bytes.
            private set;
        }

        #region Constants

        /// <summary>
        /// The length of this array decides how many leading reply bytes are compared and where the
        /// unit type sits; because it is public, static and mutable, changing it changes parsing
        /// for every later instance.
        /// </summary>
        public static byte[]
        DISCOVERY_RESPONSE_DATA_HEADER = new byte[3];
        const string
        className = "LantronixDiscoveryResponse";

        const int
        macAddressLength = 6,
        ipAddressLength = 4,
        firmwareDataLength = 14;

        #endregion // Constants
    }
}
