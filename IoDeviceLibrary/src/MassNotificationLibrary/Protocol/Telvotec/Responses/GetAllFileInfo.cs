/*
 * Translates the GetAllFileInfo reply between raw frame bytes and a list of audio file records.
 * The response-based constructor walks the payload from index 4 and splits it into zero-terminated
 * key, name and optional description strings, one record per group. The list-based constructor
 * asks getDataLength for the payload size before the base class sets up Data, then writes the same
 * terminated strings back in the same order and computes the checksum. Both sides must use the
 * same suppressDescriptions value, because the flag decides whether each record holds two or three
 * strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NAudio.Telvotec.AudioIo;
using NAudio.Telvotec.Devices;
using CommonLibrary;
using System.Runtime.InteropServices;
using MassNotificationLibrary.Protocol.Telvotec.Responses;

namespace MassNotificationLibrary.Protocol.Telvotec.Responses
{
    /// <summary>
    /// Normal response to GetAllFileInfo.
    /// The TELVOTEC should respond to this request with a GetAllFileInfo response
    /// which echos the GetAllFileInfo request.
    /// </summary>
    [ComVisible(false)]
    public class GetAllFileInfo : MassNotificationResponse
    {
        private const string className = "GetAllFileInfo";

        private const byte COMMAND = 0x41;

        /// <summary>
        /// Gets the list of AudioFileInfoType objects, each representing the key, name and description
        /// of an audio file resident in the TELVOTEC.
        /// </summary>
        public List<AudioFileInfoType> RemoteAudioFiles { get; private set; }

        /// <summary>
        /// Constructs a GetAllFileInfo response object based on the MassNotificationResponse.
        /// </summary>
        /// <param name="response"></param>
        public GetAllFileInfo(MassNotificationResponse response, bool suppressDescriptions)
            : base(response, COMMAND)
        {
            string traceText_FUNC = className + "::GetAllFileInfo";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16, traceText_FUNC);

            // Starts empty, so a payload with no records yields an empty list rather than null.
            RemoteAudioFiles = new List<AudioFileInfoType>();

            // Payload fields begin at index 4, after the start byte, command and two length bytes,
            // as getData in GetPowerModuleDetailedStatus lays them out.
            int j = 4;

            // Each pass reads one record; parsing stops once fewer than two bytes remain before
            // DataLength.
            while (j < (DataLength - 1))
            {
                string key = string.Empty;
                char ch;
                // A field ends at its 0x00 terminator, which is consumed so the next field starts
                // after it, or at DataLength if no terminator is found. Each byte becomes one
                // char.
                while (j < DataLength)
                {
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
                while (j < DataLength)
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
                // With descriptions suppressed, a record carries only key and name and description
                // stays empty; for example "K1\0Intro\0" gives ("K1", "Intro", ""), while with
                // descriptions "K1\0Intro\0Beep\0" gives ("K1", "Intro", "Beep").
                if (!suppressDescriptions)
                {
                    while (j < DataLength)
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
                }

                // A record is added even when all its fields are empty, such as when the payload
                // holds consecutive 0x00 bytes.
                RemoteAudioFiles.Add(new AudioFileInfoType(key, name, description));
            }
        }

        /// <summary>
        ///  Construct a response object based on information from locally available audio files.
        /// </summary>
        /// <param name="audioFileInfoList"></param>
        public GetAllFileInfo(List<AudioFileInfoType> audioFileInfoList, bool suppressDescriptions)
            : base(COMMAND, getDataLength(audioFileInfoList, suppressDescriptions))
        {
            string traceText_FUNC = className + "::GetAllFileInfo";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, traceText_FUNC);

            RemoteAudioFiles = new List<AudioFileInfoType>();

            /* Translate AudioFileInfoType object into bytes */
            int i = 4;

            // Records are written in list order, each string followed by a 0x00; the byte casts
            // keep only the low 8 bits of each char.
            foreach (AudioFileInfoType audioFileInfoType in audioFileInfoList)
            {
                /* Insert key */
                int j = 0;
                while (j < audioFileInfoType.Key.Length)
                {
                    Data[i++] = (byte)audioFileInfoType.Key[j++];
                }
                // This terminator is what the parsing constructor splits on to find the end of the
                // key.
                Data[i++] = 0x00;   /* Add byte-sized protocol-specified terminator */

                /* Insert name */
                j = 0;
                while (j < audioFileInfoType.Name.Length)
                {
                    Data[i++] = (byte)audioFileInfoType.Name[j++];
                }
                Data[i++] = 0x00;   /* Add byte-sized protocol-specified terminator */

                /* Insert description */
                if (!suppressDescriptions)
                {
                    j = 0;
                    while (j < audioFileInfoType.Description.Length)
                    {
                        Data[i++] = (byte)audioFileInfoType.Description[j++];
                    }
                    Data[i++] = 0x00;   /* Add byte-sized protocol-specified terminator */

                    RemoteAudioFiles.Add(new AudioFileInfoType(audioFileInfoType));
                }
            }

            // The checksum covers Data from 0 to DataLength, so it is computed only after every
            // field is written.
            Checksum = MassNotificationConstants.CalculateChecksum(Data, 0, DataLength);

            UpdateDebugMessage();
        }

        public override string ToString()
        {
            string s = string.Empty;

            foreach (AudioFileInfoType audioFileInfo in RemoteAudioFiles)
            {
                s += audioFileInfo.ToString() + ", ";
            }
            // Drops the trailing ", " added after the last entry; with no entries the result stays
            // empty.
            if (s.Contains(", "))
            {
                s = s.Substring(0, s.Length - 2);
            }

            return s;
        }

        /// <summary>
        /// Static because it runs in the base constructor call, before the instance exists. It sums
        /// the lengths of each record's string form from AudioFileInfoType, choosing the form
        /// without description when the flag is set, and the base constructor takes that sum as the
        /// payload size.
        /// </summary>
        private static int getDataLength(List<AudioFileInfoType> audioFileInfoList, bool suppressDescriptions)
        {
            string traceText_FUNC = className + "::getDataLength";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16, traceText_FUNC);

            int length = 0;

            if (suppressDescriptions)
            {
                foreach (AudioFileInfoType audioFileInfo in audioFileInfoList)
                {
                    length += audioFileInfo.ToStringSuppressDescription().Length;
                }
            }
            else
            {
                foreach (AudioFileInfoType audioFileInfo in audioFileInfoList)
                {
                    length += audioFileInfo.ToString().Length;
                }

            }

            return length;
        }
    }
}
