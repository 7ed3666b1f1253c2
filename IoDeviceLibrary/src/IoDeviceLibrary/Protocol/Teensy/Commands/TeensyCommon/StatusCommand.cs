/*
 * Serves as a common base for board status queries. It turns a board prefix into the CLI text
 * "<prefix> status", so "apb" gives "apb status", and leaves CommandName and ParseResponse for
 * each subclass to supply.
 */
namespace IoDeviceLibrary.Protocol.Teensy.Commands.TeensyCommon
{
    using CommonLibrary;
    using System.Diagnostics;

    internal abstract class StatusCommand : TeensyCommand
    {
        private const string className = nameof(StatusCommand);

        public StatusCommand(string boardPrefix) : base($"{boardPrefix} status")
        {
            const string mn = "::" + className;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + mn);
        }

        protected override abstract CommonLibrary.Protocol.IDeviceMessage ParseResponse(string responseMessage);

    }
}
