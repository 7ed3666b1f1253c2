namespace IoDeviceLibrary.Devices.Teensy.Apb
{
    /// <summary>
    /// The "no fault" value shared by the board's fault code and amplifier fault code: both
    /// enumerations start at zero with their no-fault member (NO_FAULT, CLEAN).
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum AmpFaultType
    {
        NONE = 0
    }
}
