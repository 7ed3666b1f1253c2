/*
 * Builds the six-byte Visca mode command, code 0x62, that freezes or unfreezes the picture.
 * ViscaModeCommand fills the packet from the boolean and calls CreateMessage during construction.
 */
using System.Diagnostics;
using CommonLibrary;

namespace CameraControllerLibrary.Protocol.Visca
{
    /// <summary>
    /// Visca command used to control Freeze functionality.
    /// </summary>
    /// <seealso cref="CameraControllerLibrary.Protocol.Visca.ViscaModeCommand" />
    class ViscaFreezeCommand : ViscaModeCommand
    {
        private const string className = nameof(ViscaFreezeCommand);

        private const byte CAM_Freeze = 0x62;

        public ViscaFreezeCommand(bool modeValue)
            : base(CAM_Freeze, modeValue)
        {
            var methodName = "::" + nameof(ViscaFreezeCommand);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
        }

        protected override void CreateMessage()
        {
            var methodName = "::" + nameof(CreateMessage);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
            // Appending first keeps this label ahead of whatever the base adds to Message.
            Message += "ViscaFreezeCommand: ";
            base.CreateMessage();
        }
    }
}
