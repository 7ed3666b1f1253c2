/*
 * Adds the "/dhcp-client" directory under IpCommand, so a subcommand such as "/print" ends up as
 * "/ip/dhcp-client/print".
 */
using CommonLibrary;
using System;
using System.Diagnostics;

namespace RouterLibrary.Protocol.MikroTik
	{
	class IpDhcpClientCommand : IpCommand
		{
		#region Constants

		private const String className = "IpDhcpClientCommand";

		private const String DIRECTORY_DHCP_CLIENT = "/dhcp-client";

		#endregion

		#region Access Properties
		#endregion

		#region Constructors and Destructor

		/// <summary>
		/// Only joins the path and forwards it. The terminated flag and response parsing are set by
		/// the concrete subclasses and by MikroTikCommand.
		/// </summary>
		public IpDhcpClientCommand (String command, bool terminated) : base (DIRECTORY_DHCP_CLIENT + command, terminated)
			{
			const String methodName = "::IpDhcpClientCommand";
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
