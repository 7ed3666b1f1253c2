/*
 * Sends the JSON command named "usb" with params ["reset"]. The reply is parsed into a
 * UsbCheckResponse from the Status responses namespace. CreateResponse then checks its CRC and
 * turns any parse failure or bad CRC into an ErrorResponse.
 */
namespace IoDeviceLibrary.Protocol.Teensy.Commands.TeensyCommon
{
    using CommonLibrary;
    using System.Collections.Generic;
    using IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon;
    using IoDeviceLibrary.Protocol.Teensy.Responses.Status;
    using System.Diagnostics;

    internal class UsbResetCommand : TeensyCommand
    {
        private const string className = nameof(UsbResetCommand);

        public UsbResetCommand() : base()
        {
            const string mn = "::" + className;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + mn);
        }


        protected override string CommandName
        {
            get { return "usb"; }
        }


        protected override List<string> CommandParams
        {
            get
            {
                return new List<string> { "reset"};
            }
        }

        protected override CommonLibrary.Protocol.IDeviceMessage ParseResponse(string responseMessage)
        {
            return new UsbCheckResponse(responseMessage);
        }

    }
}
