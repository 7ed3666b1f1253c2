/*
 * Asks the board for a USB check. The TeensyCommand base sends the name "usb" with the parameter
 * "check". It then waits until the reply parses as JSON, and hands that text to ParseResponse,
 * which wraps it in a UsbCheckResponse. The class holds no state beyond what the base keeps.
 */
namespace IoDeviceLibrary.Protocol.Teensy.Commands.TeensyCommon
{
    using CommonLibrary;
    using IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon;
    using IoDeviceLibrary.Protocol.Teensy.Responses.Status;
    using System.Collections.Generic;
    using System.Diagnostics;

    internal class UsbCheckCommand : TeensyCommand
    {
        private const string className = nameof(UsbCheckCommand);

        public UsbCheckCommand() : base()
        {
            const string mn = "::" + className;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + mn);
        }


        /// <summary>
        /// Becomes the payload {"name":"usb","params":["check"]}. Other usb commands differ only in
        /// their parameter.
        /// </summary>
        protected override string CommandName
        {
            get { return "usb"; }
        }


        protected override List<string> CommandParams
        {
            get
            {
                // The "check" parameter selects this variant of the "usb" command.
                return new List<string> { "check"};
            }
        }

        /// <summary>
        /// Called by the base after a complete reply arrives.
        /// </summary>
        protected override CommonLibrary.Protocol.IDeviceMessage ParseResponse(string responseMessage)
        {
            // The reply is parsed as a UsbCheckResponse.
            return new UsbCheckResponse(responseMessage);
        }

    }
}
