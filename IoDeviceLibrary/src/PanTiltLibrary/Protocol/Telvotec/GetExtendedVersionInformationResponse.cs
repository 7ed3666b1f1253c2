namespace PanTiltLibrary.Protocol.Telvotec
{
    using System;
    using System.Diagnostics;
    using PanTiltLibrary.Devices;
    using CommonLibrary;

    /// <summary>
    /// Class GetExtendedVersionInformationResponse
    /// 
    /// Get version of Firmware and Config for PTSS and drives
    /// that can have 4-Character prefixes.
    /// 
    /// Return the extended version information
    /// 
    /// The extended version information included Drive Serial Numbers, if available.
    /// <summary> 
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class GetExtendedVersionInformationResponse : MoxaResponse
    {
        /// <summary>
        /// Reply to get extended version information (0xD5). The fields are fixed-width ASCII. The
        /// old layout is 104 bytes long; anything longer is treated as the new layout, which adds a
        /// 32-byte serial number after each drive's config field.
        /// </summary>
        private const string className = "GetExtendedVersionInformationResponse";

        /// <summary>
        /// Extended version information command type.
        /// </summary>
        private const byte COMMAND = 0xD5;

        /// <summary>
        /// Length of the ptss software version. Max is 16 with null byte or 15 alpha numeric chars.
        /// </summary>
        private const int indexOfPtssSwVersionStart = COMMAND_DATA_INDEX; // 3
        public const int PTSS_SW_VERSION_LENGTH = 12;
        /// <summary>
        /// PTSS software version occupies bytes 3 to 14.
        /// </summary>
        private const int indexOfPtssSwVersionEnd = indexOfPtssSwVersionStart + PTSS_SW_VERSION_LENGTH;    //15

        /// <summary>
        /// Length of the pan drive firmware version. Max is 16 with null byte.
        /// </summary>
        public const int PAN_DRIVE_FW_LENGTH = 32;

        /// <summary>
        /// Length of the pan drive config version. Max is 8 with null byte
        /// </summary>
        public const int PAN_DRIVE_CONFIG_LENGTH = 12;

        /// <summary>
        /// Length of the tilt drive firmware version. Max is 16 with null byte.
        /// </summary>
        public const int TILT_DRIVE_FW_LENGTH = 32;

        /// <summary>
        /// Length of the tilt drive config version. Max is 8 with null byte
        /// </summary>
        public const int TILT_DRIVE_CONFIG_LENGTH = 12;

        /// <summary>
        /// Length of the pan drive serial number credential. Max is 32 with null byte.
        /// </summary>
        public const int PAN_DRIVE_SN_LENGTH = 32;

        /// <summary>
        /// Length of the tilt drive serial number credential. Max is 32 with null byte.
        /// </summary>
        public const int TILT_DRIVE_SN_LENGTH = 32;

        /// <summary>
        /// Index in the response data for pan drive status.
        /// </summary>
        private const int indexOfPanDriveFwStart = indexOfPtssSwVersionStart + PTSS_SW_VERSION_LENGTH;       //15
        /// <summary>
        /// Pan drive firmware occupies bytes 15 to 46.
        /// </summary>
        private const int indexOfPanDriveFwEnd = indexOfPanDriveFwStart + PAN_DRIVE_FW_LENGTH;              //47

        /// <summary>
        /// Index in the response data for pan drive status.
        /// </summary>
        private const int indexOfPanDriveConfigStart = indexOfPanDriveFwEnd;                                //47
        /// <summary>
        /// Pan drive config occupies bytes 47 to 58, in both layouts.
        /// </summary>
        private const int indexOfPanDriveConfigEnd = indexOfPanDriveConfigStart + PAN_DRIVE_CONFIG_LENGTH;  //59

        /// <summary>
        /// Length of response data 104 (preV1.13.00) or 168 (newPTSSfw V1.13.00)
        /// </summary>
        private const int OLD_MESSAGE_LENGTH = 3 + 1 + 12 + 32 + 12 + 32 + 12; //total 104 vs (new D5 using 8-bit for config 11 version field and 1-byte version field for 32 version fields)

        /// <summary>
        /// Index in the response data where the pan drive serial number starts and ends.
        /// </summary>
        private int indexOfPanDriveSnStart;
        private int indexOfPanDriveSnEnd;

        /// <summary>
        /// Index in the response data where the tilt drive firmware version starts and ends.
        /// </summary>
        private int indexOfTiltDriveFwStart;
        private int indexOfTiltDriveFwEnd;

        /// <summary>
        /// Index in the response data where the tilt drive config version starts and ends.
        /// </summary>
        private int indexOfTiltDriveConfigStart;
        private int indexOfTiltDriveConfigEnd;

        /// <summary>
        /// Index in the response data where the tilt drive serial number starts and ends.
        /// </summary>
        private int indexOfTiltDriveSnStart;
        private int indexOfTiltDriveSnEnd;

        /// <summary>
        /// .TV17TP.Version = 01.04.55
        /// .TV17TP.Valid = 1
        /// .PanDrive.Version = V
        /// .PanDrive.Valid = 1
        /// .TiltDrive.Version = V
        /// .TiltDrive.Valid  = 1
        /// Firmware Version = 01.04.55
        /// </summary>
        public ExtendedVersionInformation ExtendedVersionInformation
        {
            get
            {
                // In the new layout, pan SN is 59-90, tilt firmware 91-122, tilt config 123-134
                // and tilt SN 135-166. In the old layout, tilt firmware is 59-90 and tilt config
                // 91-102.
                if (this.DataLength > OLD_MESSAGE_LENGTH)  // New format including pan and tilt serial number credentials
                {
                    this.indexOfPanDriveSnStart = indexOfPanDriveConfigEnd;                                 //59
                    this.indexOfPanDriveSnEnd = this.indexOfPanDriveSnStart + PAN_DRIVE_SN_LENGTH;          //91

                    this.indexOfTiltDriveFwStart = this.indexOfPanDriveSnEnd;
                }
                else
                {
                    // In the old layout there is no pan serial number, so its range is empty.
                    this.indexOfPanDriveSnStart = 0;
                    this.indexOfPanDriveSnEnd = 0;

                    this.indexOfTiltDriveFwStart = indexOfPanDriveConfigEnd;
                }
                this.indexOfTiltDriveFwEnd = this.indexOfTiltDriveFwStart + TILT_DRIVE_FW_LENGTH;

                this.indexOfTiltDriveConfigStart = this.indexOfTiltDriveFwEnd;
                this.indexOfTiltDriveConfigEnd = this.indexOfTiltDriveConfigStart + TILT_DRIVE_CONFIG_LENGTH;

                // Tilt SN indices are computed in both layouts but read only in the new one.
                this.indexOfTiltDriveSnStart = this.indexOfTiltDriveConfigEnd;
                this.indexOfTiltDriveSnEnd = this.indexOfTiltDriveSnStart + TILT_DRIVE_SN_LENGTH;

                string ptssSoftwareVersion = "";
                for (int i = indexOfPtssSwVersionStart; i < indexOfPtssSwVersionEnd; i++)
                {
                    // Bytes at or below space are dropped, so padding, nulls and embedded spaces
                    // all disappear. For example, "V1 2\0" reads as "V12".
                    if (this.Data[i] > ' ')
                    {
                        ptssSoftwareVersion += ((char)this.Data[i]).ToString();
                    }
                }
                string panDriveFwVersion = "";
                for (int i = indexOfPanDriveFwStart; i < indexOfPanDriveFwEnd; i++)
                {
                    if (this.Data[i] > ' ')
                    {
                        panDriveFwVersion += ((char)this.Data[i]).ToString();
                    }
                }
                string panDriveConfigVersion = "";
                for (int i = indexOfPanDriveConfigStart; i < indexOfPanDriveConfigEnd; i++)
                {
                    if (this.Data[i] > ' ')
                    {
                        panDriveConfigVersion += ((char)this.Data[i]).ToString();
                    }
                }
                string tiltDriveFwVersion = "";
                for (int i = indexOfTiltDriveFwStart; i < indexOfTiltDriveFwEnd; i++)
                {
                    if (this.Data[i] > ' ')
                    {
                        tiltDriveFwVersion += ((char)this.Data[i]).ToString();
                    }
                }
                string tiltDriverConfigVersion = "";
                for (int i = indexOfTiltDriveConfigStart; i < indexOfTiltDriveConfigEnd; i++)
                {
                    if (this.Data[i] > ' ')
                    {
                        tiltDriverConfigVersion += ((char)this.Data[i]).ToString();
                    }
                }

                string panDriveSerialNumber = "";
                string tiltDriveSerialNumber = "";
                // The serial numbers are read inside the try. If an index runs past Data, the
                // error is logged and the numbers read so far are returned, possibly partial or
                // empty.
                try
                {
                    if (this.DataLength > OLD_MESSAGE_LENGTH)  // New format including pan and tilt serial number credentials
                    {
                        for (int i = this.indexOfPanDriveSnStart; i < this.indexOfPanDriveSnEnd; i++)
                        {
                            if (this.Data[i] > ' ')
                            {
                                panDriveSerialNumber += ((char)this.Data[i]).ToString();
                            }
                        }
                        for (int j = this.indexOfTiltDriveSnStart; j < this.indexOfTiltDriveSnEnd; j++)
                        {
                            if (this.Data[j] > ' ')
                            {
                                tiltDriveSerialNumber += ((char)this.Data[j]).ToString();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.LOCATION_ERROR, "GetExtendedVersionInformationResponse::ExtendedVersionInformation.get: " + ex.Message);
                }

                return new ExtendedVersionInformation(
                                                        ptssSoftwareVersion,
                                                        panDriveFwVersion,
                                                        panDriveConfigVersion,
                                                        panDriveSerialNumber,
                                                        tiltDriveFwVersion,
                                                        tiltDriverConfigVersion,
                                                        tiltDriveSerialNumber
                                                     );
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException();
                }

                // The setter must repeat the same layout choice as the getter, so that both agree
                // on every offset.
                if (this.DataLength > OLD_MESSAGE_LENGTH)  // New format including pan and tilt serial number credentials
                {
                    this.indexOfPanDriveSnStart = indexOfPanDriveConfigEnd;                                     //Hard-coded starting after the PanDriveConfigEndIndex
                    this.indexOfPanDriveSnEnd = this.indexOfPanDriveSnStart + PAN_DRIVE_SN_LENGTH;              //Hard-coded 32-byte SN length

                    this.indexOfTiltDriveFwStart = this.indexOfPanDriveSnEnd;                                   //END/Start = PanDriveSnEndIndex
                }
                else
                {
                    this.indexOfPanDriveSnStart = 0;
                    this.indexOfPanDriveSnEnd = 0;

                    this.indexOfTiltDriveFwStart = indexOfPanDriveConfigEnd;
                }
                this.indexOfTiltDriveFwEnd = this.indexOfTiltDriveFwStart + TILT_DRIVE_FW_LENGTH;

                this.indexOfTiltDriveConfigStart = this.indexOfTiltDriveFwEnd;
                this.indexOfTiltDriveConfigEnd = this.indexOfTiltDriveConfigStart + TILT_DRIVE_CONFIG_LENGTH;

                this.indexOfTiltDriveSnStart = this.indexOfTiltDriveConfigEnd;
                this.indexOfTiltDriveSnEnd = this.indexOfTiltDriveSnStart + TILT_DRIVE_SN_LENGTH;

                // j walks the source string while i walks the field. Characters past the field
                // width are dropped.
                var j = 0;

                for (var i = indexOfPtssSwVersionStart; i < indexOfPtssSwVersionEnd; i++)
                {
                    // Characters at or below space, and positions past the end of the string,
                    // leave the existing byte untouched rather than writing a pad byte. Characters
                    // above 0xFF are truncated by the byte cast.
                    if((j < value.PtssSoftwareVersion.Length) && (value.PtssSoftwareVersion[j] > ' '))
                    {
                        this.Data[i] = (byte)value.PtssSoftwareVersion[j];
                    }
                    j++;
                }

                j = 0;

                for (var i = indexOfPanDriveFwStart; i < indexOfPanDriveFwEnd; i++)
                {
                    if ((j < value.PanDriveFirmwareVersion.Length) && (value.PanDriveFirmwareVersion[j] > ' '))
                    {
                        this.Data[i] = (byte)value.PanDriveFirmwareVersion[j];
                    }
                    j++;
                }

                j = 0;

                for (var i = indexOfPanDriveConfigStart; i < indexOfPanDriveConfigEnd; i++)
                {
                    if ((j < value.PanDriveConfigVersion.Length) && (value.PanDriveConfigVersion[j] > ' '))
                    {
                        this.Data[i] = (byte)value.PanDriveConfigVersion[j];
                    }
                    j++;
                }

                j = 0;

                for (var i = indexOfTiltDriveFwStart; i < indexOfTiltDriveFwEnd; i++)
                {
                    if ((j < value.TiltDriveFirmwareVersion.Length) && (value.TiltDriveFirmwareVersion[j] > ' '))
                    {
                        this.Data[i] = (byte)value.TiltDriveFirmwareVersion[j];
                    }
                    j++;
                }

                j = 0;

                for (var i = indexOfTiltDriveConfigStart; i < indexOfTiltDriveConfigEnd; i++)
                {
                    if ((j < value.TiltDriveConfigVersion.Length) && (value.TiltDriveConfigVersion[j] > ' '))
                    {
                        this.Data[i] = (byte)value.TiltDriveConfigVersion[j];
                    }
                    j++;
                }

                try
                {
                    // Serial numbers are written only in the new layout. In the old layout they
                    // are silently ignored.
                    if (this.DataLength > OLD_MESSAGE_LENGTH)
                    {
                        j = 0;

                        for (var i = this.indexOfPanDriveSnStart; i < this.indexOfPanDriveSnEnd; i++)
                        {
                            if ((j < value.PanDriveSerialNumber.Length) && (value.PanDriveSerialNumber[j] > ' '))
                            {
                                this.Data[i] = (byte)value.PanDriveSerialNumber[j];
                            }
                            j++;
                        }

                        j = 0;

                        for (var i = this.indexOfTiltDriveSnStart; i < this.indexOfTiltDriveSnEnd; i++)
                        {
                            if ((j < value.TiltDriveSerialNumber.Length) && (value.TiltDriveSerialNumber[j] > ' '))
                            {
                                this.Data[i] = (byte)value.TiltDriveSerialNumber[j];
                            }
                            j++;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // This log text names the getter even though it is raised in the setter.
                    Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.LOCATION_ERROR, "GetExtendedVersionInformationResponse::ExtendedVersionInformation.get: " + ex.Message);
                }

                this.UpdateDebugMessage();
            }
        }

        /// <summary>
        /// Initializes a new instance of the GetExtendedVersionInformationResponse class.
        /// </summary>
        public GetExtendedVersionInformationResponse(MoxaResponse response)
            : base(response, GetExtendedVersionInformationResponse.COMMAND)
        {
            const string methodName = "::GetExtendedVersionInformationResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOCATION_INFO, className + methodName);
        }

        /// <summary>
        /// Initializes a new instance of the GetExtendedVersionInformationResponse class.
        /// </summary>
        public GetExtendedVersionInformationResponse(int dataLength = 168)
            : base(GetExtendedVersionInformationResponse.COMMAND, dataLength)
        {
            const string methodName = "::GetExtendedVersionInformationResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOCATION_INFO, className + methodName);

            this.UpdateDebugMessage();
        }
    }
}
