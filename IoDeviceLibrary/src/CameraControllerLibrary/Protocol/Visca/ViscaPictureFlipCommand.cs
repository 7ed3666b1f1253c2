/*
 * Builds the six-byte Visca mode command, code 0x66, that turns picture flip on or off.
 * ViscaModeCommand stores the boolean, writes the code and mode byte into the packet, and then
 * calls CreateMessage.
 */
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.Protocol;

namespace CameraControllerLibrary.Protocol.Visca
{
    /// <summary>
    /// Visca command used to control PictureFlip functionality.
    /// </summary>
    /// <seealso cref="CameraControllerLibrary.Protocol.Visca.ViscaModeCommand" />
    class ViscaPictureFlipCommand : ViscaModeCommand
    {
        private const string className = nameof(ViscaPictureFlipCommand);

        private const byte CAM_PictureFlip = 0x66;

        /// <summary>
        /// Only a trace is added here; the packet is complete once the base constructor returns.
        /// </summary>
        public ViscaPictureFlipCommand(bool modeValue)
            : base(CAM_PictureFlip, modeValue)
        {
            var methodName = "::" + nameof(ViscaPictureFlipCommand);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
        }

        protected override void CreateMessage()
        {
            var methodName = "::" + nameof(CreateMessage);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
            Message += "ViscaPictureFlipCommand: ";
            base.CreateMessage();
        }
    }
}
