/*
 * Builds the six-byte Visca mode command, code 0x61, that turns left-right reverse on or off.
 * ViscaModeCommand places the code and the converted boolean in the packet and then invokes
 * CreateMessage.
 */
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.Protocol;

namespace CameraControllerLibrary.Protocol.Visca
{
    /// <summary>
    /// Visca command used to control Left Right Reverse functionality.
    /// </summary>
    /// <seealso cref="CameraControllerLibrary.Protocol.Visca.ViscaModeCommand" />
    class ViscaLrReverseCommand : ViscaModeCommand
    {
        private const string className = nameof(ViscaLrReverseCommand);

        /// <summary>
        /// This shares the byte 0x61 with CAM_LR_REVERSE_MODE_INQ; ViscaCommand gives this packet
        /// the command packet type.
        /// </summary>
        private const byte CAM_LR_Reverse = 0x61;

        public ViscaLrReverseCommand(bool modeValue)
            : base(CAM_LR_Reverse, modeValue)
        {
            var methodName = "::" + nameof(ViscaLrReverseCommand);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
        }

        protected override void CreateMessage()
        {
            var methodName = "::" + nameof(CreateMessage);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
            Message += "ViscaLrReverseCommand: ";
            base.CreateMessage();
        }
    }
}
