/*
 * MPB input modes: MUTE is 0 and USB 3, leaving 1 and 2 unnamed.
 */
using System.Runtime.InteropServices;

namespace IoDeviceLibrary.Protocol.Teensy.Responses.Mpb
{
    [ComVisible(false)]
    public static class Enums
    {
        public enum MpbInputModeParameterType
        {
            INPUTMODE_MUTE,
            INPUTMODE_USB = 3
        }
    }
}
