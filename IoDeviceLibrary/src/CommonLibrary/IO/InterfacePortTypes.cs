/*
 * Defines the enums for port kind, network protocol, serial baud rate and socket terminal type.
 */
using System.Runtime.InteropServices;

namespace CommonLibrary.IO
{
    [ComVisible(false)]
    public enum InterfacePortTypes
    {
        socket_interface,
        serial_interface,
        telnet_interface
    }

    [ComVisible(false)]
    public enum NetworkProtocolType
    {
        TCP,
        UDP,
        RTP,
        /// <summary>
        /// Listed after the protocols, so they keep their ordinals 0 to 2.
        /// </summary>
        unknown,
        /// <summary>
        /// None is 4, after unknown at 3.
        /// </summary>
        None
    }

    [ComVisible(false)]
    public enum SerialBaudRateType
    {
        _75 = 75,
        _110 = 110,
        _134 = 134,
        _150 = 150,
        _300 = 300,
        _600 = 600,
        _1200 = 1200,
        _1800 = 1800,
        _2400 = 2400,
        _4800 = 4800,
        _7200 = 7200,
        _9600 = 9600,
        _14400 = 14400,
        _19200 = 19200,
        _38400 = 38400,
        _57600 = 57600,
        _76800 = 76800,
        _115200 = 115200,
        _128000 = 128000,
        _230400 = 230400,
    }

    [ComVisible(false)]
    public enum SocketTerminalTypes
    {
        Telnet,
        SSH,
        Other
    }
}
