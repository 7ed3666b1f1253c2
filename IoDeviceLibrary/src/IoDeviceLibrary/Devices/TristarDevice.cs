/*
 * Polls a solar charge controller over Modbus and turns its registers into scaled properties that
 * raise PropertyChanged only when a value really changes. OpenConnection resets every buffer and
 * reading through initializeProperties. StartupQuery queues one single-register read for each
 * identity, network, scaling, live and EEPROM register, and HandleStatusTimerElapsed queues the
 * live subset on each status tick. Every reply goes through ProcessModbusResponse to
 * updateProperty, whose address switch either publishes a value at once or holds one half until
 * the completing register arrives. The scale factors decoded first feed the later voltage, current
 * and power conversions, so queue order matters. IsFaulted combines connection state, faults and
 * alarms.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Timers;
using System.Xml.Serialization;
using CommonLibrary;
using CommonLibrary.Devices;
using IoDeviceLibrary.Protocol.TriStar;
using IoDeviceLibrary.Protocol.Meanwell;
using IoDeviceLibrary.Protocol.Modbus;
using IoDeviceLibrary.Protocol.Modbus.Commands;
using Responses = IoDeviceLibrary.Protocol.Modbus.Responses;

namespace IoDeviceLibrary.Devices
{
   /// <summary>
   /// Modbus device wrapper for a solar charge controller. Raw registers are turned into scaled,
   /// change-notifying properties, and the faulted state is derived from communication failures,
   /// self-diagnostic faults and alarms.
   /// </summary>
   [XmlRoot("TristarDevice")]
   [ComVisible(false)]
   public class TristarDevice
      : ModbusIoDevice
      , ITristarDevice
   {
#region Constants
   
      /// <summary>
      /// Prefixes every trace message in this class and is assigned to ReadXmlEndElementName in
      /// InitializeProperties; its text equals the XmlRoot name given on the class, so the two stay
      /// in step only while both read the same text.
      /// </summary>
      const String className = "TristarDevice";

      /// <summary>
      /// Written as the description by InitializeProperties and recognized by LoadOptionSettings as
      /// the value to replace; a user description that happens to equal this text is replaced there
      /// as well.
      /// </summary>
      public const string DEFAULT_DEVICE_DESCRIPTION = "Tristar";

#endregion Constants

#region Attributes

      /// <summary>
      /// Set only by ConnectionState and initializeProperties; read by IsFaulted.
      /// </summary>
      private bool comFault;

      /// <summary>
      /// Backing fields for the battery readings. Every setter compares with != before storing, so
      /// decoding the same raw value twice raises no PropertyChanged, while any difference in a
      /// scaled Double, however small, counts as a change.
      /// </summary>
      private Double batteryVoltage;
      private Double batteryTerminalVoltage;
      private Double batterySenseVoltage;
      private Double batteryCurrent;
      private Int32 batteryTemperature;
      private Int32 batteryRegulationTemperature;
      private Double batteryVoltageFiltered;
      private Double batteryCurrentFiltered;
      private Double batteryTemperatureCompensation;
      private Int32 batteryTimeBetweenServiceAlerts;
      private Double batteryRegulationVoltageLimit;
      private Double batteryCurrentLimit;

      private Double solarArrayVoltage;
      private Double solarArrayCurrent;
      /// <summary>
      /// Raw high and low words of the two 32-bit charge counters. Each LO case combines its word
      /// with whatever HI word was stored last, so these fields carry a half value between replies.
      /// </summary>
      private UInt16 solarArrayTotalChargeHi;
      private UInt16 solarArrayTotalChargeLo;
      private Double solarArrayTotalCharge;
      private UInt16 solarArrayCumulativeTotalChargeHi;
      private UInt16 solarArrayCumulativeTotalChargeLo;
      private Double solarArrayCumulativeTotalCharge;
      /// <summary>
      /// Energy counters kept as whole numbers straight from their registers, without either scale
      /// factor.
      /// </summary>
      private Int32 solarArrayTotalChargeInkWh;
      private Int32 solarArrayTotalCumulativeChargeInkWh;

      /// <summary>
      /// Integer and fraction halves of the scaling registers. The published scale is only
      /// recomputed when the fraction register arrives.
      /// </summary>
      private UInt16 voltageScalingHi;
      /// <summary>
      /// Fraction half of the voltage scale, stored as raw / 65536 so it lies in [0, 1); for
      /// example 0xC000 gives 0.75. The current-scale fields below use the same layout.
      /// </summary>
      private Double voltageScalingLo;
      private Double voltageScaling;
      private UInt16 currentScalingHi;
      private Double currentScalingLo;
      private Double currentScaling;

      /// <summary>
      /// Supply-rail and reference readings. Their cases use fixed multipliers instead of
      /// VoltageScaling, so they come out right even when they arrive before the scale registers.
      /// </summary>
      private Double rail12V;
      private Double rail3V;
      private Double rail1_8V;
      private Double meterBusVoltage;
      private Double externalVoltageReference;
      private Int32 heatsinkTemperature;

      /// <summary>
      /// Shared by two register pairs: the status PU_HOURS pair, completed by its LO register, and
      /// the EEPROM hour-meter pair, completed by its HI register. Whichever pair completes last
      /// sets Hourmeter, combining its word with the other half as last stored by either pair.
      /// </summary>
      private UInt16 hourmeterHi;
      private UInt16 hourmeterLo;
      private UInt32 hourmeter;

      /// <summary>
      /// Compared by enum order in IsFaulted rather than tested bit by bit.
      /// </summary>
      private TristarFaultsType selfDiagnosticFaults;

      /// <summary>
      /// Raw alarm words; only the PU_ALARM_LO case combines them into the 32-bit alarms value.
      /// </summary>
      private UInt16 alarmsHi;
      private UInt16 alarmsLo;
      private TristarAlarmsType alarms;

      /// <summary>
      /// Raw switch register value; no bit decoding is done in this class.
      /// </summary>
      private Int32 dipSwitchPositions;
      private TristarLedStateType ledIndicatorsState;
      private TristarChargeAndDiversionModesType chargeState;

      /// <summary>
      /// Output and input power are re-read on every status tick; the target voltage is not among
      /// the polled registers.
      /// </summary>
      private Double targetVoltage;
      private Double outputPower;
      private Double inputPower;

      /// <summary>
      /// Overwritten on every status tick; its alarm and fault bits decide whether the alarm and
      /// fault registers are queued for another read.
      /// </summary>
      private TristarLoggerFlagsType flagsDaily;

      /// <summary>
      /// Charging setpoints from the EEPROM register block. The status poll never reads them, so
      /// after startup they change only if those registers are read again.
      /// </summary>
      private Double absorptionVoltage;
      private Double floatVoltage;
      private Int32 absorptionTime;
      private Int32 absorptionExtensionTime;
      private Double absorptionExtensionVoltageThreshold;
      private Double floatStateCancelVoltage;
      private Int32 floatStateCancelTime;
      private Double equalizationVoltage;
      private Int32 timeBetweenEqualizationCycles;
      private Double highVoltageDisconnectThreshold;
      private Double highVoltageReconnectThreshold;
      private Int32 temperatureCompensationMaxLimit;
      private Int32 temperatureCompensationMinLimit;

      /// <summary>
      /// LED thresholds, converted from their registers with VoltageScaling like the other
      /// setpoints.
      /// </summary>
      private Double ledThresholdGreen;
      private Double ledThresholdGreenYellow;
      private Double ledThresholdYellow;
      private Double ledThresholdYellowRed;

      /// <summary>
      /// Eight characters, two per register with the low byte at the lower index; rebuilt into
      /// serialNumber only when the last of the four registers is decoded.
      /// </summary>
      private char[] serialNumberChars;
      private String serialNumber;
      private String model;
      private String hardwareVersion;
      /// <summary>
      /// Sixteen characters, two per register with the high byte at the lower index, the reverse of
      /// the serial number and NetBIOS buffers.
      /// </summary>
      private char[] controllerIdChars;
      private String controllerId;
      /// <summary>
      /// Sixteen characters filled low byte first from eight consecutive registers.
      /// </summary>
      private char[] netBiosNameChars;
      private String netBiosName;
      /// <summary>
      /// Byte and character buffers are allocated in initializeProperties and filled register by
      /// register before being formatted into their string properties.
      /// </summary>
      private byte[] macAddressBytes;
      /// <summary>
      /// Network address buffers. The register cases fill indexes 0 to 3 of each buffer from a
      /// two-register pair, low byte at the lower index.
      /// </summary>
      private byte[] ipAddressBytes;
      private String ipAddress;
      /// <summary>
      /// Static, DHCP or unknown, mapped from the NET_FLAGS register.
      /// </summary>
      private AddressConfigurationType dhcpConfiguration;
      private byte[] gatewayBytes;
      private String gateway;
      private byte[] netmaskBytes;
      private String netmask;
      private byte[] dnsPrimaryBytes;
      private String dnsPrimary;
      private byte[] dnsSecondaryBytes;
      private String dnsSecondary;

#endregion Attributes

#region Properties

      /// <summary>
      /// The Modbus unit (slave) id the controller answers to; 1 unless set.
      /// </summary>
      public byte UnitIdentifier { get; set; } = 1;

      /// <summary>
      /// Volts from the signed raw register times VoltageScaling / 32768. It reads 0 until the
      /// voltage scale has been decoded, and it is refreshed on every status tick.
      /// </summary>
      public Double BatteryVoltage
      {
         get
         {
            return batteryVoltage;
         }

         protected set
         {
            // Changing the battery voltage also announces OutputVoltage, which mirrors it.
            if (this.batteryVoltage != value)
            {
               this.batteryVoltage = value;
               OnPropertyChanged("BatteryVoltage");
               OnPropertyChanged("OutputVoltage");
            }
         }
      }
      /// <summary>
      /// Has no field of its own. Because it returns BatteryVoltage, its change notice is raised
      /// from the BatteryVoltage setter; any other path that changes the battery voltage would have
      /// to raise both names.
      /// </summary>
      public Double OutputVoltage
      {
         get { return BatteryVoltage; }
      }

      /// <summary>
      /// Same conversion as BatteryVoltage from its own register, which is not among the registers
      /// polled on each tick.
      /// </summary>
      public Double BatteryTerminalVoltage
      {
         get
         {
            return batteryTerminalVoltage;
         }

         protected set
         {
            if (this.batteryTerminalVoltage != value)
            {
               this.batteryTerminalVoltage = value;
               OnPropertyChanged("BatteryTerminalVoltage");
            }
         }
      }
      /// <summary>
      /// Sense voltage, converted like BatteryVoltage and not polled on each tick.
      /// </summary>
      public Double BatterySenseVoltage
      {
         get
         {
            return batterySenseVoltage;
         }

         protected set
         {
            if (this.batterySenseVoltage != value)
            {
               this.batterySenseVoltage = value;
               OnPropertyChanged("BatterySenseVoltage");
            }
         }
      }
      /// <summary>
      /// Amps from the signed raw register times CurrentScaling / 32768, so a raw value of 0x8000
      /// or more gives a negative current. Polled on every tick.
      /// </summary>
      public Double BatteryCurrent
      {
         get
         {
            return batteryCurrent;
         }
         protected set
         {
            if (this.batteryCurrent != value)
            {
               this.batteryCurrent = value;
               OnPropertyChanged("BatteryCurrent");
            }
         }
      }
      /// <summary>
      /// Only the low byte of its register is kept, so the value is 0 to 255; for example raw
      /// 0xFFF6 becomes 246, not -10.
      /// </summary>
      public int BatteryTemperature
      {
         get
         {
            return batteryTemperature;
         }
         protected set
         {
            if (this.batteryTemperature != value)
            {
               this.batteryTemperature = value;
               OnPropertyChanged("BatteryTemperature");
            }
         }
      }
      /// <summary>
      /// Same low-byte rule as BatteryTemperature, from its own register; not polled on each tick.
      /// </summary>
      public int BatteryRegulationTemperature
      {
         get
         {
            return batteryRegulationTemperature;
         }
         protected set
         {
            if (this.batteryRegulationTemperature != value)
            {
               this.batteryRegulationTemperature = value;
               OnPropertyChanged("BatteryRegulationTemperature");
            }
         }
      }
      /// <summary>
      /// Filtered voltage, same signed conversion as BatteryVoltage.
      /// </summary>
      public Double BatteryVoltageFiltered
      {
         get
         {
            return batteryVoltageFiltered;
         }
         protected set
         {
            if (this.batteryVoltageFiltered != value)
            {
               this.batteryVoltageFiltered = value;
               OnPropertyChanged("BatteryVoltageFiltered");
            }
         }
      }
      /// <summary>
      /// Filtered current, same signed conversion as BatteryCurrent.
      /// </summary>
      public Double BatteryCurrentFiltered
      {
         get
         {
            return batteryCurrentFiltered;
         }
         protected set
         {
            if (this.batteryCurrentFiltered != value)
            {
               this.batteryCurrentFiltered = value;
               OnPropertyChanged("BatteryCurrentFiltered");
            }
         }
      }
      /// <summary>
      /// Scaled by VoltageScaling / 65536 instead of 32768; for example a scale of 180 with raw 100
      /// gives 18000 / 65536, about 0.275.
      /// </summary>
      public Double BatteryTemperatureCompensation
      {
         get
         {
            return batteryTemperatureCompensation;
         }
         protected set
         {
            if (this.batteryTemperatureCompensation != value)
            {
               this.batteryTemperatureCompensation = value;
               OnPropertyChanged("BatteryTemperatureCompensation");
            }
         }
      }
      /// <summary>
      /// Raw register value, 0 to 65535, stored without any scaling.
      /// </summary>
      public int BatteryTimeBetweenServiceAlerts
      {
         get
         {
            return batteryTimeBetweenServiceAlerts;
         }
         protected set
         {
            if (this.batteryTimeBetweenServiceAlerts != value)
            {
               this.batteryTimeBetweenServiceAlerts = value;
               OnPropertyChanged("BatteryTimeBetweenServiceAlerts");
            }
         }
      }
      /// <summary>
      /// Written by two register cases, the live PU_VB_MAX and the EEPROM VBATT_MAX, so it holds
      /// whichever of the two was decoded last.
      /// </summary>
      public Double BatteryRegulationVoltageLimit
      {
         get
         {
            return batteryRegulationVoltageLimit;
         }
         protected set
         {
            if (this.batteryRegulationVoltageLimit != value)
            {
               this.batteryRegulationVoltageLimit = value;
               OnPropertyChanged("BatteryRegulationVoltageLimit");
            }
         }
      }
      /// <summary>
      /// Amps from IBATT_LIMIT, converted with CurrentScaling.
      /// </summary>
      public Double BatteryCurrentLimit
      {
         get
         {
            return batteryCurrentLimit;
         }
         protected set
         {
            if (this.batteryCurrentLimit != value)
            {
               this.batteryCurrentLimit = value;
               OnPropertyChanged("BatteryCurrentLimit");
            }
         }
      }
      /// <summary>
      /// Volts, same signed conversion as BatteryVoltage; polled on every tick.
      /// </summary>
      public Double SolarArrayVoltage
      {
         get
         {
            return solarArrayVoltage;
         }
         protected set
         {
            // SolarVoltage mirrors this value, so both names are announced.
            if (this.solarArrayVoltage != value)
            {
               this.solarArrayVoltage = value;
               OnPropertyChanged("SolarArrayVoltage");
               OnPropertyChanged("SolarVoltage");
            }
         }
      }
      /// <summary>
      /// Alias of SolarArrayVoltage with no field; its change notice comes from that setter.
      /// </summary>
      public Double SolarVoltage
      {
         get { return SolarArrayVoltage; }
      }
      /// <summary>
      /// Amps, same signed conversion as BatteryCurrent; polled on every tick.
      /// </summary>
      public Double SolarArrayCurrent
      {
         get
         {
            return solarArrayCurrent;
         }
         protected set
         {
            if (this.solarArrayCurrent != value)
            {
               this.solarArrayCurrent = value;
               OnPropertyChanged("SolarArrayCurrent");
            }
         }
      }
      /// <summary>
      /// A tenth of the 32-bit count built from its HI and LO registers: hi 0 and lo 1234 give
      /// 123.4.
      /// </summary>
      public Double SolarArrayTotalCharge
      {
         get
         {
            return solarArrayTotalCharge;
         }
         protected set
         {
            if (this.solarArrayTotalCharge != value)
            {
               this.solarArrayTotalCharge = value;
               OnPropertyChanged("SolarArrayTotalCharge");
            }
         }
      }
      /// <summary>
      /// Same tenth rule for the cumulative pair: hi 1 and lo 0 give 65536 * 0.1 = 6553.6.
      /// </summary>
      public Double SolarArrayCumulativeTotalCharge
      {
         get
         {
            return solarArrayCumulativeTotalCharge;
         }
         protected set
         {
            if (this.solarArrayCumulativeTotalCharge != value)
            {
               this.solarArrayCumulativeTotalCharge = value;
               OnPropertyChanged("SolarArrayCumulativeTotalCharge");
            }
         }
      }
      /// <summary>
      /// Signed 16-bit reading, so the range is -32768 to 32767.
      /// </summary>
      public Int32 SolarArrayTotalChargeInkWh
      {
         get
         {
            return solarArrayTotalChargeInkWh;
         }
         protected set
         {
            if (this.solarArrayTotalChargeInkWh != value)
            {
               this.solarArrayTotalChargeInkWh = value;
               OnPropertyChanged("SolarArrayTotalChargeInkWh");
            }
         }
      }
      /// <summary>
      /// Unsigned 16-bit reading, 0 to 65535.
      /// </summary>
      public Int32 SolarArrayTotalCumulativeChargeInkWh
      {
         get
         {
            return solarArrayTotalCumulativeChargeInkWh;
         }
         protected set
         {
            if (this.solarArrayTotalCumulativeChargeInkWh != value)
            {
               this.solarArrayTotalCumulativeChargeInkWh = value;
               OnPropertyChanged("SolarArrayTotalCumulativeChargeInkWh");
            }
         }
      }

      /// <summary>
      /// Integer register plus fraction register. Scaled properties read this value at the moment
      /// their own register is decoded, so a property decoded while it is 0 stays 0 until its
      /// register is read again.
      /// </summary>
      public Double VoltageScaling
      {
         get
         {
            return voltageScaling;
         }
         protected set
         {
            if (this.voltageScaling != value)
            {
               this.voltageScaling = value;
               OnPropertyChanged("VoltageScaling");
            }
         }
      }
      /// <summary>
      /// Built like VoltageScaling from the integer and fraction current registers; used by the
      /// currents, both powers and the current limit.
      /// </summary>
      public Double CurrentScaling
      {
         get
         {
            return currentScaling;
         }
         protected set
         {
            if (this.currentScaling != value)
            {
               this.currentScaling = value;
               OnPropertyChanged("CurrentScaling");
            }
         }
      }

      /// <summary>
      /// Fixed multiplier 18.612: raw 16384 gives 18.612 * 16384 / 32768 = 9.306.
      /// </summary>
      public Double Rail12V
      {
         get
         {
            return rail12V;
         }
         protected set
         {
            if (this.rail12V != value)
            {
               this.rail12V = value;
               OnPropertyChanged("Rail12V");
            }
         }
      }
      /// <summary>
      /// Fixed multiplier 6.600: raw 16384 gives 3.3.
      /// </summary>
      public Double Rail3V
      {
         get
         {
            return rail3V;
         }
         protected set
         {
            if (this.rail3V != value)
            {
               this.rail3V = value;
               OnPropertyChanged("Rail3V");
            }
         }
      }
      /// <summary>
      /// Fixed multiplier 3.000: raw 16384 gives 1.5.
      /// </summary>
      public Double Rail1_8V
      {
         get
         {
            return rail1_8V;
         }
         protected set
         {
            if (this.rail1_8V != value)
            {
               this.rail1_8V = value;
               OnPropertyChanged("Rail1_8V");
            }
         }
      }
      /// <summary>
      /// Uses the same 18.612 multiplier as Rail12V.
      /// </summary>
      public Double MeterBusVoltage
      {
         get
         {
            return meterBusVoltage;
         }
         protected set
         {
            if (this.meterBusVoltage != value)
            {
               this.meterBusVoltage = value;
               OnPropertyChanged("MeterBusVoltage");
            }
         }
      }
      /// <summary>
      /// Uses the same 3.000 multiplier as Rail1_8V.
      /// </summary>
      public Double ExternalVoltageReference
      {
         get
         {
            return externalVoltageReference;
         }
         protected set
         {
            if (this.externalVoltageReference != value)
            {
               this.externalVoltageReference = value;
               OnPropertyChanged("ExternalVoltageReference");
            }
         }
      }
      /// <summary>
      /// Low byte of its register, 0 to 255; polled on every tick.
      /// </summary>
      public Int32 HeatsinkTemperature
      {
         get
         {
            return heatsinkTemperature;
         }
         protected set
         {
            // Temperature is derived from the heatsink reading and is announced with it.
            if (this.heatsinkTemperature != value)
            {
               this.heatsinkTemperature = value;
               OnPropertyChanged("HeatsinkTemperature");
               OnPropertyChanged("Temperature");
            }
         }
      }
      /// <summary>
      /// Widens HeatsinkTemperature to Double; it has no field of its own, so its notice comes from
      /// the HeatsinkTemperature setter.
      /// </summary>
      public Double Temperature
      {
         get
         {
            return HeatsinkTemperature;
         }
      }
      /// <summary>
      /// 32-bit total of a high and a low word, set by either the status or the EEPROM hour-meter
      /// pair.
      /// </summary>
      public uint Hourmeter
      {
         get
         {
            return hourmeter;
         }
         protected set
         {
            if (this.hourmeter != value)
            {
               this.hourmeter = value;
               OnPropertyChanged("Hourmeter");
            }
         }
      }

      /// <summary>
      /// Cast straight from the PU_FAULT register. Apart from any startup read, it is only re-read
      /// when the daily flags report a fault.
      /// </summary>
      public TristarFaultsType SelfDiagnosticFaults
      {
         get
         {
            return selfDiagnosticFaults;
         }
         protected set
         {
            // The faulted state is sampled before and after the change, so IsFaulted is only
            // announced when it actually flips.
            if (this.selfDiagnosticFaults != value)
            {
               bool fault = IsFaulted;
               this.selfDiagnosticFaults = value;
               OnPropertyChanged("SelfDiagnosticFaults");

               if (fault != IsFaulted)
               {
                  OnPropertyChanged("IsFaulted");
               }
            }
         }
      }

      /// <summary>
      /// 32-bit combination of the two alarm words. Apart from any startup read, it is only re-read
      /// when the daily flags report an alarm.
      /// </summary>
      public TristarAlarmsType Alarms
      {
         get
         {
            return alarms;
         }
         protected set
         {
            // Same before-and-after check as for faults, because alarms also feed IsFaulted.
            if (this.alarms != value)
            {
               bool fault = IsFaulted;
               this.alarms = value;
               OnPropertyChanged("Alarms");

               if (fault != IsFaulted)
               {
                  OnPropertyChanged("IsFaulted");
               }
            }
         }
      }
      /// <summary>
      /// Raw switch register value stored as an Int32.
      /// </summary>
      public Int32 DipSwitchPositions
      {
         get
         {
            return dipSwitchPositions;
         }
         protected set
         {
            if (this.dipSwitchPositions != value)
            {
               this.dipSwitchPositions = value;
               OnPropertyChanged("DipSwitchPositions");
            }
         }
      }
      /// <summary>
      /// Cast from the raw register without a range check, so an undefined code is kept as its
      /// number.
      /// </summary>
      public TristarLedStateType LedIndicatorsState
      {
         get
         {
            return ledIndicatorsState;
         }
         protected set
         {
            if (this.ledIndicatorsState != value)
            {
               this.ledIndicatorsState = value;
               OnPropertyChanged("LedIndicatorsState");
            }
         }
      }
      /// <summary>
      /// Same unchecked cast as the LED state; polled on every tick, and each change is traced at
      /// Critical level.
      /// </summary>
      public TristarChargeAndDiversionModesType ChargeState
      {
         get
         {
            return chargeState;
         }
         protected set
         {
            if (this.chargeState != value)
            {
               // Every charge-state change is traced at Critical level, including the reset to
               // START.
               CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, 
                                                   Debugging.TRACE_EVENT_ID_TMP, 
                                                   className + "::ChargeState.set: " + (value).ToString());

               this.chargeState = value;
               OnPropertyChanged("ChargeState");
            }
         }
      }
      /// <summary>
      /// Volts, same conversion as BatteryVoltage; not polled on each tick.
      /// </summary>
      public Double TargetVoltage
      {
         get
         {
            return targetVoltage;
         }
         protected set
         {
            if (this.targetVoltage != value)
            {
               this.targetVoltage = value;
               OnPropertyChanged("TargetVoltage");
            }
         }
      }
      /// <summary>
      /// Watts from both scales over 131072; stays 0 while either scale is 0. Polled on every tick.
      /// </summary>
      public Double OutputPower
      {
         get
         {
            return outputPower;
         }
         protected set
         {
            if (this.outputPower != value)
            {
               this.outputPower = value;
               OnPropertyChanged("OutputPower");
            }
         }
      }
      /// <summary>
      /// Same two-scale conversion as OutputPower, from its own register; polled on every tick.
      /// </summary>
      public Double InputPower
      {
         get
         {
            return inputPower;
         }
         protected set
         {
            if (this.inputPower != value)
            {
               this.inputPower = value;
               OnPropertyChanged("InputPower");
            }
         }
      }
      /// <summary>
      /// Raw daily flag bits cast to the enum; decoding them may queue alarm and fault reads.
      /// </summary>
      public TristarLoggerFlagsType FlagsDaily
      {
         get
         {
            return flagsDaily;
         }
         protected set
         {
            if (this.flagsDaily != value)
            {
               this.flagsDaily = value;
               OnPropertyChanged("FlagsDaily");
            }
         }
      }
      /// <summary>
      /// Empty after a reset; 16 characters once CONTROLLER_ID + 7 is decoded.
      /// </summary>
      public String ControllerId
      {
         get
         {
            return controllerId;
         }
         protected set
         {
            if (this.controllerId != value)
            {
               this.controllerId = value;
               OnPropertyChanged("ControllerId");
            }
         }
      }
      /// <summary>
      /// EEPROM setpoint, converted with the signed VoltageScaling rule like the live voltages.
      /// </summary>
      public Double AbsorptionVoltage
      {
         get
         {
            return absorptionVoltage;
         }
         protected set
         {
            if (this.absorptionVoltage != value)
            {
               this.absorptionVoltage = value;
               OnPropertyChanged("AbsorptionVoltage");
            }
         }
      }
      public Double FloatVoltage
      {
         get
         {
            return floatVoltage;
         }
         protected set
         {
            if (this.floatVoltage != value)
            {
               this.floatVoltage = value;
               OnPropertyChanged("FloatVoltage");
            }
         }
      }
      /// <summary>
      /// Raw register value, stored without scaling.
      /// </summary>
      public int AbsorptionTime
      {
         get
         {
            return absorptionTime;
         }
         protected set
         {
            if (this.absorptionTime != value)
            {
               this.absorptionTime = value;
               OnPropertyChanged("AbsorptionTime");
            }
         }
      }
      public int AbsorptionExtensionTime
      {
         get
         {
            return absorptionExtensionTime;
         }
         protected set
         {
            if (this.absorptionExtensionTime != value)
            {
               this.absorptionExtensionTime = value;
               OnPropertyChanged("AbsorptionExtensionTime");
            }
         }
      }
      public Double AbsorptionExtensionVoltageThreshold
      {
         get
         {
            return absorptionExtensionVoltageThreshold;
         }
         protected set
         {
            if (this.absorptionExtensionVoltageThreshold != value)
            {
               this.absorptionExtensionVoltageThreshold = value;
               OnPropertyChanged("AbsorptionExtensionVoltageThreshold");
            }
         }
      }
      public Double FloatStateCancelVoltage
      {
         get
         {
            return floatStateCancelVoltage;
         }
         protected set
         {
            if (this.floatStateCancelVoltage != value)
            {
               this.floatStateCancelVoltage = value;
               OnPropertyChanged("FloatStateCancelVoltage");
            }
         }
      }
      public int FloatStateCancelTime
      {
         get
         {
            return floatStateCancelTime;
         }
         protected set
         {
            if (this.floatStateCancelTime != value)
            {
               this.floatStateCancelTime = value;
               OnPropertyChanged("FloatStateCancelTime");
            }
         }
      }
      /// <summary>
      /// Converted from the unsigned raw value, so unlike the other setpoints it cannot come out
      /// negative: with a scale of 180, raw 0x8000 gives +180 here, where the signed form would
      /// give -180.
      /// </summary>
      public Double EqualizationVoltage
      {
         get
         {
            return equalizationVoltage;
         }
         protected set
         {
            if (this.equalizationVoltage != value)
            {
               this.equalizationVoltage = value;
               OnPropertyChanged("EqualizationVoltage");
            }
         }
      }
      public int TimeBetweenEqualizationCycles
      {
         get
         {
            return timeBetweenEqualizationCycles;
         }
         protected set
         {
            if (this.timeBetweenEqualizationCycles != value)
            {
               this.timeBetweenEqualizationCycles = value;
               OnPropertyChanged("TimeBetweenEqualizationCycles");
            }
         }
      }
      /// <summary>
      /// High-voltage thresholds converted like the other voltage setpoints.
      /// </summary>
      public Double HighVoltageDisconnectThreshold
      {
         get
         {
            return highVoltageDisconnectThreshold;
         }
         protected set
         {
            if (this.highVoltageDisconnectThreshold != value)
            {
               this.highVoltageDisconnectThreshold = value;
               OnPropertyChanged("HighVoltageDisconnectThreshold");
            }
         }
      }
      public Double HighVoltageReconnectThreshold
      {
         get
         {
            return highVoltageReconnectThreshold;
         }
         protected set
         {
            if (this.highVoltageReconnectThreshold != value)
            {
               this.highVoltageReconnectThreshold = value;
               OnPropertyChanged("HighVoltageReconnectThreshold");
            }
         }
      }
      /// <summary>
      /// Raw unsigned register value, 0 to 65535.
      /// </summary>
      public int TemperatureCompensationMaxLimit
      {
         get
         {
            return temperatureCompensationMaxLimit;
         }
         protected set
         {
            if (this.temperatureCompensationMaxLimit != value)
            {
               this.temperatureCompensationMaxLimit = value;
               OnPropertyChanged("TemperatureCompensationMaxLimit");
            }
         }
      }
      public int TemperatureCompensationMinLimit
      {
         get
         {
            return temperatureCompensationMinLimit;
         }
         protected set
         {
            if (this.temperatureCompensationMinLimit != value)
            {
               this.temperatureCompensationMinLimit = value;
               OnPropertyChanged("TemperatureCompensationMinLimit");
            }
         }
      }
      /// <summary>
      /// LED thresholds converted like the other voltage setpoints.
      /// </summary>
      public Double LedThresholdGreen
      {
         get
         {
            return ledThresholdGreen;
         }
         protected set
         {
            if (this.ledThresholdGreen != value)
            {
               this.ledThresholdGreen = value;
               OnPropertyChanged("LedThresholdGreen");
            }
         }
      }
      public Double LedThresholdGreenYellow
      {
         get
         {
            return ledThresholdGreenYellow;
         }
         protected set
         {
            if (this.ledThresholdGreenYellow != value)
            {
               this.ledThresholdGreenYellow = value;
               OnPropertyChanged("LedThresholdGreenYellow");
            }
         }
      }
      public Double LedThresholdYellow
      {
         get
         {
            return ledThresholdYellow;
         }
         protected set
         {
            if (this.ledThresholdYellow != value)
            {
               this.ledThresholdYellow = value;
               OnPropertyChanged("LedThresholdYellow");
            }
         }
      }
      public Double LedThresholdYellowRed
      {
         get
         {
            return ledThresholdYellowRed;
         }
         protected set
         {
            if (this.ledThresholdYellowRed != value)
            {
               this.ledThresholdYellowRed = value;
               OnPropertyChanged("LedThresholdYellowRed");
            }
         }
      }
      /// <summary>
      /// Empty after a reset; eight characters once SERIAL_NUMBER + 3 is decoded.
      /// </summary>
      public String SerialNumber
      {
         get
         {
            return serialNumber;
         }

         protected set
         {
            if (this.serialNumber != value)
            {
               this.serialNumber = value;
               OnPropertyChanged("SerialNumber");
            }
         }
      }
      /// <summary>
      /// Set from HARDWARE_MODEL. initializeProperties does not reset it, so it keeps its previous
      /// value across a reconnect until that register is decoded again.
      /// </summary>
      public String Model
      {
         get
         {
            return model;
         }

         protected set
         {
            if (this.model != value)
            {
               this.model = value;
               OnPropertyChanged("Model");
            }
         }
      }
      /// <summary>
      /// major.minor text from HARDWARE_VERSION; empty after a reset.
      /// </summary>
      public String HardwareVersion
      {
         get
         {
            return hardwareVersion;
         }

         protected set
         {
            if (this.hardwareVersion != value)
            {
               this.hardwareVersion = value;
               OnPropertyChanged("HardwareVersion");
            }
         }
      }
      /// <summary>
      /// Empty after a reset; 16 characters once NET_BIOS_NAME + 7 is decoded.
      /// </summary>
      public String NetBiosName
      {
         get
         {
            return netBiosName;
         }

         protected set
         {
            if (this.netBiosName != value)
            {
               this.netBiosName = value;
               OnPropertyChanged("NetBiosName");
            }
         }
      }
      /// <summary>
      /// Set only by updateIpAddress, after the second IP register; empty after a reset.
      /// </summary>
      public String IpAddress
      {  
         get
         {
            return ipAddress;
         }

         protected set
         {
            if (this.ipAddress != value)
            {
               this.ipAddress = value;
               OnPropertyChanged("IpAddress");
            }
         }
      }
      /// <summary>
      /// One of Static, DHCP or unknown; unknown after a reset.
      /// </summary>
      public AddressConfigurationType DhcpConfiguration
      {
         get
         {
            return dhcpConfiguration;
         }
         protected set
         {
            if (this.dhcpConfiguration != value)
            {
               this.dhcpConfiguration = value;
               OnPropertyChanged("DhcpConfiguration");
            }
         }
      }
      /// <summary>
      /// Set only by updateGateway, after the second gateway register.
      /// </summary>
      public String Gateway
      {
         get
         {
            return gateway;
         }

         protected set
         {
            if (this.gateway != value)
            {
               this.gateway = value;
               OnPropertyChanged("Gateway");
            }
         }
      }
      /// <summary>
      /// Set only by updateNetmask, after the second subnet mask register.
      /// </summary>
      public String Netmask
      {
         get
         {
            return netmask;
         }

         protected set
         {
            if (this.netmask != value)
            {
               this.netmask = value;
               OnPropertyChanged("Netmask");
            }
         }
      }
      /// <summary>
      /// Set only by updateDnsPrimary, after the second primary DNS register.
      /// </summary>
      public String DnsPrimary
      {
         get
         {
            return dnsPrimary;
         }

         protected set
         {
            if (this.dnsPrimary != value)
            {
               this.dnsPrimary = value;
               OnPropertyChanged("DnsPrimary");
            }
         }
      }
      /// <summary>
      /// Set only by updateDnsSecondary, after the second secondary DNS register.
      /// </summary>
      public String DnsSecondary
      {
         get
         {
            return dnsSecondary;
         }

         protected set
         {
            if (this.dnsSecondary != value)
            {
               this.dnsSecondary = value;
               OnPropertyChanged("DnsSecondary");
            }
         }
      }

      /// <summary>
      /// Reading this property always throws.
      /// </summary>
      public IBatteryChargerConfigurationType Configuration
      {
         get 
         { 
            throw new NotImplementedException(className + "::Configuration.get"); 
         }
      }

      /// <summary>
      /// Excluded from XML serialization, so the connection state is not written out with the
      /// device settings.
      /// </summary>
      [XmlIgnore]
      public override ConnectionStateType ConnectionState
      {
         get
         {
            return base.ConnectionState;
         }
         // Cannot_Connect sets the communication fault. Connecting leaves it unchanged, so the
         // fault stays reported during reconnect attempts until another state is reached.
         protected set
         {
            // The base setter runs first, and the fault is then derived from base.ConnectionState
            // as read back, not directly from value.
            base.ConnectionState = value;

            if (base.ConnectionState == ConnectionStateType.Cannot_Connect)
            {
               comFault = true;
            }
            else
            {
               if (base.ConnectionState != ConnectionStateType.Connecting)
               {
                  comFault = false;
               }
            }
         }
      }

      /// <summary>
      /// The device counts as faulted while communication has failed, while any self-diagnostic
      /// fault lies strictly between none and payload_fault in enum order, or while the combined
      /// alarm value is 8 or more, that is, any bit above the lowest three.
      /// </summary>
      public bool IsFaulted
      {
         get
         {
            // The checks run in order, so a communication fault returns true without looking at
            // faults or alarms. The alarm test casts to UInt32: Alarms 4 is not faulted, 8 is, and
            // any high-word bit such as 0x00010000 is too.
            if (comFault)
            {
               return true;
            }
            else if ((this.SelfDiagnosticFaults > TristarFaultsType.none)
                  && (this.SelfDiagnosticFaults < TristarFaultsType.payload_fault))
            {
               return true;
            }
            else if ((UInt32)this.Alarms >= 8)
            {
               return true;
            }

            return false;
         }
      }

#endregion Properties

#region Public methods

      /// <summary>
      /// Only traces. The buffers updateProperty writes into are allocated in initializeProperties,
      /// which runs from InitializeProperties and OpenConnection, not from here.
      /// </summary>
      public TristarDevice()
         : base()
      {
         string s = "::TristarDevice";

         Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EVENT_ID_LOW_LEVEL, className + s);
      }

      /// <summary>
      /// Fills in the device name and description when they are empty or still the default, then
      /// takes response and status intervals from global settings. Any exception is traced and
      /// swallowed, so the device keeps whatever values were already set.
      /// </summary>
      public override void LoadOptionSettings()
      {
         string s = "::LoadOptionSettings";

         Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_EVENT_ID_TMP, className + s);

         try
         {
            // The base settings load first, so the name and description tested below are the
            // loaded ones; if the base throws, none of the assignments below run.
            base.LoadOptionSettings();

            if (String.IsNullOrEmpty(this.DeviceName))
            {
               // Only an empty name is replaced, so a saved name survives.
               this.DeviceName = DataManager.Instance.SettingDefaultModbusIoDeviceName;
            }

            // Only the empty or default description is replaced, so a description the user chose
            // is kept.
            if (String.IsNullOrEmpty(this.DeviceDescription) || (this.DeviceDescription == DEFAULT_DEVICE_DESCRIPTION))
            {
               this.DeviceDescription = "Tristar Solar Charger";
            }

            // Both intervals are overwritten with the global defaults on every call, whatever the
            // base loaded.
            this.ResponseTimeoutTimerInterval = DataManager.Instance.SettingDefaultModbusResponseTimeout;
            this.StatusTimerInterval = DataManager.Instance.SettingDefaultStatusTimerInterval;
         }
         catch (Exception ex)
         {
            Debugging.TRACE_EVENT(TraceEventType.Error,
                                  Debugging.TRACE_EVENT_ID_ERROR,
                                  className + s + ": Error loading option settings: " + ex.ToString());
         }
      }

      /// <summary>
      /// Writes are not supported on this device; the call is traced and then throws.
      /// </summary>
      public override void SetDigitalOutput(int outputNumber, bool value)
      {
         string s = "::SetDigitalOutput";

         Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_EVENT_ID_TMP, className + s);

         throw new NotImplementedException();
      }

      /// <summary>
      /// Same as SetDigitalOutput: traces, ignores both arguments and throws
      /// NotImplementedException.
      /// </summary>
      public override void SetRelay(int relayNumber, bool value)
      {
         string s = "::SetRelay";

         Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_EVENT_ID_TMP, className + s);

         throw new NotImplementedException();
      }

      /// <summary>
      /// Always throws after tracing.
      /// </summary>
      public void UpdateConfiguration(IBatteryChargerConfigurationType configuration)
      {
         string s = "::UpdateConfiguration";

         Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_EVENT_ID_TMP, className + s);

         throw new NotImplementedException(className + s);
      }

#endregion

#region Protected methods

      /// <summary>
      /// Sets the default description and the XML end element name before allocating buffers. The
      /// default description is later replaced by the longer name in LoadOptionSettings.
      /// </summary>
      protected override void InitializeProperties()
      {
         string s = "::InitializeProperties";

         Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EVENT_ID_LOW_LEVEL, className + s);

         // Base initialization runs first, so the description and end-element name set below
         // override whatever it assigns.
         base.InitializeProperties();

         this.DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;

         this.ReadXmlEndElementName = TristarDevice.className;

         // Allocates the decode buffers and zeroes all readings; OpenConnection runs it again.
         initializeProperties();
      }

      protected override void OpenConnection()
      {
         string s = "::OpenConnection";

         Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EVENT_ID_LOW_LEVEL, className + s);

         // Resets all decoded state before the base class opens the link and queues startup reads.
         initializeProperties();

         // Runs after the reset, so decoding on the new link starts from zeroed buffers and zero
         // scale factors.
         base.OpenConnection();
      }

      /// <summary>
      /// Queues the one-time identity, network, scaling, live and EEPROM reads, then the first live
      /// poll. Each register is read on its own, and the queue order decides the order in which
      /// register pairs are combined.
      /// </summary>
      protected override void StartupQuery()
      {
         string s = "::StartupQuery";

         Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EVENT_ID_LOW_LEVEL, className + s);

         // The base startup work runs before anything from this class is queued.
         base.StartupQuery();

         // The identity request is only sent on RTU. It is queued before PU_SW_VERSION so its
         // version string is set first and the register-derived version is skipped.
         if (this.ModbusProtocol == ModbusProtocolType.MODBUS_RTU)
         {
            // Built from only the protocol and the unit id. Its reply is handled by the
            // ENCAPSULATED_INTERFACE_TRANSPORT case of ProcessModbusResponse, which writes
            // DeviceVersion.
            EncapsulatedInterfaceTransport modbusCommand = new EncapsulatedInterfaceTransport(this.ModbusProtocol,
                                                                                              UnitIdentifier);
            AddCommandToTransmitQueue(modbusCommand);
         }

         // One variable is reused for every command below; each AddCommandToTransmitQueue call
         // receives a new instance.
         ReadMultipleHoldingRegisters command = null;

         // On links other than MODBUS_RTU no identity request is sent, so this register is then
         // the source of DeviceVersion.
         command = new ReadMultipleHoldingRegisters((UInt16)TristarStatusRegistersType.PU_SW_VERSION,
                                                    length: 1, 
                                                    modbusMode: ModbusProtocol,
                                                    unitIdentifier: UnitIdentifier);
         AddCommandToTransmitQueue(command);

         // Model and hardware version need no partner register and are decoded as soon as each
         // reply arrives.
         command = new ReadMultipleHoldingRegisters((UInt16)TristarEepromRegistersType.HARDWARE_MODEL, 
                                                    length: 1, 
                                                    modbusMode: ModbusProtocol,
                                                    unitIdentifier: UnitIdentifier);
         AddCommandToTransmitQueue(command);

         command = new ReadMultipleHoldingRegisters((UInt16)TristarEepromRegistersType.HARDWARE_VERSION, 
                                                    length: 1, 
                                                    modbusMode: ModbusProtocol,
                                                    unitIdentifier: UnitIdentifier);
         AddCommandToTransmitQueue(command);

         // One loop counter is reused by every block below and reset by each for statement.
         Int32 i = 0;
         // The four serial-number registers hold two characters each. The fourth one triggers the
         // rebuild of the 8-character string, so it must be read last.
         for (i = 0; i < 4; i++)
         {
            // The offset is added as UInt32 and narrowed back to UInt16 for the address; i = 3
            // reaches the case that calls updateSerialNumber.
            command = new ReadMultipleHoldingRegisters((UInt16)(i + (UInt32)TristarEepromRegistersType.SERIAL_NUMBER),
                                                        1,
                                                       modbusMode: ModbusProtocol,
                                                       unitIdentifier: UnitIdentifier);
            AddCommandToTransmitQueue(command);
         }

         // Eight registers fill the 16 NetBIOS name characters. Only the eighth register rebuilds
         // the name.
         for (i = 0; i < 8; i++)
         {
            command = new ReadMultipleHoldingRegisters((UInt16)(i + (UInt32)TristarStatusRegistersType.NET_BIOS_NAME), 
                                                       1, 
                                                       modbusMode: ModbusProtocol,
                                                       unitIdentifier: UnitIdentifier);
            AddCommandToTransmitQueue(command);
         }

         // Three registers give the six MAC bytes. The third one triggers the formatting.
         for (i = 0; i < 3; i++)
         {
            command = new ReadMultipleHoldingRegisters((UInt16)(i + (UInt32)TristarStatusRegistersType.MAC_ADDRESS), 
                                                       1,
                                                       modbusMode: ModbusProtocol,
                                                       unitIdentifier: UnitIdentifier);
            AddCommandToTransmitQueue(command);
         }

         // In each two-register address group, the first register fills bytes 0-1 and the second
         // fills bytes 2-3 and rebuilds the string. Reading the second register alone would
         // combine it with stale bytes.
         for (i = 0; i < 2; i++)
         {
            command = new ReadMultipleHoldingRegisters((UInt16)(i + (UInt32)TristarStatusRegistersType.IP_ADDRESS), 
                                                       1, 
                                                       modbusMode: ModbusProtocol,
                                                       unitIdentifier: UnitIdentifier);
            AddCommandToTransmitQueue(command);
         }

         for (i = 0; i < 2; i++)
         {
            // Same pairing for the subnet mask; the second register calls updateNetmask.
            command = new ReadMultipleHoldingRegisters((UInt16)(i + (UInt32)TristarStatusRegistersType.SUBNET_MASK), 
                                                       1, 
                                                       modbusMode: ModbusProtocol,
                                                       unitIdentifier: UnitIdentifier);
            AddCommandToTransmitQueue(command);
         }

         for (i = 0; i < 2; i++)
         {
            // Same pairing for the gateway; the second register calls updateGateway.
            command = new ReadMultipleHoldingRegisters((UInt16)(i + (UInt32)TristarStatusRegistersType.GATEWAY), 
                                                       1, 
                                                       modbusMode: ModbusProtocol,
                                                       unitIdentifier: UnitIdentifier);
            AddCommandToTransmitQueue(command);
         }

         for (i = 0; i < 2; i++)
         {
            // Same pairing for the primary DNS server; the second register calls updateDnsPrimary.
            command = new ReadMultipleHoldingRegisters((UInt16)(i + (UInt32)TristarStatusRegistersType.DNS_PRIMARY), 
                                                       1, 
                                                       modbusMode: ModbusProtocol,
                                                       unitIdentifier: UnitIdentifier);
            AddCommandToTransmitQueue(command);
         }

         for (i = 0; i < 2; i++)
         {
            // Same pairing for the secondary DNS server; the second register calls
            // updateDnsSecondary.
            command = new ReadMultipleHoldingRegisters((UInt16)(i + (UInt32)TristarStatusRegistersType.DNS_SECONDARY), 
                                                       1, 
                                                       modbusMode: ModbusProtocol,
                                                       unitIdentifier: UnitIdentifier);
            AddCommandToTransmitQueue(command);
         }

         // One register, decoded to Static, DHCP or unknown.
         command = new ReadMultipleHoldingRegisters((UInt16)TristarStatusRegistersType.NET_FLAGS, 
                                                    length: 1, 
                                                    modbusMode: ModbusProtocol,
                                                    unitIdentifier: UnitIdentifier);
         AddCommandToTransmitQueue(command);

         // The voltage and current scaling registers are queued before the PU_VBATT block. Every
         // scaled voltage, current and power below multiplies by these values, and while they are
         // still 0 the results come out as 0.
         for (i = 0; i < 4; i++)
         {
            // Four consecutive registers: voltage integer, voltage fraction, current integer,
            // current fraction. The fraction register combines with the integer part already
            // stored, so the integer part has to arrive first.
            command = new ReadMultipleHoldingRegisters((UInt16)(i + (UInt32)TristarStatusRegistersType.PU_VSCALE_I), 
                                                       1, 
                                                       modbusMode: ModbusProtocol,
                                                       unitIdentifier: UnitIdentifier);
            AddCommandToTransmitQueue(command);
         }

         // 38 consecutive status registers starting at PU_VBATT. Addresses in this range with no
         // case in updateProperty are only traced as unknown.
         for (i = 0; i < 38; i++)
         {
            command = new ReadMultipleHoldingRegisters((UInt16)(i + (UInt32)TristarStatusRegistersType.PU_VBATT),
                                                       1,
                                                       modbusMode: ModbusProtocol,
                                                       unitIdentifier: UnitIdentifier);
            AddCommandToTransmitQueue(command);
         }

         // Ten more status registers from PU_vb_min_daily. Their replies go through the same
         // switch, and addresses whose case only sets the label s are read and discarded.
         for (i = 0; i < 10; i++)
         {
            command = new ReadMultipleHoldingRegisters((UInt16)(i + (UInt32)TristarStatusRegistersType.PU_vb_min_daily), 
                                                       1, 
                                                       modbusMode: ModbusProtocol,
                                                       unitIdentifier: UnitIdentifier);
            AddCommandToTransmitQueue(command);
         }

         // Five registers from PU_alarm_daily_HI, decoded through the same switch.
         for (i = 0; i < 5; i++)
         {
            command = new ReadMultipleHoldingRegisters((UInt16)(i + (UInt32)TristarStatusRegistersType.PU_alarm_daily_HI), 
                                                       1, 
                                                       modbusMode: ModbusProtocol,
                                                       unitIdentifier: UnitIdentifier);
            AddCommandToTransmitQueue(command);
         }

         // Three registers from PU_vb_ref_slave, decoded through the same switch.
         for (i = 0; i < 3; i++)
         {
            command = new ReadMultipleHoldingRegisters((UInt16)(i + (UInt32)TristarStatusRegistersType.PU_vb_ref_slave), 
                                                       1, 
                                                       modbusMode: ModbusProtocol,
                                                       unitIdentifier: UnitIdentifier);
            AddCommandToTransmitQueue(command);
         }

         // 33 consecutive EEPROM registers starting at VABSORPTION, covering charging setpoints,
         // LED thresholds and limits.
         for (i = 0; i < 33; i++)
         {
            command = new ReadMultipleHoldingRegisters((UInt16)(i + (UInt32)TristarEepromRegistersType.VABSORPTION), 
                                                       1, 
                                                       modbusMode: ModbusProtocol,
                                                       unitIdentifier: UnitIdentifier);
            AddCommandToTransmitQueue(command);
         }

         // 13 EEPROM registers starting at the hour meter. Here LO comes before HI, and the HI
         // register completes the Hourmeter value.
         for (i = 0; i < 13; i++)
         {
            command = new ReadMultipleHoldingRegisters((UInt16)(i + (UInt32)TristarEepromRegistersType.EEPROM_HOUR_METER_LO), 
                                                       1, 
                                                       modbusMode: ModbusProtocol,
                                                       unitIdentifier: UnitIdentifier);
            AddCommandToTransmitQueue(command);
         }

         // Queues the first live poll right away instead of waiting for the status timer to fire.
         HandleStatusTimerElapsed(null);
      }

#endregion Protected methods

#region Private methods

      /// <summary>
      /// Routes each Modbus reply to the property decoders. Null commands, missing responses and
      /// error replies are only traced, so a failed read leaves every property at its last value
      /// and nothing is thrown to the caller.
      /// </summary>
      internal override void ProcessModbusResponse(ModbusCommand command)
      {
         string s = "::ProcessModbusResponse";

         Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EVENT_ID_LOW_LEVEL, className + s);

         // A null command, a missing response and an error reply are checked in this order, so the
         // error flag is only looked at once a response exists.
         if (command == null)
         {
            Debugging.TRACE_EVENT(TraceEventType.Warning, 
                                  Debugging.TRACE_EVENT_ID_WARNING, 
                                  className + s + ": command == null");
         }
         else if (command.Response == null)
         {
            Debugging.TRACE_EVENT(TraceEventType.Warning,
                                  Debugging.TRACE_EVENT_ID_WARNING,
                                  className + s + ": command.Response == null");
         }
         else if (command.Error)
         {
            Debugging.TRACE_EVENT(TraceEventType.Warning,
                                  Debugging.TRACE_EVENT_ID_WARNING,
                                  className + s + ": Error received in response to " + command.Message + " command: " + command.ExcepionCode.ToString());
         }
         else
         {
            // Declared per call, so each reply starts decoding at its first register.
            Int32 i = 0;

            switch (command.FunctionCode)
            {
               // Coil, discrete-input and write-coil replies are accepted and ignored; none of the
               // commands queued by this class use those function codes.
               case FunctionCodeType.READ_COILS:
                  break;
               case FunctionCodeType.READ_INPUT_DISCRETE:
                  break;
               case FunctionCodeType.READ_HOLDING_REGISTERS:
                  // The request supplies StartAddress and Count and the reply supplies Values, so
                  // both are needed to pair each value with its address.
                  ReadMultipleHoldingRegisters readHoldingRegistersCommand = command as ReadMultipleHoldingRegisters;
                  Responses.ReadMultipleHoldingRegisters readHoldingRegistersResponse = command.Response as Responses.ReadMultipleHoldingRegisters;

                  // Register i of the reply belongs to address StartAddress + i. Every read this
                  // class queues has length 1, so this loop normally runs once. A longer read
                  // would decode each register in address order.
                  while (i < readHoldingRegistersCommand.Count)
                  {
                     // For a reply starting at 0x0010 with Count 2, this calls
                     // updateProperty(0x0010, Values[0]) and then updateProperty(0x0011,
                     // Values[1]); the i++ inside the index moves the loop on.
                     updateProperty(readHoldingRegistersCommand.StartAddress + i,
                                    readHoldingRegistersResponse.Values[i++]);
                  }

                  // The first successful holding-register reply marks startup as complete. That
                  // happens even when the rest of the startup queue has not been answered yet.
                  StartupComplete = true;
                  break;
               case FunctionCodeType.READ_INPUT_REGISTERS:
                  // Input-register replies go through the same switch, so an input register with
                  // the same address as a holding register decodes the same way; this case does
                  // not set StartupComplete.
                  ReadInputRegisters readInputRegistersCommand = command as ReadInputRegisters;
                  Responses.ReadInputRegisters readInputRegistersResponse = command.Response as Responses.ReadInputRegisters;

                  while (i < readInputRegistersCommand.Count)
                  {
                     updateProperty(readInputRegistersCommand.StartAddress + i,
                                    readInputRegistersResponse.Values[i++]);
                  }
                  break;
               case FunctionCodeType.WRITE_COIL:
                  break;
               case FunctionCodeType.ENCAPSULATED_INTERFACE_TRANSPORT:
                  // Written unconditionally, so each identity reply replaces DeviceVersion,
                  // including a value filled earlier from PU_SW_VERSION.
                  Responses.EncapsulatedInterfaceTransport encapIntTransResponse = command.Response as Responses.EncapsulatedInterfaceTransport;

                  // The version from the identity transport is written first. The PU_SW_VERSION
                  // decoder only fills DeviceVersion when it is still empty, so on RTU links this
                  // value takes precedence.
                  this.DeviceVersion = encapIntTransResponse.Version;
                  break;
               default:
                  // Any other function code is traced as a warning and dropped.
                  Debugging.TRACE_EVENT(TraceEventType.Warning, 
                                        Debugging.TRACE_EVENT_ID_WARNING, 
                                        className + s + ": unknown command");
                  break;
            }
         }
      }

      /// <summary>
      /// Queues one single-register read for each frequently changing value. Alarms and faults are
      /// not polled here; they are only re-read when the daily flags report that one occurred.
      /// </summary>
      protected override void HandleStatusTimerElapsed(ElapsedEventArgs e)
      {
         string s = "::HandleStatusTimerElapsed";

         Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EVENT_ID_LOW_LEVEL, className + s);

         // Ten single-register reads are queued in this order on every tick; each is decoded on
         // arrival using the scale factors already stored.
         ReadMultipleHoldingRegisters modbusCommand = new ReadMultipleHoldingRegisters((UInt16)TristarStatusRegistersType.PU_VBATT,
                                                                                       length: 1, 
                                                                                       modbusMode: ModbusProtocol,
                                                                                       unitIdentifier: UnitIdentifier);
         AddCommandToTransmitQueue(modbusCommand);

         modbusCommand = new ReadMultipleHoldingRegisters((UInt16)TristarStatusRegistersType.PU_IBATT, 
                                                          length: 1,
                                                          modbusMode: ModbusProtocol,
                                                          unitIdentifier: UnitIdentifier);
         AddCommandToTransmitQueue(modbusCommand);

         // Solar voltage and current follow the battery pair and need the same startup scale
         // factors.
         modbusCommand = new ReadMultipleHoldingRegisters((UInt16)TristarStatusRegistersType.PU_VSOLAR, 
                                                          length: 1, 
                                                          modbusMode: ModbusProtocol,
                                                          unitIdentifier: UnitIdentifier);
         AddCommandToTransmitQueue(modbusCommand);

         modbusCommand = new ReadMultipleHoldingRegisters((UInt16)TristarStatusRegistersType.PU_ISOLAR, 
                                                          length: 1, 
                                                          modbusMode: ModbusProtocol,
                                                          unitIdentifier: UnitIdentifier);
         AddCommandToTransmitQueue(modbusCommand);

         // Charge state and both temperatures use no scale factor, so they are valid even before
         // the scales arrive.
         modbusCommand = new ReadMultipleHoldingRegisters((UInt16)TristarStatusRegistersType.PU_CHARGE_STATE, 
                                                          length: 1, 
                                                          modbusMode: ModbusProtocol,
                                                          unitIdentifier: UnitIdentifier);
         AddCommandToTransmitQueue(modbusCommand);

         modbusCommand = new ReadMultipleHoldingRegisters((UInt16)TristarStatusRegistersType.PU_TEMP_BATT, 
                                                          length: 1,
                                                          modbusMode: ModbusProtocol,
                                                          unitIdentifier: UnitIdentifier);
         AddCommandToTransmitQueue(modbusCommand);

         modbusCommand = new ReadMultipleHoldingRegisters((UInt16)TristarStatusRegistersType.PU_TEMP_HS, 
                                                          length: 1, 
                                                          modbusMode: ModbusProtocol,
                                                          unitIdentifier: UnitIdentifier);
         AddCommandToTransmitQueue(modbusCommand);

         modbusCommand = new ReadMultipleHoldingRegisters((UInt16)TristarStatusRegistersType.PU_FLAGS_DAILY, 
                                                          length: 1,
                                                          modbusMode: ModbusProtocol,
                                                          unitIdentifier: UnitIdentifier);
         AddCommandToTransmitQueue(modbusCommand);

         // Both power reads need both scales; they read 0 until the current and voltage scales are
         // decoded.
         modbusCommand = new ReadMultipleHoldingRegisters((UInt16)TristarStatusRegistersType.PU_OUTPUT_POWER, 
                                                          length: 1, 
                                                          modbusMode: ModbusProtocol,
                                                          unitIdentifier: UnitIdentifier);
         AddCommandToTransmitQueue(modbusCommand);

         modbusCommand = new ReadMultipleHoldingRegisters((UInt16)TristarStatusRegistersType.PU_INPUT_POWER, 
                                                          length: 1, 
                                                          modbusMode: ModbusProtocol,
                                                          unitIdentifier: UnitIdentifier);
         AddCommandToTransmitQueue(modbusCommand);
      }

      /// <summary>
      /// Formats the six MAC bytes as colon-separated two-digit uppercase hex and drops the
      /// trailing colon. For example, 00 1A 2B 3C 4D 5E gives "00:1A:2B:3C:4D:5E".
      /// </summary>
      protected virtual String UpdateMacAddress()
      {
         string s = "::UpdateMacAddress";

         Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EVENT_ID_LOW_LEVEL, className + s);

         // Starts empty; every byte adds two hex digits and a colon, so six bytes give 18
         // characters before the final colon is cut to leave 17.
         String strMacAddress = String.Empty;

         for (int i = 0; i < macAddressBytes.Length; i++)
         {
            // The X02 format pads to two uppercase digits, so byte 10 becomes 0A.
            strMacAddress += macAddressBytes[i].ToString("X02") + ":";
         }
         // LastIndexOf finds the trailing colon, and Substring keeps everything before it.
         return strMacAddress.Substring(0, strMacAddress.LastIndexOf(":"));
      }

      /// <summary>
      /// Decodes one register value by its absolute address. Status and EEPROM addresses share this
      /// one switch, so two enum members with the same number would clash at compile time.
      /// Multi-register values are only published when their completing register arrives, which
      /// makes the arrival order part of the contract.
      /// </summary>
      private void updateProperty(Int32 address, UInt16 value)
      {
         string s = "::updateProperty";

         Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EVENT_ID_LOW_LEVEL, className + s);

         switch (address)
         {
            // Only the integer half is stored; VoltageScaling keeps its old value until the
            // fraction register arrives.
            case (Int32)TristarStatusRegistersType.PU_VSCALE_I:
               voltageScalingHi = value;
               s = "TS_VSCALE_HI"; 
               break;
            case (Int32)TristarStatusRegistersType.PU_VSCALE_F:
               // The fraction register is 16-bit fixed point. With voltageScalingHi = 180 and a
               // raw value of 0x8000, voltageScalingLo is 0.5 and VoltageScaling becomes 180.5.
               voltageScalingLo = (Double)value / 0x10000;
               this.VoltageScaling = voltageScalingHi + voltageScalingLo;
               s = "TS_VSCALE_LO"; 
               break;
            case (Int32)TristarStatusRegistersType.PU_ISCALE_I:
               currentScalingHi = value;
               s = "TS_ISCALE_HI"; 
               break;
            // With currentScalingHi 80 and raw 0x4000, the fraction is 0.25 and CurrentScaling
            // becomes 80.25.
            case (Int32)TristarStatusRegistersType.PU_ISCALE_F:
               currentScalingLo = (Double)value / 0x10000;
               this.CurrentScaling = currentScalingHi + currentScalingLo;
               s = "TS_ISCALE_LO"; 
               break;
            // A nibble above 9 pushes its place value up; for example 0x01A3 gives 0 + 100 + 10 *
            // 10 + 3 = 203.
            case (Int32)TristarStatusRegistersType.PU_SW_VERSION:
               // Only fills DeviceVersion when it is still empty, so a version already set
               // elsewhere is never overwritten by this register.
               if (String.IsNullOrEmpty(this.DeviceVersion))
               {
                  // Each hex nibble is read as one decimal digit. For example, 0x1234 gives 1*1000
                  // + 2*100 + 3*10 + 4 = 1234. A nibble above 9 makes that place carry into the
                  // next one instead of failing.
                  Int32 i = (((0xF000 & value) >> 12) * 1000) +
                            (((0x0F00 & value) >> 8) * 100)  +
                            (((0x00F0 & value) >> 4) * 10)   +
                            (0x000F & value);
                  // Printed without leading zeros, so 0x0050 gives 50.
                  this.DeviceVersion = i.ToString();
               }

               s = "TS_SW_VERSION";
               break;
            case (Int32)TristarStatusRegistersType.PU_VBATT:
               // The raw value is signed 16-bit and scaled by VoltageScaling / 32768. For example,
               // a scale of 180 with a raw value of 2457 gives 180 * 2457 / 32768 ≈ 13.50 V. Raw
               // values of 0x8000 and above come out negative.
               this.BatteryVoltage = (Double)((Double)(this.VoltageScaling * (Int16)value) / 32768);
               s = "TS_VBATT"; 
               break;
            // Terminal, sense and solar voltages use the same signed conversion with
            // VoltageScaling.
            case (Int32)TristarStatusRegistersType.PU_VBATT_TERMINAL:
               this.BatteryTerminalVoltage = (Double)((Double)(this.VoltageScaling * (Int16)value) / 32768);
               s = "TS_VBATT_TERMINAL"; 
               break;
            case (Int32)TristarStatusRegistersType.PU_VBATT_SENSE:
               this.BatterySenseVoltage = (Double)((Double)(this.VoltageScaling * (Int16)value) / 32768);
               s = "TS_VBATT_SENSE"; 
               break;
            case (Int32)TristarStatusRegistersType.PU_VSOLAR:
               this.SolarArrayVoltage = (Double)((Double)(this.VoltageScaling * (Int16)value) / 32768);
               s = "TS_VSOLAR"; 
               break;
            case (Int32)TristarStatusRegistersType.PU_IBATT:
               // Same signed conversion using CurrentScaling. For example, a scale of 80 with a
               // raw value of 4096 gives 10.0 A.
               this.BatteryCurrent = (Double)((Double)(this.CurrentScaling * (Int16)value) / 32768);
               // The trace below still carries the method name, because s is reassigned only after
               // this check.
               if (this.BatteryCurrent > 1.0)
               {
                  Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EVENT_ID_LOW_LEVEL, className + s);
               }
               s = "TS_IBATT"; 
               break;
            // Same conversion and trace as BatteryCurrent above, with CurrentScaling.
            case (Int32)TristarStatusRegistersType.PU_ISOLAR:
               this.SolarArrayCurrent = (Double)((Double)(this.CurrentScaling * (Int16)value) / 32768);
               if (this.SolarArrayCurrent > 1.0)
               {
                  Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EVENT_ID_LOW_LEVEL, className + s);
               }
               s = "TS_ISOLAR"; 
               break;
            // The rail and reference cases use fixed multipliers instead of VoltageScaling, so
            // their results do not depend on the scale registers having arrived.
            case (Int32)TristarStatusRegistersType.PU_12V:
               this.Rail12V = value;
               this.Rail12V = (Double)(18.612 * (Int16)value) / 32768;
               s = "TS_12V"; 
               break;
            case (Int32)TristarStatusRegistersType.PU_3V:
               this.Rail3V = (Double)(value);
               this.Rail3V = (Double)(6.600 * (Int16)value) / 32768;
               s = "TS_3V"; 
               break;
            case (Int32)TristarStatusRegistersType.PU_VMETER:
               this.MeterBusVoltage = (Double)(18.612 * (Int16)value) / 32768;
               s = "TS_VMETER"; 
               break;
            case (Int32)TristarStatusRegistersType.PU_1V8:
               this.Rail1_8V = (Double)(value);
               this.Rail1_8V = (Double)(3.000 * (Int16)value) / 32768;
               s = "TS_1V8"; 
               break;
            case (Int32)TristarStatusRegistersType.PU_VREF:
               this.ExternalVoltageReference = (Double)(3.000 * (Int16)value / 32768);
               s = "TS_VREF"; 
               break;
            case (Int32)TristarStatusRegistersType.PU_TEMP_HS:
               // Only the low byte is kept, so the result is always 0-255.
               this.HeatsinkTemperature = (byte)value;
               s = "TS_TEMP_HS"; 
               break;
            // Same low-byte rule as the heatsink temperature.
            case (Int32)TristarStatusRegistersType.PU_TEMP_RTS:
               this.BatteryRegulationTemperature = (byte)value;
               s = "TS_TEMP_RTS"; 
               break;
            case (Int32)TristarStatusRegistersType.PU_TEMP_BATT:
               this.BatteryTemperature = (byte)value;
               s = "TS_TEMP_BATT"; 
               break;
            // Filtered values use the same conversions as the live voltage and current.
            case (Int32)TristarStatusRegistersType.PU_VBATT_FILT:
               this.BatteryVoltageFiltered = (Double)((Double)(this.VoltageScaling * (Int16)value) / 32768);
               s = "TS_VBATT_FILT"; 
               break;
            case (Int32)TristarStatusRegistersType.PU_IBATT_FILT:
               this.BatteryCurrentFiltered = (Double)((Double)(this.CurrentScaling * (Int16)value) / 32768);
               s = "TS_IBATT_FILT"; 
               break;
            // Recognized but not stored; the case only sets the trace label, which keeps the
            // address out of the Critical unknown-address trace in the default case.
            case (Int32)TristarStatusRegistersType.PU_VB_MIN:
               s = "TS_VB_MIN"; 
               break;
            // Shares BatteryRegulationVoltageLimit with the EEPROM VBATT_MAX case; the last one
            // decoded wins.
            case (Int32)TristarStatusRegistersType.PU_VB_MAX:
               this.BatteryRegulationVoltageLimit = (Double)((Double)(this.CurrentScaling * (Int16)value) / 32768);
               s = "TS_VB_MAX"; 
               break;
            // Holds the high word until PU_HOURS_LO arrives; the EEPROM hour-meter cases write the
            // same field.
            case (Int32)TristarStatusRegistersType.PU_HOURS_HI:
               hourmeterHi = value;
               s = "TS_HOURS_HI"; 
               break;
            case (Int32)TristarStatusRegistersType.PU_HOURS_LO:
               hourmeterLo = value;
               // The high word is shifted into the upper 16 bits. For example, hi 1 and lo 5 give
               // 65541. The total goes stale if LO arrives without a fresh HI having been read
               // before it.
               this.Hourmeter = (UInt32)((UInt32)(hourmeterHi << 16) + hourmeterLo);
               s = "TS_HOURS_LO"; 
               break;
            case (Int32)TristarStatusRegistersType.PU_FAULT:
               // Assigning through the property lets the setter raise IsFaulted when the fault
               // state flips.
               this.SelfDiagnosticFaults = (TristarFaultsType)value;
               s = "TS_FAULT"; 
               break;
            // Reserved address with its own case, so it is not traced as unknown.
            case (Int32)TristarStatusRegistersType.PU_RESERVED_2D:
               s = "TS_RESERVED_2D"; 
               break;
            // Stored only; Alarms is not touched until PU_ALARM_LO is decoded.
            case (Int32)TristarStatusRegistersType.PU_ALARM_HI:
               alarmsHi = value;
               s = "TS_ALARM_HI"; 
               break;
            // For example hi 0x0001 and lo 0x0004 give 0x00010004, which is 8 or more, so
            // IsFaulted turns true and the Alarms setter announces it.
            case (Int32)TristarStatusRegistersType.PU_ALARM_LO:
               alarmsLo = value;
               // Combines the two words into one 32-bit alarm set. PU_ALARM_HI must be decoded
               // first, otherwise the previous high word is reused.
               this.Alarms = (TristarAlarmsType)((alarmsHi << 16) + alarmsLo);
               s = "TS_ALARM_LO"; 
               break;
            // Raw value stored as an Int32 without decoding.
            case (Int32)TristarStatusRegistersType.PU_SWITCHES:
               this.DipSwitchPositions = value;
               s = "TS_SWITCHES"; 
               break;
            case (Int32)TristarStatusRegistersType.PU_LEDS:
               this.LedIndicatorsState = (TristarLedStateType)value;
               s = "TS_LEDS"; 
               break;
            // Cast without a range check; the setter traces every change at Critical level.
            case (Int32)TristarStatusRegistersType.PU_CHARGE_STATE:
               this.ChargeState = (TristarChargeAndDiversionModesType)value;
               s = "TS_CHARGE_STATE"; 
               break;
            // Converted like the live battery voltage.
            case (Int32)TristarStatusRegistersType.PU_TARGET_VOLTAGE:
               this.TargetVoltage = (Double)((Double)(this.VoltageScaling * (Int16)value) / 32768);
               s = "TS_TARGET_VOLTAGE"; 
               break;
            // Holds the high word until PU_SOLAR_AH_LO completes the count.
            case (Int32)TristarStatusRegistersType.PU_SOLAR_AH_HI:
               solarArrayTotalChargeHi = value;
               s = "TS_SOLAR_AH_HI"; 
               break;
            case (Int32)TristarStatusRegistersType.PU_SOLAR_AH_LO:
               solarArrayTotalChargeLo = value;
               // The high word is cast to UInt32 before the shift, so a high word of 0x8000 or
               // more stays positive; hi 2 and lo 10 give (131072 + 10) * 0.1 = 13108.2.
               this.SolarArrayTotalCharge = (Double)(((UInt32)solarArrayTotalChargeHi << 16) + solarArrayTotalChargeLo) * 0.1;
               s = "TS_SOLAR_AH_LO"; 
               break;
            case (Int32)TristarStatusRegistersType.PU_SOLAR_AH_CUM_HI:
               solarArrayCumulativeTotalChargeHi = value;
               s = "TS_SOLAR_AH_CUM_HI"; 
               break;
            case (Int32)TristarStatusRegistersType.PU_SOLAR_AH_CUM_LO:
               solarArrayCumulativeTotalChargeLo = value;
               // Same tenth rule for the cumulative pair, with the same UInt32 cast.
               this.SolarArrayCumulativeTotalCharge = (Double)(((UInt32)solarArrayCumulativeTotalChargeHi << 16) + solarArrayCumulativeTotalChargeLo) * 0.1;
               s = "TS_SOLAR_AH_CUM_LO"; 
               break;
            case (Int32)TristarStatusRegistersType.PU_SOLAR_KWH:
               // The register is read as signed, so raw values of 0x8000 and above come out
               // negative. The cumulative register at the next case is kept unsigned.
               this.SolarArrayTotalChargeInkWh = (Int16)value;
               s = "TS_SOLAR_KWH"; 
               break;
            // Kept unsigned, 0 to 65535.
            case (Int32)TristarStatusRegistersType.PU_SOLAR_KWH_CUM:
               this.SolarArrayTotalCumulativeChargeInkWh = value;
               s = "TS_SOLAR_KWH_CUM"; 
               break;
            case (Int32)TristarStatusRegistersType.PU_OUTPUT_POWER:
               // Power uses both scales over 131072 (2^17). For example, 180 * 80 * 1000 / 131072
               // ≈ 109.9 W.
               this.OutputPower = (Double)((Double)(this.VoltageScaling * this.CurrentScaling * (Int16)value) / 131072);
               s = "TS_OUTPUT_POWER"; 
               break;
            // Same two-scale conversion as the output power.
            case (Int32)TristarStatusRegistersType.PU_INPUT_POWER:
               this.InputPower = (Double)((Double)(this.VoltageScaling * this.CurrentScaling * (Int16)value) / 131072);
               s = "TS_INPUT_POWER"; 
               break;
            // These sweep and daily-log cases are recognized but store nothing; they only set the
            // trace label, so the default case does not report them.
            case (Int32)TristarStatusRegistersType.PU_Pin_max_sweep:
               s = "TS_sweep_Pin_max"; 
               break;
            case (Int32)TristarStatusRegistersType.PU_vmp_sweep:
               s = "TS_sweep_vmp"; 
               break;
            case (Int32)TristarStatusRegistersType.PU_voc_sweep:
               s = "TS_sweep_voc"; 
               break;
            case (Int32)TristarStatusRegistersType.PU_vb_min_daily:
               s = "TS_vb_min_daily"; 
               break;
            case (Int32)TristarStatusRegistersType.PU_vb_max_daily:
               s = "TS_vb_max_daily";
               break;
            case (Int32)TristarStatusRegistersType.PU_va_max_daily:
               s = "TS_va_max_daily"; 
               break;
            case (Int32)TristarStatusRegistersType.PU_Ahc_daily:
               s = "TS_Ahc_daily"; 
               break;
            case (Int32)TristarStatusRegistersType.PU_whc_daily:
               s = "TS_whc_daily"; 
               break;
            // This register is queued on every status tick, so while a flag stays set the
            // follow-up reads are queued again on every tick.
            case (Int32)TristarStatusRegistersType.PU_FLAGS_DAILY:
               this.FlagsDaily = (TristarLoggerFlagsType)value;
               // When the daily log reports an alarm, the alarm words are re-read. HI is queued
               // before LO so that LO combines with a fresh high word.
               if ((FlagsDaily & TristarLoggerFlagsType.an_alarm_occurred) == TristarLoggerFlagsType.an_alarm_occurred)
               {
                  var alarmCommand = new ReadMultipleHoldingRegisters((UInt16)TristarStatusRegistersType.PU_ALARM_HI, 
                                                                      1, 
                                                                      modbusMode: ModbusProtocol,
                                                                      unitIdentifier: UnitIdentifier);
                  AddCommandToTransmitQueue(alarmCommand);
                  alarmCommand = new ReadMultipleHoldingRegisters((UInt16)TristarStatusRegistersType.PU_ALARM_LO, 
                                                                  1, 
                                                                  modbusMode: ModbusProtocol,
                                                                  unitIdentifier: UnitIdentifier);
                  AddCommandToTransmitQueue(alarmCommand);
               }
               // Likewise, a daily fault flag triggers a re-read of the fault register. Without
               // this flag, faults are only updated from the startup reads.
               if ((FlagsDaily & TristarLoggerFlagsType.a_fault_occurred) == TristarLoggerFlagsType.a_fault_occurred)
               {
                  var faultCommand = new ReadMultipleHoldingRegisters((UInt16)TristarStatusRegistersType.PU_FAULT, 
                                                                      1, 
                                                                      modbusMode: ModbusProtocol,
                                                                      unitIdentifier: UnitIdentifier);
                  AddCommandToTransmitQueue(faultCommand);
               }
               s = "TS_FLAGS_DAILY"; 
               break;
            case (Int32)TristarStatusRegistersType.PU_Pout_max_daily:
               s = "TS_Pout_max_daily"; 
               break;
            case (Int32)TristarStatusRegistersType.PU_Tb_min_daily:
               s = "TS_Tb_min_daily"; 
               break;
            case (Int32)TristarStatusRegistersType.PU_Tb_max_daily:
               s = "TS_Tb_max_daily"; 
               break;
            case (Int32)TristarStatusRegistersType.PU_fault_daily:
               s = "TS_fault_daily"; 
               break;
            case (Int32)TristarStatusRegistersType.PU_RESERVED_4A:
               s = "TS_RESERVED_4A"; 
               break;
            case (Int32)TristarStatusRegistersType.PU_alarm_daily_HI:
               s = "TS_alarm_daily_HI"; 
               break;
            case (Int32)TristarStatusRegistersType.PU_alarm_daily_LO:
               s = "TS_alarm_daily_LO"; 
               break;
            case (Int32)TristarStatusRegistersType.PU_time_ab_daily:
               s = "TS_time_ab_daily"; 
               break;
            case (Int32)TristarStatusRegistersType.PU_time_fl_daily:
               s = "TS_time_fl_daily"; 
               break;
            case (Int32)TristarStatusRegistersType.PU_time_eq_daily:
               s = "TS_time_eq_daily"; 
               break;
            case (Int32)TristarStatusRegistersType.PU_vb_ref_slave:
               s = "TS_vb_ref_slave";
               break;
            case (Int32)TristarStatusRegistersType.PU_va_ref_fixed:
               s = "TS_va_ref_fixed"; 
               break;
            case (Int32)TristarStatusRegistersType.PU_va_ref_fixed_pct:
               s = "TS_va_ref_fixed_pct"; 
               break;
            // EEPROM setpoints converted with the signed VoltageScaling rule, like the live
            // voltages.
            case (Int32)TristarEepromRegistersType.VABSORPTION:
               this.AbsorptionVoltage = (Double)((Double)(this.VoltageScaling * (Int16)value) / 32768);
               s = "TS_VABSORPTION";
               break;
            case (Int32)TristarEepromRegistersType.VFLOAT:
               this.FloatVoltage = (Double)((Double)(this.VoltageScaling * (Int16)value) / 32768);
               s = "TS_VFLOAT"; 
               break;
            // Durations and times in this block are stored as raw register values without scaling.
            case (Int32)TristarEepromRegistersType.TABSORPTION:
               this.AbsorptionTime = value;
               s = "TS_TABSORPTION"; 
               break;
            case (Int32)TristarEepromRegistersType.TABSORPTION_EXT:
               this.AbsorptionExtensionTime = value;
               s = "TS_TABSORPTION_EXT"; 
               break;
            case (Int32)TristarEepromRegistersType.VABSORPTION_EXT:
               this.AbsorptionExtensionVoltageThreshold = (Double)((Double)(this.VoltageScaling * (Int16)value) / 32768);
               s = "TS_VABSORPTION_EXT"; 
               break;
            case (Int32)TristarEepromRegistersType.VFLOAT_CANCEL:
               this.FloatStateCancelVoltage = (Double)((Double)(this.VoltageScaling * (Int16)value) / 32768);
               s = "TS_VFLOAT_CANCEL"; 
               break;
            case (Int32)TristarEepromRegistersType.TFLOAT_EXIT:
               this.FloatStateCancelTime = value;
               s = "TS_TFLOAT_EXIT"; 
               break;
            case (Int32)TristarEepromRegistersType.VEQUALIZATION:
               // The raw value is taken here as its unsigned 16-bit value, unlike the signed Int16
               // conversion used for the other voltage setpoints.
               this.EqualizationVoltage = (Double)(((Double)value * this.VoltageScaling) / 32768);
               s = "TS_VEQUALIZATION"; 
               break;
            case (Int32)TristarEepromRegistersType.TEQUALIZATION:
               this.TimeBetweenEqualizationCycles = value;
               s = "TS_TEQUALIZATION"; 
               break;
            // EEPROM addresses with no property store nothing; the case only sets the trace label.
            case (Int32)TristarEepromRegistersType.Et_eq_above:
               s = "TS_Et_eq_above"; 
               break;
            case (Int32)TristarEepromRegistersType.Et_eq_reg:
               s = "TS_Et_eq_reg"; 
               break;
            // Raw register value, stored without scaling.
            case (Int32)TristarEepromRegistersType.TBATT_SERVICE:
               this.BatteryTimeBetweenServiceAlerts = value;
               s = "TS_TBATT_SERVICE"; 
               break;
            case (Int32)TristarEepromRegistersType.not_used_E00C:
               s = "TS_not_used_E00C"; 
               break;
            case (Int32)TristarEepromRegistersType.TEMP_COMP:
               // This value is scaled by 65536 rather than 32768, so the same raw value gives half
               // the result of a voltage setpoint.
               this.BatteryTemperatureCompensation = (Double)((Double)(this.VoltageScaling * (Int16)value) / 65536);
               s = "TS_TEMP_COMP"; 
               break;
            // High-voltage disconnect and reconnect thresholds use the standard signed voltage
            // conversion.
            case (Int32)TristarEepromRegistersType.HVD_LIMIT:
               this.HighVoltageDisconnectThreshold = (Double)((Double)(this.VoltageScaling * (Int16)value) / 32768);
               s = "TS_HVD_LIMIT"; 
               break;
            case (Int32)TristarEepromRegistersType.HVD_RECONNECT:
               this.HighVoltageReconnectThreshold = (Double)((Double)(this.VoltageScaling * (Int16)value) / 32768);
               s = "TS_HVD_RECONNECT"; 
               break;
            // Writes the same property as the PU_VB_MAX case above.
            case (Int32)TristarEepromRegistersType.VBATT_MAX:
               this.BatteryRegulationVoltageLimit = (Double)((Double)(this.VoltageScaling * (Int16)value) / 32768);
               s = "TS_VBATT_MAX"; 
               break;
            // Raw unsigned values, 0 to 65535.
            case (Int32)TristarEepromRegistersType.TEMP_COMP_MAX:
               this.TemperatureCompensationMaxLimit = value;
               s = "TS_TEMP_COMP_MAX"; 
               break;
            case (Int32)TristarEepromRegistersType.TEMP_COMP_MIN:
               this.TemperatureCompensationMinLimit = value;
               s = "TS_TEMP_COMP_MIN"; 
               break;
            case (Int32)TristarEepromRegistersType.not_used_E013:
               s = "TS_not_used_E013"; 
               break;
            case (Int32)TristarEepromRegistersType.not_used_E014:
               s = "TS_not_used_E014";
               break;
            // The four LED threshold registers use the standard signed voltage conversion.
            case (Int32)TristarEepromRegistersType.VLED_G_GY:
               this.LedThresholdGreen = (Double)((Double)(this.VoltageScaling * (Int16)value) / 32768);
               s = "TS_VLED_G_GY"; 
               break;
            case (Int32)TristarEepromRegistersType.VLED_GY_Y:
               this.LedThresholdGreenYellow = (Double)((Double)(this.VoltageScaling * (Int16)value) / 32768);
               s = "TS_VLED_GY_Y"; 
               break;
            case (Int32)TristarEepromRegistersType.VLED_Y_YR:
               this.LedThresholdYellow = (Double)((Double)(this.VoltageScaling * (Int16)value) / 32768);
               s = "TS_VLED_Y_YR"; 
               break;
            case (Int32)TristarEepromRegistersType.VLED_YR_R:
               this.LedThresholdYellowRed = (Double)((Double)(this.VoltageScaling * (Int16)value) / 32768);
               s = "TS_VLED_YR_R"; 
               break;
            // Recognized, not stored; only the trace label is set.
            case (Int32)TristarEepromRegistersType.Emodbus_id:
               s = "TS_Emodbus_id"; 
               break;
            case (Int32)TristarEepromRegistersType.Emeterbus_id:
               s = "TS_Emeterbus_id"; 
               break;
            case (Int32)TristarEepromRegistersType.RESERVED_E01B:
               s = "TS_RESERVED_E01B"; 
               break;
            case (Int32)TristarEepromRegistersType.RESERVED_E01C:
               s = "TS_RESERVED_E01C"; 
               break;
            // Uses CurrentScaling; a scale of 80 with raw 16384 gives 40 A.
            case (Int32)TristarEepromRegistersType.IBATT_LIMIT:
               this.BatteryCurrentLimit = (Double)((Double)(this.CurrentScaling * (Int16)value) / 32768);
               s = "TS_IBATT_LIMIT"; 
               break;
            case (Int32)TristarEepromRegistersType.RESERVED_E01E:
               s = "TS_RESERVED_E01E"; 
               break;
            case (Int32)TristarEepromRegistersType.RESERVED_E01F:
               s = "TS_RESERVED_E01F"; 
               break;
            case (Int32)TristarEepromRegistersType.Eva_ref_fixed_init:
               s = "TS_EVa_ref_fixed_init"; 
               break;
            case (Int32)TristarEepromRegistersType.Eva_ref_fixed_pct_init:
               s = "TS_EVa_ref_fixed_pct_init"; 
               break;
            // In this pair LO only stores its word, and the HI case completes the value.
            case (Int32)TristarEepromRegistersType.EEPROM_HOUR_METER_LO:
               hourmeterLo = value;
               s = "TS_Ehourmeter_LO"; 
               break;
            // For example hi 2 and lo 3 give 2 * 65536 + 3 = 131075.
            case (Int32)TristarEepromRegistersType.EEPROM_HOUR_METER_HI:
               hourmeterHi = value;
               this.Hourmeter = (UInt32)((UInt32)(hourmeterHi << 16) + hourmeterLo);
               s = "TS_Ehourmeter_HI"; 
               break;
            case (Int32)TristarEepromRegistersType.metEAHc_r_LO:
               s = "TS_EAhc_r_LO"; 
               break;
            case (Int32)TristarEepromRegistersType.metEAHc_r_HI:
               s = "TS_EAhc_r_HI"; 
               break;
            case (Int32)TristarEepromRegistersType.metEAHc_t_LO:
               s = "TS_EAhc_t_LO"; 
               break;
            case (Int32)TristarEepromRegistersType.metEAHc_t_HI:
               s = "TS_EAhc_t_HI"; 
               break;
            case (Int32)TristarEepromRegistersType.metEkWhc_r:
               s = "TS_EkWhc_r"; 
               break;
            case (Int32)TristarEepromRegistersType.metEkWhc_t:
               s = "TS_EkWhc_t"; 
               break;
            case (Int32)TristarEepromRegistersType.metEVb_min:
               s = "TS_EVb_min"; 
               break;
            case (Int32)TristarEepromRegistersType.metEVb_max:
               s = "TS_EVb_max"; 
               break;
            case (Int32)TristarEepromRegistersType.metEVa_max:
               s = "TS_EVa_max"; 
               break;
            case (Int32)TristarEepromRegistersType.Etmr_eqcalendar:
               s = "TS_Etmr_eqcalendar"; 
               break;
            case (Int32)TristarEepromRegistersType.Etmr_batt_service:
               s = "TS_Etmr_batt_service"; 
               break;
            case (Int32)TristarEepromRegistersType.HARDWARE_MODEL:
               // Register values that match none of the three known models publish the literal
               // string "unknown".
               if (value == (UInt16)TristarModelsType.TS_MPPT_45)
               {
                  this.Model = "TS-MPPT-45";
               }
               else if (value == (UInt16)TristarModelsType.TS_MPPT_60)
               {
                  this.Model = "TS-MPPT-60";
               }
               else if (value == (UInt16)TristarModelsType.TS_MPPT_30)
               {
                  this.Model = "TS-MPPT-30";
               }
               else
               {
                  this.Model = "unknown";
               }
               s = "TS_MODEL"; 
               break;
            case (Int32)TristarEepromRegistersType.HARDWARE_VERSION:
               // The high byte is the major version and the low byte the minor one. For example,
               // 0x0102 gives "1.2".
               Byte major = (Byte)(value >> 8);
               Byte minor = (Byte)(value & 0xff);
               // The minor byte is printed as a plain decimal number, so 0x010A gives 1.10.
               this.HardwareVersion = major.ToString() + "." + minor.ToString();
               s = "TS_HW_VERSION"; 
               break;
            // For example raw 0x0201 stores 1 at index 0 and 2 at index 1.
            case (Int32)TristarStatusRegistersType.IP_ADDRESS:
               // Each network register carries two address bytes. The low byte goes to the lower
               // index, and the second register of the pair triggers the string rebuild.
               ipAddressBytes[1] = (byte)(value >> 8);
               ipAddressBytes[0] = (byte)(value & 0xFF);
               s = "TS_IP_ADDRESS"; 
               break;
            // The address plus one is a constant expression, so this label matches the register
            // after IP_ADDRESS.
            case (Int32)TristarStatusRegistersType.IP_ADDRESS + 1:
               ipAddressBytes[3] = (byte)(value >> 8);
               ipAddressBytes[2] = (byte)(value & 0xFF);
               updateIpAddress();
               s = "TS_IP_ADDRESS"; 
               break;
            // Subnet mask, gateway and DNS pairs use the same layout as the IP pair; each second
            // register calls its own update method.
            case (Int32)TristarStatusRegistersType.SUBNET_MASK: 
               netmaskBytes[1] = (byte)(value >> 8);
               netmaskBytes[0] = (byte)(value & 0xFF);
               s = "TS_SUBNET_MASK"; 
               break;
            case (Int32)TristarStatusRegistersType.SUBNET_MASK + 1: 
               netmaskBytes[3] = (byte)(value >> 8);
               netmaskBytes[2] = (byte)(value & 0xFF);
               updateNetmask();
               s = "TS_SUBNET_MASK"; 
               break;
            case (Int32)TristarStatusRegistersType.GATEWAY: 
               gatewayBytes[1] = (byte)(value >> 8);
               gatewayBytes[0] = (byte)(value & 0xFF);
               s = "TS_GATEWAY"; 
               break;
            case (Int32)TristarStatusRegistersType.GATEWAY + 1: 
               gatewayBytes[3] = (byte)(value >> 8);
               gatewayBytes[2] = (byte)(value & 0xFF);
               updateGateway();
               s = "TS_GATEWAY"; 
               break;
            case (Int32)TristarStatusRegistersType.DNS_PRIMARY: 
               dnsPrimaryBytes[1] = (byte)(value >> 8);
               dnsPrimaryBytes[0] = (byte)(value & 0xFF);
               s = "TS_DNS_PRIMARY"; 
               break;
            case (Int32)TristarStatusRegistersType.DNS_PRIMARY + 1: 
               dnsPrimaryBytes[3] = (byte)(value >> 8);
               dnsPrimaryBytes[2] = (byte)(value & 0xFF);
               updateDnsPrimary();
               s = "TS_DNS_PRIMARY"; 
               break;
            case (Int32)TristarStatusRegistersType.DNS_SECONDARY: 
               dnsSecondaryBytes[1] = (byte)(value >> 8);
               dnsSecondaryBytes[0] = (byte)(value & 0xFF);
               s = "TS_DNS_SECONDARY"; 
               break;
            case (Int32)TristarStatusRegistersType.DNS_SECONDARY + 1: 
               dnsSecondaryBytes[3] = (byte)(value >> 8);
               dnsSecondaryBytes[2] = (byte)(value & 0xFF);
               updateDnsSecondary();
               s = "TS_DNS_SECONDARY"; 
               break;
            case (Int32)TristarStatusRegistersType.CONTROLLER_ID: 
               // Controller id registers put the high byte first in the character array. The
               // NetBIOS name and serial number registers put the low byte first. Only the eighth
               // register rebuilds the string.
               controllerIdChars[0] = (char)(value >> 8);
               controllerIdChars[1] = (char)(value & 0xFF);
               s = "TS_CONTROLLER_ID"; 
               break;
            // For example raw 0x4142 stores 'A' then 'B' in this buffer, while the same value in a
            // NET_BIOS_NAME register stores 'B' then 'A'.
            case (Int32)TristarStatusRegistersType.CONTROLLER_ID + 1: 
               controllerIdChars[2] = (char)(value >> 8);
               controllerIdChars[3] = (char)(value & 0xFF);
               s = "TS_CONTROLLER_ID"; 
               break;
            case (Int32)TristarStatusRegistersType.CONTROLLER_ID + 2: 
               controllerIdChars[4] = (char)(value >> 8);
               controllerIdChars[5] = (char)(value & 0xFF);
               s = "TS_CONTROLLER_ID"; 
               break;
            case (Int32)TristarStatusRegistersType.CONTROLLER_ID + 3: 
               controllerIdChars[6] = (char)(value >> 8);
               controllerIdChars[7] = (char)(value & 0xFF);
               s = "TS_CONTROLLER_ID"; 
               break;
            case (Int32)TristarStatusRegistersType.CONTROLLER_ID + 4: 
               controllerIdChars[8] = (char)(value >> 8);
               controllerIdChars[9] = (char)(value & 0xFF);
               s = "TS_CONTROLLER_ID"; 
               break;
            case (Int32)TristarStatusRegistersType.CONTROLLER_ID + 5: 
               controllerIdChars[10] = (char)(value >> 8);
               controllerIdChars[11] = (char)(value & 0xFF);
               s = ""; 
               break;
            case (Int32)TristarStatusRegistersType.CONTROLLER_ID + 6: 
               controllerIdChars[12] = (char)(value >> 8);
               controllerIdChars[13] = (char)(value & 0xFF);
               s = "TS_CONTROLLER_ID"; 
               break;
            case (Int32)TristarStatusRegistersType.CONTROLLER_ID + 7: 
               controllerIdChars[14] = (char)(value >> 8);
               controllerIdChars[15] = (char)(value & 0xFF);
               updateControllerId();
               s = "TS_CONTROLLER_ID"; 
               break;
            case (Int32)TristarStatusRegistersType.NET_FLAGS:
               // Register values other than the Static or DHCP codes become unknown instead of
               // being cast directly.
               if (value == (UInt16)AddressConfigurationType.Static)
               {
                  this.DhcpConfiguration = AddressConfigurationType.Static;
               }
               else if (value == (UInt16)AddressConfigurationType.DHCP)
               {
                  this.DhcpConfiguration = AddressConfigurationType.DHCP;
               }
               else
               {
                  this.DhcpConfiguration = AddressConfigurationType.unknown;
               }
               s = "TS_NET_FLAGS";
               break;
            case (Int32)TristarStatusRegistersType.MAC_ADDRESS:
               // The MAC uses the same low-byte-first layout over three registers. The third
               // register formats the bytes.
               macAddressBytes[1] = (byte)(value >> 8);
               macAddressBytes[0] = (byte)(value & 0xFF);
               s = "TS_MAC_ADDRESS";
               break;
            case (Int32)TristarStatusRegistersType.MAC_ADDRESS + 1:
               macAddressBytes[3] = (byte)(value >> 8);
               macAddressBytes[2] = (byte)(value & 0xFF);
               s = "TS_MAC_ADDRESS";
               break;
            case (Int32)TristarStatusRegistersType.MAC_ADDRESS + 2:
               macAddressBytes[5] = (byte)(value >> 8);
               macAddressBytes[4] = (byte)(value & 0xFF);
               UpdateMacAddress();
               s = "TS_MAC_ADDRESS";
               break;
            // Low byte first: raw 0x4142 puts 'B' at index 0 and 'A' at index 1.
            case (Int32)TristarStatusRegistersType.NET_BIOS_NAME: 
               netBiosNameChars[1] = (char)(value >> 8);
               netBiosNameChars[0] = (char)(value & 0xFF); 
               s = "TS_NETBIOS_NAME"; 
               break;
            case (Int32)TristarStatusRegistersType.NET_BIOS_NAME + 1: 
               netBiosNameChars[3] = (char)(value >> 8);
               netBiosNameChars[2] = (char)(value & 0xFF); 
               s = "TS_NETBIOS_NAME"; 
               break;
            case (Int32)TristarStatusRegistersType.NET_BIOS_NAME + 2: 
               netBiosNameChars[5] = (char)(value >> 8);
               netBiosNameChars[4] = (char)(value & 0xFF); 
               s = "TS_NETBIOS_NAME"; 
               break;
            case (Int32)TristarStatusRegistersType.NET_BIOS_NAME + 3: 
               netBiosNameChars[7] = (char)(value >> 8);
               netBiosNameChars[6] = (char)(value & 0xFF); 
               s = "TS_NETBIOS_NAME"; 
               break;
            case (Int32)TristarStatusRegistersType.NET_BIOS_NAME + 4: 
               netBiosNameChars[9] = (char)(value >> 8);
               netBiosNameChars[8] = (char)(value & 0xFF); 
               s = "TS_NETBIOS_NAME"; 
               break;
            case (Int32)TristarStatusRegistersType.NET_BIOS_NAME + 5: 
               netBiosNameChars[11] = (char)(value >> 8);
               netBiosNameChars[10] = (char)(value & 0xFF); 
               s = "TS_NETBIOS_NAME"; 
               break;
            case (Int32)TristarStatusRegistersType.NET_BIOS_NAME + 6: 
               netBiosNameChars[13] = (char)(value >> 8);
               netBiosNameChars[12] = (char)(value & 0xFF); 
               s = "TS_NETBIOS_NAME"; 
               break;
            case (Int32)TristarStatusRegistersType.NET_BIOS_NAME + 7: 
               netBiosNameChars[15] = (char)(value >> 8);
               netBiosNameChars[14] = (char)(value & 0xFF); 
               updateNetBiosName();
               s = "TS_NETBIOS_NAME"; 
               break;
            // Same low-byte-first layout as the NetBIOS name, with four registers for eight
            // characters.
            case (Int32)TristarEepromRegistersType.SERIAL_NUMBER: 
               serialNumberChars[1] = (char)(value >> 8);
               serialNumberChars[0] = (char)(value & 0xFF); 
               s = "TS_SER_NUM"; 
               break;
            case (Int32)TristarEepromRegistersType.SERIAL_NUMBER + 1: 
               serialNumberChars[3] = (char)(value >> 8);
               serialNumberChars[2] = (char)(value & 0xFF); 
               s = "TS_SER_NUM"; 
               break;
            case (Int32)TristarEepromRegistersType.SERIAL_NUMBER + 2: 
               serialNumberChars[5] = (char)(value >> 8);
               serialNumberChars[4] = (char)(value & 0xFF); 
               s = "TS_SER_NUM"; 
               break;
            // Only this register calls updateSerialNumber, so it publishes whatever the other
            // three registers left in the buffer, with any NULs shown as spaces.
            case (Int32)TristarEepromRegistersType.SERIAL_NUMBER + 3: 
               serialNumberChars[7] = (char)(value >> 8);
               serialNumberChars[6] = (char)(value & 0xFF);
               updateSerialNumber();
               s = "TS_SER_NUM"; break;
            // s still holds the method name here, so the trace reads className::updateProperty
            // followed by the address and value, for example 0x1234, 0x0005.
            default: 
               // Addresses without a case are traced at Critical level with both address and value
               // in hex, then ignored.
               Debugging.TRACE_EVENT(TraceEventType.Critical, 
                                     Debugging.TRACE_EVENT_ID_TMP, 
                                     className + s + ": 0x" + address.ToString("X04") + ", 0x" + value.ToString("X04")); 
               s = "unknown"; 
               break;
         }
      }
      /// <summary>
      /// Rebuilds IpAddress from ipAddressBytes; called only from the second IP register case.
      /// </summary>
      private void updateIpAddress()
      {
         string s = "::updateIpAddress";

         Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EVENT_ID_LOW_LEVEL, className + s);

         String strIpAddress = string.Empty;

         // Appends every byte of the buffer in index order as a decimal number followed by a dot.
         for (int i = 0; i < ipAddressBytes.Length; i++)
         {
            strIpAddress += ipAddressBytes[i].ToString() + ".";
         }
         this.IpAddress = strIpAddress.Substring(0, strIpAddress.LastIndexOf('0') - 3);
      }
      /// <summary>
      /// Same joining as updateIpAddress over netmaskBytes; called only from the second SUBNET_MASK
      /// case.
      /// </summary>
      private void updateNetmask()
      {
         string s = "::updateIpAddress";

         Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EVENT_ID_LOW_LEVEL, className + s);

         String strNetmask = string.Empty;

         for (int i = 0; i < this.netmaskBytes.Length; i++)
         {
            strNetmask += netmaskBytes[i].ToString() + ".";
         }
         this.Netmask = strNetmask.Substring(0, strNetmask.LastIndexOf('0') - 3);
      }
      /// <summary>
      /// Same joining over gatewayBytes; called only from the second GATEWAY case.
      /// </summary>
      private void updateGateway()
      {
         string s = "::updateIpAddress";

         Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EVENT_ID_LOW_LEVEL, className + s);

         String strGateway = string.Empty;

         for (int i = 0; i < this.gatewayBytes.Length; i++)
         {
            strGateway += gatewayBytes[i].ToString() + ".";
         }
         this.Gateway = strGateway.Substring(0, strGateway.LastIndexOf('0') - 3);
      }
      /// <summary>
      /// Same joining over dnsPrimaryBytes; called only from the second DNS_PRIMARY case.
      /// </summary>
      private void updateDnsPrimary()
      {
         string s = "::updateDnsPrimary";

         Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EVENT_ID_LOW_LEVEL, className + s);

         String strDnsPrimary = String.Empty;

         for (int i = 0; i < this.dnsPrimaryBytes.Length; i++)
         {
            strDnsPrimary += dnsPrimaryBytes[i].ToString() + ".";
         }
         this.DnsPrimary = strDnsPrimary.Substring(0, strDnsPrimary.LastIndexOf('0') - 3);
      }
      /// <summary>
      /// Same joining over dnsSecondaryBytes; called only from the second DNS_SECONDARY case.
      /// </summary>
      private void updateDnsSecondary()
      {
         string s = "::updateDnsSecondary";

         Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EVENT_ID_LOW_LEVEL, className + s);

         String strDnsSecondary = String.Empty;

         for (int i = 0; i < this.dnsSecondaryBytes.Length; i++)
         {
            strDnsSecondary += dnsSecondaryBytes[i].ToString() + ".";
         }
         this.DnsSecondary = strDnsSecondary.Substring(0, strDnsSecondary.LastIndexOf('0') - 3);
      }

      /// <summary>
      /// Builds a fixed 8-character string. NUL characters become spaces, so unread or short
      /// serials keep their length.
      /// </summary>
      private void updateSerialNumber()
      {
         string s = "::updateSerialNumber";

         Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EVENT_ID_LOW_LEVEL, className + s);

         // Starts empty and grows by one character per slot, so the result always has as many
         // characters as the buffer.
         String strSerialNumber = String.Empty;

         // For example 'A', 'B' and six NULs give AB followed by six spaces.
         for (int i = 0; i < serialNumberChars.Length; i++)
         {
            if (serialNumberChars[i] == 0)
            {
               strSerialNumber += " ";
            }
            else
            {
               strSerialNumber += serialNumberChars[i].ToString();
            }
         }

         this.SerialNumber = strSerialNumber;
      }

      /// <summary>
      /// Same rule as the serial number: the result is always 16 characters, with NULs shown as
      /// spaces.
      /// </summary>
      private void updateControllerId()
      {
         string s = "::updateControllerId";

         Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EVENT_ID_LOW_LEVEL, className + s);

         String strControllerId = String.Empty;

         for (int i = 0; i < controllerIdChars.Length; i++)
         {
            if (controllerIdChars[i] == 0)
            {
               strControllerId += " ";
            }
            else
            {
               strControllerId += controllerIdChars[i].ToString();
            }
         }

         this.ControllerId = strControllerId;
      }

      /// <summary>
      /// Same rule as the serial number over 16 characters, NULs shown as spaces; called only from
      /// NET_BIOS_NAME + 7.
      /// </summary>
      private void updateNetBiosName()
      {
         string s = "::updateNetBiosName";

         Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EVENT_ID_LOW_LEVEL, className + s);

         String strNetBiosName = String.Empty;

         for (int i = 0; i < netBiosNameChars.Length; i++)
         {
            if (netBiosNameChars[i] == 0)
            {
               strNetBiosName += " ";
            }
            else
            {
               strNetBiosName += netBiosNameChars[i].ToString();
            }
         }

         this.NetBiosName = strNetBiosName;
      }

      /// <summary>
      /// Allocates fresh byte and character buffers and zeroes every reading. Register cases index
      /// into these arrays, so this must run before any reply is decoded. OpenConnection calls it
      /// again so that a reconnect never combines half-values from the previous session.
      /// </summary>
      private void initializeProperties()
      {
         string s = "::initializeProperties";

         Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EVENT_ID_LOW_LEVEL, className + s);

         // Buffers are replaced with fresh zeroed arrays rather than cleared in place, so no
         // half-filled register value from before survives.
         this.serialNumberChars = new char[8];
         this.controllerIdChars = new char[16];
         this.netBiosNameChars = new char[16];
         this.macAddressBytes = new byte[6];
         this.ipAddressBytes = new byte[6];
         this.gatewayBytes = new byte[6];
         this.netmaskBytes = new byte[6];
         this.dnsPrimaryBytes = new byte[6];
         this.dnsSecondaryBytes = new byte[6];
         // The communication fault flag is cleared directly, not through ConnectionState, so no
         // state-change logic runs here.
         this.comFault = false;
         // Values are reset through their properties, so each one not already at its reset value
         // raises PropertyChanged and listeners see the reset.
         this.BatteryVoltage = 0.0;
         this.BatteryTerminalVoltage = 0.0;
         this.BatterySenseVoltage = 0.0;
         this.BatteryTemperature = 0;
         this.BatteryRegulationTemperature = 0;
         this.BatteryVoltageFiltered = 0.0;
         this.BatteryCurrentFiltered = 0.0;
         this.BatteryTemperatureCompensation = 0.0;
         this.BatteryTimeBetweenServiceAlerts = 0;
         this.BatteryRegulationVoltageLimit = 0.0;
         this.BatteryCurrentLimit = 0.0;
         this.SolarArrayVoltage = 0.0;
         this.SolarArrayCurrent = 0.0;
         // Raw halves are zeroed through the fields directly; only the combined values raise
         // notices.
         this.solarArrayTotalChargeHi = 0;
         this.solarArrayTotalChargeLo = 0;
         this.SolarArrayTotalCharge = 0.0;
         this.solarArrayCumulativeTotalChargeHi = 0;
         this.solarArrayCumulativeTotalChargeLo = 0;
         this.SolarArrayCumulativeTotalCharge = 0.0;
         this.SolarArrayTotalChargeInkWh = 0;
         this.SolarArrayTotalCumulativeChargeInkWh = 0;
         // Both scales go back to 0, so until the scale registers are read again every scaled
         // voltage, current and power decodes as 0.
         this.voltageScalingHi = 0;
         this.voltageScalingLo = 0.0;
         this.VoltageScaling = 0.0;
         this.currentScalingHi = 0;
         this.currentScalingLo = 0.0;
         this.CurrentScaling = 0.0;
         this.Rail12V = 0.0;
         this.Rail3V = 0.0;
         this.Rail1_8V = 0.0;
         this.MeterBusVoltage = 0.0;
         this.ExternalVoltageReference = 0.0;
         this.HeatsinkTemperature = 0;
         this.hourmeterHi = 0;
         this.hourmeterLo = 0;
         this.Hourmeter = 0;
         // Resetting faults and alarms through their properties raises an IsFaulted change if the
         // device was previously reported as faulted.
         this.SelfDiagnosticFaults = TristarFaultsType.none;
         this.alarmsHi = 0;
         this.alarmsLo = 0;
         // Reset after the raw alarm words so that the next PU_ALARM_LO starts from a zero high
         // word.
         this.Alarms = TristarAlarmsType.none;
         this.DipSwitchPositions = 0;
         // LED and charge state return to their START values; if ChargeState changes here, its
         // setter traces the change at Critical level.
         this.LedIndicatorsState = TristarLedStateType.LED_START;
         this.ChargeState = TristarChargeAndDiversionModesType.START;
         this.TargetVoltage = 0.0;
         this.OutputPower = 0.0;
         this.InputPower = 0.0;
         this.FlagsDaily = TristarLoggerFlagsType.none;
         this.AbsorptionVoltage = 0.0;
         this.FloatVoltage = 0.0;
         this.AbsorptionTime = 0;
         this.AbsorptionExtensionTime = 0;
         this.AbsorptionExtensionVoltageThreshold = 0.0;
         this.FloatStateCancelVoltage = 0.0;
         this.FloatStateCancelTime = 0;
         this.EqualizationVoltage = 0.0;
         this.TimeBetweenEqualizationCycles = 0;
         this.HighVoltageDisconnectThreshold = 0.0;
         this.HighVoltageReconnectThreshold = 0.0;
         this.TemperatureCompensationMaxLimit = 0;
         this.TemperatureCompensationMinLimit = 0;
         this.LedThresholdGreen = 0.0;
         this.LedThresholdGreenYellow = 0.0;
         this.ledThresholdYellow = 0.0;
         this.LedThresholdYellowRed = 0.0;
         // String readings go back to empty; Model is not in this list and keeps its value.
         this.SerialNumber = String.Empty;
         this.HardwareVersion = String.Empty;
         this.ControllerId = String.Empty;
         this.NetBiosName = String.Empty;
         this.IpAddress = String.Empty;
         // DHCP mode returns to unknown until NET_FLAGS is decoded again.
         this.DhcpConfiguration = AddressConfigurationType.unknown;
         this.Gateway = String.Empty;
         this.Netmask = String.Empty;
         this.DnsPrimary = String.Empty;
         this.DnsSecondary = String.Empty;
      }

#endregion // Private methods
   }
}
