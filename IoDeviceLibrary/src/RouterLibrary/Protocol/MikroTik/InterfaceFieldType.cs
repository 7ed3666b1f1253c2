/*
 * Reads one interface record from a range of reply lines and keeps its name, type, MTU and L2MTU.
 * It does not derive from ResponseFieldsType: it keeps its own IsValidResponse flag, ignores names
 * it does not list (such as .id) instead of passing them on, and does not keep the raw lines. Both
 * constructors first call initializeProperties. A record that lacks a field, or whose loop stops
 * early, therefore holds empty strings and the default sizes for the fields not yet read, not
 * null.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using CommonLibrary;

namespace RouterLibrary.Protocol.MikroTik
{
    internal class InterfaceFieldType
    {
        private const string className = "FilePrintFieldsType";

        private const string NAME_FIELD = "name";
        private const string TYPE_FIELD = "type";
        private const string MTU_FIELD = "mtu";
        private const string L2MTU_FIELD = "L2MTU";

        private const int DEFAULT_MTU = 1500;
        private const int DEFAULT_L2MTU = 1522;

        public string Name { get; private set; }
        public string Type { get; private set; }
        public int Mtu { get; private set; }
        public int L2mtu { get; private set; }

        public bool IsValidResponse { get; protected set; }

        public InterfaceFieldType()
        {
            string MethodName = "::" + "FilePrintFieldsType";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (short)TraceEventType.Verbose, className + MethodName);

            initializeProperties();
        }

        /// <summary>
        /// Scans lines from startIndex up to but not including stopIndex, so equal indexes leave
        /// every property at its initial value. A field line has to split on '=' into exactly three
        /// parts: "=mtu=1500" gives "", "mtu" and "1500".
        /// </summary>
        public InterfaceFieldType(List<string> mikroTikResponseMessage, int startIndex, int stopIndex)
        {
            string MethodName = "::" + "FilePrintFieldsType";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (short)TraceEventType.Verbose, className + MethodName);

            initializeProperties();

            for (int index = startIndex; index < stopIndex; index++)
            {
                // one line from the response looks like this:
                // .id=*1;name=ether1;mtu=1500

                string[] splitItem = mikroTikResponseMessage[index].Split('=');

                // With no count limit on Split, a value that holds '=' gives more than three parts
                // and is handled like any other odd line. A bare "!re" or "!done", or one followed
                // by a single '=' and text, is skipped. Any other line, an empty one included,
                // ends the constructor with the fields read so far.
                if (splitItem.Length != 3)
                {
                    if ((splitItem.Length >= 1) && ((splitItem[0] == "!done") || (splitItem[0] == "!re")))
                    {
                        // this is an ok response (!done=..." or maybe "!re=..."), but there's no error message at the end
                        continue;
                    }
                    Debugging.TRACE_EVENT(TraceEventType.Error, (short)TraceEventType.Error, className + MethodName + ": invalid split");
                    return; // something went wrong with the split and we can't get the value, so pass back default
                }

                // Names are compared case-sensitively, and a name that matches no case leaves
                // every property unchanged.
                switch (splitItem[1])
                {
                    case NAME_FIELD:
                        Name = splitItem[2];
                        IsValidResponse = true; // at minimum a known field was included
                        break;

                    case TYPE_FIELD:
                        Type = splitItem[2];
                        break;

                    case MTU_FIELD:
                        int mtu = DEFAULT_MTU;
                        int.TryParse(splitItem[2], out mtu);
                        Mtu = mtu;
                        break;

                    case L2MTU_FIELD:
                        int l2mtu = DEFAULT_L2MTU;
                        int.TryParse(splitItem[2], out l2mtu);
                        L2mtu = l2mtu;
                        break;
                }
            }
        }

        public override string ToString()
        {
            string MethodName = "::" + "ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (short)TraceEventType.Verbose, className + MethodName);

            return "name=" + Name + "l2mtu=" + L2mtu.ToString() + "mtu=" + Mtu.ToString();
        }

        /// <summary>
        /// Shared by both constructors, so the parameterless one starts in the same state as a
        /// reply that carried no known field.
        /// </summary>
        private void initializeProperties()
        {
            string MethodName = "::" + "initializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (short)TraceEventType.Verbose, className + MethodName);

            Name = string.Empty;
            Type = string.Empty;
            Mtu = DEFAULT_MTU;
            L2mtu = DEFAULT_L2MTU;
            IsValidResponse = false;
        }
    }
}
