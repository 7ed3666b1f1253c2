/*
 * Builds the one-word sentence "/interface/ethernet/print" and parses the router's answer as an
 * InterfaceEthernetPrintResponse. The constructor sets the text; CreateResponse wraps received
 * bytes in a response object and lets the inherited TakeResponse settle the result.
 */
using CommonLibrary;
using System;
using System.Diagnostics;

namespace RouterLibrary.Protocol.MikroTik
	{
	/// <summary>
	/// Reads the Ethernet interfaces with "/interface/ethernet/print".
	/// </summary>
	class InterfaceEthernetPrintCommand : MikroTikCommand
		{
		#region Constants

		private const String className = "InterfaceEthernetPrintCommand";

		#endregion

		#region Access Properties
		#endregion

		#region Constructors and Destructor

		/// <summary>
		/// True marks the sentence as complete in one word, so it can be sent without argument
		/// words after it.
		/// </summary>
		public InterfaceEthernetPrintCommand () : base ("/interface/ethernet/print", true)
			{
			const String methodName = "::InterfaceEthernetPrintCommand";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TracingEvents.FUNCTION_ENTRY_EXIT, className + methodName);
			}

		#endregion

		#region Public Methods

		public override int CreateResponse(Byte[] dataBuffer, int startIndex, int dataLength)
			{
			const String methodName = "::CreateResponse";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TracingEvents.FUNCTION_ENTRY_EXIT, className + methodName);

			// Each call parses the buffer window afresh; the label passed along names this method
			// in TakeResponse's traces.
			return TakeResponse(new InterfaceEthernetPrintResponse(dataBuffer, startIndex, dataLength), className + methodName);
			}

		#endregion
		}
	}
