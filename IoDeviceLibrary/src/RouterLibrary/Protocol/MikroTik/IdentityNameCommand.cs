/*
 * Builds the word that carries the new router name in an identity rename sentence, reusing
 * ArgumentNameCommand to build that word.
 */
using CommonLibrary;
using System;
using System.Diagnostics;

namespace RouterLibrary.Protocol.MikroTik
	{
	/// <summary>
	/// Name argument that ends "/system/identity/set".
	/// </summary>
	class IdentityNameCommand : ArgumentNameCommand
		{
		#region Constants

		private const String className = "IdentityNameCommand";

		#endregion

		#region Access Properties
		#endregion

		#region Constructors and Destructor

		/// <summary>
		/// True is the flag the other commands here pass for a word that ends its sentence. No
		/// CreateResponse override, so replies go to the base classes.
		/// </summary>
		public IdentityNameCommand (String name) : base (name, true)
			{
			const String methodName = "::IdentityNameCommand";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TracingEvents.FUNCTION_ENTRY_EXIT, className + methodName);
			}

		#endregion
		}
	}
