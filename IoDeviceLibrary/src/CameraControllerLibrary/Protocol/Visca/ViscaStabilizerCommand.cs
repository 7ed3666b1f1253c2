/*
 * Builds the six-byte Visca mode command, code 0x34, that turns image stabilization on or off.
 * ViscaModeCommand fills the packet from the boolean and invokes CreateMessage, which reaches this
 * override first.
 */
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.Protocol;

namespace CameraControllerLibrary.Protocol.Visca
{
    /// <summary>
    /// Visca command used to control Stabilizer functionality.
    /// </summary>
    /// <seealso cref="CameraControllerLibrary.Protocol.Visca.ViscaModeCommand" />
    class ViscaStabilizerCommand : ViscaModeCommand
    {
        private const string className = nameof(ViscaStabilizerCommand);

        private const byte CAM_Stabilizer = 0x34;

        public ViscaStabilizerCommand(bool modeValue)
            : base(CAM_Stabilizer, modeValue)
        {
            var methodName = "::" + nameof(ViscaStabilizerCommand);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
        }

        protected override void CreateMessage()
        {
            var methodName = "::" + nameof(CreateMessage);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
            // Adding the label before the base call keeps it at the front of anything the base
            // appends.
            Message += "ViscaStabilizerCommand: ";
            base.CreateMessage();
        }
    }
}
