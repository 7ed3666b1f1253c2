/*
 * Encodes and decodes a client list message with command byte 0x59. Its payload starts at offset 4
 * with a one-byte client count, followed by four bytes for each IPv4 address. The first
 * constructor turns a received response into dotted address strings, after checking that the
 * length can hold every address. The second builds the payload from such strings and then computes
 * the checksum over the finished buffer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Runtime.InteropServices;
using CommonLibrary;


namespace MassNotificationLibrary.Protocol.Telvotec.Responses
{
    [ComVisibleAttribute(false)]
    public class GetClientList : MassNotificationResponse
    {
        private const string className = "GetClientList";

        #region Constants

        private const byte COMMAND = 0x59; // 89

        /// <summary>
        /// The count byte is the first payload byte, and address bytes follow it directly from
        /// offset 5.
        /// </summary>
        private const int indexOfClientCount = 4;

        #endregion Constants

        #region Data variables

        /// <summary>
        /// The setter keeps only the low 8 bits of the value, so a count of 256 is stored as 0.
        /// </summary>
        public int ClientCount { get { return Data[indexOfClientCount]; } set { Data[indexOfClientCount] = (byte)value; } }

        private List<string> cientIpAddresses;
        /// <summary>
        /// Each call wraps the live list in a new read-only view. After a failed length check the
        /// list is empty, not null.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<string> CientIpAddresses { get { return cientIpAddresses.AsReadOnly(); } }

        #endregion Data variables

        #region Constructors

        /// <summary>
        /// Reads the count and addresses from Data as the base constructor leaves it. An address is
        /// decoded only when the length check passes.
        /// </summary>
        public GetClientList(MassNotificationResponse response)
            :base(response, COMMAND)
        {
            string debugMessage = "::GetClientList";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, cLEVEL_FULL_DETAIL, className + debugMessage);

            cientIpAddresses = new List<string>();
            // Worked example: a count of 3 needs DataLength of at least 6 + 12 = 18. Anything
            // shorter logs an error and keeps the empty list.
            if( this.DataLength < 6 + ( this.ClientCount * 4 ) )
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + debugMessage + ": Invalid message length");
                return;                
            }
            // 6 = 
            //       1 command byte 
            //     + 1 length byte
            //     + 1 ClientCount byte
            //     + 2 Checksum bytes
            //     + 1 Remainder of buffer after checksum
            // Note the test does not check for the LF/CR since it is in the extra buffer - the test is to ensure we can decode the IP addresses safely
            int ipAddressByteIndex = indexOfClientCount + 1;
            for (int ipIndex = 0; ipIndex < this.ClientCount; ++ipIndex)
            {
                // Each pass takes the next four consecutive bytes in wire order and advances the
                // shared index by 4.
                byte[] ipAddressBytes = new byte[] { Data[ipAddressByteIndex++], Data[ipAddressByteIndex++],
                                                     Data[ipAddressByteIndex++], Data[ipAddressByteIndex++] };
                // A four-byte array gives an IPv4 address, so ToString yields the dotted form.
                var address = new IPAddress(ipAddressBytes);
                cientIpAddresses.Add(address.ToString());
            }
        }

        /// <summary>
        /// The base is sized at 1 + 4 × count: one count byte plus four bytes for each address. For
        /// example, three addresses give 13.
        /// </summary>
        public GetClientList(List<string> ipAddresses)
            : base(COMMAND, 1 + ipAddresses.Count * 4  )
        {
            string debugMessage = "::GetClientList";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, cLEVEL_FULL_DETAIL, className + debugMessage);
            // Writing starts at the count offset, so the count byte comes first and the addresses
            // follow it.
            int ipAddressByteIndex = indexOfClientCount;

            Data[ipAddressByteIndex++] = (byte)ipAddresses.Count;
            foreach( var address in ipAddresses)
            {
                string[] addressBytes = new string[0];
                try
                {
                    addressBytes = address.Split('.');
                    // Any string that does not split into exactly four dot-separated parts is
                    // logged and encoded as four zero bytes.
                    if ( addressBytes.Length != 4)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + debugMessage + ": Length != 4");
                        addressBytes = new string[] { "0", "0", "0", "0" };
                    }
                    for (int byteIndex = 0; byteIndex < 4; ++byteIndex)
                    {
                        byte addressByte = 0;
                        // If TryParse fails, addressByte ends up 0. A part such as "300" or "x"
                        // therefore becomes a zero byte and does not throw.
                        byte.TryParse(addressBytes[byteIndex], out addressByte);
                        Data[ipAddressByteIndex++] = addressByte;
                    }
                }
                catch (Exception e)
                {
                    // An exception for one entry, such as a null string failing in Split, is
                    // logged, and the loop goes on to the next entry.
                    Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + debugMessage + ": " + e.Message);
                }
            }

            // finalize and debug
            Checksum = MassNotificationConstants.CalculateChecksum(Data, 0, DataLength);
            // The checksum above is computed over Data only after every address byte is written.
            // Any write to Data after that point would not be covered by it.
            UpdateDebugMessage();
        }

        #endregion Constructors
    }
}
