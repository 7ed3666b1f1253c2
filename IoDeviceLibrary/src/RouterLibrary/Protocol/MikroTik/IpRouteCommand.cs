/*
 * Adds the "/route" directory under IpCommand. A subclass's "/print" or "/set" therefore becomes
 * "/ip/route/print" or "/ip/route/set".
 */
using CommonLibrary;
using System;
using System.Diagnostics;
using RouterLibrary.Protocol.MikroTik;

namespace RouterLibrary.Protocol.MikroTik
	{
	class IpRouteCommand : IpCommand
		{
		#region Constants

		private const String className = "IpRouteCommand";

		private const String DIRECTORY_ROUTE = "/route";

		#endregion

		#region Access Properties
		#endregion

		#region Constructors and Destructor

		/// <summary>
		/// Forwards terminated unchanged. The print subclass passes true and the set subclass
		/// passes false.
		/// </summary>
		public IpRouteCommand (String command, bool terminated) : base (DIRECTORY_ROUTE + command, terminated)
			{
			const String methodName = "::IpRouteCommand";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TracingEvents.FUNCTION_ENTRY_EXIT, className + methodName);
			}

		#endregion

		#region Access Methods
		#endregion

		#region Public Methods
		#endregion

		#region Protected Virtual Methods
		#endregion

		#region Private Methods
		#endregion
		}
    }
