/*
 * Extends IResponse, so a W reply is both decoded as an inverter configuration and searched for a
 * firmware serial number in its Message text. The serial number is the text after the "F/W s/n:"
 * marker up to the "0A00\r" sequence, and it is left empty if either is missing.
 */
using System;
using System.Diagnostics;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace IoDeviceLibrary.Protocol.Meanwell
{
    class WResponse : IResponse
    {
        const string
        className = "WResponse";

        public string
        FirmwareSerialNumber
        {
            get;
            protected set;
        }

        public WResponse(
            IDeviceMessage response
            ) :
            base(response)
        {
            const string
            METHOD = "::WResponse";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose, Debugging.BASIC_LEVEL,
                className + METHOD
                );

            // Starts empty so each failure path below leaves an empty string, not null.
            FirmwareSerialNumber = string.Empty;

            if (string.IsNullOrEmpty(Message))
            {
                Debugging.TRACE_EVENT(
                    TraceEventType.Warning, Debugging.IMPORTANT_LEVEL,
                    className + METHOD + ": Message == null"
                    );
            }
            else
            {
                int
                startOfString = Message.IndexOf("F/W s/n:");
                if (startOfString < 0)
                {
                    Debugging.TRACE_EVENT(
                        TraceEventType.Warning, Debugging.IMPORTANT_LEVEL,
                        className + METHOD + ": can't find F/W s/n: " + Message
                        );
                }
                else
                {
                    // Skips the eight-character marker plus one more character; with the marker at
                    // 10 the serial starts at 19.
                    startOfString += 9;
                    // The end marker is matched as literal text with a backslash followed by r; if
                    // it is found at 25 the serial is Substring(19, 6).
                    int
                    endOfString = Message.IndexOf("0A00\\r", startOfString);
                    if (endOfString < 0)
                    {
                        Debugging.TRACE_EVENT(
                            TraceEventType.Warning, Debugging.IMPORTANT_LEVEL,
                            className + METHOD + ": can't find carriage return: " + Message
                            );
                    }
                    else
                        FirmwareSerialNumber = Message.Substring(startOfString, endOfString - startOfString);
                }
            }
        }
    }
}
