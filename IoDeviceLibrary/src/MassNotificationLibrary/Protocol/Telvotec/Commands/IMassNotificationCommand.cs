/*
 * Adds a command code byte, a checksum byte and a maximum message length to the general device
 * command contract.
 */
using System;
using System.Runtime.InteropServices;
using CommonLibrary.Protocol;

namespace MassNotificationLibrary.Protocol.Telvotec.Commands
{
    [ComVisible(false)]
    public interface IMassNotificationCommand : IDeviceCommand
    {
        Byte CommandCode { get; }
        Byte Checksum { get; }
        UInt16 MaxMessageLength { get; }
    }  
}
