/*
 * Parses one SIP client status line into typed fields when a response is built from a base
 * BarixResponse. The constructor trims Message and requires the "STATUS " prefix and exactly five
 * comma-separated fields. Only then does it fill UserId, ConnectionState and the three masks, and
 * it sets IsStatus last. A line that fails the prefix or field-count check keeps the defaults:
 * empty UserId, unknown state, zero masks and IsStatus false.
 */
using System;
using System.Diagnostics;
using System.Globalization;

using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix.SipClient.Responses
{
    /// <summary>
    /// Status line of the SIP client firmware: "STATUS user,state,inputs,outputs,relays", for
    /// example "STATUS 1001,registered,0x03,0x00,0x01". The three masks are hexadecimal bytes.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class BarixSipClientResponse : BarixResponse
    {
        private const string className = "BarixSipClientResponse";

        /// <summary>
        /// The trailing space is part of the prefix, so "STATUS1001,..." is rejected, and
        /// Substring(STATUS.Length) starts exactly at the user id.
        /// </summary>
        public const string STATUS = "STATUS ";

        /// <summary>
        /// Registration and call state of the SIP client.
        /// </summary>
        public enum ConnectionStateType
        {
            unknown,
            not_registered,
            registered,
            in_call
        }

        public string UserId { get; private set; }
        public ConnectionStateType ConnectionState { get; private set; }
        public byte Inputs { get; private set; }
        public byte Outputs { get; private set; }
        public byte Relays { get; private set; }

        /// <summary>
        /// True when the line is a complete status line.
        /// </summary>
        public bool IsStatus { get; private set; }

        public BarixSipClientResponse(BarixResponse response)
            : base(response)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + "::BarixSipClientResponse");

            UserId = string.Empty;
            ConnectionState = ConnectionStateType.unknown;

            string text = (Message ?? string.Empty).Trim();
            if (!text.StartsWith(STATUS))
            {
                return;
            }
            string[] fields = text.Substring(STATUS.Length).Split(',');
            if (fields.Length != 5)
            {
                return;
            }
            ConnectionStateType state;
            // Fields are not trimmed and this overload is case-sensitive, so " registered" or
            // "Registered" becomes unknown without rejecting the line.
            if (!Enum.TryParse(fields[1], out state))
            {
                state = ConnectionStateType.unknown;
            }
            UserId = fields[0];
            ConnectionState = state;
            // A mask that is not hex or is above FF makes byte.Parse throw out of the constructor,
            // instead of returning with IsStatus false.
            Inputs = parseByte(fields[2]);
            Outputs = parseByte(fields[3]);
            Relays = parseByte(fields[4]);
            IsStatus = true;
        }

        /// <summary>
        /// Only a lowercase "0x" is stripped. For example "0x1F" becomes "1F", which gives 31,
        /// while "0X1F" reaches byte.Parse unchanged and fails.
        /// </summary>
        private static byte parseByte(string text)
        {
            text = text.Trim();
            if (text.StartsWith("0x"))
            {
                text = text.Substring(2);
            }
            return byte.Parse(text, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        }
    }
}
