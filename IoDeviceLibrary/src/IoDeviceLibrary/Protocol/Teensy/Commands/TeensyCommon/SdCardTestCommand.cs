/*
 * Sends the JSON command named "sdcard" with params ["test"]. The enable and disable commands wrap
 * their replies as a NullResponse, but this reply is parsed into an SdCardTestResponse.
 * CreateResponse then checks it for a valid CRC before keeping it as Response.
 */
namespace IoDeviceLibrary.Protocol.Teensy.Commands.TeensyCommon
{
    using CommonLibrary;
    using IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon;
    using System.Collections.Generic;
    using System.Diagnostics;

    internal class SdCardTestCommand : TeensyCommand
    {
        private const string className = nameof(SdCardTestCommand);

        public SdCardTestCommand() : base()
        {
            const string mn = "::" + className;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + mn);
        }


        protected override string CommandName
        {
            get { return "sdcard"; }
        }


        protected override List<string> CommandParams
        {
            get
            {
                return new List<string> { "test"};
            }
        }


        protected override CommonLibrary.Protocol.IDeviceMessage ParseResponse(string responseMessage)
        {


            return new SdCardTestResponse(responseMessage);

        }

    }
}
