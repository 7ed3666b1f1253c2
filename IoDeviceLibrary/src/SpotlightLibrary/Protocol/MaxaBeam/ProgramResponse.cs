/*
 * Reply type for P commands: built from the response that ProgramCommand.CreateResponse reads, it
 * adds only a trace on top of MaxaBeamResponse.
 */
using CommonLibrary;
using CommonLibrary.Protocol;

namespace SpotlightLibrary.Protocol.MaxaBeam
{
	class ProgramResponse : MaxaBeamResponse
	{
        static string className = @"ProgramResponse";
        
        public ProgramResponse(IDeviceMessage response)
			: base(response)
		{
            string methodName = @"::ProgramResponse";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.ENTERING_S, className + methodName);
		}
	}
}
