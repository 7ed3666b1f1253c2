/*
 * Exposes the reply to command code 74 as deceleration limits. It uses the same
 * AccelerationLimitsType as the acceleration replies, filled from the PhysicsLimitProperty of the
 * MoxaPhysicsLimitResponse base.
 */
using System.Diagnostics;

namespace PanTiltLibrary.Protocol.Telvotec
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ReadMachineDecelerationLimitsResponse : MoxaPhysicsLimitResponse
    {
        private const string className = @"ReadMachineDecelerationLimitsResponse";

        private const byte COMMAND = 74;

        public AccelerationLimitsType DecelerationLimits
        {
            get
            {
                // A new AccelerationLimitsType is built on each read from the current pan and tilt
                // values of PhysicsLimitProperty.
                return new AccelerationLimitsType(this.PhysicsLimitProperty.Pan.Value, this.PhysicsLimitProperty.Tilt.Value); 
                
            }
        }


        #region *** Constructors ***
        public ReadMachineDecelerationLimitsResponse(MoxaResponse response)
            : base(response, COMMAND)
        {
            string method = @"::ReadMachineDecelerationLimitsResponse";
            // Logs the decoded limits right after the base class has wrapped the received
            // response.
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, DATA_LENGTH, className + method + @": PhysicsLimitProperty=" + PhysicsLimitProperty.ToString());
        }

        public ReadMachineDecelerationLimitsResponse()
            : base(COMMAND)
        {
            string method = @"::ReadMachineDecelerationLimitsResponse";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, DATA_LENGTH, className + method);

            this.UpdateDebugMessage();
        }

        #endregion
    }
}
