using System.Runtime.InteropServices;

namespace PanTiltLibrary.Protocol.AMC.Responses
{
    using CommonLibrary;
    using CommonLibrary.Protocol;

    /// <summary>
    /// Encapsulates an AmcSetAccessControl response message.
    /// </summary>
    [ComVisible(false)]
    internal class AccessControl : AmcResponse
    {
        #region Class data

        /// <summary>
        /// This trace prefix differs from the class name AccessControl, so logs show this text
        /// instead.
        /// </summary>
        private const string className = "AmcSetAccessControl";

        #endregion Class data

        #region Class properties

        /// <summary>
        /// Gets the access group in the message.
        /// </summary>
        /// 
        /// <seealso cref="AccessGroupType"/>
        public AccessGroupType AccessGroup
        {
            // Reads a single byte at the start of the data field. With no data words this byte is
            // outside the valid message, so it is meaningful only when the reply carries data.
            get { return (AccessGroupType)Data[INDEX_OF_DATA_FIELD]; }
            protected set { Data[INDEX_OF_DATA_FIELD] = (byte)value; }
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
        public AccessControl(byte[] data, int startIndex, int length)
            : base(data, startIndex, length)
        {
            // Header checks, status checks and the hex dump all run in the base constructor. This
            // class adds no parsing of its own.
            var methodName = "::AmcSetAccessControl";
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
        public AccessControl(IDeviceMessage message)
            : base(message)
        {
            var methodName = "::AmcSetAccessControl(CommonLibrary.Protocol.IDeviceMessage)";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLevel.MethodEntry, className + methodName);
        }

        #endregion Construction, initialization, and disposal
    }
}
