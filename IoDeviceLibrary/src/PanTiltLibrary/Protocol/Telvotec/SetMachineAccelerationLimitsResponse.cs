/*
 * Exposes the reply to command code 69 as acceleration limits. The pan and tilt values come from
 * the PhysicsLimitProperty of the MoxaPhysicsLimitResponse base. Wrapping a received response also
 * logs those values at Information level.
 */
using System.Diagnostics;

namespace PanTiltLibrary.Protocol.Telvotec
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class SetMachineAccelerationLimitsResponse : MoxaPhysicsLimitResponse
    {
        private const string className = @"SetMachineAccelerationLimitsResponse";

        private const byte COMMAND = 69;

        public AccelerationLimitsType AccelerationLimits
        {
            get
            {
                // A new AccelerationLimitsType is built on each read from the current pan and tilt
                // values.
                return new AccelerationLimitsType(this.PhysicsLimitProperty.Pan.Value, this.PhysicsLimitProperty.Tilt.Value);

            }
        }

        #region *** Constructors ***
        public SetMachineAccelerationLimitsResponse(MoxaResponse response)
            : base(response, COMMAND)
        {
            string method = @"::SetMachineAccelerationLimitsResponse";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, DATA_LENGTH, className + method);
            // Also records the limits the device reported back at Information level, which adds to
            // the verbose trace above it.
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Information, CommonLibrary.EventID.NO_CONFIG, className + method + @": PhysicsLimitProperty=" + PhysicsLimitProperty.ToString());
        }

        public SetMachineAccelerationLimitsResponse()
            : base(COMMAND)
        {
            string method = @"::SetMachineAccelerationLimitsResponse";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, DATA_LENGTH, className + method);

            this.UpdateDebugMessage();
        }

        #endregion
    }
}
