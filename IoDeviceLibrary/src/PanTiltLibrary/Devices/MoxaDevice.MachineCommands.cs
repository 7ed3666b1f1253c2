/*
 * Turns pan-tilt machine requests into command objects and queues them for sending, resets the
 * device's state to defaults, saves its connection settings to XML and closes the connection. Most
 * public methods write a verbose trace, build one command and pass it to
 * AddCommandToTransmitQueue. Many refuse Elmo drives with NotImplementedException before anything
 * is queued. On Elmo, raw command strings are padded and end with semicolons. The SetFactoryOrigin
 * overloads chain a float angle to a value scaled by 100, then a range check, then raw
 * coordinates, then the command. InitializeProperties must finish before commands are useful, and
 * CloseConnection may queue a stow move before the base class closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml;
using System.Xml.XPath;
using System.Threading;
using System.Net.Sockets;
using System.Diagnostics;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Collections.Concurrent;
using System.Net.NetworkInformation;
using System.ComponentModel;

// Common modules
using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Protocol.JSON;
using CommonLibrary.Devices;

// Local modules
using PanTiltLibrary.Protocol.Telvotec;

namespace PanTiltLibrary.Devices
{
  [XmlRoot("MoxaDevice")]
  [System.Runtime.InteropServices.ComVisible(false)]
  public partial class MoxaDevice : NetworkControlInterfaceDevice, IPanTiltDevice
  {
    /// <summary>
    /// Queues the inversion command for any drive type. No local field such as InvertedStatus is
    /// changed here.
    /// </summary>
    public void SetPanAndTiltAxisInversion(bool inverted)
    {
      string methodName = "::SetPanAndTiltAxisInversion";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

      SetPanAndTiltAxisInversionCommand cmd = new SetPanAndTiltAxisInversionCommand(inverted);
      AddCommandToTransmitQueue(cmd);
    }

    public void ClearOffsetCenter()
    {
      string methodName = "::ClearOffsetCenter";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

      ClearOffsetCenterCommand cmd = new ClearOffsetCenterCommand();
      AddCommandToTransmitQueue(cmd);
    }

    public void SendRawCommandString(PanTiltDriveNumberType drive, string rawCommandString)
    {
      string methodName = "::SendRawCommandString";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

      // Only Elmo gets padding; every other drive value, including Unknown (the value
      // InitializeProperties sets), takes the AMC branch and sends the string unchanged. A null
      // string throws at the Length read below.
      if (PanTiltServoDrive == PanTiltServoDriveType.Elmo)
      {
        // Pads short strings to five characters with semicolons, then makes sure the string ends
        // with one. For example, "PX" has howMany 3 and becomes "PX;;;". "OP=0" becomes "OP=0;".
        // "OP=12" skips the loop (howMany 0) and becomes "OP=12;" at the next check.
        int howMany = 5 - rawCommandString.Length;
        for (int i = 0; i < howMany; i++)
        {
          rawCommandString = rawCommandString + ";";
        }
        if (!rawCommandString.EndsWith(";"))
        {
          rawCommandString = rawCommandString + ";";
        }

        SendRawElmoStringCommand cmd = new SendRawElmoStringCommand(drive, rawCommandString);
        AddCommandToTransmitQueue(cmd);
      }
      else // AMC
      {
        SendRawAmcStringCommand cmd = new SendRawAmcStringCommand(drive, rawCommandString);
        AddCommandToTransmitQueue(cmd);
      }
    }

    public void GetAllSetpoints()
    {
      string methodName = "::GetAllSetpoints";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

      // Only Elmo is refused; Amc and Unknown both fall through and queue the command. The message
      // uses FirmwareRevision, which reads "UNKNOWN" right after InitializeProperties.
      if (PanTiltServoDrive == PanTiltServoDriveType.Elmo)
      {
        throw new NotImplementedException(className + methodName + ": GetAllSetpointsCommand is not supported by Moxa firmware version " + FirmwareRevision);
      }

      GetAllSetpointsCommand cmd = new GetAllSetpointsCommand();
      AddCommandToTransmitQueue(cmd);
    }

    public void GetAllSoftLimits()
    {
      string methodName = "::GetAllSoftLimits";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

      // Same rule as GetAllSetpoints: Elmo throws before anything is queued, and every other drive
      // type sends the request.
      if (PanTiltServoDrive == PanTiltServoDriveType.Elmo)
      {
        throw new NotImplementedException(className + methodName + ": GetAllSoftLimitsCommand is not supported by Moxa firmware version " + FirmwareRevision);
      }

      GetAllSoftLimitsCommand cmd = new GetAllSoftLimitsCommand();
      AddCommandToTransmitQueue(cmd);
    }

    public void GetStatus()
    {
      string methodName = "::GetStatus";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

      // Elmo throws here too, so a caller that polls status must check PanTiltServoDrive or catch
      // NotImplementedException.
      if (PanTiltServoDrive == PanTiltServoDriveType.Elmo)
      {
        throw new NotImplementedException(className + methodName + ": GetStatusCommand is not supported by Moxa firmware version " + FirmwareRevision);
      }

      GetStatusCommand cmd = new GetStatusCommand();
      AddCommandToTransmitQueue(cmd);
    }

    public void ClearAllSetpoints()
    {
      string methodName = "::ClearAllSetpoints";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

      // Queued for every drive type, unlike the read-back methods above. The local setpoints list
      // is not touched here.
      ClearAllSetpointsCommand cmd = new ClearAllSetpointsCommand();
      AddCommandToTransmitQueue(cmd);
    }

    public void ClearAllSoftLimits()
    {
      string methodName = "::ClearAllSoftLimits";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

      ClearAllSoftLimitsCommand cmd = new ClearAllSoftLimitsCommand();
      AddCommandToTransmitQueue(cmd);
    }

    public void ImmediateStop()
    {
      string methodName = "::ImmediateStop";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

      // A stop goes out only while MoveStatus is true. If MoveStatus is false when this is called,
      // nothing is queued.
      if (MoveStatus == false) return;

      ImmediateStopCommand cmd = new ImmediateStopCommand();
      AddCommandToTransmitQueue(cmd);
    }

    public void SetPanAndTiltMotorState(bool state)
    {
      string methodName = "::SetPanAndTiltMotorState";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

      MotorStateCommand cmd = new MotorStateCommand(state);
      AddCommandToTransmitQueue(cmd);
    }

    public void SetPanAndTiltBrakeState(bool state)
    {
      string methodName = "::SetPanAndTiltBrakeState";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

      // Only Amc uses the brake command. Any other value uses the raw string path on the tilt
      // drive only. For Unknown, SendRawCommandString takes its AMC branch, so "OP=0"/"OP=2" is
      // sent without semicolon padding.
      if (PanTiltServoDrive == PanTiltServoDriveType.Amc)
      {
        BrakeStateCommand cmd = new BrakeStateCommand(state);
        AddCommandToTransmitQueue(cmd);
      }
      else // Elmo
      {
        // true sends "OP=0" and false sends "OP=2". On Elmo, SendRawCommandString pads each one to
        // "OP=0;" or "OP=2;".
        if (state == true)
        {
          this.SendRawCommandString(PanTiltDriveNumberType.TiltDrive, "OP=0");
        }
        else
        {
          this.SendRawCommandString(PanTiltDriveNumberType.TiltDrive, "OP=2");
        }
      }
    }

    public void FindPanLimits()
    {
      string methodName = "::FindPanLimits";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

      // The three limit-finding methods share this Elmo check and differ only in the
      // FindLimitsType value they pass.
      if (PanTiltServoDrive == PanTiltServoDriveType.Elmo)
      {
        throw new NotImplementedException(className + methodName + ": FindLimitsCommand is not supported by Moxa firmware version " + FirmwareRevision);
      }

      FindLimitsCommand cmd = new FindLimitsCommand(FindLimitsType.Find_pan_limits);
      AddCommandToTransmitQueue(cmd);
    }

    public void FindTiltLimit()
    {
      string methodName = "::FindTiltLimit";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

      if (PanTiltServoDrive == PanTiltServoDriveType.Elmo)
      {
        throw new NotImplementedException(className + methodName + ": FindLimitsCommand is not supported by Moxa firmware version " + FirmwareRevision);
      }

      FindLimitsCommand cmd = new FindLimitsCommand(FindLimitsType.Find_tilt_limits);
      AddCommandToTransmitQueue(cmd);
    }

    public void FindPanAndTiltLimits()
    {
      string methodName = "::FindPanAndTiltLimits";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

      if (PanTiltServoDrive == PanTiltServoDriveType.Elmo)
      {
        throw new NotImplementedException(className + methodName + ": FindLimitsCommand is not supported by Moxa firmware version " + FirmwareRevision);
      }

      // Asks for both axes in one command instead of queueing the pan and tilt requests
      // separately.
      FindLimitsCommand cmd = new FindLimitsCommand(FindLimitsType.Find_both_pan_and_tilt_limits);
      AddCommandToTransmitQueue(cmd);
    }

    public void ReadLimitsTestStatus()
    {
      string methodName = "::ReadLimitsTestStatus";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

      // On non-Elmo drives this queues only the status request.
      if (PanTiltServoDrive == PanTiltServoDriveType.Elmo)
      {
        throw new NotImplementedException(className + methodName + ": ReadLimitsTestStatusCommand is not supported by Moxa firmware version " + FirmwareRevision);
      }

      ReadLimitsTestStatusCommand cmd = new ReadLimitsTestStatusCommand();
      AddCommandToTransmitQueue(cmd);
    }

    public void SetPelcoPort(int port)
    {
      string methodName = "::SetPelcoPort";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

      // No range check is made on port here; the value goes straight into the command.
      if (PanTiltServoDrive == PanTiltServoDriveType.Elmo)
      {
        throw new NotImplementedException(className + methodName + ": SetPelcoPortCommand is not supported by Moxa firmware version " + FirmwareRevision);
      }

      SetPelcoPortCommand cmd = new SetPelcoPortCommand(port);
      AddCommandToTransmitQueue(cmd);
    }

    public void GetPelcoPort()
    {
      string methodName = "::GetPelcoPort";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

      if (PanTiltServoDrive == PanTiltServoDriveType.Elmo)
      {
        throw new NotImplementedException(className + methodName + ": GetPelcoPortCommand is not supported by Moxa firmware version " + FirmwareRevision);
      }

      GetPelcoPortCommand cmd = new GetPelcoPortCommand();
      AddCommandToTransmitQueue(cmd);
    }

    /// <summary>
    /// Elmo drives throw here as well.
    /// </summary>
    public void GetExtendedVersionInformation()
    {
      string methodName = "::GetExtendedVersionInformation";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

      if (PanTiltServoDrive == PanTiltServoDriveType.Elmo)
      {
        throw new NotImplementedException(className + methodName + ": GetExtendedVersionInformationCommand is not supported by Moxa firmware version " + FirmwareRevision);
      }

      GetExtendedVersionInformationCommand cmd = new GetExtendedVersionInformationCommand();
      AddCommandToTransmitQueue(cmd);
    }

    public void SetFactoryOrigin()
    {
      // Trace entries from this overload use the label SavePresentPositionAsFactoryOrigin, so
      // search logs under that name. No angles are sent; the command carries no arguments.
      string methodName = "::SavePresentPositionAsFactoryOrigin";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

      SavePresentPositionAsFactoryOriginCommand cmd = new SavePresentPositionAsFactoryOriginCommand();
      AddCommandToTransmitQueue(cmd);
    }

    public void SetFactoryOrigin(float panAngle, float tiltAngle)
    {
      string methodName = "::SetFactoryOrigin(float, float)";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

      // Converts degrees to raw units by multiplying by 100 and casting, which truncates toward
      // zero. For example, 12.345 gives 1234 and -0.019 gives -1. The bounds check happens in the
      // int overload.
      SetFactoryOrigin((int)(panAngle * 100.0f), (int)(tiltAngle * 100.0f));
    }

    public void SetFactoryOrigin(int panAngleRaw, int tiltAngleRaw)
    {
      // This overload writes the same trace label as the float overload, so the two show as one
      // entry in the log.
      string methodName = "::SetFactoryOrigin(float, float)";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

      // The bounds are inclusive: exactly plus or minus FACTORY_ORIGIN_BOUNDARY passes. Pan is
      // checked first, so when both axes are out of range only the pan error is thrown.
      if (panAngleRaw < -FACTORY_ORIGIN_BOUNDARY || panAngleRaw > FACTORY_ORIGIN_BOUNDARY)
      {
        throw new ArgumentOutOfRangeException("raw pan angle (" + panAngleRaw.ToString() + ") must be less than " + FACTORY_ORIGIN_BOUNDARY.ToString() + " and greater than -" + FACTORY_ORIGIN_BOUNDARY.ToString());
      }
      if (tiltAngleRaw < -FACTORY_ORIGIN_BOUNDARY || tiltAngleRaw > FACTORY_ORIGIN_BOUNDARY)
      {
        throw new ArgumentOutOfRangeException("raw tilt angle (" + tiltAngleRaw.ToString() + ") must be less than " + FACTORY_ORIGIN_BOUNDARY.ToString() + " and greater than -" + FACTORY_ORIGIN_BOUNDARY.ToString());
      }

      // Once wrapped, the values go to the CoordinatesRawType overload. That overload does no
      // range check of its own, so callers who use it directly skip the boundary test above.
      CoordinatesRawType factoryOriginRaw = new CoordinatesRawType(panAngleRaw, tiltAngleRaw);

      SetFactoryOrigin(factoryOriginRaw);
    }

    public void SetFactoryOrigin(CoordinatesRawType panAndTiltAngles)
    {
      string methodName = "::SetFactoryOrigin(CoordinatesFloatType)";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

      // The coordinates are passed to the command as given; this method does not update the
      // factoryOrigin fields.
      SetFactoryOriginCommand cmd = new SetFactoryOriginCommand(panAndTiltAngles);
      AddCommandToTransmitQueue(cmd);
    }

    public void ReadFactoryOrigin()
    {
      string methodName = "::ReadFactoryOrigin";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

      // Ask the device for its current factory origin
      ReadFactoryOriginCommand cmd = new ReadFactoryOriginCommand();
      AddCommandToTransmitQueue(cmd);
    }

    // Method overrides...

    public override void WriteXml(XmlWriter writer)
    {
      string methodName = "::WriteXml";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

      // The base class content is written first, then these elements follow in this fixed order.
      base.WriteXml(writer);
      WriteString(writer, XML_FtpPort, FtpPort.ToString());
      WriteString(writer, XML_TelnetPort, TelnetPort.ToString());
      WriteString(writer, XML_LoginUsername, MoxaLoginUsername);
      WriteString(writer, XML_LoginPassword, MoxaLoginPassword);
      WriteString(writer, XML_StowOnClose, StowOnClose.ToString());
      // The value saved under the moving-status element is the interval used while moving, not the
      // default status interval.
      WriteString(writer, XML_MovingStatusTimerInterval, moxaStatusTimerIntervalWhileMoving.ToString());
      WriteString(writer, XML_StowCoordinates, StowCoordinates.ToString());
      WriteString(writer, XML_HomeCoordinates, HomeCoordinates.ToString());
    }

    protected override void InitializeProperties()
    {
      string methodName = "::InitializeProperties";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

      // The three status timer intervals are assigned before the base initialization runs.
      moxaStatusTimerInterval = DEFAULT_STATUS_TIMER_INTERVAL;
      moxaStatusTimerIntervalWhileMoving = MOXA_STATUSTIMER_INTERVAL_WHILE_MOVING;
      moxaStatusTimerIntervalWhileReseting = MOXA_STATUSTIMER_INTERVAL_WHILE_RESETING;

      base.InitializeProperties();
      // Assigned after the base call, so this description is the one left in place even if the
      // base initialization sets one.
      DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;

      waitForOneMoreGetPositionAndMoveStatusResponse = false;

      restoringDefaults = false;

      ResponseTimeoutTimerInterval = DEFAULT_RESPONSE_TIMEOUT_TIMER_INTERVAL;

      WebPagePort = MOXA_WEB_APP_PORT;
      FtpPort = MOXA_FTP_PORT;
      TelnetPort = MOXA_TELNET_PORT;

      MoxaLoginUsername = MOXA_LOGIN_USERNAME;
      MoxaLoginPassword = MOXA_LOGIN_PASSWORD;

      jog = new JogType();

      offsetCoordinates = new CoordinatesFloatType();
      offsetCoordinatesRaw = new CoordinatesRawType();

      absoluteCoordinates = new CoordinatesFloatType();

      // SETPOINT_COUNT only sets the list's initial capacity; the list starts empty before
      // clearSetpoints is called on it.
      setpoints = new List<CoordinatesFloatType>(SETPOINT_COUNT);
      this.clearSetpoints();

      softLimits = CreateSoftLimits(0, 0, 0, 0);
      limitSwitches = CreateSoftLimits(0, 0, 0, 0);

      // Raw offset limits are plus or minus 10700 on pan and the default machine tilt soft limits
      // on tilt. These match the 1000RX offset bounds assigned further down.
      offsetAngleRaw = new CoordinatesRawType(
          new ConstrainedIntegerType(0, -10700, 10700),
          new ConstrainedIntegerType(0, DEFAULT_MACHINE_SOFTLIMIT_TILT_MINIMUM, DEFAULT_MACHINE_SOFTLIMIT_TILT_MAXIMUM)
      );

      // Each float value and bound comes from the raw object just built, read through the
      // OffsetAngleRaw property and converted by MoxaResponse.ConvertRawAngleToFloat. This keeps
      // the float limits equal to the raw ones in degrees, so this must stay after the raw
      // assignment.
      offsetAngle = new CoordinatesFloatType(
          new ConstrainedFloatType(
              MoxaResponse.ConvertRawAngleToFloat(OffsetAngleRaw.Pan),
              MoxaResponse.ConvertRawAngleToFloat(OffsetAngleRaw.Pan.Minimum),
              MoxaResponse.ConvertRawAngleToFloat(OffsetAngleRaw.Pan.Maximum)
          ),
          new ConstrainedFloatType(
              MoxaResponse.ConvertRawAngleToFloat(OffsetAngleRaw.Tilt),
              MoxaResponse.ConvertRawAngleToFloat(OffsetAngleRaw.Tilt.Minimum),
              MoxaResponse.ConvertRawAngleToFloat(OffsetAngleRaw.Tilt.Maximum)
          )
      );

      InvertedStatus = false;
      MoveStatus = false;
      machineStatus = new MachineStatusType();
      SerialNumber = "UNKNOWN";
      FirmwareRevision = "UNKNOWN";
      MachineName = "UNKNOWN";
      panDriveDetailStatus = new DriveDetailStatusType();
      tiltDriveDetailStatus = new DriveDetailStatusType();
      speedLimits = new SpeedLimitsType();
      // The desired speed limits are taken from the SpeedLimits property right after speedLimits
      // is created.
      desiredSpeedLimits = SpeedLimits;
      accelerationLimits = new AccelerationLimitsType();
      decelerationLimits = new AccelerationLimitsType();

      MachineSpeedLimits = new PhysicsLimitType();
      MachineAccelerationLimits = new PhysicsLimitType();
      MachineDecelerationLimits = new PhysicsLimitType();

      InternalIpPortPingResponseIsValid = false;

      ErrorStatus = PanTiltErrorStatusType.None;

      RemotePort = MOXA_PAN_TILT_COMMAND_PORT;

      // Unknown lets the drive-specific methods above take their non-Elmo paths until the drive
      // type is set elsewhere.
      PanTiltServoDrive = PanTiltServoDriveType.Unknown;
      TourIsRunning = false;

      firmwareUpdateResult = MoxaFirmwareUpdateResultType.Unknown_failure;

      // By default, stow points pan at 0 and tilt at -90; home is 0, 0.
      stowCoordinates = new CoordinatesFloatType(0.0f, -90.0f);
      homeCoordinates = new CoordinatesFloatType(0.0f, 0.0f);

      LimitsTestStatus = LimitSwitchTestStatusType.Not_running;
      // One-shot 2000 ms timer: AutoReset is false, so it fires once per start. Its Elapsed
      // handler is attached once here, when the timer is created.
      limitSwitchTestTimer = new System.Timers.Timer(2000);
      limitSwitchTestTimer.AutoReset = false;
      limitSwitchTestTimer.Enabled = false;
      limitSwitchTestTimer.Stop();
      limitSwitchTestTimer.Elapsed += new System.Timers.ElapsedEventHandler(limitSwitchTestTimer_Elapsed);

      // Both workers can be cancelled but report no progress; each has its own DoWork and
      // completion handler.
      backgroundWorkerFirmwareUpdate = new BackgroundWorker();
      backgroundWorkerFirmwareUpdate.WorkerReportsProgress = false;
      backgroundWorkerFirmwareUpdate.WorkerSupportsCancellation = true;
      backgroundWorkerFirmwareUpdate.DoWork += new DoWorkEventHandler(backgroundWorkerFirmwareUpdate_DoWork);
      backgroundWorkerFirmwareUpdate.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorkerFirmwareUpdate_RunWorkerCompleted);

      backgroundWorkerFileDelete = new BackgroundWorker();
      backgroundWorkerFileDelete.WorkerReportsProgress = false;
      backgroundWorkerFileDelete.WorkerSupportsCancellation = true;
      backgroundWorkerFileDelete.DoWork += new DoWorkEventHandler(backgroundWorkerFileDelete_DoWork);
      backgroundWorkerFileDelete.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorkerFileDelete_RunWorkerCompleted);

      // The device reset interval is 5 seconds, given in milliseconds as a long.
      DeviceResetTimerInterval = 5 * 1000L;

      StowOnClose = false;

      LastRawResponse = string.Empty;

      PelcoPort = 0;

      extendedVersionInformation = new ExtendedVersionInformation();

      // Default soft limits are kept separately for the 1000RX and 500RX values; the tuples built
      // below use the 1000RX set.
      softlimitRawPanMaximum1000RX = DEFAULT_MACHINE_SOFTLIMIT_PAN_MAXIMUM;
      softlimitRawPanMinimum1000RX = DEFAULT_MACHINE_SOFTLIMIT_PAN_MINIMUM;
      softlimitRawTiltMaximum1000RX = DEFAULT_MACHINE_SOFTLIMIT_TILT_MAXIMUM;
      softlimitRawTiltMinimum1000RX = DEFAULT_MACHINE_SOFTLIMIT_TILT_MINIMUM;

      softlimitRawPanMaximum500RX = DEFAULT_MACHINE_SOFTLIMIT_PAN_MAXIMUM_500RX;
      softlimitRawPanMinimum500RX = DEFAULT_MACHINE_SOFTLIMIT_PAN_MINIMUM_500RX;
      softlimitRawTiltMaximum500RX = DEFAULT_MACHINE_SOFTLIMIT_TILT_MAXIMUM_500RX;
      softlimitRawTiltMinimum500RX = DEFAULT_MACHINE_SOFTLIMIT_TILT_MINIMUM_500RX;

      // These pan offset bounds repeat the plus or minus 10700 used for offsetAngleRaw above; tilt
      // follows the soft limits of the same set.
      offsetRawPanMaximum1000RX = 10700;
      offsetRawPanMinimum1000RX = -10700;
      offsetRawTiltMaximum1000RX = DEFAULT_MACHINE_SOFTLIMIT_TILT_MAXIMUM;
      offsetRawTiltMinimum1000RX = DEFAULT_MACHINE_SOFTLIMIT_TILT_MINIMUM;

      offsetRawPanMaximum500RX = 10700;
      offsetRawPanMinimum500RX = -10700;
      offsetRawTiltMaximum500RX = DEFAULT_MACHINE_SOFTLIMIT_TILT_MAXIMUM_500RX;
      offsetRawTiltMinimum500RX = DEFAULT_MACHINE_SOFTLIMIT_TILT_MINIMUM_500RX;

      speedPanMaximum1000RX = 60.0f;
      speedTiltMaximum1000RX = 60.0f;

      speedPanMaximum500RX = 60.0f;
      speedTiltMaximum500RX = 60.0f;

      // Pan acceleration and deceleration for the 1000RX set use DEFAULT_MAXIMUM_PAN_ACCELERATION;
      // every other acceleration and speed maximum here is 60.
      accelerationPanMaximum1000RX = DEFAULT_MAXIMUM_PAN_ACCELERATION;
      accelerationTiltMaximum1000RX = 60.0f;

      accelerationPanMaximum500RX = 60.0f;
      accelerationTiltMaximum500RX = 60.0f;


      decelerationPanMaximum1000RX = DEFAULT_MAXIMUM_PAN_ACCELERATION;
      decelerationTiltMaximum1000RX = 60.0f;

      decelerationPanMaximum500RX = 60.0f;
      decelerationTiltMaximum500RX = 60.0f;

      // The active limit tuples start from the 1000RX values. They stay that way until something
      // replaces them with the 500RX values.
      softlimitMinimumRaw = new PanTiltTuple<int, int>(softlimitRawPanMinimum1000RX, softlimitRawTiltMinimum1000RX);
      softlimitMaximumRaw = new PanTiltTuple<int, int>(softlimitRawPanMaximum1000RX, softlimitRawTiltMaximum1000RX);
      offsetMaximumRaw = new PanTiltTuple<int, int>(offsetRawPanMaximum1000RX, offsetRawTiltMaximum1000RX);
      offsetMinimumRaw = new PanTiltTuple<int, int>(offsetRawPanMinimum1000RX, offsetRawTiltMinimum1000RX);
      speedMaximum = new PanTiltTuple<float, float>(speedPanMaximum1000RX, speedTiltMaximum1000RX);
      accelerationMaximum = new PanTiltTuple<float, float>(accelerationPanMaximum1000RX, accelerationTiltMaximum1000RX);
      decelerationMaximum = new PanTiltTuple<float, float>(decelerationPanMaximum1000RX, decelerationTiltMaximum1000RX);

      ReadXmlEndElementName = className;

      lastPanAbsoluteValue = 0.0f;
      lastTiltAbsoluteValue = 0.0f;
      lastPanSpeedLimitsValue = 0.0f;
      lastTiltSpeedLimitsValue = 0.0f;

      MonitorPanDriveCurrent = false;
      MonitorTiltDriveCurrent = false;
      PanDriveCurrent = 0.0;
      TiltDriveCurrent = 0.0;
      MonitorPanDriveHealth = false;
      MonitorTiltDriveHealth = false;
      PanDriveHealth = 0.0;
      TiltDriveHealth = 0.0;

      factoryOriginRaw = new CoordinatesRawType();
      factoryOrigin = new PanTiltTuple<float, float>(0.0f, 0.0f);

      // 20 is the initial capacity of each queue, not a maximum length.
      statusMessageLog = new Queue<string>(20);
      statusTimeStampLog = new Queue<DateTime>(20);

      // Runs after all defaults are assigned, so any value it loads replaces the matching default
      // above.
      LoadOptionSettings();
    }

    protected override void CloseConnection(string reason)
    {
      string methodName = "::CloseConnection";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

      // The limits test is stopped first, so its timer is stopped before the link is closed.
      stopLimitsTest();

      // A stow move is tried only while connected, with StowOnClose set, and when the current
      // offset coordinates differ from StowCoordinates.
      if ((NotConnected == false) && (StowOnClose == true) && (OffsetCoordinates != StowCoordinates))
      {
        try
        {
          MoveToStow();
        }
        catch (Exception exception)
        {
          // Errors from the stow move are logged and not rethrown, so base.CloseConnection still
          // runs.
          Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + methodName + ": " + exception.Message);
        }
      }

      base.CloseConnection(reason);
    }
  }
}
