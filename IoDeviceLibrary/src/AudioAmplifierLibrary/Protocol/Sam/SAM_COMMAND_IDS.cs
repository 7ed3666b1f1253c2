/*
 * Byte-valued command identifiers for the SAM amplifier protocol, grouped into request, set and
 * get commands.
 */
using System.Runtime.InteropServices;

namespace AudioAmplifierLibrary.Protocol.Sam
{
    [ComVisible(false)]
    public enum SAM_COMMAND_IDS : byte
    {
        // request commands ( > 0xEF)
        GET_ID_REQUEST = 0xFE,
        GET_STATUS_REQUEST = 0xFD,
        SET_MUTE_STATE_REQUEST = 0xFC,
        SET_ATTENUATION_REQUEST = 0xFB,
        INCREMENT_ATTENUATION_REQUEST = 0xFA,
        DECREMENT_ATTENUATION_REQUEST = 0xF9,

        // set commands ( > 0x9F)
        CMD_SET_REGISTER_VALUE_AMP0 = 0xE0,
        /// <summary>
        /// Implicitly 0xE1, one after CMD_SET_REGISTER_VALUE_AMP0.
        /// </summary>
        CMD_SET_REGISTER_VALUE_AMP1,
        
        // get commands ( > 0x9F)
        GET_REGISTER_VALUE_AMP0 = 0xE2,
        GET_REGISTER_VALUE_AMP1,
        /// <summary>
        /// Implicitly 0xE4, following GET_REGISTER_VALUE_AMP1 at 0xE3.
        /// </summary>
        GET_SENSOR_CURRENT
    }
}
