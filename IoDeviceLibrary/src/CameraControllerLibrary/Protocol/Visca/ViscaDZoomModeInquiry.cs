/*
 * Builds a Visca inquiry, code 0x06, for the digital zoom mode. Reply parsing is left entirely to
 * ViscaModeInquiry. This class adds only a log label in CreateMessage and a ToString that reports
 * the inherited ModeString and Mode.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using CommonLibrary;

namespace CameraControllerLibrary.Protocol.Visca
{
    /// <summary>
    /// Visca command used to inquire Digital Zoom Mode
    /// </summary>
    /// <seealso cref="CameraControllerLibrary.Protocol.Visca.ViscaModeInquiry" />
    [ComVisible(false)]
    public class ViscaDZoomModeInquiry : ViscaModeInquiry
    {
        protected const string className = nameof(ViscaDZoomModeInquiry);
        public const byte CAM_DZoomModeInq = 0x06;

        public ViscaDZoomModeInquiry() : base(CAM_DZoomModeInq)
        {
            var methodName = "::" + nameof(ViscaDZoomModeInquiry);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
        }

        /// <summary>
        /// Wraps an existing device message; unlike the parameterless constructor, it passes no
        /// inquiry code of its own.
        /// </summary>
        public ViscaDZoomModeInquiry(CommonLibrary.Protocol.IDeviceMessage message) : base(message)
        {
            var methodName = "::" + nameof(ViscaDZoomModeInquiry)+ "(IDeviceMessage)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
        }

        protected override void CreateMessage()
        {
            var methodName = "::" + nameof(CreateMessage);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
            Message += "ViscaDZoomModeInquiry: ";
            base.CreateMessage();
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // ModeString and Mode are inherited and never set in this class, so their values
            // depend entirely on what ViscaModeInquiry has parsed.
            return "ViscaDZoomModeInquiry,ModeString=" + ModeString + ",Mode=" + Mode.ToString();
        }
    }
}
