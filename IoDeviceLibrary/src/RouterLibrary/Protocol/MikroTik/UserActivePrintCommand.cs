/*
 * Builds the one-word sentence "/user/active/print" and parses the router's list of active users
 * as a UserActivePrintResponse. The constructor fixes the text; CreateResponse wraps received
 * bytes in a response object and defers to the inherited TakeResponse.
 */
using CommonLibrary;
using System;
using System.Diagnostics;

namespace RouterLibrary.Protocol.MikroTik
	{
	/// <summary>
	/// Reads the logged-in users with "/user/active/print".
	/// </summary>
	class UserActivePrintCommand : MikroTikCommand
		{
		#region Constants

		private const String className = "UserActivePrintCommand";

		#endregion

		#region Access Properties
		#endregion

		#region Constructors and Destructor

		/// <summary>
		/// Not a SystemCommand, so the full path is written out here; true makes it a complete
		/// sentence.
		/// </summary>
		public UserActivePrintCommand () : base ("/user/active/print", true)
			{
			const String methodName = "::UserActivePrintCommand";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TracingEvents.FUNCTION_ENTRY_EXIT, className + methodName);
			}

		#endregion

		#region Public Methods

		public override int CreateResponse(Byte[] dataBuffer, int startIndex, int dataLength)
			{
			const String methodName = "::CreateResponse";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TracingEvents.FUNCTION_ENTRY_EXIT, className + methodName);

			// Each call parses the buffer window afresh and returns TakeResponse's result as is.
			return TakeResponse(new UserActivePrintResponse(dataBuffer, startIndex, dataLength), className + methodName);
			}

		#endregion
		}
	}
