/*
 * Builds a Visca inquiry, code 0x4A, for the shutter position and stores the raw value of the
 * reply as an int. CreateResponse lets ViscaInquiry consume the incoming bytes. Once the base no
 * longer waits, it wraps the reply in a ViscaPositionInquiryResponse and copies its PositionRaw
 * into ShutterPosition. Unlike the focus inquiry, no table lookup is done, so ShutterPosition is
 * the camera's raw value.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using CommonLibrary;

namespace CameraControllerLibrary.Protocol.Visca
{
    /// <summary>
    /// Visca class used to inquire Shutter Position (16 bit range values - see spec for values)
    /// </summary>
    /// <seealso cref="CameraControllerLibrary.Protocol.Visca.ViscaInquiry" />
    [ComVisible(false)]
    public class ViscaShutterPositionInquiry : ViscaInquiry
    {
        protected const string className = nameof(ViscaShutterPositionInquiry);
        public const byte CAM_ShutterPosInq = 0x4a;

        /// <summary>
        /// This is a raw value, not a time. It is zero until a complete reply has been parsed, and
        /// partial data later does not change it.
        /// </summary>
        public int ShutterPosition { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ViscaShutterPositionInquiry"/> class.
        /// </summary>
        public ViscaShutterPositionInquiry() : base(CAM_ShutterPosInq)
        {
            var methodName = "::" + nameof(ViscaShutterPositionInquiry);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
            // The code is written again after the base constructor received it; the
            // message-wrapping constructor below writes none.
            InquiryCode = CAM_ShutterPosInq;
        }

        public ViscaShutterPositionInquiry(CommonLibrary.Protocol.IDeviceMessage message) : base(message)
        {
            var methodName = "::" + nameof(ViscaShutterPositionInquiry) + "(IDeviceMessage)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
        }
        public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
        {
            var methodName = "::" + nameof(CreateResponse);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);

            // The byte count from the base is returned as is, whether the reply is complete or
            // not, so the caller can discard consumed bytes and call again.
            int bytesUsed = base.CreateResponse(dataBuffer, startIndex, dataLength);
            if (WaitingForResponse == false)
            {
                Response = new ViscaPositionInquiryResponse(base.Response);
                ShutterPosition = ((ViscaPositionInquiryResponse)ViscaResponsePacket).PositionRaw;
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
            return "ViscaShutterPositionInquiry,ShutterPosition="+ShutterPosition.ToString();
        }

        protected override void CreateMessage()
        {
            var methodName = "::" + nameof(CreateMessage);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceLevelEvents.HIERARCHY_CONSTRUCTORS, className + methodName);
            Message += "ViscaShutterPositionInquiry: ";
            base.CreateMessage();
        }
    }
}
