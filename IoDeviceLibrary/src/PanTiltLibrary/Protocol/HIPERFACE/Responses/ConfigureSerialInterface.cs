/*
 * Parses the reply to the serial interface configuration command into a single settings byte. The
 * overrides extend the base class: InitializeProperties resets Rs485Settings to 0 after the base's
 * own reset, and ProcessResponse copies Data[2] only when the base processing leaves the response
 * valid.
 */
using CommonLibrary.Protocol;

namespace PanTiltLibrary.Protocol.HIPERFACE.Responses
{
    /// <summary>
    /// Response to the serial interface configuration command. It exposes the settings byte at
    /// offset 2.
    /// </summary>
    internal class ConfigureSerialInterface : HiperfaceResponse
    {
        private const string className = "ConfigureSerialInterface";

        #region accessors
        /// <summary>
        /// Private set, so only InitializeProperties and ProcessResponse change it.
        /// </summary>
        public byte Rs485Settings { get; private set; }
        #endregion

        /// <summary>
        /// Both constructors only add a trace to the base construction.
        /// </summary>
        public ConfigureSerialInterface(byte[] data, int startIndex, int length)
            : base(data, startIndex, length)
        {
            string methodName = "::ConfigureSerialInterface";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
        }

        public ConfigureSerialInterface(IDeviceMessage message) : base(message)
        {
            string methodName = "::ConfigureSerialInterface(CommonLibrary.Protocol.IDeviceMessage)";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
        }

        protected override void InitializeProperties()
        {
            string methodName = "::InitializeProperties";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            base.InitializeProperties();

            // The settings stay 0 whenever the response is invalid.
            Rs485Settings = 0;
        }

        protected override void ProcessResponse()
        {
            string methodName = "::ProcessResponse";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            // The base call runs first, so IsInvalid reflects its checks before Data is read.
            base.ProcessResponse();

            if (IsInvalid)
            {
                return;
            }

            // Needs at least three data bytes. The third byte holds the settings.
            Rs485Settings = Data[2];
        }
    }
}
