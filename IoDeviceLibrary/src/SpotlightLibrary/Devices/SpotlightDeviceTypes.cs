namespace SpotlightLibrary.Devices
{
    /// <summary>
    /// Spotlight Device Type
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public enum SpotlightDeviceTypes
    {
        /// <summary>
        /// Maxa Beam Spotlight Device
        /// </summary>
        Maxa_Beam,
        /// <summary>
        /// Laser Device
        /// </summary>
        TELVOTEC_Laser,
        /// <summary>
        /// Priletra Systems Laser Device
        /// </summary>
        Priletra_Systems_Laser
        
    }
}
