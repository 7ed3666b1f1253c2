/*
 * Builds and parses the save file command, code 0x45, carrying audio file information. The
 * building constructor stores a clone of the given AudioFileInfoType, copies its GetData(false)
 * bytes into Data from index 4, then calls UpdateChecksum and CreateMessageString. The parsing
 * constructor checks Data[1] and splits the payload into zero-terminated strings, filling Key,
 * Name and Description in that order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

using CommonLibrary.Protocol;

using NAudio.Telvotec.AudioIo;
using NAudio.Telvotec.Devices;

namespace MassNotificationLibrary.Protocol.Telvotec.Commands
{
    [ComVisible(false)]
    public class SaveFile : MassNotificationCommand
    {
        private const string className = "SaveFile";

        public const byte COMMAND = 0x45;   // 'E'

        public AudioFileInfoType AudioFileInfo { get; private set; }

        /// <summary>
        /// Payload length comes from info.ToString().Length, and the serialized bytes are written
        /// from Data[4] onward. A null info throws before the base constructor runs.
        /// </summary>
        public SaveFile(AudioFileInfoType info)
            : base(COMMAND, (info.ToString().Length))
        {
            string methodName = "::SaveFile";
            CommonLibrary.Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                CommonLibrary.EVENT_TYPE.MASS_NOTIFICATION_MESSAGE,
                className + methodName);

            this.AudioFileInfo = info.Clone();

            var serializedAudioFileInfo = AudioFileInfo.GetData(false);

            var index = 4;
            foreach (var b in serializedAudioFileInfo)
                Data[index++] = b;

            UpdateChecksum();

            /* update command string with changes or default data */
            CreateMessageString();
        }

        public SaveFile(IDeviceMessage command)
            : base(command.Data, 0, command.DataLength)
        {
            string methodName = "::SaveFile";
            CommonLibrary.Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                CommonLibrary.EVENT_TYPE.MASS_NOTIFICATION_MESSAGE,
                className + methodName);

            if (Data[1] != COMMAND)
                throw new FormatException(className + methodName);

            this.AudioFileInfo = new AudioFileInfoType();
            var index = 4;
            var strList = new List<string>();
            // Each pass collects characters up to a zero byte and then skips it, stopping once
            // index reaches DataLength-2. A payload of "k\0n\0d\0" yields Key "k", Name "n" and
            // Description "d". A fourth string is read but not used, and absent strings leave
            // their fields at their defaults.
            while (index < this.DataLength - 2)
            {
                var str = string.Empty;
                while (Data[index] != 0)
                    str += ((char)Data[index++]).ToString();
                strList.Add(str);
                index++;
            }

            if (strList.Count > 0)
                AudioFileInfo.Key = strList[0];

            if (strList.Count > 1)
                AudioFileInfo.Name = strList[1];

            if (strList.Count > 2)
                AudioFileInfo.Description = strList[2];
            
        }
    }
}
