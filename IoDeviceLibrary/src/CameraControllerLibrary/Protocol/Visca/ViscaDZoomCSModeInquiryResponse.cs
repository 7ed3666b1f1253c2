/*
 * Gives the mode-inquiry reply its own reading of the mode byte.
 * ViscaModeInquiryResponse.ProcessResponse passes Data[2] to the ModeToString and ModeToBoolean
 * overrides here. The value 0 maps to Combined Mode and false, and 1 maps to Separate Mode and
 * true.
 */
using CommonLibrary;
using CommonLibrary.Protocol;
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;

namespace CameraControllerLibrary.Protocol.Visca
{
    [ComVisible(false)]
    public class ViscaDZoomCSModeInquiryResponse : ViscaModeInquiryResponse
    {
        private const string className = "ViscaDZoomCSModeInquiryResponse";

        //----------------
        // Standard Method
        //----------------
        #region constructor

        /// <param name="message">Contains the data from a ViscaModeInquiryResponse.</param>
        public ViscaDZoomCSModeInquiryResponse(CommonLibrary.Protocol.IDeviceMessage message)
            : base(message)
        {
            string methodName = "::ViscaDZoomCSModeInquiryResponse(CommonLibrary.Protocol.IDeviceMessage)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_LEVEL_VISCA_PACKET_PROCESS, className + methodName);
        }
        #endregion

        //-----------------
        // Standard Methods
        //-----------------
        #region helper methods

        protected override String ModeToString(int mode)
        {
            string methodName = "::ModeToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_LEVEL_VISCA_PACKET_PROCESS, className + methodName);

            // Any other value, such as 2, yields Unknown Mode.
            return mode == 0 ? "Combined Mode" : mode == 1 ? "Separate Mode" : "Unknown Mode";
        }

        /// <summary>
        /// This method recognises the same two values as ModeToString.
        /// </summary>
        protected override Boolean ModeToBoolean(int mode)
        {
            string methodName = "::ModeToBoolean";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_LEVEL_VISCA_PACKET_PROCESS, className + methodName);

            // An unknown value such as 5 logs a warning with the text 0x05 and falls through to
            // false, so only ModeString tells it apart from 0.
            if (mode == 0)
                return false;
            else if (mode == 1)
                return true;
            else
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName + ": Unknown mode value - 0x" + mode.ToString("X2"));
            return false;
        }
        #endregion
    }
}
