/*
 * Places commands under the firewall NAT directory. DIRECTORY_NAT joins "/firewall" and "/nat", so
 * a subcommand "/print" becomes "/ip/firewall/nat/print" once IpCommand adds its prefix.
 */
using CommonLibrary;
using System;
using System.Diagnostics;
using RouterLibrary.Protocol.MikroTik;


namespace RouterLibrary.Protocol.MikroTik
	{
	class IpFirewallNatCommand : IpCommand
		{
		#region Constants

		private const String className = "NatCommand";

		private const String DIRECTORY_FIREWALL = "/firewall";

		/// <summary>
		/// This value is built at compile time from DIRECTORY_FIREWALL, so changing that constant
		/// also moves the NAT path.
		/// </summary>
		private const String DIRECTORY_NAT = DIRECTORY_FIREWALL + "/nat";

		#endregion

		#region Access Properties
		#endregion

		#region Constructors and Destructor

		public IpFirewallNatCommand (String command, bool terminated) : base (DIRECTORY_NAT + command, terminated)
			{
			const String methodName = "::NatCommand";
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
