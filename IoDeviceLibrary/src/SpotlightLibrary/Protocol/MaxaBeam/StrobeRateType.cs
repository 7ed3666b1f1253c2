namespace SpotlightLibrary.Protocol.MaxaBeam
{
    /// <summary>
    /// Strobe Rate Types
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public enum StrobeRateType
    {
        /// <summary>
        /// Spotlight Device Strobe Off
        /// </summary>
        Off = 0x00,
        /// <summary>
        /// Spotlight Device Strobe at 5 Hz
        /// </summary>
        OnAt5Hz = 0x05,
        /// <summary>
        /// Spotlight Device Strobe at 10 Hz
        /// </summary>
        OnAt10Hz = 0x0A,
        /// <summary>
        /// Spotlight Device Strobe at 25 Hz
        /// </summary>
        OnAt25Hz = 0x19,
        /// <summary>
        /// Spotlight Device Strobe at 49 Hz
        /// </summary>
        OnAt49Hz = 0x31
    }
}
