using System;
using System.Diagnostics;
using CommonLibrary;

namespace PanTiltLibrary.Protocol.AMC.Commands
{
    internal abstract class NetworkConfiguration : AmcCommand
    {
        private const string className = nameof(NetworkConfiguration);

        /// <summary>
        /// The network configuration index
        /// </summary>
        public const byte INDEX = 0x06;

        /// <summary>
        /// The length of the network configuration commands
        /// </summary>
        public const int LENGTH = 2;

        /// <summary>
        /// Gets or sets the configuration value.
        /// </summary>
        /// <value>The value.</value>
        public UInt16 Value
        {
            // The 16-bit value is held low byte first in the two data bytes.
            get { return (UInt16)(Data[INDEX_OF_DATA_FIELD + 1] << 8 |
                                  Data[INDEX_OF_DATA_FIELD]); }
            set
            {
                Data[INDEX_OF_DATA_FIELD] = (byte)(value);
                Data[INDEX_OF_DATA_FIELD + 1] = (byte)((value) >> 8);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkConfiguration" /> class.
        /// </summary>
        /// <param name="cmd">The command.</param>
        /// <param name="offset">The address.</param>
        /// <param name="value">The value.</param>
        public NetworkConfiguration(byte cmd, byte offset, UInt16 value = 0)
            : base(cmd, INDEX, offset, LENGTH)
        {
            string methodName = "::NetworkConfiguration";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, className + methodName);

            // For read commands the data array is only four bytes, so the data field is
            // written only for frames that are not built as a read.
            if (cmd != CMD_READ)
            {
                Value = value;
            }
        }
    } // end of class NetworkConfiguration


    /// <summary>
    /// Command set to set the network address of the PanTilt device.
    /// </summary>
    internal class SetNetworkAddress : NetworkConfiguration
    {
        private const string className = nameof(SetNetworkAddress);

        /// <summary>
        /// The network address offset
        /// </summary>
        public const byte OFFSET = 0x00;


        /// <summary>
        /// Initializes a new instance of the <see cref="SetNetworkAddress" /> class.
        /// </summary>
        /// <param name="networkAddress">The configuration.</param>
        public SetNetworkAddress(UInt16 networkAddress = 0) : base(CMD_WRITE, OFFSET, networkAddress)
        {
            string methodName = "::SetNetworkAddress";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, className + methodName);

            // Sets the same value the base constructor already wrote.
            Value = networkAddress;
        }
    }


    /// <summary>
    /// Command set to read the network address of the PanTilt device.
    /// </summary>
    internal class ReadNetworkAddress : NetworkConfiguration
    {
        private const string className = nameof(ReadNetworkAddress);

        /// <summary>
        /// The network address offset
        /// </summary>
        public const byte OFFSET = 0x00;


        /// <summary>
        /// Initializes a new instance of the <see cref="ReadNetworkAddress" /> class.
        /// </summary>
        public ReadNetworkAddress() : base(CMD_READ, OFFSET)
        {
            string methodName = "::ReadNetworkAddress";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, className + methodName);
        }
    }


    /// <summary>
    /// Writes the network baud rate setting at offset 1 of the network configuration index.
    /// </summary>
    internal class SetNetworkBaudRate : NetworkConfiguration
    {
        private const string className = nameof(SetNetworkBaudRate);

        /// <summary>
        /// The network baud rate offset
        /// </summary>
        public const byte OFFSET = 0x01;


        /// <summary>
        /// Initializes a new instance of the <see cref="SetNetworkBaudRate" /> class.
        /// </summary>
        /// <param name="networkBaudRate">The configuration.</param>
        public SetNetworkBaudRate(UInt16 networkBaudRate = 0) : base(CMD_WRITE, OFFSET, networkBaudRate)
        {
            string methodName = "::SetNetworkBaudRate";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, className + methodName);
        }
    }


    /// <summary>
    /// Reads the network baud rate setting at offset 1 of the network configuration index.
    /// </summary>
    internal class ReadNetworkBaudRate : NetworkConfiguration
    {
        private const string className = nameof(ReadNetworkBaudRate);

        /// <summary>
        /// The network baud rate offset
        /// </summary>
        public const byte OFFSET = 0x01;


        /// <summary>
        /// Initializes a new instance of the <see cref="ReadNetworkBaudRate" /> class.
        /// </summary>
        public ReadNetworkBaudRate() : base(CMD_READ, OFFSET)
        {
            string methodName = "::ReadNetworkBaudRate";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, className + methodName);
        }
    }
}
