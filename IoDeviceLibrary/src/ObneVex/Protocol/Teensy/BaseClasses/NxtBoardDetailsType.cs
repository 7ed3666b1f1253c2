/*
 * Base for board detail snapshots that are exchanged as JSON through hashtables. A TeensyDevice
 * passed to the protected constructor is translated once into plain values: firmware version
 * numbers, a status derived from connection, input voltage and fault flags, a serial port number
 * taken from the port name, and VdcIn. ToHashtable and FromHashtable map the shared fields to and
 * from string keys, while the XML entry points throw. Equality goes through the virtual equals, so
 * subclasses can compare their own fields after the shared ones. initializeProperties is the
 * virtual reset that subclasses call from their parameterless constructors.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using System.Collections;
using System.Diagnostics;
using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.Protocol;
using CommonLibrary.Protocol.JSON;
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
    public abstract class NxtBoardDetailsType : JsonSerializableBase
    {
        private const string className = "TeensyDetailsType";

        // List of attributes used in JSON data
        private const string XML_MpbDetails = "AmpDetails";

        private const string XML_FwVersion = "FwVersion";
        private const string XML_FaultDetail = "FaultDetail";
        private const string XML_Status = "Status";
        private const string XML_ConnectionState = "ConnectionState";
        private const string XML_SerialPort = "SerialPort";
        private const string XML_VdcIn = "VdcIn";
        private const string XML_HwVersion = "HwVersion";

        /// <summary>
        /// The four version bytes are filled only from the device's dotted version string. They are
        /// skipped by XML, not written to the hashtable and not compared by equals.
        /// </summary>
        [XmlIgnore]
        public Byte FwVerMajor { get; set; }
        [XmlIgnore]
        public Byte FwVerMinor { get; set; }
        [XmlIgnore]
        public Byte FwVerRevision { get; set; }
        [XmlIgnore]
        public Byte FwVerBuild { get; set; }

        /// <summary>
        /// Except for HwVersion, these element names are also the hashtable keys written by
        /// ToHashtable and read back in FromHashtable.
        /// </summary>
        [XmlElement(XML_FwVersion, IsNullable = false)]
        public String FwVersion { get; set; }
        [XmlElement(XML_FaultDetail, IsNullable = false)]
        public NxtBoardFaultFlagsValueType FaultDetail { get; set; }
        [XmlElement(XML_HwVersion, IsNullable = false)]
        public HardwareVersionType HwVersion { get; set; }
        [XmlElement(XML_Status, IsNullable = false)]
        public OperationalStatusType Status { get; set; }
        [XmlElement(XML_ConnectionState, IsNullable = false)]
        public ConnectionStateType ConnectionState { get; set; }

        [XmlElement(XML_SerialPort, IsNullable = false)]
        public Byte SerialPort { get; set; }
        [XmlElement(XML_VdcIn, IsNullable = false)]
        public Voltage VdcIn { get; set; }

        #region ===] Constructors/Destructors [===

        /// <summary>
        /// **** Constructor for internal usage ****
        /// 
        /// </summary>
        protected NxtBoardDetailsType()
        {
            // Leaves every property at its C# default; subclasses call initializeProperties
            // themselves.
            String message = "()";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TPV_EventRange.DebuggingInfo, className + message);
        }

        protected NxtBoardDetailsType(TeensyDevice device)
        {
            String message = "(TeensyDevice device)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TPV_EventRange.DebuggingInfo, className + message);
            // The device is read only here, so the object keeps the values the device had at
            // construction.
            parseTeensyDevice(device);
        }

        #endregion

        #region ===] Public Methods [===

        public override System.String ToString()
        {
            String message = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TPV_EventRange.DebuggingInfo, className + message);
            // Builds a one-line summary of the shared fields, with the four version bytes listed
            // beside the raw FwVersion string.
            return ("Status: " + Status.ToString() + ", FwVersion: " + FwVersion + ", FwMajor: " + FwVerMajor.ToString()
                    + ", FwMinor: " + FwVerMinor.ToString() + ", FwRevision: " + FwVerRevision.ToString() + ", FwBuild: " + FwVerBuild.ToString()
                    + ", FaultDetail: " + FaultDetail.ToString() + ", ConnectionState: " + ConnectionState.ToString() 
                    + ", SerialPort: " + SerialPort.ToString() 
                    + ", VdcIn: " + VdcIn.ToString());
        }

        public override bool Equals(System.Object obj)
        {
            String message = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TPV_EventRange.DebuggingInfo, className + message);
            if (obj == null)
            {
                return false;
            }

            // Any subclass is accepted here. The type-specific test happens inside the virtual
            // equals, which dispatches on this object's runtime type.
            NxtBoardDetailsType p = obj as NxtBoardDetailsType;
            if (p == null)
            {
                return false;
            }

            return equals(this, p);
        }

        public override Int32 GetHashCode()
        {
            String message = "::GetHashCode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TPV_EventRange.DebuggingInfo, className + message);
            // Derived only from the base class hash, not from the fields that equals compares.
            return (base.GetHashCode() + 1);
        }

        #endregion

        #region ===] Protected Methods [===
        
        // Methods for JSON DictionaryEntry handling
        protected override void ToHashtable(Hashtable hashtable)
        {
            String message = "::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TPV_EventRange.DebuggingInfo, className + message);

            // Status goes out as the decimal text of its byte value, so a Status whose byte value
            // is 3 becomes "3". This is why FromHashtable accepts either a string or a double for
            // this key. The other values are added as their own types.
            hashtable.Add(XML_Status, ((byte)this.Status).ToString());
            hashtable.Add(XML_FwVersion, this.FwVersion);
            hashtable.Add(XML_FaultDetail, this.FaultDetail);
            hashtable.Add(XML_ConnectionState, this.ConnectionState);
            hashtable.Add(XML_SerialPort, this.SerialPort);
            hashtable.Add(XML_VdcIn, this.VdcIn);
        }
        protected override void FromHashtable(DictionaryEntry entry)
        {
            String message = "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TPV_EventRange.DebuggingInfo, className + message);

            // Called once per entry, with the key selecting the property. Numeric values must
            // arrive boxed as double, as a JSON parser yields them, because unboxing any other
            // numeric type throws InvalidCastException.
            String key = (String)entry.Key;
            switch (key)
            {
                case XML_Status:
                    // A string is parsed and a double is truncated to byte, then cast to the enum. Numbers with no
                    // matching member still produce an enum value, just not a named one.
                    this.Status = (OperationalStatusType)((entry.Value is String) ? Byte.Parse((String)entry.Value) : (byte)(double)entry.Value);
                    break;
                case XML_FwVersion:
                    this.FwVersion = (String)entry.Value;
                    break;
                case XML_FaultDetail:
                    // Truncated to ushort before the enum cast, so 5.0 becomes 5.
                    this.FaultDetail = (NxtBoardFaultFlagsValueType)((ushort)(double)entry.Value);
                    break;
                case XML_ConnectionState:
                    this.ConnectionState = (ConnectionStateType)((byte)(double)entry.Value);
                    break;
                case XML_SerialPort:
                    this.SerialPort = (Byte)((double)entry.Value);
                    break;
                case XML_VdcIn:
                    this.VdcIn = (Voltage)((double)entry.Value);
                    break;
                default:
                    // Unknown keys are logged at error level and otherwise ignored, so extra
                    // entries don't stop parsing.
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)Debugging.TPV_EventRange.DebuggingErrors, className + message);
                    break;
            }
        }

        /// <summary>
        /// Legacy Write and Parse XML methods required by IXmlSerializable
        /// </summary>
        /// <param name="writer"></param>
        public override void WriteXml(XmlWriter writer)
        {
            // This type is written only through ToHashtable; writing it as XML throws
            // NotSupportedException.
            throw new NotSupportedException();
        }

        // Methods for XML ElementsList handling
        /// <summary>
        /// Legacy parse methods required by IXmlSerializable
        /// </summary>
        /// <param name="reader"></param>
        protected override void ParseXml(XmlReader reader)
        {
            // Reading XML throws as well, so incoming data must come through FromHashtable.
            throw new NotSupportedException();
        }

        private void parseTeensyDevice(TeensyDevice device)
        {
            // Without a device, the board reads as not connected and fatally faulted, with zero
            // version, port and voltage.
            if (device == null)
            {
                this.ConnectionState = ConnectionStateType.Not_Connected;
                this.FwVerMajor = 0;
                this.FwVerMinor = 0;
                this.FwVerRevision = 0;
                this.FwVerBuild = 0;
                this.Status = OperationalStatusType.FATALLY_FAULTED;

                this.SerialPort = 0;
                this.VdcIn = 0.0;
            }
            else
            {
                this.ConnectionState = device.ConnectionState;

                // FwVerMajor
                this.FwVerMajor = 0;
                // All four numbers start at zero, so a version string with fewer parts leaves the
                // missing ones at 0.
                this.FwVerMinor = 0;
                this.FwVerRevision = 0;
                this.FwVerBuild = 0;
                string[] verSplit = null;
                // A null VersionInfo leaves verSplit null and all four version bytes at zero.
                if (device.VersionInfo != null && !String.IsNullOrEmpty(device.VersionInfo.Version.ToString()))
                    verSplit = device.VersionInfo.Version.Split('.');
                if (verSplit != null)
                {
                    if (verSplit.Count() >= 4) this.FwVerBuild = byte.Parse((String)verSplit.GetValue(3));
                    if (verSplit.Count() >= 3) this.FwVerRevision = byte.Parse((String)verSplit.GetValue(2));
                    if (verSplit.Count() >= 2) this.FwVerMinor = byte.Parse((String)verSplit.GetValue(1));
                    if (verSplit.Count() >= 1) this.FwVerMajor = byte.Parse((String)verSplit.GetValue(0));

                }

                // Status is chosen in a fixed order. A connected board with invalid input voltage
                // is LOWPOWER even if it is also faulted. With valid voltage, fatal faults outrank
                // ordinary ones, and a board with neither is INACTIVE. A board that isn't
                // connected is FATALLY_FAULTED.
                if (device.ConnectionState == ConnectionStateType.Connected)
                {
                    if (!device.ValidVin)
                    {
                        this.Status = OperationalStatusType.LOWPOWER;
                    }
                    else
                    {
                        if (device.IsFatallyFaulted)
                        {
                            this.Status = OperationalStatusType.FATALLY_FAULTED;
                        }
                        else if (device.IsFaulted)
                        {
                            this.Status = OperationalStatusType.FAULTED;
                        }
                        else
                        {
                            this.Status = OperationalStatusType.INACTIVE;
                        }
                    }
                }
                else
                {
                    this.Status = OperationalStatusType.FATALLY_FAULTED;
                }

                string portName = device.PortName;
                // Takes the first run of digits in the port name. "COM12" gives 12, while "COM300"
                // gives "300", which fails Byte.TryParse. A name with no digits gives an empty
                // match. Both failure cases set SerialPort to 0.
                var stringSequences = System.Text.RegularExpressions.Regex.Match(portName, @"\d+").Value;

                if (stringSequences.Length > 0)
                {
                    Byte port;

                    if (Byte.TryParse(stringSequences, out port))
                        this.SerialPort = port; else SerialPort = 0;
                }
                else { SerialPort = 0; }

                this.VdcIn = device.VdcIn;
            }
        }
        /// <summary>
        /// Resets the shared fields to an inactive, disconnected state with an empty FwVersion and
        /// no faults; overrides call this first and then reset their own fields. The version bytes
        /// and HwVersion are left untouched.
        /// </summary>
        protected virtual void initializeProperties()
        {
            String message = "::initializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TPV_EventRange.DebuggingInfo, className + message);

            this.Status = OperationalStatusType.INACTIVE;
            this.FwVersion = string.Empty;
            this.FaultDetail = NxtBoardFaultFlagsValueType.none;
            this.SerialPort = 0;
            this.VdcIn = 0.0;
            
            this.ConnectionState = ConnectionStateType.Not_Connected;
        }
        protected virtual bool equals(NxtBoardDetailsType a, NxtBoardDetailsType b)
        {
            String message = "::equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TPV_EventRange.DebuggingInfo, className + message);
            // Two null references count as equal and a single null as unequal, before any field is
            // read.
            if (Object.ReferenceEquals(a, null) && Object.ReferenceEquals(b, null))
            {
                return true;
            }
            if (Object.ReferenceEquals(a, null) || Object.ReferenceEquals(b, null))
            {
                return false;
            }

            // Compares only status, FwVersion, fault flags, connection state, serial port and
            // VdcIn. String.Equals treats two null FwVersion values as equal.
            if (a.Status.Equals(b.Status) && String.Equals(a.FwVersion, b.FwVersion) && a.FaultDetail.Equals(b.FaultDetail)
                && a.ConnectionState.Equals(b.ConnectionState) && a.SerialPort.Equals(b.SerialPort) && a.VdcIn.Equals(b.VdcIn))
                return true;

            return false;
        }
        #endregion
    }

}
