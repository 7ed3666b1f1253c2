/*
 * Root of the IP command tree. It adds "/ip" in front of whatever path its subclasses pass up,
 * then forwards the result to MikroTikCommand.
 */
using CommonLibrary;
using System;
using System.Diagnostics;
using RouterLibrary.Protocol.MikroTik;

namespace RouterLibrary.Protocol.MikroTik
	{
	class IpCommand : MikroTikCommand
		{
		#region Constants

		private const String className = "IpCommand";

		/// <summary>
		/// This constant is protected so subclasses can see it, but the subclasses shown here rely
		/// on the constructor to add it.
		/// </summary>
		protected const String DIRECTORY_IP = "/ip";

		#endregion

		#region Access Properties
		#endregion

		#region Constructors and Destructor

		public IpCommand (String command, bool terminated) : base (DIRECTORY_IP + command, terminated)
			{
			const String methodName = "::IpCommand";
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
