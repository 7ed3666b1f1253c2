/*
 * Builds the one-word MikroTik sentence "/file/print" and turns the router's reply into a
 * FilePrintResponse. The constructor fixes the command text, and CreateResponse wraps each batch
 * of received bytes in a new response object that the inherited TakeResponse then judges.
 */
using CommonLibrary;
using System;
using System.Diagnostics;

namespace RouterLibrary.Protocol.MikroTik
	{
	/// <summary>
	/// Reads the file list with "/file/print".
	/// </summary>
	class FilePrintCommand : MikroTikCommand
		{
		#region Constants

		/// <summary>
		/// Prefix of every trace label this class writes, e.g. "FilePrintCommand::CreateResponse".
		/// </summary>
		private const String className = "FilePrintCommand";

		#endregion

		#region Access Properties
		#endregion

		#region Constructors and Destructor

		public FilePrintCommand () : base ("/file/print", true)
			{
			const String methodName = "::FilePrintCommand";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TracingEvents.FUNCTION_ENTRY_EXIT, className + methodName);
			}

		#endregion

		#region Public Methods

		public override int CreateResponse(Byte[] dataBuffer, int startIndex, int dataLength)
			{
			const String methodName = "::CreateResponse";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TracingEvents.FUNCTION_ENTRY_EXIT, className + methodName);

			// A new FilePrintResponse is parsed from the given buffer window on every call, and
			// TakeResponse's count is returned as is.
			return TakeResponse(new FilePrintResponse(dataBuffer, startIndex, dataLength), className + methodName);
			}

		#endregion
		}
	}
