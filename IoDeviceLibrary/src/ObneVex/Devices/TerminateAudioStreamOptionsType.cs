/*
 * Stream termination conditions, numbered 0, 1 and 2 in order.
 */
using System.Runtime.InteropServices;

namespace ObneVex.Devices
{
    [ComVisible(false)]
    public enum TerminateAudioStreamOptionsType
    {
        Case_Open=0,
        Mp3_Player_On,
        Never
    }
}
