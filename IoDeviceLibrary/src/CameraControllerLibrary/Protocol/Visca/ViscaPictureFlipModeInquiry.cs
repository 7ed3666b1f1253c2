/*
 * Issues the inquiry with code CAM_PICTURE_FLIP_MODE_INQ (0x66) and exposes the reply as the
 * inherited Boolean Mode and ModeString. The parameterless constructor runs through
 * ViscaModeInquiry into ViscaInquiry, which fills the packet and calls the CreateMessage override
 * here. ViscaModeInquiry.CreateResponse then copies the decoded reply.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.Protocol;

namespace CameraControllerLibrary.Protocol.Visca
{
    [ComVisible(false)]
    public class ViscaPictureFlipModeInquiry : ViscaModeInquiry
    {
        protected const string className = "ViscaPictureFlipModeInquiry";

        /// <summary>
        /// Lands at packet index 3 through the InquiryCode setter.
        /// </summary>
        public const Byte CAM_PICTURE_FLIP_MODE_INQ = 0x66;	// 0x81, 09, 04, 66, FF

        //----------------
        // Standard Method
        //----------------
        #region constructor

        public ViscaPictureFlipModeInquiry()
            : base(CAM_PICTURE_FLIP_MODE_INQ)
        {
            string methodName = "::ViscaPictureFlipModeInquiry";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_LEVEL_VISCA_PACKET_PROCESS, className + methodName);
        }
        /// <summary>
        /// Builds from an existing device message, without an inquiry code.
        /// </summary>
        public ViscaPictureFlipModeInquiry(CommonLibrary.Protocol.IDeviceMessage message)
            : base(message)
        {
            string methodName = "::ViscaPictureFlipModeInquiry(IDeviceMessage)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_LEVEL_VISCA_PACKET_PROCESS, className + methodName);
        }
        #endregion

        //-----------------
        // Standard Methods
        //-----------------
        #region ToString

        public override string ToString()
        {
            // Mode defaults to false, so an unanswered inquiry already reads Mode=False.
            return "ViscaPictureFlipModeInquiry,ModeString=" + ModeString + ",Mode=" + Mode.ToString();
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

            // The label is added before the base CreateMessage runs.
            Message += "ViscaPictureFlipModeInquiry: ";
            base.CreateMessage();
        }
        #endregion
    }
}
