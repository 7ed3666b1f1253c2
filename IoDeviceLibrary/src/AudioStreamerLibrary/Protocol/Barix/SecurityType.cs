using System;
using System.Collections;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
using System.Diagnostics;
using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix
{
  // from live requests, namespace implicitly uses http://exstreamer/security.dft

  // commands are described by [XmlRootAttribute()]
  // properties are described by [XmlElementAttribute("xxx", IsNullable = true)]
  // - for list items: [XmlArray("xxx")] [XmlArrayItem("yyy", IsNullable = false)]

  // XmlElement.IsNullable indicates the behavior when false, and the value is null:
  // - true  = generate an empty element tag with an attribute: xsi:nil="true"
  // - false = do not generate the XML at all
  // an element can be defined as nillable in the schema, but the IsNullable flag decides if the serializer can generate it or not
  // so, it is safer to always set IsNullable to true

  // the XmlAnyElementAttribute and XmlAnyAttributeAttribute attributes 
  // allow you to preserve unknown elements and attributes encountered by the serializer
  // [XmlAnyElementAttribute], [XmlAnyAttributeAttribute]

  // XmlArrayAttribute, XmlArrayItemAttribute, XmlAnyElementAttribute are mutually exclusive.

  // if the Order is not specified then the elements from the schema can not appear more than one time in the class
  // if Order is set then the elements can appear as singles or element collections
  // Order can be specified for any mix of elements, but if 
  // - XmlAnyElements is specified then XmlElements and XmlArray are ignored
  // - XmlElements is specified then XmlArray are ignored but not XmlAnyElements
  // [XmlElementAttribute(Order)]
  // [XmlArrayAttribute(Order)]
  // [XmlAnyElementAttribute(Order)]

  // what follows is a collection of XML command and property information
  // which is then used to build the message based on the user input
  // all derived from the WSDL pages on the actual devices

  //120.17.GETSECURITY, SETSECURITY
  // 4. get current security settings
  //<SECURITY>
  //  <SETTINGS>value</SETTINGS>
  //  <USERAGENT>value</USERAGENT>
  //  <PASSWORD>value</PASSWORD>
  //</SECURITY>
  //
  //Response:
  //<SECURITY_RESULT/>
  [XmlRootAttribute("SECURITY", Namespace = "", IsNullable = true)]
  [ComVisible(false)]
  public class SecurityType
  {
    /// <summary>
    /// Prefix for every trace message written by this class.
    /// </summary>
    private const string className = "SecurityType";

    // values
    // namespace = ""
    // element.name = "SECURITY"
    // choice.maxoccurs
    // choice.name

    // element using default namespace of complexType within xmlns="..."
    public const string XML_SECURITY = "SECURITY";

    // field names
    // field.name
    private const string XML_SETTINGS = "SETTINGS";
    /// <summary>
    /// The names must match the device's SECURITY child elements exactly. They drive both parsing
    /// and serialization.
    /// </summary>
    private const string XML_USERAGENT = "USERAGENT";
    private const string XML_PASSWORD = "PASSWORD";

    // properties
    [XmlElementAttribute(XML_SETTINGS, IsNullable = true)]
    public string Settings { get; set; }
    /// <summary>
    /// IsNullable = true writes a null value as xsi:nil="true" instead of leaving the element out.
    /// </summary>
    [XmlElementAttribute(XML_USERAGENT, IsNullable = true)]
    public string UserAgent { get; set; }
    [XmlElementAttribute(XML_PASSWORD, IsNullable = true)]
    public string Password { get; set; }



    //------------------------------------------------------------------
    // constructors
    //------------------------------------------------------------------
    // deserialization requires a default constructor taking no parameters
    public SecurityType()
      : base()
    {
      const string method = "::SecurityType()";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceEvents.Detail, className + method);

      // All three values start as "", so an unset field serializes as an empty element.
      initializeProperties();
    }
    // parse the XML for the properties
    public SecurityType(XElement element)
      : base()
    {
      const string method = "::SecurityType(XElement)";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceEvents.Detail, className + method);

      // Defaults come first, so a field missing from the response reads as "".
      initializeProperties();

      foreach (var item in element.Elements())
      {
        // Matching is by local name only. If an element is repeated, the last one wins.
        switch (item.Name.LocalName)
        {
          case XML_SETTINGS:
            Settings = item.Value;
            break;
          case XML_USERAGENT:
            // XElement.Value gives "" for an empty element and never null.
            UserAgent = item.Value;
            break;
          case XML_PASSWORD:
            Password = item.Value;
            break;
          default:
            // Unrecognised children are only traced at Information level.
            Debugging.TRACE_EVENT(TraceEventType.Information, (int)Debugging.TraceEvents.General, className + method + ": unknown XML element: " + item.Name.LocalName);
            break;
        }
      }
    }
    //------------------------------------------------------------------
    // public methods
    //------------------------------------------------------------------
    public override string ToString()
    {
      const string method = "::ToString";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceEvents.Detail, className + method);

      // Prints Settings, UserAgent and Password in that order with commas between them. Empty
      // values print as nothing, for example "a,,".
      return Settings + ","
           + UserAgent + ","
           + Password;
    }
    /// <summary>
    /// Value equality over the three fields. Null or another type gives false.
    /// </summary>
    public override bool Equals(object obj)
    {
      const string method = "::Equals";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceEvents.Detail, className + method);

      if (obj == null)
      {
        return false;
      }
      SecurityType entry = obj as SecurityType;
      if (entry == null)
      {
        return false;
      }

      return equals(this, entry);
    }

    // IEquatable<T>
    public virtual bool Equals(SecurityType value)
    {
      // Typed overload. A null argument gives false.
      const string method = "::Equals";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceEvents.Detail, className + method);

      if (value == null)
      {
        return false;
      }
      return equals(this, value);
    }
    // used with hashed collections
    public override int GetHashCode()
    {
      const string method = "::GetHashCode";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceEvents.Detail, className + method);

      // Returns a hash of the field values, consistent with Equals.
      int hash = 17;
      hash = hash * 31 + (Settings == null ? 0 : Settings.GetHashCode());
      hash = hash * 31 + (UserAgent == null ? 0 : UserAgent.GetHashCode());
      hash = hash * 31 + (Password == null ? 0 : Password.GetHashCode());
      return hash;
    }
    // for backup, return elements and/or properties and the values that are different THIS compared with the supplied value
    public Hashtable GetDifferences(SecurityType data)
    {
      const string method = "::GetDifferences";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceEvents.Detail, className + method);

      // Keys are the property names. Values are this instance's values for fields that differ.
      Hashtable list = new Hashtable();
      if (data == null)
      {
        // A null argument becomes an all-empty instance, so every non-empty field is listed, the
        // password included.
        data = new SecurityType();
      }
      // Ordinal inequality; null and "" count as different.
      if (Settings != data.Settings)
      {
        list.Add("Settings", Settings);
      }
      if (UserAgent != data.UserAgent)
      {
        list.Add("UserAgent", UserAgent);
      }
      if (Password != data.Password)
      {
        list.Add("Password", Password);
      }
      return list;
    }
    //------------------------------------------------------------------
    // private methods
    //------------------------------------------------------------------
    private void initializeProperties()
    {
      // initialize to empty all non-nullable properties, otherwise they will not be output by the serializer
      // this is OK for getting the XML/SOAP created properly, 
      // but if the command requires a set of values then the Exstreame device will use the empty ones to update too
      const string method = "::initializeProperties";
      // Every field is "", so a SET always sends all three elements. The device applies the empty
      // ones as well.
      Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceEvents.Detail, className + method);

      // individual command elements
      Settings = string.Empty;
      UserAgent = string.Empty;
      Password = string.Empty;
    }
    /// <summary>
    /// Returns false at the first field that differs.
    /// </summary>
    private bool equals(SecurityType a, SecurityType b)
    {
      const string method = "::Equals";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceEvents.Detail, className + method);

      // handle null
      if (a == null && b == null)
      {
        // Two nulls compare equal, although the public overloads never pass null.
        return true;
      }
      else if (a == null || b == null)
      {
        return false;
      }
      // compare each property
      if (a.Settings != b.Settings)
      {
        // Case-sensitive comparison.
        return false;
      }
      if (a.UserAgent != b.UserAgent)
      {
        return false;
      }
      if (a.Password != b.Password)
      {
        return false;
      }

      return true;
    }
  }
}
