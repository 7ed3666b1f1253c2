/*
 * Builds the six-byte Visca mode command, code 0x51, that switches automatic IR cut filter control
 * on or off. The packet is filled and CreateMessage is invoked inside ViscaModeCommand's
 * constructor, so this override runs before this class's constructor body.
 */
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.Protocol;

namespace CameraControllerLibrary.Protocol.Visca
{
    /// <summary>
    /// Visca command used to control Auto IR Cut Filter functionality.
    /// </summary>
    /// <seealso cref="CameraControllerLibrary.Protocol.Visca.ViscaModeCommand" />
    class ViscaAutoIcrCommand : ViscaModeCommand
    {
        private const string className = nameof(ViscaAutoIcrCommand);

        private const byte CAM_AutoICR = 0x51;

        public ViscaAutoIcrCommand(bool modeValue)
            : base(CAM_AutoICR, modeValue)
        {
            var methodName = "::" + nameof(ViscaAutoIcrCommand);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
        }

        protected override void CreateMessage()
        {
            var methodName = "::" + nameof(CreateMessage);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
            // Adding the label first keeps it ahead of whatever the base adds to Message.
            Message += "ViscaAutoIcrCommand: ";
            base.CreateMessage();
        }
    }
}
