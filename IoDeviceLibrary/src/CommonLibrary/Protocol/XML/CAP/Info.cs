/*
 * Holds one alert info block and carries it between XML, a Hashtable form and plain in-memory
 * properties. ReadXml and the public FromHashtable clear four scratch lists, hand the work to the
 * base class, and then copy whatever ParseXml or the DictionaryEntry handler appended into the
 * public EventCode, Parameter, Resource and Area arrays. WriteXml and ToHashtable go the other way
 * under the same element names; five fields are emitted even when unset, and the rest only when
 * non-null. Equals compares every field exactly. IsSimilar and GetDifferences check only the
 * fields this object has filled in, so they work as a one-way filter and as the text that explains
 * a failed match.
 */
namespace CommonLibrary.Protocol.XML.CAP {
    using System.Xml;
    using System.Xml.Serialization;
    using CommonLibrary.Protocol.XML;
    using CommonLibrary.Protocol.JSON;
    using System.Threading;
    using System.Diagnostics;
    using System.Runtime.InteropServices;
    using System;
    
    
    /// <summary>
    /// Serializes as a root element named info, and ComVisible(false) keeps the type out of COM.
    /// The XmlElement attributes below give the serializer its element names. Those names must stay
    /// in step with the XML_ constants and string literals used by the hand-written ParseXml,
    /// WriteXml and hashtable code, because that code does not read the attributes.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute("info", IsNullable=false)]
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class Info : JsonSerializableBase {
        
        /// <summary>
        /// Prefix for every trace message from this class. Each method appends its own tag, such as
        /// ::ReadXml, so the trace shows where a message came from.
        /// </summary>
        private const string className = "Info";
        
        /// <summary>
        /// Element name of the block itself. It is public, and initializeProperties hands it to
        /// ReadXmlEndElementName. ParseXml and the entry-level FromHashtable accept it as a name
        /// but only trace it.
        /// </summary>
        public const string XML_info = "info";
        
        /// <summary>
        /// Each of these names is a switch label in ParseXml and FromHashtable(DictionaryEntry),
        /// and the name written by WriteXml and ToHashtable. Renaming one changes both the XML
        /// element and the hashtable key.
        /// </summary>
        private const string XML_language = "language";
        
        private const string XML_category = "category";
        
        private const string XML_event = "event";
        
        private const string XML_responseType = "responseType";
        
        private const string XML_urgency = "urgency";
        
        private const string XML_severity = "severity";
        
        private const string XML_certainty = "certainty";
        
        private const string XML_audience = "audience";
        
        /// <summary>
        /// Used as the key for the nested list in ToHashtable and as the case label when reading.
        /// WriteXml does not use it, because each EventCode writes its own element.
        /// </summary>
        private const string XML_eventCode = "eventCode";
        
        private const string XML_effective = "effective";
        
        private const string XML_onset = "onset";
        
        private const string XML_expires = "expires";
        
        private const string XML_senderName = "senderName";
        
        private const string XML_headline = "headline";
        
        private const string XML_description = "description";
        
        private const string XML_instruction = "instruction";
        
        private const string XML_web = "web";
        
        private const string XML_contact = "contact";
        
        private const string XML_parameter = "parameter";
        
        /// <summary>
        /// Scratch buffer for parsing. ParseXml and the DictionaryEntry overload of FromHashtable
        /// append items here because the public EventCode property is a fixed-size array. ReadXml
        /// and the public FromHashtable clear it before reading and copy it into EventCode
        /// afterward. It is created once in initializeProperties and is never reassigned.
        /// </summary>
        private System.Collections.Generic.List<EventCode> eventCodeList;
        
        /// <summary>
        /// Same scratch role as eventCodeList, for parameter items read from XML or from a
        /// hashtable.
        /// </summary>
        private System.Collections.Generic.List<Parameter> parameterList;
        
        /// <summary>
        /// Same scratch role for resource items. The matching element and key name is the literal
        /// "resource", because no constant exists for it.
        /// </summary>
        private System.Collections.Generic.List<Resource> resourceList;
        
        /// <summary>
        /// Same scratch role for area items. The matching name is the literal "area".
        /// </summary>
        private System.Collections.Generic.List<Area> areaList;

        /// <summary>
        /// Named values for the category field. Category itself is a plain string, and nothing in
        /// this class converts between the two or checks the string against this list. A caller
        /// that wants a typed value must map it, for example with Enum.TryParse.
        /// </summary>
        public enum CategoryTypes {
            
            Geo,
            
            Met,
            
            Safety,
            
            Security,
            
            Rescue,
            
            Fire,
            
            Health,
            
            Env,
            
            Transport,
            
            Infra,
            
            CBRNE,
            
            Other,
        }
        
        /// <summary>
        /// Named values for urgency. As with the other enums here, the property is a string and no
        /// mapping happens in this class.
        /// </summary>
        public enum UrgencyTypes {
            
            Immediate,
            
            Expected,
            
            Future,
            
            Past,
            
            Unknown,
        }
        
        /// <summary>
        /// Named values for severity. Its Unknown member is a distinct value from
        /// UrgencyTypes.Unknown and CertaintyTypes.Unknown, because each enum is its own type.
        /// </summary>
        public enum SeverityTypes {
            
            Extreme,
            
            Severe,
            
            Moderate,
            
            Minor,
            
            Unknown,
        }
        
        /// <summary>
        /// Named values for certainty. Nothing here stops Certainty from holding text outside this
        /// set.
        /// </summary>
        public enum CertaintyTypes {
            
            Observed,
            
            Likely,
            
            Possible,
            
            Unlikely,
            
            Unknown,
        }
        
        /// <summary>
        /// Named values for the response type. Converting AllClear with ToString gives "AllClear"
        /// as one word, so any text mapping must agree with that spelling.
        /// </summary>
        public enum ResponseTypeTypes {
            
            Shelter,
            
            Evacuate,
            
            Prepare,
            
            Execute,
            
            Avoid,
            
            Monitor,
            
            Assess,
            
            AllClear,
        }
        
        /// <summary>
        /// Language starts as null. WriteXml and ToHashtable skip it while it is null.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("language", IsNullable=false)]
        public string Language { get; set; }
        
        /// <summary>
        /// Category starts as an empty string, not null, and WriteXml and ToHashtable always pass
        /// it on. Event, Urgency, Severity and Certainty follow the same rule, so a freshly built
        /// object still sends these five on.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("category", IsNullable=true)]
        public string Category { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute("event", IsNullable=true)]
        public string Event { get; set; }
        
        /// <summary>
        /// Holds a single response type even though the enum above lists several values. It is
        /// written only when non-null.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("responseType", IsNullable=false)]
        public string ResponseType { get; set; }
        
        /// <summary>
        /// Urgency is one of the five always-written fields. IsSimilar treats both null and "" as
        /// unset.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("urgency", IsNullable=true)]
        public string Urgency { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute("severity", IsNullable=true)]
        public string Severity { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute("certainty", IsNullable=true)]
        public string Certainty { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute("audience", IsNullable=false)]
        public string Audience { get; set; }
        
        /// <summary>
        /// Stays null until a read finds at least one eventCode item or a caller assigns it. Equals
        /// treats null and an empty array as different. ToHashtable writes nothing for either,
        /// while WriteXml skips only null.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("eventCode", IsNullable=false)]
        public EventCode[] EventCode { get; set; }
        
        /// <summary>
        /// Effective, Onset and Expires are kept as raw text with no date parsing. Equals and
        /// IsSimilar compare the exact strings, so one instant written with two different offsets
        /// counts as a difference.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("effective", IsNullable=false)]
        public string Effective { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute("onset", IsNullable=false)]
        public string Onset { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute("expires", IsNullable=false)]
        public string Expires { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute("senderName", IsNullable=false)]
        public string SenderName { get; set; }
        
        /// <summary>
        /// Headline is the only text field past Certainty that feeds GetHashCode.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("headline", IsNullable=false)]
        public string Headline { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute("description", IsNullable=false)]
        public string Description { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute("instruction", IsNullable=false)]
        public string Instruction { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute("web", IsNullable=false)]
        public string Web { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute("contact", IsNullable=false)]
        public string Contact { get; set; }
        
        /// <summary>
        /// Parameter items, in document or list order. ReadXml replaces this array only when the
        /// new input holds at least one parameter.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("parameter", IsNullable=false)]
        public Parameter[] Parameter { get; set; }
        
        /// <summary>
        /// Resource items, filled from the scratch list after a read and written with each item's
        /// own WriteXml.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("resource", IsNullable=false)]
        public Resource[] Resource { get; set; }
        
        /// <summary>
        /// Area items. They take part in Equals by position and in IsSimilar by any matching pair.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("area", IsNullable=false)]
        public Area[] Area { get; set; }
        
        /// <summary>
        /// initializeProperties sets up every field and scratch list, so the lists exist before any
        /// ReadXml or FromHashtable call touches them.
        /// </summary>
        public Info() {
            string tag = "::Info";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + tag);
            initializeProperties();
        }
        
        /// <summary>
        /// Reads one info block up to endElementName. The scratch lists are cleared first so items
        /// from an earlier read do not carry over. After the base call, each list that gained items
        /// replaces its array. A list that stays empty leaves its array untouched, so reading a
        /// block with no area into an object that already had areas keeps the old Area array.
        /// </summary>
        public override void ReadXml(XmlReader reader, string endElementName) {
            string tag = "::ReadXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + tag);
            eventCodeList.Clear();
            parameterList.Clear();
            resourceList.Clear();
            areaList.Clear();
            // Any ParseXml calls made while the base class walks the elements append to the lists
            // cleared above.
            base.ReadXml(reader, endElementName);
            // List.ToArray makes a new array, so clearing the list on a later read does not change
            // the array published here.
            if (eventCodeList.Count > 0) {
                EventCode = eventCodeList.ToArray();
            }
            if (parameterList.Count > 0) {
                Parameter = parameterList.ToArray();
            }
            if (resourceList.Count > 0) {
                Resource = resourceList.ToArray();
            }
            if (areaList.Count > 0) {
                Area = areaList.ToArray();
            }
        }
        
        /// <summary>
        /// Writes one info element with its children in a fixed order: the first eight text fields,
        /// then event codes, then the time and text fields, then parameters, resources and areas.
        /// Nested items write their own elements through their WriteXml.
        /// </summary>
        public override void WriteXml(XmlWriter writer) {
            string tag = "::WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + tag);
            // The element opened here is closed by WriteEndElement at the end. An exception in
            // between leaves the writer with the element still open.
            writer.WriteStartElement(Protocol.XML.CAP.Info.XML_info);
            if (Language != null) {
                WriteString(writer, XML_language, Language);
            }
            // These five have no null check, unlike Language above. Their defaults are empty
            // strings rather than null, so a new object still passes them to WriteString.
            WriteString(writer, XML_category, Category);
            WriteString(writer, XML_event, Event);
            if (ResponseType != null) {
                WriteString(writer, XML_responseType, ResponseType);
            }
            WriteString(writer, XML_urgency, Urgency);
            WriteString(writer, XML_severity, Severity);
            WriteString(writer, XML_certainty, Certainty);
            if (Audience != null) {
                WriteString(writer, XML_audience, Audience);
            }
            // A null array writes nothing. A null slot inside a non-null array would throw
            // NullReferenceException at tmp.WriteXml.
            if ((EventCode != null)) {
                for (int index = 0; (index < EventCode.Length); index = (index + 1)) {
                    Protocol.XML.CAP.EventCode tmp = EventCode[index];
                    tmp.WriteXml(writer);
                }
            }
            if (Effective != null) {
                WriteString(writer, XML_effective, Effective);
            }
            if (Onset != null) {
                WriteString(writer, XML_onset, Onset);
            }
            if (Expires != null) {
                WriteString(writer, XML_expires, Expires);
            }
            if (SenderName != null) {
                WriteString(writer, XML_senderName, SenderName);
            }
            if (Headline != null) {
                WriteString(writer, XML_headline, Headline);
            }
            if (Description != null) {
                WriteString(writer, XML_description, Description);
            }
            if (Instruction != null) {
                WriteString(writer, XML_instruction, Instruction);
            }
            if (Web != null) {
                WriteString(writer, XML_web, Web);
            }
            if (Contact != null) {
                WriteString(writer, XML_contact, Contact);
            }
            // Same loop shape as EventCode. Parameters are written in array order after the
            // contact text.
            if ((Parameter != null)) {
                for (int index = 0; (index < Parameter.Length); index = (index + 1)) {
                    Protocol.XML.CAP.Parameter tmp = Parameter[index];
                    tmp.WriteXml(writer);
                }
            }
            // Resources follow parameters. An empty array simply runs the loop zero times.
            if ((Resource != null)) {
                for (int index = 0; (index < Resource.Length); index = (index + 1)) {
                    Protocol.XML.CAP.Resource tmp = Resource[index];
                    tmp.WriteXml(writer);
                }
            }
            // Areas come last before the closing tag.
            if ((Area != null)) {
                for (int index = 0; (index < Area.Length); index = (index + 1)) {
                    Protocol.XML.CAP.Area tmp = Area[index];
                    tmp.WriteXml(writer);
                }
            }
            writer.WriteEndElement();
        }
        
        /// <summary>
        /// Hashtable counterpart of ReadXml, with the same sequence of clearing, delegating and
        /// copying back. The DictionaryEntry overload below does the per-key work for any entries
        /// the base class hands it. Empty lists again leave existing arrays in place.
        /// </summary>
        public override void FromHashtable(System.Collections.Hashtable hashtable) {
            string tag = "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + tag);
            eventCodeList.Clear();
            parameterList.Clear();
            resourceList.Clear();
            areaList.Clear();
            base.FromHashtable(hashtable);
            if (eventCodeList.Count > 0) {
                EventCode = eventCodeList.ToArray();
            }
            if (parameterList.Count > 0) {
                Parameter = parameterList.ToArray();
            }
            if (resourceList.Count > 0) {
                Resource = resourceList.ToArray();
            }
            if (areaList.Count > 0) {
                Area = areaList.ToArray();
            }
        }
        
        /// <summary>
        /// Returns false for null and for any object that is not an Info. A subclass instance
        /// passes the as cast. Everything else goes to equals for the field-by-field comparison.
        /// </summary>
        public override bool Equals(object obj) {
            string tag = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + tag);
            if (obj == null) {
                return false;
            }
            Info info = obj as Info;
            if (info == null) {
                return false;
            }
            return this.equals(this, info);
        }
        
        /// <summary>
        /// Typed overload that skips the cast. For a non-null Info it gives the same answer as
        /// Equals(object).
        /// </summary>
        public virtual bool Equals(Protocol.XML.CAP.Info value) {
            string tag = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + tag);
            if (value == null) {
                return false;
            }
            return this.equals(this, value);
        }
        
        /// <summary>
        /// Combines seven of the string fields with the usual 17 and 31 multiply-add. It runs
        /// unchecked, so overflow wraps instead of throwing; for example, a null Language gives 17
        /// * 31 + 0 = 527 after the first step. Every field used here is also compared in equals,
        /// so equal objects hash alike. String hash codes are not guaranteed stable across
        /// processes, so the result must not be stored. Because the properties are mutable,
        /// changing one of these seven fields while the object is a dictionary key loses it.
        /// </summary>
        public override int GetHashCode() {
            string tag = "::GetHashCode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + tag);
            unchecked {
                int hash = 17;
                hash = (hash * 31) + ((Language == null) ? 0 : Language.GetHashCode());
                hash = (hash * 31) + ((Category == null) ? 0 : Category.GetHashCode());
                hash = (hash * 31) + ((Event == null) ? 0 : Event.GetHashCode());
                hash = (hash * 31) + ((Urgency == null) ? 0 : Urgency.GetHashCode());
                hash = (hash * 31) + ((Severity == null) ? 0 : Severity.GetHashCode());
                hash = (hash * 31) + ((Certainty == null) ? 0 : Certainty.GetHashCode());
                hash = (hash * 31) + ((Headline == null) ? 0 : Headline.GetHashCode());
                return hash;
            }
        }

        /// <summary>
        /// One-way match. Each string field that is non-null and non-empty here must equal, ordinal
        /// and case-sensitive, the same field on info, and fields left empty here act as wildcards.
        /// Example: if this has only Event "Fire" and info has Event "Fire" plus Language "en", the
        /// result is true. Swapped, the "en" is checked against null, so the result is false.
        /// </summary>
        public bool IsSimilar(Info info) {
            string tag = "::IsSimilar";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + tag);
            if (info == null) {
                return false;
            }
            // string.IsNullOrEmpty makes the empty-string defaults of Category, Event, Urgency,
            // Severity and Certainty count as unset, just like null.
            if (!string.IsNullOrEmpty(Language) && (Language != info.Language)) {
                return false;
            }
            if (!string.IsNullOrEmpty(Category) && (Category != info.Category)) {
                return false;
            }
            if (!string.IsNullOrEmpty(Event) && (Event != info.Event)) {
                return false;
            }
            if (!string.IsNullOrEmpty(ResponseType) && (ResponseType != info.ResponseType)) {
                return false;
            }
            if (!string.IsNullOrEmpty(Urgency) && (Urgency != info.Urgency)) {
                return false;
            }
            if (!string.IsNullOrEmpty(Severity) && (Severity != info.Severity)) {
                return false;
            }
            if (!string.IsNullOrEmpty(Certainty) && (Certainty != info.Certainty)) {
                return false;
            }
            if (!string.IsNullOrEmpty(Audience) && (Audience != info.Audience)) {
                return false;
            }
            if (!string.IsNullOrEmpty(Effective) && (Effective != info.Effective)) {
                return false;
            }
            if (!string.IsNullOrEmpty(Onset) && (Onset != info.Onset)) {
                return false;
            }
            if (!string.IsNullOrEmpty(Expires) && (Expires != info.Expires)) {
                return false;
            }
            if (!string.IsNullOrEmpty(SenderName) && (SenderName != info.SenderName)) {
                return false;
            }
            if (!string.IsNullOrEmpty(Headline) && (Headline != info.Headline)) {
                return false;
            }
            if (!string.IsNullOrEmpty(Description) && (Description != info.Description)) {
                return false;
            }
            if (!string.IsNullOrEmpty(Instruction) && (Instruction != info.Instruction)) {
                return false;
            }
            if (!string.IsNullOrEmpty(Web) && (Web != info.Web)) {
                return false;
            }
            if (!string.IsNullOrEmpty(Contact) && (Contact != info.Contact)) {
                return false;
            }
            // For each nested array that has elements here, info must have a non-null array, and
            // at least one pair of one of info's items and one of ours must pass
            // EventCode.IsSimilar. A single matching pair is enough. An info array of length zero
            // yields no pairs, so the result is false.
            if ((EventCode != null) && (EventCode.Length != 0)) {
                if ((info.EventCode == null)) {
                    return false;
                }
                bool match = false;
                for (int index1 = 0; (index1 < info.EventCode.Length); index1 = (index1 + 1)) {
                    for (int index2 = 0; (index2 < EventCode.Length); index2 = (index2 + 1)) {
                        if (EventCode[index2].IsSimilar(info.EventCode[index1])) {
                            match = true;
                            // Setting index2 past the end and breaking both stop only the inner
                            // loop. The outer loop keeps going, but once match is true it is never
                            // reset.
                            index2 = EventCode.Length;
                            break;
                        }
                    }
                }
                if (!match) {
                    return false;
                }
            }
            // Same any-pair rule for parameters, using Parameter.IsSimilar.
            if ((Parameter != null) && (Parameter.Length != 0)) {
                if ((info.Parameter == null)) {
                    return false;
                }
                bool match = false;
                for (int index1 = 0; (index1 < info.Parameter.Length); index1 = (index1 + 1)) {
                    for (int index2 = 0; (index2 < Parameter.Length); index2 = (index2 + 1)) {
                        if (Parameter[index2].IsSimilar(info.Parameter[index1])) {
                            match = true;
                            index2 = Parameter.Length;
                            break;
                        }
                    }
                }
                if (!match) {
                    return false;
                }
            }
            // Same any-pair rule for resources.
            if ((Resource != null) && (Resource.Length != 0)) {
                if ((info.Resource == null)) {
                    return false;
                }
                bool match = false;
                for (int index1 = 0; (index1 < info.Resource.Length); index1 = (index1 + 1)) {
                    for (int index2 = 0; (index2 < Resource.Length); index2 = (index2 + 1)) {
                        if (Resource[index2].IsSimilar(info.Resource[index1])) {
                            match = true;
                            index2 = Resource.Length;
                            break;
                        }
                    }
                }
                if (!match) {
                    return false;
                }
            }
            // Same any-pair rule for areas. After all four arrays pass, the method returns true.
            if ((Area != null) && (Area.Length != 0)) {
                if ((info.Area == null)) {
                    return false;
                }
                bool match = false;
                for (int index1 = 0; (index1 < info.Area.Length); index1 = (index1 + 1)) {
                    for (int index2 = 0; (index2 < Area.Length); index2 = (index2 + 1)) {
                        if (Area[index2].IsSimilar(info.Area[index1])) {
                            match = true;
                            index2 = Area.Length;
                            break;
                        }
                    }
                }
                if (!match) {
                    return false;
                }
            }
            return true;
        }
        
        /// <summary>
        /// Explains an IsSimilar result. It runs the same one-way checks and appends the property
        /// name and a comma for each check that fails, then drops the final comma. Example: this
        /// has Language "en" and Event "Fire", and info has Language "de" and Event "Fire". diff
        /// becomes "Language," and the result is "Language".
        /// </summary>
        public string GetDifferences(Info info) {
            string tag = "::GetDifferences";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + tag);
            // With no object to compare against, it returns this object's ToString() text instead
            // of a list of names.
            if (info == null) {
                return this.ToString();
            }
            string diff = string.Empty;
            // Same condition as IsSimilar, so a field left empty here never shows up as a
            // difference.
            if (!string.IsNullOrEmpty(Language) && (Language != info.Language)) {
                diff += "Language,";
            }
            if (!string.IsNullOrEmpty(Category) && (Category != info.Category)) {
                diff += "Category,";
            }
            if (!string.IsNullOrEmpty(Event) && (Event != info.Event)) {
                diff += "Event,";
            }
            if (!string.IsNullOrEmpty(ResponseType) && (ResponseType != info.ResponseType)) {
                diff += "ResponseType,";
            }
            if (!string.IsNullOrEmpty(Urgency) && (Urgency != info.Urgency)) {
                diff += "Urgency,";
            }
            if (!string.IsNullOrEmpty(Severity) && (Severity != info.Severity)) {
                diff += "Severity,";
            }
            if (!string.IsNullOrEmpty(Certainty) && (Certainty != info.Certainty)) {
                diff += "Certainty,";
            }
            if (!string.IsNullOrEmpty(Audience) && (Audience != info.Audience)) {
                diff += "Audience,";
            }
            if (!string.IsNullOrEmpty(Effective) && (Effective != info.Effective)) {
                diff += "Effective,";
            }
            if (!string.IsNullOrEmpty(Onset) && (Onset != info.Onset)) {
                diff += "Onset,";
            }
            if (!string.IsNullOrEmpty(Expires) && (Expires != info.Expires)) {
                diff += "Expires,";
            }
            if (!string.IsNullOrEmpty(SenderName) && (SenderName != info.SenderName)) {
                diff += "SenderName,";
            }
            if (!string.IsNullOrEmpty(Headline) && (Headline != info.Headline)) {
                diff += "Headline,";
            }
            if (!string.IsNullOrEmpty(Description) && (Description != info.Description)) {
                diff += "Description,";
            }
            if (!string.IsNullOrEmpty(Instruction) && (Instruction != info.Instruction)) {
                diff += "Instruction,";
            }
            if (!string.IsNullOrEmpty(Web) && (Web != info.Web)) {
                diff += "Web,";
            }
            if (!string.IsNullOrEmpty(Contact) && (Contact != info.Contact)) {
                diff += "Contact,";
            }
            // If info lacks event codes, only the name is added. If no pair matches, the text gets
            // "EventCode:" followed by EventCode.GetDifferences for every pair, joined with no
            // separator, in whatever form EventCode produces.
            if ((EventCode != null) && (EventCode.Length != 0)) {
                if ((info.EventCode == null)) {
                    diff += "EventCode,";
                }
                else {
                    bool match = false;
                    for (int index1 = 0; (index1 < info.EventCode.Length); index1 = (index1 + 1)) {
                        for (int index2 = 0; (index2 < EventCode.Length); index2 = (index2 + 1)) {
                            if (EventCode[index2].IsSimilar(info.EventCode[index1])) {
                                match = true;
                                index2 = EventCode.Length;
                                break;
                            }
                        }
                    }
                    if (!match) {
                        diff += "EventCode:";
                        for (int index1 = 0; (index1 < info.EventCode.Length); index1 = (index1 + 1)) {
                            for (int index2 = 0; (index2 < EventCode.Length); index2 = (index2 + 1)) {
                                diff += EventCode[index2].GetDifferences(info.EventCode[index1]);
                            }
                        }
                    }
                }
            }
            // Parameter and Resource mismatches add only the property name, without per-item
            // detail.
            if ((Parameter != null) && (Parameter.Length != 0)) {
                if ((info.Parameter == null)) {
                    diff += "Parameter,";
                }
                else {
                    bool match = false;
                    for (int index1 = 0; (index1 < info.Parameter.Length); index1 = (index1 + 1)) {
                        for (int index2 = 0; (index2 < Parameter.Length); index2 = (index2 + 1)) {
                            if (Parameter[index2].IsSimilar(info.Parameter[index1])) {
                                match = true;
                                index2 = Parameter.Length;
                                break;
                            }
                        }
                    }
                    if (!match) {
                        diff += "Parameter,";
                    }
                }
            }
            if ((Resource != null) && (Resource.Length != 0)) {
                if ((info.Resource == null)) {
                    diff += "Resource,";
                }
                else {
                    bool match = false;
                    for (int index1 = 0; (index1 < info.Resource.Length); index1 = (index1 + 1)) {
                        for (int index2 = 0; (index2 < Resource.Length); index2 = (index2 + 1)) {
                            if (Resource[index2].IsSimilar(info.Resource[index1])) {
                                match = true;
                                index2 = Resource.Length;
                                break;
                            }
                        }
                    }
                    if (!match) {
                        diff += "Resource,";
                    }
                }
            }
            if ((Area != null) && (Area.Length != 0)) {
                if ((info.Area == null)) {
                    diff += "Area,";
                }
                else {
                    bool match = false;
                    for (int index1 = 0; (index1 < info.Area.Length); index1 = (index1 + 1)) {
                        for (int index2 = 0; (index2 < Area.Length); index2 = (index2 + 1)) {
                            if (Area[index2].IsSimilar(info.Area[index1])) {
                                match = true;
                                index2 = Area.Length;
                                break;
                            }
                        }
                    }
                    // Area mismatches add each pair's own difference text followed by a comma,
                    // with no "Area" label. With two areas here and three on info, that makes six
                    // entries. An info.Area array of length zero adds nothing at all.
                    if (!match) {
                        for (int index1 = 0; (index1 < info.Area.Length); index1 = (index1 + 1)) {
                            for (int index2 = 0; (index2 < Area.Length); index2 = (index2 + 1)) {
                                diff += (Area[index2].GetDifferences(info.Area[index1]) + ",");
                            }
                        }
                    }
                }
            }
            // An empty string means no check added any text.
            if (string.IsNullOrEmpty(diff)) {
                return string.Empty;
            }
            // Only a trailing comma is trimmed, so "Language,Event," becomes "Language,Event".
            // Text that ends in anything else is returned unchanged, such as a bare "EventCode:"
            // whose item differences were all empty.
            if ((diff.LastIndexOf(',') == (diff.Length - 1))) {
                return diff.Substring(0, diff.LastIndexOf(','));
            }
            return diff;
        }
        
        /// <summary>
        /// Handles the element the reader is on, chosen by reader.Name. Scalar elements are read
        /// with GetXmlText and assigned. Each eventCode, parameter, resource and area element is
        /// read into a new object and appended to its scratch list. The info tag itself is only
        /// traced. A repeated scalar element overwrites the earlier value, while repeated nested
        /// elements pile up in document order.
        /// </summary>
        protected override void ParseXml(XmlReader reader) {
            string tag = "::ParseXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + tag);
            string name = reader.Name;
            switch (name) {
                // Nothing to store for the block's own tag, so this case only traces and returns.
                case XML_info:
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + tag 
                                    + (":info " 
                                    + reader.Value));
                    return;
                case XML_language:
                    // The text replaces the default set in initializeProperties. If the element
                    // appears twice, only the last value is kept.
                    Language = GetXmlText(reader);
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + tag 
                                    + (":Language " 
                                    + Language));
                    return;
                case XML_category:
                    Category = GetXmlText(reader);
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + tag 
                                    + (":Category " 
                                    + Category));
                    return;
                case XML_event:
                    Event = GetXmlText(reader);
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + tag 
                                    + (":Event " 
                                    + Event));
                    return;
                case XML_responseType:
                    ResponseType = GetXmlText(reader);
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + tag 
                                    + (":ResponseType " 
                                    + ResponseType));
                    return;
                case XML_urgency:
                    Urgency = GetXmlText(reader);
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + tag 
                                    + (":Urgency " 
                                    + Urgency));
                    return;
                case XML_severity:
                    Severity = GetXmlText(reader);
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + tag 
                                    + (":Severity " 
                                    + Severity));
                    return;
                case XML_certainty:
                    Certainty = GetXmlText(reader);
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + tag 
                                    + (":Certainty " 
                                    + Certainty));
                    return;
                case XML_audience:
                    Audience = GetXmlText(reader);
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + tag 
                                    + (":Audience " 
                                    + Audience));
                    return;
                // Braces give each nested case its own scope, so the local named item can be
                // declared again in the later cases. The new EventCode reads its own subtree from
                // the reader before it is queued.
                case XML_eventCode: {
                    EventCode item = new EventCode();
                    item.ReadXml(reader);
                    eventCodeList.Add(item);
                    return;
                }
                case XML_effective:
                    Effective = GetXmlText(reader);
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + tag 
                                    + (":Effective " 
                                    + Effective));
                    return;
                case XML_onset:
                    Onset = GetXmlText(reader);
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + tag 
                                    + (":Onset " 
                                    + Onset));
                    return;
                case XML_expires:
                    Expires = GetXmlText(reader);
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + tag 
                                    + (":Expires " 
                                    + Expires));
                    return;
                case XML_senderName:
                    SenderName = GetXmlText(reader);
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + tag 
                                    + (":SenderName " 
                                    + SenderName));
                    return;
                case XML_headline:
                    Headline = GetXmlText(reader);
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + tag 
                                    + (":Headline " 
                                    + Headline));
                    return;
                case XML_description:
                    Description = GetXmlText(reader);
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + tag 
                                    + (":Description " 
                                    + Description));
                    return;
                case XML_instruction:
                    Instruction = GetXmlText(reader);
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + tag 
                                    + (":Instruction " 
                                    + Instruction));
                    return;
                case XML_web:
                    Web = GetXmlText(reader);
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + tag 
                                    + (":Web " 
                                    + Web));
                    return;
                case XML_contact:
                    Contact = GetXmlText(reader);
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + tag 
                                    + (":Contact " 
                                    + Contact));
                    return;
                // Parameters are gathered the same way. ReadXml or the caller turns the list into
                // the Parameter array.
                case XML_parameter: {
                    Parameter item = new Parameter();
                    item.ReadXml(reader);
                    parameterList.Add(item);
                    return;
                }
                // Matched by a literal rather than a constant. It must agree with the "resource"
                // key used in ToHashtable and FromHashtable.
                case "resource": {
                    Resource item = new Resource();
                    item.ReadXml(reader);
                    resourceList.Add(item);
                    return;
                }
                case "area": {
                    Area item = new Area();
                    item.ReadXml(reader);
                    areaList.Add(item);
                    return;
                }
                // Unrecognised element names are traced as errors and ignored, so an extra or
                // misspelled element is dropped without failing the read.
                default:
                    Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + tag 
                                        + (": " + reader.Name));
                    return;
            }
        }
        
        /// <summary>
        /// Fills the caller's hashtable with one entry per present field, using the XML element
        /// names as keys. Nested arrays become ArrayLists of each item's own hashtable.
        /// Hashtable.Add throws ArgumentException on a key that is already present, so the table
        /// must not already hold any of these names. Unlike WriteXml, this also skips empty nested
        /// arrays, not just null ones.
        /// </summary>
        protected override void ToHashtable(System.Collections.Hashtable hashtable) {
            string tag = "::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + tag);
            if (Language != null) {
                hashtable.Add(XML_language, Language);
            }
            // These five are added even when null. If the DictionaryEntry handler later reads such
            // an entry, it assigns that null instead of keeping the empty-string default.
            hashtable.Add(XML_category, Category);
            hashtable.Add(XML_event, Event);
            if (ResponseType != null) {
                hashtable.Add(XML_responseType, ResponseType);
            }
            hashtable.Add(XML_urgency, Urgency);
            hashtable.Add(XML_severity, Severity);
            hashtable.Add(XML_certainty, Certainty);
            if (Audience != null) {
                hashtable.Add(XML_audience, Audience);
            }
            if ((EventCode != null) && (EventCode.Length != 0)) {
                // Each item's parameterless ToHashtable result becomes one ArrayList element, in
                // array order. This is the shape the eventCode case in
                // FromHashtable(DictionaryEntry) expects back.
                System.Collections.ArrayList itemList = new System.Collections.ArrayList();
                foreach (Protocol.XML.CAP.EventCode item in EventCode) {
                    itemList.Add(item.ToHashtable());
                }
                hashtable.Add(XML_eventCode, itemList);
            }
            if ((Effective != null)) {
                hashtable.Add(XML_effective, Effective);
            }
            if ((Onset != null)) {
                hashtable.Add(XML_onset, Onset);
            }
            if ((Expires != null)) {
                hashtable.Add(XML_expires, Expires);
            }
            if ((SenderName != null)) {
                hashtable.Add(XML_senderName, SenderName);
            }
            if ((Headline != null)) {
                hashtable.Add(XML_headline, Headline);
            }
            if ((Description != null)) {
                hashtable.Add(XML_description, Description);
            }
            if ((Instruction != null)) {
                hashtable.Add(XML_instruction, Instruction);
            }
            if ((Web != null)) {
                hashtable.Add(XML_web, Web);
            }
            if ((Contact != null)) {
                hashtable.Add(XML_contact, Contact);
            }
            if ((Parameter != null) && (Parameter.Length != 0)) {
                System.Collections.ArrayList itemList = new System.Collections.ArrayList();
                foreach (Protocol.XML.CAP.Parameter item in Parameter) {
                    itemList.Add(item.ToHashtable());
                }
                hashtable.Add(XML_parameter, itemList);
            }
            if ((Resource != null) && (Resource.Length != 0)) {
                System.Collections.ArrayList itemList = new System.Collections.ArrayList();
                foreach (Protocol.XML.CAP.Resource item in Resource) {
                    itemList.Add(item.ToHashtable());
                }
                // Literal key, matching the "resource" case label when reading.
                hashtable.Add("resource", itemList);
            }
            if ((Area != null) && (Area.Length != 0)) {
                System.Collections.ArrayList itemList = new System.Collections.ArrayList();
                foreach (Protocol.XML.CAP.Area item in Area) {
                    itemList.Add(item.ToHashtable());
                }
                // Literal key, matching the "area" case label when reading.
                hashtable.Add("area", itemList);
            }
        }
        
        /// <summary>
        /// Applies one key/value pair, mirroring ParseXml. String keys set the matching property.
        /// List keys expect an ArrayList of Hashtables, and each one becomes a new item appended to
        /// the scratch list. The key must be a string and scalar values must be strings or null, or
        /// the cast throws InvalidCastException. A list key whose value is null throws
        /// NullReferenceException at the foreach.
        /// </summary>
        protected override void FromHashtable(System.Collections.DictionaryEntry entry) {
            string tag = "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + tag);
            string key = ((string)(entry.Key));
            switch (key) {
                // The block's own name carries nothing to store. The value is cast to string only
                // for the trace, so a non-string value here still throws.
                case XML_info:
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + tag 
                                    + (":info " 
                                    + ((string)(entry.Value))));
                    break;
                case XML_language:
                    Language = ((string)(entry.Value));
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + tag 
                                    + (":Language " 
                                    + Language));
                    break;
                case XML_category:
                    Category = ((string)(entry.Value));
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + tag 
                                    + (":Category " 
                                    + Category));
                    break;
                case XML_event:
                    Event = ((string)(entry.Value));
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + tag 
                                    + (":Event " 
                                    + Event));
                    break;
                case XML_responseType:
                    ResponseType = ((string)(entry.Value));
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + tag 
                                    + (":ResponseType " 
                                    + ResponseType));
                    break;
                case XML_urgency:
                    Urgency = ((string)(entry.Value));
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + tag 
                                    + (":Urgency " 
                                    + Urgency));
                    break;
                case XML_severity:
                    Severity = ((string)(entry.Value));
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + tag 
                                    + (":Severity " 
                                    + Severity));
                    break;
                case XML_certainty:
                    Certainty = ((string)(entry.Value));
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + tag 
                                    + (":Certainty " 
                                    + Certainty));
                    break;
                case XML_audience:
                    Audience = ((string)(entry.Value));
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + tag 
                                    + (":Audience " 
                                    + Audience));
                    break;
                case XML_eventCode: {
                    // Items are appended, not replaced. The public FromHashtable clears this list
                    // first, but calling this overload outside that sequence adds to whatever is
                    // already queued.
                    System.Collections.ArrayList itemList = ((System.Collections.ArrayList)(entry.Value));
                    foreach (object item in itemList) {
                        if ((item is System.Collections.Hashtable)) {
                            EventCode eventCode = new EventCode();
                            eventCode.FromHashtable(((System.Collections.Hashtable)(item)));
                            eventCodeList.Add(eventCode);
                        }
                        else {
                            // An element that is not a Hashtable is traced and skipped. The rest
                            // of the list is still read.
                            Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + tag);
                        }
                    }
                    break;
                }
                case XML_effective:
                    Effective = ((string)(entry.Value));
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + tag 
                                    + (":Effective " 
                                    + Effective));
                    break;
                case XML_onset:
                    Onset = ((string)(entry.Value));
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + tag 
                                    + (":Onset " 
                                    + Onset));
                    break;
                case XML_expires:
                    Expires = ((string)(entry.Value));
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + tag 
                                    + (":Expires " 
                                    + Expires));
                    break;
                case XML_senderName:
                    SenderName = ((string)(entry.Value));
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + tag 
                                    + (":SenderName " 
                                    + SenderName));
                    break;
                case XML_headline:
                    Headline = ((string)(entry.Value));
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + tag 
                                    + (":Headline " 
                                    + Headline));
                    break;
                case XML_description:
                    Description = ((string)(entry.Value));
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + tag 
                                    + (":Description " 
                                    + Description));
                    break;
                case XML_instruction:
                    Instruction = ((string)(entry.Value));
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + tag 
                                    + (":Instruction " 
                                    + Instruction));
                    break;
                case XML_web:
                    Web = ((string)(entry.Value));
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + tag 
                                    + (":Web " 
                                    + Web));
                    break;
                case XML_contact:
                    Contact = ((string)(entry.Value));
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + tag 
                                    + (":Contact " 
                                    + Contact));
                    break;
                case XML_parameter: {
                    // Same pattern for parameters. A value that is not an ArrayList throws
                    // InvalidCastException before any item is read.
                    System.Collections.ArrayList itemList = ((System.Collections.ArrayList)(entry.Value));
                    foreach (object item in itemList) {
                        if ((item is System.Collections.Hashtable)) {
                            Parameter parameter = new Parameter();
                            parameter.FromHashtable(((System.Collections.Hashtable)(item)));
                            parameterList.Add(parameter);
                        }
                        else {
                            Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + tag);
                        }
                    }
                    break;
                }
                // Literal key, which must match the "resource" key written by ToHashtable.
                case "resource": {
                    System.Collections.ArrayList itemList = ((System.Collections.ArrayList)(entry.Value));
                    foreach (object item in itemList) {
                        if ((item is System.Collections.Hashtable)) {
                            Resource resource = new Resource();
                            resource.FromHashtable(((System.Collections.Hashtable)(item)));
                            resourceList.Add(resource);
                        }
                        else {
                            Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + tag);
                        }
                    }
                    break;
                }
                // Literal key, which must match the "area" key written by ToHashtable.
                case "area": {
                    System.Collections.ArrayList itemList = ((System.Collections.ArrayList)(entry.Value));
                    foreach (object item in itemList) {
                        if ((item is System.Collections.Hashtable)) {
                            Area area = new Area();
                            area.FromHashtable(((System.Collections.Hashtable)(item)));
                            areaList.Add(area);
                        }
                        else {
                            Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + tag);
                        }
                    }
                    break;
                }
                // Unknown keys are traced and ignored, so extra entries in the table do not stop
                // the rest from loading.
                default:
                    Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + tag 
                                    + (": " + key));
                    break;
            }
        }
        
        /// <summary>
        /// Sets the starting state: four empty scratch lists, the end-element name for reading,
        /// empty strings for Category, Event, Urgency, Severity and Certainty, and null for every
        /// other property and array. The split between empty and null decides what WriteXml and
        /// ToHashtable send for a new object. IsSimilar treats both as unset.
        /// </summary>
        private void initializeProperties() {
            string tag = "::initializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + tag);
            eventCodeList = new System.Collections.Generic.List<EventCode>();
            parameterList = new System.Collections.Generic.List<Parameter>();
            resourceList = new System.Collections.Generic.List<Resource>();
            areaList = new System.Collections.Generic.List<Area>();
            // ReadXmlEndElementName is inherited. It is set to the info tag name so reading and
            // the block's own tag agree.
            ReadXmlEndElementName = XML_info;
            Language = null;
            Category = string.Empty;
            Event = string.Empty;
            ResponseType = null;
            Urgency = string.Empty;
            Severity = string.Empty;
            Certainty = string.Empty;
            Audience = null;
            EventCode = null;
            Effective = null;
            Onset = null;
            Expires = null;
            SenderName = null;
            Headline = null;
            Description = null;
            Instruction = null;
            Web = null;
            Contact = null;
            Parameter = null;
            Resource = null;
            Area = null;
        }
        
        /// <summary>
        /// Field-by-field equality behind both Equals overloads. Every string is compared with ==,
        /// which is ordinal and case-sensitive and treats null and "" as different, so an object
        /// with Category null does not equal a fresh one whose Category is empty. Nested arrays
        /// must both be null, or have the same length with equal items at the same positions.
        /// Reordering the areas makes two otherwise identical objects unequal.
        /// </summary>
        private bool equals(Info a, Info b) {
            string tag = "::equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + tag);
            if (((a == null) 
                        && (b == null))) {
                return true;
            }
            if (((a == null) 
                        || (b == null))) {
                return false;
            }
            // The first differing field ends the comparison, so the order of these checks affects
            // only speed, not the result.
            if ((a.Language != b.Language)) {
                return false;
            }
            if ((a.Category != b.Category)) {
                return false;
            }
            if ((a.Event != b.Event)) {
                return false;
            }
            if ((a.ResponseType != b.ResponseType)) {
                return false;
            }
            if ((a.Urgency != b.Urgency)) {
                return false;
            }
            if ((a.Severity != b.Severity)) {
                return false;
            }
            if ((a.Certainty != b.Certainty)) {
                return false;
            }
            if ((a.Audience != b.Audience)) {
                return false;
            }
            if ((a.Effective != b.Effective)) {
                return false;
            }
            if ((a.Onset != b.Onset)) {
                return false;
            }
            if ((a.Expires != b.Expires)) {
                return false;
            }
            if ((a.SenderName != b.SenderName)) {
                return false;
            }
            if ((a.Headline != b.Headline)) {
                return false;
            }
            if ((a.Description != b.Description)) {
                return false;
            }
            if ((a.Instruction != b.Instruction)) {
                return false;
            }
            if ((a.Web != b.Web)) {
                return false;
            }
            if ((a.Contact != b.Contact)) {
                return false;
            }
            // Null and empty arrays are distinct here, so a null EventCode never equals one of
            // length zero.
            if (((a.EventCode == null) 
                        && (b.EventCode != null))) {
                return false;
            }
            if (((a.EventCode != null) 
                        && (b.EventCode == null))) {
                return false;
            }
            if (((a.EventCode != null) 
                        && (b.EventCode != null))) {
                if ((a.EventCode.Length != b.EventCode.Length)) {
                    return false;
                }
                for (int index = 0; (index < a.EventCode.Length); index = (index + 1)) {
                    if ((false == a.EventCode[index].Equals(((Code)(b.EventCode[index]))))) {
                        return false;
                    }
                }
            }
            if (((a.Parameter == null) 
                        && (b.Parameter != null))) {
                return false;
            }
            if (((a.Parameter != null) 
                        && (b.Parameter == null))) {
                return false;
            }
            if (((a.Parameter != null) 
                        && (b.Parameter != null))) {
                if ((a.Parameter.Length != b.Parameter.Length)) {
                    return false;
                }
                for (int index = 0; (index < a.Parameter.Length); index = (index + 1)) {
                    if ((false == a.Parameter[index].Equals(((Code)(b.Parameter[index]))))) {
                        return false;
                    }
                }
            }
            if (((a.Resource == null) 
                        && (b.Resource != null))) {
                return false;
            }
            if (((a.Resource != null) 
                        && (b.Resource == null))) {
                return false;
            }
            if (((a.Resource != null) 
                        && (b.Resource != null))) {
                if ((a.Resource.Length != b.Resource.Length)) {
                    return false;
                }
                for (int index = 0; (index < a.Resource.Length); index = (index + 1)) {
                    // Resource and Area items are compared with their own Equals, position by
                    // position.
                    if ((false == a.Resource[index].Equals(b.Resource[index]))) {
                        return false;
                    }
                }
            }
            if (((a.Area == null) 
                        && (b.Area != null))) {
                return false;
            }
            if (((a.Area != null) 
                        && (b.Area == null))) {
                return false;
            }
            if (((a.Area != null) 
                        && (b.Area != null))) {
                if ((a.Area.Length != b.Area.Length)) {
                    return false;
                }
                for (int index = 0; (index < a.Area.Length); index = (index + 1)) {
                    if ((false == a.Area[index].Equals(b.Area[index]))) {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
