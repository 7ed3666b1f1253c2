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
        public byte Rs485Settings { get; private set; }
        #endregion

        public ConfigureSerialInterface(byte[] data, int startIndex, int length)
            : base(data, startIndex, length)
        {
            string text = "::ConfigureSerialInterface";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + text);
        }

        public ConfigureSerialInterface(IDeviceMessage message) : base(message)
        {
            string text = "::ConfigureSerialInterface(CommonLibrary.Protocol.IDeviceMessage)";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + text);
        }

        protected override void InitializeProperties()
        {
            string text = "::InitializeProperties";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + text);

            base.InitializeProperties();

            // The settings stay 0 whenever the response is invalid.
            Rs485Settings = 0;
        }

        protected override void ProcessResponse()
        {
            string text = "::ProcessResponse";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + text);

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
