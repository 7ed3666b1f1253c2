/*
 * Parses a one-byte mode reply. ProcessResponse passes the byte at Data index 2 to the
 * ModeToString and ModeToBoolean hooks, stores their results, then calls
 * ViscaResponse.ProcessResponse. Subclasses such as ViscaDZoomCSModeInquiryResponse override the
 * hooks to give the byte its meaning.
 */
using CommonLibrary;
using CommonLibrary.Protocol;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace CameraControllerLibrary.Protocol.Visca
{
    [ComVisible(false)]
    public class ViscaModeInquiryResponse : ViscaResponse
    {
        private const string className = "ViscaModeInquiryResponse";

        // Properties
        public String ModeString
        {
            get;
            protected set;
        }

        // Properties 
        public Boolean Mode
        {
            // Defaults to false until ProcessResponse runs.
            get;
            protected set;
        }

        //----------------
        // Standard Method
        //----------------
        #region constructor

        public ViscaModeInquiryResponse(CommonLibrary.Protocol.IDeviceMessage message)
            : base(message)
        {
            string methodName = "::ViscaModeInquiryResponse(CommonLibrary.Protocol.IDeviceMessage)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_LEVEL_VISCA_PACKET_PROCESS, className + methodName);
        }
        #endregion

        //-----------------
        // Standard Methods
        //-----------------
        #region ToString

        public override string ToString()
        {
            return "ViscaModeInquiryResponse,ModeString=" + ModeString + ",Mode=" + Mode.ToString();
        }
        #endregion

        //----------------------
        // Overrides and Helpers
        //----------------------
        #region helper methods

        protected override void ProcessResponse()
        {
            string methodName = "::processResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_LEVEL_VISCA_PACKET_PROCESS, className + methodName);

            // ModeString is set first, then Mode, both from the same byte. Unlike the
            // auto-exposure reply, nothing here catches an error from reading Data[2].
            ModeString = ModeToString(Data[2]);
            Mode = ModeToBoolean(Data[2]);

            // The base step runs only after both properties are filled.
            base.ProcessResponse();
        }
        #endregion
    }
}
