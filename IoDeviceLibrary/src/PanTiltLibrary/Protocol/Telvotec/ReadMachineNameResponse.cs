/*
 * Carries the reply to command code 70: a machine name stored as 8 single-byte characters at
 * offsets 3 to 10. The getter returns all 8 bytes as characters. The setter writes a string into
 * that span, truncating or zero-padding it to 8 bytes.
 */
using System;
using System.Diagnostics;

namespace PanTiltLibrary.Protocol.Telvotec
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ReadMachineNameResponse : MoxaResponse
    {
        private const String className = @"ReadMachineNameResponse";

        private const byte COMMAND = 70;
        /// <summary>
        /// The name's end offset of 11 is exclusive, and the name's length also sets the payload
        /// size in the local constructor.
        /// </summary>
        private const int  indexOfMachineNameStart = 3;
        private const int lengthOfMachineName = 8;
        private const int indexOfMachineNameEnd = indexOfMachineNameStart + lengthOfMachineName;

        public string MachineName
        {
            get
            {
                String machineName = String.Empty;
                for (int index = indexOfMachineNameStart; index < indexOfMachineNameEnd; index++)
                {
                    // Zero padding is kept, so a stored "PT1" reads back as "PT1" followed by five
                    // '\0' characters.
                    machineName += ((char)Data[index]).ToString();
                }
                return machineName;
            }

            set
            {
                String machineName = String.Empty;
                if (!String.IsNullOrEmpty(value))
                {
                    machineName = value;
                }

                // A null or empty value zeroes all 8 bytes. Longer names are cut after 8
                // characters.
                for (int index = indexOfMachineNameStart, machineNameIndex = 0;
                    index < indexOfMachineNameEnd;
                    index++, machineNameIndex++)
                {
                    if (machineNameIndex < machineName.Length)
                    {
                        // The cast to byte keeps each character's low 8 bits.
                        Data[index] = (byte)machineName[machineNameIndex];
                    }
                    else
                    {
                        Data[index] = 0;
                    }
                }

                this.UpdateDebugMessage();
            }

        }

        #region *** Constructors ***
        public ReadMachineNameResponse(MoxaResponse response)
            : base(response, COMMAND)
        {
            string method = @"::ReadMachineNameResponse";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, DATA_LENGTH, className + method);
        }

        /// <summary>
        /// Builds the reply locally with an 8-byte payload, the size of the name field.
        /// </summary>
        public ReadMachineNameResponse()
            : base(COMMAND, lengthOfMachineName)
        {
            string method = @"::ReadMachineNameResponse";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, DATA_LENGTH, className + method);

            this.UpdateDebugMessage();
        }

        #endregion
    }
}
