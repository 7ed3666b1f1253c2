/*
 * Builds and parses the Credentials command frame, code 0x20, whose payload is a single byte. A
 * new frame gets one data byte from the base class, then has its checksum and message string
 * refreshed. A received message is copied and kept only if byte 1 holds 0x20. Writing ConnectData
 * repeats the same refresh, so the frame never carries a stale checksum.
 */
using System;
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.Protocol;
using MassNotificationLibrary.Protocol.Telvotec;

namespace MassNotificationLibrary.Protocol.Telvotec.Commands
{
    /// <summary>
    /// Command 0x20, carrying a single data byte at index 4.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class Connect : MassNotificationCommand
    {
        #region ::CONSTANTS:

        private const string className = "Connect";

        public const byte COMMAND = 0x20;

        #endregion
        #region ::ATTRIBUTES:
        #endregion
        #region ::PROPERTIES:

        private const int indexOfConnectData = 4;

        public Byte ConnectData
        {
            get { return Data[indexOfConnectData]; }
            // Both calls are needed after every write. Without UpdateChecksum the frame would keep
            // the checksum of the old byte value.
            set { Data[indexOfConnectData] = value; UpdateChecksum(); CreateMessageString(); }
        }

        #endregion
        #region ::CTORS:

        /// <summary>
        /// The 1 asks the base for exactly one payload byte, the one ConnectData reads at index 4.
        /// </summary>
        public Connect() : base(COMMAND, 1)
        {
            string methodName = "::Connect";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventId.Command, className + methodName);

            UpdateChecksum();
            CreateMessageString();
        }

        /// <summary>
        /// Wraps a received message and throws FormatException unless byte 1 is the Connect command
        /// code.
        /// </summary>
        public Connect(IDeviceMessage command)
            : base(command.Data, 0, command.DataLength)
        {
            string methodName = "::Connect";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventId.Command, className + methodName);

            // Only the command code is tested here. The received checksum is neither recomputed
            // nor compared.
            if (Data[1] != COMMAND) throw new FormatException(className + methodName);
        }

        #endregion
        #region ::METHODS:
        #endregion
        #region ::EVENTS:
        #endregion
    }
}
