namespace NmeaLibrary.Devices
{
    using CommonLibrary.Devices;

    /// <summary>
    /// A radar that reports own-ship data, its position and its targets in NMEA 0183 sentences.
    /// </summary>
    public interface INmeaRadar : IControlDevice
    {
    }

    /// <summary>
    /// A radar reached over the network.
    /// </summary>
    public interface INmeaRadarNetworkDevice : INmeaRadar
    {
    }

    /// <summary>
    /// A radar on a serial port.
    /// </summary>
    public interface INmeaRadarSerialDevice : INmeaRadar
    {
    }
}
