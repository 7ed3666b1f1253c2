/*
 * Parses a version reply. ProcessResponse builds a ViscaVersion from the whole Data buffer before
 * calling ViscaResponse.ProcessResponse. ViscaVersionString, VenderId, ModelId and RomVersion hold
 * no state of their own and read through that object on every get.
 */
using CommonLibrary;
using CommonLibrary.Protocol;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace CameraControllerLibrary.Protocol.Visca
{
    [ComVisible(false)]
    public class ViscaVersionInquiryResponse : ViscaResponse
    {
        private const string className = "ViscaVersionInquiryResponse";

        // Properties
        public ViscaVersion ViscaVersion
        {
            // Null until ProcessResponse runs. The derived getters and ToString dereference it
            // with no null check, so that call must come first.
            get;
            private set;
        }

        // Properties
        public String ViscaVersionString
        {
            get
            {
                return ViscaVersion.ToString();
            }
            // The private setter discards its value, so an assignment inside the class has no
            // effect on what the getter returns.
            private set
            {
                // ignore, this is a calculated property
            }
        }

        /// <summary>
        /// Taken from ViscaVersion.VenderId each time it is read, so it always matches the current
        /// ViscaVersion.
        /// </summary>
        public String VenderId
        {
            get
            {
                return ViscaVersion.VenderId;
            }
            private set
            {
                // ignore, this is a calculated property
            }
        }
        public String ModelId
        {
            get
            {
                return ViscaVersion.ModelId;
            }
            private set
            {
                // ignore, this is a calculated property
            }
        }
        public String RomVersion
        {
            get
            {
                return ViscaVersion.RomVersion;
            }
            private set
            {
                // ignore, this is a calculated property
            }
        }

        //----------------
        // Standard Method
        //----------------
        #region constructor

        public ViscaVersionInquiryResponse(CommonLibrary.Protocol.IDeviceMessage message)
            : base(message)
        {
            string methodName = "::ViscaVersionInquiryResponse(CommonLibrary.Protocol.IDeviceMessage)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_LEVEL_VISCA_PACKET_PROCESS, className + methodName);
        }

        #endregion

        //-----------------
        // Standard Methods
        //-----------------
        #region ToString

        public override string ToString()
        {
            // Calls ViscaVersion.ToString() both directly and through ViscaVersionString, so the
            // same text appears twice.
            return "ViscaVersionInquiryResponse,ViscaVersion=" + ViscaVersion.ToString()+",ViscaVersionString="+ViscaVersionString +",VenderId="+VenderId+",ModelId="+ModelId+",RomVersion=" +RomVersion;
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

            // The version object is built before the base step, so it exists by the time
            // base.ProcessResponse runs.
            this.ViscaVersion = new ViscaVersion(this.Data);

            base.ProcessResponse();
        }
        #endregion
    }
}
