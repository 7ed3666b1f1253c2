namespace SpotlightLibrary.Devices
{
    /// <summary>
    /// Position of each device property in the string list of ToStringArray and InitializeProperties.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public enum DevicePropertyPosition
    {
        DeviceName = 0,
        RemoteIpAddress = 1,
        RemotePort = 2,
        LocalIpAddress = 3,
        MacAddress = 4,
        DeviceDescription = 5,
        WebPagePort = 6
    }
}
