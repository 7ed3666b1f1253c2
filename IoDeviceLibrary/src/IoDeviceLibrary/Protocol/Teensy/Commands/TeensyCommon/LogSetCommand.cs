/*
 * Sends the JSON command named "log" with params ["set", level], where the level goes out as the
 * enum's integer value rather than its name. The reply is wrapped as a NullResponse.
 */
namespace IoDeviceLibrary.Protocol.Teensy.Commands.TeensyCommon
{
    using CommonLibrary;
    using System.Collections.Generic;
    using IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon;
    using System.Diagnostics;

    internal class LogSetCommand : TeensyCommand
    {
        private const string className = nameof(LogSetCommand);

        public TeensyLogLevelParameterType LogLevel { get; private set; }

        public LogSetCommand(TeensyLogLevelParameterType logLevel) : base()
        {
            const string mn = "::" + className;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + mn);

            LogLevel = logLevel;

        }


        protected override string CommandName
        {
            get { return "log"; }
        }


        protected override List<string> CommandParams
        {
            get
            {
                // For example, a level whose underlying value is 3 is sent as the string "3". A
                // value outside the enum's defined members is sent unchanged.
                return new List<string> { "set", ((int)LogLevel).ToString() };

            }
        }


        protected override CommonLibrary.Protocol.IDeviceMessage ParseResponse(string responseMessage)
        {
            return new NullResponse(responseMessage);

        }

    }

}
