/*
 * Builds the VISCA focus-direct command from either a raw focus position or a focus factor. The
 * ushort constructor hands the raw value straight to ViscaPositionCommand, which leaves
 * FocusFactor and FocusInMillimeters at 0. The int constructor looks the factor up in
 * FocusConstants to fill both properties and PositionRaw itself, then calls PreparePacket and
 * CreateMessage. CreateMessage puts this class's label in front of the text the base appends.
 */
namespace CameraControllerLibrary.Protocol.Visca
{
    using System;
    using System.Diagnostics;

    using CommonLibrary;

    /// <summary>
    /// VISCA focus direct command
    /// </summary>
    internal class ViscaFocusDirectCommand : ViscaPositionCommand
    {
        /// <summary>
        /// class name
        /// </summary>
        private const string className = "ViscaFocusDirectCommand";

        #region constants

        /// <summary>
        /// VISCA focus direct command
        /// </summary>
        private const byte CAM_Focus_Direct = 0x48;

        #endregion constants

        #region properties

        /// <summary>
        /// Focus in millimeters
        /// </summary>
        public int FocusInMillimeters { get; private set; }

        /// <summary>
        /// Focus factor
        /// </summary>
        public int FocusFactor { get; private set; }

        #endregion properties

        #region constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="focusRaw">raw absolute focus value</param>
        public ViscaFocusDirectCommand(ushort focusRaw)
            : base(CAM_Focus_Direct, focusRaw)
        {
            string methodName = "::ViscaFocusDirectCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VIEW_CALL, className + methodName);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="focusFactor">focus factor</param>
        public ViscaFocusDirectCommand(int focusFactor) : base(CAM_Focus_Direct)
        {
            string methodName = "::ViscaFocusDirectCommand(String)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VIEW_CALL, className + methodName);
            // The factor is 1-based, so valid values run from 1 to 12, the length of both
            // FocusConstants tables. A value of 0, a negative or anything above 12 throws
            // IndexOutOfRangeException on the next line.
            FocusFactor = focusFactor;
            FocusInMillimeters = FocusConstants.FOCUS_IN_MILLIMETERS[FocusFactor - 1];
            // Both tables use the same index. Factor 1 gives 40000 mm and raw 0x1000; factor 12
            // gives 10 mm and raw 0xC000.
            PositionRaw = FocusConstants.RAW_FOCUS[FocusFactor - 1];
            // This constructor's base call receives only the command code, so PreparePacket and
            // CreateMessage are called here, in that order, after PositionRaw has been assigned.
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
            // The label is appended before base.CreateMessage runs, so it heads the finished
            // Message text.
            Message += "ViscaFocusDirectCommand: ";
            base.CreateMessage();
        }
        #endregion private methods
    }
}
