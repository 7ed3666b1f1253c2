namespace CameraControllerLibrary.Protocol.Visca
{
    using System;
    using System.Diagnostics;

    using CommonLibrary;

    /// <summary>
    /// VISCA zoom position command
    /// </summary>
    internal class ViscaZoomPositionCommand : ViscaPositionCommand
    {
        /// <summary>
        /// class name
        /// </summary>
        private const string className = "ViscaZoomPostionCommand";

        #region constants

        /// <summary>
        /// VISCA zoom position command
        /// </summary>
        private const byte CAM_Zoom_Direct = 0x47;

        #endregion constants

        #region properties

        /// <summary>
        /// combined zoom factor
        /// </summary>
        public int CombinedZoomFactor { get; set; }

        /// <summary>
        /// digital zoom factor
        /// </summary>
        public int DigitalZoomFactor { get; set; }

        #endregion properties

        #region constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="rawZoomValue">raw absolute zoom value</param>
        public ViscaZoomPositionCommand(ushort rawZoomValue)
            : base(CAM_Zoom_Direct, rawZoomValue)
        {
            string methodName = "::ViscaZoomPostionCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VIEW_CALL, className + methodName);
            // -1 marks the zoom factors as unknown when the command is built from a raw value.
            DigitalZoomFactor = -1;
            CombinedZoomFactor = -1;
        }
        /// <summary>
        /// Explicit ctor
        /// </summary>
        public ViscaZoomPositionCommand(int opticalZoomFactor, ushort[] RAW_ZOOM_OPTICAL) : base(CAM_Zoom_Direct)
        {
            string methodName = "::ViscaZoomCommand(String)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VIEW_CALL, className + methodName);
            
            // assuming this is the optical zoom position command and not the combined or digital

            DigitalZoomFactor = -1;
            CombinedZoomFactor = opticalZoomFactor;

            // Zoom factors are 1-based, so factor 1 uses index 0. Out-of-range factors are clamped
            // to the table ends with a warning instead of throwing. With the 26-entry table,
            // factor 40 uses index 25, which holds 0x4000. A null table throws.
            int rawIndex = CombinedZoomFactor - 1;
            if (rawIndex < 0)
            {
                rawIndex = 0;
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_WARNING, className + methodName + ": index < 0");
            }
            else if (rawIndex >= RAW_ZOOM_OPTICAL.Length)
            {
                rawIndex = RAW_ZOOM_OPTICAL.Length - 1;
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_WARNING, className + methodName + ": index >= RAW_ZOOM_OPTICAL.Length");
            }

            // PositionRaw is assigned before PreparePacket and CreateMessage run, so both see the
            // looked-up value.
            PositionRaw = RAW_ZOOM_OPTICAL[rawIndex];
            PreparePacket();
            CreateMessage();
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
            // The class name is appended before the base adds its own text, so it leads the
            // message.
            Message += "ViscaZoomPostionCommand: ";
            base.CreateMessage();
        }
        #endregion private methods
    }
}
