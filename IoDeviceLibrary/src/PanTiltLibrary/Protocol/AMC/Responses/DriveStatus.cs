using System;
using System.Runtime.InteropServices;

namespace PanTiltLibrary.Protocol.AMC.Responses
{
    using CommonLibrary;
    using CommonLibrary.Protocol;
    using PanTiltLibrary.Protocol.AMC;

    /// <summary>
    /// Encapsulates an AMC drive status response message.
    /// </summary>
    [ComVisible(false)]
    public class DriveStatus : AmcResponse
    {
        #region Class data

        /// <summary>
        /// This trace prefix says ActiveConfigurationStatus, not DriveStatus, so logs from this
        /// class carry that name.
        /// </summary>
        private const string className = "ActiveConfigurationStatus";

        #region message data

        #region constant message lengths

        /// <summary>
        /// Data length of a drive status response message.
        /// </summary>
        private const int DATA_LENGTH = 0x12; // 18 bytes;

        #endregion constant message lengths

        #endregion message data

        #endregion Class data

        #region Class properties

        /// <summary>
        /// Gets the drive status registers.
        /// </summary>
        public Protocol.AMC.DriveStatus Registers { get; protected set; }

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
        public DriveStatus(byte[] data, int startIndex, int length)
            : base(data, startIndex, length)
        {
            var methodName = "::ActiveConfigurationStatus";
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
        public DriveStatus(IDeviceMessage message)
            : base(message)
        {
            var methodName = "::ActiveConfigurationStatus(CommonLibrary.Protocol.IDeviceMessage)";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLevel.MethodEntry, className + methodName);
        }
        #endregion Construction, initialization, and disposal

        #region Service methods

        /// <summary>
        /// String conversion.
        /// </summary>
        /// 
        /// <returns>
        /// This instance contents string.
        /// </returns>
        public override string ToString()
        {
            var methodName = "::ToString";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLevel.MethodEntry, className + methodName);

            // An invalid reply prints "Invalid" and never touches the registers.
            if (IsInvalid)
            {
                return "Invalid";
            }

            System.Text.StringBuilder message = new System.Text.StringBuilder();

            // If building the text throws, the error is traced and whatever lines were already
            // appended are returned.
            try
            {
                message.Append(Registers.DriveBridgeStatus.ToString() + Environment.NewLine);
                message.Append(Registers.DriveProtectionStatus.ToString() + Environment.NewLine);
                message.Append(Registers.SystemProtectionStatus.ToString() + Environment.NewLine);
                message.Append(Registers.DriveSystemStatus1.ToString() + Environment.NewLine);
                message.Append(Registers.DriveSystemStatus2.ToString() + Environment.NewLine);
                message.Append(Registers.DriveSystemStatus3.ToString() + Environment.NewLine);
                message.Append(Registers.ActiveConfigurationStatus.ToString() + Environment.NewLine);
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, Debugging.TraceLevel.Fault, className + methodName + ": " + ex.ToString());
            }

            return message.ToString();
        }

        /// <summary>
        /// Initializes the class' data and properties.
        /// </summary>
        protected override void InitializeProperties()
        {
            var methodName = "::InitializeProperties";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLevel.MethodEntry, className + methodName);

            base.InitializeProperties();

            // Default registers ensure Registers is never null, even when the reply is invalid.
            Registers = new Protocol.AMC.DriveStatus();
        }

        /// <summary>
        /// Process the received data.
        /// </summary>
        protected override void ProcessResponse()
        {
            var methodName = "::ProcessResponse";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLevel.MethodEntry, className + methodName);

            base.ProcessResponse();

            if (IsInvalid)
            {
                // nothing further to do...
                return;
            }

            // Passes DataLength as the end position. DriveStatus reads registers while a full
            // two-byte word fits between INDEX_OF_DATA_FIELD and that end.
            Registers = new Protocol.AMC.DriveStatus(Data, INDEX_OF_DATA_FIELD, DataLength);
        }

        #endregion Service methods
    }
}
