/*
 * Numeric device model codes, each model name mapped to a fixed integer.
 */
using System.Runtime.InteropServices;

namespace AudioStreamerLibrary.Protocol.Barix
{
    [ComVisible(false)]
    public enum BarixDeviceType
    {
        /// <summary>
        /// Codes are sparse: values 2 to 6, 10 to 12 and 28 to 31 have no member, and Barionet_100
        /// jumps to 93.
        /// </summary>
        Annuncicom = 1,
        Annuncicom_100 = 7,
        Instreamer_100 = 8,
        Exstreamer_Digital = 9,
        IPAM_100 = 13,
        Exstreamer_100 = 14,
        Exstreamer_200 = 15,
        IPAM_Evaluation_kit = 16,
        Annuncicom_1000 = 17,
        Bosch_IP_Audio = 18,
        Annuncicom_200 = 19,
        Exstreamer_110 = 20,
        Exstreamer_1000 = 21,
        Barionet_200 = 22,
        Digigram_PYKO_OUT = 23,
        Digigram_PYKO_IN = 24,
        PS16 = 25,
        Barionet_50 = 26,
        Annuncicom_200_AiPhone = 27,
        Annuncicom_155 = 32,
        Annuncicom_VME = 33,
        Exstreamer_120 = 34,
        Exstreamer_500 = 35,
        Exstreamer_P5 = 36,
        Barionet_100 = 93,
        /// <summary>
        /// 255 is the largest byte value, though the underlying type of the enum stays int.
        /// </summary>
        unknown = 255
    }
}
