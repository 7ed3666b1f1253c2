/*
 * Builds a Visca inquiry, code 0x36, for the clear scope digital zoom mode and decodes the reply.
 * Unlike the other mode inquiries here, it overrides CreateResponse. Once the base has consumed a
 * complete reply, it wraps that reply in a ViscaDZoomCSModeInquiryResponse. It then copies
 * ModeString and Mode from it and logs the mode text at Information level.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using CommonLibrary;

namespace CameraControllerLibrary.Protocol.Visca
{
    /// <summary>
    /// Visca inquiry command used to get setting for clear scope digital zoom mode.
    /// </summary>
    [ComVisible(false)]
    public class ViscaDZoomCSModeInquiry : ViscaModeInquiry
    {
        protected const string className = nameof(ViscaDZoomCSModeInquiry);
        public const byte CAM_DZoomCSModeInq = 0x36;

        public ViscaDZoomCSModeInquiry() : base(CAM_DZoomCSModeInq)
        {
            var methodName = "::" + nameof(ViscaDZoomCSModeInquiry);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
        }

        public ViscaDZoomCSModeInquiry(CommonLibrary.Protocol.IDeviceMessage message) : base(message)
        {
            var methodName = "::" + nameof(ViscaDZoomCSModeInquiry) + "(IDeviceMessage)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
        }
        protected override void CreateMessage()
        {
            var methodName = "::" + nameof(CreateMessage);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
            Message += "ViscaDZoomCSModeInquiry: ";
            base.CreateMessage();
        }

        public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
        {
            var methodName = "::" + nameof(CreateResponse);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);

            // bytesUsed is returned whether or not the reply was complete, so a caller can drop
            // the consumed bytes and call again when more data arrives.
            int bytesUsed = base.CreateResponse(dataBuffer, startIndex, dataLength);
            if (WaitingForResponse == false)
            {
                Response = new ViscaDZoomCSModeInquiryResponse(base.Response);
                // Both casts expect ViscaResponsePacket to be the ViscaDZoomCSModeInquiryResponse
                // assigned just above; Mode and ModeString keep their earlier values while the
                // base is still waiting.
                ModeString = ((ViscaDZoomCSModeInquiryResponse)ViscaResponsePacket).ModeString;
                Mode = ((ViscaDZoomCSModeInquiryResponse)ViscaResponsePacket).Mode;
                Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceLevelEvents.GENERAL, className + methodName + ": Mode: " + ModeString);
            }
            return bytesUsed;
        }

        public override string ToString()
        {
            return "ViscaDZoomCSModeInquiry,ModeString=" + ModeString + ",Mode=" + Mode.ToString();
        }
    }
}
