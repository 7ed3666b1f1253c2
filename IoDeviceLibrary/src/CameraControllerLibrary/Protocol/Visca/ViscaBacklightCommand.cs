/*
 * Builds the six-byte Visca mode command, code 0x33, that turns backlight compensation on or off.
 * ViscaModeCommand stores the boolean, puts the code and mode byte into the packet, and then calls
 * CreateMessage from its constructor.
 */
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.Protocol;

namespace CameraControllerLibrary.Protocol.Visca
{
    /// <summary>
    /// Visca command used to control Backlight functionality.
    /// </summary>
    /// <seealso cref="CameraControllerLibrary.Protocol.Visca.ViscaModeCommand" />
    class ViscaBacklightCommand : ViscaModeCommand
    {
        private const string className = nameof(ViscaBacklightCommand);

        private const byte CAM_BackLight = 0x33;

        /// <summary>
        /// This constructor only adds a trace; the code, the boolean and the packet bytes are all
        /// handled by the base.
        /// </summary>
        public ViscaBacklightCommand(bool modeValue)
            : base(CAM_BackLight, modeValue)
        {
            var methodName = "::" + nameof(ViscaBacklightCommand);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
        }

        protected override void CreateMessage()
        {
            var methodName = "::" + nameof(CreateMessage);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
            Message += "ViscaBacklightCommand: ";
            base.CreateMessage();
        }
    }
}
