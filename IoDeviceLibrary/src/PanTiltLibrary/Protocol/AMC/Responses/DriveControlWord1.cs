using System.Runtime.InteropServices;

namespace PanTiltLibrary.Protocol.AMC.Responses
{
    using CommonLibrary;
    using CommonLibrary.Protocol;

    /// <summary>
    /// Encapsulates an AMC Read Drive Control Word 1 response message.
    /// </summary>
    [ComVisible(false)]
    internal class DriveControlWord1 : ControlParameters
    {
        #region Class data
        /// <summary>
        /// Only used to prefix trace messages.
        /// </summary>
        private const string className = "DriveControlWord1";
        #endregion Class data

        #region Class properties

        /// <summary>
        /// DriveControlWord1 register value.
        /// </summary>
        public Protocol.AMC.DriveControlWord1 DriveControlWord
        {
            // The full 16-bit Value is cast to the register type with no masking.
            get { return (Protocol.AMC.DriveControlWord1)Value; }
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
        public DriveControlWord1(byte[] data, int startIndex, int length)
            : base(data, startIndex, length)
        {
            // Decoding is lazy: Value is read from Data each time the property is accessed.
            var methodName = "::DriveControlWord1";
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
        public DriveControlWord1(IDeviceMessage message)
            : base(message)
        {
            var methodName = "::DriveControlWord1(CommonLibrary.Protocol.IDeviceMessage)";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLevel.MethodEntry, className + methodName);
        }

        #endregion Construction, initialization, and disposal
    }
}
