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
    internal class InterfacePrintFieldsType : ResponseFieldsType {
        /// <summary>
        /// Returned through ClassName and joined into every trace message for this type.
        /// </summary>
        private const string className = "InterfacePrintFieldsType";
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
        /// Specifies the  ActualMtu field string.
        /// </summary>
        private const string ACTUAL_MTU_FIELD = "actual-mtu";
        /// <summary>
        /// Specifies the  L2Mtu field string.
        /// </summary>
        private const string L2MTU_FIELD = "l2mtu";
        /// <summary>
        /// Specifies the  MaxL2Mtu field string.
        /// </summary>
        private const string MAX_L2MTU_FIELD = "max-l2mtu";
        /// <summary>
        /// Specifies the  MacAddress field string.
        /// </summary>
        private const string MACADDRESS_FIELD = "mac-address";
        /// <summary>
        /// Specifies the  Type field string.
        /// </summary>
        private const string TYPE_FIELD = "type";
        /// <summary>
        /// Specifies the  LastLinkUpTime field string.
        /// </summary>
        private const string LAST_LINK_UP_TIME = "last-link-up-time";
        /// <summary>
        /// Specifies the  LastLinkDownTime field string.
        /// </summary>
        private const string LAST_LINK_DOWN_TIME = "last-link-down-time";
        /// <summary>
        /// Specifies the  LinkDowns field string.
        /// </summary>
        private const string LINK_DOWNS = "link-downs";
        /// <summary>
        /// Specifies the  RxByte field string.
        /// </summary>
        private const string RX_BYTE = "rx-byte";
        /// <summary>
        /// Specifies the  TxByte field string.
        /// </summary>
        private const string TX_BYTE = "tx-byte";
        /// <summary>
        /// Specifies the  RxPacket field string.
        /// </summary>
        private const string RX_PACKET = "rx-packet";
        /// <summary>
        /// Specifies the  TxPacket field string.
        /// </summary>
        private const string TX_PACKET = "tx-packet";
        /// <summary>
        /// Specifies the  RxDrop field string.
        /// </summary>
        private const string RX_DROP = "rx-drop";
        /// <summary>
        /// Specifies the  TxDrop field string.
        /// </summary>
        private const string TX_DROP = "tx-drop";
        /// <summary>
        /// Specifies the  TxQueueDrop field string.
        /// </summary>
        private const string TX_QUEUE_DROP = "tx-queue-drop";
        /// <summary>
        /// Specifies the  RxError field string.
        /// </summary>
        private const string RX_ERROR = "rx-error";
        /// <summary>
        /// Specifies the  TxError field string.
        /// </summary>
        private const string TX_ERROR = "tx-error";
        /// <summary>
        /// Specifies the  FpRxByte field string.
        /// </summary>
        private const string FP_RX_BYTE = "fp-rx-byte";
        /// <summary>
        /// Specifies the  FpTxByte field string.
        /// </summary>
        private const string FP_TX_BYTE = "fp-tx-byte";
        /// <summary>
        /// Specifies the  FpRxPacket field string.
        /// </summary>
        private const string FP_RX_PACKET = "fp-rx-packet";
        /// <summary>
        /// Specifies the  FpTxPacket field string.
        /// </summary>
        private const string FP_TX_PACKET = "fp-tx-packet";
        /// <summary>
        /// Specifies the  FastPath field string.
        /// </summary>
        private const string FAST_PATH = "fast-path";
        /// <summary>
        /// Specifies the  Slave field string.
        /// </summary>
        private const string SLAVE = "slave";
        /// <summary>
        /// Specifies the  Running field string.
        /// </summary>
        private const string RUNNING_FIELD = "running";
        /// <summary>
        /// Specifies the  Disabled field string.
        /// </summary>
        private const string DISABLED_FIELD = "disabled";
        /// <summary>
        /// Specifies the  DefaultName field string.
        /// </summary>
        private const string DEFAULTNAME_FIELD = "default-name";

        #endregion

        protected override string ClassName => className;

        public string Name { get; private set; }
        /// <summary>
        /// The MTU values are kept as raw strings and never parsed, so a non-numeric value such as
        /// "auto" cannot make the constructor fail.
        /// </summary>
        public string Mtu { get; private set; }
        public string ActualMtu { get; private set; }
        public string L2Mtu { get; private set; }
        public string MaxL2Mtu { get; private set; }
        public string MacAddress { get; private set; }
        public string Type { get; private set; }
        public string LastLinkUpTime { get; private set; }
        public string LastLinkDownTime { get; private set; }
        public int LinkDowns { get; private set; }
        /// <summary>
        /// The byte and packet counters use double.Parse, which follows the current culture's
        /// number format. The drop and error counters use int.Parse and throw OverflowException
        /// above int.MaxValue (2147483647). The fp-* counters use long.Parse.
        /// </summary>
        public double RxByte { get; private set; }
        public double TxByte { get; private set; }
        public double RxPacket { get; private set; }
        public double TxPacket { get; private set; }
        public int RxDrop { get; private set; }
        public int TxDrop { get; private set; }
        public int TxQueueDrop { get; private set; }
        public int RxError { get; private set; }
        public int TxError { get; private set; }
        public long FpRxByte { get; private set; }
        public long FpTxByte { get; private set; }
        public long FpRxPacket { get; private set; }
        public long FpTxPacket { get; private set; }
        public bool FastPath { get; private set; }
        public bool Slave { get; private set; }
        public bool Disabled { get; private set; }
        public bool Running { get; private set; }
        public string DefaultName { get; private set; }
        public string OrigMacAddress { get; private set; }

        /// <summary>
        /// Generates FieldsTypes for the specific MikroTik response message.
        /// </summary>
        /// <param name="mikroTikResponseMessage">MikroTik response message.</param>
        /// <param name="startIndex">Start index of MikroTik response message.</param>
        /// <param name="stopIndex">Stop index of MikroTik response message.</param>
        public InterfacePrintFieldsType(List<string> mikroTikResponseMessage, int startIndex, int stopIndex) {
            string methodName = "::" + className;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_FUNCTION, className + methodName);

            for (int i = startIndex; i < stopIndex; i++) {
                // The try is inside the loop. When a value fails to parse, the error is traced and
                // the loop moves on to the next line. That failing line is not added to
                // MikroTikResponseMessage, and its property keeps its earlier value.
                try {

                    string[] splitString = mikroTikResponseMessage[i].Split(new[] { '=' }, 3);
                    // Only lines that split into exactly three parts reach the switch. "!done" and
                    // "!re" are skipped. A value may contain '='. Any other line ends parsing.
                    if ((splitString.Length != 3) && (splitString.Length >= 1)) {
                        if (splitString[0] == RESPONSE_DONE) {
                            continue;
                        } else if (splitString[0] == RESPONSE_START) {
                            continue;
                        } else {
                            Debugging.TRACE_EVENT(TraceEventType.Error, TRACE_ERROR, className + methodName + ": invalid split");
                            // Because this return is inside the try, it leaves the whole
                            // constructor, not just this line. The lines that follow are never
                            // read.
                            return;
                        }
                    }

                    switch (splitString[1]) {
                        case NAME_FIELD:
                            Name = splitString[2];
                            break;
                        case MTU_FIELD:
                            Mtu = (splitString[2]);
                            break;
                        case ACTUAL_MTU_FIELD:
                            ActualMtu = splitString[2];
                            break;
                        case L2MTU_FIELD:
                            L2Mtu = splitString[2];
                            break;
                        case MAX_L2MTU_FIELD:
                            MaxL2Mtu = splitString[2];
                            break;
                        case MACADDRESS_FIELD:
                            MacAddress = splitString[2];
                            break;
                        case TYPE_FIELD:
                            Type = splitString[2];
                            // Only the type key sets IsValidResponse. A reply without type stays
                            // invalid even when it has counters.
                            IsValidResponse = true;
                            break;
                        case LAST_LINK_UP_TIME:
                            LastLinkUpTime = splitString[2];
                            break;
                        case LAST_LINK_DOWN_TIME:
                            LastLinkDownTime = splitString[2];
                            break;
                        case LINK_DOWNS:
                            LinkDowns = int.Parse(splitString[2]);
                            break;
                        case RX_BYTE:
                            // For example "=rx-byte=123456789" gives RxByte = 123456789.0. Very
                            // large counters lose precision once they pass 2^53.
                            RxByte = double.Parse(splitString[2]);
                            break;
                        case TX_BYTE:
                            TxByte = double.Parse(splitString[2]);
                            break;
                        case RX_PACKET:
                            RxPacket = double.Parse(splitString[2]);
                            break;
                        case TX_PACKET:
                            TxPacket = double.Parse(splitString[2]);
                            break;
                        case RX_DROP:
                            RxDrop = int.Parse(splitString[2]);
                            break;
                        case TX_DROP:
                            TxDrop = int.Parse(splitString[2]);
                            break;
                        case TX_QUEUE_DROP:
                            TxQueueDrop = int.Parse(splitString[2]);
                            break;
                        case RX_ERROR:
                            RxError = int.Parse(splitString[2]);
                            break;
                        case TX_ERROR:
                            TxError = int.Parse(splitString[2]);
                            break;
                        case FP_RX_BYTE:
                            FpRxByte = long.Parse(splitString[2]);
                            break;
                        case FP_TX_BYTE:
                            FpTxByte = long.Parse(splitString[2]);
                            break;
                        case FP_RX_PACKET:
                            FpRxPacket = long.Parse(splitString[2]);
                            break;
                        case FP_TX_PACKET:
                            FpTxPacket = long.Parse(splitString[2]);
                            break;
                        case FAST_PATH:
                            FastPath = bool.Parse(splitString[2]);
                            break;
                        case SLAVE:
                            Slave = bool.Parse(splitString[2]);
                            break;
                        case RUNNING_FIELD:
                            Running = bool.Parse(splitString[2]);
                            break;
                        case DISABLED_FIELD:
                            Disabled = bool.Parse(splitString[2]);
                            break;
                        case DEFAULTNAME_FIELD:
                            DefaultName = splitString[2];
                            break;
                        case ID_FIELD:
                            Id = splitString[2];
                            break;
                        case COMMENT_FIELD:
                            Comment = splitString[2];
                            break;
                        default:
                            // Keys not listed here are passed to the base class's ParseResponse
                            // with their key and value.
                            ParseResponse(splitString[1], splitString[2]);
                            break;
                    }

                    MikroTikResponseMessage += mikroTikResponseMessage[i];

                }
                catch (Exception ex) {
                    // Only the exception message is logged, not the line that caused it.
                    Debugging.TRACE_EVENT(TraceEventType.Error, TRACE_ERROR, className + methodName + ": " + ex.Message);
                }

            }
        }
    }
}

#pragma warning restore 1591
