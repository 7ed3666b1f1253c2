/*
 * Reads the field lines of a router GPS settings report into two booleans and three strings. The
 * parsing constructor walks the lines from startIndex up to stopIndex and splits each into at most
 * three parts, so a value may itself hold '='. It switches on the field name and passes unknown
 * names to the base type's ParseResponse. The enabled and set-system-time values go through
 * bool.Parse, so text other than true or false throws and ends parsing. Equals and GetDifferences
 * compare the same seven properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using CommonLibrary;

namespace RouterLibrary.Protocol.MikroTik
{
    //  [Sep/29/2012 15:58:40] /system/gps> print
    //  enabled: true
    //  port: com1
    //  channel: 57
    //  init-string: $PMOTG,RMC,0000,*1B
    //  set-system-time: false
    [ComVisible(false)]
    public class SystemGpsPrintFieldsType : ResponseFieldsType
    {
        //  class name for debugging
        private const string className = "SystemGpsPrintFieldsType";

        //  Field name conatants
        private const string ENABLED_FIELD = "enabled";
        private const string PORT_FIELD = "port";
        private const string CHANNEL_FIELD = "channel";
        private const string INIT_STRING_FIELD = "init-string";
        private const string SET_SYSTEM_TIME_FIELD = "set-system-time";

        protected override string ClassName
        {
            get
            {
                return className;
            }
        }

        /// <summary>
        /// Its line is the only one that sets IsValidResponse.
        /// </summary>
        public bool Enabled { get; private set; }

        public string Port { get; private set; }

        /// <summary>
        /// Kept as text; it is never parsed as a number.
        /// </summary>
        public string Channel { get; private set; }

        /// <summary>
        /// Stored whole, including any '=' inside it, because the split stops at three parts.
        /// </summary>
        public string InitString { get; private set; }

        public bool SetSystemTime { get; private set; }

        public SystemGpsPrintFieldsType()
        {
            string functionName = "::SystemGpsPrintFieldsType";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.Verbose1, className + functionName);

            initializeProperties();
        }

        /// <summary>
        /// Parses lines startIndex through stopIndex minus one. An exception, whether from
        /// bool.Parse or from an index outside the list, is traced by the outer catch, and later
        /// lines are skipped.
        /// </summary>
        public SystemGpsPrintFieldsType(List<string> mikroTikResponseMessage, int startIndex, int stopIndex)
        {
            string functionName = "::SystemGpsPrintFieldsType";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.Verbose1, className + functionName);

            initializeProperties();

            try
            {
                for (int i = startIndex; i < stopIndex; i++)
                {
                    //  Some responses may come back with an '=' sign embedded within the data.
                    //  This is an artifact of the MikroTik router report formatting.
                    string[] responseParts = mikroTikResponseMessage[i].Split(new char[] { '=' }, 3, StringSplitOptions.None);

                    // With a count of three, a line such as =init-string=a=b gives an empty part,
                    // init-string and a=b, so only a line with fewer than two '=' signs arrives
                    // here.
                    if (responseParts.Length != 3)
                    {
                        // Marker lines equal to RESPONSE_DONE or RESPONSE_START are skipped
                        // without being appended; any other short line stops parsing at once.
                        if ((responseParts.Length >= 1) &&
                            ((responseParts[0] == RESPONSE_DONE) ||
                             (responseParts[0] == RESPONSE_START)))
                        {
                            continue;
                        }

                        Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEvents.Error1, className + functionName + ": invalid split");
                        return;
                    }

                    switch (responseParts[1])
                    {
                        case ENABLED_FIELD:
                            // bool.Parse accepts true or false in any case, with surrounding white
                            // space. Anything else throws before the next line runs, so
                            // IsValidResponse is not set.
                            Enabled = bool.Parse(responseParts[2]);
                            IsValidResponse = true;
                            break;
                        case PORT_FIELD:
                            Port = responseParts[2];
                            break;
                        case CHANNEL_FIELD:
                            Channel = responseParts[2];
                            break;
                        case INIT_STRING_FIELD:
                            InitString = responseParts[2];
                            break;
                        case SET_SYSTEM_TIME_FIELD:
                            // Follows the same rule as enabled: a value other than true or false
                            // throws and ends the loop.
                            SetSystemTime = bool.Parse(responseParts[2]);
                            break;
                        default:
                            ParseResponse(responseParts[1], responseParts[2]);
                            break;
                    }
                    // Accepted lines are appended with no separator between them.
                    MikroTikResponseMessage += mikroTikResponseMessage[i];
                }
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEvents.Error1, className + functionName + ": " + ex.ToString());
            }
        }

        #region Method overrides
        //  System.Object Method Overrides
        public override bool Equals(object obj)
        {
            string functionName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.Verbose1, className + functionName);

            // Returns false for null or for an object that is not this type; otherwise the helper
            // compares the properties.
            if (obj == null)
                return (false);

            SystemGpsPrintFieldsType sourceObject = obj as SystemGpsPrintFieldsType;
            if (sourceObject == null)
                return false;

            return (equals(this, sourceObject));
        }

        public virtual bool Equals(SystemGpsPrintFieldsType value)
        {
            string functionName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.Verbose1, className + functionName);

            if (value == null)
                return (false);

            return (equals(this, value));
        }


        //  GetHashCode
        public override int GetHashCode()
        {
            string functionName = "::GetHashCode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.Verbose1, className + functionName);

            return base.GetHashCode();
        }
        #endregion  //  Method overrides

        #region Methods
        //  Public Methods
        //
        //  GetDifferences
        //
        //  This method returns the values that are different
        //
        //  params
        //      fields  - fields to compare against
        //  returns
        //      a Hashtable that contains the differences - the collection element name
        //      is the item that has been compared and the value is the new value
        public Hashtable GetDifferences(SystemGpsPrintFieldsType fields)
        {
            string functionName = "::GetDifferences";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.Verbose1, className + functionName);

            Hashtable table = new Hashtable();

            // A null argument is compared against a default instance, so, for example, Enabled set
            // to true or a non-empty Port is reported.
            if (fields == null)
                fields = new SystemGpsPrintFieldsType();

            // Enabled and SetSystemTime go in as boxed bools and the other properties as strings,
            // each holding this instance's value.
            if (Enabled != fields.Enabled)
                table.Add("Enabled", Enabled);

            if (Channel != fields.Channel)
                table.Add("Channel", Channel.ToString());

            if (Comment != fields.Comment)
                table.Add("Comment", Comment);

            if (SetSystemTime != fields.SetSystemTime)
                table.Add("SetSystemTime", SetSystemTime);

            if (Id != fields.Id)
                table.Add("Id", Id);

            if (InitString != fields.InitString)
                table.Add("InitString", InitString.ToString());

            if (Port != fields.Port)
                table.Add("Port", Port.ToString());

            return (table);
        }

        #endregion  //  Methods

        #region Helpers
        //  private helpers

        //  initializeProperties
        //
        //  This method initializes the properties
        //
        //  params
        //      none
        //  returns
        //      nothing
        private void initializeProperties()
        {
            string functionName = "::initializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.Verbose1, className + functionName);

            // Strings start empty rather than null, so the ToString calls in GetDifferences have a
            // value to work on.
            Enabled = false;
            Port = string.Empty;
            Channel = string.Empty;
            InitString = string.Empty;
            SetSystemTime = false;
        }

        private bool equals(SystemGpsPrintFieldsType a, SystemGpsPrintFieldsType b)
        {
            string functionName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEvents.Verbose1, className + functionName);

            // Two nulls count as equal, and the method returns false at the first of the seven
            // properties that differs.
            if ((a == null) && (b == null))
                return (true);
            if ((a == null) || (b == null))
                return (false);

            if (a.Enabled != b.Enabled)
                return (false);

            if (a.Channel != b.Channel)
                return (false);

            if (a.Comment != b.Comment)
                return (false);

            if (a.SetSystemTime != b.SetSystemTime)
                return (false);

            if (a.Id != b.Id)
                return (false);

            if (a.InitString != b.InitString)
                return (false);

            if (a.Port != b.Port)
                return (false);


            return (true);
        }

        #endregion  //  Helpers
    }
}
