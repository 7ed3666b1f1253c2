/*
 * Builds the DHCP client enable command. Its "/enable" word becomes "/ip/dhcp-client/enable"
 * through the two base constructors.
 */
using CommonLibrary;
using System;
using System.Diagnostics;
using RouterLibrary.Protocol.MikroTik;


namespace RouterLibrary.Protocol.MikroTik
	{
	class IpDhcpClientEnableCommand : IpDhcpClientCommand
		{
		#region Constants

		private const String className = "IpDhcpClientEnableCommand";

		private const String COMMAND_ENABLE = "/enable";

		#endregion

		#region Access Properties
		#endregion

		#region Constructors and Destructor

		/// <summary>
		/// terminated is false, matching IpDhcpClientDisableCommand. Replies are handled by the
		/// inherited CreateResponse.
		/// </summary>
		public IpDhcpClientEnableCommand () : base (COMMAND_ENABLE, false)
			{
			const String methodName = "::IpDhcpClientEnableCommand";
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
