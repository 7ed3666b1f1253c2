/*
 * Builds event payloads that pair a text line, or a description of a property on an end point,
 * with a time stamp and a delimiter, and renders them as one line of text. All values are set only
 * through the constructors, and every setter is private. UniversalTime and ToString convert the
 * stored time to UTC each time they are read, using the shared format constant.
 */
using System;
namespace CommonLibrary.Utilities
{
    [System.Runtime.InteropServices.ComVisible(false) ]
    public class EventLineAddedEventArgs : EventArgs
    {
        private const string className = "EventLineAddedEventArgs";
        /// <summary>
        /// T and Z are not format specifiers here, so they are copied into the output as literal
        /// characters. The seven f digits show the time down to a single 100-nanosecond tick.
        /// </summary>
        public const string TIME_STAMP_FORMAT = "yyyy-MM-ddTHH:mm:ss.fffffffZ";
        public string Line { get; private set; }
        public DateTime TimeStamp { get; private set; }
        public string UniversalTime
        {
            get
            {
                // ToUniversalTime treats a Local or Unspecified time as local and shifts it to
                // UTC. A time that is already UTC is left as it is, so the trailing Z matches the
                // value.
                return TimeStamp.ToUniversalTime().ToString(TIME_STAMP_FORMAT);

            }
        }
        public char Delimiter { get; private set; }

        /// <summary>
        /// The arguments are stored exactly as given, with no checks. A null line adds nothing
        /// after the delimiter when ToString joins the parts.
        /// </summary>
        public EventLineAddedEventArgs(string line, DateTime timeStamp, char delimiter)
        {
            string methodName = "::EventLineAddedEventArgs";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.DEBUG_FUNCTION_ENTRY, className + methodName);
            this.Line = line;
            this.TimeStamp = timeStamp;
            this.Delimiter = delimiter;

        }
        public override string ToString()
        {
            string methodName = "::ToString";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.DEBUG_FUNCTION_ENTRY, className + methodName);
            if (TimeStamp != null)
            {
                // The parts come in the order stamp, delimiter, line. With a comma as the
                // delimiter, the result is the UTC stamp, a comma, then the line text.
                return TimeStamp.ToUniversalTime().ToString(TIME_STAMP_FORMAT).ToString() + Delimiter.ToString() + Line;
            }
            else
                return Line;
        }
        /// <summary>
        /// This class is nested inside EventLineAddedEventArgs, so outside code reaches it through
        /// the outer class name. It carries a description, end point, property name and value
        /// instead of a single line.
        /// </summary>
        public class EventLineAddedEventArgs1 : EventArgs
        {
            private const string className = "EventLineAddedEventArgs1";
            public const string TIME_STAMP_FORMAT = "yyyy-MM-ddTHH:mm:ss.fffffffZ";
            public string Description { get; private set; }
            public string EndPoint { get; private set; }
            public string PropertyName { get; private set; }
            public string PropertyValue { get; private set; }
            public DateTime TimeStamp { get; private set; }
            public string UniversalTime
            {
                get
                {
                    return TimeStamp.ToUniversalTime().ToString(TIME_STAMP_FORMAT);

                }
            }
            public char Delimiter { get; private set; }

            public EventLineAddedEventArgs1(string description, string endPoint, string propertyName, string value, DateTime timeStamp, char delimiter)
            {
                string methodName = "::EventLineAddedEventArgs1";
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.DEBUG_FUNCTION_ENTRY, className + methodName);
                Description = description;
                EndPoint = endPoint;
                PropertyName = propertyName;
                // The constructor argument named value is what PropertyValue returns.
                PropertyValue = value;
                TimeStamp = timeStamp;
                Delimiter = delimiter;

            }
            public override string ToString()
            {
                string methodName = "::ToString";
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.DEBUG_FUNCTION_ENTRY, className + methodName);
                if (TimeStamp != null)
                {
                    // Only the description follows the stamp and the delimiter. EndPoint,
                    // PropertyName and PropertyValue stay out of this text and can only be read
                    // through their properties.
                    return TimeStamp.ToUniversalTime().ToString(TIME_STAMP_FORMAT).ToString() + Delimiter.ToString() + Description;
                }
                else
                    return Description;


            }
        }
    }
}
