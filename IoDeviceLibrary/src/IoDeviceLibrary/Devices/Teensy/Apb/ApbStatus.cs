/*
 * Holds one snapshot of a device's reported state: enum modes and fault codes, on/off flags, two
 * counters, and analog readings such as input voltage and current, temperature, humidity, two hall
 * sensors and several gain stages. The constructor sets a fixed starting state, and the typed
 * Equals compares two snapshots field by field, which lets a newly read status be checked against
 * an earlier one. Hashing is handed to the base class.
 */
using System;
using IoDeviceLibrary.Devices.Teensy.Shared;
using static IoDeviceLibrary.Devices.Teensy.TeensyCommon.Enums;
using TeensyLibrary.Devices.TeensyCommon;

namespace IoDeviceLibrary.Devices.Teensy.Apb
{
    /// <summary>
    /// ComVisible(false) hides this type from COM clients even when the assembly as a whole is
    /// exposed to COM.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ApbStatus : TeensyStatusProperty, IEquatable<ApbStatus>
    {
        public Enums.ApbBeamWidthType BeamWidth { get; set; }
        public Enums.ApbBeamWidthType BeamWidthSwitch { get; set; }
        public Enums.ApbFaultCodesType FaultCode { get; set;}
        public Enums.ApbAmpFaultCodesType AmpFaultCode { get; set; }
        public bool PowerStatus { get; set; }
        public bool AmpPowerStatus { get; set; }
        public bool ThermalShutdownAlarm { get; set; }
        public bool VoiceBoost { get; set; }
        public bool VoiceBoostSwitch {get; set;}
        public bool ThermalShutdownWarning { get; set; }
        public bool ControlUnit { get; set; }
        public bool AmpFault  { get; set; }
        public bool AmpClip  { get; set; }
        public uint AmpClipCounter  { get; set; }
        public int AmpFaultCounter  { get; set; }
        public bool SdCard { get; set; }
        public Enums.ApbInputModeType InputMode { get; set; }
        public TeensyValidVinType ValidVin { get; set; }
        public Voltage VdcIn { get; set; }
        public AnalogProperty IdcIn { get; set; }
        public AnalogPropertyIntEquality Temp { get; set; }
        public AnalogPropertyIntEquality Humidity { get; set; }
        public AnalogProperty Hall1 { get; set; }
        public AnalogProperty Hall2 { get; set; }
        public AnalogProperty GainMaster { get; set; }
        public AnalogProperty GainAnalogCh { get; set; }
        public AnalogProperty GainUsbCh { get; set; }
        public AnalogProperty GainMixer1 { get; set; }
        public AnalogProperty GainMixer2 { get; set; }
        public AnalogProperty GainMixer3 { get; set; }
        public AnalogProperty GainMixer4 { get; set; }
        public AnalogProperty GainMixer5 { get; set; }
        public AnalogProperty IsMonRaw { get; set; }
        public AnalogProperty IsMonRawMean { get; set; }
        public AnalogProperty IsMonCalMean { get; set; }
        public byte Peak { get; set; }


        /// <summary>
        /// Sets a known starting state: narrow beam width, no fault codes, zeroed counters, muted
        /// input and every assigned flag off. AmpPowerStatus, ValidVin and Peak are not assigned
        /// here, so they keep their C# defaults: false, the enum value backed by zero, and 0.
        /// </summary>
        public ApbStatus()
        {
            BeamWidth = Enums.ApbBeamWidthType.BEAMWIDTH_NARROW;
            BeamWidthSwitch = Enums.ApbBeamWidthType.BEAMWIDTH_NARROW;

            AmpFault = false;
            AmpClip = false;
            FaultCode = Enums.ApbFaultCodesType.NO_FAULT;
            AmpFaultCode = Enums.ApbAmpFaultCodesType.CLEAN;
            AmpFaultCounter = 0;
            AmpClipCounter = 0;

            PowerStatus =false;
            ThermalShutdownAlarm = false;
            ThermalShutdownWarning = false;

            VoiceBoost = false;
            VoiceBoostSwitch = false;
            // Assigning the literal 0 to Voltage and AnalogProperty members compiles only through
            // an implicit conversion from int that those types supply.
            VdcIn = 0;
            IdcIn = 0;
            ControlUnit = false;
            InputMode = Enums.ApbInputModeType.INPUTMODE_MUTE;
            Temp = 0;
            Humidity = 0;
            Hall1 = 0;
            Hall2 = 0;
            
            GainMaster = 0;
            GainAnalogCh = 0;
            GainUsbCh = 0;
            GainMixer1 = 0;
            GainMixer2 = 0;
            GainMixer3 = 0;
            GainMixer4 = 0;
            GainMixer5 = 0;

            IsMonRaw = 0;
            IsMonRawMean = 0;
            IsMonCalMean = 0;

            SdCard = false; 
        } //constructor of ApbStatus

        /// <summary>
        /// Returns false for null, and otherwise joins the checks with &amp;&amp;, so evaluation
        /// stops at the first field that differs. Enum, bool and counter fields are compared with
        /// ==, while voltage, current, temperature, humidity, hall and gain readings use their own
        /// types' Equals, so those types decide when two readings match. ValidVin, Peak, IsMonRaw,
        /// IsMonRawMean and IsMonCalMean are not compared, so two snapshots that differ only in
        /// those members count as equal.
        /// </summary>
        public bool Equals(ApbStatus otherStatus)
        {
            if (otherStatus == null) return false;

            return BeamWidth == otherStatus.BeamWidth && 
                BeamWidthSwitch == otherStatus.BeamWidthSwitch &&
                AmpFault == otherStatus.AmpFault &&
                AmpClip == otherStatus.AmpClip && 
                FaultCode == otherStatus.FaultCode &&
                AmpFaultCode == otherStatus.AmpFaultCode &&
                AmpFaultCounter == otherStatus.AmpFaultCounter &&
                AmpClipCounter == otherStatus.AmpClipCounter &&
                PowerStatus == otherStatus.PowerStatus &&
                AmpPowerStatus == otherStatus.AmpPowerStatus &&
                ThermalShutdownAlarm == otherStatus.ThermalShutdownAlarm && 
                ThermalShutdownWarning == otherStatus.ThermalShutdownWarning &&
                VoiceBoost == otherStatus.VoiceBoost && 
                VoiceBoostSwitch == otherStatus.VoiceBoostSwitch &&
                VdcIn.Equals(otherStatus.VdcIn) &&
                IdcIn.Equals(otherStatus.IdcIn) &&
                ControlUnit == otherStatus.ControlUnit && 
                InputMode == otherStatus.InputMode && 
                Temp.Equals(otherStatus.Temp) &&
                Humidity.Equals(otherStatus.Humidity) && 
                Hall1.Equals(otherStatus.Hall1) && 
                Hall2.Equals(otherStatus.Hall2) && 
                GainMaster.Equals(otherStatus.GainMaster) && 
                GainAnalogCh.Equals(otherStatus.GainAnalogCh) && 
                GainUsbCh.Equals(otherStatus.GainUsbCh) && 
                GainMixer1.Equals(otherStatus.GainMixer1) && 
                GainMixer2.Equals(otherStatus.GainMixer2) && 
                GainMixer3.Equals(otherStatus.GainMixer3) && 
                GainMixer4.Equals(otherStatus.GainMixer4) && 
                GainMixer5.Equals(otherStatus.GainMixer5) &&
                SdCard.Equals(otherStatus.SdCard);
 
        }

        /// <summary>
        /// Delegates to the base class implementation instead of combining the fields that Equals
        /// compares.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
