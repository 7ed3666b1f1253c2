/*
 * Sends the JSON command named "version" with no params, and stores the parsed VersionResponse in
 * Response as well as returning it. Subclasses such as ApbVersionCommand override ParseResponse to
 * use a board-specific response type.
 */
namespace IoDeviceLibrary.Protocol.Teensy.Commands.TeensyCommon
{
    using CommonLibrary;
    using IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon;
    using System.Diagnostics;

    internal class VersionCommand : TeensyCommand
    {
        private const string className = nameof(VersionCommand);

        /// <summary>
        /// With a board prefix, the base stores CLI text such as "apb version" and reads the
        /// message protocol setting. The parameterless constructor below does neither.
        /// </summary>
        public VersionCommand(string boardPrefix) : base($"{boardPrefix} version")
        {
            const string mn = "::" + className;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + mn);
        }

        public VersionCommand() : base()
        {
            const string mn = "::" + className;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + mn);
        }

        protected override string CommandName
        {
            get { return "version"; }
        }

        protected override CommonLibrary.Protocol.IDeviceMessage ParseResponse(string responseMessage)
        {
            const string mn = "::ParseResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + mn);

            Response = new VersionResponse(responseMessage);

            return Response;
        }
    }
}
