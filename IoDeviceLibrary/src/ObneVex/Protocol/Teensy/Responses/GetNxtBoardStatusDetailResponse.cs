/*
 * Encodes and decodes the fixed-layout payload of command 0xe0, which reports the main, power and
 * two amplifier boards together. Each typed property reads or writes its own bytes of the base
 * class's Data buffer at a fixed index, so that buffer is the only state the accessors share. A
 * received reply passes through a base constructor that fills Data, then through updateDetails,
 * which reads the properties and packs them into four detail objects. A reply built for sending
 * goes the other way: the details constructor scales and narrows each value and writes it through
 * the setters.
 */
using System;
using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.Protocol;
using PanTiltLibrary.Protocol;
using PanTiltLibrary.Protocol.Telvotec;
using ObneVex.Protocol.Teensy.BaseClasses;
using IoDeviceLibrary.Devices.Teensy.Shared;
using System.Diagnostics;

namespace ObneVex.Protocol.Teensy.Responses
{
    /// <summary>
    /// Reply to command 0xe0 that carries the main, power and two amplifier board details in one
    /// fixed payload. Multi-byte fields are little-endian, and voltages are stored in hundredths of
    /// a volt.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class GetNxtBoardStatusDetailResponse : MoxaResponse
    {
        /// <summary>
        /// Prefix for the trace messages written by the constructors. Each constructor appends its
        /// own strName suffix to it.
        /// </summary>
        private const string className = "GetApbDetailedStatusResponse";

        /// <summary>
        /// Command code handed to the base constructors. It is passed alongside the source response
        /// when an existing response is reinterpreted.
        /// </summary>
        private const byte COMMAND = 0xe0;

        /// <summary>
        /// These four objects are filled only by updateDetails. They are snapshots: later writes
        /// through the byte setters change Data but not these objects, so they can drift apart if a
        /// caller edits fields afterwards.
        /// </summary>
        public MpbBoardDetailsType MpbDetails { get; private set; }
        public PmbBoardDetailsType PmbDetails { get; private set; }
        public ApbBoardDetailsType Apb1Details { get; private set; }
        public ApbBoardDetailsType Apb2Details { get; private set; }

        /// <summary>
        /// Plain byte accessors read and write Data directly, so Data must already be at least as
        /// long as the index used.
        /// </summary>
        public byte MpbSerialPort { get { return Data[indexOfMpbSerialPort]; } set { Data[indexOfMpbSerialPort] = value; } }

        /// <summary>
        /// Any byte casts to the enum, including values with no named member. The setter keeps only
        /// the low eight bits of the enum value.
        /// </summary>
        public ConnectionStateType MpbConnectionState { get { return (ConnectionStateType)Data[indexOfMpbConnectionState]; } set { Data[indexOfMpbConnectionState] = (byte)value; } }

        /// <summary>
        /// Status sits one byte before the connection state, even though the accessors are declared
        /// in the other order. The layout follows the index constants, not declaration order.
        /// </summary>
        public OperationalStatusType MpbStatus { get { return (OperationalStatusType)Data[indexOfMpbStatus]; } set { Data[indexOfMpbStatus] = (byte)value; } }

        public byte MpbFwVerMajor { get { return Data[indexOfMpbFwVerMajor]; } set { Data[indexOfMpbFwVerMajor] = value; } }

        public byte MpbFwVerMinor { get { return Data[indexOfMpbFwVerMinor]; } set { Data[indexOfMpbFwVerMinor] = value; } }

        public byte MpbFwVerRevision { get { return Data[indexOfMpbFwVerRevision]; } set { Data[indexOfMpbFwVerRevision] = value; } }

        public byte MpbFwVerBuild { get { return Data[indexOfMpbFwVerBuild]; } set { Data[indexOfMpbFwVerBuild] = value; } }

        protected string MpbFwVersion
        {
            get
            {
                return Data[indexOfMpbFwVerMajor].ToString() + "." + Data[indexOfMpbFwVerMinor].ToString() + "." + Data[indexOfMpbFwVerRevision].ToString() + "." + Data[indexOfMpbFwVerBuild].ToString();
            }
            // Null or empty gives 0.0.0.0. A part that is not a byte (for example "300" or "x") is
            // stored as 0. Parts beyond the fourth are ignored, and missing parts are padded with
            // 0, so "1.2" gives 1,2,0,0.
            set
            {
                string[] fwVersionElements;
                if (string.IsNullOrEmpty(value))
                {
                    fwVersionElements = new string[] { "0", "0", "0", "0" };
                }
                else
                {
                    // Splitting keeps empty parts, so "1..3" gives "1", "", "3". The empty part
                    // fails to parse and is written as 0, which yields 1,0,3,0.
                    fwVersionElements = value.Split('.');
                }
                int i = 0;
                // The four version bytes must stay contiguous from the major index, because the
                // setter addresses them as major + i.
                while ((i < 4) && (i < fwVersionElements.Length))
                {
                    byte elementValue = 0;
                    // The boolean result is ignored because a failed parse leaves elementValue at
                    // 0, and that is the value stored. Surrounding spaces are accepted by the
                    // default number style, so " 7" parses as 7.
                    byte.TryParse(fwVersionElements[i], out elementValue);
                    Data[indexOfMpbFwVerMajor + i] = elementValue;
                    i++;
                }
                // This loop runs only when fewer than four parts were given. It clears the
                // remaining version bytes so that stale values from earlier writes do not survive.
                while (i < 4)
                {
                    Data[indexOfMpbFwVerMajor + i] = 0;
                    i++;
                }
            }
        }
        /// <summary>
        /// Main board block covers bytes 4 to 12. The input voltage takes two bytes, 11 and 12.
        /// </summary>
        private const int indexOfMpbStatus = 4;
        private const int indexOfMpbConnectionState = 5;
        private const int indexOfMpbFwVerMajor = 6;
        private const int indexOfMpbFwVerMinor = 7;
        private const int indexOfMpbFwVerRevision = 8;
        private const int indexOfMpbFwVerBuild = 9;
        private const int indexOfMpbSerialPort = 10;
        /// <summary>
        /// The two bytes at 11 and 12 are the last part of the main board block. The power board
        /// block starts right after them at 13.
        /// </summary>
        private const int indexOfMpbVdcIn = 11;
        /// <summary>
        /// Low byte first. For example, 12.34 V is 1234 (0x04D2), stored as 0xD2 then 0x04.
        /// </summary>
        public ushort MpbVdcIn { get { return (ushort)(((int)Data[indexOfMpbVdcIn]) + (((int)Data[indexOfMpbVdcIn + 1]) << 8)); } private set { Data[indexOfMpbVdcIn] = (byte)(value); Data[indexOfMpbVdcIn + 1] = (byte)(value >> 8); } }

        /// <summary>
        /// Enable flags are single bytes. When details are built, any nonzero value reads as
        /// enabled.
        /// </summary>
        public byte Apb1Enabled { get { return Data[indexOfApb1Enabled]; } set { Data[indexOfApb1Enabled] = value; } }
        public byte Apb2Enabled { get { return Data[indexOfApb2Enabled]; } set { Data[indexOfApb2Enabled] = value; } }
        public byte K300Enabled { get { return Data[indexOfK300Enabled]; } set { Data[indexOfK300Enabled] = value; } }
        public byte CameraEnabled { get { return Data[indexOfCameraEnabled]; } set { Data[indexOfCameraEnabled] = value; } }
        public byte LaserDazzlerEnabled { get { return Data[indexOfLaserDazzlerEnabled]; } set { Data[indexOfLaserDazzlerEnabled] = value; } }
        public byte MaxaBeamEnabled { get { return Data[indexOfMaxaBeamEnabled]; } set { Data[indexOfMaxaBeamEnabled] = value; } }
        public byte RangeFinderEnabled { get { return Data[indexOfRangeFinderEnabled]; } set { Data[indexOfRangeFinderEnabled] = value; } }
        /// <summary>
        /// Peripheral voltages are consecutive two-byte fields from 53 to 66, in the same
        /// hundredths format as VdcIn.
        /// </summary>
        private const int indexOfApb1Voltage = 53;
        private const int indexOfApb2Voltage = 55;
        private const int indexOfK300Voltage = 57;
        private const int indexOfCameraVoltage = 59;
        private const int indexOfLaserDazzlerVoltage = 61;
        private const int indexOfMaxaBeamVoltage = 63;
        private const int indexOfRangeFinderVoltage = 65;
        /// <summary>
        /// For example, 5.00 V is held as 500 (0x01F4), stored as 0xF4 at 53 and 0x01 at 54. The
        /// getter rebuilds it as 0xF4 + 0x01 * 256 = 500.
        /// </summary>
        public ushort Apb1Voltage { get { return (ushort)(((int)Data[indexOfApb1Voltage]) + (((int)Data[indexOfApb1Voltage + 1]) << 8)); } private set { Data[indexOfApb1Voltage] = (byte)(value); Data[indexOfApb1Voltage + 1] = (byte)(value >> 8); } }
        public ushort Apb2Voltage { get { return (ushort)(((int)Data[indexOfApb2Voltage]) + (((int)Data[indexOfApb2Voltage + 1]) << 8)); } private set { Data[indexOfApb2Voltage] = (byte)(value); Data[indexOfApb2Voltage + 1] = (byte)(value >> 8); } }
        public ushort K300Voltage { get { return (ushort)(((int)Data[indexOfK300Voltage]) + (((int)Data[indexOfK300Voltage + 1]) << 8)); } private set { Data[indexOfK300Voltage] = (byte)(value); Data[indexOfK300Voltage + 1] = (byte)(value >> 8); } }
        public ushort CameraVoltage { get { return (ushort)(((int)Data[indexOfCameraVoltage]) + (((int)Data[indexOfCameraVoltage + 1]) << 8)); } private set { Data[indexOfCameraVoltage] = (byte)(value); Data[indexOfCameraVoltage + 1] = (byte)(value >> 8); } }
        public ushort LaserDazzlerVoltage { get { return (ushort)(((int)Data[indexOfLaserDazzlerVoltage]) + (((int)Data[indexOfLaserDazzlerVoltage + 1]) << 8)); } private set { Data[indexOfLaserDazzlerVoltage] = (byte)(value); Data[indexOfLaserDazzlerVoltage + 1] = (byte)(value >> 8); } }
        public ushort MaxaBeamVoltage { get { return (ushort)(((int)Data[indexOfMaxaBeamVoltage]) + (((int)Data[indexOfMaxaBeamVoltage + 1]) << 8)); } private set { Data[indexOfMaxaBeamVoltage] = (byte)(value); Data[indexOfMaxaBeamVoltage + 1] = (byte)(value >> 8); } }
        public ushort RangeFinderVoltage { get { return (ushort)(((int)Data[indexOfRangeFinderVoltage]) + (((int)Data[indexOfRangeFinderVoltage + 1]) << 8)); } private set { Data[indexOfRangeFinderVoltage] = (byte)(value); Data[indexOfRangeFinderVoltage + 1] = (byte)(value >> 8); } }

        /// <summary>
        /// Power board accessors mirror the main board ones but point into the block starting at
        /// 13. From the status onward their setters are private, so only this class writes those
        /// fields.
        /// </summary>
        public byte PmbSerialPort { get { return Data[indexOfPmbSerialPort]; } set { Data[indexOfPmbSerialPort] = value; } }

        public ConnectionStateType PmbConnectionState { get { return (ConnectionStateType)Data[indexOfPmbConnectionState]; } set { Data[indexOfPmbConnectionState] = (byte)value; } }

        /// <summary>
        /// The private setter means outside callers can read this field but not change it. Only the
        /// details constructor writes it.
        /// </summary>
        public OperationalStatusType PmbStatus { get { return (OperationalStatusType)Data[indexOfPmbStatus]; } private set { Data[indexOfPmbStatus] = (byte)value; } }

        public byte PmbFwVerMajor { get { return Data[indexOfPmbFwVerMajor]; } private set { Data[indexOfPmbFwVerMajor] = value; } }

        public byte PmbFwVerMinor { get { return Data[indexOfPmbFwVerMinor]; } private set { Data[indexOfPmbFwVerMinor] = value; } }

        public byte PmbFwVerRevision { get { return Data[indexOfPmbFwVerRevision]; } private set { Data[indexOfPmbFwVerRevision] = value; } }

        public byte PmbFwVerBuild { get { return Data[indexOfPmbFwVerBuild]; } private set { Data[indexOfPmbFwVerBuild] = value; } }

        /// <summary>
        /// This uses the same parsing and padding rules as the main board version. It writes bytes
        /// 15 to 18, addressed as major + i.
        /// </summary>
        protected string PmbFwVersion
        {
            get
            {
                return Data[indexOfPmbFwVerMajor].ToString() + "." + Data[indexOfPmbFwVerMinor].ToString() + "." + Data[indexOfPmbFwVerRevision].ToString() + "." + Data[indexOfPmbFwVerBuild].ToString();
            }
            set
            {
                string[] fwVersionElements;
                if (string.IsNullOrEmpty(value))
                {
                    fwVersionElements = new string[] { "0", "0", "0", "0" };
                }
                else
                {
                    fwVersionElements = value.Split('.');
                }
                int i = 0;
                while ((i < 4) && (i < fwVersionElements.Length))
                {
                    byte elementValue = 0;
                    byte.TryParse(fwVersionElements[i], out elementValue);
                    Data[indexOfPmbFwVerMajor + i] = elementValue;
                    i++;
                }
                while (i < 4)
                {
                    Data[indexOfPmbFwVerMajor + i] = 0;
                    i++;
                }
            }
        }
        /// <summary>
        /// Power board block covers bytes 13 to 24. It adds a hardware version and two fan flags
        /// after its input voltage.
        /// </summary>
        private const int indexOfPmbStatus = 13;
        private const int indexOfPmbConnectionState = 14;
        private const int indexOfPmbFwVerMajor = 15;
        private const int indexOfPmbFwVerMinor = 16;
        private const int indexOfPmbFwVerRevision = 17;
        private const int indexOfPmbFwVerBuild = 18;
        private const int indexOfPmbSerialPort = 19;
        private const int indexOfPmbVdcIn = 20;
        /// <summary>
        /// For example, bytes 0x60 at 20 and 0x09 at 21 read as 0x0960 = 2400, which updateDetails
        /// turns into 24.00 V.
        /// </summary>
        public ushort PmbVdcIn { get { return (ushort)(((int)Data[indexOfPmbVdcIn]) + (((int)Data[indexOfPmbVdcIn + 1]) << 8)); } private set { Data[indexOfPmbVdcIn] = (byte)(value); Data[indexOfPmbVdcIn + 1] = (byte)(value >> 8); } }

        private const int indexOfPmbHwVersion = 22;
        /// <summary>
        /// Byte 22 sits directly after the two input-voltage bytes. It is read back as a hardware
        /// version enum in updateDetails.
        /// </summary>
        public byte PmbHwVersion { get { return Data[indexOfPmbHwVersion]; } private set { Data[indexOfPmbHwVersion] = value; } }

        /// <summary>
        /// The fan flags are read with a length check. A payload too short to hold them reads as 0,
        /// and writes to it are dropped.
        /// </summary>
        private const int indexOfPmbFan1Enabled = 23;
        private const int indexOfPmbFan2Enabled = 24;
        /// <summary>
        /// The guard compares against the base DataLength at run time rather than the dataLength
        /// constant. Whether these bytes are read therefore depends on the size of the payload
        /// actually received or allocated.
        /// </summary>
        public byte PmbFan1Enabled { get { return (indexOfPmbFan1Enabled < this.DataLength) ? Data[indexOfPmbFan1Enabled] : (byte)0; } private set { if (indexOfPmbFan1Enabled < this.DataLength) Data[indexOfPmbFan1Enabled] = value; } }
        public byte PmbFan2Enabled { get { return (indexOfPmbFan2Enabled < this.DataLength) ? Data[indexOfPmbFan2Enabled] : (byte)0; } private set { if (indexOfPmbFan2Enabled < this.DataLength) Data[indexOfPmbFan2Enabled] = value; } }

        /// <summary>
        /// First amplifier board block covers bytes 25 to 34. The amp power state is the last byte.
        /// </summary>
        private const int indexOfApb1Status = 25;
        private const int indexOfApb1ConnectionState = 26;
        private const int indexOfApb1FwVerMajor = 27;
        private const int indexOfApb1FwVerMinor = 28;
        private const int indexOfApb1FwVerRevision = 29;
        private const int indexOfApb1FwVerBuild = 30;
        private const int indexOfApb1SerialPort = 31;
        private const int indexOfApb1VdcIn = 32;
        private const int indexOfApb1PowerState = 34;
        /// <summary>
        /// The first amplifier board uses the same field order as the main board: status,
        /// connection, four version bytes, serial port, then voltage. The amp power byte follows at
        /// 34.
        /// </summary>
        public byte Apb1SerialPort { get { return Data[indexOfApb1SerialPort]; } set { Data[indexOfApb1SerialPort] = value; } }

        public ConnectionStateType Apb1ConnectionState { get { return (ConnectionStateType)Data[indexOfApb1ConnectionState]; } set { Data[indexOfApb1ConnectionState] = (byte)value; } }

        public OperationalStatusType Apb1Status { get { return (OperationalStatusType)Data[indexOfApb1Status]; } set { Data[indexOfApb1Status] = (byte)value; } }

        public byte Apb1FwVerMajor { get { return Data[indexOfApb1FwVerMajor]; } set { Data[indexOfApb1FwVerMajor] = value; } }

        public byte Apb1FwVerMinor { get { return Data[indexOfApb1FwVerMinor]; } set { Data[indexOfApb1FwVerMinor] = value; } }

        public byte Apb1FwVerRevision { get { return Data[indexOfApb1FwVerRevision]; } set { Data[indexOfApb1FwVerRevision] = value; } }

        public byte Apb1FwVerBuild { get { return Data[indexOfApb1FwVerBuild]; } set { Data[indexOfApb1FwVerBuild] = value; } }

        /// <summary>
        /// This uses the same version string rules as the main board, applied to bytes 27 to 30.
        /// </summary>
        protected string Apb1FwVersion
        {
            get
            {
                return Data[indexOfApb1FwVerMajor].ToString() + "." + Data[indexOfApb1FwVerMinor].ToString() + "." + Data[indexOfApb1FwVerRevision].ToString() + "." + Data[indexOfApb1FwVerBuild].ToString();
            }
            set
            {
                string[] fwVersionElements;
                if (string.IsNullOrEmpty(value))
                {
                    fwVersionElements = new string[] { "0", "0", "0", "0" };
                }
                else
                {
                    fwVersionElements = value.Split('.');
                }
                int i = 0;
                while ((i < 4) && (i < fwVersionElements.Length))
                {
                    byte elementValue = 0;
                    byte.TryParse(fwVersionElements[i], out elementValue);
                    Data[indexOfApb1FwVerMajor + i] = elementValue;
                    i++;
                }
                while (i < 4)
                {
                    Data[indexOfApb1FwVerMajor + i] = 0;
                    i++;
                }
            }
        }
        /// <summary>
        /// This reads bytes 32 and 33, low byte first. That is why the amp power state index is 34
        /// and not 33.
        /// </summary>
        public ushort Apb1VdcIn { get { return (ushort)(((int)Data[indexOfApb1VdcIn]) + (((int)Data[indexOfApb1VdcIn + 1]) << 8)); } private set { Data[indexOfApb1VdcIn] = (byte)(value); Data[indexOfApb1VdcIn + 1] = (byte)(value >> 8); } }

        /// <summary>
        /// Amp power is a single byte. When details are built, nonzero means powered.
        /// </summary>
        public byte Apb1AmpPowerState { get { return Data[indexOfApb1PowerState]; } set { Data[indexOfApb1PowerState] = value; } }
        /// <summary>
        /// Second amplifier board block covers bytes 35 to 44, using the same order as the first.
        /// </summary>
        private const int indexOfApb2Status = 35;
        private const int indexOfApb2ConnectionState = 36;
        private const int indexOfApb2FwVerMajor = 37;
        private const int indexOfApb2FwVerMinor = 38;
        private const int indexOfApb2FwVerRevision = 39;
        private const int indexOfApb2FwVerBuild = 40;
        private const int indexOfApb2SerialPort = 41;
        private const int indexOfApb2VdcIn = 42;
        private const int indexOfApb2PowerState = 44;
        public byte Apb2SerialPort { get { return Data[indexOfApb2SerialPort]; } set { Data[indexOfApb2SerialPort] = value; } }

        public ConnectionStateType Apb2ConnectionState { get { return (ConnectionStateType)Data[indexOfApb2ConnectionState]; } set { Data[indexOfApb2ConnectionState] = (byte)value; } }

        public OperationalStatusType Apb2Status { get { return (OperationalStatusType)Data[indexOfApb2Status]; } set { Data[indexOfApb2Status] = (byte)value; } }

        public byte Apb2FwVerMajor { get { return Data[indexOfApb2FwVerMajor]; } set { Data[indexOfApb2FwVerMajor] = value; } }

        public byte Apb2FwVerMinor { get { return Data[indexOfApb2FwVerMinor]; } set { Data[indexOfApb2FwVerMinor] = value; } }

        public byte Apb2FwVerRevision { get { return Data[indexOfApb2FwVerRevision]; } set { Data[indexOfApb2FwVerRevision] = value; } }

        public byte Apb2FwVerBuild { get { return Data[indexOfApb2FwVerBuild]; } set { Data[indexOfApb2FwVerBuild] = value; } }

        /// <summary>
        /// This uses the same version string rules, applied to bytes 37 to 40 of the second
        /// amplifier board.
        /// </summary>
        protected string Apb2FwVersion
        {
            get
            {
                return Data[indexOfApb2FwVerMajor].ToString() + "." + Data[indexOfApb2FwVerMinor].ToString() + "." + Data[indexOfApb2FwVerRevision].ToString() + "." + Data[indexOfApb2FwVerBuild].ToString();
            }
            set
            {
                string[] fwVersionElements;
                if (string.IsNullOrEmpty(value))
                {
                    fwVersionElements = new string[] { "0", "0", "0", "0" };
                }
                else
                {
                    fwVersionElements = value.Split('.');
                }
                int i = 0;
                while ((i < 4) && (i < fwVersionElements.Length))
                {
                    byte elementValue = 0;
                    byte.TryParse(fwVersionElements[i], out elementValue);
                    Data[indexOfApb2FwVerMajor + i] = elementValue;
                    i++;
                }
                while (i < 4)
                {
                    Data[indexOfApb2FwVerMajor + i] = 0;
                    i++;
                }
            }
        }
        /// <summary>
        /// This reads bytes 42 and 43, low byte first, and sits just before the amp power byte at
        /// 44.
        /// </summary>
        public ushort Apb2VdcIn { get { return (ushort)(((int)Data[indexOfApb2VdcIn]) + (((int)Data[indexOfApb2VdcIn + 1]) << 8)); } private set { Data[indexOfApb2VdcIn] = (byte)(value); Data[indexOfApb2VdcIn + 1] = (byte)(value >> 8); } }


        /// <summary>
        /// No index in this class addresses byte 45, so the peripheral enable flags start at 46.
        /// </summary>
        public byte Apb2AmpPowerState { get { return Data[indexOfApb2PowerState]; } set { Data[indexOfApb2PowerState] = value; } }
        /// <summary>
        /// Peripheral enable flags take bytes 46 to 52, in the same order as their voltages at 53
        /// to 66.
        /// </summary>
        private const int indexOfApb1Enabled = 46;
        private const int indexOfApb2Enabled = 47;
        private const int indexOfK300Enabled = 48;
        private const int indexOfCameraEnabled = 49;
        private const int indexOfLaserDazzlerEnabled = 50;
        private const int indexOfMaxaBeamEnabled = 51;
        private const int indexOfRangeFinderEnabled = 52;
        /// <summary>
        /// Bytes 67 and 68 lie beyond dataLength (66). They exist only when the received payload is
        /// longer, so access is guarded and yields 0 otherwise.
        /// </summary>
        private const int indexOfScHubEnabled = 67;
        /// <summary>
        /// Protected with a length guard. When the payload is 66 bytes, writes are dropped and
        /// reads return 0, which updateDetails turns into false.
        /// </summary>
        protected byte ScHubEnabled { get { return (indexOfScHubEnabled < this.DataLength) ? Data[indexOfScHubEnabled] : (byte)0; } set { if (indexOfScHubEnabled < this.DataLength) Data[indexOfScHubEnabled] = value; } }

        private const int indexOfMotorsEnabled = 68;
        /// <summary>
        /// This follows the same guarded pattern as ScHubEnabled, one byte further on.
        /// </summary>
        protected byte MotorsEnabled { get { return (indexOfMotorsEnabled < this.DataLength) ? Data[indexOfMotorsEnabled] : (byte)0; } set { if (indexOfMotorsEnabled < this.DataLength) Data[indexOfMotorsEnabled] = value; } }

        /// <summary>
        /// Payload size used when this reply is built locally. It ends at the range finder voltage,
        /// so fields from index 67 up are not written in that case.
        /// </summary>
        private const int dataLength = 66;

        /// <summary>
        /// Total message length is the 66-byte payload plus 5 further bytes.
        /// </summary>
        public const int LENGTH = dataLength + 5;

        /// <summary>
        /// Builds an empty reply of the standard payload size. The detail objects stay null because
        /// updateDetails is not called.
        /// </summary>
        public GetNxtBoardStatusDetailResponse() : base(COMMAND, dataLength)
        {
            // This suffix is appended to className to form the trace text for this constructor.
            string strName = @"::GetApbDetailedStatusResponse";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + strName);
        }

        /// <summary>
        /// Reinterprets an already received response as this command and decodes it into the detail
        /// objects.
        /// </summary>
        public GetNxtBoardStatusDetailResponse(MoxaResponse response) : base(response, COMMAND)
        {
            string strName = @"::GetApbDetailedStatusResponse";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + strName);
            // This runs after the base constructor has set up Data from the source response, so
            // the property getters here read the received bytes.
            updateDetails();
        }

        /// <summary>
        /// Builds a reply from board details for sending. Each voltage is scaled by 100 and rounded
        /// into a ushort. Convert throws OverflowException for values below -0.5 V or at 655.35 V
        /// and above. The detail properties of this instance are left null.
        /// </summary>
        public GetNxtBoardStatusDetailResponse(MpbBoardDetailsType mpbDetails, PmbBoardDetailsType pmbDetails, ApbBoardDetailsType apb1Details, ApbBoardDetailsType apb2Details) : base(COMMAND, dataLength)
        {
            string strName = @"::GetApbDetailedStatusResponse";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + strName);
            // Each field occupies its own bytes, so the order of these writes does not change the
            // result. The version bytes are set one by one, bypassing the string-parsing
            // MpbFwVersion setter.
            this.MpbStatus = mpbDetails.Status;
            this.MpbFwVerMajor = mpbDetails.FwVerMajor;
            this.MpbFwVerMinor = mpbDetails.FwVerMinor;
            this.MpbFwVerRevision = mpbDetails.FwVerRevision;
            this.MpbFwVerBuild = mpbDetails.FwVerBuild;
            this.MpbConnectionState = mpbDetails.ConnectionState;
            this.MpbSerialPort = mpbDetails.SerialPort;
            // For example, 24.0 V becomes 2400. Convert.ToUInt16 rounds halves to even rather than
            // truncating.
            this.MpbVdcIn = Convert.ToUInt16((double)mpbDetails.VdcIn * 100.0);


            this.PmbStatus = pmbDetails.Status;
            this.PmbFwVerMajor = pmbDetails.FwVerMajor;
            this.PmbFwVerMinor = pmbDetails.FwVerMinor;
            this.PmbFwVerRevision = pmbDetails.FwVerRevision;
            this.PmbFwVerBuild = pmbDetails.FwVerBuild;
            this.PmbConnectionState = pmbDetails.ConnectionState;
            this.PmbSerialPort = pmbDetails.SerialPort;
            // The power board voltage is scaled in the same way as the main board one. For
            // example, 12.5 V becomes 1250 and is stored as 0xE2, 0x04 at bytes 20 and 21.
            this.PmbVdcIn = Convert.ToUInt16((double)pmbDetails.VdcIn * 100.0);
            // The hardware version enum is narrowed to one byte. Values above 255 lose their upper
            // bits.
            this.PmbHwVersion = (byte)pmbDetails.HwVersion;
            // Convert.ToByte on a bool stores 1 for true and 0 for false. updateDetails reads
            // these bytes back with Convert.ToBoolean, so the round trip keeps the flag.
            this.PmbFan1Enabled = Convert.ToByte(pmbDetails.Fan1Enabled);
            this.PmbFan2Enabled = Convert.ToByte(pmbDetails.Fan2Enabled);

            this.Apb1Status = apb1Details.Status;
            this.Apb1FwVerMajor = apb1Details.FwVerMajor;
            this.Apb1FwVerMinor = apb1Details.FwVerMinor;
            this.Apb1FwVerRevision = apb1Details.FwVerRevision;
            this.Apb1FwVerBuild = apb1Details.FwVerBuild;
            this.Apb1ConnectionState = apb1Details.ConnectionState;
            this.Apb1SerialPort = apb1Details.SerialPort;
            this.Apb1VdcIn = Convert.ToUInt16((double)apb1Details.VdcIn * 100.0);
            // The amp power flag becomes 1 or 0 at byte 34. The second board's flag is stored the
            // same way at 44.
            this.Apb1AmpPowerState = Convert.ToByte(apb1Details.AmpPower);

            this.Apb2Status = apb2Details.Status;
            this.Apb2FwVerMajor = apb2Details.FwVerMajor;
            this.Apb2FwVerMinor = apb2Details.FwVerMinor;
            this.Apb2FwVerRevision = apb2Details.FwVerRevision;
            this.Apb2FwVerBuild = apb2Details.FwVerBuild;
            this.Apb2ConnectionState = apb2Details.ConnectionState;
            this.Apb2SerialPort = apb2Details.SerialPort;
            this.Apb2VdcIn = Convert.ToUInt16((double)apb2Details.VdcIn * 100.0);
            this.Apb2AmpPowerState = Convert.ToByte(apb2Details.AmpPower);

            // The seven peripheral enable flags come from the main board details, not the
            // amplifier details, even though two of them are named after amplifier boards.
            this.Apb1Enabled = Convert.ToByte(mpbDetails.Apb1Enabled);
            this.Apb2Enabled = Convert.ToByte(mpbDetails.Apb2Enabled);
            this.K300Enabled = Convert.ToByte(mpbDetails.K300Enabled);
            this.CameraEnabled = Convert.ToByte(mpbDetails.CameraEnabled);
            this.LaserDazzlerEnabled = Convert.ToByte(mpbDetails.LaserDazzlerEnabled);
            this.MaxaBeamEnabled = Convert.ToByte(mpbDetails.MaxaBeamEnabled);
            this.RangeFinderEnabled = Convert.ToByte(mpbDetails.RangeFinderEnabled);

            // Peripheral voltages also come from the main board details. K300 is written last here
            // even though its bytes at 57 and 58 sit between Apb2 and Camera, which is harmless
            // because the ranges do not overlap.
            this.Apb1Voltage = Convert.ToUInt16((double)mpbDetails.Apb1Voltage * 100.0);
            this.Apb2Voltage = Convert.ToUInt16((double)mpbDetails.Apb2Voltage * 100.0);
            this.CameraVoltage = Convert.ToUInt16((double)mpbDetails.CameraVoltage * 100.0);
            this.LaserDazzlerVoltage = Convert.ToUInt16((double)mpbDetails.LaserDazzlerVoltage * 100.0);
            this.MaxaBeamVoltage = Convert.ToUInt16((double)mpbDetails.MaxaBeamVoltage * 100.0);
            this.RangeFinderVoltage = Convert.ToUInt16((double)mpbDetails.RangeFinderVoltage * 100.0);
            this.K300Voltage = Convert.ToUInt16((double)mpbDetails.K300Voltage * 100.0);

            // With the 66-byte payload these two writes are skipped by the length guard, so the
            // values are not sent.
            this.ScHubEnabled = Convert.ToByte(pmbDetails.ScHubEnabled);
            this.MotorsEnabled = Convert.ToByte(pmbDetails.MotorsEnabled);
        }

        /// <summary>
        /// Parses a reply from a raw buffer slice and decodes it straight away. Data must hold
        /// every unguarded index up to 66, or reading throws.
        /// </summary>
        public GetNxtBoardStatusDetailResponse(byte[] data, int startIndex, int length) : base(data, startIndex, length)
        {
            string strName = @"::GetApbDetailedStatusResponse(byte[], int, int)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + strName);
            // This decodes immediately, just like the constructor that takes a response. A buffer
            // shorter than the unguarded indices makes a getter inside updateDetails throw before
            // any detail object is assigned.
            updateDetails();
        }

        /// <summary>
        /// Converts the raw bytes into detail objects. Voltages are divided by 100, so 1234 becomes
        /// 12.34 V. Any nonzero flag byte becomes true.
        /// </summary>
        private void updateDetails()
        {
            // Dividing by 100.0 forces floating-point division. An integer division would drop the
            // hundredths, turning 1234 into 12 instead of 12.34. The largest value a field can
            // hold is 65535, which reads as 655.35 V. FwVersion is assembled here from the same
            // four bytes that MpbFwVersion reads.
            MpbDetails = new MpbBoardDetailsType()
            {
                Status = MpbStatus,
                FwVerMajor = MpbFwVerMajor,
                FwVerMinor = MpbFwVerMinor,
                FwVerRevision = MpbFwVerRevision,
                FwVerBuild = MpbFwVerBuild,
                ConnectionState = MpbConnectionState,
                SerialPort = MpbSerialPort,
                VdcIn = (Voltage)(MpbVdcIn / 100.0),
                Apb1Enabled = Convert.ToBoolean(Apb1Enabled),
                Apb2Enabled = Convert.ToBoolean(Apb2Enabled),
                K300Enabled = Convert.ToBoolean(K300Enabled),
                CameraEnabled = Convert.ToBoolean(CameraEnabled),
                LaserDazzlerEnabled = Convert.ToBoolean(LaserDazzlerEnabled),
                MaxaBeamEnabled = Convert.ToBoolean(MaxaBeamEnabled),
                RangeFinderEnabled = Convert.ToBoolean(RangeFinderEnabled),
                Apb1Voltage = (Voltage)(Apb1Voltage / 100.0),
                Apb2Voltage = (Voltage)(Apb2Voltage / 100.0),
                CameraVoltage = (Voltage)(CameraVoltage / 100.0),
                LaserDazzlerVoltage = (Voltage)(LaserDazzlerVoltage / 100.0),
                MaxaBeamVoltage = (Voltage)(MaxaBeamVoltage / 100.0),
                RangeFinderVoltage = (Voltage)(RangeFinderVoltage / 100.0),
                K300Voltage = (Voltage)(K300Voltage / 100.0),
                FwVersion = this.MpbFwVerMajor.ToString() + "." + this.MpbFwVerMinor.ToString() + "." + this.MpbFwVerRevision.ToString() + "." + this.MpbFwVerBuild.ToString()
            };

            // ScHubEnabled and MotorsEnabled pass through their length guards, so a 66-byte
            // payload always reports them as false. HwVersion is cast straight from the byte, so
            // values with no named enum member pass through unchanged.
            PmbDetails = new PmbBoardDetailsType()
            {
                Status = PmbStatus,
                FwVerMajor = PmbFwVerMajor,
                FwVerMinor = PmbFwVerMinor,
                FwVerRevision = PmbFwVerRevision,
                FwVerBuild = PmbFwVerBuild,
                ConnectionState = PmbConnectionState,
                SerialPort = PmbSerialPort,
                VdcIn = (Voltage)(PmbVdcIn / 100.0),
                ScHubEnabled = Convert.ToBoolean(ScHubEnabled),
                MotorsEnabled = Convert.ToBoolean(MotorsEnabled),
                FwVersion = this.PmbFwVerMajor.ToString() + "." + this.PmbFwVerMinor.ToString() + "." + this.PmbFwVerRevision.ToString() + "." + this.PmbFwVerBuild.ToString(),
                HwVersion = (IoDeviceLibrary.Devices.Teensy.TeensyCommon.Enums.HardwareVersionType)PmbHwVersion,
                Fan1Enabled = Convert.ToBoolean(PmbFan1Enabled),
                Fan2Enabled = Convert.ToBoolean(PmbFan2Enabled)
            };

            // Amplifier boards use the positional constructor, which also fills in FwVersion from
            // the four bytes.
            Apb1Details = new ApbBoardDetailsType(Apb1Status, Apb1FwVerMajor, Apb1FwVerMinor, Apb1FwVerRevision, Apb1FwVerBuild, Apb1ConnectionState, Apb1SerialPort, (double)Apb1VdcIn / 100.0, Convert.ToBoolean(Apb1AmpPowerState));
            // The second amplifier board is decoded exactly like the first, from bytes 35 to 44,
            // with its voltage divided by 100.0 as a double before being passed in.
            Apb2Details = new ApbBoardDetailsType(Apb2Status, Apb2FwVerMajor, Apb2FwVerMinor, Apb2FwVerRevision, Apb2FwVerBuild, Apb2ConnectionState, Apb2SerialPort, (double)Apb2VdcIn / 100.0, Convert.ToBoolean(Apb2AmpPowerState));
        }
    }
}
