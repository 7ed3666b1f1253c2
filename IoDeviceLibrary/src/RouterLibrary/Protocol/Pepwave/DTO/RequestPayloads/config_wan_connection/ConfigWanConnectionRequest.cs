/*
 * Object model for a WAN connection configuration, rooted at Wan_Config_Obj. Each root record
 * holds optional sections for the connection method and DNS, modem, cellular SIMs, Wi-Fi and its
 * roaming algorithm, physical link, health check, bandwidth allowance and DDNS. Most classes are
 * reached from that root by nesting. Operator_Obj, Signal_Threshold_Obj and
 * BW_Allowance_Monitor_Obj each appear in more than one place. Most keys are pinned by
 * JsonProperty, while classes without attributes take their key names from the serializer's
 * settings. Nullable ints let a field stay unset instead of holding 0.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Newtonsoft.Json;

namespace RouterLibrary.Protocol.Pepwave.DTO.RequestPayloads.config_wan_connection
{
    /// <summary>
    /// Day and hour pair for Cellular_Obj.AlternateSim; both are plain ints with no range check
    /// here, so any value is sent as given.
    /// </summary>
    [ComVisible(false)]
    public class Alternate_SIM_Obj
    {
        [JsonProperty("day")]
        public int Day { get; set; }
        [JsonProperty("hour")]
        public int Hour { get; set; }
    }

    /// <summary>
    /// Upload and download limits for a connection, each a value plus a unit string. A side left
    /// null stays null in the output unless the serializer is set to drop nulls.
    /// </summary>
    [ComVisible(false)]
    public class Bandwidth_Map_Obj
    {
        [JsonProperty("upload")]
        public Bandwidth_Obj Upload { get; set; }
        [JsonProperty("download")]
        public Bandwidth_Obj Download { get; set; }
    }

    [ComVisible(false)]
    public class Bandwidth_Obj
    {
        [JsonProperty("value")]
        public int Value { get; set; }
        [JsonProperty("unit")]
        public string Unit { get; set; }
    }

    /// <summary>
    /// Same value-plus-unit shape as Bandwidth_Obj, but a separate type used only for the monthly
    /// allowance inside BW_Allowance_Monitor_Obj.
    /// </summary>
    [ComVisible(false)]
    public class BW_Allowance_Monitor_Monthly_Obj
    {
        [JsonProperty("value")]
        public int Value { get; set; }
        [JsonProperty("unit")]
        public string Unit { get; set; }
    }

    /// <summary>
    /// Allowance monitor used both at the WAN level and per SIM. Without JsonProperty, key names
    /// follow the serializer settings; with none applied they come out as written, including the
    /// lowercase start.
    /// </summary>
    [ComVisible(false)]
    public class BW_Allowance_Monitor_Obj
    {
        public bool Enable { get; set; }
        public List<string> Action { get; set; }
        public int start { get; set; }
        public BW_Allowance_Monitor_Monthly_Obj MonthlyAllowance { get; set; }
    }

    /// <summary>
    /// One carrier choice in SIM_Obj.CarrierSelection. Unlike the request-side Carrier_Obj in the
    /// parent namespace, it adds plmn and binds lowercase keys explicitly.
    /// </summary>
    [ComVisible(false)]
    public class Carrier_Selection_Obj
    {
        [JsonProperty("mnc")]
        public string Mnc { get; set; }
        [JsonProperty("mcc")]
        public string Mcc { get; set; }
        [JsonProperty("pcs")]
        public int Pcs { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("plmn")]
        public string Plmn { get; set; }
    }

    [ComVisible(false)]
    public class Cellular_Module_Obj
    {
        [JsonProperty("networkMode")]
        public string NetworkMode { get; set; }
    }

    /// <summary>
    /// Cellular section of a WAN record. IdleTimeout and FailbackTimeout are nullable so they can
    /// be left unset rather than sent as 0. PreferredSim is a plain int and always carries a value,
    /// which is 0 when not assigned.
    /// </summary>
    [ComVisible(false)]
    public class Cellular_Obj
    {
        [JsonProperty("useExternalAntenna")]
        public bool UseExternalAntenna { get; set; }
        [JsonProperty("simCardScheme")]
        public string SimCardScheme { get; set; }
        [JsonProperty("preferredSim")]
        public int PreferredSim { get; set; }
        [JsonProperty("idleTimeout")]
        public int? IdleTimeout { get; set; }
        [JsonProperty("failbackTimeout")]
        public int? FailbackTimeout { get; set; }
        [JsonProperty("remoteSim")]
        public List<string> RemoteSim { get; set; }
        [JsonProperty("alternateSim")]
        public Alternate_SIM_Obj AlternateSim { get; set; }
        /// <summary>
        /// One entry per SIM, each with its own carrier, band, roaming, operator and allowance
        /// settings.
        /// </summary>
        [JsonProperty("sim")]
        public List<SIM_Obj> Sim { get; set; }
        [JsonProperty("signalThreshold")]
        public Signal_Threshold_Obj SignalThreshold { get; set; }
    }

    /// <summary>
    /// Connection method as a type string plus a free-form Detail. Because Detail is typed object,
    /// the serializer writes whatever object is assigned using its runtime type, so the caller
    /// decides the shape of detail.
    /// </summary>
    [ComVisible(false)]
    public class Connection_Method_Obj
    {
        [JsonProperty("type")]
        public string ConnType { get; set; }
        [JsonProperty("detail")]
        public object Detail { get; set; }
    }

    /// <summary>
    /// Connection section of a WAN record. Booleans default to false and ints to 0, so a fresh
    /// instance holds those values for every field not set; IdleTimeout is the only field here that
    /// can be null.
    /// </summary>
    [ComVisible(false)]
    public class Connection_Obj
    {
        [JsonProperty("cellularModule")]
        public Cellular_Module_Obj CellularModule { get; set; }
        [JsonProperty("routingMode")]
        public string RoutingMode { get; set; }
        [JsonProperty("pepvpnNat")]
        public bool PepvpnNat { get; set; }
        [JsonProperty("useLanIp")]
        public bool UseLanIp { get; set; }
        [JsonProperty("method")]
        public Connection_Method_Obj Method { get; set; }
        [JsonProperty("dns")]
        public DNS_Obj Dns { get; set; }
        [JsonProperty("priority")]
        public int Priority { get; set; }
        [JsonProperty("groupSet")]
        public int GroupSet { get; set; }
        [JsonProperty("ignoreDefaultGateway")]
        public bool IgnoreDefaultGateway { get; set; }
        [JsonProperty("hotStandBy")]
        public bool HotStandBy { get; set; }
        [JsonProperty("idleTimeout")]
        public int? IdleTimeout { get; set; }
        [JsonProperty("icmpPing")]
        public bool IcmpPing { get; set; }
        /// <summary>
        /// The key string is emitted exactly as written, so editing it changes the JSON output.
        /// </summary>
        [JsonProperty("bandwith")]
        public Bandwidth_Map_Obj Bandwith { get; set; }
    }

    /// <summary>
    /// DDNS settings with credentials and a list of host names. It has no JsonProperty attributes,
    /// so key names follow the serializer settings.
    /// </summary>
    [ComVisible(false)]
    public class DDNS_Obj
    {
        public bool Enable { get; set; }
        public string Provider { get; set; }
        public string CustomUrl { get; set; }
        public bool UseWanIp { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public List<string> Host { get; set; }
    }

    /// <summary>
    /// DHCP options: host name, IP passthrough flag and static routes given as Network_Obj entries,
    /// each an IP string and an integer mask.
    /// </summary>
    [ComVisible(false)]
    public class DHCP_Obj
    {
        [JsonProperty("hostName")]
        public string HostName { get; set; }
        [JsonProperty("ipPassthrough")]
        public bool IpPassthrough { get; set; }
        [JsonProperty("staticRoute")]
        public List<Network_Obj> StaticRoute { get; set; }
    }

    [ComVisible(false)]
    public class DNS_Obj
    {
        [JsonProperty("auto")]
        public bool Auto { get; set; }
        [JsonProperty("host")]
        public List<string> Host { get; set; }
    }

    /// <summary>
    /// Health-check targets as URL and pattern pairs.
    /// </summary>
    [ComVisible(false)]
    public class Healthcheck_Method_HTTP_Obj
    {
        public List<URL_Pattern_Obj> Host { get; set; }
    }

    /// <summary>
    /// Host-based health-check detail. Host is List&lt;object&gt;, so entries of any shape are
    /// written using their runtime types.
    /// </summary>
    [ComVisible(false)]
    public class Healthcheck_Method_Host_Obj
    {
        public bool IncludedPublic { get; set; }
        public List<object> Host { get; set; }
    }

    [ComVisible(false)]
    public class Healthcheck_Method_Obj
    {
        public string Type { get; set; }
        public Healthcheck_Method_Host_Obj Detail { get; set; }
    }

    /// <summary>
    /// Health-check section with an enable flag, a method, and integer timeout, interval, retry and
    /// recovery values, each 0 unless assigned.
    /// </summary>
    [ComVisible(false)]
    public class Healthcheck_Obj
    {
        public bool Enable { get; set; }
        public Healthcheck_Method_Obj Method { get; set; }
        public int Timeout { get; set; }
        public int Interval { get; set; }
        public int Retry { get; set; }
        public int Recovery { get; set; }
    }

    /// <summary>
    /// Modem section at the WAN level, using the same Operator_Obj type that each SIM_Obj also
    /// carries.
    /// </summary>
    [ComVisible(false)]
    public class Modem_Obj
    {
        [JsonProperty("operator")]
        public Operator_Obj Operator { get; set; }
        [JsonProperty("simPin")]
        public string SimPin { get; set; }
        [JsonProperty("mobileType")]
        public string MobileType { get; set; }
        [JsonProperty("huaweiBand")]
        public List<string> HuaweiBand { get; set; }
    }

    [ComVisible(false)]
    public class Network_Obj
    {
        [JsonProperty("ip")]
        public string Ip { get; set; }
        [JsonProperty("mask")]
        public int Mask { get; set; }
    }

    [ComVisible(false)]
    public class Operator_Obj
    {
        [JsonProperty("apn")]
        public string Apn { get; set; }
        [JsonProperty("username")]
        public string Username { get; set; }
        [JsonProperty("password")]
        public string Password { get; set; }
        [JsonProperty("dialNumber")]
        public string DialNumber { get; set; }
    }

    /// <summary>
    /// Discovery is a single int and Period is a list of ints; the list's length is not checked
    /// here.
    /// </summary>
    [ComVisible(false)]
    public class Optimal_Network_Obj
    {
        [JsonProperty("discovery")]
        public int Discovery { get; set; }
        [JsonProperty("period")]
        public List<int> Period { get; set; }
    }

    /// <summary>
    /// Physical link settings. Mtu, Mss, Ttl and Vlan are nullable so each can stay unset, while
    /// Vpi, Vci and GreUplink are plain ints that hold 0 unless assigned. Key names follow the
    /// serializer settings.
    /// </summary>
    [ComVisible(false)]
    public class Physical_Obj
    {
        public string Speed { get; set; }
        public bool Advertise { get; set; }
        public int? Mtu { get; set; }
        public int? Mss { get; set; }
        public int? Ttl { get; set; }
        public string Mac { get; set; }
        public int? Vlan { get; set; }
        public int Vpi { get; set; }
        public int Vci { get; set; }
        public int GreUplink { get; set; }
        public Physical_OpenVPN_Obj Openvpn { get; set; }
    }

    [ComVisible(false)]
    public class Physical_OpenVPN_Obj
    {
        public int Id { get; set; }
        public int Priority { get; set; }
    }

    [ComVisible(false)]
    public class Roaming_Obj
    {
        [JsonProperty("Enable")]
        public bool Enable { get; set; }
        [JsonProperty("accessControlList")]
        public List<int> AccessControlList { get; set; }
        [JsonProperty("mode")]
        public string Mode { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("plmn")]
        public string Plmn { get; set; }
    }

    /// <summary>
    /// Signal thresholds as integer lists per metric, shared by Cellular_Obj and Wifi_Obj; a list
    /// never assigned stays null rather than empty.
    /// </summary>
    [ComVisible(false)]
    public class Signal_Threshold_Obj
    {
        [JsonProperty("signalLevel")]
        public List<int> SignalLevel { get; set; }
        [JsonProperty("rsrp")]
        public List<int> Rsrp { get; set; }
        [JsonProperty("sinr")]
        public List<int> Sinr { get; set; }
        [JsonProperty("rssi")]
        public List<int> Rssi { get; set; }
    }

    /// <summary>
    /// One entry of Cellular_Obj.Sim, told apart by Id. It has no JsonProperty attributes, so its
    /// own keys follow the serializer settings, while the nested Carrier_Selection_Obj and
    /// Operator_Obj bind lowercase keys.
    /// </summary>
    [ComVisible(false)]
    public class SIM_Obj
    {
        public int Id { get; set; }
        public List<Carrier_Selection_Obj> CarrierSelection { get; set; }
        public string MobileType { get; set; }
        public Optimal_Network_Obj OptimalNetwork { get; set; }
        public List<string> BandSelection { get; set; }
        public Roaming_Obj Roaming { get; set; }
        public string Authentication { get; set; }
        public Operator_Obj Operator { get; set; }
        public string SimPin { get; set; }
        public BW_Allowance_Monitor_Obj BandwithAllowanceMonitor { get; set; }
    }

    [ComVisible(false)]
    public class URL_Pattern_Obj
    {
        public string Url { get; set; }
        public string Pattern { get; set; }
    }

    /// <summary>
    /// Root of a WAN connection configuration. Sections left null carry no data, and Schedule is
    /// nullable so it can stay unset, while Id and Enable always hold a value.
    /// </summary>
    [ComVisible(false)]
    public class Wan_Config_Obj
    {
        [JsonProperty("id")]
        public int Id { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("enable")]
        public bool Enable { get; set; }
        [JsonProperty("schedule")]
        public int? Schedule { get; set; }
        [JsonProperty("connection")]
        public Connection_Obj Connection { get; set; }
        [JsonProperty("modem")]
        public Modem_Obj Modem { get; set; }
        [JsonProperty("cellular")]
        public Cellular_Obj Cellular { get; set; }
        [JsonProperty("wifi")]
        public Wifi_Obj Wifi { get; set; }
        [JsonProperty("wifiProfile")]
        public string WifiProfile { get; set; }
        [JsonProperty("physical")]
        public Physical_Obj Physical { get; set; }
        [JsonProperty("healthcheck")]
        public Healthcheck_Obj Healthcheck { get; set; }
        /// <summary>
        /// The key string bandwithAlowanceMonitor differs from the property name
        /// BandwidthAllowanceMonitor, so match JSON against the key string, not the property.
        /// </summary>
        [JsonProperty("bandwithAlowanceMonitor")]
        public BW_Allowance_Monitor_Obj BandwidthAllowanceMonitor { get; set; }
        [JsonProperty("multipleIp")]
        public List<string> MultipleIp { get; set; }
        [JsonProperty("ddns")]
        public DDNS_Obj Ddns { get; set; }
    }

    /// <summary>
    /// Wi-Fi section: a numeric country, a channel list, power and data-rate strings, the roaming
    /// algorithm and the shared Signal_Threshold_Obj.
    /// </summary>
    [ComVisible(false)]
    public class Wifi_Obj
    {
        [JsonProperty("country")]
        public int Country { get; set; }
        [JsonProperty("channelWidth")]
        public string ChannelWidth { get; set; }
        [JsonProperty("channel")]
        public List<int> Channel { get; set; }
        [JsonProperty("power")]
        public string Power { get; set; }
        [JsonProperty("powerBoost")]
        public bool PowerBoost { get; set; }
        [JsonProperty("dataRate")]
        public string DataRate { get; set; }
        [JsonProperty("roaming")]
        public Wifi_Roaming_Obj Roaming { get; set; }
        [JsonProperty("autoConnect")]
        public bool AutoConnect { get; set; }
        [JsonProperty("beaconMissCounter")]
        public int BeaconMissCounter { get; set; }
        [JsonProperty("channelScanInterval")]
        public int ChannelScanInterval { get; set; }
        [JsonProperty("signalThreshold")]
        public Signal_Threshold_Obj SignalThreshold { get; set; }
    }

    [ComVisible(false)]
    public class Wifi_Roaming_Algo_Adv_Intensive_Scan_Obj
    {
        public bool Enable { get; set; }
        public double SignalLevel { get; set; }
        public int ScanInterval { get; set; }
    }

    /// <summary>
    /// Detail of the Wi-Fi roaming algorithm, reached through Wifi_Obj.Roaming, then Algorithm,
    /// then Detail. It gathers signal level, intensive scan, signal mode with thresholds and
    /// dynamic zone, force roam and backup disconnect settings.
    /// </summary>
    [ComVisible(false)]
    public class Wifi_Roaming_Algo_Detail_Obj
    {
        public Wifi_Roaming_Algo_Signal_Level_Obj SignalLevel { get; set; }
        public int CheckInterval { get; set; }
        public Wifi_Roaming_Algo_Adv_Intensive_Scan_Obj IntensiveScan { get; set; }
        public string DiagnosticLevel { get; set; }
        public Wifi_Roaming_Algo_Exp_Signal_Mode_Obj SignalMode { get; set; }
        public Wifi_Roaming_Algo_Exp_Force_Roam_Obj ForceRoam { get; set; }
        public int ConfirmPeriod { get; set; }
        public Wifi_Roaming_Algo_Exp_Backup_Disconnect_Obj BackupDisconnect { get; set; }
        public int AuthenticationTimeout { get; set; }
    }

    [ComVisible(false)]
    public class Wifi_Roaming_Algo_Exp_Backup_Disconnect_Obj
    {
        public string Mode { get; set; }
        public int Delay { get; set; }
    }

    /// <summary>
    /// Inner and outer doubles for the signal-mode dynamic zone. A class of the same name in
    /// config_wan_connection_priority has a different shape, so code importing both namespaces must
    /// qualify the name.
    /// </summary>
    [ComVisible(false)]
    public class Wifi_Roaming_Algo_Exp_Dynamic_Zone_Obj
    {
        public double Inner { get; set; }
        public double Outer { get; set; }
    }

    [ComVisible(false)]
    public class Wifi_Roaming_Algo_Exp_Force_Roam_Obj
    {
        public bool Enable { get; set; }
        public double Threshold { get; set; }
    }

    [ComVisible(false)]
    public class Wifi_Roaming_Algo_Exp_Signal_Mode_Obj
    {
        public double MinimumSignalDifference { get; set; }
        public Wifi_Roaming_Algo_Exp_Signal_Threshold_Obj SignalThreshold { get; set; }
        public Wifi_Roaming_Algo_Exp_Dynamic_Zone_Obj DynamicZone { get; set; }
    }

    [ComVisible(false)]
    public class Wifi_Roaming_Algo_Exp_Signal_Threshold_Obj
    {
        public double Upper { get; set; }
        public double Lower { get; set; }
    }

    /// <summary>
    /// Algorithm as a type string plus a strongly typed Detail, unlike Connection_Method_Obj, whose
    /// Detail is an untyped object.
    /// </summary>
    [ComVisible(false)]
    public class Wifi_Roaming_Algo_Obj
    {
        public string Type { get; set; }
        public Wifi_Roaming_Algo_Detail_Obj Detail { get; set; }
    }

    [ComVisible(false)]
    public class Wifi_Roaming_Algo_Signal_Level_Obj
    {
        public int Threshold { get; set; }
        public double Gain { get; set; }
    }

    [ComVisible(false)]
    public class Wifi_Roaming_Obj
    {
        public bool Enable { get; set; }
        public Wifi_Roaming_Algo_Obj Algorithm { get; set; }
    }
}
