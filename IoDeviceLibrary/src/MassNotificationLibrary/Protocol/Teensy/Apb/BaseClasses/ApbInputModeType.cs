/*
 * Byte codes for an input mode. Declaration order differs from numeric order, and Not_Set uses
 * 0x63, outside the 0x00 to 0x07 block.
 */
using System.Runtime.InteropServices;

namespace MassNotificationLibrary.Protocol.Teensy.Apb.BaseClasses
{
    [ComVisible(false)]
    public enum ApbInputModeType : byte
    {
        Not_Set = 0x63,
        Mute = 0x00,
        Full_Scale_Usb = 0x04,
        Full_Scale_Unbalanced = 0x01,
        Usb = 0x03,
        Sine = 0x02,
        Sd_Card = 0x05,
        Full_Scale_Sd_Card = 0x06,
        Full_Scale_Balanced = 0x07
    }
}
