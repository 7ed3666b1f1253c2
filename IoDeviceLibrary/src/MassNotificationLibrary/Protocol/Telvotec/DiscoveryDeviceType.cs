/*
 * Discovery codes for device models, grouped by range: scattered reserved numbers below 0x80, one
 * family at 0x80 to 0x8A with 0x9F for its unknown model, the TELVOTEC family from 0xA0, and 0xFF
 * for unknown. The enum is not a flag set, so a code is matched by equality. An integer with no
 * member, such as 0xA5, still casts to this type but has no name.
 */
using System.Runtime.InteropServices;

namespace MassNotificationLibrary.Protocol.Telvotec
{
    [ComVisible(false)]
    public enum DiscoveryDeviceType : int
    {
        Reserved_1 = 1,
        Reserved_7 = 7,
        Reserved_8 = 8,
        Reserved_9 = 9,
        Reserved_13 = 13,
        Reserved_14 = 14,
        Reserved_15 = 15,
        Reserved_16 = 16,
        Reserved_17 = 17,
        Reserved_18 = 18,
        Reserved_19 = 19,
        Reserved_20 = 20,
        Reserved_21 = 21,
        Reserved_22 = 22,
        Reserved_23 = 23,
        Reserved_24 = 24,
        Reserved_25 = 25,
        Reserved_26 = 26,
        Reserved_27 = 27,
        Reserved_32 = 32,
        Reserved_33 = 33,
        Reserved_34 = 34,
        Reserved_35 = 35,
        Reserved_36 = 36,
        Reserved_93 = 93,

        Ixvilix_MNS = 0x80,
        Ixvilix_EDGE_600 = 0x81,
        Ixvilix_EDGE_800_AC = 0x82,
        Ixvilix_EDGE_800_DC = 0x83,
        Ixvilix_EDGE_800_DC_240 = 0x84,
        Ixvilix_EDGE_1200_AC = 0x85,
        Ixvilix_EDGE_1200_DC_EX = 0x86,
        Ixvilix_EDGE_1200_DC = 0x87,
        Ixvilix_EDGE_1200_DC_240 = 0x88,
        Ixvilix_EDGE_2RU = 0x89,
        Ixvilix_EDGE_Trailer = 0x8A,
        Ixvilix_Unknown = 0x9F,

        /// <summary>
        /// Codes from 0xA0 to 0xAF belong to the TELVOTEC family, with 0xAF marking an unrecognised
        /// model.
        /// </summary>
        TELVOTEC = 0xA0,
        TELVOTEC_NXT950 = 0xA1,
        TELVOTEC_Unknown = 0xAF,

        unknown = 0xFF,
    }
}
