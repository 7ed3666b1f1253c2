/*
 * Power-management command codes 0 to 3: on, off, reset, status.
 */
namespace IoDeviceLibrary.Protocol.Teensy.Commands.Pmb
{
    internal enum PowerManagementCommandType
    {
        COMMANDTYPE_TURNON,
        COMMANDTYPE_TURNOFF,
        COMMANDTYPE_RESET,
        COMMANDTYPE_GETSTATUS
    }
}
