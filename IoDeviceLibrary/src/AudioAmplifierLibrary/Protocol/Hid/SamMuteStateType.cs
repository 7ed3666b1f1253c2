using System.Runtime.InteropServices;

namespace AudioAmplifierLibrary.Protocol.Hid
{
    /// <summary>
    /// The data byte of a SET_MUTE_STATE_REQUEST: zero unmutes, any other value mutes.
    /// </summary>
    [ComVisible(false)]
    public enum SamMuteStateType : byte
    {
        MuteStateType_Unmute = 0x00,
        MuteStateType_Mute = 0x01
    }
}
