/*
 * Connection states, with Cannot_Connect at 0 as the default value.
 */
namespace CommonLibrary.Devices
{
    public enum ConnectionStateType
    {
        Cannot_Connect,
        Not_Connected,
        Connected,
        Connecting,
        Disconnected,
        unknown,
        Unknown,
    }
}
