/*
 * Builds the six-byte Visca mode command, code 0x6B, that switches the alarm mode on or off.
 * ViscaModeCommand writes the code and the converted boolean into the packet, then calls
 * CreateMessage, so this override runs before the body of this constructor.
 */
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.Protocol;

namespace CameraControllerLibrary.Protocol.Visca
{
    /// <summary>
    /// Visca command used to control Alarm Mode.
    /// </summary>
    /// <seealso cref="CameraControllerLibrary.Protocol.Visca.ViscaModeCommand" />
    class ViscaAlarmModeCommand : ViscaModeCommand
    {
        private const string className = nameof(ViscaAlarmModeCommand);

        private const byte CAM_Alarm_MODE = 0x6B;

        public ViscaAlarmModeCommand(bool modeValue)
            : base(CAM_Alarm_MODE, modeValue)
        {
            var methodName = "::" + nameof(ViscaAlarmModeCommand);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
        }

        protected override void CreateMessage()
        {
            var methodName = "::" + nameof(CreateMessage);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
            // The label is appended first, so it comes before anything the base adds to Message.
            Message += "ViscaAlarmModeCommand: ";
            base.CreateMessage();
        }
    }
}
