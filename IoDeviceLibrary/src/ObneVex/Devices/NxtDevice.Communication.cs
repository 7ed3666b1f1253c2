/*
 * Sets up and runs the message traffic of a pan-tilt device that is reached through an
 * encapsulated mass-notification protocol. InitializeProperties sets defaults and per-model limit
 * tables once. StartupQuery clears runtime state on each startup and sends a series of read
 * queries, and the status timer polls through QueryStatus. Outgoing MoxaCommands are wrapped in
 * PanTiltEncapsulatedCommand before queuing. Incoming encapsulated responses are unwrapped,
 * rebuilt as a MoxaResponse or NAK response, and passed through processMoxaCommand to
 * ProcessMoxaResponse. OnDeviceMessageSent shortens the status polling interval during a reset or
 * a move, saving the previous interval in moxaStatusTimerInterval.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Xml.Serialization;
using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using CommonLibrary.Protocol;
using ObneVex.Protocol.Telvotec;
using MassNotificationLibrary.Protocol.Telvotec.Commands;
using MassNotificationLibrary.Protocol.Telvotec.Responses;
using PanTiltLibrary.Devices;
using PanTiltLibrary.Protocol.Telvotec;

namespace ObneVex.Devices
{
    public partial class NxtDevice : NxtBoardControlledDevice, IPanTiltDevice, IPanTiltController
	{
		#region Initialization

        /// <summary>
        /// Runs at construction. The three status interval fields are assigned before
        /// base.InitializeProperties, so they already hold values while the base runs. Every member
        /// set after the base call overrides whatever the base may have assigned to it, for example
        /// DeviceDescription.
        /// </summary>
        protected override void InitializeProperties()
        {
            string methodName = @"::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CPU_PROFILE_METHOD_EVENT, className + methodName);

            ////////////////////////////////////////////
            // IPanTiltDevice property initializtions //
            ////////////////////////////////////////////
            this.moxaStatusTimerInterval = DEFAULT_STATUS_TIMER_INTERVAL;
            this.moxaStatusTimerIntervalWhileMoving = MOXA_STATUSTIMER_INTERVAL_WHILE_MOVING;
            this.moxaStatusTimerIntervalWhileReseting = MOXA_STATUSTIMER_INTERVAL_WHILE_RESETING;

            base.InitializeProperties();

            this.DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;

            this.waitForOneMoreGetPositionAndMoveStatusResponse = false;
            this.restoringDefaults = false;
            this.ResponseTimeoutTimerInterval = DEFAULT_RESPONSE_TIMEOUT_TIMER_INTERVAL;

            this.WebPagePort = MOXA_WEB_APP_PORT;
            this.FtpPort = MOXA_FTP_PORT;
            this.TelnetPort = MOXA_TELNET_PORT;

            this.jog = new JogType();
            this.offsetCoordinates = new CoordinatesFloatType();
            this.offsetCoordinatesRaw = new CoordinatesRawType();
            this.absoluteCoordinates = new CoordinatesFloatType();
            // The list constructor only reserves SETPOINT_COUNT slots and leaves the count at
            // zero. The list contents are left to clearSetpoints on the next line.
            this.setpoints = new List<CoordinatesFloatType>(SETPOINT_COUNT);
            this.clearSetpoints();
            // Soft limits and limit switches come from the same factory, and all four bounds of
            // each start at zero.
            this.softLimits = CreateSoftLimits(0, 0, 0, 0);
            this.limitSwitches = CreateSoftLimits(0, 0, 0, 0);
            // Raw offsets start at 0, clamped to ±10700 for pan and ±9500 for tilt. These are the
            // same bounds as the offsetRaw*1000RX fields set further down.
            this.offsetAngleRaw = new CoordinatesRawType( (int)new ConstrainedIntegerType(0, -10700, 10700), (int)new ConstrainedIntegerType(0, -9500, 9500) );
            // The float offset is built from the raw one. The raw value and the raw minimum and
            // maximum of each axis all go through ConvertRawAngleToFloat, so the float bounds
            // follow the raw bounds. Changing the raw limits on the line above is enough to move
            // both.
            this.offsetAngle = new CoordinatesFloatType( (float)new ConstrainedFloatType( PanTiltLibrary.Protocol.Telvotec.MoxaResponse.ConvertRawAngleToFloat(this.OffsetAngleRaw.Pan), PanTiltLibrary.Protocol.Telvotec.MoxaResponse.ConvertRawAngleToFloat(this.OffsetAngleRaw.Pan.Minimum), PanTiltLibrary.Protocol.Telvotec.MoxaResponse.ConvertRawAngleToFloat(this.OffsetAngleRaw.Pan.Maximum) ), (float)new ConstrainedFloatType( PanTiltLibrary.Protocol.Telvotec.MoxaResponse.ConvertRawAngleToFloat(this.OffsetAngleRaw.Tilt), PanTiltLibrary.Protocol.Telvotec.MoxaResponse.ConvertRawAngleToFloat(this.OffsetAngleRaw.Tilt.Minimum), PanTiltLibrary.Protocol.Telvotec.MoxaResponse.ConvertRawAngleToFloat(this.OffsetAngleRaw.Tilt.Maximum) ) );
            this.InvertedStatus = false;
            this.MoveStatus = false;
            this.machineStatus = new MachineStatusType();
            this.SerialNumber = @"UNKNOWN";
            this.FirmwareRevision = @"UNKNOWN";
            this.MachineName = @"UNKNOWN";
            this.panDriveDetailStatus = new ClearPathDriveDetailStatusType();
            this.tiltDriveDetailStatus = new ClearPathDriveDetailStatusType();
            this.speedLimits = new SpeedLimitsType();
            // Read through the SpeedLimits property right after speedLimits is replaced, so the
            // desired limits start from the fresh default and not from any earlier value.
            this.desiredSpeedLimits = this.SpeedLimits;
            this.accelerationLimits = new AccelerationLimitsType();
            this.decelerationLimits = new AccelerationLimitsType();
            this.MachineSpeedLimits = new PhysicsLimitType();
            this.MachineAccelerationLimits = new PhysicsLimitType();
            this.MachineDecelerationLimits = new PhysicsLimitType();
            this.InternalIpPortPingResponseIsValid = false;
            this.ErrorStatus = PanTiltLibrary.Devices.MoxaDevice.PanTiltErrorStatusType.None;
            this.RemotePort = MOXA_PAN_TILT_COMMAND_PORT;
            this.PanTiltServoDrive = PanTiltServoDriveType.Clearpath_SC;
            this.TourIsRunning = false;

            // Starts as a failure result, so a status read before any firmware update has finished
            // reports failure rather than success.
            this.firmwareUpdateResult = MoxaFirmwareUpdateResultType.Unknown_failure;

            // Stow points pan at 0 and tilt at -90. CloseConnection compares the current offset
            // coordinates against this value.
            this.stowCoordinates = new CoordinatesFloatType(0.0f,    -90.0f);
            this.homeCoordinates = new CoordinatesFloatType(0.0f,     0.0f);

            this.LimitsTestStatus = LimitSwitchTestStatusType.Not_running;

            //////////////////////////////////////////
            // IPanTiltDevice field initializtions  //
            //////////////////////////////////////////
            // 2s timeout
            this.limitSwitchTestTimer = new System.Timers.Timer( 2000 );
            // With AutoReset false the 2000 ms timer fires once per Start. Setting Enabled to
            // false and calling Stop keeps it idle until a limit switch test starts it.
            this.limitSwitchTestTimer.AutoReset = false;
            this.limitSwitchTestTimer.Enabled = false;
            this.limitSwitchTestTimer.Stop( );
            this.limitSwitchTestTimer.Elapsed += new System.Timers.ElapsedEventHandler( limitSwitchTestTimer_Elapsed );

            // The firmware update and file delete workers allow cancellation and report no
            // progress. Their completion handlers are attached here once, so they are not attached
            // again on reconnect.
            this.backgroundWorkerFirmwareUpdate = new System.ComponentModel.BackgroundWorker( );
            this.backgroundWorkerFirmwareUpdate.WorkerReportsProgress = false;
            this.backgroundWorkerFirmwareUpdate.WorkerSupportsCancellation = true;
            this.backgroundWorkerFirmwareUpdate.DoWork += new System.ComponentModel.DoWorkEventHandler( backgroundWorkerFirmwareUpdate_DoWork );
            this.backgroundWorkerFirmwareUpdate.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler( backgroundWorkerFirmwareUpdate_RunWorkerCompleted );

            this.backgroundWorkerFileDelete = new System.ComponentModel.BackgroundWorker( );
            this.backgroundWorkerFileDelete.WorkerReportsProgress = false;
            this.backgroundWorkerFileDelete.WorkerSupportsCancellation = true;
            this.backgroundWorkerFileDelete.DoWork += new System.ComponentModel.DoWorkEventHandler( backgroundWorkerFileDelete_DoWork );
            this.backgroundWorkerFileDelete.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler( backgroundWorkerFileDelete_RunWorkerCompleted );

            this.DeviceResetTimerInterval = MOXA_RESET_TIME;

            this.StowOnClose = false;
            this.LastRawResponse = string.Empty;

            this.PelcoPort = 0;

            this.extendedVersionInformation = new ExtendedVersionInformation();

            // Raw limit tables for the 1000RX and 500RX models. The 500RX tilt range is
            // asymmetric: -9000 to 4500 for soft limits, against ±9500 for the 1000RX.
            this.softlimitRawPanMaximum1000RX = 21000;
            this.softlimitRawPanMinimum1000RX = -21000;
            this.softlimitRawTiltMaximum1000RX = 9500;
            this.softlimitRawTiltMinimum1000RX = -9500;
            this.softlimitRawPanMaximum500RX = 18000;
            this.softlimitRawPanMinimum500RX = -18000;
            this.softlimitRawTiltMaximum500RX = 4500;
            this.softlimitRawTiltMinimum500RX = -9000;

            this.offsetRawPanMaximum1000RX = 10700;
            this.offsetRawPanMinimum1000RX = -10700;
            this.offsetRawTiltMaximum1000RX = 9500;
            this.offsetRawTiltMinimum1000RX = -9500;
            this.offsetRawPanMaximum500RX = 10700;
            this.offsetRawPanMinimum500RX = -10700;
            this.offsetRawTiltMaximum500RX = 4500;
            this.offsetRawTiltMinimum500RX = -9000;

            this.speedPanMaximum1000RX = 60.0f;
            this.speedTiltMaximum1000RX = 60.0f;
            this.speedPanMaximum500RX = 60.0f;
            this.speedTiltMaximum500RX = 60.0f;

            this.accelerationPanMaximum1000RX = DEFAULT_MAXIMUM_PAN_ACCELERATION;
            this.accelerationTiltMaximum1000RX = 60.0f;
            this.accelerationPanMaximum500RX = 60.0f;
            this.accelerationTiltMaximum500RX = 60.0f;

            this.decelerationPanMaximum1000RX = DEFAULT_MAXIMUM_PAN_ACCELERATION;
            this.decelerationTiltMaximum1000RX = 60.0f;
            this.decelerationPanMaximum500RX = 60.0f;
            this.decelerationTiltMaximum500RX = 60.0f;

            // The NXT tables copy the 500RX values. Pan acceleration and deceleration are the
            // exceptions: they are set to 60 directly, which currently equals the 500RX value
            // anyway. NXT soft limits therefore run from -18000 to 18000 on pan and from -9000 to
            // 4500 on tilt.
            this.softlimitRawPanMaximumNXT = this.softlimitRawPanMaximum500RX;
            this.softlimitRawPanMinimumNXT = this.softlimitRawPanMinimum500RX;
            this.softlimitRawTiltMaximumNXT = this.softlimitRawTiltMaximum500RX;
            this.softlimitRawTiltMinimumNXT = this.softlimitRawTiltMinimum500RX;
            this.offsetRawPanMaximumNXT = this.offsetRawPanMaximum500RX;
            this.offsetRawPanMinimumNXT = this.offsetRawPanMinimum500RX;
            this.offsetRawTiltMaximumNXT = this.offsetRawTiltMaximum500RX;
            this.offsetRawTiltMinimumNXT = this.offsetRawTiltMinimum500RX;
            this.speedPanMaximumNXT = this.speedPanMaximum500RX;
            this.speedTiltMaximumNXT = this.speedTiltMaximum500RX;
            this.accelerationPanMaximumNXT = 60.0f;
            this.accelerationTiltMaximumNXT = this.accelerationTiltMaximum500RX;
            this.decelerationPanMaximumNXT = 60.0f;
            this.decelerationTiltMaximumNXT = this.decelerationTiltMaximum500RX;

			// The active limit tuples start from the 1000RX tables, not the NXT ones. For example,
			// the pan soft limit minimum starts at -21000 even though the NXT table says -18000.
			this.softlimitMinimumRaw = new PanTiltTuple< int, int >( this.softlimitRawPanMinimum1000RX, this.softlimitRawTiltMinimum1000RX );
			this.softlimitMaximumRaw = new PanTiltTuple< int, int >( this.softlimitRawPanMaximum1000RX, this.softlimitRawTiltMaximum1000RX );
			this.offsetMaximumRaw = new PanTiltTuple< int, int >( this.offsetRawPanMaximum1000RX, this.offsetRawTiltMaximum1000RX );
			this.offsetMinimumRaw = new PanTiltTuple< int, int >( this.offsetRawPanMinimum1000RX, this.offsetRawTiltMinimum1000RX );
			this.speedMaximum = new PanTiltTuple<float, float>(this.speedPanMaximum1000RX, this.speedTiltMaximum1000RX);
			this.accelerationMaximum = new PanTiltTuple< float, float >( this.accelerationPanMaximum1000RX, this.accelerationTiltMaximum1000RX );
			this.decelerationMaximum = new PanTiltTuple< float, float >( this.decelerationPanMaximum1000RX, this.decelerationTiltMaximum1000RX );
            // The class name doubles as the closing element name for XML reading.
            this.ReadXmlEndElementName = className;

            //////////////////////////////////////////
            // IPanTiltDevice field initializtions  //
            //////////////////////////////////////////
            this.lastPanAbsoluteValue   = 0.0f;
            this.lastTiltAbsoluteValue  = 0.0f;

            this.lastPanSpeedLimitsValue   = 0.0f;
            this.lastTiltSpeedLimitsValue  = 0.0f;

            this.MonitorPanDriveCurrent = false;
            this.MonitorTiltDriveCurrent = false;
            this.PanDriveCurrent = 0.0;
            this.TiltDriveCurrent = 0.0;

            this.MonitorPanDriveHealth = false;
            this.MonitorTiltDriveHealth = false;
            this.PanDriveHealth = 0.0;
            this.TiltDriveHealth = 0.0;

			this.factoryOriginRaw = new CoordinatesRawType( );
			this.factoryOrigin = new PanTiltTuple< float, float >( 0.0f, 0.0f );

            // The capacity of 20 only presizes these queues. Queue<T> keeps growing past it as
            // entries are added.
            this.statusMessageLog = new Queue< string >( 20 );
            this.statusTimeStampLog = new Queue< DateTime >( 20 );

            // Math.Max puts a floor of 50 under the minimum SPL. GainMinimum is the minimum minus
            // the maximum, so it is zero or negative whenever the maximum is at least the minimum.
            // For example, a minimum of 50 and a maximum of 120 give -70.
            this.MinimumSplAtOneMeter = Math.Max( MINIMUM_NXT_SPL_AT_1_METER_DB, 50 );
            this.MaximumSplAtOneMeter = MAXIMUM_NXT_SPL_AT_1_METER_DB;
            this.GainMinimum = (int)( this.MinimumSplAtOneMeter - this.MaximumSplAtOneMeter);


            // Runs after all the defaults above have been assigned.
            LoadOptionSettings();
        }

		#endregion

		#region NetworkSocketDevice

		/// <summary>
		/// Stops any running limit switch test before anything else happens.
		/// </summary>
		protected override void CloseConnection(string reason)
		{
			string methodName = @"::CloseConnection";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.CPU_PROFILE_METHOD_EVENT, className + methodName);
			
			this.stopLimitsTest();

			// A stow move is attempted only when still connected, StowOnClose is set, and the
			// offset coordinates differ from the stow coordinates. It comes before
			// base.CloseConnection, so the command goes out while the connection is still open.
			if( !this.NotConnected && this.StowOnClose && OffsetCoordinates != this.StowCoordinates ) {
				try {
					this.MoveToStow();
				} catch(Exception ex) {
					// A failed stow is only logged, so the connection is closed regardless.
					Debugging.TRACE_EVENT(TraceEventType.Error, CommonLibrary.Debugging.TRACE_ERROR_ID, className + methodName + @": " + ex.Message);
				}
			}

		    base.CloseConnection(reason);
		}
		
		/// <summary>
		/// Runs base.StartupQuery first and then clears the runtime state. Unlike
		/// InitializeProperties, it writes several backing fields directly (invertedStatus,
		/// serialNumber, errorStatus and so on) instead of going through their properties. Ports,
		/// timers, workers and the per-model limit tables are not touched here.
		/// </summary>
		protected override void StartupQuery()
		{
            string methodName = @"::StartupQuery";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CPU_PROFILE_METHOD_EVENT, className + methodName);

            base.StartupQuery();
            ////////////////////////////////////////////
            // IPanTiltDevice property initialization //
            ////////////////////////////////////////////
            this.waitForOneMoreGetPositionAndMoveStatusResponse = false;
            this.restoringDefaults = false;

            this.jog = new JogType();
            this.offsetCoordinates = new CoordinatesFloatType();
            this.offsetCoordinatesRaw = new CoordinatesRawType();
            this.absoluteCoordinates = new CoordinatesFloatType();
            this.setpoints = new List<CoordinatesFloatType>(SETPOINT_COUNT);
            this.clearSetpoints();
            this.softLimits = CreateSoftLimits(0, 0, 0, 0);
            this.limitSwitches = CreateSoftLimits(0, 0, 0, 0);
            this.offsetAngleRaw = new CoordinatesRawType( (int)new ConstrainedIntegerType(0, -10700, 10700), (int)new ConstrainedIntegerType(0, -9500, 9500) );
            this.offsetAngle = new CoordinatesFloatType( (float)new ConstrainedFloatType( PanTiltLibrary.Protocol.Telvotec.MoxaResponse.ConvertRawAngleToFloat(this.OffsetAngleRaw.Pan), PanTiltLibrary.Protocol.Telvotec.MoxaResponse.ConvertRawAngleToFloat(this.OffsetAngleRaw.Pan.Minimum), PanTiltLibrary.Protocol.Telvotec.MoxaResponse.ConvertRawAngleToFloat(this.OffsetAngleRaw.Pan.Maximum) ), (float)new ConstrainedFloatType( PanTiltLibrary.Protocol.Telvotec.MoxaResponse.ConvertRawAngleToFloat(this.OffsetAngleRaw.Tilt), PanTiltLibrary.Protocol.Telvotec.MoxaResponse.ConvertRawAngleToFloat(this.OffsetAngleRaw.Tilt.Minimum), PanTiltLibrary.Protocol.Telvotec.MoxaResponse.ConvertRawAngleToFloat(this.OffsetAngleRaw.Tilt.Maximum) ) );
            this.invertedStatus = false;
            this.moveStatus = false;
            this.machineStatus = new MachineStatusType();
            this.serialNumber = @"UNKNOWN";
            this.firmwareRevision = @"UNKNOWN";
            this.machineName = @"UNKNOWN";
            this.panDriveDetailStatus = new ClearPathDriveDetailStatusType();
            this.tiltDriveDetailStatus = new ClearPathDriveDetailStatusType();
            this.speedLimits = new SpeedLimitsType();
            this.desiredSpeedLimits = this.SpeedLimits;
            this.accelerationLimits = new AccelerationLimitsType();
            this.decelerationLimits = new AccelerationLimitsType();
            this.MachineSpeedLimits = new PhysicsLimitType();
            this.MachineAccelerationLimits = new PhysicsLimitType();
            this.MachineDecelerationLimits = new PhysicsLimitType();
            this.internalIpPortPingResponseIsValid = false;
            this.errorStatus = PanTiltLibrary.Devices.MoxaDevice.PanTiltErrorStatusType.None;
            this.panTiltServoDrive = PanTiltServoDriveType.Clearpath_SC;
            this.tourIsRunning = false;

            this.firmwareUpdateResult = MoxaFirmwareUpdateResultType.Unknown_failure;

            this.limitsTestStatus = LimitSwitchTestStatusType.Not_running;


            //////////////////////////////////////////
            // IPanTiltDevice field initialization  //
            //////////////////////////////////////////
            this.lastRawResponse = string.Empty;

            this.extendedVersionInformation = new ExtendedVersionInformation();

            this.lastPanAbsoluteValue   = 0.0f;
            this.lastTiltAbsoluteValue  = 0.0f;

            this.lastPanSpeedLimitsValue   = 0.0f;
            this.lastTiltSpeedLimitsValue  = 0.0f;

            this.panDriveCurrent = 0.0;
            this.tiltDriveCurrent = 0.0;
            this.panDriveHealth = 0.0;
            this.tiltDriveHealth = 0.0;

            // The reads are sent only after the state reset above, so the reset cannot wipe values
            // delivered by their responses. They cover serial number and firmware, machine name,
            // speed, acceleration and deceleration limits, offset angle and inverted status.
            this.GetMachineSerialNumberAndFirmwareRevision();
            this.ReadMachineName();
            this.ReadMachineSpeedLimits();
            this.ReadMachineAccelerationLimits();
            this.ReadMachineDecelerationLimits();
            this.ReadOffsetAngle();
            this.ReadInvertedStatus();
		}

        /// <summary>
        /// Each poll runs the base status query first and then GetStatus.
        /// </summary>
        public override void QueryStatus()
        {
            string methodName = @"::QueryStatus";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CPU_PROFILE_METHOD_EVENT, className + methodName);

            base.QueryStatus();
            this.GetStatus();
        }

		#endregion

		#region NXT PanTilt

        protected void ReadAllSoftLimits()
        {
            string methodName = @"::ReadAllSoftLimits";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CPU_PROFILE_METHOD_EVENT, className + methodName);

            // Elmo drives get one ReadSoftLimit per AxisDirectionType value. GetNames followed by
            // Parse turns each declared name back into its enum value. Any other drive sends the
            // single GetAllSoftLimits query instead.
            if (this.PanTiltServoDrive == PanTiltServoDriveType.Elmo)
            {
                string[] names = System.Enum.GetNames( typeof( AxisDirectionType ) );
                for(int i=0; i < names.Length; i++)
                {
                    AxisDirectionType axisDirection = (AxisDirectionType)System.Enum.Parse(typeof(AxisDirectionType), names[i]);
                    this.ReadSoftLimit(axisDirection);
                }
            }
            else
            {
                // Ems2dq uses only one query command per axis
                this.GetAllSoftLimits();
            }
        }

		#endregion

        #region EzIpControl

        protected override void OnDeviceMessageReceived(CommonLibrary.Protocol.IDeviceMessage message)
        {
           string methodName = @"::OnDeviceMessageReceived";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CPU_PROFILE_METHOD_EVENT, className + methodName);

            // Only traces; all handling is left to the base.
            base.OnDeviceMessageReceived(message);
        }

        protected override void OnDeviceMessageSent(CommonLibrary.Protocol.IDeviceMessage message)
        {
            string methodName = @"::OnDeviceMessageSent";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CPU_PROFILE_METHOD_EVENT, className + methodName);

            // A reset-and-self-test command marks the reset as in progress and restarts the status
            // timer.
            if( message is PanTiltLibrary.Protocol.Telvotec.PerformResetAndSelfTestCommand)
            {
                this.DeviceResetInProgress = true;
                this.StatusTimerReset();
            }
            else if (message is GetPositionAndMoveStatusCommand || message is GetStatusCommand)
            {
                // Command is 0x00 Get Position And Move Status or 0x01 Get Status
                // Check if device is resetting
                if (this.StatusTimerInterval != this.moxaStatusTimerIntervalWhileReseting && this.DeviceResetInProgress)
                {
                    this.moxaStatusTimerInterval = this.StatusTimerInterval;
                    this.StatusTimerInterval = this.moxaStatusTimerIntervalWhileReseting;
                }
                else if (this.StatusTimerInterval != this.moxaStatusTimerIntervalWhileMoving && this.StartupComplete && this.MoveStatus)  // StatusTimerInterval not already set && device is moving
                {
                    this.moxaStatusTimerInterval = this.StatusTimerInterval;
                    this.StatusTimerInterval = this.moxaStatusTimerIntervalWhileMoving;
                    // Set only when switching to the moving interval.
                    this.waitForOneMoreGetPositionAndMoveStatusResponse = true;
                }
            }
            // The interval switch happens before the base send handling.
            base.OnDeviceMessageSent(message);
        }

        protected override void ProcessReceivedMessage(IDeviceCommand command)
        {
		    string methodName = @"::ProcessReceivedMessage";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CPU_PROFILE_METHOD_EVENT, className + methodName);

			// MoxaCommands are fully handled here and never reach the base. The command is raised
			// as received, then dropped if it is a user command, otherwise passed to
			// processMoxaCommand. Exceptions from that path are logged and not rethrown.
			if(command is MoxaCommand)
			{
				MoxaCommand moxaCommand = (command as MoxaCommand);
				if (moxaCommand == null)
				{
					throw new Exception(className + methodName + ": moxaCommand == null");
				}

				try
				{
					OnDeviceMessageReceived(moxaCommand);

					// if moxaCommand is a custom command then don't look it up in our NxtDevice command dictionary
					if( moxaCommand.IsUserCommand )
					{
						CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.PRINT_MESSAGE_ID, className + methodName + @": custom command response received.");
						return;
					}
					processMoxaCommand(moxaCommand);
				}
				catch (Exception ex)
				{
					Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TRACE_ERROR_ID, className + methodName +  @": Exception caught - " +  ex.ToString());
				}
				return;
			}

			// continue to process other MassNotificationCommands
			base.ProcessReceivedMessage(command);
        }

		protected override void ProcessReceivedMessage(MassNotificationCommand command)
		{
			string methodName = @"::ProcessReceivedMessage";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CPU_PROFILE_METHOD_EVENT, className + methodName);

			try
			{
				// A null or non-encapsulated command goes to the base. An encapsulated one is
				// handed to the response overload along with its Response. If that Response is not
				// a MassNotificationResponse, the cast gives null, which the response overload
				// logs and drops.
				if (command == null || !(command is PanTiltEncapsulatedCommand) )
				{
					base.ProcessReceivedMessage(command);
					return;
				}

				ProcessReceivedMessage( command.Response as MassNotificationResponse, command );
			}
			catch ( Exception ex ) 
			{ 
				Debugging.TRACE_EVENT( TraceEventType.Error, Debugging.TRACE_ERROR_ID, className + methodName + @": " + ex.Message);
			}
		
			return;
		}

        /// <summary>
        /// Processes a received MassNotification PanTilt response
        /// </summary>
        /// <param name="massNotificationResponse"> The response we received. </param>
        protected override void ProcessReceivedMessage(MassNotificationResponse massNotificationResponse, MassNotificationCommand command = null)
        {
            string methodName = @"::ProcessReceivedMessage";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CPU_PROFILE_METHOD_EVENT, className + methodName);

			try
			{
				// A null or Nak mass-notification response is logged and dropped without reaching
				// any handler.
				if( massNotificationResponse == null || massNotificationResponse.IsNak )
				{
					Debugging.TRACE_EVENT( TraceEventType.Error, Debugging.TRACE_ERROR_ID, this.EndpointDescription + @": massNotificationResponse == null || response.IsNak == true" );
					return;
				}

				// if the response is not an Encapsulated type then fall back on base class method
				if( massNotificationResponse.CommandCode != PanTiltEncapsulatedResponse.COMMAND )
				{
					base.ProcessReceivedMessage(massNotificationResponse, command);
					return;
				}

				PanTiltEncapsulatedResponse panTiltEncapsulatedResponse = massNotificationResponse as PanTiltEncapsulatedResponse;
				// If the response is not already the typed encapsulated object, it is rebuilt from
				// the raw message. If that rebuild fails, the response falls back to the base
				// handler instead of being lost.
				if( panTiltEncapsulatedResponse == null )
				{
					try
					{
						panTiltEncapsulatedResponse = new PanTiltEncapsulatedResponse( (IDeviceMessage)massNotificationResponse );
					}
					catch( Exception ex )
					{
						Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Error, Debugging.TRACE_ERROR_ID, className + methodName + @": " + ex.ToString() );
					}

					if( panTiltEncapsulatedResponse == null )
					{
						base.ProcessReceivedMessage( massNotificationResponse, command );
						return;
					}
				}

				// at this point we know response is of Encapsulated type
				MoxaCommand moxaCommand = null;

				// A new MoxaCommand is built from the encapsulated command code and data. Without
				// a sending command, for example an unsolicited response, moxaCommand stays null.
				if( command is PanTiltEncapsulatedCommand )
				{
					PanTiltEncapsulatedCommand encapsulatedCommand = command as PanTiltEncapsulatedCommand;
					moxaCommand = new MoxaCommand( encapsulatedCommand.PanTiltCommand, encapsulatedCommand.PanTiltData );
				}

				// Only the value 6 counts as acknowledged; any other value takes the NAK branch.
				if( panTiltEncapsulatedResponse.PanTiltAckOrNak == 6 )
				{
					MoxaResponse moxaResponse = new MoxaResponse( panTiltEncapsulatedResponse.PanTiltCommand, panTiltEncapsulatedResponse.PanTiltData );

					if (moxaCommand != null)
					{
						// This calls the response handler method for the given moxacommand, specified when that command created its response object
						moxaCommand.CreateResponse( moxaResponse.Data, 0, moxaResponse.DataLength );
						// When the sending command is known, the response data is attached to it
						// through CreateResponse before dispatch, so handlers see both the request
						// and its reply.
						processMoxaCommand(moxaCommand);
					}
					else
					{
						// Without a command, the response goes straight to ProcessMoxaResponse. An
						// unhandled code raises NotImplementedException, which the outer catch
						// logs and swallows.
						if( !ProcessMoxaResponse( this.RemoteEndPoint, moxaResponse, moxaCommand ) )
						{
							string message = string.Format(@"Command handler for CommandCode {0} was not found", moxaResponse.CommandCode);
							Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Warning, Debugging.TRACE_WARNING_ID, EndpointDescription + @": NxtDevice" + methodName + message);
							throw new NotImplementedException($"Command handler for CommandCode {moxaResponse.CommandCode} was not found");
						}
					}
				}
				else // Else not Ack, but still Encapsulated
				{ 
					// Received NAK so create custom response/command object
					MoxaResponse.ErrorCodeType errorCode = MoxaResponse.ErrorCodeType.UNKNOWN;
					try
					{
						// The error code is the first data byte. Empty data throws here, is
						// logged, and leaves the code as UNKNOWN.
						errorCode = (MoxaResponse.ErrorCodeType)panTiltEncapsulatedResponse.PanTiltData[0];
					}
					catch(Exception ex)
					{
						Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Error, Debugging.TRACE_ERROR_ID, className + methodName + @": " + ex.Message);
					}

					PanTiltLibrary.Protocol.Telvotec.NotAcknowledgeResponse nakResponse = new PanTiltLibrary.Protocol.Telvotec.NotAcknowledgeResponse(panTiltEncapsulatedResponse.PanTiltCommand, errorCode);

					// A NAK with no matching command is dropped without any log entry.
					if (moxaCommand != null)
					{
						moxaCommand.CreateResponse( nakResponse.Data, 0, nakResponse.DataLength );
						processMoxaCommand(moxaCommand);
					}
				}
			}
			catch ( Exception ex ) 
			{ 
				Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Error, Debugging.TRACE_ERROR_ID, className + methodName + @": " + ex.Message);
			}
			return;
        }

        protected override void AddCommandToTransmitQueue(IDeviceCommand deviceCommand)
        {
            string methodName = @"::AddCommandToTransmitQueue";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CPU_PROFILE_METHOD_EVENT, className + methodName);

            // Moxa commands are wrapped in an encapsulated command before transmission
            IDeviceCommand commandToSend = deviceCommand;
            // Wrapping here mirrors the unwrapping in the response overload. Commands that are not
            // MoxaCommands are queued unchanged.
            if (deviceCommand is MoxaCommand)
            {
                commandToSend = new PanTiltEncapsulatedCommand(deviceCommand as MoxaCommand);
            }
            base.AddCommandToTransmitQueue(commandToSend);
        }

        // This method further processes Moxa specific messages from commands received already in NxtDevice's base class: ProcessReceivedMessage (MassNotificationResponse response, MassNotificationCommand command = null)
        private void processMoxaCommand(MoxaCommand command)
        {
            // Both received paths end here. The response is raised as received, user commands
            // stop, and non-acknowledges are logged and dropped. Everything else is dispatched to
            // ProcessMoxaResponse.
            string methodName = @"::processMoxaCommand";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CPU_PROFILE_METHOD_EVENT, className + methodName);

			string message = @": Response = " + command.Response.Message;
			Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Information, Debugging.PRINT_MESSAGE_ID, EndpointDescription + @": NxtDevice" + methodName + message);

            try
            {
                if (command == null)
                {
					Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Error, Debugging.TRACE_ERROR_ID, EndpointDescription + @": command == null");
					return;
                }

				MoxaResponse moxaResponse = command.Response as MoxaResponse;
				if (moxaResponse == null)
				{
					Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Error, Debugging.TRACE_ERROR_ID, EndpointDescription + @": moxaResponse == null");
					return;
				}

				// The response object is raised here, whereas the IDeviceCommand overload raised
				// the command itself.
				OnDeviceMessageReceived(moxaResponse);

				// if moxaCommand is a custom command then don't look it up in our NxtDevice command dictionary
				if( command.IsUserCommand )
				{
					CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.PRINT_MESSAGE_ID, EndpointDescription + @": NxtDevice" + methodName + @": custom command response received.");
					return;
				}

				// A non-acknowledge is ignored as an error for the firmware-revision read (a raw drive
				// string, code 89), whose reply carries text that looks like a non-acknowledge.
				bool nonAckForBoolOrNoneResponse = (
					!moxaResponse.IsAcknowledge
					&& moxaResponse.CommandCode != SendRawElmoStringCommand.COMMAND /*responds with unit: e.g, "patch for NXT 350 firmware",
																										  making it look like a non-Ack response for command 89*/);

				// The warning records whether the device was moving and the command code in
				// two-digit hex. For example, code 9 appears as "0x09". The method then returns,
				// so a NAK never reaches a handler.
				if( nonAckForBoolOrNoneResponse )
				{
					message = @": pan-tilt sent non-acknowledge response (while ";
					if (this.MoveStatus)
						message += "moving";
					else
						message += "stopped";
					string cmdStr = @"unknown";
					if (command != null)
					{
						//  Error Packet: 5a 05 09 00 02 05     
						//	Where 09 = Command code for Set Tilt Setpoint
						//      and 02 05 = given value of raw Tilt setpoint, which is equal to 517 and outside range of valid Tilt range of motion.
						cmdStr = "0x" + command.CommandCode.ToString("X2") + "," +  command.ToString()  + ", " + command.Message;
					}
					message += ") to the following command: " + cmdStr;
					Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_WARNING_ID, EndpointDescription + @": NxtDevice" + methodName + message);
					return;
				}

                // A false result means no handler exists for the code. The exception thrown below
                // is caught at the end of this method and only logged, so callers never see it.
                if ( !ProcessMoxaResponse(this.RemoteEndPoint, moxaResponse, command) )
                {
                    message = string.Format(@"Command handler for CommandCode {0} was not found", moxaResponse.CommandCode);
                    Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Warning, Debugging.TRACE_WARNING_ID, EndpointDescription + @": NxtDevice" + methodName + message);
                    throw new NotImplementedException($"Command handler for CommandCode {moxaResponse.CommandCode} was not found");
                }
            }
            catch ( Exception ex ) 
            { 
				message = @": Exception caught - " + ex.ToString();
				Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Error, Debugging.TRACE_ERROR_ID, className + methodName + message); 
			}
        }

        /// <summary>
        /// Each timer tick runs a full QueryStatus. Because OnDeviceMessageSent changes
        /// StatusTimerInterval while resetting or moving, the tick rate follows the device state.
        /// </summary>
        protected override void HandleStatusTimerElapsed(System.Timers.ElapsedEventArgs e)
        {
            string methodName = @"::HandleStatusTimerElapsed";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.CPU_PROFILE_METHOD_EVENT, className + methodName);

            QueryStatus();
        }
        #endregion

    }
}
