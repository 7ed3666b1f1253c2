/*
 * Request to reorder WAN connections: an InstantActive flag plus a list of entries holding a
 * connection id, a priority and an enable flag.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace RouterLibrary.Protocol.Pepwave.DTO.RequestPayloads.config_wan_connection_priority
{
    [ComVisible(false)]
    public class ConfigWanConnectionPriorityRequest
    {
        public bool InstantActive { get; set; }
        public List<Wifi_Roaming_Algo_Exp_Dynamic_Zone_Obj> List { get; set; }
    }

    /// <summary>
    /// Shares its name with the Inner/Outer class in config_wan_connection but holds priority
    /// entries; qualify it by namespace when both are imported.
    /// </summary>
    [ComVisible(false)]
    public class Wifi_Roaming_Algo_Exp_Dynamic_Zone_Obj
    {
        public int ConnId { get; set; }
        public int Priority { get; set; }
        public bool Enable { get; set; }
    }
}
