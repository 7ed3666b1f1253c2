#pragma warning disable 1591

namespace RouterLibrary.Protocol.MikroTik {
    using CommonLibrary;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Xml.Serialization;

    /// <summary>
    /// The PrintFieldsTypes for the specific MicroTik command.
    /// </summary>
    internal class IpDhcpClientPrintFieldsType : ResponseFieldsType {
        /// <summary>
        /// Returned through ClassName and joined into every trace message for this type.
        /// </summary>
        private const string className = "IpDhcpClientPrintFieldsType";
        #region littles
        /// <summary>
        /// Specifies the  Interface field string.
        /// </summary>
        private const string INTERFACE_FIELD = "interface";
        /// <summary>
        /// Specifies the  DefaultRouteDisatnce field string.
        /// </summary>
        private const string DEFAULTROUTEDISATNCE_FIELD = "default-route-distance";
        /// <summary>
        /// Specifies the  AddDefaultRoute field string.
        /// </summary>
        private const string ADDDEFAULTROUTE_FIELD = "add-default-route";
        /// <summary>
        /// Specifies the  UsePeerDns field string.
        /// </summary>
        private const string USEPEERDNS_FIELD = "use-peer-dns";
        /// <summary>
        /// Specifies the  UsePeerNtp field string.
        /// </summary>
        private const string USEPEERNTP_FIELD = "use-peer-ntp";
        /// <summary>
        /// Specifies the  Status field string.
        /// </summary>
        private const string STATUS_FIELD = "status";
        /// <summary>
        /// Specifies the  Address field string.
        /// </summary>
        private const string ADDRESS_FIELD = "address";
        /// <summary>
        /// Specifies the  Gateway field string.
        /// </summary>
        private const string GATEWAY_FIELD = "gateway";
        /// <summary>
        /// Specifies the  DhcpServer field string.
        /// </summary>
        private const string DHCPSERVER_FIELD = "dhcp-server";
        /// <summary>
        /// Specifies the  PrimaryDns field string.
        /// </summary>
        private const string PRIMARYDNS_FIELD = "primary-dns";
        /// <summary>
        /// Specifies the  SecondaryDns field string.
        /// </summary>
        private const string SECONDARYDNS_FIELD = "secondary-dns";
        /// <summary>
        /// Specifies the  ExpiresAfter field string.
        /// </summary>
        private const string EXPIRESAFTER_FIELD = "expires-after";
        /// <summary>
        /// Specifies the  Invalid field string.
        /// </summary>
        private const string INVALID_FIELD = "invalid";
        /// <summary>
        /// Specifies the  Disabled field string.
        /// </summary>
        private const string DISABLED_FIELD = "disabled";
        /// <summary>
        /// Specifies the  AutoNegotiation field string.
        /// </summary>
        private const string AUTONEGOTIATION_FIELD = "auto-negotiation";
        /// <summary>
        /// Specifies the  FullDuplex field string.
        /// </summary>
        private const string FULLDUPLEX_FIELD = "full-duplex";
        /// <summary>
        /// Specifies the  Speed field string.
        /// </summary>
        private const string SPEED_FIELD = "speed";
        /// <summary>
        /// Specifies the  MasterPort field string.
        /// </summary>
        private const string MASTERPORT_FIELD = "master-port";
        /// <summary>
        /// Specifies the  Bandwidth field string.
        /// </summary>
        private const string BANDWIDTH_FIELD = "bandwidth";
        /// <summary>
        /// Specifies the  Switch field string.
        /// </summary>
        private const string SWITCH_FIELD = "switch";
        /// <summary>
        /// Specifies the  Running field string.
        /// </summary>
        private const string RUNNING_FIELD = "running";
        /// <summary>
        /// Specifies the  Name field string.
        /// </summary>
        private const string NAME_FIELD = "name";
        /// <summary>
        /// Specifies the  DefaultName field string.
        /// </summary>
        private const string DEFAULTNAME_FIELD = "default-name";
        /// <summary>
        /// Specifies the  Mtu field string.
        /// </summary>
        private const string MTU_FIELD = "mtu";
        /// <summary>
        /// Specifies the  L2Mtu field string.
        /// </summary>
        private const string L2MTU_FIELD = "l2mtu";
        /// <summary>
        /// Specifies the  MacAddress field string.
        /// </summary>
        private const string MACADDRESS_FIELD = "mac-address";
        /// <summary>
        /// Specifies the  OrigMacAddress field string.
        /// </summary>
        private const string ORIGMACADDRESS_FIELD = "orig-mac-address";
        /// <summary>
        /// Specifies the  Arp field string.
        /// </summary>
        private const string ARP_FIELD = "arp";
        /// <summary>
        /// Specifies the  Slave field string.
        /// </summary>
        private const string SLAVE_FIELD = "slave";
        /// <summary>
        /// Specifies the  DhcpOptions field string.
        /// </summary>
        private const string DHCPOPTIONS_FIELD = "dhcp-options";
        #endregion

        protected override string ClassName => className;
        public string Interface { get; private set; }
        public string DefaultRouteDistance { get; private set; }
        public string AddDefaultRoute { get; private set; }
        public bool UsePeerDns { get; private set; }
        public bool UsePeerNtp { get; private set; }
        public string Status { get; private set; }
        /// <summary>
        /// IpAddress and SubnetMask are both filled from the single address key. No key with those
        /// names is ever read.
        /// </summary>
        public string IpAddress { get; private set; }
        public string SubnetMask { get; private set; }
        public string Gateway { get; private set; }
        public string DhcpServer { get; private set; }
        public string PrimaryDns { get; private set; }
        public string SecondaryDns { get; private set; }
        public string ExpiresAfter { get; private set; }
        public bool Invalid { get; private set; }
        public bool Disabled { get; private set; }
        public bool AutoNegotiation { get; private set; }
        public bool FullDuplex { get; private set; }
        public string Speed { get; private set; }
        public string MasterPort { get; private set; }
        public string Bandwidth { get; private set; }
        public string Switch { get; private set; }
        public bool Running { get; private set; }
        public string Name { get; private set; }
        public string DefaultName { get; private set; }
        public string Mtu { get; private set; }
        public string L2Mtu { get; private set; }
        public string MacAddress { get; private set; }
        public string OrigMacAddress { get; private set; }
        public string Arp { get; private set; }
        public string Slave { get; private set; }
        public string DhcpOptions { get; private set; }

        /// <summary>
        /// Generates FieldsTypes for the specific MikroTik response message.
        /// </summary>
        /// <param name="mikroTikResponseMessage">MikroTik response message.</param>
        /// <param name="startIndex">Start index of MikroTik response message.</param>
        /// <param name="stopIndex">Stop index of MikroTik response message.</param>
        public IpDhcpClientPrintFieldsType(List<string> mikroTikResponseMessage, int startIndex, int stopIndex) {
            string methodName = "::" + className;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_FUNCTION, className + methodName);

            for (int i = startIndex; i < stopIndex; i++) {
                string[] splitString = mikroTikResponseMessage[i].Split(new[] { '=' }, 3);
                // Only lines that split into exactly three parts reach the switch. "!done" and
                // "!re" are skipped. Any other line ends parsing and the lines after it are not
                // read.
                if ((splitString.Length != 3) && (splitString.Length >= 1)) {
                    if (splitString[0] == RESPONSE_DONE) {
                        continue;
                    } else if (splitString[0] == RESPONSE_START) {
                        continue;
                    } else {
                        Debugging.TRACE_EVENT(TraceEventType.Error, TRACE_ERROR, className + methodName + ": invalid split");
                        return;
                    }
                }

                switch (splitString[1]) {
                    case INTERFACE_FIELD:
                        Interface = splitString[2];
                        // Only the interface key sets IsValidResponse. A reply without it stays
                        // invalid even when it has an address.
                        IsValidResponse = true;
                        break;
                    case DEFAULTROUTEDISATNCE_FIELD:
                        DefaultRouteDistance = splitString[2];
                        break;
                    case ADDDEFAULTROUTE_FIELD:
                        AddDefaultRoute = splitString[2];
                        break;
                    case USEPEERDNS_FIELD:
                        UsePeerDns = bool.Parse(splitString[2]);
                        break;
                    case USEPEERNTP_FIELD:
                        UsePeerNtp = bool.Parse(splitString[2]);
                        break;
                    case STATUS_FIELD:
                        Status = splitString[2];
                        break;
                    case ADDRESS_FIELD:
                        string[] ipAndSubMaskNumber = splitString[2].Split('/');
                        IpAddress = ipAndSubMaskNumber[0];
                        int maskNumber = Convert.ToInt32(ipAndSubMaskNumber[1]);
                        SubnetMask = CommonUtilities.GetSubMaskFromMaskNumber(maskNumber);
                        break;
                    case GATEWAY_FIELD:
                        Gateway = splitString[2];
                        break;
                    case DHCPSERVER_FIELD:
                        DhcpServer = splitString[2];
                        break;
                    case PRIMARYDNS_FIELD:
                        PrimaryDns = splitString[2];
                        break;
                    case SECONDARYDNS_FIELD:
                        SecondaryDns = splitString[2];
                        break;
                    case EXPIRESAFTER_FIELD:
                        ExpiresAfter = splitString[2];
                        break;
                    case INVALID_FIELD:
                        Invalid = bool.Parse(splitString[2]);
                        break;
                    case DISABLED_FIELD:
                        Disabled = bool.Parse(splitString[2]);
                        break;
                    case AUTONEGOTIATION_FIELD:
                        AutoNegotiation = bool.Parse(splitString[2]);
                        break;
                    case FULLDUPLEX_FIELD:
                        FullDuplex = bool.Parse(splitString[2]);
                        break;
                    case SPEED_FIELD:
                        Speed = splitString[2];
                        break;
                    case MASTERPORT_FIELD:
                        MasterPort = splitString[2];
                        break;
                    case BANDWIDTH_FIELD:
                        Bandwidth = splitString[2];
                        break;
                    case SWITCH_FIELD:
                        Switch = splitString[2];
                        break;
                    case RUNNING_FIELD:
                        Running = bool.Parse(splitString[2]);
                        break;
                    case NAME_FIELD:
                        Name = splitString[2];
                        break;
                    case DEFAULTNAME_FIELD:
                        DefaultName = splitString[2];
                        break;
                    case MTU_FIELD:
                        Mtu = splitString[2];
                        break;
                    case L2MTU_FIELD:
                        L2Mtu = splitString[2];
                        break;
                    case MACADDRESS_FIELD:
                        MacAddress = splitString[2];
                        break;
                    case ORIGMACADDRESS_FIELD:
                        OrigMacAddress = splitString[2];
                        break;
                    case ARP_FIELD:
                        Arp = splitString[2];
                        break;
                    case SLAVE_FIELD:
                        // Here Slave is kept as a string, unlike the bool parse in the other two
                        // types. Any text is accepted without failing.
                        Slave = splitString[2];
                        break;
                    case DHCPOPTIONS_FIELD:
                        DhcpOptions = splitString[2];
                        break;
                    default:
                        // Keys not listed here are passed to the base class's ParseResponse with
                        // their key and value.
                        ParseResponse(splitString[1], splitString[2]);
                        break;
                }
                // Lines are joined with no separator, and only lines that reached the switch are
                // added.
                MikroTikResponseMessage += mikroTikResponseMessage[i];
            }
        }
    }
}

#pragma warning restore 1591
