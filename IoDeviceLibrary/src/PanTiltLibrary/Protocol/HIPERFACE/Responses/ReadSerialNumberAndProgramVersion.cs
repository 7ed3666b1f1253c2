/*
 * Splits a HIPERFACE reply into serial number, firmware version and firmware date strings taken
 * from fixed byte ranges of Data. InitializeProperties empties the three fields, and
 * ProcessResponse fills them after the base has processed the reply, skipping them when the base
 * marks it invalid. The constructors themselves only trace and pass their arguments to the base.
 */
using CommonLibrary.Protocol;

namespace PanTiltLibrary.Protocol.HIPERFACE.Responses
{
    internal class ReadSerialNumberAndProgramVersion : HiperfaceResponse
    {
        private const string className = "ReadSerialNumberAndProgramVersion";

        #region accessors
        public string SerialNumber { get; private set; }

        public string FirmwareVersion { get; private set; }

        public string FirmwareDate { get; private set; }
        #endregion

        public ReadSerialNumberAndProgramVersion(byte[] data, int startIndex, int length)
            : base(data, startIndex, length)
        {
            string methodName = "::ReadSerialNumberAndProgramVersion";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
        }

        public ReadSerialNumberAndProgramVersion(IDeviceMessage message) : base(message)
        {
            string methodName = "::ReadSerialNumberAndProgramVersion(CommonLibrary.Protocol.IDeviceMessage)";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
        }

        protected override void InitializeProperties()
        {
            string methodName = "::InitializeProperties";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            base.InitializeProperties();

            SerialNumber = string.Empty;
            FirmwareVersion = string.Empty;
            FirmwareDate = string.Empty;
        }

        protected override void ProcessResponse()
        {
            string methodName = "::ProcessResponse";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            base.ProcessResponse();

            if (IsInvalid)
            {
                return;
            }

            // The fields span Data indices 2 to 10, 11 to 30 and 31 to 38, so Data must hold at
            // least 39 bytes; += appends to whatever each string already holds.
            SerialNumber += ReadPrintableText(2, 9);
            FirmwareVersion += ReadPrintableText(11, 20);
            FirmwareDate += ReadPrintableText(31, 8);
        }

        /// <summary>
        /// Returns the printable characters of a field in the response data.
        /// </summary>
        private string ReadPrintableText(int offset, int count)
        {
            string result = string.Empty;

            for (int i = offset; i < offset + count; i++)
            {
                char character = (char)Data[i];

                // Bytes with a code of 31 or below are dropped and all others kept, including
                // space and values above 127, so bytes 'A', 0x0D, 'B' yield AB.
                if (character > 31)
                {
                    result += character.ToString();
                }
            }

            return result;
        }
    }
}
