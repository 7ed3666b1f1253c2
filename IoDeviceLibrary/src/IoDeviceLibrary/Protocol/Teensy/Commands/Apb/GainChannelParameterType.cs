namespace IoDeviceLibrary.Protocol.Teensy.Commands.Apb
{
    /// <summary>
    /// Wire values for gain channels. Zero is NOT_SET, so valid channels start at 1. The order
    /// differs from Enums.ApbInputGainMixerType, so the two cannot be converted by casting.
    /// </summary>
    internal enum GainChannelParameterType
    {
        NOT_SET = 0,
        GAIN_MIXER3_USB = 1, // 0x01
        GAIN_MIXER3_SD = 2, // 0x02
        GAIN_USB = 3, // 0x03
        GAIN_MIXER1_ANALOG = 4, // 0x04
        GAIN_MIXER2_USB = 5, // 0x05
        GAIN_MIXER3_CHANNEL0 = 6, // 0x06
        GAIN_MIXER1_SINE = 7, // 0x07
        GAIN_MIXER1_TONE = 8, // 0x08
        GAIN_ANAIN = 9, // 0x09
        GAIN_MIXER4_WAV = 10, // 0x0a
        GAIN_MIXER4_MP3 = 11, // 0x0b
        GAIN_MASTER = 12, // 0x0c
        GAIN_MIXER5 = 13, // 0x0d
        GAIN_MIXER3_CHANNEL3 = 14 // 0x0e
    }
}
