namespace CameraControllerLibrary.Protocol.Visca
{
    using System.Diagnostics;

    using CommonLibrary;

    /// <summary>
    /// VISCA zoom mode command
    /// </summary>
    internal class ViscaZoomModeCommand : ViscaModeCommand
    {
        /// <summary>
        /// class name
        /// </summary>
        private const string className = "ViscaZoomModeCommand";

        /// <summary>
        /// VISCA zoom mode command value
        /// </summary>
        private const byte CAM_Zoom = 0x07;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="modeValue">mode value</param>
        public ViscaZoomModeCommand(bool modeValue)
            : base(CAM_Zoom, modeValue)
        {
            // All packet building is done in ViscaModeCommand; this class only supplies command
            // byte 0x07. Unlike its sibling commands it has no CreateMessage override, so its
            // Message carries no class-name prefix.
            string methodName = "::ViscaZoomModeCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VIEW_CALL, className + methodName);

        }
    }
}
