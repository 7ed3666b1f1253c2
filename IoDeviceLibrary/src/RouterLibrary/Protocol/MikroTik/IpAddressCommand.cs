/*
 * Inserts the "/address" directory between IpCommand's "/ip" prefix and a subcommand, so all the
 * IP address commands share one path root.
 */
using CommonLibrary;
using System;
using System.Diagnostics;
using RouterLibrary.Protocol.MikroTik;


namespace RouterLibrary.Protocol.MikroTik
	{
	class IpAddressCommand : IpCommand
		{
		#region Constants

		private const String className = "IpAddressCommand";

		private const String DIRECTORY_IP_ADDRESS = "/address";

		#endregion

		#region Access Properties
		#endregion

		#region Constructors and Destructor

		/// <summary>
		/// The prefix is joined before the base call is made. For example, "/print" becomes
		/// "/address/print" here and then "/ip/address/print" after IpCommand. The terminated flag
		/// is passed on unchanged.
		/// </summary>
		public IpAddressCommand (String command, bool terminated) : base (DIRECTORY_IP_ADDRESS + command, terminated)
			{
			const String methodName = "::IpAddressCommand";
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
