using CommonLibrary.Protocol.JSON;

using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;

namespace CommonLibrary.Protocol
{
    /// <summary>
    /// State of a device's file transfer: the request that runs or ran last, whether it is still
    /// running, and its result (Null until it ends).
    /// </summary>
    [ComVisible(false)]
    [XmlRoot(XML_FileTransferStatus)]
    public class FileTransferStatusType : JsonSerializableBase
    {
        #region Constant member fields
        public const string XML_FileTransferStatus = "FileTransferStatus";
        private const string className = "FileTransferStatusType";
        private const string XML_RequestMethod = "RequestMethod";
        private const string XML_IsActive = "IsActive";
        private const string XML_Result = "Result";
        #endregion

        #region Public properties
        [XmlElement(XML_RequestMethod)]
        public FileTransferRequestMethodTypes RequestMethod { get; set; }

        [XmlElement(XML_IsActive)]
        public bool IsActive { get; set; }

        [XmlElement(XML_Result)]
        public FileTransferResultType Result { get; set; }
        #endregion

        #region Constructors
        /// <summary>
        /// The default state is method Null, not active, result Null.
        /// </summary>
        public FileTransferStatusType()
            : this(FileTransferRequestMethodTypes.Null, false, FileTransferResultType.Null)
        {
        }

        public FileTransferStatusType(FileTransferRequestMethodTypes requestMethod, bool isActive, FileTransferResultType result)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEvents.General, className + "::FileTransferStatusType");

            RequestMethod = requestMethod;
            IsActive = isActive;
            Result = result;
            // Reading stops at this element's closing tag.
            ReadXmlEndElementName = XML_FileTransferStatus;
        }
        #endregion

        #region Public methods
        public override string ToString()
        {
            // An active transfer shows " (active)" in place of a result. The default instance
            // prints "Null: Null".
            return RequestMethod.ToString() + (IsActive ? " (active)" : ": " + Result.ToString());
        }

        public override void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement(XML_FileTransferStatus);
            // Values are written as enum names and as "True" or "False". ParseXml reads them back
            // with Enum.Parse and bool.Parse, which throw on an unknown name.
            WriteString(writer, XML_RequestMethod, RequestMethod.ToString());
            WriteString(writer, XML_IsActive, IsActive.ToString());
            WriteString(writer, XML_Result, Result.ToString());
            writer.WriteEndElement();
        }
        #endregion

        #region Protected methods
        protected override void ParseXml(XmlReader reader)
        {
            // Unknown element names are ignored.
            switch (reader.Name)
            {
                case XML_RequestMethod:
                    RequestMethod = (FileTransferRequestMethodTypes)Enum.Parse(typeof(FileTransferRequestMethodTypes), GetXmlText(reader));
                    break;
                case XML_IsActive:
                    IsActive = bool.Parse(GetXmlText(reader));
                    break;
                case XML_Result:
                    Result = (FileTransferResultType)Enum.Parse(typeof(FileTransferResultType), GetXmlText(reader));
                    break;
            }
        }

        protected override void ToHashtable(Hashtable hashtable)
        {
            hashtable.Add(XML_RequestMethod, RequestMethod.ToString());
            // IsActive is stored as a bool, not a string. FromHashtable casts it straight back, so
            // both sides must keep the same type.
            hashtable.Add(XML_IsActive, IsActive);
            hashtable.Add(XML_Result, Result.ToString());
        }

        protected override void FromHashtable(DictionaryEntry entry)
        {
            // Unknown keys are ignored.
            switch ((string)entry.Key)
            {
                case XML_RequestMethod:
                    RequestMethod = (FileTransferRequestMethodTypes)Enum.Parse(typeof(FileTransferRequestMethodTypes), (string)entry.Value);
                    break;
                case XML_IsActive:
                    IsActive = (bool)entry.Value;
                    break;
                case XML_Result:
                    Result = (FileTransferResultType)Enum.Parse(typeof(FileTransferResultType), (string)entry.Value);
                    break;
            }
        }
        #endregion
    }
}
