/*
 * Decodes and encodes a status-details message with three layouts, told apart only by comparing
 * DataLength with TOTAL_LENGTH_OLDER (25), TOTAL_LENGTH_OLD (31) and TOTAL_LENGTH (34).
 * initializeIndexes picks the offsets of driver count, driver status, latitude and longitude from
 * that length, and it must run before any of those properties is touched. The remaining fields sit
 * at fixed offsets. Each constructor goes through the properties, little-endian, converting
 * fixed-point coordinates, heading and elevation to or from doubles for the StatusDetailsType it
 * holds.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

using CommonLibrary;
using CommonLibrary.BaseTypes;
using MassNotificationLibrary.Protocol;

namespace MassNotificationLibrary.Protocol.Telvotec.Responses
{
    [ComVisible(false)]
    public class GetStatusDetails : MassNotificationResponse
    {
        private const string className = "GetStatusDetails";

        /// <summary>
        /// Command code handed to every base constructor to tag this message type.
        /// </summary>
        private const byte COMMAND = 43;
        private const int indexOfDamStatus = 4;
        private const int indexOfDioState = 6;
        private const int indexOfTemperature = 7;
        private const int indexOfBatteryCharge = 8;
        private const int indexOfAmplifierCount = 9;
        private const int indexOfAmpStatus = 10;
        /// <summary>
        /// In the oldest layout the driver count sits at 11. The newer layouts use byte 11 as the
        /// high byte of AmpStatus and shift the later fields up by one.
        /// </summary>
        private const int indexOfDriverCountOld = 11;
        private const int indexOfDriverStatusOld = 12;
        private const int indexOfLatitudeOld = 16;
        private const int indexOfLongitudeOld = 20;
        private const int DATA_LENGTH_OLDER = 20;
        public const int TOTAL_LENGTH_OLDER = 25;
        
        private const int indexOfDriverCountNew = 12;
        private const int indexOfDriverStatusNew = 13;
        private const int indexOfLatitudeNew = 17;
        private const int indexOfLongitudeNew = 21;
        private const int DATA_LENGTH_OLD = 26;
        public const int TOTAL_LENGTH_OLD = 31;
        
        /// <summary>
        /// Heading and Elevation exist only in the newest layout; their properties return 0 or
        /// ignore writes when DataLength is below TOTAL_LENGTH.
        /// </summary>
        private const int indexOfHeading = 25;
        private const int indexOfElevation = 29;
        private const int DATA_LENGTH = 29;
        public const int TOTAL_LENGTH = 34;
        
        /// <summary>
        /// Set by initializeIndexes from DataLength; until then they are zero, which would point
        /// these properties at the start of Data.
        /// </summary>
        private int indexOfDriverCount;
        private int indexOfDriverStatus;
        private int indexOfLatitude;
        private int indexOfLongitude;
        
        protected DataAcquisitionModuleStatusType DataAcquisitionModuleStatus
        {
            get { return (DataAcquisitionModuleStatusType)(byte)(Data[indexOfDamStatus] | (Data[indexOfDamStatus+1]<<8)); }
            set
            {
                Data[indexOfDamStatus]     = (byte)value;
                Data[indexOfDamStatus + 1] = (byte)((byte)value >> 8);
            }
        }
        protected DioAlertsValueType DioState
        {
            get { return (DioAlertsValueType)Data[indexOfDioState]; }
            set { Data[indexOfDioState] = (byte)value; }
        }
        protected sbyte Temperature
        {
            get { return (sbyte)Data[indexOfTemperature]; }
            set { Data[indexOfTemperature] = (byte)value; }
        }
        protected byte BatteryCharge
        {
            get { return Data[indexOfBatteryCharge]; }
            set { Data[indexOfBatteryCharge] = value; }
        }
        protected byte AmplifierCount
        {
            get { return Data[indexOfAmplifierCount]; }
            set { Data[indexOfAmplifierCount] = value; }
        }
        protected ushort AmpStatus
        {
            // With DataLength above 25 the value is 16 bits, from offsets 10 (low) and 11 (high);
            // otherwise it is the single byte at 10. For example, 0x05 then 0x01 gives 0x0105 in
            // the newer layouts.
            get { return (DataLength > TOTAL_LENGTH_OLDER) ?
                                (ushort)(Data[indexOfAmpStatus] | (Data[indexOfDriverCountOld]<<8)) : 
                                Data[indexOfAmpStatus]; }
            set { Data[indexOfAmpStatus] = (byte)value;
                // The high byte is written only when DataLength reaches TOTAL_LENGTH_OLD; below
                // that, only offset 10 is set.
                if (DataLength >= TOTAL_LENGTH_OLD)
                {
                    Data[indexOfDriverCountOld] = (byte)(value >> 8);
                } }
        }
        protected byte DriverCount
        {
            get { return Data[indexOfDriverCount]; }
            set { Data[indexOfDriverCount] = value; }
        }
        protected uint DriverStatus
        {
            // Unsigned 32-bit little-endian value at whichever offset initializeIndexes chose.
            get { return (Data[indexOfDriverStatus] | ((uint)Data[indexOfDriverStatus+1] << 8) | ((uint)Data[indexOfDriverStatus+2] << 16) | ((uint)Data[indexOfDriverStatus+3] << 24) ); }
            set { Data[indexOfDriverStatus]   = (byte)value;
                Data[indexOfDriverStatus +1] = (byte)(value >> 8);
                Data[indexOfDriverStatus +2] = (byte)(value >> 16);
                Data[indexOfDriverStatus +3] = (byte)(value >> 24); }
        }
        protected int Latitude
        {
            // Signed 32-bit little-endian; the top byte shifted by 24 carries the sign, so bytes
            // 0x00, 0x00, 0x00, 0xFF read as -16777216.
            get { return Data[indexOfLatitude] | (Data[indexOfLatitude + 1] << 8) | (Data[indexOfLatitude + 2] << 16) | (Data[indexOfLatitude + 3] << 24); }
            set { Data[indexOfLatitude]     = (byte)value;
                Data[indexOfLatitude + 1] = (byte)(value >> 8);
                Data[indexOfLatitude + 2] = (byte)(value >> 16);
                Data[indexOfLatitude + 3] = (byte)(value >> 24); }
        }
        protected int Longitude
        {
            get { return Data[indexOfLongitude] | (Data[indexOfLongitude + 1] << 8) | (Data[indexOfLongitude + 2] << 16) | (Data[indexOfLongitude + 3] << 24); }
            set { Data[indexOfLongitude]      = (byte)value;
                Data[indexOfLongitude + 1]  = (byte)(value >> 8);
                Data[indexOfLongitude + 2]  = (byte)(value >> 16);
                Data[indexOfLongitude + 3]  = (byte)(value >> 24); }
        }
        protected int Heading
        {
            get {
                // Shorter layouts have no heading bytes, so 0 is returned instead of reading past
                // them.
                if (DataLength < TOTAL_LENGTH)
                {
                    return 0;
                }
                return (Data[indexOfHeading] | (Data[indexOfHeading + 1] << 8) | (Data[indexOfHeading + 2] << 16) | (Data[indexOfHeading + 3] << 24));
            }
            set {
                if (DataLength < TOTAL_LENGTH)
                {
                    return;
                }
                Data[indexOfHeading]     = (byte)value;
                Data[indexOfHeading + 1] = (byte)(value >> 8);
                Data[indexOfHeading + 2] = (byte)(value >> 16);
                Data[indexOfHeading + 3] = (byte)(value >> 24);
            }
        }
        protected int Elevation
        {
            get {
                if (DataLength < TOTAL_LENGTH)
                {
                    return 0;
                }
                return (Data[indexOfElevation] | (Data[indexOfElevation + 1] << 8) | (Data[indexOfElevation + 2] << 16) | (Data[indexOfElevation + 3] << 24));
            }
            set {
                if (DataLength < TOTAL_LENGTH)
                {
                    return;
                }
                Data[indexOfElevation]     = (byte)value;
                Data[indexOfElevation + 1] = (byte)(value >> 8);
                Data[indexOfElevation + 2] = (byte)(value >> 16);
                Data[indexOfElevation + 3] = (byte)(value >> 24);
            }
        }

        /// <summary>
        /// Decoded view built once in a constructor; it does not follow later writes to Data.
        /// </summary>
        public StatusDetailsType StatusDetails { get; protected set; }
        
        //This constructor creates a Get Status Details response from a MassNotificationResponse;
        //so it just raises the response up a level; this version is created so we can select which
        //versions of the message we are going to accept
        public GetStatusDetails(MassNotificationResponse response, bool oldVersion = false) : base(response, COMMAND)
        {
            // Picks one of three decodings by DataLength. A message longer than TOTAL_LENGTH
            // matches none of them and leaves StatusDetails unassigned.
            const string methodName = "::GetStatusDetails";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, LogLevels.logMethodName, className + methodName);
            
            // Offsets must be chosen before Latitude and Longitude are read just below.
            initializeIndexes();
            // Coordinates are stored as integers scaled by one million, so a raw 45123456 becomes
            // 45.123456.
            double latitude = Latitude / 1000000.0;
            double longitude = Longitude / 1000000.0;
            if (DataLength <= TOTAL_LENGTH_OLDER)
            {
                // oldVersion only controls this warning; an oldest-layout message is decoded the
                // same way whichever value is passed.
                if (oldVersion == false)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, LogLevels.logWarning, className + methodName + @": should be old version");
                }
                StatusDetails = new StatusDetailsType(
                    DataAcquisitionModuleStatus, 
                    DioState, Temperature, 
                    BatteryCharge,
                    AmplifierCount,
                    (BitMask16)(ushort)~AmpStatus,
                    DriverCount,
                    (uint)((ushort)~DriverStatus),
                    latitude,
                    longitude,
                    0.0,
                    0.0);
            }
            else if (DataLength <= TOTAL_LENGTH_OLD)
            {
                StatusDetails = new StatusDetailsType(
                    DataAcquisitionModuleStatus,
                    DioState, Temperature,
                    BatteryCharge, 
                    AmplifierCount,
                    (BitMask16)AmpStatus,
                    DriverCount, 
                    DriverStatus,
                    latitude,
                    longitude,
                    0.0,
                    0.0);    
            }
            else if (DataLength <= TOTAL_LENGTH)
            {
                // Heading uses the same millionths scaling as the coordinates, while elevation is
                // in hundredths, so a raw 12345 gives 123.45.
                double magnetometer = Heading / 1000000.0;
                double elevation = Elevation / 100.0;
                StatusDetails = new StatusDetailsType(
                    DataAcquisitionModuleStatus, 
                    DioState, Temperature, 
                    BatteryCharge, 
                    AmplifierCount,
                    (BitMask16)(ushort)~AmpStatus, 
                    DriverCount, 
                    (uint)((ushort)~DriverStatus), 
                    latitude,
                    longitude,
                    magnetometer,
                    elevation);
            }
        }
        
        /// <summary>
        /// Builds an outgoing message with a DATA_LENGTH payload; which offsets are used still
        /// depends on the DataLength the base then reports.
        /// </summary>
        public GetStatusDetails(StatusDetailsType statusDetails) : base(COMMAND, DATA_LENGTH)
        {
            const string methodName = "::GetStatusDetails";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, LogLevels.logMethodName, className + methodName);
            
            // The offsets must be set before the property writes below, or driver and coordinate
            // fields would land at offset 0.
            initializeIndexes();
            StatusDetails = new StatusDetailsType(statusDetails);
            DataAcquisitionModuleStatus = StatusDetails.DataAcquisitionModuleStatus;
            DioState = StatusDetails.DioAlerts.DioFlags;
            Temperature = StatusDetails.Temperature;
            BatteryCharge = StatusDetails.BatteryCharge;
            AmplifierCount = StatusDetails.AmplifierCount;
            AmpStatus = (ushort)StatusDetails.AmplifierStatus;
            DriverCount = StatusDetails.DriverCount;
            DriverStatus = (uint)StatusDetails.DriverStatus;
            // Scaling then casting truncates toward zero, so 45.1234567 is stored as 45123456.
            Latitude = (int)(StatusDetails.Latitude * 1000000);
            Longitude = (int)(StatusDetails.Longitude * 1000000);
            // These two writes are ignored when DataLength is below TOTAL_LENGTH.
            Heading = (int)(StatusDetails.Heading * 1000000);
            Elevation = (int)(StatusDetails.Elevation * 100);
            // The checksum is computed only after every field is written, so it covers the final
            // bytes.
            Checksum = MassNotificationConstants.CalculateChecksum(Data, 0, DataLength);
            UpdateDebugMessage();
        }
        
        /// <summary>
        /// Unlike the response constructor, this one decodes every length the same way and passes
        /// AmpStatus and DriverStatus uncomplemented. Heading and elevation come out as 0 when
        /// DataLength is below TOTAL_LENGTH.
        /// </summary>
        public GetStatusDetails(byte[] data, int startIndex, int length) : base(data, startIndex, length)
        {
            const string methodName = "::GetStatusDetails(byte[], int, int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, LogLevels.logMethodName, className + methodName);
            
            initializeIndexes();
            double latitude = Latitude / 1000000.0;
            double longitude = Longitude / 1000000.0;
            double magnetometer = Heading / 1000000.0;
            double elevation = Elevation / 100.0;
            StatusDetails = new StatusDetailsType(
                DataAcquisitionModuleStatus, 
                DioState, Temperature, 
                BatteryCharge, 
                AmplifierCount,
                (BitMask16)AmpStatus, 
                DriverCount, 
                DriverStatus, 
                latitude, 
                longitude, 
                magnetometer, 
                elevation);
        }

        private void initializeIndexes()
        {
            const string methodName = "::initializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, LogLevels.logMethodName, className + methodName);

            // A DataLength of 25 or less selects the oldest offsets; 26 and above shift driver
            // count, driver status, latitude and longitude up by one byte.
            if (DataLength <= TOTAL_LENGTH_OLDER)
            {
                indexOfDriverCount = indexOfDriverCountOld;
                indexOfDriverStatus = indexOfDriverStatusOld;
                indexOfLatitude = indexOfLatitudeOld;
                indexOfLongitude = indexOfLongitudeOld;
            }
            else {
                indexOfDriverCount = indexOfDriverCountNew;
                indexOfDriverStatus = indexOfDriverStatusNew;
                indexOfLatitude = indexOfLatitudeNew;
                indexOfLongitude = indexOfLongitudeNew;
            }
        }

    }
}
