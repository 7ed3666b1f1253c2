/*
 * Builds the VISCA shutter-direct command, either from a raw ushort handed to ViscaPositionCommand
 * or from an int that becomes PositionRaw before PreparePacket and CreateMessage are called here.
 * ShutterPosition only reads PositionRaw back, so both constructors report whatever raw value was
 * stored. CreateMessage puts this class's label ahead of the base's message text.
 */
namespace CameraControllerLibrary.Protocol.Visca
{
    using System.Diagnostics;

    using CommonLibrary;

    using CameraControllerLibrary.Protocol;
    using CameraControllerLibrary.Protocol.Visca;

    /// <summary>
    /// VISCA shutter position command
    /// </summary>
    internal class ViscaShutterPositionDirectCommand : ViscaPositionCommand
    {
        /// <summary>
        /// class name
        /// </summary>
        private const string className = "ViscaShutterPositionDirectCommand";

        #region constants

        /// <summary>
        /// CAM_Shutter_Direct
        /// </summary>
        private const byte CAM_Shutter_Direct = 0x4A;

        #endregion constants

        #region properties

        /// <summary>
        /// Shutter position
        /// </summary>
        public int ShutterPosition
        {
            get {
                // Returns PositionRaw widened to int, so the value is always between 0 and 65535.
                return PositionRaw; }
        }

        #endregion properties

        #region constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="shutterPositionRaw">raw absolute shutter position value</param>
        public ViscaShutterPositionDirectCommand(ushort shutterPositionRaw)
            : base(CAM_Shutter_Direct, shutterPositionRaw)
        {
            string methodName = "::ViscaShutterPositionDirectCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VIEW_CALL, className + methodName);
        }
        /// <summary>
        /// The base call passes only the command code, so this constructor fills in the position
        /// and builds the packet and message itself.
        /// </summary>
        public ViscaShutterPositionDirectCommand(int shutterPosition) : base(CAM_Shutter_Direct)
        {
            string methodName = "::ViscaShutterPositionDirectCommand(int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VIEW_CALL, className + methodName);
            // The int is cast directly with no table lookup: 5 becomes raw 5. In the default
            // unchecked context, -1 wraps to 65535 and 70000 wraps to 4464.
            PositionRaw = (ushort)shutterPosition;
            // Called after PositionRaw is set, and before CreateMessage, which appends to Message.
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
            // Appended before base.CreateMessage, so the label leads the finished text.
            Message += "ViscaShutterPositionDirectCommand: ";
            base.CreateMessage();
        }
        #endregion private methods
    }
}
