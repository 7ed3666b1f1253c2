/*
 * Reuses VersionCommand's JSON command, named "version" with no params, and changes only the
 * parser so that replies become ApbVersionResponse.
 */
namespace IoDeviceLibrary.Protocol.Teensy.Commands.Apb
{
    using CommonLibrary;
    using IoDeviceLibrary.Protocol.Teensy.Commands.TeensyCommon;
    using IoDeviceLibrary.Protocol.Teensy.Responses.Apb;
    using System.Diagnostics;

    internal class ApbVersionCommand : VersionCommand
    {
        private const string className = nameof(ApbVersionCommand);

        /// <summary>
        /// The parameterless chain reaches TeensyCommand() without storing any CLI text or reading
        /// the message protocol setting.
        /// </summary>
        public ApbVersionCommand() : base()
        {
            const string mn = "::" + className;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + mn);
        }


        protected override CommonLibrary.Protocol.IDeviceMessage ParseResponse(string responseMessage)
        {
            const string mn = "::" + "ParseResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + mn);

            // CreateResponse sets Response again afterwards and may replace this object with an
            // ErrorResponse if the CRC check fails.
            Response = new ApbVersionResponse(responseMessage);

            return Response;
        }
    }
}
