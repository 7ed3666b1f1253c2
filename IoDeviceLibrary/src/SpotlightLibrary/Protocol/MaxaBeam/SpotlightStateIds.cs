namespace SpotlightLibrary.Protocol.MaxaBeam
{
    /// <summary>
    /// Spotlight State Power Types
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public enum SpotlightStateType
    {
        /// <summary>
        /// Spotlight Device is off
        /// </summary>
        Off = 0x00,
        /// <summary>
        /// Spotlight Device is off Low Voltage
        /// </summary>
        OffLowVoltage = 0x01,
        /// <summary>
        /// Spotlight Device is At Low Power
        /// </summary>
        Low = 0x02,
        /// <summary>
        /// Spotlight Device is At Normal Power
        /// </summary>
        Normal = 0x03,
        /// <summary>
        /// Spotlight Device is At High Power
        /// </summary>
        High = 0x04,
        /// <summary>
        /// Spotlight Device is Strobing
        /// </summary>
        Strobe = 0x05
    }

    /// <summary>
    /// Spotlight State Beam Level Types
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public enum BeamLevelType
    {
        /// <summary>
        /// Spotlight Device Beam Power Is At Low Power
        /// </summary>
        Low = 0x00,
        /// <summary>
        /// Spotlight Device Beam Power Is At Normal Power
        /// </summary>
        Normal = 0x01,
        /// <summary>
        /// Spotlight Device Beam Power Is At High Power
        /// </summary>
        High = 0x02
    }


    /// <summary>
    /// Spotlight State Strobe Types
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public enum StrobeStateType
    {
        /// <summary>
        /// Spotlight Device Beam Strobe Off
        /// </summary>
        Off = 0x00,
        /// <summary>
        /// Spotlight Device Beam 5Hz
        /// </summary>
        OnAt5Hz = 0x01,
        /// <summary>
        /// Spotlight Device Beam 10Hz
        /// </summary>
        OnAt10Hz = 0x02,
        /// <summary>
        /// Spotlight Device Beam 25Hz
        /// </summary>
        OnAt25Hz = 0x03,
        /// <summary>
        /// Spotlight Device Beam 49Hz
        /// </summary>
        OnAt49Hz = 0x04,
        /// <summary>
        /// Spotlight Device Beam Strobe Percentage XX
        /// </summary>
        OnAtPercentageXX = 0x05,
        /// <summary>
        /// Spotlight Device Beam Strobe Rate XX
        /// </summary>
        OnAtRateXX = 0x06
    }
}
