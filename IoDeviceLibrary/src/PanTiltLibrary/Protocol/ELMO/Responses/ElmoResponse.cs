/*
 * Turns a received byte buffer into a text response and gives subclasses a hook to interpret it.
 * Both buffer constructors reject a null buffer or a non-positive length, empty Message, fill it
 * with one character per byte through CreateMessage, then call ProcessResponse, which here only
 * traces.
 */
using System;
using CommonLibrary.Protocol;

namespace PanTiltLibrary.Protocol.ELMO.Responses
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ElmoResponse : DeviceMessage
    {
        private const string className = "ElmoResponse";

        #region accessors

        public uint Value { get; protected set; }

        public bool IsInvalid { get; private set; }

        #endregion

        /// <summary>
        /// Builds a response from a bare value: no buffer is checked, no Message is built and
        /// ProcessResponse is not called.
        /// </summary>
        public ElmoResponse(uint value)
        {
            string methodName = "::" + "MotorFailure";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            Value = value;
        }

        public ElmoResponse(IDeviceMessage message) : base(message)
        {
            string methodName = "::ElmoResponse(CommonLibrary.Protocol.IDeviceMessage)";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            if (Data == null)
            {
                throw new ArgumentNullException("Null data buffer.");
            }

            if (DataLength <= 0)
            {
                throw new ArgumentOutOfRangeException("Packet length is less than minimum: " + DataLength.ToString());
            }

            // CreateMessage appends, so Message is emptied first; otherwise any text already held
            // would stay in front of the decoded bytes.
            Message = string.Empty;

            CreateMessage();

            // Runs after Message is complete so an override can read it; being a virtual call from
            // the constructor, an override runs before the derived constructor's body.
            ProcessResponse();
        }
        
        public ElmoResponse(byte[] data, int startIndex, int length) : base(data, startIndex, length)
        {
            string methodName = "::ElmoResponse(byte[], int, int)";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            if (Data == null)
            {
                throw new ArgumentNullException("Null data buffer.");
            }
            if (DataLength <= 0)
            {
                throw new ArgumentOutOfRangeException("Packet length is less than minimum: " + DataLength.ToString());
            }

            Message = string.Empty;
            
            CreateMessage();
            
            ProcessResponse();
        }

        protected virtual void CreateMessage()
        {
            string methodName = "::CreateMessage";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            // Each byte from Data[0] up to DataLength is cast straight to a char, so 0x41 becomes
            // 'A'; no text encoding is applied.
            for (int i = 0; i < DataLength; i++)
            {
                Message += ((char)Data[i]).ToString();
            }
        }

        protected override void InitializeProperties()
        {
            string methodName = "::InitializeProperties";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);

            base.InitializeProperties();

            // Clears the invalid flag and the value and marks the message as text.
            IsInvalid = false;

            IsString = true;

            Value = 0;
        }

        protected virtual void ProcessResponse()
        {
            string methodName = "::ProcessResponse";

            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + methodName);
        }
    }
}
