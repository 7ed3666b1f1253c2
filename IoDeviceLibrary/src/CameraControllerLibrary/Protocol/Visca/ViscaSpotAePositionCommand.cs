/*
 * Builds the nine-byte Visca command, code 0x29, that sets the spot auto exposure position. The
 * ushort constructor lets ViscaPositionCommand encode the value into four nibbles before
 * CreateMessage runs.
 */
using System;
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.Protocol;

namespace CameraControllerLibrary.Protocol.Visca
{  /// <summary>
    /// Visca command used to set the Spot AE position.
    /// </summary>
    /// <seealso cref="CameraControllerLibrary.Protocol.Visca.ViscaPositionCommand" />
    class ViscaSpotAePositionCommand : ViscaPositionCommand
    {
        private const string className = nameof(ViscaSpotAePositionCommand);

        private const byte CAM_SpotAE_Position = 0x29;

        /// <summary>
        /// For example, 0x0305 is sent as Data[4..7] = 0x00, 0x03, 0x00, 0x05.
        /// </summary>
        public ViscaSpotAePositionCommand(ushort positionRaw)
            : base(CAM_SpotAE_Position, positionRaw)
        {
            var methodName = "::" + nameof(ViscaSpotAePositionCommand);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
        }

        /// <summary>
        /// Uses the code-only base constructor, so PositionRaw stays zero and PreparePacket is not
        /// called.
        /// </summary>
        public ViscaSpotAePositionCommand(string positionInSomeUnit)
            : base(CAM_SpotAE_Position)
        {
            var methodName = "::" + nameof(ViscaSpotAePositionCommand) + "(String)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
        }

        protected override void CreateMessage()
        {
            var methodName = "::" + nameof(CreateMessage);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
            // The label precedes whatever ViscaPositionCommand's chain adds, since it is appended
            // first.
            Message += "ViscaSpotAePositionCommand: ";
            base.CreateMessage();
        }
    }
}
