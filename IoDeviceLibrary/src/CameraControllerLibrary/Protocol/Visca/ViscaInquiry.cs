/*
 * Base for inquiry packets: it sizes a ViscaTransmitMessage at five bytes and exposes byte index 3
 * as InquiryCode. The byte constructor sets the packet type, category and code, then calls the
 * virtual CreateMessage. Because of that call, overrides in subclasses run before their own
 * constructor bodies.
 */
using CommonLibrary;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace CameraControllerLibrary.Protocol.Visca
{
    [ComVisible(false)]
    public class ViscaInquiry : ViscaTransmitMessage
    {
        protected const string className = "ViscaInquiry";

        private const int LENGTH_OF_INQUIRY = 5;
        private const int INDEX_OF_INQUIRY_CODE = 3;

        //----------------
        // ViscaContent.Data properties
        //----------------


        public int InquiryCode
        {
            get { return Data[INDEX_OF_INQUIRY_CODE]; }
            // In an unchecked context the (byte) cast keeps only the low 8 bits, so 0x151 is
            // stored as 0x51.
            set { Data[INDEX_OF_INQUIRY_CODE] = (byte)value; }
        }

        //----------------
        // Constructor
        //----------------
        #region constructor

        public ViscaInquiry(Byte inquiryCode)
            : base(LENGTH_OF_INQUIRY)
        {
            string methodName = "::ViscaInquiry";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_LEVEL_VISCA_PACKET_PROCESS, className + methodName);

            // All three fields are set before CreateMessage is called.
            PacketType = ViscaPacketType.COMMAND;
            CategoryCode = ViscaCategoryCode.INQUIRY;
            InquiryCode = inquiryCode;
            CreateMessage();
        }
        public ViscaInquiry(CommonLibrary.Protocol.IDeviceMessage message) : base(message)
        {
            string methodName = "::ViscaInquiry(IDeviceMessage)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_LEVEL_VISCA_PACKET_PROCESS, className + methodName);
        }
        #endregion
    }
}
