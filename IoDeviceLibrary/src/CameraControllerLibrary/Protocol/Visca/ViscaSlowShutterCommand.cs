namespace CameraControllerLibrary.Protocol.Visca
{
    using System.Diagnostics;

    using CommonLibrary;

    /// <summary>
    /// VISCA slow shutter command
    /// </summary>
    internal class ViscaSlowShutterCommand : ViscaModeCommand
    {
        /// <summary>
        /// class name
        /// </summary>
        private const string className = "ViscaSlowShutterCommand";

        /// <summary>
        /// VISCA slow shutter command
        /// </summary>
        private const byte CAM_SlowShutter = 0x5A;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="modeValue">mode value</param>
        public ViscaSlowShutterCommand(bool modeValue) : base(CAM_SlowShutter, modeValue)
        {
            // Only command byte 0x5A is supplied; the on/off byte comes from the base.
            string methodName = "::ViscaSlowShutterCommand";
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
            Message += "ViscaSlowShutterCommand: ";
            base.CreateMessage();
        }
        #endregion private methods
    }
}
