using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Protocol;
using IoDeviceLibrary.Protocol;

using MassNotificationLibrary.Protocol;

namespace MassNotificationLibrary.Protocol.Telvotec.Responses
{
  /// <summary>
  /// Represents an Acoustic Hailing Device (AHD) command response to "Get Combined Status" command message.
  /// </summary>
  [ComVisible(false)]
  public class GetCombinedStatus : ExtendedAcknowledgeResponse
  {
    #region Constants

    private const string className = "GetCombinedStatus";

    /// <summary>
    /// Command code for "Get Combined Status" response message.
    /// </summary>
    private const byte COMMAND = 46;

    /// <summary>
    /// Offsets of the status detail fields in Data, following the extended acknowledge header.
    /// </summary>
    private const int indexOfDamStatus = 12;
    private const int indexOfReserved01 = 13;
    private const int indexOfDioState = 14;
    private const int indexOfTemperature = 15;
    private const int indexOfBatteryCharge = 16;
    private const int indexOfAmpsFaulted = 17;
    private const int indexOfDriversFaulted = 19;
    private const int indexOfDriversActive = 23;
    /// <summary>
    /// The power module and satellite blocks follow DriversActive in order: status 1 byte, fault
    /// detail 4, state 4, voltage 2, satellite status 1, fault detail 2, state 2, RSSI 2.
    /// </summary>
    private const int indexOfPowerModuleStatus = indexOfDriversActive + 4;
    private const int indexOfPowerModuleFaultDetail = indexOfPowerModuleStatus + 1;
    private const int indexOfPowerModuleState = indexOfPowerModuleFaultDetail + 4;
    private const int indexOfPowerModuleBatteryVoltage = indexOfPowerModuleState + 4;
    private const int indexOfSatelliteStatus = indexOfPowerModuleBatteryVoltage + 2;
    private const int indexOfSatelliteFaultDetail = indexOfSatelliteStatus + 1;
    private const int indexOfSatelliteState = indexOfSatelliteFaultDetail + 2;
    private const int indexOfRssi = indexOfSatelliteState + 2;

    private const int dataLength = 41;
    public const int LENGTH = 46;
    #endregion Constants

    #region Properties

    /// <summary>
    /// Gets and sets the DataAcquisitionModuleStatus value for the message.
    /// </summary>
    public DataAcquisitionModuleStatusType DataAcquisitionModuleStatus
    {
      get
      {
        return (DataAcquisitionModuleStatusType)Data[indexOfDamStatus];
      }
      protected set
      {
        Data[indexOfDamStatus] = (byte)value;
      }
    }

    /// <summary>
    /// Gets and sets the Reserved01 value for the message.
    /// </summary>
    public DioAlertsValueType Reserved01
    {
      get
      {
        return (DioAlertsValueType)Data[indexOfReserved01];
      }
      protected set
      {
        Data[indexOfReserved01] = (byte)value;
      }
    }

    /// <summary>
    /// Gets and sets the DioState value for the message.
    /// </summary>
    public DioAlertsValueType DioState
    {
      get
      {
        return (DioAlertsValueType)Data[indexOfDioState];
      }
      protected set
      {
        Data[indexOfDioState] = (byte)value;
      }
    }

    /// <summary>
    /// Gets and sets the Temperature value for the message.
    /// </summary>
    public sbyte Temperature
    {
      get
      {
        // The byte is read as a signed value, so 0xF6 gives -10.
        return (sbyte)Data[indexOfTemperature];
      }
      protected set
      {
        Data[indexOfTemperature] = (byte)value;
      }
    }

    /// <summary>
    /// Gets and sets the BatteryCharge value for the message.
    /// </summary>
    public byte BatteryCharge
    {
      get
      {
        return Data[indexOfBatteryCharge];
      }
      protected set
      {
        Data[indexOfBatteryCharge] = value;
      }
    }

    /// <summary>
    /// Gets and sets the AmpsFaulted value for the message.
    /// </summary>
    public ushort AmpsFaulted
    {
      get
      {
        return (ushort)(Data[indexOfAmpsFaulted] | (Data[indexOfAmpsFaulted + 1] << 8));
      }
      protected set
      {
        Data[indexOfAmpsFaulted] = (byte)value;
        Data[indexOfAmpsFaulted + 1] = (byte)(value >> 8);
      }
    }

    /// <summary>
    /// Gets and sets the DriversFaulted value for the message.
    /// </summary>
    public uint DriversFaulted
    {
      get
      {
        return (uint)(Data[indexOfDriversFaulted] | 
          (Data[indexOfDriversFaulted + 1] << 8) |
          (Data[indexOfDriversFaulted + 2] << 16) | 
          (Data[indexOfDriversFaulted + 3] << 24));
      }
      protected set
      {
        Data[indexOfDriversFaulted]     = (byte)value;
        Data[indexOfDriversFaulted + 1] = (byte)(value >> 8);
        Data[indexOfDriversFaulted + 2] = (byte)(value >> 16);
        Data[indexOfDriversFaulted + 3] = (byte)(value >> 24);
      }
    }

    /// <summary>
    /// Gets and sets the DriversActive value for the message.
    /// </summary>
    public uint DriversActive
    {
      get
      {
        return (uint)(Data[indexOfDriversActive] |
          (Data[indexOfDriversActive + 1] << 8) |
          (Data[indexOfDriversActive + 2] << 16) |
          (Data[indexOfDriversActive + 3] << 24));
      }
      protected set
      {
        Data[indexOfDriversActive] = (byte)value;
        Data[indexOfDriversActive + 1] = (byte)(value >> 8);
        Data[indexOfDriversActive + 2] = (byte)(value >> 16);
        Data[indexOfDriversActive + 3] = (byte)(value >> 24);
      }
    }

    /// <summary>
    /// Gets the StatusDetails for the message.
    /// </summary>
    public StatusDetailsType StatusDetails { get; protected set; }
    
    /// <summary> 
    /// Gets and sets teh PowerModuleStatus for the message.
    /// </summary>
    public byte PowerModuleStatus
    {
      get
      {
        return Data[indexOfPowerModuleStatus];
      }
      private set
      {
        Data[indexOfPowerModuleStatus] = value;
      }
    }

    /// <summary> 
    /// Gets and sets the PowerModuleFaultDetail for the message.
    /// </summary>
    public uint PowerModuleFaultDetail
    {
      get
      {
        return (uint)(Data[indexOfPowerModuleFaultDetail] |
          (Data[indexOfPowerModuleFaultDetail + 1] << 8) |
          (Data[indexOfPowerModuleFaultDetail + 2] << 16) |
          (Data[indexOfPowerModuleFaultDetail + 3] << 24));
      }
      private set
      {
        Data[indexOfPowerModuleFaultDetail] = (byte)value;
        Data[indexOfPowerModuleFaultDetail + 1] = (byte)(value >> 8);
        Data[indexOfPowerModuleFaultDetail + 2] = (byte)(value >> 16);
        Data[indexOfPowerModuleFaultDetail + 3] = (byte)(value >> 24);
      }
    }

    /// <summary> 
    /// Gets and sets the PowerModuleState for the message.
    /// </summary>
    public uint PowerModuleState
    {
      get
      {
        return (uint)(Data[indexOfPowerModuleState] |
                      (Data[indexOfPowerModuleState + 1] << 8) |
                      (Data[indexOfPowerModuleState + 2] << 16) |
                      (Data[indexOfPowerModuleState + 3] << 24));
      }
      private set
      {
        Data[indexOfPowerModuleState] = (byte)value;
        Data[indexOfPowerModuleState + 1] = (byte)(value >> 8);
        Data[indexOfPowerModuleState + 2] = (byte)(value >> 16);
        Data[indexOfPowerModuleState + 3] = (byte)(value >> 24);
      }
    }

    /// <summary> 
    /// Gets and sets PowerModuleBatteryVoltage for the message.
    /// </summary>
    public double PowerModuleBatteryVoltage
    {
        get
        {
            // Tenths of a volt as signed 16-bit; a raw value of 245 gives 24.5 V.
            short unscaledValue = BitConverter.ToInt16(Data, indexOfPowerModuleBatteryVoltage);
            return (double)unscaledValue / 10.0;
        }
        private set
        {
            // Casting to short truncates toward zero, so 24.56 is stored as 245.
            short unscaledValue = (short)(value * 10.0);
            Data[indexOfPowerModuleBatteryVoltage]   = (byte)(unscaledValue);
            Data[indexOfPowerModuleBatteryVoltage + 1] = (byte)(unscaledValue >> 8);
        }
    }

    /// <summary> 
    /// Gets and sets the SatelliteStatus for the message.
    /// </summary>
    public byte SatelliteStatus
    {
      get
      {
        return Data[indexOfSatelliteStatus];
      }
      private set
      {
        Data[indexOfSatelliteStatus] = value;
      }
    }

    /// <summary> 
    /// Gets and sets the SatelliteFaultDetail for the message.
    /// </summary>
    public uint SatelliteFaultDetail
    {
      get
      {
        return (uint)(Data[indexOfSatelliteFaultDetail] | (Data[indexOfSatelliteFaultDetail + 1] << 8));
      }
      private set
      {
        Data[indexOfSatelliteFaultDetail] = (byte)value;
        Data[indexOfSatelliteFaultDetail + 1] = (byte)(value >> 8);
      }
    }

    /// <summary> 
    /// Gets and sets the SatelliteState for the message.
    /// </summary>
    public uint SatelliteState
    {
      get
      {
        return (uint)(Data[indexOfSatelliteState] |
          (Data[indexOfSatelliteState + 1] << 8));
      }
      private set
      {
        Data[indexOfSatelliteState] = (byte)value;
        Data[indexOfSatelliteState + 1] = (byte)(value >> 8);
      }
    }

    /// <summary> 
    /// Gets and sets SatelliteRssi for the message.
    /// </summary>
    public short SatelliteRssi
    {
      get
      {
        // Signed, so 0xFF, 0xFF reads as -1.
        return (short)(Data[indexOfRssi] | (Data[indexOfRssi + 1] << 8));
      }
      private set
      {
        Data[indexOfRssi] = (byte)value;
        Data[indexOfRssi + 1] = (byte)(value >> 8);
      }
    }

    public CombinedStatusType CombinedStatus { get; private set; }

    #endregion Properties

    #region Construction

    /// <summary>
    /// Initializes a new instance of the GetCombinedStatus class by copying from a base MassNotificationResponse.
    /// <param name="response">MassNotificationResponse object to create the instance from.</param>
    /// <param name="statusDetails">StatusDetailsType object to insert into the instance.</param>
    /// </summary>
    public GetCombinedStatus(MassNotificationResponse response, StatusDetailsType statusDetails)
      : base(response, COMMAND)
    {
      string HEADER = "::GetCombinedStatus";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, indexOfBatteryCharge, className + HEADER);

      // Cloned, so filling in the live values below leaves the caller's object unchanged.
      StatusDetails = statusDetails.Clone();

      // update the static details with the dynamic details
      StatusDetails.DataAcquisitionModuleStatus = this.DataAcquisitionModuleStatus;
      StatusDetails.DioAlerts = new DioAlertsType((byte)this.DioState);
      StatusDetails.Temperature = this.Temperature;
      StatusDetails.BatteryCharge = this.BatteryCharge;
      // All 16 bits of the amplifier fault field are kept.
      StatusDetails.AmplifierStatus = (BitMask16)this.AmpsFaulted;
      StatusDetails.DriverStatus = (BitMask32)this.DriversFaulted;

      IPowerModuleDetailedStatusType powerModuleDetailedStatus = new PowerModuleDetailedStatusType();
      powerModuleDetailedStatus.Status = (OperationalStatusType)this.PowerModuleStatus;
      powerModuleDetailedStatus.State = this.PowerModuleState;
      powerModuleDetailedStatus.FaultDetail.FaultsRaw = this.PowerModuleFaultDetail;
      powerModuleDetailedStatus.BatteryVoltage = this.PowerModuleBatteryVoltage;

      var satelliteTerminalDetailedStatus = new SatelliteTerminalDetailedStatusType();
      satelliteTerminalDetailedStatus.Status = (OperationalStatusType)this.SatelliteStatus;
      satelliteTerminalDetailedStatus.FaultDetail = (SatelliteTerminalFaultFlagsValueType)this.SatelliteFaultDetail;
      satelliteTerminalDetailedStatus.Rssi = this.SatelliteRssi;
      satelliteTerminalDetailedStatus.NetStatus = (LoginStateType)this.SatelliteState;

      CombinedStatus = new CombinedStatusType(Status, StatusDetails, powerModuleDetailedStatus, satelliteTerminalDetailedStatus, this.DriversActive);
    }

    /// <summary>
    /// Initializes a new instance of the GetCombinedStatus class from component values.
    /// </summary>
    /// <param name="status">StatusType object.</param>
    /// <param name="statusDetails">StatusDetailsType object.</param>
    public GetCombinedStatus(StatusType status, StatusDetailsType statusDetails,
      IPowerModuleDetailedStatusType powerModuleDetailedStatus,
      SatelliteTerminalDetailedStatusType satelliteTerminalDetailedStatus, uint driverActiveState)
      : base(COMMAND, dataLength)
    {
      string HEADER = "::GetCombinedStatus";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, indexOfBatteryCharge, className + HEADER);

      Status = new StatusType(status);
      // The header fields are copied from status before the details, so the whole payload is
      // filled before the checksum is taken.
      StatusFlags = Status.StatusFlags.StatusFlagsRaw;
      Volume = (sbyte)Status.Attenuation;
      EndpointVolume = (byte)Status.EndpointVolume;
      Reserved = Status.Reserved;
      FaultFlags = Status.DeviceFaults.DeviceFaultsRaw;

      StatusDetails = new StatusDetailsType(statusDetails);
      DataAcquisitionModuleStatus = StatusDetails.DataAcquisitionModuleStatus;

      DioState = StatusDetails.DioAlerts.DioFlags;
      Temperature = StatusDetails.Temperature;
      BatteryCharge = StatusDetails.BatteryCharge;
      AmpsFaulted = (ushort)StatusDetails.AmplifierStatus;
      DriversActive = driverActiveState;
      DriversFaulted = (uint)StatusDetails.DriverStatus;

      PowerModuleFaultDetail = powerModuleDetailedStatus.FaultDetail.FaultsRaw;
      PowerModuleState = powerModuleDetailedStatus.State;
      PowerModuleStatus = (byte)powerModuleDetailedStatus.Status;
      PowerModuleBatteryVoltage = powerModuleDetailedStatus.BatteryVoltage;

      SatelliteFaultDetail = (ushort)satelliteTerminalDetailedStatus.FaultDetail;
      SatelliteState = (ushort)satelliteTerminalDetailedStatus.NetStatus;
      SatelliteStatus = (byte)satelliteTerminalDetailedStatus.Status;
      SatelliteRssi = (short)satelliteTerminalDetailedStatus.Rssi;

      // Built from the values just written to Data, so CombinedStatus matches the encoded bytes,
      // including any truncation. Satellite fields that are not in the message are zero or empty.
      CombinedStatus = new CombinedStatusType(Status, StatusDetails,
        new PowerModuleDetailedStatusType((OperationalStatusType)this.PowerModuleStatus, this.PowerModuleState, this.PowerModuleFaultDetail, this.PowerModuleBatteryVoltage, (uint)this.BatteryCharge),
        new SatelliteTerminalDetailedStatusType((OperationalStatusType)this.SatelliteStatus, (SatelliteTerminalFaultFlagsValueType)this.SatelliteFaultDetail, 0, 0, 0, this.SatelliteRssi, 0, 0, 0, 0, string.Empty, (LoginStateType)this.SatelliteState),
        this.DriversActive);

      Checksum = MassNotificationConstants.CalculateChecksum(Data, 0, DataLength);

      UpdateDebugMessage();
    }

    /// <summary>
    /// Intializes a new instance of the GetCombinedStatus class by copying from a data byte array starting at the start index and copying through length bytes.
    /// </summary>
    /// <param name="data">Array of bytes to copy into the instance.</param>
    /// <param name="startIndex">Index of the first byte in the data array to copy.</param>
    /// <param name="length">Number of bytes to copy out of the data array.</param>
    ///  <param name="amplifierCount">Number of amplifiers in the system.</param>
    ///  <param name="driverCount">Number of drivers in the system.</param>
    public GetCombinedStatus(byte[] data, int startIndex, int length, byte amplifierCount, byte driverCount)
      : base(data, startIndex, length)
    {
      string HEADER = "::GetCombinedStatus(byte[], int, int)";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, indexOfBatteryCharge, className + HEADER);

      // This message carries no position, so the status details get zero latitude and longitude.
      const double latitude = 0;
      const double longitude = 0;

      // Amplifier and driver counts are not in the payload, so the caller has to supply them.
      StatusDetails = new StatusDetailsType(this.DataAcquisitionModuleStatus,
        this.DioState, this.Temperature, this.BatteryCharge,
        amplifierCount, (BitMask16)this.AmpsFaulted, driverCount, this.DriversFaulted, latitude, longitude, 0, 0);

      CombinedStatus = new CombinedStatusType(Status, StatusDetails,
        new PowerModuleDetailedStatusType((OperationalStatusType)this.PowerModuleStatus, this.PowerModuleState, this.PowerModuleFaultDetail, this.PowerModuleBatteryVoltage, (uint)this.BatteryCharge),
        new SatelliteTerminalDetailedStatusType((OperationalStatusType)this.SatelliteStatus, (SatelliteTerminalFaultFlagsValueType)this.SatelliteFaultDetail, 0, 0, 0, this.SatelliteRssi, 0, 0, 0, 0, string.Empty, (LoginStateType)this.SatelliteState),
        this.DriversActive);
    }

    #endregion Construction
  }
}
