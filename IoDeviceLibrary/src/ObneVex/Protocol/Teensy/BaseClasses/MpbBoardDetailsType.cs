/*
 * Holds a snapshot of an MPB board for serialization: the shared board fields from
 * NxtBoardDetailsType plus an enabled flag and a voltage for each of seven outputs (Apb1, Apb2,
 * K300, Camera, MaxaBeam, RangeFinder, LaserDazzler). The device constructor lets the base parse
 * the common fields first, then copies the fourteen MPB values from the MpbDevice. The
 * parameterless constructor instead resets everything through initializeProperties. Equality
 * chains onto the base comparison, so two instances match only when the shared fields and all
 * fourteen MPB values agree.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.Protocol;
using CommonLibrary.Protocol.JSON;
using IoDeviceLibrary.Devices.Teensy.Mpb;
using IoDeviceLibrary.Devices.Teensy.Shared;
using IoDeviceLibrary.Devices.Teensy.TeensyCommon;

namespace ObneVex.Protocol.Teensy.BaseClasses
{
    /// <summary>
    /// **** Serialization Class for internal usage ****
    /// 
    /// </summary>
    [ComVisible(false)]
    public class MpbBoardDetailsType : NxtBoardDetailsType
    {
        /// <summary>
        /// Prefix written before every trace message from this class.
        /// </summary>
        private const string className = "MpbDetailsType";
        
        // List of attributes used in JSON data
        private const string XML_Apb1Enabled = "Apb1Enabled";
        private const string XML_Apb2Enabled = "Apb2Enabled";
        private const string XML_K300Enabled = "K300Enabled";
        private const string XML_CameraEnabled = "CameraEnabled";
        private const string XML_MaxaBeamEnabled = "MaxaBeamEnabled";
        private const string XML_RangeFinderEnabled = "RangeFinderEnabled";
        private const string XML_LaserDazzlerEnabled = "LaserDazzlerEnabled";

        private const string XML_Apb1Voltage = "Apb1Voltage";
        private const string XML_Apb2Voltage = "Apb2Voltage";
        private const string XML_K300Voltage = "K300Voltage";
        private const string XML_CameraVoltage = "CameraVoltage";
        private const string XML_MaxaBeamVoltage = "MaxaBeamVoltage";
        private const string XML_RangeFinderVoltage = "RangeFinderVoltage";
        private const string XML_LaserDazzlerVoltage = "LaserDazzlerVoltage";

        /// <summary>
        /// Each flag is paired with a voltage property below, and the two members of a pair are
        /// reset, copied and compared together.
        /// </summary>
        [XmlElement(XML_Apb1Enabled, IsNullable = false)]
        public bool Apb1Enabled { get; set; }
        [XmlElement(XML_Apb2Enabled, IsNullable = false)]
        public bool Apb2Enabled { get; set; }
        [XmlElement(XML_K300Enabled, IsNullable = false)]
        public bool K300Enabled { get; set; }
        [XmlElement(XML_CameraEnabled, IsNullable = false)]
        public bool CameraEnabled { get; set; }
        [XmlElement(XML_MaxaBeamEnabled, IsNullable = false)]
        public bool MaxaBeamEnabled { get; set; }
        [XmlElement(XML_RangeFinderEnabled, IsNullable = false)]
        public bool RangeFinderEnabled { get; set; }
        [XmlElement(XML_LaserDazzlerEnabled, IsNullable = false)]
        public bool LaserDazzlerEnabled { get; set; }

        /// <summary>
        /// These properties are assigned plain doubles such as 0.0 further down, so Voltage takes a
        /// double through a conversion.
        /// </summary>
        [XmlElement(XML_Apb1Voltage, IsNullable = false)]
        public Voltage Apb1Voltage { get; set; }
        [XmlElement(XML_Apb2Voltage, IsNullable = false)]
        public Voltage Apb2Voltage { get; set; }
        [XmlElement(XML_K300Voltage, IsNullable = false)]
        public Voltage K300Voltage { get; set; }
        [XmlElement(XML_CameraVoltage, IsNullable = false)]
        public Voltage CameraVoltage { get; set; }
        [XmlElement(XML_MaxaBeamVoltage, IsNullable = false)]
        public Voltage MaxaBeamVoltage { get; set; }
        [XmlElement(XML_RangeFinderVoltage, IsNullable = false)]
        public Voltage RangeFinderVoltage { get; set; }
        [XmlElement(XML_LaserDazzlerVoltage, IsNullable = false)]
        public Voltage LaserDazzlerVoltage { get; set; }

        #region ===] Constructors/Destructors [===
        /// <summary>
        /// The base constructor runs first and derives connection state, firmware numbers, status,
        /// serial port and VdcIn from the same device, so this body adds only the MPB-specific
        /// values. A null device is passed on to the base, which marks the board not connected and
        /// fatally faulted. Here a null device sets every flag to false and every voltage to 0.0.
        /// </summary>
        public MpbBoardDetailsType(MpbDevice device)
            : base(device)
        {
            String message = "::MpbDetailsType()";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TPV_EventRange.DebuggingInfo, className + message);

            if (device != null)
            {
                this.Apb1Enabled = device.Apb1Enabled;
                this.Apb2Enabled = device.Apb2Enabled;
                this.K300Enabled = device.K300Enabled;
                this.CameraEnabled = device.CameraEnabled;
                this.LaserDazzlerEnabled = device.LaserDazzlerEnabled;
                this.MaxaBeamEnabled = device.MaxaBeamEnabled;
                this.RangeFinderEnabled = device.RangeFinderEnabled;

                this.Apb1Voltage = device.Apb1Voltage;
                this.Apb2Voltage = device.Apb2Voltage;
                this.K300Voltage = device.K300Voltage;
                this.CameraVoltage = device.CameraVoltage;
                this.LaserDazzlerVoltage = device.LaserDazzlerVoltage;
                this.MaxaBeamVoltage = device.MaxaBeamVoltage;
                this.RangeFinderVoltage = device.RangeFinderVoltage;
            }
            else
            {
                this.Apb1Enabled = false;
                this.Apb2Enabled = false;
                this.K300Enabled = false;
                this.CameraEnabled = false;
                this.LaserDazzlerEnabled = false;
                this.MaxaBeamEnabled = false;
                this.RangeFinderEnabled = false;

                this.Apb1Voltage = 0.0;
                this.Apb2Voltage = 0.0;
                this.K300Voltage = 0.0;
                this.CameraVoltage = 0.0;
                this.LaserDazzlerVoltage = 0.0;
                this.MaxaBeamVoltage = 0.0;
                this.RangeFinderVoltage = 0.0;
            }
        }

        /// <summary>
        /// **** Constructor for internal usage ****
        /// 
        /// </summary>
        public MpbBoardDetailsType()
        {
            String message = "::MpbDetailsType()";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TPV_EventRange.DebuggingInfo, className + message);
            // The virtual call runs the override below, which resets the shared fields through the
            // base before zeroing the MPB values.
            initializeProperties();
        }
        #endregion

        /// <summary>
        /// Resets the base fields first, then sets the fourteen MPB values to false and 0.0. Two
        /// instances built without a device therefore compare equal.
        /// </summary>
        protected override void initializeProperties()
        {
            String message = "::MpbDetailsTypeinitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TPV_EventRange.DebuggingInfo, className + message);

            base.initializeProperties();

            this.Apb1Enabled = false;
            this.Apb1Voltage = 0.0;
            this.Apb2Enabled = false;
            this.Apb2Voltage = 0.0;
            this.K300Enabled = false;
            this.K300Voltage = 0.0;
            this.CameraEnabled = false;
            this.CameraVoltage = 0.0;
            this.LaserDazzlerEnabled = false;
            this.LaserDazzlerVoltage = 0.0;
            this.MaxaBeamEnabled = false;
            this.MaxaBeamVoltage = 0.0;
            this.RangeFinderEnabled = false;
            this.RangeFinderVoltage = 0.0;
        }

        #region ===] Private Methods [===
        protected override bool equals(NxtBoardDetailsType a, NxtBoardDetailsType b)
        {
            String message = "::MpbDetailsTypeequals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TPV_EventRange.DebuggingInfo, className + message);

            // The base check handles nulls and the shared fields. Two null arguments pass it but
            // then fail the type test on the next line, so this override reports them unequal.
            if (!base.equals(a, b)) return false;
            // Both sides must be MPB details: an MPB compared with a PMB is unequal even when
            // every shared field matches.
            if (!(a is MpbBoardDetailsType) || !(b is MpbBoardDetailsType)) return false;

            MpbBoardDetailsType aa = a as MpbBoardDetailsType;
            MpbBoardDetailsType bb = b as MpbBoardDetailsType;
            // Compares the flag and the voltage of each output; a single difference, such as
            // CameraVoltage 12.0 against 11.9, makes the result false.
            if (aa.Apb1Enabled.Equals(bb.Apb1Enabled) && aa.Apb1Voltage.Equals(bb.Apb1Voltage)
                && aa.Apb2Enabled.Equals(bb.Apb2Enabled) && aa.Apb2Voltage.Equals(bb.Apb2Voltage)
                && aa.K300Enabled.Equals(bb.K300Enabled) && aa.K300Voltage.Equals(bb.K300Voltage)
                && aa.CameraEnabled.Equals(bb.CameraEnabled) && aa.CameraVoltage.Equals(bb.CameraVoltage)
                && aa.LaserDazzlerEnabled.Equals(bb.LaserDazzlerEnabled) && aa.LaserDazzlerVoltage.Equals(bb.LaserDazzlerVoltage)
                && aa.MaxaBeamEnabled.Equals(bb.MaxaBeamEnabled) && aa.MaxaBeamVoltage.Equals(bb.MaxaBeamVoltage)
                && aa.RangeFinderEnabled.Equals(bb.RangeFinderEnabled) && aa.RangeFinderVoltage.Equals(bb.RangeFinderVoltage))
                return true;

            return false;
        }
        #endregion

    }

}
