using System.Diagnostics;
using CommonLibrary;

namespace CameraControllerLibrary.Protocol.Visca
{
    /// <summary>
    /// Class represents a Visca command.  Message data can come from a command
    /// too, so base functionality like header data is provided. CreateMessage in
    /// dervied classes will help provide better logging messages.
    /// </summary>
    class ViscaCommand : ViscaTransmitMessage
    {
        private const string className = nameof(ViscaCommand);

        /// <summary>
        /// The command-code byte follows the header bytes set by the length constructor.
        /// </summary>
        private const int INDEX_OF_COMMAND_CODE = 3;

        /// <summary>
        /// The setter truncates to a byte, so only the low 8 bits of a larger value are stored.
        /// </summary>
        protected int CommandCode
        {
            get { return Data[INDEX_OF_COMMAND_CODE]; }
            set { Data[INDEX_OF_COMMAND_CODE] = (byte)value; }
        }

        /// <summary>
        /// Outgoing commands always get packet type 1 and category 4. The buffer constructor below
        /// sets neither and keeps what the buffer holds.
        /// </summary>
        public ViscaCommand(int dataLength) : base(dataLength)
        {

            var methodName = "::" + nameof(ViscaCommand);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
            PacketType = ViscaConstants.PACKET_TYPE_COMMAND;
            CategoryCode = ViscaConstants.CATEGORY_CAMERA_1;
        }

        public ViscaCommand(byte[] dataBuffer, int startIndex, int dataLength) : base(dataBuffer, startIndex, dataLength)
        {

            var methodName = "::" + nameof(ViscaCommand);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
        }
    }
}
