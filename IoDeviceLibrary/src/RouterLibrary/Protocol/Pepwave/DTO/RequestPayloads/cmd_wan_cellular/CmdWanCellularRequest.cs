/*
 * Body for a cellular WAN command: the connection id, the list of enabled SIM ids and one
 * preferred SIM id, each bound to a fixed camelCase JSON key.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Newtonsoft.Json;

namespace RouterLibrary.Protocol.Pepwave.DTO.RequestPayloads.cmd_wan_cellular
{
    [ComVisible(false)]
    public class CmdWanCellularRequest
    {
        [JsonProperty("connId")]
        public int ConnId { get; set; }
        [JsonProperty("enabledSim")]
        public List<int> EnabledSim { get; set; }
        [JsonProperty("preferredSim")]
        public int PreferredSim { get; set; }
    }
}
