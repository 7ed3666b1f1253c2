/*
 * Exposes the reply to command code 68 as speed limits through ISpeedLimitsResponse. The values
 * come from the PhysicsLimitProperty of the MoxaPhysicsLimitResponse base. Wrapping a received
 * response logs them at Information level.
 */
using System.Diagnostics;

namespace PanTiltLibrary.Protocol.Telvotec
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class SetMachineSpeedLimitsResponse : MoxaPhysicsLimitResponse, ISpeedLimitsResponse
    {
        private const string className = @"SetMachineSpeedLimitsResponse";

        private const byte COMMAND = 68;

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
        public SetMachineSpeedLimitsResponse(MoxaResponse response)
            : base(response, COMMAND)
        {
            string method = @"::SetMachineSpeedLimitsResponse";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, DATA_LENGTH, className + method);
            // Also records the limits the device reported back at Information level, which adds to
            // the verbose trace above it.
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Information, CommonLibrary.EventID.NO_CONFIG, className + method + @": PhysicsLimitProperty=" + PhysicsLimitProperty.ToString());
        }

        public SetMachineSpeedLimitsResponse()
            : base(COMMAND)
        {
            string method = @"::SetMachineSpeedLimitsResponse";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, DATA_LENGTH, className + method);

            this.UpdateDebugMessage();
        }

        #endregion
    }
}
