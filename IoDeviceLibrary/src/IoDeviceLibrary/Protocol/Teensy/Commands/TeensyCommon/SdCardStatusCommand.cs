/*
 * Queries the SD card status. The TeensyCommand base sends the name "sdcard" with the single
 * parameter "status". Once a complete JSON reply arrives, the base passes its text to
 * ParseResponse, which wraps it in an SdCardStatusResponse. The command takes no data and has no
 * state of its own.
 */
namespace IoDeviceLibrary.Protocol.Teensy.Commands.TeensyCommon
{
    using CommonLibrary;
    using IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon;
    using IoDeviceLibrary.Protocol.Teensy.Responses.Status;
    using System.Collections.Generic;
    using System.Diagnostics;

    internal class SdCardStatusCommand : TeensyCommand
    {
        private const string className = nameof(SdCardStatusCommand);

        public SdCardStatusCommand() : base()
        {
            const string mn = "::" + className;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + mn);
        }


        /// <summary>
        /// Becomes the "name" field, so the payload on the wire is
        /// {"name":"sdcard","params":["status"]} inside the timestamp, uuid and crc wrapper.
        /// </summary>
        protected override string CommandName
        {
            get { return "sdcard"; }
        }


        protected override List<string> CommandParams
        {
            get
            {
                // Same "sdcard" name as the other SD commands; the "status" parameter selects this
                // one.
                return new List<string> { "status" };
            }
        }


        /// <summary>
        /// Its result is cast to TeensyResponse and CRC-checked by the base.
        /// </summary>
        protected override CommonLibrary.Protocol.IDeviceMessage ParseResponse(string responseMessage)
        {
            // The reply is parsed as an SdCardStatusResponse.
            return new SdCardStatusResponse(responseMessage);
        }

    }
}
