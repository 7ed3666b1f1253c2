/*
 * Adds the "/gps" directory under SystemCommand. A subclass's "/print" or "/monitor" therefore
 * becomes "/gps/print" or "/gps/monitor" before SystemCommand adds its own path.
 */
using CommonLibrary;
using System;
using System.Diagnostics;

namespace RouterLibrary.Protocol.MikroTik
    {
	class SystemGpsCommand : SystemCommand
		{
		#region Constants

		private const String className = "SystemGpsCommand";

		private const String DIRECTORY_GPS = "/gps";

		#endregion

		#region Access Properties
		#endregion

		#region Constructors and Destructor

		/// <summary>
		/// Only joins the path and forwards it. Each subclass chooses its own terminated flag.
		/// </summary>
		public SystemGpsCommand (String command, bool terminated) : base (DIRECTORY_GPS + command, terminated)
			{
			const String methodName = "::SystemGpsCommand";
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
