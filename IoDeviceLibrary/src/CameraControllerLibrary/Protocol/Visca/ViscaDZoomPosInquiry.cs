/*
 * Builds a Visca inquiry, code 0x46, for the digital zoom position and keeps the raw 16-bit value
 * from the reply. CreateResponse hands the bytes to ViscaInquiry. Once the base is no longer
 * waiting, it wraps the reply in a ViscaPositionInquiryResponse and copies its PositionRaw into
 * ZoomRaw. No unit conversion is applied, and ZoomRaw stays zero until a reply is parsed.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using CommonLibrary;

namespace CameraControllerLibrary.Protocol.Visca
{
    /// <summary>
    /// Visca inquiry command to get the digital zoom position.
    /// </summary>
    /// <seealso cref="CameraControllerLibrary.Protocol.Visca.ViscaInquiry" />
    [ComVisible(false)]
    public class ViscaDZoomPosInquiry : ViscaInquiry
    {
        protected const string className = nameof(ViscaDZoomPosInquiry);
        public const byte CAM_DZoomPosInq = 0x46;

        /// <summary>
        /// Gets the zoom raw.
        /// </summary>
        /// <value>
        /// The zoom raw.
        /// </value>
        public ushort ZoomRaw { get; private set; }

        public ViscaDZoomPosInquiry() : base(CAM_DZoomPosInq)
        {
            var methodName = "::" + nameof(ViscaDZoomPosInquiry);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
            // The code is set again after being passed to the base constructor; the constructor
            // that wraps a device message writes none.
            InquiryCode = CAM_DZoomPosInq;
        }

        public ViscaDZoomPosInquiry(CommonLibrary.Protocol.IDeviceMessage message) : base(message)
        {
            var methodName = "::" + nameof(ViscaDZoomPosInquiry) + "(IDeviceMessage)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
        }

        public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
        {
            var methodName = "::" + nameof(CreateResponse);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);

            // If the reply is still incomplete, only the consumed byte count comes back and
            // ZoomRaw keeps its previous value.
            int bytesUsed = base.CreateResponse(dataBuffer, startIndex, dataLength);
            if (WaitingForResponse == false)
            {
                Response = new ViscaPositionInquiryResponse(base.Response);
                // The cast expects ViscaResponsePacket to be the ViscaPositionInquiryResponse just
                // assigned.
                ZoomRaw = ((ViscaPositionInquiryResponse)ViscaResponsePacket).PositionRaw;
            }
            return bytesUsed;
        }

        public override string ToString()
        {
            return "ViscaDZoomPosInquiry,ZoomRaw=" + ZoomRaw.ToString();
        }

        protected override void CreateMessage()
        {
            var methodName = "::" + nameof(CreateMessage);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
            Message += "ViscaDZoomPosInquiry: ";
            base.CreateMessage();
        }
    }
}
