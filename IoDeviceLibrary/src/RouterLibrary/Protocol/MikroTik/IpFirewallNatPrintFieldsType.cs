using System;
using System.Collections.Generic;
using System.Diagnostics;

using CommonLibrary;

namespace RouterLibrary.Protocol.MikroTik
{
    /// <summary>
    /// Builds one address-translation rule from the reply lines in [startIndex, stopIndex), reading
    /// each as "=name=value". Properties whose field never arrives keep their type defaults.
    /// </summary>
    internal class IpFirewallNatPrintFieldsType : ResponseFieldsType
    {
        private const string className = "IpFirewallNatPrintFieldsType";

        private const string CHAIN_FIELD = "chain";
        private const string ACTION_FIELD = "action";
        private const string TOADDRESSES_FIELD = "to-addresses";
        private const string TOPORTS_FIELD = "to-ports";
        private const string PROTOCOL_FIELD = "protocol";
        private const string ININTERFACE_FIELD = "in-interface";
        private const string OUTINTERFACE_FIELD = "out-interface";
        private const string BYTES_FIELD = "bytes";
        private const string PACKETS_FIELD = "packets";
        private const string DSTPORT_FIELD = "dst-port";
        private const string INVALID_FIELD = "invalid";
        private const string DYNAMIC_FIELD = "dynamic";
        private const string DISABLED_FIELD = "disabled";
        private const string IPV4_FIELD = "ipv4";
        private const string V6STATUS_FIELD = "v6-status";

        protected override string ClassName
        {
            get { return className; }
        }

        public string Chain { get; private set; }
        public string Action { get; private set; }
        public string ToAddresses { get; private set; }
        public int ToPorts { get; private set; }
        public string Protocol { get; private set; }
        public string InInterface { get; private set; }
        public string OutInterface { get; private set; }
        public int Bytes { get; private set; }
        public int Packets { get; private set; }
        public int DstPort { get; private set; }
        public bool Invalid { get; private set; }
        public bool Dynamic { get; private set; }
        public bool Disabled { get; private set; }
        public bool Ipv4 { get; private set; }
        public string V6Status { get; private set; }
        
        public IpFirewallNatPrintFieldsType(List<string> mikroTikResponseMessage, int startIndex, int stopIndex)
        {
            string MethodName = "::" + "IpFirewallNatPrintFieldsType";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (short)TraceEventType.Verbose, className + MethodName);
            // startIndex is inclusive and stopIndex exclusive, so an empty range leaves
            // IsValidResponse false and every property at its default.
            for (int index = startIndex; index < stopIndex; index++)
            {
                // one line from the response looks like this:
                // chain=srcnat action=masquerade

                string[] splitItem = mikroTikResponseMessage[index].Split(new char[] { '=' }, 3);

                // A line such as "=chain=srcnat" splits into "", "chain" and "srcnat", which is
                // why exactly three parts are required. A value that itself holds '=' stays whole in
                // the third part.
                if (splitItem.Length != 3)
                {
                    // Reply markers like "!re" or "!done" split into a single part and are
                    // skipped, so several rule lines can share one range.
                    if ((splitItem.Length >= 1) && ((splitItem[0] == RESPONSE_START) || (splitItem[0] == RESPONSE_DONE)))
                    {
                        // this is an ok response (!done=..." or maybe "!re=..."), but there's no error message at the end
                        continue;
                    }
                    Debugging.TRACE_EVENT(TraceEventType.Error, (short)TraceEventType.Error, className + MethodName+": invalid split");
                    // Parsing stops here, so fields later in the range stay unset while those
                    // already read are kept.
                    return; // something went wrong with the split and we can't get the value, so pass back default
                }

                switch (splitItem[1])
                {
                    case CHAIN_FIELD:
                        Chain = splitItem[2];
                        // Only the chain field marks the record valid, so a reply without it reads
                        // as invalid even when other fields were parsed.
                        IsValidResponse = true; // at minimum a known field was included
                    	break;

                    case ACTION_FIELD:
                        Action = splitItem[2];
                    	break;

                    case TOADDRESSES_FIELD:
                        ToAddresses = splitItem[2];
                    	break;

                    case TOPORTS_FIELD:
                        int toPort;
                        // TryParse leaves 0 on text that is not a number, such as a port range
                        // "8080-8090", instead of throwing.
                        Int32.TryParse(splitItem[2], out toPort);
                        ToPorts = toPort;
                    	break;

                    case PROTOCOL_FIELD:
                        Protocol = splitItem[2];
                    	break;

                    case ININTERFACE_FIELD:
                        InInterface = splitItem[2];
                    	break;

                    case OUTINTERFACE_FIELD:
                        OutInterface = splitItem[2];
                    	break;

                    case BYTES_FIELD:
                        // long.Parse throws on empty or non-numeric text, and the exception leaves
                        // this constructor; counters above Int32.MaxValue are held at Int32.MaxValue.
                        Bytes = (int)Math.Min(long.Parse(splitItem[2]), int.MaxValue);
                    	break;

                    case PACKETS_FIELD:
                        Packets = (int)Math.Min(long.Parse(splitItem[2]), int.MaxValue);
                    	break;

                    case DSTPORT_FIELD:
                        int dstPort;
                        Int32.TryParse(splitItem[2], out dstPort);
                        DstPort = dstPort;
                    	break;

                    case INVALID_FIELD:
                        // bool.Parse accepts only "true" or "false", ignoring case, and throws on
                        // anything else.
                        Invalid = bool.Parse(splitItem[2]);
                    	break;

                    case DYNAMIC_FIELD:
                        Dynamic = bool.Parse(splitItem[2]);
                    	break;

                    case DISABLED_FIELD:
                        Disabled = bool.Parse(splitItem[2]);
                    	break;

                    case IPV4_FIELD:
                        Ipv4 = bool.Parse(splitItem[2]);
                    	break;


                    case V6STATUS_FIELD:
                        V6Status = splitItem[2];
                    	break;

                    default:
                        // this could be one of the items that are in all responses like .id, comment, or message
                        ParseResponse(splitItem[1], splitItem[2]);
                    	break;
                }
                // The raw lines are joined with no separator, so ToString gives back the reply
                // text run together.
                MikroTikResponseMessage += mikroTikResponseMessage[index];
            }
        }
    }
}
