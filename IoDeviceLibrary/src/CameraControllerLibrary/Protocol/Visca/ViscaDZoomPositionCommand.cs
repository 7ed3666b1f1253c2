namespace CameraControllerLibrary.Protocol.Visca
{
    using System.Diagnostics;

    using CommonLibrary;

    /// <summary>
    /// VISCA digital zoom position command
    /// </summary>
    internal class ViscaDZoomPositionCommand : ViscaPositionCommand
    {
        /// <summary>
        /// class name
        /// </summary>
        private const string className = "ViscaDZoomPositionCommand";

        #region constants

        /// <summary>
        /// VISCA digital zoom position command
        /// </summary>
        private const byte CAM_DZoom_Direct = 0x46;

        #endregion constants

        #region properties

        /// <summary>
        /// zoom factor for position
        /// </summary>
        public int ZoomFactor { get; set; }

        #endregion properties

        #region constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="zoomRaw">raw absolute zoom value</param>
        public ViscaDZoomPositionCommand(ushort zoomRaw)
            : base(CAM_DZoom_Direct, zoomRaw)
        {
            // zoomRaw goes to the base unchanged, with no table lookup or clamping. ZoomFactor is
            // never set here and stays 0.
            string methodName = "::ViscaDZoomPositionCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VIEW_CALL, className + methodName);
        }
        #endregion constructors

        #region private methods

        /// <summary>
        /// Finish initialzing message by subclass
        /// </summary>
        protected override void CreateMessage()
        {
            string methodName = "::CreateMessage";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VIEW_CALL, className + methodName);
            // Prefix first, then the base text, matching the other command classes.
            Message += "ViscaDZoomPositionCommand: ";
            base.CreateMessage();
        }
        #endregion private methods
    }
}
