/*
 * Builds the six-byte Visca mode command, code 0x59, that turns spot auto exposure on or off.
 * ViscaModeCommand converts the boolean into the mode byte and calls CreateMessage during
 * construction.
 */
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.Protocol;

namespace CameraControllerLibrary.Protocol.Visca
{
    /// <summary>
    /// Visca command used to control Spot AE Mode.
    /// </summary>
    /// <seealso cref="CameraControllerLibrary.Protocol.Visca.ViscaModeCommand" />
    class ViscaSpotAeModeCommand : ViscaModeCommand
    {
        private const string className = nameof(ViscaSpotAeModeCommand);

        private const byte CAM_SpotAE_MODE = 0x59;

        public ViscaSpotAeModeCommand(bool modeValue)
            : base(CAM_SpotAE_MODE, modeValue)
        {
            var methodName = "::" + nameof(ViscaSpotAeModeCommand);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
        }

        protected override void CreateMessage()
        {
            var methodName = "::" + nameof(CreateMessage);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
            // The label is appended first, so it stays ahead of anything the base adds to Message.
            Message += "ViscaSpotAeModeCommand: ";
            base.CreateMessage();
        }
    }
}
