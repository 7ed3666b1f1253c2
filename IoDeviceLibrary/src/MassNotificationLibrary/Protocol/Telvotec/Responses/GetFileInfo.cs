using System;
using NAudio.Telvotec.AudioIo;
using NAudio.Telvotec.Devices;
using CommonLibrary;
using System.Runtime.InteropServices;
using MassNotificationLibrary.Protocol.Telvotec.Responses;

namespace MassNotificationLibrary.Protocol.Telvotec.Responses
{
    /// <summary>
    /// Normal response to GetFileInfo.
    /// The TELVOTEC should respond to this request with a GetFileInfo response
    /// which echos the GetFileInfo request.
    /// </summary>
    [ComVisible(false)]
    public class GetFileInfo : MassNotificationResponse
    {
        private const string className = "GetFileInfo";

        private const byte COMMAND = 0x40;

        /// <summary>
        /// Gets the audio file information provided by the TELVOTEC.
        /// </summary>
        public AudioFileInfoType AudioFileInfo { get; private set; }

        /// <summary>
        /// Constructs a GetFileInfo response object based on the MassNotificationResponse.
        /// </summary>
        /// <param name="response"></param>
        public GetFileInfo(MassNotificationResponse response)
            : base(response, COMMAND)
        {
            string traceText_FUNC = className + "::GetFileInfo";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, traceText_FUNC);

            AudioFileInfo = new AudioFileInfoType();

            string key = string.Empty;
            // The payload starts at index 4, after the four header bytes; the last byte is the
            // checksum and is never read as text.
            int j = 4;
            char ch;
            // Key, name and description are read in that order as zero-terminated strings; a field
            // cut off by the checksum position ends early and later fields stay empty.
            while (j < (DataLength - 1))
            {
                // Each byte maps to one char directly, so only single-byte characters round-trip.
                ch = (char)Data[j++];

                if (ch.Equals((char)0x00))
                {
                    break;
                }
                else
                {
                    key += ch.ToString();
                }
            }

            string name = string.Empty;
            while (j < (DataLength - 1))
            {
                ch = (char)Data[j++];

                if (ch.Equals((char)0x00))
                {
                    break;
                }
                else
                {
                    name += ch.ToString();
                }
            }

            string description = string.Empty;
            while (j < (DataLength - 1))
            {
                ch = (char)Data[j++];

                if (ch.Equals((char)0x00))
                {
                    break;
                }
                else
                {
                    description += ch.ToString();
                }
            }

            // Replaces the empty placeholder built above only once all three fields are parsed.
            AudioFileInfo = new AudioFileInfoType(key, name, description);
        }

        /// <summary>
        ///  Constructs a GetFileInfo response object based on the information given about an audio file.
        ///  Can be the echo response to a GetFileInfo request, or an anticipatory response to one.
        /// </summary>
        /// <param name="audioFileInfoType"></param>
        public GetFileInfo(AudioFileInfoType audioFileInfoType)
            : base(COMMAND, getDataLength(audioFileInfoType))
        {
            string traceText_FUNC = className + "::GetFileInfo";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16, traceText_FUNC);

            AudioFileInfo = new AudioFileInfoType(audioFileInfoType.Key,
                                                  audioFileInfoType.Name,
                                                  audioFileInfoType.Description);

            /* Translate FileInformation into bytes */
            int i = 4;

            // An empty or null field is sent as a single zero byte.
            if (string.IsNullOrEmpty(audioFileInfoType.Key))
            {
                Data[i++] = 0;
            }
            else
            {
                int j = 0;

                /* Insert key */
                while ((i < DataLength - 1) &&
                       (j < audioFileInfoType.Key.Length))
                {
                    Data[i++] = (byte)audioFileInfoType.Key[j++];
                }
                Data[i++] = 0;
            }

            if (string.IsNullOrEmpty(audioFileInfoType.Name))
            {
                Data[i++] = 0;
            }
            else
            {
                int j = 0;
                /* Insert name */
                while ((i < DataLength - 1) &&
                       (j < audioFileInfoType.Name.Length))
                {
                    Data[i++] = (byte)audioFileInfoType.Name[j++];
                }
                Data[i++] = 0;
            }

            if (string.IsNullOrEmpty(audioFileInfoType.Description))
            {
                Data[i++] = 0;
            }
            else
            {
                int j = 0;
                /* Insert description */
                while ((i < DataLength - 1) &&
                       (j < audioFileInfoType.Description.Length))
                {
                    Data[i++] = (byte)audioFileInfoType.Description[j++];
                }
                Data[i++] = 0;
            }

            // The checksum must be computed last, after every payload byte is in place.
            Checksum = MassNotificationConstants.CalculateChecksum(Data, 0, DataLength);

            UpdateDebugMessage();
        }

        private static int getDataLength(AudioFileInfoType audioFileInfo)
        {
            // Each of the three fields is followed by its zero terminator. For example, key "A",
            // name "BC" and description "D" give 3 + 1 + 2 + 1 = 7.
            int length = 3;
            if (!string.IsNullOrEmpty(audioFileInfo.Key))
            {
                length += audioFileInfo.Key.Length;
            }
            if (!string.IsNullOrEmpty(audioFileInfo.Name))
            {
                length += audioFileInfo.Name.Length;
            }
            if (!string.IsNullOrEmpty(audioFileInfo.Description))
            {
                length += audioFileInfo.Description.Length;
            }

            return length;
        }
    }
}
