using System.Runtime.InteropServices;

namespace IoDeviceLibrary.Devices.Teensy.TeensyCommon
{
    /// <summary>
    /// TeensyCommon device enums
    /// </summary>
    [ComVisible(false)]
    public static class Enums
    {	
        /// <summary>
        /// Results of a board's SD Card test
        /// </summary>
        public enum TeensySdCardTestResultParameter
        {
            /// <summary>
            ///  No error
            /// </summary>
            NO_ERROR = 0,

            /// <summary>
            /// File not created
            /// </summary>
            FILE_NOT_CREATED = 103,

            /// <summary>
            /// File not removed
            /// </summary>
            FILE_NOT_REMOVED = 105,

            /// <summary>
            /// File not preallocated
            /// </summary>
            FILE_NOT_PREALLOC = 109,

            /// <summary>
            /// Directory not created
            /// </summary>
            DIR_NOT_CREATED = 113,

            /// <summary>
            /// Directory not removed
            /// </summary>
            DIR_NOT_REMOVED = 115,

            /// <summary>
            /// Directory not renamed
            /// </summary>
            DIR_NOT_RENAMED = 117,

            /// <summary>
            /// SD invalid format
            /// </summary>
            SD_INVALID_FORMAT = 121,

            /// <summary>
            /// SD not formated
            /// </summary>
            SD_NOT_FORMATTED = 122,

            /// <summary>
            /// SD CID not readible
            /// </summary>
            SD_CID_NOT_READABLE = 123
        }

        /// <summary>
        /// Valid VIN type
        /// </summary>
        public enum TeensyValidVinType
		{
            /// <summary>
            /// 12V
            /// </summary>
            V12,
            /// <summary>
            /// 24V
            /// </summary>
		    V24,
            /// <summary>
            /// 48V
            /// </summary>
            V48,
            /// <summary>
            /// Invalid voltage
            /// </summary>
		    INVALID_VOLTAGE
		};

        /// <summary>
        /// HardwareVersionType enum 
        /// </summary>
        public enum HardwareVersionType : byte
        {
            /// <summary>
            /// Unknown
            /// </summary>
            UNKNOWN = 0,
            /// <summary>
            /// MPB hardware version 1
            /// </summary>
            MPB_1,
            /// <summary>
            /// MPB hardware version 2
            /// </summary>
            MPB_2,
            /// <summary>
            /// MPB and PMB hardware version 3
            /// </summary>
            MPB_3,
            /// <summary>
            /// PMB Only
            /// </summary>
            PMB_3,
            /// <summary>
            /// PMB hardware version 4
            /// </summary>
            PMB_4,
            /// <summary>
            /// PMB hardware version 5
            /// </summary>
            PMB_5
        }
    }
}
