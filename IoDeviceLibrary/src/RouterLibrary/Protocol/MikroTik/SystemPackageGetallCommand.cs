/*
 * Builds the sentence "/system/package/getall" through SystemCommand and parses the router's
 * package list as a SystemPackageGetallResponse. The constructor gives only the text after
 * "/system"; CreateResponse wraps received bytes and lets the inherited TakeResponse decide the
 * result.
 */
using CommonLibrary;
using System;
using System.Diagnostics;

namespace RouterLibrary.Protocol.MikroTik
	{
	/// <summary>
	/// Reads the installed packages with "/system/package/getall".
	/// </summary>
	class SystemPackageGetallCommand : SystemCommand
		{
		#region Constants

		private const String className = "SystemPackageGetallCommand";

		#endregion

		#region Access Properties
		#endregion

		#region Constructors and Destructor

		/// <summary>
		/// "/package/getall" becomes "/system/package/getall", and true makes it a one-word
		/// sentence.
		/// </summary>
		public SystemPackageGetallCommand () : base ("/package/getall", true)
			{
			const String methodName = "::SystemPackageGetallCommand";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TracingEvents.FUNCTION_ENTRY_EXIT, className + methodName);
			}

		#endregion

		#region Public Methods

		public override int CreateResponse(Byte[] dataBuffer, int startIndex, int dataLength)
			{
			const String methodName = "::CreateResponse";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TracingEvents.FUNCTION_ENTRY_EXIT, className + methodName);

			// A fresh response is built from the given window on each call, and TakeResponse's
			// count is passed back.
			return TakeResponse(new SystemPackageGetallResponse(dataBuffer, startIndex, dataLength), className + methodName);
			}

		#endregion
		}
	}
