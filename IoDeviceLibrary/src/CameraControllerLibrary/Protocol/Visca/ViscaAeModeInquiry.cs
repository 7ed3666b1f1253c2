/*
 * Builds a Visca inquiry for the camera's auto exposure mode and decodes the reply into an
 * AutoExposureTypes value. Code 0x39 goes to ViscaInquiry at construction. When reply bytes
 * arrive, CreateResponse lets the base consume them. Once the base stops waiting, it wraps the raw
 * response in a ViscaAEModeInquiryResponse and copies its Mode out. Until a full reply has been
 * parsed, Mode keeps its default value.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using CommonLibrary;

namespace CameraControllerLibrary.Protocol.Visca
{
    /// <summary>
    /// Visca command used to inquire Auto Exposure Mode.
    /// </summary>
    /// <seealso cref="CameraControllerLibrary.Protocol.Visca.ViscaInquiry" />
    [ComVisible(false)]
    public class ViscaAeModeInquiry : ViscaInquiry
    {
        protected const string className = nameof(ViscaAeModeInquiry);
        public const byte CAM_AEModeInq = 0x39;

        public AutoExposureTypes Mode { get; private set; }

        public ViscaAeModeInquiry() : base(CAM_AEModeInq)
        {
            var methodName = "::" + nameof(ViscaAeModeInquiry);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
            // The code is written again after the base constructor has received it, so 0x39 is in
            // place here whatever the base did with its argument.
            InquiryCode = CAM_AEModeInq;
        }

        public ViscaAeModeInquiry(CommonLibrary.Protocol.IDeviceMessage message) : base(message)
        {
            var methodName = "::" + nameof(ViscaAeModeInquiry) + "(IDeviceMessage)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
        }

        public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
        {
            var methodName = "::" + nameof(CreateResponse);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);

            // The base reports how many bytes of dataBuffer it consumed, and that count is
            // returned unchanged even when the reply is still incomplete.
            int bytesUsed = base.CreateResponse(dataBuffer, startIndex, dataLength);
            if (WaitingForResponse == false)
            {
                Response = new ViscaAEModeInquiryResponse(base.Response);
                // The cast expects ViscaResponsePacket to yield the ViscaAEModeInquiryResponse
                // assigned on the line above; any other type would throw InvalidCastException.
                Mode = ((ViscaAEModeInquiryResponse)ViscaResponsePacket).Mode;
            }
            return bytesUsed;
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return "ViscaAeModeInquiry," + "Mode="+ Mode.ToString();
        }

        protected override void CreateMessage()
        {
            var methodName = "::" + nameof(CreateMessage);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
            Message += "ViscaAeModeInquiry: ";
            base.CreateMessage();
        }
    }
}
