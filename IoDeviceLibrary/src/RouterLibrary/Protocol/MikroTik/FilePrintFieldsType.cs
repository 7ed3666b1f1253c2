using System;
using System.Collections.Generic;
using System.Diagnostics;

using CommonLibrary;

namespace RouterLibrary.Protocol.MikroTik
{
    /// <summary>
    /// Holds one entry of a stored-file listing, with every value kept as a raw string. The public
    /// type constants let callers compare against Type.
    /// </summary>
    internal class FilePrintFieldsType : ResponseFieldsType
    {
        private const string className = "FilePrintFieldsType";

        private const string NAME_FIELD = "name";
        private const string TYPE_FIELD = "type";
        private const string SIZE_FIELD = "size";
        private const string CREATIONTIME_FIELD = "creation-time";

        public const string FIELD_TYPE_BACKUP = "backup";
        public const string FIELD_TYPE_TXT_FILE = ".txt file";

        protected override string ClassName
        {
            get { return className; }
        }

        public string Name { get; private set; }
        public string Type { get; private set; }
        public string Size { get; private set; }
        public string CreationTime { get; private set; }

        public FilePrintFieldsType(List<string> mikroTikResponseMessage, int startIndex, int stopIndex)
        {
            string MethodName = "::" + "FilePrintFieldsType";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (short)TraceEventType.Verbose, className + MethodName);
            // The range is half-open, and an empty one leaves Name unset and IsValidResponse
            // false.
            for (int index = startIndex; index < stopIndex; index++)
            {
                // one line from the response looks like this:
                // name=routeros-mipsbe-6.44.6.npk type=file size=19504582 creation-time=sep/11/2018 11:27:24

                string[] splitItem = mikroTikResponseMessage[index].Split('=');

                // A value that contains '=' gives more than three parts and stops parsing at that
                // line.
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
                    case NAME_FIELD:
                        Name = splitItem[2];
                        // Only the name field marks the record valid.
                        IsValidResponse = true; // at minimum a known field was included
                        break;

                    case TYPE_FIELD:
                        Type = splitItem[2];
                        break;

                    case SIZE_FIELD:
                        Size = splitItem[2];
                        break;

                    case CREATIONTIME_FIELD:
                        CreationTime = splitItem[2];
                        break;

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
