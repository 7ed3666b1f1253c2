/*
 * Decodes the type-label reply into four raw bytes: RS-485 settings, encoder type, EEPROM size and
 * options. As with the other responses, the base constructor checks length, checksum and the error
 * bit. It then calls this ProcessResponse override. An invalid packet leaves all four values at 0.
 */
using System.Diagnostics;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace PanTiltLibrary.Protocol.HIPERFACE.Responses
{
    class ReadOutTypeLabel :
        HiperfaceResponse
    {
        private const string className = "ReadOutTypeLabel";

        public byte       Rs485Settings
        {
            get;
            private set;
        }
        public byte       EncoderType
        {
            get;
            private set;
        }
        public byte       SizeOfEeprom
        {
            get;
            private set;
        }
        public byte       Options
        {
            get;
            private set;
        }

        public ReadOutTypeLabel(byte[] data, int startIndex, int length) :
            base(data, startIndex, length)
        {
            string strMethodName = className + "::ReadOutTypeLabel";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);
        }

        public ReadOutTypeLabel(IDeviceMessage message) :
            base(message)
        {
            string strMethodName = className + "::ReadOutTypeLabel(CommonLibrary.Protocol.IDeviceMessage)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);
        }

        protected override void InitializeProperties()
        {
            string strMethodName = className + "::InitializeProperties";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);

            base.InitializeProperties();

            Rs485Settings = 0;
            EncoderType = 0;
            SizeOfEeprom = 0;
            Options = 0;
        }

        /// <summary>
        /// Runs inside the base constructor through virtual dispatch. base.ProcessResponse must
        /// come first because it sets IsInvalid.
        /// </summary>
        protected override void ProcessResponse()
        {
            string strMethodName = className + "::ProcessResponse";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_VERBOSE, strMethodName);

            base.ProcessResponse();

            if (IsInvalid) return;

            // Bytes 2 through 5 map in order to the four properties. Reading through Data[5] means
            // that, with the trailing checksum, the packet spans seven bytes. For example, [FF,
            // cmd, 01, 02, 03, 04, checksum] gives 1, 2, 3 and 4.
            Rs485Settings = Data[2];
            EncoderType = Data[3];
            SizeOfEeprom = Data[4];
            Options = Data[5];
        }
    }
}
