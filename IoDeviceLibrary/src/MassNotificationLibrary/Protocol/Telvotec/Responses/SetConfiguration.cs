/*
 * Reuses GetConfiguration's parsing and building unchanged, tagging the message with command 0x2c
 * instead. Each constructor hands that code to its GetConfiguration base.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

using CommonLibrary;
using MassNotificationLibrary.Protocol;

namespace MassNotificationLibrary.Protocol.Telvotec.Responses
{
    [ComVisible(false)]
    public class SetConfiguration : GetConfiguration
    {
        private const string className = "SetConfiguration";

        public const byte COMMAND = 0x2c;

        /// <summary>
        /// Wraps a received response as a configuration message under this command.
        /// </summary>
        public SetConfiguration(MassNotificationResponse response) : base(response, COMMAND)
        {
            const string methodName = "::SetConfiguration";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, LogLevels.logMethodName, className + methodName);
        }

        /// <summary>
        /// Builds an outgoing message from a ConfigurationType through the GetConfiguration base.
        /// </summary>
        public SetConfiguration(ConfigurationType configurationType) : base(configurationType, COMMAND)
        {
            const string methodName = "::SetConfiguration";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, LogLevels.logMethodName, className + methodName);
        }
    }
}
