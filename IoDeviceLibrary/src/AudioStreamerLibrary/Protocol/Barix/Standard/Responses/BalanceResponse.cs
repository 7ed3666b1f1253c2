/*
 * Turns a device reply whose Message is an XML document into an integer Balance. BalanceType pulls
 * out the element text, and every failure along the way (loading, lookup or integer parsing)
 * leaves Balance at 0. A stored 0 therefore cannot be told apart from a real zero reading.
 */
using System;
using System.Xml.Linq;
using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix.Standard.Responses
{
    class BalanceResponse : BarixResponse
    {
        private const string className = "BalanceResponse";

        public int Balance
        {
            get;
            private set;
        }


        public BalanceResponse(CommonLibrary.Protocol.DeviceMessage response)
            : base(response)
        {
            string thisMethod = "::BalanceResponse";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.EVENT_CONSTRUCTOR, className + thisMethod);

            try
            {
                // Decode XML body into a new doc
                XDocument doc = XDocument.Load(new System.IO.StringReader(Message));
                BalanceType responseType = new BalanceType(doc);

                int balance = 0;
                // On failure TryParse writes 0, and this includes a null string when no matching
                // root was found. It accepts a sign and surrounding whitespace, so " -3 " gives
                // -3, while "2.5" gives 0.
                bool parseResult = Int32.TryParse(responseType.Balance, out balance);
                if (!parseResult)
                {
                    string message = ": failed to parse int.";
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, Debugging.EVENT_EXCEPTION, className + message);
                }
                Balance = balance;
            }
            catch (Exception ex)
            {
                // Malformed XML throws from XDocument.Load and ends up here with the same 0.
                Balance = 0;
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, Debugging.EVENT_EXCEPTION, className + thisMethod + ": Could not process Balance response: " + ex.ToString());
            }
        }
    }
}
