/*
 * Sends the JSON command named "isinit" with an empty params array and parses the reply into an
 * IsInitResponse. It uses the parameterless base constructor, so no CLI text is stored and the
 * message protocol setting is not read.
 */
namespace IoDeviceLibrary.Protocol.Teensy.Commands.TeensyCommon
{
    using CommonLibrary;
    using IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon;
    using System.Diagnostics;

    internal class IsInitCommand : TeensyCommand
    {
        private const string className = nameof(IsInitCommand);

        public IsInitCommand() : base()
        {
            const string mn = "::" + className;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + mn);
        }


        protected override string CommandName
        {
            get { return "isinit"; }
        }

        protected override CommonLibrary.Protocol.IDeviceMessage ParseResponse(string responseMessage)
        {
            return new IsInitResponse(responseMessage);
        }

    }
}
