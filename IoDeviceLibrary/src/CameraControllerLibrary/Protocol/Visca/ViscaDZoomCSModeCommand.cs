namespace CameraControllerLibrary.Protocol.Visca
{
    using System.Diagnostics;

    using CommonLibrary;

    /// <summary>
    /// VISCA digital zoom combined/separate mode command
    /// </summary>
    internal class ViscaDZoomCSModeCommand : ViscaModeCommand
    {
        /// <summary>
        /// class name
        /// </summary>
        private const string className = "ViscaDZoomCSModeCommand";

        /// <summary>
        /// VISCA digital zoom mode command value
        /// </summary>
        private const byte CAM_DZoom_CombineMode = 0x36;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="modeValue">mode value</param>
        public ViscaDZoomCSModeCommand(bool modeValue)
            : base(CAM_DZoom_CombineMode, modeValue)
        {
            // The traced name is the digital zoom mode constructor's, so traces from this class
            // carry that label.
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
            Message += "ViscaDZoomCSModeCommand: ";
            base.CreateMessage();
        }

        /// <summary>
        /// Translate mode boolean to mode value, M2 is not used in PTZOptics VHD cameras so is ignored. When mode is false, digital zoom is off.
        /// </summary>
        /// <param name="mode">bool mode value to translate</param>
        /// <returns>byte translation for mode</returns>
        protected override byte BooleanToMode(bool mode)
        {
            string methodName = "::BooleanToMode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VIEW_CALL, className + methodName);
            // Replaces the base on/off mapping: true is sent as 0x01 (combined) and false as 0x00
            // (separate).
            if(mode == true)
            {
                return 0x01; // combined
            }
            else if(mode == false)
            {
                return 0x00; // separate
            }
            else
            {
                string errMsg = ": Unknown mode value - " + mode;
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_WARNING, className + methodName + errMsg);
                return 0x00;
 
            }
        }
        #endregion private methods
    }
}
