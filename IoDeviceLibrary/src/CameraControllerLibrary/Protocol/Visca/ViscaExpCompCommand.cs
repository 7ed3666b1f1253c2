namespace CameraControllerLibrary.Protocol.Visca
{
    using System.Diagnostics;

    using CommonLibrary;

    /// <summary>
    /// VISCA exposure compensation command
    /// </summary>
    internal class ViscaExpCompCommand : ViscaModeCommand
    {
        /// <summary>
        /// class name
        /// </summary>
        private const string className = "ViscaExpCompCommand";

        /// <summary>
        /// CAM_ExpComp
        /// </summary>
        private const byte CAM_ExpComp = 0x0E;

        /// <summary>
        /// CAM_ExpComp_MODE
        /// </summary>
        private const byte CAM_ExpComp_MODE = 0x3E;

        /// <summary>
        /// CAM_ExpComp_DIRECT
        /// </summary>
        private const byte CAM_ExpComp_DIRECT = 0x4E;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="modeValue">mode value</param>
        public ViscaExpCompCommand(bool modeValue)
            : base(CAM_ExpComp_MODE, modeValue)
        {
            // Only CAM_ExpComp_MODE (0x3E) is sent, so this command switches compensation on or
            // off and sets no level.
            string methodName = "::ViscaExpCompCommand";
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
            Message += "ViscaExpCompCommand: ";
            base.CreateMessage();
        }

        #endregion private methods
    }
}
