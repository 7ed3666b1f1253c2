/*
 * Exposes the reply to command code 71 as speed limits through ISpeedLimitsResponse. The pan and
 * tilt values come from the PhysicsLimitProperty decoded by the MoxaPhysicsLimitResponse base.
 */
using System.Diagnostics;

namespace PanTiltLibrary.Protocol.Telvotec
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ReadMachineSpeedLimitsResponse : MoxaPhysicsLimitResponse, ISpeedLimitsResponse
    {
        private const string className = @"ReadMachineSpeedLimitsResponse";

        private const byte COMMAND = 71;

        public SpeedLimitsType SpeedLimits
        {
            get
            {
                // A new SpeedLimitsType is built on each read from the current pan and tilt
                // values.
                return new SpeedLimitsType(this.PhysicsLimitProperty.Pan.Value, this.PhysicsLimitProperty.Tilt.Value);
            }
        }

        #region *** Constructors ***
        public ReadMachineSpeedLimitsResponse(MoxaResponse response)
            : base(response, COMMAND)
        {
            string method = @"::ReadMachineSpeedLimitsResponse";
            // Logs the decoded limits right after the base class has wrapped the received
            // response.
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, DATA_LENGTH, className + method + @": PhysicsLimitProperty=" + PhysicsLimitProperty.ToString());
        }

        public ReadMachineSpeedLimitsResponse()
            : base(COMMAND)
        {
            string method = @"::ReadMachineSpeedLimitsResponse";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, DATA_LENGTH, className + method);

            this.UpdateDebugMessage();
        }

        #endregion
    }
}
