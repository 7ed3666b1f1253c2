/*
 * Builds the six-byte Visca mode command, code 0x75, that turns video mute on or off. The packet
 * bytes and CreateMessage call come from ViscaModeCommand's constructor.
 */
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.Protocol;

namespace CameraControllerLibrary.Protocol.Visca
{
    /// <summary>
    /// Visca command used to control Mute functionality.
    /// </summary>
    /// <seealso cref="CameraControllerLibrary.Protocol.Visca.ViscaModeCommand" />
    class ViscaMuteCommand : ViscaModeCommand
    {
        private const string className = nameof(ViscaMuteCommand);

        private const byte CAM_Mute = 0x75;

        public ViscaMuteCommand(bool modeValue)
            : base(CAM_Mute, modeValue)
        {
            var methodName = "::" + nameof(ViscaMuteCommand);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
        }

        protected override void CreateMessage()
        {
            var methodName = "::" + nameof(CreateMessage);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
            // Adding the label before the base call keeps it at the front of this class's part of
            // Message.
            Message += "ViscaMuteCommand: ";
            base.CreateMessage();
        }
    }
}
