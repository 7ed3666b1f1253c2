/*
 * Encodes and decodes the command with code 0x28, which lists IPv4 audio stream endpoints after a
 * network interface byte at 4. Each endpoint takes six bytes from byte 5 on: four address bytes,
 * then the port low byte first. When building from URL strings, getLength parses the list once to
 * size the frame, and the constructor parses it again to fill it, so both passes skip exactly the
 * same strings. The decoding constructor turns the six-byte records back into
 * NetworkDeviceEndPoint values.
 */
using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Protocol;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Net;

namespace MassNotificationLibrary.Protocol.Telvotec.Commands
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class SetAudioStreamEndpoints : MassNotificationCommand
    {
        #region ::CONSTANTS:

        private const string className = "SetAudioStreamEndpoints";

        public const byte COMMAND = 0x28;

        #endregion
        #region ::ATTRIBUTES:

        /// <summary>
        /// Holds only the endpoints that were actually encoded or decoded, in frame order. Strings
        /// that failed to parse are not in it.
        /// </summary>
        private List<NetworkDeviceEndPoint> audioStreamEndpoints;

        #endregion
        #region ::PROPERTIES:

        private const int indexOfNicIndex = 4;
        /// <summary>
        /// Record k starts at 5 + 6 * k.
        /// </summary>
        private const int indexOfAudioStreamEndpoints = 5;

        public Byte NicIndex
        {
            get { return Data[indexOfNicIndex]; }
            set { Data[indexOfNicIndex] = value; }
        }

        /// <summary>
        /// Returns a read-only view over the live list, so callers cannot add or remove endpoints.
        /// Every constructor here assigns the list, so it is not null after construction.
        /// </summary>
        public ReadOnlyCollection<NetworkDeviceEndPoint> AudioStreamEndpoints
        {
            get { return audioStreamEndpoints?.AsReadOnly(); }
        }
        #endregion
        #region ::CTORS:

        public SetAudioStreamEndpoints() : base(COMMAND)
        {
            string methodName = "::SetAudioStreamEndpoints";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventId.Command, className + methodName);

            NicIndex = (byte)0;

            audioStreamEndpoints = new List<NetworkDeviceEndPoint>();

            CreateMessageString();
        }

        /// <summary>
        /// getLength runs before the body so the base can size Data for the endpoints that parse. A
        /// URL rejected there is rejected here too, so the records written fill exactly the space
        /// allotted.
        /// </summary>
        public SetAudioStreamEndpoints(ReadOnlyCollection<string> urls, int nicIndex = 0) : base(COMMAND, getLength(urls))
        {
            string methodName = "::SetAudioStreamEndpoints";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventId.Command, className + methodName);

            NicIndex = (byte)nicIndex;

            audioStreamEndpoints = new List<NetworkDeviceEndPoint>();

            // Running offset past byte 5, advanced once per byte written.
            int index = 0;

            foreach (String url in urls)
            {
                try
                {
                    NetworkDeviceEndPoint ep;

                    // this will throw if invalid address
                    ep = NetworkDeviceEndPoint.Parse(url);

                    // convert the address to bytes
                    byte[] addressBytes = ep.Address.GetAddressBytes();

                    Data[indexOfAudioStreamEndpoints + index++] = addressBytes[0];
                    Data[indexOfAudioStreamEndpoints + index++] = addressBytes[1];
                    Data[indexOfAudioStreamEndpoints + index++] = addressBytes[2];
                    Data[indexOfAudioStreamEndpoints + index++] = addressBytes[3];

                    // The port goes low byte first: 5004 (0x138C) is written as 0x8C, then 0x13.
                    Data[indexOfAudioStreamEndpoints + index++] = (byte)ep.Port;
                    Data[indexOfAudioStreamEndpoints + index++] = (byte)(ep.Port >> 8);

                    // save the added endpoint to the list of endpoints
                    audioStreamEndpoints.Add(ep);
                }
                catch (Exception e)
                {
                    // A URL that fails to parse is logged and skipped, and the remaining URLs are
                    // still encoded.
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEventId.Error, className + methodName + ": " + e.Message);
                }
            }

            // Set only after every record is written, so it covers the full payload. Any later
            // change to Data would leave it stale.
            this.Checksum = MassNotificationConstants.CalculateChecksum(this.Data, 0, this.DataLength);
            UpdateDebugMessage();
        }

        public SetAudioStreamEndpoints(IDeviceMessage command)
            : base(command.Data, 0, command.DataLength)
        {
            string methodName = "::SetAudioStreamEndpoints";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventId.Command, className + methodName);

            if (Data[1] != COMMAND) throw new FormatException(className + methodName);

            audioStreamEndpoints = new List<NetworkDeviceEndPoint>();
            NicIndex = Data[indexOfNicIndex];

            int index = 0;
            // Reads records while the start offset is below DataLength - 2. With DataLength 18,
            // records start at 5 and 11, and the loop stops at offset 17, the last byte.
            while (indexOfAudioStreamEndpoints + index < DataLength - 2)
            {
                int start = index;
                try
                {
                    IPAddress ip = new IPAddress(new byte[] {
                      Data[indexOfAudioStreamEndpoints + index],
                      Data[indexOfAudioStreamEndpoints + index + 1],
                      Data[indexOfAudioStreamEndpoints + index + 2],
                      Data[indexOfAudioStreamEndpoints + index + 3]
                    });
                    index += 4;

                    int port = Data[indexOfAudioStreamEndpoints + index++];
                    // Rebuilds the port the reverse way from the encoder: 0x8C, then 0x13, gives
                    // 5004.
                    port |= Data[indexOfAudioStreamEndpoints + index++] << 8;

                    NetworkDeviceEndPoint ep = new NetworkDeviceEndPoint(ip, port);

                    audioStreamEndpoints.Add(ep);
                }
                catch (Exception e)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEventId.Error, className + methodName + ": " + e.Message);
                    // Jumping six bytes from the record start makes the loop advance even when the
                    // failure came partway through a record.
                    index = start + 6;
                }
            }

            this.Checksum = MassNotificationConstants.CalculateChecksum(this.Data, 0, this.DataLength);
            UpdateDebugMessage();
        }

        /// <summary>
        /// Counts the URLs that NetworkDeviceEndPoint.Parse accepts and returns count * 6 + 1. An
        /// empty or fully invalid list still yields 1.
        /// </summary>
        private static int getLength(ReadOnlyCollection<String> urls)
        {
            string methodName = "::getLength";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventId.Command, className + methodName);

            int length = 0;
            int count = 0;
            foreach (String url in urls)
            {
                try
                {
                    NetworkDeviceEndPoint ep;

                    // this will throw if invalid address
                    ep = NetworkDeviceEndPoint.Parse(url);

                    // A zero port is accepted and counted. This branch only writes a trace entry.
                    if (ep.Port == 0)
                    {
                        // pass in a zero port
                        Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventId.Command, className + methodName);
                    }

                    ++count;
                }
                catch (Exception e)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEventId.Error, className + methodName + ": " + e.Message);
                }
            }

            // calc the message length (6 bytes per endpoint) + null terminator, ok if 0
            length = count * 6 + 1;

            // Three valid URLs give 3 * 6 + 1 = 19. The constructor then fills bytes 5 through 22
            // with their records.
            return length;
        }
        #endregion
        #region ::METHODS:
        #endregion
        #region ::EVENTS:
        #endregion
    }
}
