/*
 * Builds the DHCP client disable command. IpDhcpClientDisableCommand's "/disable" is expanded by
 * IpDhcpClientCommand and IpCommand into "/ip/dhcp-client/disable".
 */
using CommonLibrary;
using System;
using System.Diagnostics;


namespace RouterLibrary.Protocol.MikroTik
	{
	class IpDhcpClientDisableCommand : IpDhcpClientCommand
		{
		#region Constants

		private const String className = "IpDhcpClientDisableCommand";

		#endregion

		#region Access Properties
		#endregion

		#region Constructors and Destructor

		/// <summary>
		/// terminated is false, the same as the enable command. No arguments or response override
		/// are added here.
		/// </summary>
		public IpDhcpClientDisableCommand () : base ("/disable", false)
			{
			const String methodName = "::IpDhcpClientDisableCommand";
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
