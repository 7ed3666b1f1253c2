/*
 * Builds the six-byte Visca mode command, code 0x15, that turns the on-screen display on or off.
 * The boolean becomes the mode byte inside ViscaModeCommand's constructor, which then calls
 * CreateMessage.
 */
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.Protocol;

namespace CameraControllerLibrary.Protocol.Visca
{
    /// <summary>
    /// Visca command used to control Display functionality.
    /// </summary>
    /// <seealso cref="CameraControllerLibrary.Protocol.Visca.ViscaModeCommand" />
    class ViscaDisplayCommand : ViscaModeCommand
    {
        private const string className = nameof(ViscaDisplayCommand);

        private const byte CAM_Display = 0x15;

        public ViscaDisplayCommand(bool modeValue)
            : base(CAM_Display, modeValue)
        {
            var methodName = "::" + nameof(ViscaDisplayCommand);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
        }

        protected override void CreateMessage()
        {
            var methodName = "::" + nameof(CreateMessage);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
            // The label goes in before the base call, so it leads anything the base appends.
            Message += "ViscaDisplayCommand: ";
            base.CreateMessage();
        }
    }
}
