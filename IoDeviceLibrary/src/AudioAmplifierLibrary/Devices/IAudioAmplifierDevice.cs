/*
 * Enumerations for amplifier type, register number and amplifier index, plus an amplifier device
 * contract built on a control-interface device that exposes gain with settable bounds, a volume
 * percentage and its limit, mute flags, and sound pressure level values, including read-only
 * one-meter extremes and GetSpl.
 */
using System.Runtime.InteropServices;
using CommonLibrary.Devices;

namespace AudioAmplifierLibrary.Devices
{
    [ComVisible(false)]
    public enum AudioAmplifierDeviceTypes
    {
        TELVOTEC_Audio_Amplifier
    }

    /// <summary>
    /// Backed by byte, so register numbers 0 to 4 each fit in a single byte.
    /// </summary>
    [ComVisible(false)]
    public enum AudioAmplifierRegisterNumberType : byte
    {
        Register_0 = 0,
        Register_1 = 1,
        Register_2 = 2,
        Register_3 = 3,
        Register_4 = 4
    }

    [ComVisible(false)]
    public enum AudioAmplifierNumberType
    {
        Amplifier_0 = 0,
        Amplifier_1 = 1
    }

    [ComVisible(false)]
    public interface IAudioAmplifierDevice : IControlInterfaceDevice
    {
        int Gain { get; set; }
        int GainMaximum { get; set; }
        int GainMinimum { get; set; }
        double VolumePercentage { get; set; }
        int VolumePercentageLimit { get; set; }
        bool Mute { get; set; }
        bool MuteOnClose { get; set; }
        int SplTargetDistance { get; set; }
        double MaximumSplAtOneMeter { get; }
        double MinimumSplAtOneMeter { get; }
        double GetSpl();
    }
}
