/*
 * Models a CAP alert message and converts it between XML text, a Hashtable form and objects. Parse
 * resets every field, positions an XmlReader on the root element and hands it to the base reading,
 * which reaches ParseXml once per element. Info children are collected in infoList and copied into
 * the Info array only after reading ends; FromHashtable follows the same collect-then-copy
 * pattern. WriteXml and ToHashtable go the other way: identifier, sender, sent, status, msgType
 * and scope are emitted unconditionally, and the other fields only when not null. Equals demands
 * exact field-by-field identity, while IsSimilar and GetDifferences treat this alert as a pattern
 * whose empty fields match anything.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
using System.Linq;

using CommonLibrary.Protocol.JSON;

namespace CommonLibrary.Protocol.XML.CAP
{
    /// <summary>
    /// XmlRoot fixes the 1.1 namespace for XmlSerializer. The NameSpace property instead carries
    /// whatever namespace the parsed document used, and ToString maps that one as the default
    /// namespace.
    /// </summary>
    [Serializable]
    [ComVisible(false)]
    [XmlRoot( "alert", Namespace = "urn:oasis:names:tc:emergency:cap:1.1" )]
    public class Alert
        : JsonSerializableBase
        , System.Runtime.Serialization.ISerializable
    {
        #region consts
        /// <summary>
        /// Prefix for every trace message in this class, joined with a per-method tag such as
        /// "::Parse".
        /// </summary>
        private const string className = "Alert";
        #endregion

        #region public constants for XML namespaces

        /// <summary>
        /// The namespace read from a document is stored in NameSpace as is; ReadXml does not check
        /// it against these URIs.
        /// </summary>
        public const string XML_NAMESPACE_CAP_1_2 = "urn:oasis:names:tc:emergency:cap:1.2";

        public const string XML_NAMESPACE_CAP_1_1 = "urn:oasis:names:tc:emergency:cap:1.1";

        /// <summary>
        /// Root element name. initializeProperties assigns it to ReadXmlEndElementName, and
        /// ParseXml only traces it when met.
        /// </summary>
        public const string XML_alert = "alert";
        #endregion

        #region private constants for XML elements

        /// <summary>
        /// These names serve as both XML element names and hashtable keys. WriteXml, ParseXml,
        /// ToHashtable and FromHashtable all use the same strings, so a rename here changes the XML
        /// and the hashtable form together.
        /// </summary>
        private const string XML_identifier = "identifier";
        private const string XML_sender = "sender";
        private const string XML_sent = "sent";
        private const string XML_status = "status";
        private const string XML_msgType = "msgType";

        private const string XML_source = "source";

        private const string XML_scope = "scope";

        private const string XML_restriction = "restriction";

        private const string XML_addresses = "addresses";

        private const string XML_code = "code";

        private const string XML_note = "note";

        private const string XML_references = "references";

        private const string XML_incidents = "incidents";

        private const string XML_info = "info";

        /// <summary>
        /// This is the only name with a leading capital. The switches in ParseXml and FromHashtable
        /// compare case-sensitively, so a lower-case "signature" element would fall to the default
        /// branch.
        /// </summary>
        private const string XML_Signature = "Signature";
        #endregion
        #region inner types
        public enum AlertStatus
        {
            Actual, // Actionable by all targeted recipients
            Exercise, // Actionable only by designated exercise participants; exercise identifier SHOULD appear in <note>
            System, // For messages that support alert network internal functions
            Test, // Technical testing only, all recipients disregard
            Draft // preliminary template or draft, not actionable in its current form
        }

        [Serializable]
        public enum AlertMsgType
        {
            Alert, // Initial information requiring attention by targeted recipients
            Update, // Updates and supercedes the earlier message(s) identified in <references>
            Cancel, // Cancels the earlier message(s) identified in <references>
            Ack, // Acknowledges receipt and acceptance of the message(s) identified in <references>
            Error // Indicates rejection of the message(s) identified in <references>; explanation SHOULD appear in <note>
        }

        public enum AlertScope
        {
            Public, // For general dissemination to unrestricted audiences
            Restricted, // For dissemination only to users with a known operational requirement as defined in the <restriction> element
            Private, // For point-to-point dissemination as defined in the <addressees> element
        }
        #endregion

        /// <summary>
        /// Holds info blocks gathered during one ReadXml or FromHashtable pass. It is cleared at
        /// the start of each pass and copied into Info at the end, so it must be non-null before
        /// either runs; initializeProperties creates it.
        /// </summary>
        private List<Info> infoList;
        #region public properties
        /// <summary>
        /// Set from the root element's namespace URI in ReadXml and compared by equals, IsSimilar
        /// and GetDifferences. XmlIgnore keeps it out of the serialized elements.
        /// </summary>
        [XmlIgnore]
        public string NameSpace { get; set; }

        [XmlElement( XML_identifier, IsNullable = true )]
        public string Identifier { get; set; }

        [XmlElement( XML_sender, IsNullable = true )]
        public string Sender { get; set; }

        /// <summary>
        /// The send time is kept as the raw element text, so it round-trips unchanged; the DateTime
        /// property below parses it on demand.
        /// </summary>
        [XmlElement( XML_sent, IsNullable = true )]
        public string Sent { get; set; }

        /// <summary>
        /// Returns DateTime.MinValue when Sent is null or not parseable. A time with an offset,
        /// such as "2003-04-02T14:39:01-05:00", comes back from TryParse converted to local time,
        /// and parsing follows the current culture.
        /// </summary>
        [XmlIgnore]
        public DateTime DateTime
        {
            get
            {
                var dt = DateTime.MinValue;
                if( !DateTime.TryParse( Sent, out dt ) )
                    return DateTime.MinValue;
                return dt;
            }
        }

        [XmlElement( XML_status, IsNullable = true )]
        public string Status { get; set; }

        [XmlElement( XML_msgType, IsNullable = true )]
        public string MsgType { get; set; }

        /// <summary>
        /// Source and the later optional fields start as null after a reset. Null is what WriteXml
        /// and ToHashtable test to leave an element out.
        /// </summary>
        [XmlElement( XML_source, IsNullable = false )]
        public string Source { get; set; }

        [XmlElement( XML_scope, IsNullable = true )]
        public string Scope { get; set; }

        [XmlElement( XML_restriction, IsNullable = false )]
        public string Restriction { get; set; }

        [XmlElement( XML_addresses, IsNullable = false )]
        public string Addresses { get; set; }

        /// <summary>
        /// Each code element adds one entry in document order. ParseXml and FromHashtable append to
        /// this list rather than replace it.
        /// </summary>
        [XmlElement( XML_code, IsNullable = false )]
        public List<string> Code { get; set; }

        [XmlElement( XML_note, IsNullable = false )]
        public string Note { get; set; }

        [XmlElement( XML_references, IsNullable = false )]
        public string References { get; set; }

        [XmlElement( XML_incidents, IsNullable = false )]
        public string Incidents { get; set; }

        /// <summary>
        /// Assigned only at the end of ReadXml or FromHashtable, and only when at least one info
        /// block was collected.
        /// </summary>
        [XmlElement( XML_info, IsNullable = false )]
        public Info[] Info { get; set; }

        [XmlElement( XML_Signature, IsNullable = true )]
        public XML.Security.Signature Signature {get;set;}

        #endregion

        #region constructors
        /// <summary>
        /// Reaches the same reset state Parse uses, so ReadXml or FromHashtable can be called
        /// directly on the new instance with infoList already created.
        /// </summary>
        public Alert()
            : base()
        {
            var logMsg = "::Alert";
            Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Verbose, Debugging.Categories.XML, className + logMsg );

            initializeProperties();
        }

        /// <summary>
        /// Builds the alert straight from XML text. Parse rethrows any read error, so construction
        /// fails with that exception.
        /// </summary>
        public Alert( string alert )
            : base()
        {
            var logMsg = "::Alert(String)";
            Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Verbose, Debugging.Categories.XML, className + logMsg );

            Parse( alert );
        }
        
        #endregion

        #region IXmlSerializable overrides

        /// <summary>
        /// Clearing infoList first keeps blocks from an earlier read out of this one. NameSpace
        /// comes from the reader's current node, which Parse places on the root element with
        /// MoveToContent.
        /// </summary>
        public override void ReadXml( XmlReader reader, string endElementName )
        {
            var logMsg = "::ReadXml";
            Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Verbose, Debugging.Categories.XML, className + logMsg );

            infoList.Clear();

            NameSpace = reader.NamespaceURI;

            base.ReadXml( reader, endElementName );

            // With no info elements read, Info keeps its previous value (null after a reset)
            // rather than becoming an empty array.
            if( infoList.Count > 0 )
            {
                Info = infoList.ToArray();
            }
        }

        /// <summary>
        /// Writes only the child elements in a fixed order, ending with info blocks and then the
        /// signature; the enclosing alert element is not written here. Only identifier, sender,
        /// sent, status, msgType and scope are written without a null check.
        /// </summary>
        public override void WriteXml( XmlWriter writer )
        {
            var logMsg = "::WriteXml";
            Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Verbose, Debugging.Categories.XML, className + logMsg );

            WriteString( writer, XML_identifier, Identifier );
            WriteString( writer, XML_sender, Sender );
            WriteString( writer, XML_sent, Sent );
            WriteString( writer, XML_status, Status );
            WriteString( writer, XML_msgType, MsgType );

            if( Source != null )
            {
                WriteString( writer, XML_source, Source );
            }

            WriteString( writer, XML_scope, Scope );

            if( Restriction != null )
            {
                WriteString( writer, XML_restriction, Restriction );
            }

            if( Addresses != null )
            {
                WriteString( writer, XML_addresses, Addresses );
            }

            if( Code != null )
            {
                foreach( var obj in Code )
                {
                    WriteString( writer, XML_code, obj );
                }
            }

            if( Note != null )
            {
                WriteString( writer, XML_note, Note );
            }

            if( References != null )
            {
                WriteString( writer, XML_references, References );
            }

            if( Incidents != null )
            {
                WriteString( writer, XML_incidents, Incidents );
            }

            // Each info block writes its own element through Info.WriteXml.
            if( Info != null
                && Info.Length > 0 )
            {
                foreach( var obj in Info )
                {
                    obj.WriteXml( writer );
                }
            }

            if (Signature != null)
            {
                Signature.WriteXml( writer );
            }
        }

        /// <summary>
        /// Hashtable counterpart of ReadXml. It empties infoList, lets the base pass deliver
        /// entries to the protected FromHashtable overload, and replaces Info only when at least
        /// one info arrived. Code is not reset here, so codes from the table are added to any
        /// already present.
        /// </summary>
        public override void FromHashtable( System.Collections.Hashtable hashtable )
        {
            var logMsg = "::FromHashtable";
            Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Verbose, Debugging.Categories.XML, className + logMsg );

            infoList.Clear();

            base.FromHashtable( hashtable );

            if( infoList.Count > 0 )
            {
                Info = infoList.ToArray();
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Null and objects that are not Alert are unequal; everything else goes to the strict
        /// equals helper.
        /// </summary>
        public override bool Equals( object obj )
        {
            var logMsg = "::Equals";
            Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Verbose, Debugging.Categories.XML, className + logMsg );

            if( obj == null )
                return false;

            var a = obj as Alert;
            if( a == null )
                return false;

            return equals( this, a );
        }

        /// <summary>
        /// Typed overload with the same result as Equals(object) for a non-null Alert.
        /// </summary>
        public virtual bool Equals( Alert value )
        {
            var logMsg = "::Equals";
            Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Verbose, Debugging.Categories.XML, className + logMsg );

            if( value == null )
                return false;

            return equals( this, value );
        }

        /// <summary>
        /// Null and empty strings hash alike here, although equals treats them as different. That
        /// is allowed, because only equal alerts need matching hash codes.
        /// </summary>
        public override int GetHashCode()
        {
            var logMsg = "::GetHashCode";
            Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Verbose, Debugging.Categories.XML, className + logMsg );

            // The hash is built only from fields that equals compares exactly, so two alerts that
            // Equals reports equal get the same hash code.
            return unchecked( ( ( Identifier ?? string.Empty ).GetHashCode() * 31
                + ( Sender ?? string.Empty ).GetHashCode() ) * 31
                + ( Sent ?? string.Empty ).GetHashCode() );
        }

        /// <summary>
        /// Treats this alert as a filter over the argument. Each field is tested only when it is
        /// set here, so null or empty fields match anything and the test is not symmetric. Example:
        /// a filter with only Status "Actual" matches every alert whose Status is "Actual",
        /// whatever its identifier or sender.
        /// </summary>
        public bool IsSimilar( Alert alert )
        {
            var logMsg = "::IsSimilar";
            Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Verbose, Debugging.Categories.XML, className + logMsg );

            if( alert == null )
                return false;

            if( !string.IsNullOrEmpty( NameSpace ) )
            {
                if( NameSpace != alert.NameSpace )
                    return false;
            }

            if( !string.IsNullOrEmpty( Identifier ) )
            {
                if( Identifier != alert.Identifier )
                    return false;
            }
            if( !string.IsNullOrEmpty( Sender ) )
            {
                if( string.IsNullOrEmpty( alert.Sender ) )
                    return false;

                if( this.Sender.Contains( ',' ) )
                {
                    var match = false;
                    var senders = Sender.Split( ',' );
                    foreach( var sender in senders )
                    {
                        if( alert.Sender.Contains( sender ) )
                        {
                            match = true;
                            break;
                        }
                    }
                    if( !match )
                        return false;
                }
                else if( !alert.Sender.Contains( Sender ) )
                    return false;
            }
            if( !string.IsNullOrEmpty( Sent ) )
            {
                if( Sent != alert.Sent )
                    return false;
            }
            if( !string.IsNullOrEmpty( Status ) )
            {
                if( Status != alert.Status )
                    return false;
            }
            if( !string.IsNullOrEmpty( MsgType ) )
            {
                if( MsgType != alert.MsgType )
                    return false;
            }
            if( !string.IsNullOrEmpty( Scope ) )
            {
                if( Scope != alert.Scope )
                    return false;
            }

            if( !string.IsNullOrEmpty( Source ) )
            {
                if( Source != alert.Source )
                    return false;
            }

            if( !string.IsNullOrEmpty( Restriction ) )
            {
                if( Restriction != alert.Restriction )
                    return false;
            }

            if( !string.IsNullOrEmpty( Addresses ) )
            {
                if( Addresses != alert.Addresses )
                    return false;
            }

            if( !string.IsNullOrEmpty( Note ) )
            {
                if( Note != alert.Note )
                    return false;
            }

            if( !string.IsNullOrEmpty( References ) )
            {
                if( References != alert.References )
                    return false;
            }

            if( !string.IsNullOrEmpty( Incidents ) )
            {
                if( Incidents != alert.Incidents )
                    return false;
            }

            // Code needs only one value in common. Once match is set it stays true; the inner
            // break ends only the current scan. Example: filter codes {A,B} match alert codes
            // {C,B}.
            if( Code != null
                && Code.Count > 0 )
            {
                if( alert.Code == null )
                    return false;
                var match = false;
                for( var i = 0; i < alert.Code.Count; ++i )
                {
                    for( var j = 0; j < Code.Count; ++j )
                    {
                        if( Code[j] == alert.Code[i] )
                        {
                            match = true;
                            j = Code.Count;
                            break;
                        }
                    }
                }
                if( !match )
                    return false;
            }

            // At least one pair of info blocks must pass Info.IsSimilar; the other blocks may
            // differ freely.
            if( Info != null
                && Info.Length > 0 )
            {
                if( alert.Info == null )
                    return false;

                var match = false;
                for( var i = 0; i < alert.Info.Length; ++i )
                {
                    for( var j = 0; j < Info.Length; ++j )
                    {
                        if( Info[j].IsSimilar( alert.Info[i] ) )
                        {
                            match = true;
                            j = Info.Length;
                            break;
                        }
                    }
                }

                if( !match )
                    return false;
            }

            // A signature here requires a signature on the argument that passes
            // Signature.IsSimilar. With no signature here, signatures are not checked.
            if( Signature != null )
            {
                if( alert.Signature == null )
                    return false;

                if( !Signature.IsSimilar( alert.Signature ) )
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Applies the same field checks as IsSimilar but keeps going, recording the name of each
        /// failing field. The result is a comma list such as "Sent,Status", or an empty string when
        /// nothing was recorded.
        /// </summary>
        public string GetDifferences( Alert alert )
        {
            var logMsg = "::GetDifferences";
            Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Verbose, Debugging.Categories.XML, className + logMsg );

            // With nothing to compare against, the full alert is returned as XML through ToString.
            if( alert == null )
                return ToString();

            var differences = string.Empty;

            if( !string.IsNullOrEmpty( NameSpace ) )
            {
                if( NameSpace != alert.NameSpace )
                {
                    differences += "NameSpace,";
                }
            }

            if( !string.IsNullOrEmpty( Identifier ) )
            {
                if( Identifier != alert.Identifier )
                    differences += "Identifier,";
            }
            // An empty sender on the argument counts as a difference outright; otherwise the
            // substring and comma-piece rules from IsSimilar apply.
            if( !string.IsNullOrEmpty( Sender ) )
            {
                if( string.IsNullOrEmpty( alert.Sender ) )
                {
                    differences += "Sender,";
                }
                else
                {
                    if( this.Sender.Contains( ',' ) )
                    {
                        var match = false;
                        var senders = Sender.Split( ',' );
                        foreach( var sender in senders )
                        {
                            if( alert.Sender.Contains( sender ) )
                            {
                                match = true;
                                break;
                            }
                        }
                        if( !match )
                            differences += "Sender,";
                    }
                    else if( !alert.Sender.Contains( Sender ) )
                        differences += "Sender,";
                }
            }
            if( !string.IsNullOrEmpty( Sent ) )
            {
                if( Sent != alert.Sent )
                    differences += "Sent,";
            }
            if( !string.IsNullOrEmpty( Status ) )
            {
                if( Status != alert.Status )
                    differences += "Status,";
            }
            if( !string.IsNullOrEmpty( MsgType ) )
            {
                if( MsgType != alert.MsgType )
                    differences += "MsgType,";
            }
            if( !string.IsNullOrEmpty( Scope ) )
            {
                if( Scope != alert.Scope )
                    differences += "Scope,";
            }

            if( !string.IsNullOrEmpty( Source ) )
            {
                if( Source != alert.Source )
                    differences += "Source,";
            }

            if( !string.IsNullOrEmpty( Restriction ) )
            {
                if( Restriction != alert.Restriction )
                    differences += "Restriction,";
            }

            if( !string.IsNullOrEmpty( Addresses ) )
            {
                if( Addresses != alert.Addresses )
                    differences += "Addresses,";
            }

            if( !string.IsNullOrEmpty( Note ) )
            {
                if( Note != alert.Note )
                    differences += "Note,";
            }

            if( !string.IsNullOrEmpty( References ) )
            {
                if( References != alert.References )
                    differences += "References,";
            }

            if( !string.IsNullOrEmpty( Incidents ) )
            {
                if( Incidents != alert.Incidents )
                    differences += "Incidents,";
            }

            if( Code != null
                && Code.Count > 0 )
            {
                if( alert.Code == null )
                    differences += "Code,";
                else
                {
                    var match = false;
                    for( var i = 0; i < alert.Code.Count; ++i )
                    {
                        for( var j = 0; j < Code.Count; ++j )
                        {
                            if( Code[j] == alert.Code[i] )
                            {
                                match = true;
                                j = Code.Count;
                                break;
                            }
                        }
                    }
                    if( !match )
                        differences += "Code,";
                }
            }

            if( Info != null
                && Info.Length > 0 )
            {
                if( alert.Info == null )
                    differences += "Info,";
                else
                {

                    var match = false;
                    for( var i = 0; i < alert.Info.Length; ++i )
                    {
                        for( var j = 0; j < Info.Length; ++j )
                        {
                            if( Info[j].IsSimilar( alert.Info[i] ) )
                            {
                                match = true;
                                j = Info.Length;
                                break;
                            }
                        }
                    }

                    // When no info pair is similar, the detailed differences of every pair are
                    // appended. Example: two blocks here and three there give six
                    // Info.GetDifferences calls. Their strings are concatenated as returned, with
                    // no separator added here.
                    if( !match )
                    {
                        for( var i = 0; i < alert.Info.Length; ++i )
                        {
                            for( var j = 0; j < Info.Length; ++j )
                            {
                                differences += Info[j].GetDifferences( alert.Info[i] );
                            }
                        }

                    }
                }
            }

            if( Signature != null )
            {
                if( alert.Signature == null )
                    differences += "Signature,";
                else if( !Signature.IsSimilar( alert.Signature ) )
                    differences += "Signature,";
            }
            // Turns an empty result into string.Empty so callers can test for no differences with
            // IsNullOrEmpty.
            if( string.IsNullOrEmpty( differences ) )
                return string.Empty;

            // Removes a single trailing comma. Example: "Sent,Status," becomes "Sent,Status"; text
            // ending with an info difference that has no final comma is returned unchanged.
            if( differences.LastIndexOf( ',' ) == ( differences.Length - 1 ) )
                return differences.Substring( 0, differences.LastIndexOf( ',' ) );
            return differences;
        }

        public void GetObjectData( System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context )
        {
            var logMsg = "::GetObjectData";
            Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Verbose, Debugging.Categories.XML, className + logMsg );

            throw new NotImplementedException( className + logMsg );
        }

        /// <summary>
        /// Serializes through XmlSerializer into an in-memory UTF-8 document and returns it as a
        /// string. Failures are traced and rethrown, so callers such as GetDifferences can receive
        /// the exception.
        /// </summary>
        public override string ToString()
        {
            var logMsg = "::ToString";
            Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Verbose, Debugging.Categories.XML, className + logMsg );

            using( var ms = new MemoryStream() )
            {
                try
                {
                    var xsSubmit = new XmlSerializer( typeof( CAP.Alert ) );
                    var settings = new XmlWriterSettings();
                    settings.Encoding = Encoding.UTF8;
                    settings.ConformanceLevel = ConformanceLevel.Document;

                    var ns = new XmlSerializerNamespaces();
                    // Binds the empty prefix to the namespace read from the source document, so
                    // the output keeps that namespace instead of gaining a generated prefix.
                    ns.Add( "", NameSpace );

                    using( var writer = XmlWriter.Create( ms, settings ) )
                    {
                        xsSubmit.Serialize( writer, this, ns );
                    }

                    // With Encoding.UTF8 in the settings, the writer emits a byte order mark,
                    // which GetString turns into a leading U+FEFF character. Substring(1) drops
                    // exactly that one character.
                    return Encoding.UTF8.GetString( ms.ToArray() ).Substring( 1 );
                }
                catch(Exception ex )
                {
                    Debugging.TRACE_EVENT( TraceEventType.Information, Debugging.Categories.Information, ": failed to serialize CAP alert message. Exception: " + ex.ToString() );
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Resets every property first, so two parses never mix fields from different documents. If
        /// reading fails partway, the fields read before the error stay set; the exception is
        /// traced as a warning and rethrown.
        /// </summary>
        public void Parse( string xml )
        {
            var logMsg = "::Parse";
            Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Verbose, Debugging.Categories.XML, className + logMsg );

            initializeProperties();

            try
            {
                using( var tr = new StringReader( xml ) )
                {
                    using( var reader = XmlReader.Create( tr ) )
                    {
                        // MoveToContent skips the XML declaration, comments and whitespace,
                        // leaving the reader on the root element whose namespace ReadXml records.
                        reader.MoveToContent();
                        ReadXml( reader );
                    }
                }
            }
            catch( Exception ex )
            {
                Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Warning, Debugging.Categories.Warning, ex.Message );

                throw ex;
            }
        }

        #endregion

        #region protected methods

        #region constructors

        protected Alert(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context )
            : base()
        {
            var logMsg = "::Alert(SerializationInfo, StreamingContext)";
            Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Verbose, Debugging.Categories.XML, className + logMsg );

            throw new NotImplementedException( className + logMsg );
        }

        #endregion

        /// <summary>
        /// Handles the element the reader is on. The name is cut to its local part, so prefixed and
        /// unprefixed documents take the same branch, and then stored in the matching property.
        /// </summary>
        protected override void ParseXml( XmlReader reader )
        {
            var logMsg = "::ParseXml";
            Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Verbose, Debugging.Categories.XML, className + logMsg );

            var localName = reader.Name;
            if( !string.IsNullOrEmpty( localName ) )
            {
                // Example: "cap:sender" splits into "cap" and "sender", and the last piece is
                // used.
                if( localName.Contains( ':' ) )
                {
                    var split = localName.Split( ':' );
                    if( split != null
                        && split.Length > 1 )
                    {
                        localName = split[split.Length - 1];
                    }
                }
            }

            switch( localName )
            {
                case ( XML_alert ):
                    Debugging.TRACE_EVENT( TraceEventType.Information, Debugging.Categories.XML, className + logMsg + ":Alert " + reader.Value );
                    break;
                case ( XML_identifier ):
                    Identifier = GetXmlText( reader );
                    Debugging.TRACE_EVENT( TraceEventType.Information, Debugging.Categories.XML, className + logMsg + ":Identifier " + Identifier );
                    break;
                case ( XML_sender ):
                    Sender = GetXmlText( reader );
                    Debugging.TRACE_EVENT( TraceEventType.Information, Debugging.Categories.XML, className + logMsg + ":Sender " + Sender );
                    break;
                case ( XML_sent ):
                    Sent = GetXmlText( reader );
                    Debugging.TRACE_EVENT( TraceEventType.Information, Debugging.Categories.XML, className + logMsg + ":Sent " + Sent );
                    break;
                case ( XML_status ):
                    Status = GetXmlText( reader );
                    Debugging.TRACE_EVENT( TraceEventType.Information, Debugging.Categories.XML, className + logMsg + ":Status " + Status );
                    break;
                case ( XML_msgType ):
                    MsgType = GetXmlText( reader );
                    Debugging.TRACE_EVENT( TraceEventType.Information, Debugging.Categories.XML, className + logMsg + ":MsgType " + MsgType );
                    break;
                case ( XML_source ):
                    Source = GetXmlText( reader );
                    Debugging.TRACE_EVENT( TraceEventType.Information, Debugging.Categories.XML, className + logMsg + ":Source " + Source );
                    break;
                case ( XML_scope ):
                    Scope = GetXmlText( reader );
                    Debugging.TRACE_EVENT( TraceEventType.Information, Debugging.Categories.XML, className + logMsg + ":Scope " + Scope );
                    break;
                case ( XML_restriction ):
                    Restriction = GetXmlText( reader );
                    Debugging.TRACE_EVENT( TraceEventType.Information, Debugging.Categories.XML, className + logMsg + ":Restriction " + Restriction );
                    break;
                case ( XML_addresses ):
                    Addresses = GetXmlText( reader );
                    Debugging.TRACE_EVENT( TraceEventType.Information, Debugging.Categories.XML, className + logMsg + ":Addresses " + Addresses );
                    break;
                // The list is created if missing, then every code element appends one entry,
                // keeping document order.
                case ( XML_code ):
                    if( this.Code == null )
                        this.Code = new List<string>();
                    this.Code.Add( GetXmlText( reader ) );
                    Debugging.TRACE_EVENT( TraceEventType.Information, Debugging.Categories.XML, className + logMsg + ":Code " + Code?.ToString() );
                    break;
                case ( XML_note ):
                    Note = GetXmlText( reader );
                    Debugging.TRACE_EVENT( TraceEventType.Information, Debugging.Categories.XML, className + logMsg + ":Note " + Note );
                    break;
                case ( XML_references ):
                    References = GetXmlText( reader );
                    Debugging.TRACE_EVENT( TraceEventType.Information, Debugging.Categories.XML, className + logMsg + ":References " + References );
                    break;
                case ( XML_incidents ):
                    Incidents = GetXmlText( reader );
                    Debugging.TRACE_EVENT( TraceEventType.Information, Debugging.Categories.XML, className + logMsg + ":Incidents " + Incidents );
                    break;
                // Each info block reads its own subtree and is parked in infoList; ReadXml copies
                // the list into Info once the whole alert has been read.
                case ( XML_info ):
                    {
                        var info = new Info();
                        info.ReadXml( reader );
                        infoList.Add( info );
                    }
                    break;
                // The signature reads its own subtree and receives reader.Name, the full name with
                // any prefix, rather than the stripped localName.
                case ( XML_Signature ):
                    {
                        Signature = new Security.Signature();
                        Signature.ReadXml( reader, reader.Name );
                    }
                    break;
                // Unknown element names are traced as errors and otherwise ignored, so extra
                // elements do not stop parsing.
                default:
                    Debugging.TRACE_EVENT( TraceEventType.Error, Debugging.Categories.Error, className + logMsg + ": " + reader.Name );
                    break;
            }
        }

        #region PropertyList methods

        /// <summary>
        /// Builds the hashtable form keyed by the same element names that FromHashtable switches
        /// on. Identifier, sender, sent, status, msgType and scope are always added, even when
        /// null, while other null fields are left out. Hashtable.Add throws on a key already
        /// present, so the table passed in must not already hold these keys.
        /// </summary>
        protected override void ToHashtable( System.Collections.Hashtable hashtable )
        {
            var logMsg = "::ToHashtable";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.Categories.XML, className + logMsg );

            hashtable.Add( XML_identifier, Identifier );
            hashtable.Add( XML_sender, Sender );
            hashtable.Add( XML_sent, Sent );
            hashtable.Add( XML_status, Status );
            hashtable.Add( XML_msgType, MsgType );
            if( Source != null )
            {
                hashtable.Add( XML_source, Source );
            }
            hashtable.Add( XML_scope, Scope );
            if( Restriction != null )
            {
                hashtable.Add( XML_restriction, Restriction );
            }
            if( Addresses != null )
            {
                hashtable.Add( XML_addresses, Addresses );
            }
            // Codes are stored as an ArrayList of strings and infos as an ArrayList of nested
            // hashtables. These are the shapes FromHashtable casts back to.
            if( Code != null )
            {
                var codeValues = new System.Collections.ArrayList();
                foreach( var code in Code )
                {
                    codeValues.Add( code );
                }
                hashtable.Add( XML_code, codeValues );
            }
            if( Note != null )
            {
                hashtable.Add( XML_note, Note );
            }
            if( References != null )
            {
                hashtable.Add( XML_references, References );
            }
            if( Incidents != null )
            {
                hashtable.Add( XML_incidents, Incidents );
            }
            if( Info != null
                && Info.Length > 0 )
            {
                var infos = new System.Collections.ArrayList();
                foreach( var info in Info )
                {
                    infos.Add( info.ToHashtable() );
                }
                hashtable.Add( XML_info, infos );
            }
            if( Signature != null )
            {
                // The signature is stored as its own nested hashtable, which FromHashtable hands
                // back to a new Signature.
                hashtable.Add( XML_Signature, Signature.ToHashtable() );
            }
        }

        /// <summary>
        /// Handles one key-value pair and strips any prefix from the key, as ParseXml does for
        /// names. Scalar values are cast straight to string: a null value sets the field to null,
        /// and a value of another type throws InvalidCastException.
        /// </summary>
        protected override void FromHashtable( System.Collections.DictionaryEntry entry )
        {
            var logMsg = "::FromHashtable";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.Categories.XML, className + logMsg );

            var key = (string)entry.Key;
            if( !string.IsNullOrEmpty( key ) )
            {
                if( key.Contains( ':' ) )
                {
                    var split = key.Split( ':' );
                    if( split != null
                        && split.Length > 1 )
                    {
                        key = split[split.Length - 1];
                    }
                }
            }

            switch( key )
            {
                case ( XML_alert ):
                    Debugging.TRACE_EVENT( TraceEventType.Information, Debugging.Categories.XML, className + logMsg + ":Alert " + (string)entry.Value );
                    break;
                case ( XML_identifier ):
                    Identifier = (string)entry.Value;
                    break;
                case ( XML_sender ):
                    Sender = (string)entry.Value;
                    break;
                case ( XML_sent ):
                    Sent = (string)entry.Value;
                    break;
                case ( XML_status ):
                    Status = (string)entry.Value;
                    break;
                case ( XML_msgType ):
                    MsgType = (string)entry.Value;
                    break;
                case ( XML_source ):
                    Source = (string)entry.Value;
                    break;
                case ( XML_scope ):
                    Scope = (string)entry.Value;
                    break;
                case ( XML_restriction ):
                    Restriction = (string)entry.Value;
                    break;
                case ( XML_addresses ):
                    Addresses = (string)entry.Value;
                    break;
                case ( XML_code ):
                    {
                        if( this.Code == null )
                            this.Code = new List<string>();
                        // The value must be an ArrayList. Items that are not strings are traced as
                        // errors and skipped; the rest are appended to Code.
                        var codes = (System.Collections.ArrayList)entry.Value;
                        foreach( var code in codes )
                        {
                            if( !( code is string ) )
                            {
                                Debugging.TRACE_EVENT( TraceEventType.Error, Debugging.Categories.Error, className + logMsg );
                            }
                            else
                                this.Code.Add( (string)code );
                        }
                    }
                    break;
                case ( XML_note ):
                    Note = (string)entry.Value;
                    break;
                case ( XML_references ):
                    References = (string)entry.Value;
                    break;
                case ( XML_incidents ):
                    Incidents = (string)entry.Value;
                    break;
                case ( XML_info ):
                    {
                        // A null list is traced and leaves infoList unchanged. Items that are not
                        // Hashtables are traced and skipped; each valid one becomes an Info built
                        // through Info.FromHashtable.
                        var infos = (System.Collections.ArrayList)entry.Value;
                        if( infos == null )
                        {
                            Debugging.TRACE_EVENT( TraceEventType.Error, Debugging.Categories.Error, className + logMsg );
                            break;
                        }

                        foreach( var infoObj in infos )
                        {
                            if( !( infoObj is System.Collections.Hashtable ) )
                            {
                                Debugging.TRACE_EVENT( TraceEventType.Error, Debugging.Categories.Error, className + logMsg );
                            }
                            else
                            {
                                var info = new Info();
                                info.FromHashtable( (System.Collections.Hashtable)infoObj );
                                infoList.Add( info );
                            }
                        }
                    }
                    break;
                case ( XML_Signature ):
                    {
                        // Replaces any earlier signature with one built from the nested hashtable.
                        Signature = new Security.Signature();
                        Signature.FromHashtable( (System.Collections.Hashtable)entry.Value );
                    }
                    break;
                default:
                    Debugging.TRACE_EVENT( TraceEventType.Error, Debugging.Categories.Error, className + logMsg + ": " + key );
                    break;
            }
        }
        #endregion

        #endregion

        #region private methods

        /// <summary>
        /// Sets the reset state: header strings become empty, optional strings null, Code an empty
        /// list, and Info and Signature null. WriteXml and ToHashtable omit elements by testing for
        /// null, so an optional field reset to an empty string instead would start appearing in the
        /// output.
        /// </summary>
        private void initializeProperties()
        {
            var logMsg = "::initializeProperties";
            Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Verbose, Debugging.Categories.XML, className + logMsg );

            infoList = new List<Info>();

            ReadXmlEndElementName = XML_alert;
            NameSpace = string.Empty;
            Identifier = string.Empty;
            Sender = string.Empty;
            Sent = string.Empty;
            Status = string.Empty;
            MsgType = string.Empty;
            Source = null;
            Scope = string.Empty;
            Restriction = null;
            Addresses = null;
            Code = new List<string>();
            Note = null;
            References = null;
            Incidents = null;
            Info = null;
            Signature = null;
        }

        /// <summary>
        /// Strict comparison behind both Equals overloads. Every string field, NameSpace included,
        /// must match exactly, and null differs from empty. Code must hold the same values in the
        /// same order, Info the same blocks in order by Info.Equals, and Signature must match by
        /// Signature.Equals. Example: codes {A,B} and {B,A} are unequal here, though IsSimilar
        /// accepts them.
        /// </summary>
        private bool equals( Alert a, Alert b )
        {
            var logMsg = "::equals";
            Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Verbose, Debugging.Categories.XML, className + logMsg );

            if( a == null
                && b == null )
                return true;

            if( a == null
                || b == null )
                return false;

            if( a.NameSpace != b.NameSpace )
                return false;
            if( a.Identifier != b.Identifier )
                return false;
            if( a.Sender != b.Sender )
                return false;
            if( a.Sent != b.Sent )
                return false;
            if( a.Status != b.Status )
                return false;
            if( a.MsgType != b.MsgType )
                return false;
            if( a.Scope != b.Scope )
                return false;
            if( a.Source != b.Source )
                return false;
            if( a.Restriction != b.Restriction )
                return false;
            if( a.Addresses != b.Addresses )
                return false;
            if( a.Note != b.Note )
                return false;
            if( a.References != b.References )
                return false;
            if( a.Incidents != b.Incidents )
                return false;

            // A null Code list and an empty one are unequal, so a reset alert, whose Code is an
            // empty list, differs from one whose Code is null.
            if( a.Code == null
                && b.Code != null )
                return false;
            if( a.Code != null
                && b.Code == null )
                return false;
            if( a.Code != null
                && b.Code != null )
            {
                if( a.Code.Count != b.Code.Count )
                    return false;
                for( var i = 0; i < a.Code.Count; ++i )
                {
                    if( a.Code[i] != b.Code[i] )
                    {
                        return false;
                    }
                }

            }

            if( a.Info == null
                && b.Info != null )
                return false;
            if( a.Info != null
                && b.Info == null )
                return false;
            if( a.Info != null
                && b.Info != null )
            {
                if( a.Info.Length != b.Info.Length )
                    return false;
                for( var i = 0; i < a.Info.Length; ++i )
                {
                    if( !a.Info[i].Equals( b.Info[i] ) )
                    {
                        return false;
                    }
                }
            }

            if( a.Signature == null
                && b.Signature != null )
                return false;
            if( a.Signature != null
                && b.Signature == null )
                return false;
            if( a.Signature != null
                && b.Signature != null )
            {
                if( !a.Signature.Equals( b.Signature ) )
                    return false;
            }

            return true;
        }
        #endregion
    }
}
