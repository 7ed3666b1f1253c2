/*
 * Builds the inquiry with code CAM_MuteModeInq (0x75) and receives its answer as a Boolean Mode
 * plus ModeString. Everything except the code and the label added to Message is inherited. The
 * parsed reply reaches this object through ViscaModeInquiry.CreateResponse once WaitingForResponse
 * is false.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.Protocol;

namespace CameraControllerLibrary.Protocol.Visca
{
    [ComVisible(false)]
    public class ViscaMuteModeInquiry : ViscaModeInquiry
    {
        protected const string className = "ViscaMuteModeInquiry";

        /// <summary>
        /// ViscaInquiry stores this value at index 3 of the five-byte packet.
        /// </summary>
        public const Byte CAM_MuteModeInq = 0x75;	// 0x81, 09, 04, 75, FF

        //----------------
        // Standard Method
        //----------------
        #region constructor

        public ViscaMuteModeInquiry()
            : base(CAM_MuteModeInq)
        {
            string methodName = "::ViscaMuteModeInquiry";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_LEVEL_VISCA_PACKET_PROCESS, className + methodName);
        }
        /// <summary>
        /// This message-based path skips the code-based constructor chain and its CreateMessage
        /// call.
        /// </summary>
        public ViscaMuteModeInquiry(CommonLibrary.Protocol.IDeviceMessage message)
            : base(message)
        {
            string methodName = "::ViscaMuteModeInquiry(IDeviceMessage)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_LEVEL_VISCA_PACKET_PROCESS, className + methodName);
        }
        #endregion

        //-----------------
        // Standard Methods
        //-----------------
        #region ToString

        public override string ToString()
        {
            // With no answer yet, this prints ModeString= with no text and Mode=False.
            return "ViscaMuteModeInquiry,ModeString=" + ModeString + ",Mode=" + Mode.ToString();
        }
        #endregion

        //----------------------
        // Overrides and Helpers
        //----------------------
        #region helper methods

        protected override void CreateMessage()
        {
            string methodName = "::CreateMessage";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_LEVEL_VISCA_PACKET_PROCESS, className + methodName);

            // Called from ViscaInquiry's constructor, so it runs before the trace line in
            // ViscaMuteModeInquiry().
            Message += "ViscaMuteModeInquiry: ";
            base.CreateMessage();
        }
        #endregion
    }
}
