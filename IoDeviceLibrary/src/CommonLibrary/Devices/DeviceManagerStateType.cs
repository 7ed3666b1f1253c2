/*
 * Device manager states from Waiting_For_Port (0) through Closing (10); Waiting_For_Port is the
 * default value.
 */
namespace CommonLibrary.Devices
{
    public enum DeviceManagerStateType
    {
        Waiting_For_Port,
        Searching,
        Not_Connected,
        Connecting,
        Connected,
        Power_Off,
        Created,
        Opened,
        Ready,
        Streaming,
        Closing,
    }
}
