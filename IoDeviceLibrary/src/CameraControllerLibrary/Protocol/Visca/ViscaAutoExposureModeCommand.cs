namespace CameraControllerLibrary.Protocol.Visca
{
    using System.Diagnostics;

    using CommonLibrary;

    /// <summary>
    /// VISCA auto exposure mode command
    /// </summary>
    internal class ViscaAutoExposureModeCommand : ViscaCommand
    {
        /// <summary>
        /// class name
        /// </summary>
        private const string className = "ViscaAutoExposureModeCommand";

        #region constants

        /// <summary>
        /// VISCA auto exposure mode command
        /// </summary>
        private const byte CAM_AE = 0x39;

        /// <summary>
        /// length of mode command packet
        /// </summary>
        private const int LENGTH_OF_MODE_COMMAND = 6;

        /// <summary>
        /// INDEX_OF_MODE
        /// </summary>
        private const int INDEX_OF_MODE = 4;

        #endregion constants

        #region properties

        /// <summary>
        /// Mode
        /// </summary>
        public AutoExposureTypes Mode { get; private set; }

        #endregion properties

        #region constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="modeValue">mode value</param>
        public ViscaAutoExposureModeCommand(AutoExposureTypes modeValue) 
            : base(LENGTH_OF_MODE_COMMAND)
        {
            string methodName = "::ViscaAutoExposureModeCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VIEW_CALL, className + methodName);
            Mode = modeValue;
            // The packet is a fixed 6 bytes and the mode byte goes at index 4. The enum value is
            // cast straight to a byte, so members above 255 would be truncated.
            CommandCode = CAM_AE;
            Data[INDEX_OF_MODE] = (byte)Mode;
            // CreateMessage runs after the mode byte is written so the text includes it. There is
            // no class-name prefix here.
            CreateMessage();
        }
        #endregion constructors
    }
}
