/*
 * Builds and parses the Credentials command frame, code 0x22, which carries one credential byte.
 * The default constructor sizes the frame for a single data byte, then refreshes the checksum and
 * the message string. The message-wrapping constructor copies an incoming frame and accepts it
 * only if byte 1 equals 0x22. Setting CredentialsData rewrites index 4 and refreshes both again.
 */
using System;
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.Protocol;
using MassNotificationLibrary.Protocol.Telvotec;

namespace MassNotificationLibrary.Protocol.Telvotec.Commands
{
    /// <summary>
    /// Command 0x22, whose credential value is a single byte at index 4.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class Credentials : MassNotificationCommand
    {
        #region ::CONSTANTS:

        private const string className = "Credentials";

        public const byte COMMAND = 0x22;

        #endregion
        #region ::ATTRIBUTES:
        #endregion
        #region ::PROPERTIES:

        private const int indexOfCredentialsData = 4;
        public Byte CredentialsData
        {
            get { return Data[indexOfCredentialsData]; }
            // The checksum is recomputed on every assignment. A frame sent after changing this
            // byte without the refresh would carry a mismatched checksum.
            set { Data[indexOfCredentialsData] = value; UpdateChecksum(); CreateMessageString(); }
        }

        #endregion
        #region ::CTORS:

        /// <summary>
        /// The second argument, 1, reserves the single payload byte at index 4 that CredentialsData
        /// uses.
        /// </summary>
        public Credentials() : base(COMMAND, 1)
        {
            string methodName = "::Credentials";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventId.Command, className + methodName);

            UpdateChecksum();
            CreateMessageString();
        }

        /// <summary>
        /// Wraps a received message and throws FormatException unless byte 1 is the Credentials
        /// command code.
        /// </summary>
        public Credentials(IDeviceMessage command)
            : base(command.Data, 0, command.DataLength)
        {
            string methodName = "::Credentials";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventId.Command, className + methodName);

            // A frame with any other code at byte 1 is rejected, even if its length and checksum
            // are otherwise well formed.
            if (Data[1] != COMMAND) throw new FormatException(className + methodName);
        }

        #endregion
        #region ::METHODS:
        #endregion
        #region ::EVENTS:
        #endregion
    }
}
