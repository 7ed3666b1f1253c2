/*
 * Builds a Visca inquiry, code 0x38, for whether focus is automatic or manual. Decoding the reply
 * is left to ViscaModeInquiry. This class only labels the log message and formats the inherited
 * ModeString and Mode in ToString.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using CommonLibrary;

namespace CameraControllerLibrary.Protocol.Visca
{
    /// <summary>
    /// Visca command used to inquire Focus Mode (Auto/Manual).
    /// </summary>
    /// <seealso cref="CameraControllerLibrary.Protocol.Visca.ViscaModeInquiry" />
    [ComVisible(false)]
    public class ViscaFocusModeInquiry : ViscaModeInquiry
    {
        protected const string className = nameof(ViscaFocusModeInquiry);
        public const byte CAM_FocusModeInq = 0x38;

        public ViscaFocusModeInquiry() : base(CAM_FocusModeInq)
        {
            var methodName = "::" + nameof(ViscaFocusModeInquiry);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
        }

        /// <summary>
        /// Wraps an existing device message rather than starting from the 0x38 code.
        /// </summary>
        public ViscaFocusModeInquiry(CommonLibrary.Protocol.IDeviceMessage message) : base(message)
        {
            var methodName = "::" + nameof(ViscaFocusModeInquiry) + "(IDeviceMessage)";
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
            // These are inherited values that this class never assigns, so before a reply is
            // parsed they show whatever ViscaModeInquiry starts them with.
            return "ViscaFocusModeInquiry,ModeString=" + ModeString + ",Mode=" + Mode.ToString();
        }

        protected override void CreateMessage()
        {
            var methodName = "::" + nameof(CreateMessage);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
            // The label is appended before the base call, so it precedes anything the base adds.
            Message += "ViscaFocusModeInquiry: ";
            base.CreateMessage();
        }
    }
}
