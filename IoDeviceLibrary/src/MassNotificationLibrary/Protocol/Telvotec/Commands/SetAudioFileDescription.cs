/*
 * Builds and parses the command that sets an audio file's name and description, code 0x43. The
 * payload is the name as ASCII from Data[4] with a zero terminator, then the description as ASCII
 * with its own terminator. Description's position is found by scanning past the name with
 * getDescriptionIndex, so Name must be written before Description. The received-data constructor
 * only checks that Data[1] is 0x43.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;

using CommonLibrary.Protocol;

namespace MassNotificationLibrary.Protocol.Telvotec.Commands
{
    [ComVisible(false)]
    public class SetAudioFileDescription : MassNotificationCommand
    {
        private const string className = "SetAudioFileInfo";

        public const byte COMMAND = 0x43;   // 'C'

        /// <summary>
        /// Reads single-byte characters from Data[4] up to the first zero byte.
        /// </summary>
        public string Name
        {
            get
            {
                string result = "";
                int i = 4;  /* initial offset due to command start */
                while ((this.Data[i] != 0) && (i < this.DataLength))
                {
                    result += ((char)this.Data[i++]).ToString();
                }
                return result;
            }
            private set
            {
                // A null or empty name is rejected with ArgumentNullException before anything is
                // written.
                if (string.IsNullOrEmpty(value))
                    throw new ArgumentNullException("name cannot be null");

                int i = 4;  /* initial offset due to command start */
                // Encoding.ASCII writes one byte per character, replacing non-ASCII characters
                // with '?', so the byte count equals value.Length.
                byte[] valueAsBytes = Encoding.ASCII.GetBytes(value);
                foreach (byte b in valueAsBytes)
                    this.Data[i++] = b;

                this.Data[i++] = 0; /* NULL terminate */
            }
        }

        /// <summary>
        /// Starts at the byte after the name's terminator. If written before Name, it would land
        /// wherever the first zero byte after Data[4] currently is.
        /// </summary>
        public string Description
        {
            get
            {
                string result = String.Empty;

                int i = getDescriptionIndex();
                while ((this.Data[i] != 0) && (i < this.DataLength))
                {
                    result += ((char)this.Data[i++]).ToString();
                }
                return result;
            }
            private set
            {
                int i = getDescriptionIndex();
                byte[] valueAsBytes = Encoding.ASCII.GetBytes(value);
                foreach (byte b in valueAsBytes)
                    this.Data[i++] = b;

                this.Data[i++] = 0; /* NULL terminate */
            }
        }

        /// <summary>
        /// Length is both string lengths plus 2 for the two terminators. For "ab" and "xyz" the
        /// length is 7: Data[4..5]="ab", Data[6]=0, Data[7..9]="xyz", Data[10]=0. Setting Name
        /// first places the terminator that getDescriptionIndex finds, which puts the description
        /// start at 7.
        /// </summary>
        public SetAudioFileDescription(string name, string description)
            : base(COMMAND, (name.Length + description.Length + 2))
        {
            string methodName = "::SetAudioFileInfo";
            CommonLibrary.Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                CommonLibrary.EVENT_TYPE.MASS_NOTIFICATION_MESSAGE,
                className + methodName);

            this.Name = name;
            this.Description = description;


            UpdateChecksum();

            /* update command string with changes or default data */
            CreateMessageString();
        }

        public SetAudioFileDescription(IDeviceMessage command)
            : base(command.Data, 0, command.DataLength)
        {
            string methodName = "::SetAudioFileInfo";
            CommonLibrary.Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                CommonLibrary.EVENT_TYPE.MASS_NOTIFICATION_MESSAGE,
                className + methodName);

            if (Data[1] != COMMAND)
                throw new FormatException(className + methodName);
        }

        /// <summary>
        /// Scans from Data[4] to the first zero byte and returns the index after it; with the name
        /// "ab" it stops at 6 and returns 7. Each call emits a trace event.
        /// </summary>
        private int getDescriptionIndex()
        {
            string methodName = "::getDescriptionIndex";
            CommonLibrary.Debugging.TRACE_EVENT(
                TraceEventType.Verbose,
                CommonLibrary.EVENT_TYPE.MASS_NOTIFICATION_MESSAGE,
                className + methodName);

            int i = 4;  /* initial offset due to command start */
            while ((Data[i] != 0) && (i < this.DataLength))
            {
                i++;
            }

            return i + 1;
        }
    }
}
