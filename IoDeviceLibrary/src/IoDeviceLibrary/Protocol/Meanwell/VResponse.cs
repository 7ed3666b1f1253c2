/*
 * Wraps a device message in a MeanwellResponse subtype that adds only constructor tracing, so
 * every property comes from the base class.
 */
using System.Diagnostics;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace IoDeviceLibrary.Protocol.Meanwell
{
    class VResponse : MeanwellResponse
    {
        #region Constructors

        public VResponse(
            IDeviceMessage response
            ) :
            base(response)
        {
            const string
            METHOD = "::VResponse";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose, Debugging.BASIC_LEVEL,
                className + METHOD
                );
        }

        #endregion // Constructors

        const string
        className = "VResponse";
    }
}
