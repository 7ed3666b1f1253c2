/*
 * Groups three enums, and each member of each one carries a LocalizedDescription key equal to its
 * own name, paired with the DiscreteIoDescriptions type. The class is static and holds no state or
 * code, so the enums are reached as nested types such as Enums.InputModeParameterType.
 * ComVisible(false) hides the class from COM.
 */
using CommonLibrary.LocalizedStrings;
using IoDeviceLibrary.Devices;


namespace IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class Enums
    {

        /// <summary>
        /// No member sets a value, so the numbers follow declaration order: INPUTMODE_MUTE is 0,
        /// INPUTMODE_FS_BAL is 7 and INPUTMODE_STREAMING is 8. Inserting or reordering members
        /// shifts every later number, which changes what a stored or sent integer maps to.
        /// </summary>
        public enum InputModeParameterType
        {
            [LocalizedDescription("INPUTMODE_MUTE", typeof(DiscreteIoDescriptions))]
            INPUTMODE_MUTE,
            [LocalizedDescription("INPUTMODE_FS_UNBAL", typeof(DiscreteIoDescriptions))]
            INPUTMODE_FS_UNBAL,
            [LocalizedDescription("INPUTMODE_SINE", typeof(DiscreteIoDescriptions))]
            INPUTMODE_SINE,
            [LocalizedDescription("INPUTMODE_USB", typeof(DiscreteIoDescriptions))]
            INPUTMODE_USB,
            [LocalizedDescription("INPUTMODE_FS_USB", typeof(DiscreteIoDescriptions))]
            INPUTMODE_FS_USB,
            [LocalizedDescription("INPUTMODE_SD", typeof(DiscreteIoDescriptions))]
            INPUTMODE_SD,
            [LocalizedDescription("INPUTMODE_FS_SD", typeof(DiscreteIoDescriptions))]
            INPUTMODE_FS_SD,
            [LocalizedDescription("INPUTMODE_FS_BAL", typeof(DiscreteIoDescriptions))]
            INPUTMODE_FS_BAL,
            [LocalizedDescription("INPUTMODE_STREAMING", typeof(DiscreteIoDescriptions))]
            INPUTMODE_STREAMING
        }
        /// <summary>
        /// The values are explicit and sparse, so only 0 and the nine listed codes have names.
        /// Casting any other integer, such as 104, still gives a value of this type, but it matches
        /// no member, so ToString returns just "104" and there is no description attribute for it.
        /// </summary>
        public enum TeensySdCardTestResultParameterType
        {
            [LocalizedDescription("NO_ERROR", typeof(DiscreteIoDescriptions))]
            NO_ERROR = 0,

            [LocalizedDescription("FILE_NOT_CREATED", typeof(DiscreteIoDescriptions))]
            FILE_NOT_CREATED = 103,

            [LocalizedDescription("FILE_NOT_REMOVED", typeof(DiscreteIoDescriptions))]
            FILE_NOT_REMOVED = 105,

            [LocalizedDescription("FILE_NOT_PREALLOC", typeof(DiscreteIoDescriptions))]
            FILE_NOT_PREALLOC = 109,

            [LocalizedDescription("DIR_NOT_CREATED", typeof(DiscreteIoDescriptions))]
            DIR_NOT_CREATED = 113,

            [LocalizedDescription("DIR_NOT_REMOVED", typeof(DiscreteIoDescriptions))]
            DIR_NOT_REMOVED = 115,

            [LocalizedDescription("DIR_NOT_RENAMED", typeof(DiscreteIoDescriptions))]
            DIR_NOT_RENAMED = 117,

            [LocalizedDescription("SD_INVALID_FORMAT", typeof(DiscreteIoDescriptions))]
            SD_INVALID_FORMAT = 121,

            [LocalizedDescription("SD_NOT_FORMATTED", typeof(DiscreteIoDescriptions))]
            SD_NOT_FORMATTED = 122,

            [LocalizedDescription("SD_CID_NOT_READABLE", typeof(DiscreteIoDescriptions))]
            SD_CID_NOT_READABLE = 123
        }
        /// <summary>
        /// Values 0 to 3 are explicit. An integer of 4 or more casts without error but matches no
        /// member, INVALID_VOLTAGE included.
        /// </summary>
        public enum TeensyValidVinParameterType
        {
            [LocalizedDescription("V12", typeof(DiscreteIoDescriptions))]
            V12 = 0,

            [LocalizedDescription("V24", typeof(DiscreteIoDescriptions))]
            V24 = 1,

            [LocalizedDescription("V48", typeof(DiscreteIoDescriptions))]
            V48 = 2,

            [LocalizedDescription("INVALID_VOLTAGE", typeof(DiscreteIoDescriptions))]
            INVALID_VOLTAGE = 3
        }
    }
}
