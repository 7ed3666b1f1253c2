using System;
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.Protocol;
using PanTiltLibrary.Protocol.AMC.Registers;

namespace PanTiltLibrary.Protocol.AMC.Responses
{
    /// <summary>
    /// Feedback Hardware Diagnostic Command.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class FeedbackHardwareDiagnostics : AmcResponse
    {
        private const string className = nameof(FeedbackHardwareDiagnostics);

        /// <summary>
        /// Encoder Sine (r/o)
        /// <para>
        /// The encoder sine value
        /// </para>
        /// </summary>
        public EncoderSine EncoderSine { get; private set; }

        /// <summary>
        /// Encoder Cosine (r/o)
        /// <para>The encoder cosine value</para>
        /// </summary>
        public EncoderCosine EncoderCosine { get; private set; }

        /// <summary>
        /// Encoder Health (r/o)
        /// <para>The health of the encoder</para>
        /// </summary>
        public EncoderHealth EncoderHealth { get; private set; }

        /// <summary>
        /// Absolute Encoder Fault Word (r/o)
        /// <para>A 16‐bit fault word for harmonic diagnosis</para>
        /// </summary>
        public AbsoluteEncoderFaultWord AbsoluteEncoderFaultWord { get; private set; }


        /// <summary>
        /// Initializes a new instance of the <see cref="FeedbackHardwareDiagnostics" /> class.
        /// </summary>
        /// <param name="data">Data buffer.</param>
        /// <param name="startIndex">Start index.</param>
        /// <param name="length">Buffer length</param>
        public FeedbackHardwareDiagnostics(byte[] data, int startIndex, int length) : base(data, startIndex, length)
        {
            string methodName = "::FeedbackHardwareDiagnostics";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, 
                className + methodName);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FeedbackHardwareDiagnostics" /> class.
        /// </summary>
        /// <param name="message">ComPortMessage data.</param>
        public FeedbackHardwareDiagnostics(IDeviceMessage message) : base(message)
        {
            string methodName = "::FeedbackHardwareDiagnostics(CommonLibrary.Protocol.IDeviceMessage)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, 
                className + methodName);
        }

        /// <summary>
        /// Converts to string.
        /// </summary>
        /// <returns>Returns a String that represents this instance.</returns>
        public override string ToString()
        {
            string methodName = "::ToString";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, className + methodName);

            // An invalid response reports the literal text "Invalid" rather than partial field
            // values.
            if (IsInvalid == true)
                return "Invalid";

            string s = String.Empty;
            try
            {
                s = EncoderSine.ToString() + Environment.NewLine;
                s = s + EncoderCosine.ToString() + Environment.NewLine;
                s = s + EncoderHealth.ToString() + Environment.NewLine;
                s = s + AbsoluteEncoderFaultWord.ToString() + Environment.NewLine;
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.LOG_DEBUGGING, className + methodName + ": " +
                                                               ex);
            }

            return s;
        }


        /// <summary>
        /// Initializes the properties.
        /// </summary>
        protected override void InitializeProperties()
        {
            string methodName = "::InitializeProperties";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, className + methodName);

            // The register objects are created here, after the base initialization, so
            // ProcessResponse always has instances to write into.
            base.InitializeProperties();

            EncoderSine = new EncoderSine();
            EncoderCosine = new EncoderCosine();
            EncoderHealth = new EncoderHealth();
            AbsoluteEncoderFaultWord = new AbsoluteEncoderFaultWord();
        }

        /// <summary>
        /// Method that processes the ResponseBytes array and determines whether the response is from a product that
        /// is not recognized as a valid AMC response or NOT ONLINE.  For all unrecognized 'devices', a LastError
        /// value will be set if no error value exists.
        /// </summary>
        protected override void ProcessResponse()
        {
            string methodName = "::ProcessResponse";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, className + methodName);

            // The base class runs first so that IsInvalid and DataLength reflect the received
            // frame before any field is read.
            base.ProcessResponse();

            if (IsInvalid == true)
                return;

            // Each diagnostic value is a 16-bit word sent low byte first, so four words need eight
            // bytes after INDEX_OF_DATA.
            const int WORD_SIZE = 2;
            int index = INDEX_OF_DATA_FIELD;

            // check for encoder sine value

            if (DataLength < (index + WORD_SIZE))
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LOG_PROTOCOL_LEVEL, className + methodName);
                return;
            }

            // Low byte first: bytes 0x34, 0x12 give 0x1234.
            EncoderSine.Value = (UInt16)((Data[index + 1] << 8) | Data[index]);

            index += WORD_SIZE;

            // check for encoder cosine value

            if (DataLength < (index + WORD_SIZE))
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LOG_PROTOCOL_LEVEL, className + methodName);
                return;
            }

            EncoderCosine.Value = (UInt16)((Data[index + 1] << 8) | Data[index]);

            index += WORD_SIZE;

            // check for encoder health value

            if (DataLength < (index + WORD_SIZE))
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LOG_PROTOCOL_LEVEL, className + methodName);
                return;
            }

            EncoderHealth.Value = (UInt16)((Data[index + 1] << 8) | Data[index]);

            index += WORD_SIZE;

            // check for fault word

            if (DataLength < (index + WORD_SIZE))
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.LOG_PROTOCOL_LEVEL, className + methodName);
                return;
            }

            AbsoluteEncoderFaultWord.Value = (UInt16)((Data[index + 1] << 8) | Data[index]);
        }
    }
}
