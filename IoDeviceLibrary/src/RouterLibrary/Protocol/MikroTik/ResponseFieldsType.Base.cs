/*
 * Holds what every MikroTik reply record shares: .id, comment, the accepted raw lines and a flag
 * telling whether a known field was found. Each subclass runs its own parse loop in its
 * constructor. That loop sets IsValidResponse, appends lines to MikroTikResponseMessage and passes
 * names it does not handle to ParseResponse.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

using CommonLibrary;

namespace RouterLibrary.Protocol.MikroTik
{
    [ComVisible(false)]
    public class ResponseFieldsType
    {
        private const string className = "ResponseFieldsType";

        public const string ID_FIELD = ".id";
        public const string COMMENT_FIELD = "comment";
        public const string MESSAGE_FIELD = "message";

        /// <summary>
        /// Reply marker words. The subclass loops skip lines whose text before the first '=' is !re
        /// or !done.
        /// </summary>
        public const string RESPONSE_START = "!re";
        public const string RESPONSE_DONE = "!done";
        public const string RESPONSE_FATAL = "!fatal";
        public const string RESPONSE_TRAP = "!trap";

        protected const int TRACE_FUNCTION = (int)TraceEventType.Verbose;
        protected const int TRACE_ERROR = (int)TraceEventType.Error;

        protected virtual string ClassName
        {
            get { return className; }
        }

        public string Id { get; protected set; }
        public string Comment { get; protected set; }
        public string MikroTikResponseMessage { get; protected set; } // the original message from the server

        public bool IsValidResponse { get; protected set; }

        public ResponseFieldsType()
        {
            string MethodName = "::" + "ResponseFieldsType";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (short)TraceEventType.Verbose, className + MethodName);

            // Starting empty makes ToString return "" rather than null when no line was accepted.
            MikroTikResponseMessage = string.Empty;
            IsValidResponse = false;
        }

        public override string ToString()
        {
            string MethodName = "::" + "ToString";
            Debugging.TRACE_EVENT(TraceEventType.Information, (short)TraceEventType.Information, className + MethodName);

            return MikroTikResponseMessage;
        }

        /// <summary>
        /// Only .id and comment are stored. Any other name, message included, changes nothing, and
        /// a repeated name keeps its last value.
        /// </summary>
        protected void ParseResponse(string responseField, string responseData)
        {
            string MethodName = "::" + "ParseResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (short)TraceEventType.Verbose, className + MethodName);
            switch (responseField)
            {
                case ID_FIELD:
                    Id = responseData;
                    break;

                case COMMENT_FIELD:
                    Comment = responseData;
                    break;
            }
        }
    }
}
