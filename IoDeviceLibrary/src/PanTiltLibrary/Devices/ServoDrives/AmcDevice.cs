using System;
using System.IO;
using System.Diagnostics;
using System.Text;
using System.Threading;

using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.Protocol;
using CommonLibrary.Protocol.JSON;

using PanTiltLibrary.Devices.ServoDrives;
using PanTiltLibrary.Protocol.AMC;
using PanTiltLibrary.Protocol.AMC.Commands;

namespace PanTiltLibrary.Devices.ServoDrives
{
    /// <summary>
    /// Provides a servo drive control device based on an AMC T408 product.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public abstract class AmcDevice : ControlInterfaceDevice, IServoDriveDevice
    {
        /// <summary>
        /// The class name used in trace messages.
        /// </summary>
        private const string className = "AmcServoDriveDevice";

        /// <summary>
        /// The default device description.
        /// </summary>
        public const string DEFAULT_DEVICE_DESCRIPTION = "AMC Servo Drive";

        #region AMC

        private DriveControlWord0 driveControlWord0 = DriveControlWord0.None;
        private DriveControlWord1 driveControlWord1 = DriveControlWord1.None;
        private Int32 positionMeasured = 0;
        private Int32 positionTarget = 0;
        private Int32 positionDemand = 0;
        private Int32 positionLoopError = 0;
        private Int32 positionSummationInput = 0;
        private Int32 positionSummationOffset = 0;
        private Int32 positionIndexCaptureValue = 0;
        private string bootloaderVersion;
        private string firmwareVersion;
        private AccessGroupType accessGroup;
        private DriveStatus driveStatus = null;
        private DriveStatus driveStatusHistory = null;
        private ControlBoard controlBoard = null;
        private Product product = null;

        /// <summary>
        /// Gets the device's boot loader version.
        /// </summary>
        public string BootloaderVersion
        {
            get
            {
                return bootloaderVersion;
            }
            protected set
            {
                if (bootloaderVersion != value)
                {
                    bootloaderVersion = value;
                    OnPropertyChanged("BootloaderVersion");
                }
            }
        }

        /// <summary>
        /// Gets the device's firmware version.
        /// </summary>
        public string FirmwareVersion
        {
            get
            {
                return firmwareVersion;
            }
            protected set
            {
                if (firmwareVersion != value)
                {
                    firmwareVersion = value;
                    OnPropertyChanged("FirmwareVersion");
                }
            }
        }

        /// <summary>
        /// Gets the device's <see cref="AccessGroupType"/>.
        /// </summary>
        public AccessGroupType AccessGroup
        {
            get
            {
                return accessGroup;
            }
            protected set
            {
                if (accessGroup != value)
                {
                    accessGroup = value;
                    OnPropertyChanged("AccessGroup");
                }
            }
        }

        /// <summary>
        /// Gets the <see cref="DriveStatus"/> of the device.
        /// </summary>
        public DriveStatus DriveStatus
        {
            get
            {
                return driveStatus;
            }
            protected set
            {
                if (driveStatus != value)
                {
                    driveStatus = value;
                    // Both flags must be set together: zero velocity alone can be a pause, and a
                    // commanded stop alone can still be decelerating. When a status reading shows
                    // both, the stop state machine is moved straight to STOPPED, even if the
                    // worker loop has not reached its own check.
                    if (((DriveStatus.DriveSystemStatus2.DriveStatus & DriveSystemStatus2.Zero_Velocity) == DriveSystemStatus2.Zero_Velocity) &&
                       ((DriveStatus.DriveSystemStatus3.DriveStatus & DriveSystemStatus3.Commanded_Stop) == DriveSystemStatus3.Commanded_Stop))
                    {
                        // This runs on whatever thread delivers the status response, so
                        // ThreadState can change under the worker loop while it is in any state,
                        // including INITIATE_STOP before the stop word has been sent.
                        ThreadState = AudioStreamThreadStateType.STOPPED;
                    }
                    OnPropertyChanged("DriveStatus");
                }
            }
        }

        /// <summary>
        /// Gets the <see cref="DriveStatus"/> history of the device.
        /// </summary>
        public DriveStatus DriveStatusHistory
        {
            get
            {
                return driveStatusHistory;
            }
            protected set
            {
                if (driveStatusHistory != value)
                {
                    driveStatusHistory = value;
                    OnPropertyChanged("DriveStatusHistory");
                }
            }
        }

        /// <summary>
        /// Gets the device's <see cref="ControlBoard"/> configuration as specified by the manufacturer.
        /// </summary>
        public ControlBoard ControlBoard
        {
            get
            {
                return controlBoard;
            }
            protected set
            {
                if (controlBoard != value)
                {
                    controlBoard = value;
                    OnPropertyChanged("ControlBoard");
                }
            }
        }

        /// <summary>
        /// Gets the device's <see cref="Product"/> configuration as specified by the manufacturer.
        /// </summary>
        public Product Product
        {
            get
            {
                return product;
            }
            protected set
            {
                if (product != value)
                {
                    product = value;
                    OnPropertyChanged("Product");
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the bridge is enabled.
        /// </summary>
        public bool BridgeIsEnabled
        {
            get
            {
                // The bridge counts as enabled only while the Software_Disable bit is clear in the
                // last cached control word 0. This cache is refreshed by a read of control word 0,
                // not by a write.
                return ((DriveControlWord0 & DriveControlWord0.Software_Disable) == DriveControlWord0.None);
            }
        }

        /// <summary>
        /// Gets the <see cref="DriveControlWord0"/> of the device.
        /// </summary>
        public DriveControlWord0 DriveControlWord0
        {
            get
            {
                return driveControlWord0;
            }
            protected set
            {
                if (driveControlWord0 != value)
                {
                    driveControlWord0 = value;
                    OnPropertyChanged("DriveControlWord0");
                }
            }
        }

        /// <summary>
        /// Gets the <see cref="DriveControlWord1"/> of the device.
        /// </summary>
        public DriveControlWord1 DriveControlWord1
        {
            get
            {
                return driveControlWord1;
            }
            protected set
            {
                if (driveControlWord1 != value)
                {
                    driveControlWord1 = value;
                    OnPropertyChanged("DriveControlWord1");
                }
            }
        }

        /// <summary>
        /// Gets the <see cref="positionMeasured"/> of the device.
        /// </summary>
        public Int32 PositionMeasured
        {
            get
            {
                return positionMeasured;
            }
            protected set
            {
                if (positionMeasured != value)
                {
                    positionMeasured = value;
                    OnPropertyChanged("PositionMeasured");
                }
            }
        }

        /// <summary>
        /// Gets the <see cref="PositionTarget"/> of the device.
        /// </summary>
        public Int32 PositionTarget
        {
            get
            {
                return positionTarget;
            }
            protected set
            {
                if (positionTarget != value)
                {
                    positionTarget = value;
                    OnPropertyChanged("PositionTarget");
                }
            }
        }

        /// <summary>
        /// Gets the <see cref="PositionDemand"/> of the device.
        /// </summary>
        public Int32 PositionDemand
        {
            get
            {
                return positionDemand;
            }
            protected set
            {
                if (positionDemand != value)
                {
                    positionDemand = value;
                    OnPropertyChanged("PositionDemand");
                }
            }
        }

        /// <summary>
        /// Gets the <see cref="PositionLoopError"/> of the device.
        /// </summary>
        public Int32 PositionLoopError
        {
            get
            {
                return positionLoopError;
            }
            protected set
            {
                if (positionLoopError != value)
                {
                    positionLoopError = value;
                    OnPropertyChanged("PositionLoopError");
                }
            }
        }

        /// <summary>
        /// Gets the <see cref="PositionSummationInput"/> of the device.
        /// </summary>
        public Int32 PositionSummationInput
        {
            get
            {
                return positionSummationInput;
            }
            protected set
            {
                if (positionSummationInput != value)
                {
                    positionSummationInput = value;
                    OnPropertyChanged("PositionSummationInput");
                }
            }
        }

        /// <summary>
        /// Gets the <see cref="PositionSummationOffset"/> of the device.
        /// </summary>
        public Int32 PositionSummationOffset
        {
            get
            {
                return positionSummationOffset;
            }
            protected set
            {
                if (positionSummationOffset != value)
                {
                    positionSummationOffset = value;
                    OnPropertyChanged("PositionSummationOffset");
                }
            }
        }

        /// <summary>
        /// Gets the <see cref="PositionIndexCaptureValue"/> of the device.
        /// </summary>
        public Int32 PositionIndexCaptureValue
        {
            get
            {
                return positionIndexCaptureValue;
            }
            protected set
            {
                if (positionIndexCaptureValue != value)
                {
                    positionIndexCaptureValue = value;
                    OnPropertyChanged("PositionIndexCaptureValue");
                }
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Default constructor.
        /// </summary>
        public AmcDevice()
            : base()
        {
            string m = "::AmcServoDriveDevice";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEvents.General, className + m);
        }

        #endregion

        #region Public functions
        /// <summary>
        /// Loads option settings.
        /// </summary>
        public override void LoadOptionSettings()
        {
            string m = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Information, TraceEvents.Debug, className + m);

            try
            {
                // Only an empty name gets the "AMC" fallback. An index 216 reply can later replace
                // it with the name reported by the drive.
                if (string.IsNullOrEmpty(DeviceName))
                {
                    DeviceName = "AMC";
                }
                // A description still equal to the built-in default is treated as unset and
                // replaced with the configured default. A description the user has customised is
                // kept.
                if (string.IsNullOrEmpty(DeviceDescription) || (DeviceDescription == DEFAULT_DEVICE_DESCRIPTION))
                {
                    DeviceDescription = DataManager.Instance.SettingDefaultServoDriveDeviceDescription;
                }
                ResponseTimeoutTimerInterval = DataManager.Instance.SettingDefaultResponseTimeout;
                ResponseTimeoutRetries = DataManager.Instance.SettingDefaultRetryAttempts;
                StatusTimerInterval = DataManager.Instance.SettingDefaultStatusTimerInterval;
            }
            catch (Exception e)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, TraceEvents.Exception, className + m + ": Error loading option settings: " + e.ToString());
            }
        }

        /// <summary>
        /// Returns a string representation of the device.
        /// </summary>
        /// <returns>A string representation of the device.</returns>
        public override string ToString()
        {
            string m = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEvents.General, className + m);

            return base.ToString();
        }

        /// <summary>
        /// Stop servo drive movement.
        /// </summary>
        public void Stop()
        {
            // This only requests the stop. The worker loop sends the control-word write on its
            // next pass, which is within about DEFAULT_SLEEP (50 ms) when it is idle in STOPPED.
            ThreadState = AudioStreamThreadStateType.INITIATE_STOP;
        }
        #endregion

        #region ControlInterfaceDevice Overrides
        /// <summary>
        /// Initializes the device properties to their default values.
        /// </summary>
        protected override void InitializeProperties()
        {
            string m = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEvents.General, className + m);

            // This is set before base.InitializeProperties, so the base can still overwrite it.
            // ResponseTimeoutTimerInterval is set afterwards, so it wins over any base default.
            StatusTimerInterval = DEFAULT_STATUS_TIMER_INTERVAL;

            base.InitializeProperties();

            InterfaceDeviceType = ServoDriveTypes.AMC.ToString();

            // Update the default device description.
            if (string.IsNullOrEmpty(DeviceDescription))
            {
                DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
            }

            // Configure the device timing properties.
            ResponseTimeoutTimerInterval = DEFAULT_RESPONSE_TIMEOUT_TIMER_INTERVAL;

            // Initialize device Information properties.
            BootloaderVersion = string.Empty;
            FirmwareVersion = string.Empty;
            // Reserved is only a placeholder until the access-control read reply replaces it.
            AccessGroup = AccessGroupType.Reserved;
            // Non-null empty status objects are needed because the DriveStatus setter and the
            // STOPPING check read nested status words without any null checks.
            DriveStatus = new DriveStatus();
            DriveStatusHistory = new DriveStatus();
            ControlBoard = new ControlBoard();
            Product = new Product();
        }

        /// <summary>
        /// Closes the current device connection and sets the connection state appropriately.
        /// </summary>
        /// <param name="reason">The reason for closing the connection.</param>
        protected override void CloseConnection(string reason)
        {
            string m = "::CloseConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEvents.General, className + m);

            base.CloseConnection(reason);
        }

        /// <summary>
        /// Sends the device-specific startup query commands to determine the device's initial configuration and state.
        /// </summary>
        protected override void StartupQuery()
        {
            string m = "::StartupQuery";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEvents.General, className + m);
            // The startup stopwatch is restarted before the delay and the queued reads, so the
            // measured time includes all of them.
            RestartStartupQueryStopwatch();

            // A week delay before sending additional messages.
            Thread.Sleep(100);

            // Read device information
            base.StartupQuery();
            // These reads are queued in order, and the access-control read queued inside
            // GetFirwmareInformation comes before SetAccessControl. Because index 7 replies set
            // StartupComplete, moving these calls changes when startup is reported complete.
            GetFirwmareInformation();
            GetProductInformation();

            // Set the default access control.
            SetAccessControl();

            // Get the drive status.
            GetDriveStatusHistory();

            // Get the drive control words.
            GetDriveControlWord0();
            GetDriveControlWord1();

            // Get the position values
            GetPositionValues();
        }

        /// <summary>
        /// Raises the DeviceMessageReceived event.
        /// </summary>
        /// <param name="message">The message to include in the DeviceMessageReceivedEventArgs.</param>
        protected override void OnDeviceMessageReceived(IDeviceMessage message)
        {
            string m = "::OnDeviceMessageReceived";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEvents.General, className + m);

            base.OnDeviceMessageReceived(message);
        }

        /// <summary>
        /// Raises the DeviceMessageSent event.
        /// </summary>
        /// <param name="message">The message to include in the DeviceMessageSentEventArgs.</param>
        protected override void OnDeviceMessageSent(IDeviceMessage message)
        {
            string m = "::OnDeviceMessageSent";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEvents.General, className + m);

            base.OnDeviceMessageSent(message);
        }

        /// <summary>
        /// Process the queue of received messages. A message should be received for every command sent.
        /// </summary>
        /// <param name="command">The <see cref="IDeviceCommand"/> which should include the received message.</param>
        protected override void ProcessReceivedMessage(IDeviceCommand command)
        {
            string m = "::ProcessReceivedMessage";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEvents.General, className + m);
            string f;

            try
            {
                // Commands that are not AMC commands, or that have no AMC response, are traced and
                // dropped without firing the received event.
                AmcCommand amcCommand = command as AmcCommand;
                if (amcCommand == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, TraceEvents.Warning, className + m + ": amcCommand == null");
                    return;
                }

                PanTiltLibrary.Protocol.AMC.Responses.AmcResponse amcResponse = amcCommand.Response as PanTiltLibrary.Protocol.AMC.Responses.AmcResponse;
                if (amcResponse == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, TraceEvents.Warning, className + m + ": amcResponse == null");
                    return;
                }

                // Fire MessageReceived event.
                OnDeviceMessageReceived(amcResponse);

                // The received event has already fired at this point, so listeners see invalid
                // responses too, but none of the cached state is changed by them.
                if (amcResponse.IsInvalid)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, TraceEvents.Warning, className + m + ": amcResponse.IsInvalid == true");
                    return;
                }

                // Replies to user-issued commands are only reported through the received event and
                // never update the cached properties, even when their index matches a handled
                // case.
                if (amcCommand.IsUserCommand)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Information, TraceEvents.Debug, className + m + ": custom command response received.");
                    return;
                }

                // The case values are the AMC response indexes. Any index not listed here is only
                // traced and leaves the cached state unchanged.
                switch (amcCommand.Index)
                {
                    case 2:
                        PanTiltLibrary.Protocol.AMC.Responses.DriveStatus driveStatus = new PanTiltLibrary.Protocol.AMC.Responses.DriveStatus(amcResponse);
                        DriveStatus = driveStatus.Registers;
                        break;

                    case 3:
                        PanTiltLibrary.Protocol.AMC.Responses.DriveStatus driveStatusHistory = new PanTiltLibrary.Protocol.AMC.Responses.DriveStatus(amcResponse);
                        DriveStatusHistory = driveStatusHistory.Registers;
                        break;

                    case 7:
                        // Index 7 is shared by the read and the set access-control commands. Only
                        // the read reply carries an access group to parse.
                        if (amcCommand is ReadAccessControl)
                        {
                            PanTiltLibrary.Protocol.AMC.Responses.AccessControl accessControl = new PanTiltLibrary.Protocol.AMC.Responses.AccessControl(amcResponse);
                            AccessGroup = accessControl.AccessGroup;
                        }
                        else
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Information, TraceEvents.Debug, className + m);
                        }
                        // StartupComplete is set by any response with index 7, whether or not it
                        // came from ReadAccessControl. The SetAccessControl command queued during
                        // startup also gives an index 7 reply, so startup is marked complete once
                        // access control has been read or written.
                        StartupComplete = true;
                        break;

                    case 140:
                        PanTiltLibrary.Protocol.AMC.Responses.ProductInformation productInformation = new PanTiltLibrary.Protocol.AMC.Responses.ProductInformation(amcResponse);
                        ControlBoard = productInformation.ControlBoard;
                        Product = productInformation.Product;
                        break;

                    case 216:
                        PanTiltLibrary.Protocol.AMC.Responses.AmcGetDeviceName deviceName = new PanTiltLibrary.Protocol.AMC.Responses.AmcGetDeviceName(amcResponse);
                        DeviceName = deviceName.DeviceName;
                        break;

                    case 1:
                        // Index 1 covers both control words, and the command's offset says which
                        // one it is: 0 for word 0 and 1 for word 1. Any other offset is ignored.
                        if (amcCommand.Offset == 0)
                        {
                            PanTiltLibrary.Protocol.AMC.Responses.DriveControlWord0 driveControlWord0Response = new PanTiltLibrary.Protocol.AMC.Responses.DriveControlWord0(amcResponse);
                            DriveControlWord0 = driveControlWord0Response.DriveControlWord;
                        }
                        else if (amcCommand.Offset == 1)
                        {
                            PanTiltLibrary.Protocol.AMC.Responses.DriveControlWord1 driveControlWord1Response = new PanTiltLibrary.Protocol.AMC.Responses.DriveControlWord1(amcResponse);
                            DriveControlWord1 = driveControlWord1Response.DriveControlWord;
                        }
                        break;

                    case 18:
                        PanTiltLibrary.Protocol.AMC.Responses.PositionValues positionValues = new PanTiltLibrary.Protocol.AMC.Responses.PositionValues(amcResponse);
                        // Seven 32-bit position values make up 28 bytes. A shorter reply leaves
                        // all the cached positions unchanged rather than partly updating them.
                        if (positionValues.DataLength < 28)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Warning, TraceEvents.Warning, className + m + ": invalid PositionValues length");
                        }
                        else
                        {
                            PositionMeasured = positionValues.PositionMeasured;
                            PositionTarget = positionValues.PositionTarget;
                            PositionDemand = positionValues.PositionDemand;
                            PositionLoopError = positionValues.PositionLoopError;
                            PositionSummationInput = positionValues.PositionSummationInput;
                            PositionSummationOffset = positionValues.PositionSummationOffset;
                            PositionIndexCaptureValue = positionValues.PositionIndexCaptureValue;
                            if (holdPositionPending)
                            {
                                holdPositionPending = false;
                                // The cast keeps only the low 16 bits of the 32-bit measured
                                // position. For example, a measurement of 70000 (0x11170) becomes
                                // 4464, and 40000 becomes -25536. Positions outside -32768..32767
                                // therefore command a different target.
                                SetPosition((short)PositionMeasured);
                            }
                        }
                        break;

                    // Index 69 replies are accepted on purpose without any processing, so they do
                    // not show up as unhandled in the trace.
                    case 69:
                        break;

                    case 141:
                        PanTiltLibrary.Protocol.AMC.Responses.AmcGetFirmwareVersion version = new PanTiltLibrary.Protocol.AMC.Responses.AmcGetFirmwareVersion(amcResponse);
                        FirmwareVersion = version.FirmwareVersion;
                        BootloaderVersion = version.BootloaderVersion;
                        // The FPGA image version is read but not stored in any property.
                        string fpgaImageVersion = version.FpgaImageVersion;
                        break;

                    default:
                        string d = ": amcCommand response not handled - " + amcCommand.ToString();
                        Debugging.TRACE_EVENT(TraceEventType.Information, TraceEvents.Debug, className + m + d);
                        break;
                }
            }
            catch (Exception e)
            {
                f = ": Exception caught - " + e.ToString();
                Debugging.TRACE_EVENT(TraceEventType.Error, TraceEvents.Exception, className + m + f);
            }
        }

        /// <summary>
        /// Processes unsolicited messages received by the device and returns the index of the
        /// next character following the processed data in the specified buffer.
        /// </summary>
        /// <param name="dataBuffer">A byte array which contains the received messages.</param>
        /// <param name="startIndex">The index at which to start processing.</param>
        /// <param name="stopIndex">The index at which to stop processing.</param>
        /// <returns>The index of the next character following the processed messages in the buffer.</returns>
        protected override int ProcessUnsolicitedResponse(byte[] dataBuffer, int startIndex, int stopIndex)
        {
            string m = "::ProcessUnsolicitedResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEvents.General, className + m);

            return base.ProcessUnsolicitedResponse(dataBuffer, startIndex, stopIndex);
        }

        /// <summary>
        /// Handles the StatusTimer's Elapsed event by send status request messages to the device.
        /// </summary>
        protected override void HandleStatusTimerElapsed(System.Timers.ElapsedEventArgs e)
        {
            string m = "::HandleStatusTimerElapsed";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEvents.General, className + m);

            // Only the drive status is polled on each timer tick. The control words and positions
            // stay at their last read values until they are requested explicitly.
            GetDriveStatus();
        }
        #endregion

        #region IServoDrive
        /// <summary>
        /// Sets the position of the motor by value of the encoder counts.
        /// </summary>
        /// <param name="encoderCounts">Encoder counts.</param>
        protected void SetPosition(Int16 encoderCounts)
        {
            string m = "::SetPosition";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEvents.General, className + m);

            // encoderCounts is 16-bit, so callers must already fit the position into Int16.
            SetPosition setPosition = new SetPosition(encoderCounts);
            AddCommandToTransmitQueue(setPosition);
        }

        /// <summary>
        /// Sets the velocity of the axis.
        /// </summary>
        protected void SetVelocity(Int16 velocity)
        {
            string m = "::SetVelocity";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEvents.General, className + m);

            PanTiltLibrary.Protocol.AMC.Commands.SetVelocity setVelocity = new PanTiltLibrary.Protocol.AMC.Commands.SetVelocity(velocity);
            AddCommandToTransmitQueue(setVelocity);
        }

        /// <summary>
        /// Gets the status of the drive. 
        /// </summary>
        protected void GetDriveStatus()
        {
            string m = "::GetDriveStatus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEvents.General, className + m);

            DriveStatusRead driveStatusRead = new DriveStatusRead();
            AddCommandToTransmitQueue(driveStatusRead);
        }

        /// <summary>
        /// Gets the history of the drive status.
        /// </summary>
        protected void GetDriveStatusHistory()
        {
            string m = "::GetDriveStatusHistory";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEvents.General, className + m);

            DriveStatusHistoryRead read = new DriveStatusHistoryRead();
            AddCommandToTransmitQueue(read);
        }

        /// <summary>
        /// Clear the drive status history.
        /// </summary>
        protected void ClearDriveStatusHistory()
        {
            string m = "::ClearDriveStatusHistory";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEvents.General, className + m);

            PanTiltLibrary.Protocol.AMC.Commands.DriveStatusHistoryClear clear = new PanTiltLibrary.Protocol.AMC.Commands.DriveStatusHistoryClear();
            AddCommandToTransmitQueue(clear);
        }

        /// <summary>
        /// Gets the product information. 
        /// </summary>
        protected void GetProductInformation()
        {
            string m = "::GetProductInformation";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEvents.General, className + m);

            ProductInformation productInformation = new ProductInformation();
            AddCommandToTransmitQueue(productInformation);
        }

        /// <summary>
        /// Gets the firwmare information. 
        /// </summary>
        protected void GetFirwmareInformation()
        {
            string m = "::GetFirwmareInformation";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEvents.General, className + m);

            FirmwareInformation firmwareInformation = new FirmwareInformation();
            AddCommandToTransmitQueue(firmwareInformation);

            // The access-control read is queued together with the firmware read. Its reply is what
            // marks startup as complete.
            ReadAccessControl readAccessControl = new ReadAccessControl();
            AddCommandToTransmitQueue(readAccessControl);
        }

        /// <summary>
        /// Sets the access control to the default access group.
        /// </summary>
        protected void SetAccessControl()
        {
            string m = "::SetAccessControl";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEvents.General, className + m);

            SetAccessControl setAccessControl = new SetAccessControl();
            AddCommandToTransmitQueue(setAccessControl);
        }

        /// <summary>
        /// Gets the Drive Control Word 0.
        /// </summary>
        protected void GetDriveControlWord0()
        {
            string m = "::GetDriveControlWord0";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEvents.General, className + m);

            DriveControlWord0Read read = new DriveControlWord0Read();
            AddCommandToTransmitQueue(read);
        }

        /// <summary>
        /// Sets the Drive Control Word 0.
        /// </summary>
        /// <param name="driveControlWord">The <see cref="DriveControlWord0"/> to set.</param>
        protected void SetDriveControlWord0(DriveControlWord0 driveControlWord)
        {
            string m = "::SetDriveControlWord0";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEvents.General, className + m);

            DriveControlWord0Write write = new DriveControlWord0Write(driveControlWord);
            AddCommandToTransmitQueue(write);
        }

        /// <summary>
        /// Gets the Drive Control Word 1.
        /// </summary>
        protected void GetDriveControlWord1()
        {
            string m = "::GetDriveControlWord1";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEvents.General, className + m);

            DriveControlWord1Read read = new DriveControlWord1Read();
            AddCommandToTransmitQueue(read);
        }

        /// <summary>
        /// Sets the Drive Control Word 1.
        /// </summary>
        /// <param name="driveControlWord">The <see cref="DriveControlWord1"/> to set.</param>
        protected void SetDriveControlWord1(DriveControlWord1 driveControlWord)
        {
            string m = "::SetDriveControlWord1";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEvents.General, className + m);

            DriveControlWord1Write write = new DriveControlWord1Write(driveControlWord);
            AddCommandToTransmitQueue(write);
        }

        /// <summary>
        /// Gets the Control Loop Configuration. 
        /// </summary>
        protected void GetControlLoopConfig()
        {
            string m = "::GetControlLoopConfig";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEvents.General, className + m);

            GetControlLoopConfig getControlLoopConfig = new GetControlLoopConfig();
            AddCommandToTransmitQueue(getControlLoopConfig);
        }

        /// <summary>
        /// Gets the position values.
        /// </summary>
        protected void GetPositionValues()
        {
            string m = "::GetPositionDemand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEvents.General, className + m);

            PanTiltLibrary.Protocol.AMC.Commands.GetPositionValues getPositionValues = new PanTiltLibrary.Protocol.AMC.Commands.GetPositionValues();
            AddCommandToTransmitQueue(getPositionValues);
        }
        #endregion


        #region Thread
        /// <summary>
        /// Enumeration of available <see cref="AmcDevice.AudioStreamThread"/> states.
        /// </summary>
        public enum AudioStreamThreadStateType
        {
            STOPPED = 0,
            INITIATE_STOP,
            /// <summary>
            /// STOPPING is left by the loop's own check or by the DriveStatus setter, whichever
            /// sees the stopped condition first.
            /// </summary>
            STOPPING,
            /// <summary>
            /// S_SHUTDOWN ends the loop after the current pass. Nothing sets this state in the code
            /// shown.
            /// </summary>
            S_SHUTDOWN
        };

        /// <summary>
        /// Gets the thread priority of the AmcDevice's AudioStreamThread.
        /// </summary>
        private const ThreadPriority AUDIO_STREAM_THREAD_PRIORITY = ThreadPriority.AboveNormal;

        /// <summary>
        /// The default (minimum) interval (milliseconds) between data requests.
        /// </summary>
        private const int DEFAULT_SLEEP = 50;

        /// <summary>
        /// DELAY_AFTER_STOP is not referenced in the code shown.
        /// </summary>
        private const int DELAY_AFTER_STOP = 500;

        /// <summary>
        /// Indicator of whether the AudioStreamThread should continue running.
        /// </summary>
        private bool stayAlive = false;

        /// <summary>
        /// Gets or sets the AudioStreamThread's working state.
        /// </summary>
        private AudioStreamThreadStateType threadState = AudioStreamThreadStateType.STOPPED;

        /// <summary>
        /// Define a stopwatch instance when needed.
        /// </summary>
        private Stopwatch stopwatch = null;

        /// <summary>
        /// Set when a hold position is to be commanded from the next position values reply.
        /// </summary>
        private volatile bool holdPositionPending = false;

        /// <summary>
        /// Gets/sets the state of the AudioStreamThread.
        /// </summary>
        public AudioStreamThreadStateType ThreadState
        {
            get
            {
                return threadState;
            }
            set
            {
                if (threadState != value)
                {
                    threadState = value;
                    OnPropertyChanged("ThreadState");
                }
            }
        }

        /// <summary>
        /// Spawned by the main thread to read/write/process messages for the connection.
        /// </summary>
        /// <remarks>Use the <see cref="AmcDevice.ThreadState"/> property to control the thread state.</remarks>
        private void audioStreamThread_DoWork()
        {
            string m = "::audioStreamThread_DoWork";

            Debugging.TRACE_EVENT(TraceEventType.Start, (int)TraceEvents.Start, EndpointDescription + ": " + className + m);

            string f;

            // Initialize the stayAlive flag;
            stayAlive = true;

            // Define and start a timer but hasn't started - instantiate the Stopwatch instance.
            stopwatch = new Stopwatch();

            // Set the AudioStreamThread thread state.
            ThreadState = AudioStreamThreadStateType.STOPPED;

            try
            {
                // Loop the AudioStreamThread
                while (stayAlive)
                {
                    switch (ThreadState)
                    {
                        case AudioStreamThreadStateType.STOPPED:
                            Thread.Sleep(DEFAULT_SLEEP);
                            break;

                        case AudioStreamThreadStateType.INITIATE_STOP:
                            // Stop the drive.
                            SetDriveControlWord0(DriveControlWord0 | DriveControlWord0.Commanded_Stop);
                            // This moves on immediately without waiting for the write to be
                            // acknowledged. The STOPPING state then works out completion from
                            // status readings alone.
                            ThreadState = AudioStreamThreadStateType.STOPPING;
                            break;

                        case AudioStreamThreadStateType.STOPPING:
                            // The loop polls the cached DriveStatus rather than waiting on a
                            // reply. The cache is only refreshed when a status response arrives
                            // through ProcessReceivedMessage, so every pass that finds the drive
                            // still moving queues another status read.
                            if (((DriveStatus.DriveSystemStatus2.DriveStatus & DriveSystemStatus2.Zero_Velocity) == DriveSystemStatus2.Zero_Velocity) &&
                                ((DriveStatus.DriveSystemStatus3.DriveStatus & DriveSystemStatus3.Commanded_Stop) == DriveSystemStatus3.Commanded_Stop))
                            {
                                // This read is only queued here and its reply arrives
                                // asynchronously, so the hold position is commanded when that
                                // reply is processed, using the freshly measured position.
                                holdPositionPending = true;
                                GetPositionValues();
                                // Going back to STOPPED ends polling. A later Stop() call is
                                // needed to issue another commanded stop.
                                ThreadState = AudioStreamThreadStateType.STOPPED;
                            }
                            else
                            {
                                // While still moving, the status is requested again and the loop
                                // waits about 100 ms. Each pass queues one status command, so this
                                // limits how fast the transmit queue fills.
                                GetDriveStatus();
                                Thread.Sleep(100);
                            }
                            break;

                        case AudioStreamThreadStateType.S_SHUTDOWN:
                            // Exclucde the AudioStreamThread loop.
                            this.stayAlive = false;
                            break;

                        default:
                            // Shouldn't reach here.
                            f = ": Invalid state: " + ThreadState.ToString();
                            Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEvents.Exception, EndpointDescription + ": " + className + m + f);
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                f = e.ToString();
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEvents.Exception, EndpointDescription + ": " + className + m + f);
            }

            Debugging.TRACE_EVENT(TraceEventType.Stop, (int)TraceEvents.Stop, EndpointDescription + ": " + className + m);
        }
        #endregion
    }
}
