namespace SpotlightLibrary.Protocol.PriletraSystems
{
    /// <summary>
    /// Laser State Power Types
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public enum PriletraSystemsStateType : byte
    {
        /// <summary>
        /// Laser Device is off
        /// </summary>
        Off = 0x30,
        /// <summary>
        /// On and Off take the byte values of the ASCII digits one and zero, and Query takes the
        /// question mark.
        /// </summary>
        On = 0x31,
		Query = 0x3F
    }
}
