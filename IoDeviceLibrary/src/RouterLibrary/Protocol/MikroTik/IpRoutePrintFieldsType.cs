/*
 * Reads one route record from a slice of MikroTik reply lines into string and bool properties.
 * Names it does not handle go to ResponseFieldsType.ParseResponse, so .id and comment are stored
 * in the base class. The base constructor runs first, so MikroTikResponseMessage starts empty and
 * IsValidResponse false. The loop then fills properties in whatever order the lines arrive and
 * appends each accepted line. Besides route fields, the switch also accepts names such as uptime,
 * version, cpu and free-hdd-space and stores them as text. Properties whose names never appear
 * stay null or false.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using CommonLibrary;

namespace RouterLibrary.Protocol.MikroTik
{
    /// <summary>
    /// All property setters here are private, so the values come only from the constructor's loop
    /// and stay as read.
    /// </summary>
    internal class IpRoutePrintFieldsType : ResponseFieldsType
    {
        private const string className = "IpRoutePrintFieldsType";

        /// <summary>
        /// These strings must equal the reply names exactly, since the switch compares them
        /// case-sensitively with the text between the first and second '='.
        /// </summary>
        private const string DSTADDRESS_FIELD = "dst-address";
        private const string GATEWAY_FIELD = "gateway";
        private const string INTERFACE_FIELD = "interface";
        private const string GATEWAYSTATE_FIELD = "gateway-state";
        private const string DISTANCE_FIELD = "distance";
        private const string SCOPE_FIELD = "scope";
        private const string TARGETSCOPE_FIELD = "target-scope";
        private const string ACTIVE_FIELD = "active";
        private const string STATIC_FIELD = "static";
        private const string DISABLED_FIELD = "disabled";
        private const string PREFSRC_FIELD = "pref-src";
        private const string DYNAMIC_FIELD = "dynamic";
        private const string CONNECT_FIELD = "connect";
        private const string GATEWAYSTATUS_FIELD = "gateway-status";
        private const string UPTIME_FIELD = "uptime";
        private const string VERSION_FIELD = "version";
        private const string BUILDTIME_FIELD = "build-time";
        private const string FREEMEMORY_FIELD = "free-memory";
        private const string TOTALMEMORY_FIELD = "total-memory";
        private const string CPU_FIELD = "cpu";
        private const string CPUCOUNT_FIELD = "cpu-count";
        private const string CPUFREQUENCY_FIELD = "cpu-frequency";
        private const string CPULOAD_FIELD = "cpu-load";
        private const string FREEHDDSPACE_FIELD = "free-hdd-space";
        private const string TOTALHDDSPACE_FIELD = "total-hdd-space";
        private const string WRITESECTSINCEREBOOT_FIELD = "write-sect-since-reboot";
        private const string WRITESECTTOTAL_FIELD = "write-sect-total";
        private const string BADBLOCKS_FIELD = "bad-blocks";
        private const string ARCHITECTURENAME_FIELD = "architecture-name";
        private const string BOARDNAME_FIELD = "board-name";
        private const string PLATFORM_FIELD = "platform";
        private const string VRFINTERFACE_FIELD = "vrf-interface";

        protected override string ClassName
        {
            get { return className; }
        }

        /// <summary>
        /// String properties keep the reply text as is, so distance=1 and scope=30 are stored as
        /// "1" and "30" and must be parsed by whoever needs numbers.
        /// </summary>
        public string DstAddress { get; private set; }
        public string Gateway { get; private set; }
        public string Interface { get; private set; }
        public string GatewayState { get; private set; }
        public string GatewayStatus { get; private set; }
        public string Distance { get; private set; }
        public string Scope { get; private set; }
        public string TargetScope { get; private set; }
        /// <summary>
        /// Bool properties are filled with bool.Parse, which accepts only "true" or "false" in any
        /// letter case. Any other text throws, and the exception leaves the constructor, so no
        /// object is returned.
        /// </summary>
        public bool Active { get; private set; }
        public bool Static { get; private set; }
        public bool Disabled { get; private set; }
        public string PrefSrc { get; private set; }
        public bool Dynamic { get; private set; }
        public bool Connect { get; private set; }
        public string Uptime { get; private set; }
        public string Version { get; private set; }
        public string BuildTime { get; private set; }
        public string FreeMemory { get; private set; }
        public string TotalMemory { get; private set; }
        public string Cpu { get; private set; }
        public string CpuCount { get; private set; }
        public string CpuFrequency { get; private set; }
        public string CpuLoad { get; private set; }
        public string FreeHddSpace { get; private set; }
        public string TotalHddSpace { get; private set; }
        public string WriteSectSinceReboot { get; private set; }
        public string WriteSectTotal { get; private set; }
        public string BadBlocks { get; private set; }
        public string ArchitectureName { get; private set; }
        public string BoardName { get; private set; }
        public string Platform { get; private set; }
        public string VrfInterface { get; private set; }

        /// <summary>
        /// Reads list entries startIndex through stopIndex - 1. An index outside the list makes the
        /// list indexer throw ArgumentOutOfRangeException.
        /// </summary>
        public IpRoutePrintFieldsType(List<string> mikroTikResponseMessage, int startIndex, int stopIndex)
        {
            string MethodName = "::" + "IpRoutePrintFieldsType";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (short)TraceEventType.Verbose, className + MethodName);
            for (int index = startIndex; index < stopIndex; index++)
            {
                // one line from the response looks like this:
                // dst-address=0.0.0.0/0 gateway=192.168.88.1 gateway-status=192.168.88.1 reachable distance=1 scope=30 target-scope=10 vrf-interface=ether1

                string[] splitItem = mikroTikResponseMessage[index].Split(new char[] { '=' }, 3);

                // Each field line has to split into exactly three parts, an empty part, the name
                // and the value. A value that contains '=' stays whole in the third part.
                if (splitItem.Length != 3)
                {
                    if ((splitItem.Length >= 1) && ((splitItem[0] == RESPONSE_START) || (splitItem[0] == RESPONSE_DONE)))
                    {
                        // this is an ok response (!done=..." or maybe "!re=..."), but there's no error message at the end
                        continue;
                    }
                    Debugging.TRACE_EVENT(TraceEventType.Error, (short)TraceEventType.Error, className + MethodName+": invalid split");
                    return; // something went wrong with the split and we can't get the value, so pass back default
                }

                switch (splitItem[1])
                {
                    // IsValidResponse becomes true only when dst-address is present. A record that
                    // carries only other fields, such as uptime or cpu, stays marked invalid even
                    // though those properties are filled.
                    case DSTADDRESS_FIELD:
                        DstAddress = splitItem[2];
                        IsValidResponse = true; // at minimum a known field was included
                    	break;

                    case GATEWAY_FIELD:
                        Gateway = splitItem[2];
                    	break;

                    case INTERFACE_FIELD:
                        Interface = splitItem[2];
                    	break;

                    case GATEWAYSTATE_FIELD:
                        GatewayState = splitItem[2];
                    	break;

                    case GATEWAYSTATUS_FIELD:
                        GatewayStatus = splitItem[2];
                    	break;

                    case DISTANCE_FIELD:
                        Distance = splitItem[2];
                    	break;

                    case SCOPE_FIELD:
                        Scope = splitItem[2];
                    	break;

                    case TARGETSCOPE_FIELD:
                        TargetScope = splitItem[2];
                    	break;

                    case ACTIVE_FIELD:
                        Active = bool.Parse(splitItem[2]);
                    	break;

                    case STATIC_FIELD:
                        Static = bool.Parse(splitItem[2]);
                    	break;

                    case DISABLED_FIELD:
                        Disabled = bool.Parse(splitItem[2]);
                    	break;

                    case PREFSRC_FIELD:
                        PrefSrc = splitItem[2];
                    	break;

                    case DYNAMIC_FIELD:
                        Dynamic = bool.Parse(splitItem[2]);
                    	break;

                    case CONNECT_FIELD:
                        Connect = bool.Parse(splitItem[2]);
                    	break;

                    case UPTIME_FIELD:
                        Uptime = splitItem[2];
                    	break;

                    case VERSION_FIELD:
                        Version = splitItem[2];
                    	break;

                    case BUILDTIME_FIELD:
                        BuildTime = splitItem[2];
                    	break;

                    case FREEMEMORY_FIELD:
                        FreeMemory = splitItem[2];
                    	break;

                    case TOTALMEMORY_FIELD:
                        TotalMemory = splitItem[2];
                    	break;

                    case CPU_FIELD:
                        Cpu = splitItem[2];
                    	break;

                    case CPUCOUNT_FIELD:
                        CpuCount = splitItem[2];
                    	break;

                    case CPUFREQUENCY_FIELD:
                        CpuFrequency = splitItem[2];
                    	break;

                    case CPULOAD_FIELD:
                        CpuLoad = splitItem[2];
                    	break;

                    case FREEHDDSPACE_FIELD:
                        FreeHddSpace = splitItem[2];
                    	break;

                    case TOTALHDDSPACE_FIELD:
                        TotalHddSpace = splitItem[2];
                    	break;

                    case WRITESECTSINCEREBOOT_FIELD:
                        WriteSectSinceReboot = splitItem[2];
                    	break;

                    case WRITESECTTOTAL_FIELD:
                        WriteSectTotal = splitItem[2];
                    	break;

                    case BADBLOCKS_FIELD:
                        BadBlocks = splitItem[2];
                    	break;

                    case ARCHITECTURENAME_FIELD:
                        ArchitectureName = splitItem[2];
                    	break;

                    case BOARDNAME_FIELD:
                        BoardName = splitItem[2];
                    	break;

                    case PLATFORM_FIELD:
                        Platform = splitItem[2];
                    	break;

                    case VRFINTERFACE_FIELD:
                        VrfInterface = splitItem[2];
                    	break;

                    // ParseResponse stores only .id and comment. Any other unmatched name is
                    // dropped without error, but its line is still appended below.
                    default:
                        // this could be one of the items that are in all responses like .id, comment, or message
                        ParseResponse(splitItem[1], splitItem[2]);
                    	break;
                }
                MikroTikResponseMessage += mikroTikResponseMessage[index];
            }
        }
    }
}
