using System.Runtime.InteropServices;

namespace PanTiltLibrary.Protocol.AMC.Responses
{
    using CommonLibrary;
    using CommonLibrary.Protocol;

    /// <summary>
    /// Encapsulates an AMC Read Control parameter response message.
    /// </summary>
    [ComVisible(false)]
    abstract class ControlParameters : AmcResponse
    {
        #region Class data
        /// <summary>
        /// Only used to prefix trace messages.
        /// </summary>
        private const string className = "ControlParameters";

        #region constant message indices

        /// <summary>
        /// Control parameter index into a Read Control Register response message.
        /// </summary>
        public const byte INDEX = 1;

        #endregion constant message indices

        #region constant message lengths

        /// <summary>
        /// Message length of a Read Control Register response message.
        /// </summary>
        public const int LENGTH = 4;

        #endregion constant message lengths

        #endregion Class data

        #region Class properties

        /// <summary>
        /// Value field of the message.
        /// </summary>
        public ushort Value
        {
            // Two bytes starting at the data field, low byte first. Bytes 0xCD 0xAB give 0xABCD.
            get { return (ushort)(Data[INDEX_OF_DATA_FIELD] | (Data[INDEX_OF_DATA_FIELD + 1] << 8)); }
            protected set
            {
                // The cast keeps only the low 8 bits. The high byte is stored next, which keeps
                // the layout the getter expects.
                Data[INDEX_OF_DATA_FIELD] = (byte)value;
                Data[INDEX_OF_DATA_FIELD + 1] = (byte)(value >> 8);
            }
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
        public ControlParameters(byte[] data, int startIndex, int length)
            : base(data, startIndex, length)
        {
            // No extra length check is made here, so Value depends on the base word-count check to
            // make sure the two data bytes exist.
            var methodName = "::ControlParameters";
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
        public ControlParameters(IDeviceMessage message)
            : base(message)
        {
            var methodName = "::ControlParameters(CommonLibrary.Protocol.IDeviceMessage)";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLevel.MethodEntry, className + methodName);
        }

        #endregion Construction, initialization, and disposal
    }
}
