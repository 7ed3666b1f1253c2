/*
 * Reply type for S commands: built from the response that StrobeCommand.CreateResponse reads, it
 * adds only a trace on top of MaxaBeamResponse.
 */
using CommonLibrary;
using CommonLibrary.Protocol;

namespace SpotlightLibrary.Protocol.MaxaBeam
{
	class StrobeResponse : MaxaBeamResponse
	{
        static string className = @"StrobeResponse";
        
        public StrobeResponse(IDeviceMessage response)
			: base(response)
		{
            string methodName = @"::StrobeResponse";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_S, className + methodName);
		}
	}
}
