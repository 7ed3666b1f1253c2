/*
 * Exposes the reply to command code 72 as acceleration limits. The pan and tilt values come from
 * the PhysicsLimitProperty decoded by the MoxaPhysicsLimitResponse base class.
 */
using System.Diagnostics;

namespace PanTiltLibrary.Protocol.Telvotec
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ReadMachineAccelerationLimitsResponse : MoxaPhysicsLimitResponse
    {
        private const string className = @"ReadMachineAccelerationLimitsResponse";

        private const byte COMMAND = 72;

        public AccelerationLimitsType AccelerationLimits
        {
            get
            {
                // A new AccelerationLimitsType is built on each read from the current pan and tilt
                // values, so it reflects any later change to the reply.
                return new AccelerationLimitsType(this.PhysicsLimitProperty.Pan.Value, this.PhysicsLimitProperty.Tilt.Value);

            }
        }

        #region *** Constructors ***
        public ReadMachineAccelerationLimitsResponse(MoxaResponse response)
            : base(response, COMMAND)
        {
            string method = @"::ReadMachineAccelerationLimitsResponse";
            // Logs the decoded limits right after the base class has wrapped the received
            // response.
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, DATA_LENGTH, className + method + @": PhysicsLimitProperty=" + PhysicsLimitProperty.ToString());
        }

        public ReadMachineAccelerationLimitsResponse()
            : base(COMMAND)
        {
            string method = @"::ReadMachineAccelerationLimitsResponse";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, DATA_LENGTH, className + method);

            this.UpdateDebugMessage();
        }

        #endregion
    }
}
