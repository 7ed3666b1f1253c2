namespace CameraControllerLibrary.Protocol.Visca
{
    using System.Diagnostics;

    using CommonLibrary;

    /// <summary>
    /// VISCA focus mode command
    /// </summary>
    internal class ViscaFocusModeCommand : ViscaModeCommand
    {
        /// <summary>
        /// class name
        /// </summary>
        private const string className = "ViscaFocusModeCommand";

        /// <summary>
        /// VISCA focus mode command value
        /// </summary>
        private const byte CAM_Focus_Auto_MODE = 0x38;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="modeValue">mode value</param>
        public ViscaFocusModeCommand(bool modeValue)
            : base(CAM_Focus_Auto_MODE, modeValue)
        {
            string methodName = "::ViscaFocusModeCommand";
            // Only command byte 0x38 is supplied; the mode byte comes from the base.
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
            Message += "ViscaFocusModeCommand: ";
            base.CreateMessage();
        }
        #endregion private methods
    }
}
