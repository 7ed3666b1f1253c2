/*
 * Parses the apb board's version reply. It first lets VersionResponse parse the common fields,
 * then reads an optional "filter" object and appends one (name, integer) pair per property to
 * FilterList. For example, {"filter":{"low":3}} adds ("low", 3). If there is no filter object, the
 * list stays empty.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using CommonLibrary;
using IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon;
using Newtonsoft.Json.Linq;


namespace IoDeviceLibrary.Protocol.Teensy.Responses.Apb
{
    class ApbVersionResponse : VersionResponse
    {
        private const string className = "ApbVersionResponse";

        public List<Tuple<string, int>> FilterList { get; set; } = new List<Tuple<string, int>>();

        public ApbVersionResponse(string message) : base(message)
        {
        }

        protected override void ParseJsonResponsePayload(string responsePayload)
        {
            string currentMethod = "::ParseResponsePayload";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (uint)Events.ID.TEENSY_PROTOCOL_COMMAND,
                className + currentMethod);

            // The base parse runs first, so the shared version fields are filled before the filter
            // entries are added.
            base.ParseJsonResponsePayload(responsePayload);

            dynamic json = JObject.Parse(responsePayload);

            // An absent "filter" key leaves FilterList unchanged, not null.
            if (json.filter != null)
            {
                foreach (var item in json.filter)
                {
                    // Entries are appended and the list is never cleared, so parsing twice would
                    // duplicate them. Each property value is converted to int here.
                    FilterList.Add(new Tuple<string, int>(item.Name, (int)item.Value));
                }
            }
        }
    }
}
