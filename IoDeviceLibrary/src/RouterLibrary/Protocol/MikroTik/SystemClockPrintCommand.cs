/*
 * Requests the clock state with "/clock/print", placed under SystemCommand's prefix, and parses
 * the replies into a SystemClockPrintResponse. CreateResponse replaces Response on every call. It
 * keeps WaitingForResponse true until the parsed reply has a positive length and either a Success
 * or an Error flag.
 */
using CommonLibrary;
using System;
using System.Diagnostics;

namespace RouterLibrary.Protocol.MikroTik
    {
	class SystemClockPrintCommand : SystemClockCommand
		{
		#region Constants

		private const String className = "SystemClockPrintCommand";

		#endregion

		#region Access Properties
		#endregion

		#region Constructors and Destructor

		/// <summary>
		/// terminated is true, matching the other print commands that override CreateResponse.
		/// </summary>
		public SystemClockPrintCommand () : base ("/print", true)
			{
			const String methodName = "::SystemClockPrintCommand";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TracingEvents.FUNCTION_ENTRY_EXIT, className + methodName);
			}

		#endregion

		#region Access Methods
		#endregion

		#region Public Methods

		public override int CreateResponse(Byte[] dataBuffer, int startIndex, int dataLength)
			{
			const String methodName = "::CreateResponse";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TracingEvents.FUNCTION_ENTRY_EXIT, className + methodName);

			// A new response object is created per call, so nothing from a previous partial parse
			// is kept.
			Response = new SystemClockPrintResponse(dataBuffer, startIndex, dataLength);

			// A zero or negative parsed length returns 0 and leaves the command waiting.
			if (Response.DataLength <= 0)
				{
				Debugging.TRACE_EVENT(TraceEventType.Information, (Int32)TracingEvents.PROTOCOL_EVENT, className + methodName + ": Partial response received");
				WaitingForResponse = true;
				return 0;
				}

			// Example: DataLength 40 with both flags false returns 0. With Success true, the same
			// reply returns 40.
			if ((Response.Success == false) && (Response.Error == false))
				{
				WaitingForResponse = true;
				Debugging.TRACE_EVENT(TraceEventType.Information, (Int32)TracingEvents.PROTOCOL_EVENT, className + methodName + ": Partial response received");
				return 0;
				}

			// Error replies also reach this point and clear the wait, so the return value alone
			// does not show success.
			WaitingForResponse = false;
			Debugging.TRACE_EVENT(TraceEventType.Information, (Int32)TracingEvents.PROTOCOL_EVENT, className + methodName + ": WaitingForResponse: " + WaitingForResponse.ToString());
			return (Response.DataLength);
			}
		#endregion

		#region Protected Virtual Methods
		#endregion

		#region Private Methods
		#endregion
		}
	}
