/*
 * Builds the six-byte Visca mode command, code 0x01, that switches the IR cut filter on or off.
 * ViscaModeCommand writes the code and mode byte, then calls CreateMessage before this
 * constructor's body runs.
 */
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.Protocol;

namespace CameraControllerLibrary.Protocol.Visca
{
    /// <summary>
    /// Visca command used to control IR Cut Filter functionality.
    /// </summary>
    /// <seealso cref="CameraControllerLibrary.Protocol.Visca.ViscaModeCommand" />
    class ViscaIcrCommand : ViscaModeCommand
    {
        private const string className = nameof(ViscaIcrCommand);

        private const byte CAM_ICR = 0x01;

        public ViscaIcrCommand(bool modeValue)
            : base(CAM_ICR, modeValue)
        {
            var methodName = "::" + nameof(ViscaIcrCommand);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
        }

        protected override void CreateMessage()
        {
            var methodName = "::" + nameof(CreateMessage);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
            // The label precedes anything the base appends, because it is added first.
            Message += "ViscaIcrCommand: ";
            base.CreateMessage();
        }
    }
}
