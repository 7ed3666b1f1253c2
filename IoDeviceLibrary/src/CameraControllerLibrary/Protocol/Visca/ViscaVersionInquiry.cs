/*
 * Sends the version inquiry and keeps the camera's answer. The parameterless constructor builds
 * the packet through ViscaInquiry with CAM_VersionInq, then replaces the category with
 * INQ_NETWORK. CreateResponse lets the base consume bytes. Once WaitingForResponse is false, it
 * rewraps the reply as a ViscaVersionInquiryResponse and copies its ViscaVersion into
 * CameraVersion.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.Protocol;

namespace CameraControllerLibrary.Protocol.Visca
{
    [ComVisible(false)]
    public class ViscaVersionInquiry : ViscaInquiry
    {
        protected const string className = "ViscaVersionInquiry";

        public const Byte CAM_VersionInq = (byte)2;	// 8x 09 00 02 FF

        // property
        public ViscaVersion CameraVersion
        {
            get;
            private set;
        }

        //----------------
        // Standard Method
        //----------------
        #region constructor

        public ViscaVersionInquiry()
            : base(CAM_VersionInq)
        {
            string methodName = "::ViscaVersionInquiry";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_LEVEL_VISCA_PACKET_PROCESS, className + methodName);

            // Overrides the INQUIRY category that the ViscaInquiry constructor assigned.
            CategoryCode = ViscaCategoryCode.INQ_NETWORK;
            // Sets the same code that the base constructor already stored at byte index 3.
            InquiryCode = CAM_VersionInq;
        }
        /// <summary>
        /// Unlike the parameterless constructor, this one does not touch CategoryCode or
        /// InquiryCode.
        /// </summary>
        public ViscaVersionInquiry(CommonLibrary.Protocol.IDeviceMessage message)
            : base(message)
        {
            string methodName = "::ViscaVersionInquiry(IDeviceMessage)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_LEVEL_VISCA_PACKET_PROCESS, className + methodName);
        }
        #endregion

        //-----------------
        // Standard Methods
        //-----------------
        #region void CreateResponse(byte[], int, int)

        public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
        {
            string methodName = "::CreateResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_LEVEL_VISCA_PACKET_PROCESS, className + methodName);

            // The consumed count from the base is returned unchanged. CameraVersion is updated
            // only when WaitingForResponse is false after this call.
            int consumed = base.CreateResponse(dataBuffer, startIndex, dataLength);
            if (!WaitingForResponse)
            {
                // The adapter thinks it has a response.
                Response = new ViscaVersionInquiryResponse(base.Response);

                // Extract the version information from the inquiry
                CameraVersion = ((ViscaVersionInquiryResponse)(ViscaResponsePacket)).ViscaVersion;
            }

            return consumed;
        }
        #endregion
        #region ToString

        public override string ToString()
        {
            // Because of the null-conditional call, an inquiry with no reply yet prints
            // CameraVersion= with nothing after it.
            return "ViscaVersionInquiry,CameraVersion=" + CameraVersion?.ToString();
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

            Message += "ViscaVersionInquiry: ";
            base.CreateMessage();
        }
        #endregion
    }
}
