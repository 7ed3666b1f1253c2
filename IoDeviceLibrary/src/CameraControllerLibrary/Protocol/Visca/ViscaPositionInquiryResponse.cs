/*
 * Decodes a position reply into a 16-bit value. ProcessResponse first checks DataLength. On a
 * short reply it logs an error, sets PositionRaw to UInt16.MaxValue and returns without calling
 * ViscaResponse.ProcessResponse. Otherwise it packs the low nibbles of Data[2] through Data[5]
 * into one number and then runs the base step.
 */
using CommonLibrary;
using CommonLibrary.Protocol;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace CameraControllerLibrary.Protocol.Visca
{
    [ComVisible(false)]
    public class ViscaPositionInquiryResponse : ViscaResponse
    {
        private const string className = "ViscaPositionInquiryResponse";

        // Property
        public UInt16 PositionRaw
        {
            get;
            private set;
        }

        //----------------
        // Standard Method
        //----------------
        #region constructor

        public ViscaPositionInquiryResponse(CommonLibrary.Protocol.IDeviceMessage message)
            : base(message)
        {
            string methodName = "::ViscaPositionInquiryResponse(CommonLibrary.Protocol.IDeviceMessage)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_LEVEL_VISCA_PACKET_PROCESS, className + methodName);
        }
        #endregion

        //-----------------
        // Standard Methods
        //-----------------
        #region ToString

        public override string ToString()
        {
            return "ViscaPositionInquiryResponse,PositionRaw=" + PositionRaw.ToString();
        }
        #endregion

        //------------------
        // Extensible Methods
        //------------------
        #region helper methods

        protected override void ProcessResponse()
        {
            string methodName = "::ProcessResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_LEVEL_VISCA_PACKET_PROCESS, className + methodName);

            // Validate response length
            if (DataLength < 7)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + methodName + ": DataLength too short.");
                PositionRaw = UInt16.MaxValue;
            }
            else
            {
                // The position is passed as it is, one nibble per byte.
                PositionRaw = (UInt16)((0xF & Data[2]) << 12);
                PositionRaw += (UInt16)((0xf & Data[3]) << 8);
                PositionRaw += (UInt16)((0xf & Data[4]) << 4);
                // The largest possible sum, 0xF000 + 0xF00 + 0xF0 + 0xF, is 0xFFFF, so the UInt16
                // never overflows.
                PositionRaw += (UInt16)(0xF & Data[5]);

                base.ProcessResponse();
            }
        }
        #endregion
    }
}
