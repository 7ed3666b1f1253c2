using System;
using System.Runtime.InteropServices;

namespace PanTiltLibrary.Protocol.AMC.Responses
{
    using CommonLibrary;
    using CommonLibrary.Protocol;

    /// <summary>
    /// Encapsulates an <see cref="PanTiltLibrary.Protocol.AMC.ReadVersions"/> response message.
    /// </summary>
    [ComVisible(false)]
    internal class AmcGetFirmwareVersion : AmcResponse
    {
        #region Class data

        /// <summary>
        /// Only used to prefix trace messages.
        /// </summary>
        private const string className = "AmcGetFirmwareVersion";

        #endregion Class data

        #region Class properties

        /// <summary>
        /// Gets the firmware version.
        /// </summary>
        /// 
        /// <seealso cref="FirmwareVersion"/>
        public string FirmwareVersion { get; private set; }

        /// <summary>
        /// Gets the bootloader version.
        /// </summary>
        /// 
        /// <seealso cref="BootloaderVersion"/>
        public string BootloaderVersion { get; private set; }

        /// <summary>
        /// Gets the FPGA image version.
        /// </summary>
        /// 
        /// <seealso cref="FpgaImageVersion"/>
        public string FpgaImageVersion { get; private set; }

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
        public AmcGetFirmwareVersion(byte[] data, int startIndex, int length)
            : base(data, startIndex, length)
        {
            var methodName = "::AmcGetFirmwareVersion";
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
        public AmcGetFirmwareVersion(IDeviceMessage message)
            : base(message)
        {
            var methodName = "::AmcGetFirmwareVersion(CommonLibrary.Protocol.IDeviceMessage)";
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

            // Starts empty because ProcessResponse appends characters to these strings.
            FirmwareVersion = string.Empty;
            BootloaderVersion = string.Empty;
            FpgaImageVersion = string.Empty;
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

            // The payload is three fixed 32-byte text fields, 96 bytes in all, read in the order
            // firmware, bootloader, FPGA image.
            int index = INDEX_OF_DATA_FIELD;
            // Nothing here checks DataLength, so a reply shorter than 96 payload bytes reads
            // whatever is in Data beyond the message.
            int last = index + 32;

            while (index < last)
            {
                char value = (char)Data[index++];

                // Control characters, including NUL padding, are dropped wherever they occur, not
                // just at the end of a field.
                if (value > 31)
                {
                    FirmwareVersion += value.ToString();
                }
            }

            // Moves the limit forward 32 bytes. index has already reached the old limit, so the
            // fields sit back to back.
            last += 32;
            while (index < last)
            {
                char value = (char)Data[index++];

                if (value > 31)
                {
                    BootloaderVersion += value.ToString();
                }
            }

            // Third field, covering bytes 68 to 99 of the data portion.
            last += 32;
            while (index < last)
            {
                char value = (char)Data[index++];

                if (value > 31)
                {
                    FpgaImageVersion += value.ToString();
                }
            }
        }

        #endregion Service methods
    }
}
