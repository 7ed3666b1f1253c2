/*
 * Builds a Visca inquiry, code 0x5A, for the slow shutter mode and leaves parsing of the reply to
 * ViscaModeInquiry. This class only labels the log message and formats the inherited ModeString
 * and Mode in ToString.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using CommonLibrary;

namespace CameraControllerLibrary.Protocol.Visca
{
    /// <summary>
    /// Visca command used to control SlowShutter Mode.
    /// </summary>
    /// <seealso cref="CameraControllerLibrary.Protocol.Visca.ViscaModeInquiry" />
    [ComVisible(false)]
    public class ViscaSlowShutterModeInquiry : ViscaModeInquiry
    {
        protected const string className = nameof(ViscaSlowShutterModeInquiry);
        /// <summary>
        /// The constructor passes this class's own 0x5A to the base, not the 0x38 held by the
        /// identically named constant in ViscaFocusModeInquiry.
        /// </summary>
        public const byte CAM_FocusModeInq = 0x5a;

        public ViscaSlowShutterModeInquiry() : base(CAM_FocusModeInq)
        {
            var methodName = "::" + nameof(ViscaSlowShutterModeInquiry);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
        }

        /// <summary>
        /// Wraps an existing device message instead of starting from 0x5A.
        /// </summary>
        public ViscaSlowShutterModeInquiry(CommonLibrary.Protocol.IDeviceMessage message) : base(message)
        {
            var methodName = "::" + nameof(ViscaSlowShutterModeInquiry) + "(IDeviceMessage)";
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
            // Before a reply is parsed, both values show what ViscaModeInquiry initialises them
            // to.
            return "ViscaSlowShutterModeInquiry,ModeString="+ ModeString+ ",Mode="+ Mode.ToString();
        }

        protected override void CreateMessage()
        {
            var methodName = "::" + nameof(CreateMessage);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
            Message += "ViscaSlowShutterModeInquiry: ";
            base.CreateMessage();
        }
    }
}
