/*
 * Sends the JSON command named "log" with params ["get"] and parses the reply into a
 * LogGetResponse. LogSetCommand uses the same "log" name and differs only in its params. The
 * parameterless base constructor stores no CLI text.
 */
namespace IoDeviceLibrary.Protocol.Teensy.Commands.TeensyCommon
{
    using CommonLibrary;
    using System.Collections.Generic;
    using System.Diagnostics;
    using IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon;

    internal class LogGetCommand : TeensyCommand
    {
        private const string className = nameof(LogGetCommand);

        public LogGetCommand() : base()
        {
            const string mn = "::" + className;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + mn);
        }

        protected override string CommandName
        {
            get { return "log"; }
        }

        protected override List<string> CommandParams
        {
            get
            {
                return new List<string> { "get" };

            }
        }

        protected override CommonLibrary.Protocol.IDeviceMessage ParseResponse(string responseMessage)
        {
            return new LogGetResponse(responseMessage);
        }

    }
}
