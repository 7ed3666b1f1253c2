/*
 * Result of a carrier scan, read from camelCase JSON in addition to the members inherited from
 * ModemStatusClass. It holds a status string, an integer timestamp, the list of carriers found,
 * and a reference naming the active SIM and its selected carrier.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using RouterLibrary.Protocol.Pepwave.DTO.ResponsePayloads.Shared;

namespace RouterLibrary.Protocol.Pepwave.DTO.ResponsePayloads.auth.cmd_carrier_scan
{
    [ComVisible(false)]
    public class CarrierScanResults : ModemStatusClass, IPepwaveResponsePayload
    {
        [JsonProperty("scanStatus")]
        public string ScanStatus { get; set; }
        /// <summary>
        /// Held as an int, so the JSON value must fit in a 32-bit signed integer.
        /// </summary>
        [JsonProperty("timeStamp")]
        public int Timestamp { get; set; }
        [JsonProperty("list")]
        public List<Scan_Carrier_Obj> List { get; set; }
        [JsonProperty("reference")]
        public Reference_Obj Reference { get; set; }
    }

    /// <summary>
    /// Response-side carrier with Pcs as a string, whereas the request-side Carrier_Obj uses an int
    /// pcs, so moving a value between them needs a conversion.
    /// </summary>
    [ComVisible(false)]
    public class Carrier_Obj
    {
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("mcc")]
        public string Mcc { get; set; }
        [JsonProperty("mnc")]
        public string Mnc { get; set; }
        [JsonProperty("pcs")]
        public string Pcs { get; set; }
    }

    [ComVisible(false)]
    public class In_Use_SIM_Obj
    {
        [JsonProperty("simId")]
        public int SimId { get; set; }
        [JsonProperty("selectedCarrier")]
        public Carrier_Obj SelectedCarrier { get; set; }
    }

    [ComVisible(false)]
    public class Reference_Obj
    {
        [JsonProperty("activeSim")]
        public In_Use_SIM_Obj ActiveSim { get; set; }
    }

    /// <summary>
    /// Scanned carrier entry with the same fields as Carrier_Obj plus mobileType.
    /// </summary>
    [ComVisible(false)]
    public class Scan_Carrier_Obj
    {
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("mobileType")]
        public string MobileType { get; set; }
        [JsonProperty("mcc")]
        public string Mcc { get; set; }
        [JsonProperty("mnc")]
        public string Mnc { get; set; }
        [JsonProperty("pcs")]
        public string Pcs { get; set; }
    }
}
