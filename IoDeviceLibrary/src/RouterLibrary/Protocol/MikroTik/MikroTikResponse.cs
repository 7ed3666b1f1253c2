/*
 * Decodes a reply received from a MikroTik router into its words, using the API's variable-length
 * length prefixes. The byte constructor walks the buffer one word at a time. For each word it
 * skips padding bytes, reads a 1- to 4-byte length prefix, copies the prefix and the word into
 * Data, collects the word's printable characters, and sets Success or Error from status words. If
 * the prefix or the word runs past the buffer, DataLength is set to 0 and parsing stops. A copy
 * constructor lets a response be rewrapped from another one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace RouterLibrary.Protocol.MikroTik
{
    internal class MikroTikResponse : DeviceMessage
    {
        private const string className = "MikroTikResponse";

        private const string COMMAND_ARGUMENT_VALUE = "=value=";
        private const string COMMAND_ARGUMENT_ADDRESS = "=address=";
        private const string COMMAND_ARGUMENT_NETMASK = "=netmask=";
        private const string COMMAND_ARGUMENT_INTERFACE = "=interface=";
        private const string COMMAND_ARGUMENT_ID = "=.id=";
        private const string COMMAND_ARGUMENT_DYNAMIC = "=dynamic=";
        private const string COMMAND_ARGUMENT_NETWORK = "=network=";
        private const string COMMAND_ARGUMENT_DISABLED = "=disabled=";
        private const string COMMAND_ARGUMENT_STATUS = "=status=";
        private const string COMMAND_ARGUMENT_POWER_ON_SCRIPT = "power_on";
        private const string COMMAND_ARGUMENT_POWER_OFF_SCRIPT = "power_off";
        private const string COMMAND_ARGUMENT_GLOBAL_STATE_POWER_ON_VALUE = "is_on";
        private const string COMMAND_ARGUMENT_GLOBAL_STATE_POWER_OFF_VALUE ="is_off";
        private const string ACTUAL_INTERFACE_VALUE = "ether1";

        /// <summary>
        /// The status switch in the constructor compares against string literals with the same text
        /// as these constants.
        /// </summary>
        protected const string RESPONSE_START = "!re";
        protected const string RESPONSE_DONE = "!done";
        private const string RESPONSE_FATAL = "!fatal";
        private const string RESPONSE_TRAP = "!trap";

        /// <summary>
        /// Holds the prefix size (1 to 4) of the word being decoded, so the copy loops know where
        /// the payload starts in Data.
        /// </summary>
        private int lengthOfDataLength;

        /// <summary>
        /// Holds one entry per decoded word, in arrival order, with bytes below 0x20 removed.
        /// </summary>
        public List<string> ResponseStrings { get; private set; }

        /// <summary>
        /// Success and Error are set independently, so a reply containing both "!done" and "!trap"
        /// has both flags true.
        /// </summary>
        public bool Success { get; protected set; }

        public bool Error { get; protected set; }

        /// <summary>
        /// Default constructor.
        /// </summary>
        private MikroTikResponse() : base()
        {
        }

        /// <summary>
        /// Parses dataLength bytes from dataBuffer starting at startIndex; the caller must make
        /// sure that range lies inside the array.
        /// </summary>
        public MikroTikResponse(byte[] dataBuffer, int startIndex, int dataLength)
        {
            const string methodName = nameof(MikroTikResponse);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_LOW, className + "::" + methodName + "(byte[], int, int)");

            Success = false;
            Error = false;
            ResponseStrings = new List<string>();

            // With one byte or none, nothing is parsed: DataLength is 0, Data stays null and
            // ResponseStrings is empty.
            if (dataLength <= 1)
            {
                DataLength = 0;
                return;
            }

            DataLength = dataLength;
            Data = new byte[DataLength];

            // available counts the bytes consumed so far, relative to startIndex, including
            // skipped bytes, prefixes and payloads.
            int available = 0;
            int endIndex = dataLength + startIndex;
            int index = startIndex;
            // Parsing continues while at least two bytes remain unconsumed; a single trailing byte
            // is never read.
            while (available < dataLength - 1)
            {
                string responseString = string.Empty;
                // Zero bytes and 0xDC bytes are skipped and counted as consumed before the length
                // prefix is read.
                while (dataBuffer[index] == 0 || dataBuffer[index] == 0xDC)
                {
                    index++;
                    available++;

                    if (index >= endIndex)
                    // This should never happen but it won't 
                    // hurt to handle it just in case.
                    {
                        // Running out of data here returns without clearing DataLength, so the
                        // words already collected are kept.
                        return;
                    }
                }

                // The first byte selects the prefix size: below 0x80 gives 1 byte, below 0xC0
                // gives 2, below 0xE0 gives 3, and anything else gives 4.
                int prefixLength = dataBuffer[index] < 0x80 ? 1 : dataBuffer[index] < 0xC0 ? 2 : dataBuffer[index] < 0xE0 ? 3 : 4;
                // This check makes sure the whole prefix lies before endIndex before any of its
                // bytes are read.
                if (index + prefixLength > endIndex)
                    // The length prefix recieved was not complete.
                {
                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.DEBUG_LOWEST, className + "::" + methodName +
                                          ": Partial response received.");
                    DataLength = 0;
                    return;
                }

                int messageLength;
                // 0x00 - 0x7F
                if (dataBuffer[index] < 0x80)
                {
                    lengthOfDataLength = 1;
                    messageLength = dataBuffer[index];
                }
                // 0x80 - 0xBF
                else if (dataBuffer[index] < 0xC0)
                {
                    lengthOfDataLength = 2;
                    // Example: prefix 0x80 0x85 gives little-endian bytes {0x85,0x80,0,0}, which
                    // is 0x8085; XOR with 0x8000 clears the marker bits and leaves a length of
                    // 133.
                    int j = BitConverter.ToInt32(new byte[4] { dataBuffer[index + 1], dataBuffer[index], 0, 0 }, 0);
                    messageLength = j ^ 0x8000;
                }
                // 0xC0 - 0xDF
                else if (dataBuffer[index] < 0xE0)
                {
                    lengthOfDataLength = 3;
                    // Example: prefix 0xC0 0x40 0x00 gives 0xC04000; XOR with 0xC00000 leaves a
                    // length of 16384.
                    int k = BitConverter.ToInt32(new byte[4] { dataBuffer[index + 2], dataBuffer[index + 1], dataBuffer[index], 0 }, 0);
                    messageLength = k ^ 0xC00000;
                }
                // 0xE0 - 0xEF
                else if (dataBuffer[index] < 0xF0)
                {
                    lengthOfDataLength = 4;
                    // The four bytes are reversed into a little-endian int, and XOR removes the
                    // 0xE0 marker from the top byte.
                    int l = BitConverter.ToInt32(new byte[4] { dataBuffer[index + 3], dataBuffer[index + 2], dataBuffer[index + 1], dataBuffer[index] }, 0);
                    messageLength = (int)(l ^ 0xE0000000);
                }
                // 0xF0
                else if (dataBuffer[index] == 0xF0)
                {
                    lengthOfDataLength = 4;
                    // The four bytes starting at the 0xF0 byte are read as they stand, so the top
                    // byte of the int is 0xF0.
                    messageLength = BitConverter.ToInt32(new byte[4] { dataBuffer[index + 3], dataBuffer[index + 2], dataBuffer[index + 1], dataBuffer[index] }, 0);
                }
                else
                {
                    // Bytes 0xF1 to 0xFF are rejected with an exception that escapes the
                    // constructor.
                    throw new ArgumentOutOfRangeException("Unknown receive message length.");
                }

                // A negative decoded length stops parsing and marks the response unusable with
                // DataLength 0.
                if (messageLength < 0)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::" + methodName +
                                          ": message length is negative.");
                    DataLength = 0;
                    return;
                }

                // dataLength - available still includes the prefix bytes, because they have not
                // yet been added to available.
                if (messageLength > dataLength - available)
                    // The message recieved was not complete.
                {
                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.DEBUG_LOWEST, className + "::" + methodName +
                                          ": Partial response received.");
                    DataLength = 0;
                    return;
                }
                else
                // The message recieved was complete.
                {
                    int i = 0;
                    while (i < lengthOfDataLength)
                    {
                        // Copying starts at offset 0 of Data for every word, so each word's prefix
                        // and payload are written over the start of the array.
                        Data[i++] = dataBuffer[index++];
                    }

                    int newEndIndex = index + messageLength;
                    // After the prefix is skipped, this check makes sure the payload itself ends
                    // inside the buffer.
                    if (newEndIndex > endIndex)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + "::" + methodName +
                                              ": message length greater than data length.");
                        DataLength = 0;
                        return;
                    }

                    // Every payload byte is copied into Data, but Message and the word's string
                    // receive only bytes of 0x20 and above; Message gathers the text of all words
                    // with no separator between them.
                    while (i < messageLength + lengthOfDataLength && index < newEndIndex)
                    {
                        Data[i] = dataBuffer[index];

                        if (dataBuffer[index] >= 0x20)
                        {
                            Message += ((char)dataBuffer[index]);
                            responseString += ((char)dataBuffer[index]);
                        }

                        index++;
                        i++;
                    }

                    // Use "i" here because it is the data buffer length
                    // processed.
                    available += i;
                    // Example: "!done" with prefix 0x05 gives i = 6, so available grows by 6 and
                    // "!done" is added to the list.
                    ResponseStrings.Add(responseString);
                    // Only exact status words change the flags; data words such as "!re" or
                    // "=address=..." leave them unchanged.
                    switch (responseString)
                    {
                        case "!done":
                            {
                                Success = true;
                                break;
                            }
                        case "!fatal":
                            {
                                Error = true;
                                break;
                            }
                        case "!trap":
                            {
                                Error = true;
                                break;
                            }
                    }
                }
            }
        }

        public MikroTikResponse(MikroTikResponse response)
        {
            // The copy shares the same ResponseStrings list and Data array as the source, so
            // changes through either object are visible in both.
            const string methodName = nameof(MikroTikResponse) + "(MikroTikResponse)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_LOW, className + "::" + methodName);

            ResponseStrings = response.ResponseStrings;
            Message = response.Message;
            DataLength = response.DataLength;
            Data = response.Data;
            Success = response.Success;
            Error = response.Error;
        }

        private void decodeResponseLength(byte[] data, int startIndex)
        {
            const string methodName = "decodeResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_LOW, className + "::" + methodName);

            int index = startIndex;
            while (data[index] == 0xDC)
            {
                index++;
            }

            long messageLength;
            // 0x00 - 0x7F
            if (data[index] < 0x80)
            {
                messageLength = data[index];
                index++;
            }
            // 0x80 - 0xBF
            else if (data[index] < 0xC0)
            {
                int j = BitConverter.ToInt32(new byte[4] { data[index + 1], data[index], 0, 0 }, 0);
                messageLength = j ^ 0x8000;
                index += 2;
            }
            // 0xC0 - 0xDF
            else if (data[index] < 0xE0)
            {
                int k = BitConverter.ToInt32(new byte[4] { data[index + 2], data[index + 1], data[index], 0 }, 0);
                messageLength = k ^ 0xC00000;
                index += 3;
            }
            // 0xE0 - 0xEF
            else if (data[index] < 0xF0)
            {
                int l = BitConverter.ToInt32(new byte[4] { data[index + 3], data[index + 2], data[index + 1], data[index] }, 0);
                messageLength = (long)(l ^ 0xE0000000);
                index += 4;
            }
            // 0xF0
            else if (data[index] == 0xF0)
            {
                messageLength = BitConverter.ToInt32(new byte[4] { data[index + 3], data[index + 2], data[index + 1], data[index] }, 0);
                index += 4;
            }
            else
            {
                throw new ArgumentOutOfRangeException("Unknown receive message length.");
            }
        }
    }
}
