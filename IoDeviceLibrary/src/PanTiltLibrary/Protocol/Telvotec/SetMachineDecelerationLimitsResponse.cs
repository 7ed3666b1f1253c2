/*
 * Exposes the reply to command code 75 as deceleration limits, using AccelerationLimitsType. The
 * values come from the PhysicsLimitProperty of the MoxaPhysicsLimitResponse base.
 */
using System.Diagnostics;

namespace PanTiltLibrary.Protocol.Telvotec
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class SetMachineDecelerationLimitsResponse : MoxaPhysicsLimitResponse
    {
        private const string className = @"SetMachineDecelerationLimitsResponse";

        private const byte COMMAND = 75;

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
        public SetMachineDecelerationLimitsResponse(MoxaResponse response)
            : base(response, COMMAND)
        {
            string method = @"::SetMachineDecelerationLimitsResponse";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, DATA_LENGTH, className + method);
            // Also records the limits the device reported back at Information level, which adds to
            // the verbose trace above it.
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Information, CommonLibrary.EventID.NO_CONFIG, className + method + @": PhysicsLimitProperty=" + PhysicsLimitProperty.ToString());
        }

        public SetMachineDecelerationLimitsResponse()
            : base(COMMAND)
        {
            string method = @"::SetMachineDecelerationLimitsResponse";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, DATA_LENGTH, className + method);

            this.UpdateDebugMessage();
        }

        #endregion
    }
}
