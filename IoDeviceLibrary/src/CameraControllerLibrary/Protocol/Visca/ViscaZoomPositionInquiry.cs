using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using CommonLibrary;

namespace CameraControllerLibrary.Protocol.Visca
{
    /// <summary>
    /// Visca class used to inquire  Zoom Position (16 bit range values - see spec for values)
    /// </summary>
    /// <seealso cref="CameraControllerLibrary.Protocol.Visca.ViscaInquiry" />
    [ComVisible(false)]
    public class ViscaZoomPositionInquiry : ViscaInquiry
    {
        /// <summary>
        /// Prefix for trace lines from this class.
        /// </summary>
        protected const string className = nameof(ViscaZoomPositionInquiry);
        /// <summary>
        /// Inquiry code for the optical zoom position. The answer is a 16-bit raw value.
        /// </summary>
        public const byte CAM_ZoomPosInq = 0x47;

        /// <summary>
        /// Gets the zoom raw (0000-FFFF) value:
        /// 0x0000	Tele (Short) 
        /// 0x4222	Tele
        /// 0x4800	
        /// 0x4A00	
        /// 0x4C00	
        /// 0x4E00	
        /// 0x5000	
        /// 0x5200	
        /// 0x5400	
        /// 0x5600	
        /// 0x5800	
        /// 0x5A00	
        /// 0x5C00	
        /// 0x5E00	
        /// 0x6000	
        /// 0x6200	
        /// 0x6400	
        /// 0x6600	
        /// 0x6800	
        /// 0x6A00	Wide
        /// 0x7000	
        /// 0x7AAA	Wide
        /// 0xFFFF
        /// </summary>
        /// <value>
        /// The zoom raw.
        /// </value>
        public ushort ZoomRaw { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ViscaZoomPositionInquiry"/> class.
        /// </summary>
        public ViscaZoomPositionInquiry() : base(CAM_ZoomPosInq)
        {
            // InquiryCode is set again after the base constructor has already received the same
            // code.
            var methodName = "::" + nameof(ViscaZoomPositionInquiry);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
            InquiryCode = CAM_ZoomPosInq;
        }

        /// <summary>
        /// Wraps an existing device message. ZoomRaw stays 0 until CreateResponse completes a
        /// response.
        /// </summary>
        public ViscaZoomPositionInquiry(CommonLibrary.Protocol.IDeviceMessage message) : base(message)
        {
            var methodName = "::" + nameof(ViscaZoomPositionInquiry) + "(IDeviceMessage)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
        }

        /// <summary>
        /// Raw packet data returned from device is used to create response.
        /// After calling, a call to WaitingForResponse will indicate if response is ready.
        /// If no response is ready, data was insufficient to build response- method should
        /// be called again when more data is available.
        /// </summary>
        /// <param name="dataBuffer">The data buffer.</param>
        /// <param name="startIndex">The start index.</param>
        /// <param name="dataLength">Length of the data.</param>
        /// <returns>Number of bytes used to create response.</returns>
        public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
        {
            // Bytes come in pieces. The base consumes what it can and reports through
            // WaitingForResponse whether the answer is complete.
            var methodName = "::" + nameof(CreateResponse);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);

            // ZoomRaw is only updated once the base has a full response. On a partial read the
            // previous value is kept.
            int bytesUsed = base.CreateResponse(dataBuffer, startIndex, dataLength);
            if (WaitingForResponse == false)
            {
                // Replaces the generic response with a position response, so the cast on the next
                // line reads from the decoded packet.
                Response = new ViscaPositionInquiryResponse(base.Response);
                ZoomRaw = ((ViscaPositionInquiryResponse)ViscaResponsePacket).PositionRaw;
            }
            // Returned even when the response is incomplete, so the caller knows how many bytes
            // were consumed.
            return bytesUsed;
        }

        protected override void CreateMessage()
        {
            var methodName = "::" + nameof(CreateMessage);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
            Message += "ViscaZoomPositionInquiry: ";
            base.CreateMessage();
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Reports the raw value unconverted. It is 0 before any complete response.
            return "ViscaZoomPositionInquiry,ZoomRaw="+ ZoomRaw.ToString();
        }
    }
}
