/*
 * Builds the one-word sentence "/interface/print" and parses the router's interface list as an
 * InterfacePrintResponse. The constructor sets the text; CreateResponse wraps received bytes in a
 * response object and leaves the verdict to the inherited TakeResponse.
 */
using CommonLibrary;
using System;
using System.Diagnostics;

namespace RouterLibrary.Protocol.MikroTik
	{
	/// <summary>
	/// Reads the interface list with "/interface/print".
	/// </summary>
	class InterfacePrintCommand : MikroTikCommand
		{
		#region Constants

		private const String className = "InterfacePrintCommand";

		#endregion

		#region Access Properties
		#endregion

		#region Constructors and Destructor

		/// <summary>
		/// True makes this single word a complete sentence.
		/// </summary>
		public InterfacePrintCommand () : base ("/interface/print", true)
			{
			const String methodName = "::InterfacePrintCommand";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TracingEvents.FUNCTION_ENTRY_EXIT, className + methodName);
			}

		#endregion

		#region Public Methods

		public override int CreateResponse(Byte[] dataBuffer, int startIndex, int dataLength)
			{
			const String methodName = "::CreateResponse";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TracingEvents.FUNCTION_ENTRY_EXIT, className + methodName);

			// A new InterfacePrintResponse is parsed on each call; TakeResponse's count is
			// returned to the caller as is.
			return TakeResponse(new InterfacePrintResponse(dataBuffer, startIndex, dataLength), className + methodName);
			}

		#endregion
		}
	}
