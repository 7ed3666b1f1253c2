/*
 * Builds the firewall NAT disable command. Once IpFirewallNatCommand and IpCommand add their
 * prefixes, it sends "/ip/firewall/nat/disable".
 */
using CommonLibrary;
using System;
using System.Diagnostics;

namespace RouterLibrary.Protocol.MikroTik
	{
	class IpFirewallNatDisableCommand : IpFirewallNatCommand
		{
		#region Constants

		private const String className = "IpFirewallNatDisableCommand";

		#endregion

		#region Access Properties
		#endregion

		#region Constructors and Destructor

		/// <summary>
		/// terminated is false, and no CreateResponse override is added, so replies use the
		/// inherited handling.
		/// </summary>
		public IpFirewallNatDisableCommand () : base ("/disable", false)
			{
			const String methodName = "::IpFirewallNatDisableCommand";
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
