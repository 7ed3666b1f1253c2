/*
 * Holds a snapshot of a PMB board: the shared board fields plus flags for the ScHub, the motors
 * and two fans, and the board's hardware version. The device constructor lets the base parse the
 * common fields, then copies these values, reading the fan states only from a PMB_4 board.
 * Equality adds these fields, HwVersion included, to the shared comparison.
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
using IoDeviceLibrary.Devices.Teensy.Pmb;
using IoDeviceLibrary.Devices.Teensy.Shared;
using IoDeviceLibrary.Devices.Teensy.TeensyCommon;
using static IoDeviceLibrary.Devices.Teensy.TeensyCommon.Enums;

namespace ObneVex.Protocol.Teensy.BaseClasses
{
    /// <summary>
    /// **** Serialization Class for internal usage ****
    /// 
    /// </summary>
    [ComVisible(false)]
    public class PmbBoardDetailsType : NxtBoardDetailsType
    {
        private const string className = "PmbDetailsType";

        // List of attributes used in JSON data
        private const string XML_ScHubEnabled = "ScHubEnabled";
        private const string XML_MotorsEnabled = "MotorsEnabled";
        private const string XML_Fan1Enabled = "Fan1Enabled";
        private const string XML_Fan2Enabled = "Fan2Enabled";

        [XmlElement(XML_ScHubEnabled, IsNullable = false)]
        public bool ScHubEnabled { get; set; }
        [XmlElement(XML_MotorsEnabled, IsNullable = false)]
        public bool MotorsEnabled { get; set; }
        [XmlElement(XML_Fan1Enabled, IsNullable = false)]
        public bool Fan1Enabled { get; set; }
        [XmlElement(XML_Fan2Enabled, IsNullable = false)]
        public bool Fan2Enabled { get; set; }

        #region ===] Constructors/Destructors [===
        /// <summary>
        /// A null device is handed to the base, which marks the board not connected and fatally
        /// faulted. This body then gives it UNKNOWN hardware and sets all flags to false.
        /// </summary>
        public PmbBoardDetailsType(PmbDevice device)
            : base(device)
        {
            String message = "::PmbDetailsType()";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TPV_EventRange.DebuggingInfo, className + message);

            if (device != null)
            {
                this.ScHubEnabled = device.ScHubEnabled;
                this.MotorsEnabled = device.MotorEnabled;
                this.HwVersion = device.HardwareVersion;

                // Other hardware versions skip the fan readings, so both fan flags keep their
                // default false.
                if (device.HardwareVersion == HardwareVersionType.PMB_4)
                {
                    Fan1Enabled = device.Fan1;
                    Fan2Enabled = device.Fan2;
                }
            }
            else
            {
                this.ScHubEnabled = false;
                this.MotorsEnabled = false;
                this.HwVersion = HardwareVersionType.UNKNOWN;

                Fan1Enabled = false;
                Fan2Enabled = false;
            }
        }

        /// <summary>
        /// **** Constructor for internal usage ****
        /// 
        /// </summary>
        public PmbBoardDetailsType()
        {
            String message = "::PmbDetailsType()";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TPV_EventRange.DebuggingInfo, className + message);
            // This class doesn't override initializeProperties, so only the shared fields are
            // reset. Its own flags stay false and HwVersion keeps the enum's default value.
            initializeProperties();
        }
        #endregion

        #region ===] Private Methods [===
        protected override bool equals(NxtBoardDetailsType a, NxtBoardDetailsType b)
        {
            String message = "::PmbDetailsTypeequals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TPV_EventRange.DebuggingInfo, className + message);

            // The base checks nulls and the shared fields. A PMB never equals an MPB or any other
            // subclass, even when the shared fields agree.
            if (!base.equals(a, b)) return false;
            if (!(a is PmbBoardDetailsType) || !(b is PmbBoardDetailsType)) return false;

            PmbBoardDetailsType aa = a as PmbBoardDetailsType;
            PmbBoardDetailsType bb = b as PmbBoardDetailsType;

            // HwVersion is compared here because the base comparison leaves it out.
            return (aa.ScHubEnabled == bb.ScHubEnabled && aa.MotorsEnabled == bb.MotorsEnabled && aa.HwVersion == bb.HwVersion
                && aa.Fan1Enabled == bb.Fan1Enabled && aa.Fan2Enabled == bb.Fan2Enabled);
        }
        #endregion

    }

}
