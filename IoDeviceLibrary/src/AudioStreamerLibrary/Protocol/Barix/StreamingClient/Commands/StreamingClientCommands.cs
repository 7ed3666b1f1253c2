/*
 * Streaming client commands that ask for a firmware-generated file and turn the reply into a typed
 * response. GetDynFile and StreamingClientFirmwareVolume override CreateResponse to call
 * CreateFileResponse with their file name. That method lets the base BarixCommand parse the bytes
 * first. Only for a complete message that is not in error and not still waiting does it replace
 * Response with the class matching the file name. A reply whose XML fails to load is traced as a
 * warning, and the command is marked as waiting again.
 */
using System;
using System.Xml;

using AudioStreamerLibrary.Protocol.Barix.StreamingClient.Responses;
using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix.StreamingClient.Commands
{
    /// <summary>
    /// Base of the streaming client firmware commands: one text line, answered by one line or
    /// one XML document.
    /// </summary>
    internal class BarixStreamingClientCommand : BarixCommand
    {
        private const string className = nameof(BarixStreamingClientCommand);

        public BarixStreamingClientCommand(string data)
            : base(data)
        {
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)TelvotecConsole.Program.TraceEvents.GENERAL, className + "::" + className);
        }

        /// <summary>
        /// Wraps a complete reply in the typed response of the file it answers; a reply that is
        /// not the expected document keeps the command waiting.
        /// </summary>
        protected int CreateFileResponse(byte[] dataBuffer, int startIndex, int dataLength, string fileName)
        {
            int messageLength = base.CreateResponse(dataBuffer, startIndex, dataLength);
            // The base length is returned unchanged when no message is complete, when the base
            // still waits, or on error, and Response stays as the base built it.
            if (messageLength <= 0 || WaitingForResponse || Error)
            {
                return messageLength;
            }
            try
            {
                // Matching is exact and case-sensitive. An unlisted name such as "Volume.ack" or
                // "repeat.ack" leaves the plain base response in place.
                switch (fileName)
                {
                    case "volume.ack":
                        Response = new VolumeResponse(Response);
                        break;
                    case "buffer.ack":
                        Response = new BufferResponse(Response);
                        break;
                    case "config.ack":
                        Response = new ConfigResponse(Response);
                        break;
                    case "deviceinfo.ack":
                        Response = new DeviceInfoResponse(Response);
                        break;
                    case "lradextensions.ack":
                        Response = new TelvotecExtensions(Response);
                        break;
                    case "discover.ack":
                        Response = new AudioStreamerLibrary.Protocol.Barix.Responses.Discover(Response);
                        break;
                }
            }
            catch (XmlException ex)
            {
                // Only XmlException is caught, so any other exception from a response constructor
                // leaves this method.
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, (int)TelvotecConsole.Program.TraceEvents.FAILURE, className + "::CreateFileResponse: " + fileName + ": " + ex.Message);
                // Setting WaitingForResponse after a failed load keeps the command open for
                // another reply, while the returned length is still the base's count.
                WaitingForResponse = true;
            }
            return messageLength;
        }
    }

    /// <summary>
    /// Reads a file the firmware generates, "L=volume.ack" for example.
    /// </summary>
    internal class GetDynFile : BarixStreamingClientCommand
    {
        public const string COMMAND = "L=";

        public string FileName { get; private set; }

        public GetDynFile(string fileName)
            : base(COMMAND + fileName)
        {
            // FileName is kept because CreateResponse passes it to CreateFileResponse. For example
            // GetDynFile("config.ack") sends "L=config.ack" and its reply becomes a
            // ConfigResponse.
            FileName = fileName;
            Message += " (" + nameof(GetDynFile) + ")";
        }

        public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
        {
            return CreateFileResponse(dataBuffer, startIndex, dataLength, FileName);
        }
    }

    /// <summary>
    /// Sets the volume, 0 to 20, and reads the volume file back: "v=12&amp;L=volume.ack".
    /// </summary>
    internal class StreamingClientFirmwareVolume : BarixStreamingClientCommand
    {
        public const string COMMAND = "v=";
        public const string FileName = "volume.ack";

        /// <summary>
        /// convert runs before the base constructor, so an out-of-range volume throws before any
        /// command exists. For example 12 gives "v=12&amp;L=volume.ack", while 21 or -1 throws.
        /// </summary>
        public StreamingClientFirmwareVolume(int volume)
            : base(COMMAND + convert(volume) + "&L=" + FileName)
        {
            Message += " (" + nameof(StreamingClientFirmwareVolume) + ")";
        }

        public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
        {
            return CreateFileResponse(dataBuffer, startIndex, dataLength, FileName);
        }

        private static string convert(int value)
        {
            if (value < 0 || value > 20)
            {
                throw new ArgumentOutOfRangeException("volume out of range: " + value.ToString());
            }
            return value.ToString();
        }
    }
}
