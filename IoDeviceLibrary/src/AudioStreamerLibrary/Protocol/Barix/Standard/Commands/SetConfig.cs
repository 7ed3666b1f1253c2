/*
 * Declares a configuration command whose constructor passes only the L= prefix to the base class,
 * traces, and then throws NotImplementedException, so every attempt to create one ends in that
 * exception.
 */
using System;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Commands
{
    /// <summary>
    /// (Not implemented.)  Set configuration file by file.
    /// </summary>
    internal class SetConfig : BarixStandardCommand
    {
        private const string className = nameof(SetConfig);

        /// <summary>
        /// This is the same prefix that GetConfig uses.
        /// </summary>
        public const string COMMAND = @"L=";

        public SetConfig(string file)
            : base(COMMAND)
        {
            string location = "::" + nameof(SetConfig);
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)TelvotecConsole.Program.TraceEvents.GENERAL, className + location);

            throw new NotImplementedException("Not implemented by TELVOTEC");
        }
    }
}
