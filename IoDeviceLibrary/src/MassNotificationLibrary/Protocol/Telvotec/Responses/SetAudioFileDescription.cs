using System;
using System.Text;
using CommonLibrary;
using System.Runtime.InteropServices;
using MassNotificationLibrary.Protocol.Telvotec.Responses;

namespace MassNotificationLibrary.Protocol.Telvotec.Responses
{
    /// <summary>
    /// Normal response to SetAudioFileDescription.
    /// The TELVOTEC should respond to this request with a SetAudioFileDescription response
    /// which echos the SetAudioFileDescription request.
    /// </summary>
    [ComVisible(false)]
    public class SetAudioFileDescription : MassNotificationResponse
    {
        private const string className = "SetAudioFileDescription";

        private const byte COMMAND = 0x43;

        /// <summary>
        /// Gets the name (title/key) of the audio file.
        /// </summary>
        public string Name
        {
            get
            {
                string name = string.Empty;
                int i = 4;
                // The name starts at index 4 and runs up to its zero terminator or the end of the
                // data.
                while ((i < DataLength) && (Data[i] != 0))
                {
                    name += ((char)Data[i++]).ToString();
                }

                return name;
            }

            private set
            {
                if (string.IsNullOrEmpty(value))
                {
                    // An empty name is rejected because the description offset is found by
                    // scanning for the name's terminator.
                    throw new ArgumentNullException("name cannot be null");
                }

                int i = 4;
                // Uses ASCII, so each non-ASCII char becomes one '?' byte and the byte count still
                // equals the string length.
                byte[] nameAsBytes = Encoding.ASCII.GetBytes(value);
                for (int j = 0; j < nameAsBytes.Length; j++)
                {
                    Data[i++] = nameAsBytes[j];
                }
                Data[i++] = 0;  // End of string
            }
        }

        /// <summary>
        /// Gets the audio file description.
        /// </summary>
        public string Description
        {
            get
            {
                string description = string.Empty;
                // The description begins one byte past the name's terminator.
                int i = GetDescriptionIndex();
                while ((i < DataLength) && (Data[i] != 0))
                {
                    description += ((char)Data[i++]).ToString();
                }

                return description;
            }

            private set
            {
                int i = GetDescriptionIndex();
                byte[] descriptionAsBytes = Encoding.ASCII.GetBytes(value);
                for (int j = 0; j < descriptionAsBytes.Length; j++)
                {
                    Data[i++] = descriptionAsBytes[j];
                }
                Data[i++] = 0;  // End of string
            }
        }

        /// <summary>
        /// Constructs a SetAudioFileDescription response object based on the MassNotificationResponse.
        /// </summary>
        /// <param name="response"></param>
        public SetAudioFileDescription(MassNotificationResponse response)
            : base(response, COMMAND)
        {
            string traceText_FUNC = className + "::SetAudioFileDescription";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16, traceText_FUNC);
        }

        /// <summary>
        ///  Constructs a SetAudioFileDescription response object based on the information given about an audio file.
        ///  Can be the echo response to a SetAudioFileDescription request, or an anticipatory response to one.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="description"></param>
        public SetAudioFileDescription(string name, string description)
            : base(COMMAND, name.Length + description.Length + 2)
        {
            string traceText_FUNC = className + "::SetAudioFileDescription";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16, traceText_FUNC);

            // Name must be set before Description, because the description position is located
            // through the name's terminator.
            Name = name;
            Description = description;

            Checksum = MassNotificationConstants.CalculateChecksum(Data, 0, DataLength);

            UpdateDebugMessage();
        }

        private int GetDescriptionIndex()
        {
            string traceText_FUNC = className + "::getDescriptionIndex";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,16, traceText_FUNC);

            int descriptionIndex = 4;
            while ((descriptionIndex < DataLength) && (Data[descriptionIndex] != 0))
            {
                descriptionIndex++;
            }

            // Returns the index just after the zero byte; if no terminator is found, this points
            // past DataLength.
            return descriptionIndex + 1;
        }
    }
}
