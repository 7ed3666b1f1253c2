/*
 * Sends the JSON command named "monitor" with params ["show"], and hands "apb monitor show" to the
 * base as the command's CLI text. The reply text is parsed into an ApbMonitorShowResponse, which
 * CreateResponse then checks for a valid CRC.
 */
namespace IoDeviceLibrary.Protocol.Teensy.Commands.Apb
{
    using CommonLibrary;
    using IoDeviceLibrary.Protocol.Teensy.Commands.TeensyCommon;
    using IoDeviceLibrary.Protocol.Teensy.Responses.Apb;
    using System.Collections.Generic;
    using System.Diagnostics;

    internal class ApbMonitorShowCommand : TeensyCommand
    {
        private const string className = nameof(ApbMonitorShowCommand);
        /// <summary>
        /// Passing text to the base constructor also makes the base read the message protocol
        /// setting.
        /// </summary>
        public ApbMonitorShowCommand() : base("apb monitor show")
        {
            const string mn = "::" + className;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + mn);
        }

        protected override string CommandName
        {
            get { return "monitor"; }
        }

        protected override List<string> CommandParams
        {
            get
            {
                return new List<string>() { "show" };
            }
        }

        protected override CommonLibrary.Protocol.IDeviceMessage ParseResponse(string responseMessage)
        {
            const string mn = "::ParseResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + mn);

            return new ApbMonitorShowResponse(responseMessage);
        }

    }
}
