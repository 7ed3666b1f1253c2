/*
 * Builds the opening word of an LTE info request, "/interface/lte/info", which on its own is not a
 * full sentence.
 */
using CommonLibrary;
using System;
using System.Diagnostics;

namespace RouterLibrary.Protocol.MikroTik
	{
	/// <summary>
	/// Opens "/interface/lte/info"; the interface number and "once" follow.
	/// </summary>
	class InterfaceLteInfoCommand : MikroTikCommand
		{
		#region Constants

		private const String className = "InterfaceLteInfoCommand";

		#endregion

		#region Access Properties
		#endregion

		#region Constructors and Destructor

		/// <summary>
		/// False keeps the sentence open for the words after it. With no CreateResponse override,
		/// the base class handles any reply.
		/// </summary>
		public InterfaceLteInfoCommand () : base ("/interface/lte/info", false)
			{
			const String methodName = "::InterfaceLteInfoCommand";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TracingEvents.FUNCTION_ENTRY_EXIT, className + methodName);
			}

		#endregion
		}
	}
