/*
 * Sends inquiry code CAM_KeyLockInq (0x17) and reads the answer into the inherited Mode and
 * ModeString. ViscaInquiry builds the five-byte packet and triggers CreateMessage during
 * construction. ViscaModeInquiry.CreateResponse later copies the decoded reply onto this object.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.Protocol;

namespace CameraControllerLibrary.Protocol.Visca
{
    [ComVisible(false)]
    public class ViscaKeyLockInquiry : ViscaModeInquiry
    {
        protected const string className = "ViscaKeyLockInquiry";

        /// <summary>
        /// Written into the packet at index 3 by the InquiryCode setter.
        /// </summary>
        public const Byte CAM_KeyLockInq = 0x17;	// 0x81, 09, 04, 17, FF

        //----------------
        // Standard Method
        //----------------
        #region constructor

        public ViscaKeyLockInquiry()
            : base(CAM_KeyLockInq)
        {
            string methodName = "::ViscaKeyLockInquiry";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_LEVEL_VISCA_PACKET_PROCESS, className + methodName);
        }
        /// <summary>
        /// Wraps an existing message; ViscaInquiry(Byte), which calls CreateMessage, is not on this
        /// path.
        /// </summary>
        public ViscaKeyLockInquiry(CommonLibrary.Protocol.IDeviceMessage message)
            : base(message)
        {
            string methodName = "::ViscaKeyLockInquiry(IDeviceMessage)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_LEVEL_VISCA_PACKET_PROCESS, className + methodName);
        }
        #endregion

        //-----------------
        // Standard Methods
        //-----------------
        #region ToString

        public override string ToString()
        {
            // Shows Mode=False and an empty ModeString for an inquiry that has no reply yet.
            return "ViscaKeyLockInquiry,ModeString=" + ModeString + ",Mode=" + Mode.ToString();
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

            // This override runs while the base constructor is still executing.
            Message += "ViscaKeyLockInquiry: ";
            base.CreateMessage();
        }
        #endregion
    }
}
