/*
 * Wraps a device message in a MeanwellResponse subtype that adds only constructor tracing; all
 * handling of the message comes from the base class.
 */
using System.Diagnostics;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace IoDeviceLibrary.Protocol.Meanwell
{
    class CResponse : MeanwellResponse
    {
        #region Constructors

        public CResponse(
            IDeviceMessage response
            ) :
            base(response)
        {
            const string
            METHOD = "::CResponse";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose, Debugging.BASIC_LEVEL,
                className + METHOD
                );
        }

        #endregion // Constructors

        const string
        className = "CResponse";
    }
}
