/*
 * Turns a reply into an AutoExposureTypes value. ProcessResponse reads the byte at Data index 2,
 * casts it to the enum and derives a readable ModeString, then hands over to
 * ViscaResponse.ProcessResponse. Both setters are protected, so only this class or a subclass
 * fills them, and both keep their defaults until ProcessResponse runs.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.Protocol;

namespace CameraControllerLibrary.Protocol.Visca
{
    [ComVisible(false)]
    public class ViscaAEModeInquiryResponse : ViscaResponse
    {
        private const string className = "ViscaAEModeInquiryResponse";

        // Properties
        public String ModeString
        {
            get;
            protected set;
        }

        // Properties 
        public AutoExposureTypes Mode
        {
            get;
            protected set;
        }

        //----------------
        // Standard Method
        //----------------
        #region constructor

        public ViscaAEModeInquiryResponse(CommonLibrary.Protocol.IDeviceMessage message)
            : base(message)
        {
            string methodName = "::ViscaAEModeInquiryResponse(CommonLibrary.Protocol.INetworkDeviceMessage)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_LEVEL_VISCA_PACKET_PROCESS, className + methodName);
        }
        #endregion

        //-----------------
        // Standard Methods
        //-----------------
        #region ToString

        public override string ToString()
        {
            // Until ProcessResponse runs, ModeString prints as nothing and Mode prints the enum's
            // zero value.
            return "ViscaAEModeInquiryResponse,ModeString=" + ModeString + ",Mode=" + Mode.ToString();
        }
        #endregion

        //----------------------
        // Overrides and Helpers
        //----------------------
        #region helper methods

        protected override void ProcessResponse()
        {
            string methodName = "::ProcessResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_LEVEL_VISCA_PACKET_PROCESS, className + methodName);

            try
            {
                // The cast accepts any byte, even one with no named member; 0x7F, for example,
                // then prints as 127 from Mode.ToString().
                Mode = (AutoExposureTypes)Data[2];
                // Underscores in the member name become spaces, so a name such as A_B shows as A
                // B.
                ModeString = Mode.ToString().Replace('_',' ');
            }
            catch (Exception e)
            {
                // If the read fails, Mode and ModeString keep their earlier values, and
                // base.ProcessResponse below still runs.
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName + ": " + e.Message);
            }

            base.ProcessResponse();
        }
        #endregion
    }
}
