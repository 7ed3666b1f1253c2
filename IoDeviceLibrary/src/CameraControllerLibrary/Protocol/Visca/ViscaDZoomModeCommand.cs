namespace CameraControllerLibrary.Protocol.Visca
{
    using System.Diagnostics;

    using CommonLibrary;

    /// <summary>
    /// VISCA digital zoom mode command
    /// </summary>
    internal class ViscaDZoomModeCommand : ViscaModeCommand
    {
        /// <summary>
        /// class name
        /// </summary>
        private const string className = "ViscaDZoomModeCommand";

        /// <summary>
        /// VISCA digital zoom mode command
        /// </summary>
        private const byte CAM_DZoom = 0x06;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="modeValue">mode value</param>
        public ViscaDZoomModeCommand(bool modeValue)
            : base(CAM_DZoom, modeValue)
        {
            // Only command byte 0x06 is supplied; the on/off byte comes from the base mapping of
            // modeValue.
            string methodName = "::ViscaDZoomModeCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VIEW_CALL, className + methodName);
        }
        #region private methods

        /// <summary>
        /// Finish initialzing message by subclass
        /// </summary>
        protected override void CreateMessage()
        {
            string methodName = "::CreateMessage";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VIEW_CALL, className + methodName);
            // Adds the class-name prefix ahead of the base message text.
            Message += "ViscaDZoomModeCommand: ";
            base.CreateMessage();
        }
        #endregion private methods
    }
}
