/*
 * Abstract base for inquiries whose reply is a single mode byte read as on or off. Once the
 * inherited CreateResponse has consumed input and WaitingForResponse is false, the reply is
 * rewrapped as a ViscaModeInquiryResponse. Its ModeString and Mode are then copied onto this
 * inquiry.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.Protocol;

namespace CameraControllerLibrary.Protocol.Visca
{
    [ComVisible(false)]
    public abstract class ViscaModeInquiry : ViscaInquiry
    {
        protected const string className = "ViscaModeInquiry";

        public string ModeString
        {
            get;
            protected set;
        }

        /// <summary>
        /// Stays false, with ModeString null, until CreateResponse copies a reply in.
        /// </summary>
        public Boolean Mode
        {
            get;
            protected set;
        }

        //----------------
        // Standard Method
        //----------------
        #region constructor

        public ViscaModeInquiry(Byte inquiryCode) : base(inquiryCode)
        {
            string methodName = "::ViscaModeInquiry";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_LEVEL_VISCA_PACKET_PROCESS, className + methodName);
        }
        public ViscaModeInquiry(CommonLibrary.Protocol.IDeviceMessage message) : base(message)
        {
            string methodName = "::ViscaModeInquiry(IDeviceMessage)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_LEVEL_VISCA_PACKET_PROCESS, className + methodName);
        }
        #endregion

        public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
        {
            string methodName = "::CreateResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_LEVEL_VISCA_PACKET_PROCESS, className + methodName);

            // The base call returns how many bytes it took from dataBuffer, and this override
            // returns that count unchanged.
            int consumed = base.CreateResponse(dataBuffer, startIndex, dataLength);
            if (!WaitingForResponse)
            {
                // The adapter thinks it has a response.
                Response = new ViscaModeInquiryResponse(base.Response);
                // Both values are read through ViscaResponsePacket cast to
                // ViscaModeInquiryResponse; the cast throws InvalidCastException if that property
                // holds any other type.
                ModeString = ((ViscaModeInquiryResponse)(ViscaResponsePacket)).ModeString;
                Mode = ((ViscaModeInquiryResponse)(ViscaResponsePacket)).Mode;
            }

            return consumed;
        }
        #region ToString

        public override string ToString()
        {
            return "ViscaModeInquiry,ModeString=" + ModeString + ",Mode=" + Mode.ToString();
        }
        #endregion
    }
}
