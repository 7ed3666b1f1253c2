/*
 * Builds the one-word sentence "/interface/lte/print" and parses the router's answer as an
 * InterfaceLtePrintResponse. The constructor fixes the text; CreateResponse hands a freshly parsed
 * response to the inherited TakeResponse.
 */
using CommonLibrary;
using System;
using System.Diagnostics;

namespace RouterLibrary.Protocol.MikroTik
	{
	/// <summary>
	/// Reads the LTE interfaces with "/interface/lte/print".
	/// </summary>
	class InterfaceLtePrintCommand : MikroTikCommand
		{
		#region Constants

		private const String className = "InterfaceLtePrintCommand";

		#endregion

		#region Access Properties
		#endregion

		#region Constructors and Destructor

		/// <summary>
		/// True means no argument words follow this one.
		/// </summary>
		public InterfaceLtePrintCommand () : base ("/interface/lte/print", true)
			{
			const String methodName = "::InterfaceLtePrintCommand";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TracingEvents.FUNCTION_ENTRY_EXIT, className + methodName);
			}

		#endregion

		#region Public Methods

		public override int CreateResponse(Byte[] dataBuffer, int startIndex, int dataLength)
			{
			const String methodName = "::CreateResponse";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TracingEvents.FUNCTION_ENTRY_EXIT, className + methodName);

			// The response is rebuilt from startIndex and dataLength on every call, and
			// TakeResponse's return value is passed back unchanged.
			return TakeResponse(new InterfaceLtePrintResponse(dataBuffer, startIndex, dataLength), className + methodName);
			}

		#endregion
		}
	}
