/*
 * Decodes a Moxa discovery reply datagram into the DiscoveryResponse properties. The byte
 * constructor checks for opcode 0x81 in byte 0 and for byte 3 equal to the received length. If
 * either check fails, it logs and returns without setting any property. Otherwise it builds the
 * MAC address from bytes 14 to 19, a hex dump of the message and the sender's address text.
 * InitializeProperties supplies the default description and control port 10100.
 */
using System;
using System.Net;
using System.Runtime.InteropServices;
using CommonLibrary;
using CommonLibrary.Protocol;

namespace PanTiltLibrary.Protocol.Telvotec
{
    /// <summary>
    /// Represents the discovery response for Moxa
    /// </summary>
    [ComVisible(false)]
    public class MoxaDiscoveryResponse : DiscoveryResponse
    {
        #region Constants
        private const string className = nameof(MoxaDiscoveryResponse);
        #endregion // Constants

        #region Constructors and Initialization
        public MoxaDiscoveryResponse()
        {
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_METHOD, className + "::" + nameof(MoxaDiscoveryResponse) + "()");
        }

        public MoxaDiscoveryResponse(IPAddress ipAddress, Byte[] data, Int32 length)
        {
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_METHOD, className + "::" + nameof(MoxaDiscoveryResponse) + "(" + nameof(IPAddress) + ", byte[], int)");

            // A zero or negative length is rejected along with null data, and both throw
            // ArgumentNullException.
            if (null == data || length <= 0)
            {
                throw new ArgumentNullException("Invalid data");
            }

            // Opcode = 0x81
            int index = 0;
            var val = data[index++];
            if (val != 0x81)
            {
                Debugging.TRACE_EVENT(
                    System.Diagnostics.TraceEventType.Critical,
                    Debugging.BAD_CODE_PATH,
                    "Invalid Moxa Discovery opcode: " + val.ToString());
                return;
            }

            // Data length
            index = 3;
            // Byte 3 carries the packet length. A reply whose byte 3 differs from the received
            // count is logged and abandoned before any property is set.
            if (length != data[index])
            {
                Debugging.TRACE_EVENT(
                    System.Diagnostics.TraceEventType.Critical,
                    Debugging.BAD_CODE_PATH,
                    "Invalid Moxa Discovery response length: " + data.Length.ToString());
                return;
            }

            // Extract the MAC address
            MacAddress = data[14].ToString("X02");
            // Bytes 14 to 19 are read without a length check, so data must hold at least 20 bytes.
            // Each byte becomes two uppercase hex digits (0x0A, 0x1B gives "0A1B"), twelve
            // characters in all with no separators.
            MacAddress += data[15].ToString("X02");
            MacAddress += data[16].ToString("X02");
            MacAddress += data[17].ToString("X02");
            MacAddress += data[18].ToString("X02");
            MacAddress += data[19].ToString("X02");

            // copy the message data over
            index = 0;
            // Appends each of the first length bytes as two hex digits, so a 24-byte reply adds 48
            // characters. Message is appended to, not replaced.
            while (index < length)
            {
                Message += data[index++].ToString("X02");
            }

            // The address comes from the caller, not from the payload, and ipAddress must be
            // non-null here.
            IpAddress = ipAddress.ToString();
        }
        #endregion // Constructor and Initializarion

        #region Methods
        /// <summary>
        /// Calls the base reset first so that the Moxa defaults set after it are the ones that
        /// remain.
        /// </summary>
        protected internal override void InitializeProperties()
        {
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_METHOD, className + "::" + nameof(InitializeProperties));
            base.InitializeProperties();
            Message = string.Empty;
            DeviceDescription = "Moxa Pan-Tilt";
            ControlPort = 10100;
        }
        #endregion // Methods
    }
}
