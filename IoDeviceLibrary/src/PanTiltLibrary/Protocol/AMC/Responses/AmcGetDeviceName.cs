using System;
using System.Runtime.InteropServices;

namespace PanTiltLibrary.Protocol.AMC.Responses
{
    using CommonLibrary;
    using CommonLibrary.Protocol;

    /// <summary>
    /// Encapsulates an <see cref="PanTiltLibrary.Protocol.AMC.ReadDeviceName"/> response message.
    /// </summary>
    [ComVisible(false)]
    internal class AmcGetDeviceName : AmcResponse
    {
        #region Class data

        /// <summary>
        /// Only used to prefix trace messages.
        /// </summary>
        private const string className = "AmcGetDeviceName";

        #endregion Class data

        #region Class properties

        /// <summary>
        /// Gets the device name.
        /// </summary>
        /// 
        /// <seealso cref="DeviceName"/>
        public string DeviceName { get; private set; }
        #endregion Class properties

        #region Construction, initialization, and disposal

        /// <summary>
        /// Constructs an instance.
        /// </summary>
        /// 
        /// <param name="data">
        /// Data buffer.
        /// </param>
        /// <param name="startIndex">
        /// Index of first byte of message.
        /// </param>
        /// <param name="length">
        /// Data buffer length.
        /// </param>
        /// 
        /// <exception cref="ArgumentException">
        /// Buffer was null, or buffer length is less than minimum length.
        /// </exception>
        public AmcGetDeviceName(byte[] data, int startIndex, int length)
            : base(data, startIndex, length)
        {
            var methodName = "::AmcGetDeviceName";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLevel.MethodEntry, className + methodName);
        }

        /// <summary>
        /// Constructs an instance.
        /// </summary>
        /// 
        /// <param name="message">
        /// Data buffer.
        /// </param>
        /// 
        /// <exception cref="ArgumentException">
        /// Buffer was null, or buffer length is less than minimum length.
        /// </exception>
        public AmcGetDeviceName(IDeviceMessage message)
            : base(message)
        {
            var methodName = "::AmcGetDeviceName(CommonLibrary.Protocol.IDeviceMessage)";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLevel.MethodEntry, className + methodName);
        }

        /// <summary>
        /// Initializes the class' data and properties.
        /// </summary>
        protected override void InitializeProperties()
        {
            var methodName = "::InitializeProperties";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLevel.MethodEntry, className + methodName);

            base.InitializeProperties();

            // Starts empty because ProcessResponse appends to it, and stays empty when the reply
            // is invalid.
            DeviceName = string.Empty;
        }

        #endregion Construction, initialization, and disposal

        #region Service methods

        /// <summary>
        /// Process the response data.
        /// </summary>
        override protected void ProcessResponse()
        {
            var methodName = "::ProcessResponse";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLevel.MethodEntry, className + methodName);

            base.ProcessResponse();

            if (IsInvalid)
            {
                // nothing more to do...
                return;
            }

            // Unlike the firmware reply, the name runs to the end of the message, not to a fixed
            // width.
            int index = INDEX_OF_DATA_FIELD;

            while (index < DataLength)
            {
                char value = (char)Data[index++];

                // Drops control characters, so NUL padding and line breaks do not appear in the
                // name.
                if (value > 31)
                {
                    DeviceName += value.ToString();
                }
            }
        }

        #endregion Service methods
    }
}
