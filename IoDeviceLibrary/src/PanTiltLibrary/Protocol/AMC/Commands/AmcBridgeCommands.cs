using System.Diagnostics;
using CommonLibrary;

namespace PanTiltLibrary.Protocol.AMC.Commands
{
    /// <summary>
    /// Command to set the Access Control settings
    /// </summary>
    internal abstract class AccessControl : AmcCommand
    {
        private const string className = nameof(AccessControl);

        /// <summary>
        /// The command index
        /// </summary>
        public const byte INDEX = 0x07;

        /// <summary>
        /// The command offset
        /// </summary>
        public const byte OFFSET = 0x00;

        /// <summary>
        /// The length
        /// </summary>
        public const int LENGTH = 2;

        /// <summary>
        /// Gets or sets the access group used to determine the bridge used for command.
        /// </summary>
        /// <value>The access group.</value>
        public AccessGroupType AccessGroup
        {
            // Only the low data byte holds the group; the second byte is always written as zero.
            get { return (AccessGroupType)Data[INDEX_OF_DATA_FIELD]; }
            protected set
            {
                Data[INDEX_OF_DATA_FIELD] = (byte)value;
                Data[INDEX_OF_DATA_FIELD + 1] = 0;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AccessControl" /> class.
        /// </summary>
        /// <param name="cmd">The command.</param>
        public AccessControl(byte cmd) : base(cmd, INDEX, OFFSET, LENGTH)
        {
            string methodName = "::AccessControl";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, className + methodName);
        }
    } // end of class AccessControl


    /// <summary>
    /// Command ot set the access control
    /// </summary>
    internal class SetAccessControl : AccessControl
    {
        private const string className = nameof(SetAccessControl);

        /// <summary>
        /// Initializes a new instance of the <see cref="SetAccessControl" /> class.
        /// </summary>
        public SetAccessControl() : base(CMD_WRITE)
        {
            string methodName = "::SetAccessControl";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, className + methodName);

            // The default grants the combined Operational, Tuning and Comm1 groups as one flag
            // value.
            AccessGroup = AccessGroupType.Operational | AccessGroupType.Tuning | AccessGroupType.Comm1;

            // The message string is rebuilt after the data field is filled, since the base
            // constructor only does so for reads.
            CreateMessageString();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SetAccessControl" /> class.
        /// </summary>
        /// <param name="accessGroup">The access group.</param>
        public SetAccessControl(AccessGroupType accessGroup) : base(CMD_WRITE)
        {
            string methodName = "::SetAccessControl";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, className + methodName);

            AccessGroup = accessGroup;

            CreateMessageString();
        }
    } // end of SetAccessControl


    /// <summary>
    /// Command ot read the access control
    /// </summary>
    internal class ReadAccessControl : AccessControl
    {
        private const string className = nameof(ReadAccessControl);

        /// <summary>
        /// Initializes a new instance of the <see cref="ReadAccessControl" /> class.
        /// </summary>
        public ReadAccessControl() : base(CMD_READ)
        {
            string methodName = "::ReadAccessControl";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, className + methodName);
        }
    } // end of ReadAccessControl
}
