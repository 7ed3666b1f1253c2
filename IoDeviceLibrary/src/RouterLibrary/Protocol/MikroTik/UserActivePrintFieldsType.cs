/*
 * Reads one user record with name, when, address, via, group and radius fields from a slice of
 * reply lines. It uses the same loop as the other ResponseFieldsType subclasses: it splits each
 * line on '=', skips !re and !done markers and stops at the first other line that does not give
 * three parts. Unknown names go to ParseResponse for .id and comment, and each accepted line is
 * appended to MikroTikResponseMessage.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using CommonLibrary;

namespace RouterLibrary.Protocol.MikroTik
{
    internal class UserActivePrintFieldsType : ResponseFieldsType
    {
        private const string className = "UserActivePrintFieldsType";

        private const string NAME_FIELD = "name";
        private const string WHEN_FIELD = "when";
        private const string ADDRESS_FIELD = "address";
        private const string VIA_FIELD = "via";
        private const string GROUP_FIELD = "group";
        private const string RADIUS_FIELD = "radius";

        protected override string ClassName
        {
            get { return className; }
        }

        public string Name { get; private set; }
        public string When { get; private set; }
        public string Address { get; private set; }
        public string Via { get; private set; }
        public string Group { get; private set; }
        public bool Radius { get; private set; }

        public UserActivePrintFieldsType(List<string> mikroTikResponseMessage, int startIndex, int stopIndex)
        {
            string MethodName = "::" + "UserActivePrintFieldsType";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (short)TraceEventType.Verbose, className + MethodName);
            for (int index = startIndex; index < stopIndex; index++)
            {
                // one line from the response looks like this:
                // !re=.id=*218;name=admin;when=nov/06/2018 22:24:53;address=10.188.42.55;via=winbox;group=full;radius=false

                string[] splitItem = mikroTikResponseMessage[index].Split('=');

                // Split has no count limit, so a line must hold exactly two '=' signs.
                // "=when=nov/06/2018 22:24:53" gives three parts. A value containing '=' gives
                // more parts and, like an empty line, ends the loop unless the line starts with a
                // marker.
                if (splitItem.Length != 3)
                {
                    if ((splitItem.Length >= 1) && ((splitItem[0] == RESPONSE_START) || (splitItem[0] == RESPONSE_DONE)))
                    {
                        // this is an ok response (!done=..." or maybe "!re=..."), but there's no error message at the end
                        continue;
                    }
                    Debugging.TRACE_EVENT(TraceEventType.Error, (short)TraceEventType.Error, className + MethodName + ": invalid split");
                    return; // something went wrong with the split and we can't get the value, so pass back default
                }

                switch (splitItem[1])
                {
                    // Validity depends on the name line alone: a record without one stays invalid
                    // whatever else it carries.
                    case NAME_FIELD:
                        Name = splitItem[2];
                        IsValidResponse = true; // at minimum a known field was included
                        break;

                    case WHEN_FIELD:
                        When = splitItem[2];
                        break;

                    case ADDRESS_FIELD:
                        Address = splitItem[2];
                        break;

                    case VIA_FIELD:
                        Via = splitItem[2];
                        break;

                    case GROUP_FIELD:
                        Group = splitItem[2];
                        break;

                    case RADIUS_FIELD:
                        // A radius value that bool.Parse rejects, such as "yes", is caught and
                        // traced here. Radius then stays false and the rest of the record is still
                        // read, whereas the route record's bool fields throw out of the
                        // constructor.
                        try
                        {
                            Radius = bool.Parse(splitItem[2]);
                        }
                        catch (Exception ex)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Verbose, (short)TraceEventType.Verbose, className + MethodName + ": " + ex.Message);
                        }
                        break;

                    default:
                        // this could be one of the items that are in all responses like .id, comment, or message
                        ParseResponse(splitItem[1], splitItem[2]);
                        break;
                }
                // Lines are joined with no separator, and only those that reached the switch are
                // added.
                MikroTikResponseMessage += mikroTikResponseMessage[index];
            }
        }
    }
}
