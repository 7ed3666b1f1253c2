/*
 * Implicitly numbered 0 to 13 in declaration order, so Telvotec450Tx is 13; inserting a member
 * shifts every later value.
 */
using System.Runtime.InteropServices;

namespace ObneVex.Devices
{
    [ComVisible(false)]
    public enum TelvotecDeviceTypes
    {
        TELVOTEC_RX = 0,
        TELVOTEC_Streamer,
        Axis,
        Custom,
        TELVOTEC_360X,
        TELVOTEC_MNS,
        TELVOTEC_IO,
        TELVOTEC_MNS_7U,
        Ixvilix_Edge,
        TELVOTEC_NXT,
        TELVOTEC_1000X,
        Telvotec550Tx,
        Telvotec2400Tx,
        Telvotec450Tx
    }
}
