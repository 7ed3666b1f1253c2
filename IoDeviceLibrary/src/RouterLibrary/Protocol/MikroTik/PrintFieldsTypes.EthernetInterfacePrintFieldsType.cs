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
    internal class EthernetInterfacePrintFieldsType : ResponseFieldsType {

        /// <summary>
        /// Returned through ClassName and joined into every trace message, so it has to match the
        /// class name for the log lines to be searched by type.
        /// </summary>
        private const string className = "EthernetInterfacePrintFieldsType";
        #region littles
        /// <summary>
        /// Specifies the  Name field string.
        /// </summary>
        private const string NAME_FIELD = "name";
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
        /// Specifies the  Arp field string.
        /// </summary>
        private const string ARP_FIELD = "arp";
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
        /// Specifies the  Running field string.
        /// </summary>
        private const string RUNNING_FIELD = "running";
        /// <summary>
        /// Specifies the  Slave field string.
        /// </summary>
        private const string SLAVE_FIELD = "slave";
        /// <summary>
        /// Specifies the  Disabled field string.
        /// </summary>
        private const string DISABLED_FIELD = "disabled";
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
        /// Specifies the  DefaultName field string.
        /// </summary>
        private const string DEFAULTNAME_FIELD = "default-name";
        /// <summary>
        /// Specifies the  OrigMacAddress field string.
        /// </summary>
        private const string ORIGMACADDRESS_FIELD = "orig-mac-address";
        #endregion

        /// <summary>
        /// The base class uses this for its tracing, so each derived type returns its own constant.
        /// </summary>
        protected override string ClassName => className;
        public string Name { get; private set; }
        public int Mtu { get; private set; }
        public int L2Mtu { get; private set; }
        public string MacAddress { get; private set; }
        public string Arp { get; private set; }
        /// <summary>
        /// Parsed with bool.Parse, so the router has to send "true" or "false" in any letter case.
        /// Any other text throws FormatException out of the constructor.
        /// </summary>
        public bool AutoNegotiation { get; private set; }
        public bool FullDuplex { get; private set; }
        public string Speed { get; private set; }
        public bool Running { get; private set; }
        public bool Slave { get; private set; }
        public bool Disabled { get; private set; }
        public string MasterPort { get; private set; }
        public string Bandwidth { get; private set; }
        public string Switch { get; private set; }
        public string DefaultName { get; private set; }
        public string OrigMacAddress { get; private set; }

        /// <summary>
        /// Generates FieldsTypes for the specific MikroTik response message.
        /// </summary>
        /// <param name="mikroTikResponseMessage">MikroTik response message.</param>
        /// <param name="startIndex">Start index of MikroTik response message.</param>
        /// <param name="stopIndex">Stop index of MikroTik response message.</param>
        public EthernetInterfacePrintFieldsType(List<string> mikroTikResponseMessage, int startIndex, int stopIndex) {
            string methodName = "::" + className;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_FUNCTION, className + methodName);

            // The lines are read in order and a later duplicate key overwrites the earlier value.
            // No try/catch surrounds the loop, so a parse failure ends construction with an
            // exception.
            for (int i = startIndex; i < stopIndex; i++) {
                string[] splitString = mikroTikResponseMessage[i].Split(new[] { '=' }, 3);
                // String.Split always returns at least one part, so in practice this catches every
                // line that does not split into exactly three parts. "!done" and "!re" split into
                // one part. A value that itself contains '=' stays whole in the third part.
                if ((splitString.Length != 3) && (splitString.Length >= 1)) {
                    if (splitString[0] == RESPONSE_DONE) {
                        continue;
                    } else if (splitString[0] == RESPONSE_START) {
                        continue;
                    } else {
                        Debugging.TRACE_EVENT(TraceEventType.Error, TRACE_ERROR, className + methodName + ": invalid split");
                        // Returning here drops every line after the bad one. The fields already
                        // set keep their values, and IsValidResponse stays false unless
                        // mac-address came first.
                        return;
                    }
                }

                switch (splitString[1]) {
                    case NAME_FIELD:
                        Name = splitString[2];
                        break;
                    case MTU_FIELD:
                        Mtu = int.Parse(splitString[2]);
                        break;
                    case L2MTU_FIELD:
                        L2Mtu = int.Parse(splitString[2]);
                        break;
                    case MACADDRESS_FIELD:
                        MacAddress = splitString[2];
                        // Only the mac-address key marks this record as valid. A reply without it
                        // leaves IsValidResponse false even when other fields were parsed.
                        IsValidResponse = true;
                        break;
                    case ARP_FIELD:
                        Arp = splitString[2];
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
                    case RUNNING_FIELD:
                        Running = bool.Parse(splitString[2]);
                        break;
                    case SLAVE_FIELD:
                        Slave = bool.Parse(splitString[2]);
                        break;
                    case DISABLED_FIELD:
                        Disabled = bool.Parse(splitString[2]);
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
                    case DEFAULTNAME_FIELD:
                        DefaultName = splitString[2];
                        break;
                    case ORIGMACADDRESS_FIELD:
                        OrigMacAddress = splitString[2];
                        break;
                    case ID_FIELD:
                        Id = splitString[2];
                        break;
                    case COMMENT_FIELD:
                        Comment = splitString[2];
                        break;
                    // Keys this type does not know are ignored here but still added to
                    // MikroTikResponseMessage below.
                    default:
                        break;
                }
                // Lines are joined with no separator. Only lines that reached the switch are
                // added, so "!done" and "!re" never appear.
                this.MikroTikResponseMessage += mikroTikResponseMessage[i];
            }
        }
    }
}

#pragma warning restore 1591
