/*
 * Requests APB board status. StatusCommand turns the "apb" prefix into the CLI text "apb status".
 * The JSON command has name "status" and an empty params array, because CommandParams is not
 * overridden. Replies are parsed into ApbStatusResponse.
 */
namespace IoDeviceLibrary.Protocol.Teensy.Commands.Apb
{
    using CommonLibrary;
    using IoDeviceLibrary.Protocol.Teensy.Commands.TeensyCommon;
    using IoDeviceLibrary.Protocol.Teensy.Responses.Apb;
    using System.Diagnostics;

    internal class ApbStatusCommand : StatusCommand
    {
        private const string className = nameof(ApbStatusCommand);

        public ApbStatusCommand() : base("apb")
        {
            const string mn = "::" + className;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + mn);
        }


        /// <summary>
        /// StatusCommand leaves CommandName abstract, so each board-specific subclass must supply
        /// it.
        /// </summary>
        protected override string CommandName
        {
            get { return "status"; }
        }


        protected override CommonLibrary.Protocol.IDeviceMessage ParseResponse(string responseMessage)
        {
            const string mn = "::" + "getCommandString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + mn);

            return new ApbStatusResponse(responseMessage);
        }
    }
}
