namespace CameraControllerLibrary.Protocol.Visca
{
    using System.Diagnostics;

    using CommonLibrary;

    /// <summary>
    /// VISCA AF sensitivity command
    /// </summary>
    internal class ViscaAfSensitivityCommand : ViscaModeCommand
    {
        /// <summary>
        /// class name
        /// </summary>
        private const string className = "ViscaAfSensitivityCommand";

        /// <summary>
        /// VISCA AF sensitivity command value
        /// </summary>
        private const byte AF_Sensitivity = 0x58;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="modeValue">mode value</param>
        public ViscaAfSensitivityCommand(bool modeValue)
            : base(AF_Sensitivity, modeValue)
        {
            // Sensitivity is sent as a two-state mode through command byte 0x58, so only two
            // levels can be chosen.
            string methodName = "::ViscaAfSensitivityCommand";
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
            Message += "ViscaAfSensitivityCommand: ";
            base.CreateMessage();
        }
        #endregion private methods
    }
}
