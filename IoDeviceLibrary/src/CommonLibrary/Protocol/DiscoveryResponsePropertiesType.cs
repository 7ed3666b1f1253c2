/*
 * Names the fields of a discovery response, 0 through 6.
 */
using System.Runtime.InteropServices;

namespace CommonLibrary.Protocol
{
    [ComVisible(false)]
    public enum DiscoveryResponsePropertiesType
    {
        Device_Name,
        IP_Address,
        Control_Port,
        Stream_Port,
        Status,
        MAC_Address,
        Device_Type
    }
}
