/*
 * Builds the sentence "/system/script/environment/print" through SystemCommand and parses the
 * router's list of global script variables as a SystemScriptEnvironmentPrintResponse. The
 * constructor passes only the text after "/system"; CreateResponse wraps received bytes in a
 * response object for the inherited TakeResponse.
 */
using CommonLibrary;
using System;
using System.Diagnostics;

namespace RouterLibrary.Protocol.MikroTik
	{
	/// <summary>
	/// Reads the global script variables, among them the power state, with "/system/script/environment/print".
	/// </summary>
	class SystemScriptEnvironmentPrintCommand : SystemCommand
		{
		#region Constants

		private const String className = "SystemScriptEnvironmentPrintCommand";

		#endregion

		#region Access Properties
		#endregion

		#region Constructors and Destructor

		/// <summary>
		/// "/script/environment/print" becomes "/system/script/environment/print"; true closes the
		/// sentence after this word.
		/// </summary>
		public SystemScriptEnvironmentPrintCommand () : base ("/script/environment/print", true)
			{
			const String methodName = "::SystemScriptEnvironmentPrintCommand";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TracingEvents.FUNCTION_ENTRY_EXIT, className + methodName);
			}

		#endregion

		#region Public Methods

		public override int CreateResponse(Byte[] dataBuffer, int startIndex, int dataLength)
			{
			const String methodName = "::CreateResponse";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TracingEvents.FUNCTION_ENTRY_EXIT, className + methodName);

			// The response is parsed anew on each call, and TakeResponse's count goes back to the
			// caller unchanged.
			return TakeResponse(new SystemScriptEnvironmentPrintResponse(dataBuffer, startIndex, dataLength), className + methodName);
			}

		#endregion
		}
	}
