/*
 * Builds a Visca inquiry, code 0x00, for the camera's power state. Reply handling is left to
 * ViscaModeInquiry. This class contributes only its log label and a ToString built from Message
 * rather than from a decoded mode.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using CommonLibrary;

namespace CameraControllerLibrary.Protocol.Visca
{
    /// <summary>
    /// Visca command used to inquire Power state.
    /// </summary>
    /// <seealso cref="CameraControllerLibrary.Protocol.Visca.ViscaModeInquiry" />
    [ComVisible(false)]
    public class ViscaPowerInquiry : ViscaModeInquiry
    {
        protected const string className = nameof(ViscaPowerInquiry);
        /// <summary>
        /// Zero is a valid code here, and the inquiry is built from it like any other.
        /// </summary>
        public const byte CAM_PowerInq = 0x00;

        public ViscaPowerInquiry() : base(CAM_PowerInq)
        {
            var methodName = "::" + nameof(ViscaPowerInquiry);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
        }

        public ViscaPowerInquiry(CommonLibrary.Protocol.IDeviceMessage message) : base(message)
        {
            var methodName = "::" + nameof(ViscaPowerInquiry) + "(IDeviceMessage)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
        }

        protected override void CreateMessage()
        {
            var methodName = "::" + nameof(CreateMessage);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
            // Appending before the base call puts this label at the front of the text ToString
            // echoes.
            Message += "ViscaPowerInquiry: ";
            base.CreateMessage();
        }

        public override string ToString()
        {
            return "ViscaPowerInquiry,"+Message;
        }
    }
}
