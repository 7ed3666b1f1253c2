namespace ObneVex.Devices
{
    /// <summary>
    /// Similar to Mikrotik.TelvotecTableType, but designed for use in TELVOTEC environment. Used by Telvotec17, but should apply to all TELVOTEC Types
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum DeviceTypes
    {
        /// <summary>
        /// The unknown member is -1, so every real type is zero or above and can be used as an
        /// index.
        /// </summary>
        unknown = -1,
        MikroTik_Router = 0,
        SAM_Audio_Amplifier = 1,
        Maxa_Beam_Spotlight = 2,
        Sony_Visca_Camera_Controller = 3,
        Axis_Video_Streamer = 4,
        Moxa_Pan_and_Tilt = 5,
        Barix_Exstreamer_Audio_Streamer = 6,
        Lantronix_Serial_Port_Server = 7,
        TELVOTEC_Laser = 8,
        Priletra_Systems_Laser = 9,
        TELVOTEC_MNS = 10,
        Barix_Barionet = 11,
        WebRelay = 12,
        Ixvilix_EDGE = 13,
        TELVOTEC_NXT = 14
    }
}
