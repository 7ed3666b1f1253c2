namespace CameraControllerLibrary.Protocol.Visca
{
    using System.Diagnostics;

    using CommonLibrary;

    /// <summary>
    /// VISCA Power Command
    /// </summary>
    internal class ViscaPowerCommand : ViscaModeCommand
    {
        /// <summary>
        /// class name
        /// </summary>
        private const string className = "ViscaPowerCommand";

        /// <summary>
        /// VISCA power command
        /// </summary>
        private const byte CAM_Power = 0x00;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="modeValue">mode value</param>
        public ViscaPowerCommand(bool modeValue) : base(CAM_Power, modeValue)
        {
            string methodName = "::ViscaPowerCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VIEW_CALL, className + methodName);

        }

        /// <summary>
        /// Create response
        /// </summary>
        /// <param name="dataBuffer">data buffer</param>
        /// <param name="startIndex">start index of data buffer</param>
        /// <param name="dataLength">length of data in data buffer</param>
        /// <returns>result of the base class response creation</returns>
        public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
        {
            // This override only forwards to the base, so power replies are handled like any other
            // mode command.
            return base.CreateResponse(dataBuffer, startIndex, dataLength);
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
            Message += "ViscaPowerCommand: ";
            base.CreateMessage();
        }
        #endregion private methods
    }
}
