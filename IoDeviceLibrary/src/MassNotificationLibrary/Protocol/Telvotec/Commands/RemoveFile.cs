/*
 * Builds and parses the remove file command, code 0x45 plus one, that is 0x46, whose payload is a
 * delete flag at Data[4] followed by the file key as zero-terminated single-byte characters from
 * Data[5]. The building constructor lays out both and then calls UpdateChecksum and
 * CreateMessageString. The parsing constructor checks Data[1] and reads the key back into FileKey.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;

using CommonLibrary.Protocol;

namespace MassNotificationLibrary.Protocol.Telvotec.Commands
{
    [ComVisible(false)]
    public class RemoveFile : MassNotificationCommand
    {
        private const string className = "RemoveFile";

        public const byte COMMAND = 0x46;   // 'F'

        /// <summary>
        /// Reads as true only when Data[4] is exactly 1; any other byte value reads as false.
        /// </summary>
        public bool Delete
        {
            get
            {
                if (Data[4] == 1)
                    return true;
                else
                    return false;
            }
            private set
            {
                if (value)
                {
                    Data[4] = 1; /* 1 -> to remove file from flash */
                }
                else
                {
                    Data[4] = 0;  /* from system but don't delete */
                }
            }
        }
        public string FileKey { get; private set; }

        /// <summary>
        /// Payload length is the key length plus 2: one byte for the flag and one for the
        /// terminator. For key "ab": Data[4]=flag, Data[5]='a', Data[6]='b', Data[7]=0. Each char
        /// keeps only its low 8 bits, and a null key throws before the base constructor runs.
        /// </summary>
        public RemoveFile(bool delete, string fileKey)
            : base(COMMAND, (fileKey.Length + 2))
        {
            string methodName = "::RemoveFile";
            CommonLibrary.Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                CommonLibrary.EVENT_TYPE.MASS_NOTIFICATION_MESSAGE,
                className + methodName);

            Delete = delete;
            FileKey = fileKey;

            int i = 0;
            while (i < fileKey.Length)
            {
                this.Data[i + 4 + 1] = (byte)this.FileKey[i];
                i++;
            }

            /* terminate data */
            Data[i + 4 + 1] = 0;

            UpdateChecksum();

            /* update command string with changes or default data */
            CreateMessageString();
        }

        public RemoveFile(IDeviceMessage command)
            : base(command.Data, 0, command.DataLength)
        {
            string methodName = "::RemoveFile";
            CommonLibrary.Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                CommonLibrary.EVENT_TYPE.MASS_NOTIFICATION_MESSAGE,
                className + methodName);

            if (Data[1] != COMMAND)
                throw new FormatException(className + methodName);

            FileKey = string.Empty;
            int i = 5;
            // Reads bytes from Data[5] until a zero byte or index DataLength-1, whichever comes
            // first; an empty payload yields an empty FileKey.
            while ((i < DataLength - 1) && (Data[i] != 0))
            {
                FileKey += ((char)Data[i++]).ToString();
            }
        }
    }
}
