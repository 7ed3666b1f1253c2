/*
 * Builds the sentence "/system/identity/print" through SystemCommand and parses the router's reply
 * as a SystemIdentityPrintResponse. The constructor supplies only the part after "/system";
 * CreateResponse wraps received bytes in a response object for the inherited TakeResponse.
 */
using CommonLibrary;
using System;
using System.Diagnostics;

namespace RouterLibrary.Protocol.MikroTik
	{
	/// <summary>
	/// Reads the router name with "/system/identity/print".
	/// </summary>
	class SystemIdentityPrintCommand : SystemCommand
		{
		#region Constants

		private const String className = "SystemIdentityPrintCommand";

		#endregion

		#region Access Properties
		#endregion

		#region Constructors and Destructor

		/// <summary>
		/// "/identity/print" becomes "/system/identity/print", and true closes the sentence.
		/// </summary>
		public SystemIdentityPrintCommand () : base ("/identity/print", true)
			{
			const String methodName = "::SystemIdentityPrintCommand";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TracingEvents.FUNCTION_ENTRY_EXIT, className + methodName);
			}

		#endregion

		#region Public Methods

		public override int CreateResponse(Byte[] dataBuffer, int startIndex, int dataLength)
			{
			const String methodName = "::CreateResponse";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TracingEvents.FUNCTION_ENTRY_EXIT, className + methodName);

			// Each call parses the buffer window afresh and returns TakeResponse's result
			// unchanged.
			return TakeResponse(new SystemIdentityPrintResponse(dataBuffer, startIndex, dataLength), className + methodName);
			}

		#endregion
		}
	}
