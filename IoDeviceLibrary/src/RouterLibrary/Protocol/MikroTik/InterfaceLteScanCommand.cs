/*
 * Builds the opening word "/interface/lte/scan" of an LTE scan sentence that other words complete.
 */
using CommonLibrary;
using System;
using System.Diagnostics;

namespace RouterLibrary.Protocol.MikroTik
	{
	/// <summary>
	/// Opens "/interface/lte/scan"; the interface number and the duration follow.
	/// </summary>
	class InterfaceLteScanCommand : MikroTikCommand
		{
		#region Constants

		private const String className = "InterfaceLteScanCommand";

		#endregion

		#region Access Properties
		#endregion

		#region Constructors and Destructor

		/// <summary>
		/// False leaves the sentence open. The timed reply is parsed by ArgumentDurationCommand,
		/// which builds an InterfaceLteScanResponse when its PrimaryCommand is an instance of this
		/// class.
		/// </summary>
		public InterfaceLteScanCommand () : base ("/interface/lte/scan", false)
			{
			const String methodName = "::InterfaceLteScanCommand";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TracingEvents.FUNCTION_ENTRY_EXIT, className + methodName);
			}

		#endregion
		}
	}
