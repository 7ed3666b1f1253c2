/*
 * Builds a Visca inquiry for the left-right reverse mode and leaves decoding of the reply to
 * ViscaModeInquiry. Construction either passes code 0x61 to the base or wraps an existing device
 * message. CreateMessage adds this class's log label, and ToString reports the inherited
 * ModeString and Mode.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using CommonLibrary;

namespace CameraControllerLibrary.Protocol.Visca
{
    /// <summary>
    /// Visca command used to control Left Right reverse Mode.
    /// </summary>
    /// <seealso cref="CameraControllerLibrary.Protocol.Visca.ViscaModeInquiry" />
    [ComVisible(false)]
    public class ViscaLeftRightReverseModeInquiry : ViscaModeInquiry
    {
        protected const string className = nameof(ViscaLeftRightReverseModeInquiry);
        /// <summary>
        /// This is the same byte as CAM_LR_Reverse in ViscaLrReverseCommand. That command goes out
        /// as PACKET_TYPE_COMMAND through ViscaCommand, while this inquiry's packet framing comes
        /// from ViscaModeInquiry.
        /// </summary>
        public const byte CAM_LR_REVERSE_MODE_INQ = 0x61;

        public ViscaLeftRightReverseModeInquiry() : base(CAM_LR_REVERSE_MODE_INQ)
        {
            var methodName = "::" + nameof(ViscaLeftRightReverseModeInquiry);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
        }

        public ViscaLeftRightReverseModeInquiry(CommonLibrary.Protocol.IDeviceMessage message) : base(message)
        {
            var methodName = "::" + nameof(ViscaLeftRightReverseModeInquiry) + "(IDeviceMessage)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Neither value is set in this class; both show what ViscaModeInquiry has parsed, or
            // its initial values before any reply.
            return "ViscaLeftRightReverseModeInquiry,ModeString=" + ModeString + ",Mode=" + Mode.ToString();
        }

        protected override void CreateMessage()
        {
            var methodName = "::" + nameof(CreateMessage);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
            Message += "ViscaLeftRightReverseModeInquiry: ";
            base.CreateMessage();
        }
    }
}
