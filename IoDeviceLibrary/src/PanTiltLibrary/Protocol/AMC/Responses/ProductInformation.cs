using System;
using System.Runtime.InteropServices;

namespace PanTiltLibrary.Protocol.AMC.Responses
{
    using CommonLibrary;
    using CommonLibrary.Protocol;

    /// <summary>
    /// Encapsulates a response to a <see cref="ProductInformation"/> message.
    /// </summary>
    /// 
    /// <remarks>
    /// Since this input message provides little data on its output, this
    /// response message is the basis for all.
    /// </remarks>
    /// 
    [ComVisible(false)]
    internal class ProductInformation : AmcResponse
    {
        #region Class data

        /// <summary>
        /// Only used to prefix trace messages.
        /// </summary>
        private const string className = "ProductInformation";
        #endregion Class data

        #region Class properties

        /// <summary>
        /// Gets the control board information.
        /// </summary>
        /// 
        /// <seealso cref="ControlBoard"/>
        public ControlBoard ControlBoard { get; private set; }

        /// <summary>
        /// Gets the product information.
        /// </summary>
        /// 
        /// <seealso cref="Product"/>
        public Product Product { get; private set; }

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
        public ProductInformation(byte[] data, int startIndex, int length)
            : base(data, startIndex, length)
        {
            var methodName = "::ProductInformation";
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
        public ProductInformation(IDeviceMessage message)
            : base(message)
        {
            var methodName = "::ProductInformation(CommonLibrary.Protocol.IDeviceMessage)";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLevel.MethodEntry, className + methodName);
        }

        /// <summary>
        /// Initializes properties.
        /// </summary>
        protected override void InitializeProperties()
        {
            var methodName = "::InitializeProperties";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLevel.MethodEntry, className + methodName);

            base.InitializeProperties();

            // Empty defaults mean the properties are never null, even when the reply is invalid
            // and ProcessResponse skips decoding.
            this.ControlBoard = new ControlBoard();
            this.Product = new Product();
        }

        #endregion Construction, initialization, and disposal

        #region Service methods

        /// <summary>
        /// Process the response.
        /// </summary>
        override protected void ProcessResponse()
        {
            var methodName = "::ProcessResponse";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLevel.MethodEntry, className + methodName);

            base.ProcessResponse();

            // Invalid replies keep the empty ControlBoard and Product objects set up in
            // InitializeProperties.
            if (IsInvalid)
            {
                // nothing more to do...
                return;
            }

            // Both objects are decoded from the same bytes, starting at index 3 (the word-count
            // byte) rather than INDEX_OF_DATA_FIELD. The length is the payload size, 2 bytes per
            // data word.
            this.ControlBoard = new ControlBoard(Data, 3, DataWords * 2);
            this.Product = new Product(Data, 3, DataWords * 2);
        }

        #endregion Service methods
    }
}
