using System.Runtime.InteropServices;

namespace PanTiltLibrary.Protocol.AMC.Responses
{
    using CommonLibrary;
    using CommonLibrary.Protocol;

    /// <summary>
    /// Encapsulates an AMC Read Drive Control Word 0 response message.
    /// </summary>
    [ComVisible(false)]
    internal class DriveControlWord0 : ControlParameters
    {
        #region Class data
        /// <summary>
        /// Only used to prefix trace messages.
        /// </summary>
        private const string className = "DriveControlWord0";

        #endregion Class data

        #region Class properties

        /// <summary>
        /// DriveControlWord0 register value.
        /// </summary>
        public Protocol.AMC.DriveControlWord0 DriveControlWord
        {
            // The full 16-bit Value is cast to the register type with no masking.
            get { return (Protocol.AMC.DriveControlWord0)Value; }
        }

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
        public DriveControlWord0(byte[] data, int startIndex, int length)
            : base(data, startIndex, length)
        {
            // Decoding is lazy: Value is read from Data each time the property is accessed.
            var methodName = "::DriveControlWord0";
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
        public DriveControlWord0(IDeviceMessage message)
            : base(message)
        {
            var methodName = "::DriveControlWord0(CommonLibrary.Protocol.IDeviceMessage)";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLevel.MethodEntry, className + methodName);
        }

        #endregion Construction, initialization, and disposal
    }
}
