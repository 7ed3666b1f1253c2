using System;
using System.Diagnostics;
using CommonLibrary;

namespace PanTiltLibrary.Protocol.AMC.Commands
{
    internal abstract class DriveParameters : AmcCommand
    {
        private const string className = nameof(DriveParameters);

        public const int LENGTH = 4;

        /// <summary>
        /// Gets or sets the configuration value.
        /// </summary>
        /// <value>The value.</value>
        public RestoreDriveParametersType Value
        {
            // Only the low 16 bits are read back; the upper two bytes of the four-byte field are
            // written as zero.
            get
            {
                return (RestoreDriveParametersType)(Data[INDEX_OF_DATA_FIELD] |
                                  (Data[INDEX_OF_DATA_FIELD + 1] << 8));
            }
            private set
            {
                Data[INDEX_OF_DATA_FIELD] = (byte)value;
                // The cast to UInt32 keeps the shift unsigned so the second byte takes bits 15-8
                // of the value.
                Data[INDEX_OF_DATA_FIELD + 1] = (byte)((UInt32)value >> 8);
                Data[INDEX_OF_DATA_FIELD + 2] = 0;
                Data[INDEX_OF_DATA_FIELD + 3] = 0;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DriveParameters" /> class.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="offset">The address.</param>
        /// <param name="driveParameters">The drive parameters.</param>
        public DriveParameters(
            byte index,
            byte offset,
            RestoreDriveParametersType driveParameters = RestoreDriveParametersType.axis_parameters)
            : base(CMD_WRITE, index, offset, LENGTH)
        {
            string methodName = "::DriveParameters";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, className + methodName);

            // Every drive-parameter command is a write; the selected type fills the data field
            // after the header is built.
            Value = driveParameters;
        }
    } // end of class DriveParameters


    /// <summary>
    /// Restores (loads) the Drive Parameters from the onboard Flash memory.
    /// </summary>
    internal class RestoreDriveParameters : DriveParameters
    {
        private const string className = nameof(RestoreDriveParameters);

        /// <summary>
        /// The index used to restore drive parameters.
        /// </summary>
        public const byte INDEX = 0x09;

        /// <summary>
        /// The offset used to restore drive parameters.
        /// </summary>
        public const byte OFFSET = 0x00;

        /// <summary>
        /// Uses the same index and offset as StoreDriveParameters, so the two are told apart only
        /// by the value in the data field.
        /// </summary>
        public RestoreDriveParameters(RestoreDriveParametersType driveParameters) : base(INDEX, OFFSET, driveParameters)
        {
            string methodName = "::RestoreDriveParameters";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, className + methodName);
        }
    }


    /// <summary>
    /// Stores the Drive Parameters in the onboard Flash memory.
    /// </summary>
    internal class StoreDriveParameters : DriveParameters
    {
        private const string className = nameof(StoreDriveParameters);

        /// <summary>
        /// The index used to store drive parameters.
        /// </summary>
        public const byte INDEX = 0x09;

        /// <summary>
        /// The offset used to store drive parameters.
        /// </summary>
        public const byte OFFSET = 0x00;

        public StoreDriveParameters(RestoreDriveParametersType driveParameters) : base(INDEX, OFFSET, driveParameters)
        {
            string methodName = "::StoreDriveParameters";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, className + methodName);
        }
    }
}
