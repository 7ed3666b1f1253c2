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
  // from live requests, namespace implicitly uses http://exstreamer/barixinfo.dft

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

  //120.4.GETIO, SETIO
  //<IO>
  //  <RELAY1>value</RELAY1>
  //  <RELAY2>value</RELAY2>
  //  <RELAY3>value</RELAY3>
  //  <RELAY4>value</RELAY4>
  //  <RELAY5>value</RELAY5>
  //  <RELAY6>value</RELAY6>
  //  <RELAY7>value</RELAY7>
  //  <RELAY8>value</RELAY8>
  //	Optional parameters for some I/O Modules and Accessories: 
  //	<LED>value</LED>
  //</IO>
  //
  //Response:
  //<IO_RESULT/>
  [XmlRootAttribute("IO", Namespace = "", IsNullable = true)]
  [ComVisible(false)]
  public class IoType
  {
    /// <summary>
    /// Prefix for every trace message written by this class, combined with each method's own name.
    /// </summary>
    private const string className = "IoType";

    // values
    // namespace = ""
    // element.name = "IO"
    // choice.maxoccurs
    // choice.name

    // element using default namespace of complexType within xmlns="..."
    public const string XML_IO = "IO";

    // field names
    // field.name
    private const string XML_RELAY1 = "RELAY1";
    /// <summary>
    /// Each RELAY constant must match the element name the device uses, because the XElement
    /// constructor matches on these exact strings and the serializer writes them.
    /// </summary>
    private const string XML_RELAY2 = "RELAY2";
    private const string XML_RELAY3 = "RELAY3";
    private const string XML_RELAY4 = "RELAY4";
    private const string XML_RELAY5 = "RELAY5";
    private const string XML_RELAY6 = "RELAY6";
    private const string XML_RELAY7 = "RELAY7";
    private const string XML_RELAY8 = "RELAY8";

    // properties
    [XmlElementAttribute(XML_RELAY1, IsNullable = true)]
    public string Relay1 { get; set; }
    /// <summary>
    /// IsNullable = true makes a null relay value serialize as an empty element with xsi:nil="true"
    /// instead of being left out.
    /// </summary>
    [XmlElementAttribute(XML_RELAY2, IsNullable = true)]
    public string Relay2 { get; set; }
    [XmlElementAttribute(XML_RELAY3, IsNullable = true)]
    public string Relay3 { get; set; }
    [XmlElementAttribute(XML_RELAY4, IsNullable = true)]
    public string Relay4 { get; set; }
    [XmlElementAttribute(XML_RELAY5, IsNullable = true)]
    public string Relay5 { get; set; }
    [XmlElementAttribute(XML_RELAY6, IsNullable = true)]
    public string Relay6 { get; set; }
    [XmlElementAttribute(XML_RELAY7, IsNullable = true)]
    public string Relay7 { get; set; }
    [XmlElementAttribute(XML_RELAY8, IsNullable = true)]
    public string Relay8 { get; set; }



    //------------------------------------------------------------------
    // constructors
    //------------------------------------------------------------------
    // deserialization requires a default constructor taking no parameters
    public IoType()
      : base()
    {
      const string method = "::IoType()";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceEvents.Detail, className + method);

      // Every relay starts as an empty string, so a relay the device does not return reads as ""
      // rather than null.
      initializeProperties();
    }
    // parse the XML for the properties
    public IoType(XElement element)
      : base()
    {
      const string method = "::IoType(XElement)";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceEvents.Detail, className + method);

      // Defaults are set before parsing, so elements missing from the XML keep the empty string
      // and only the ones present overwrite it.
      initializeProperties();

      // Only direct children are read. Matching uses the local name, so a namespace on the
      // elements does not stop them being recognised.
      foreach (var item in element.Elements())
      {
        string name = item.Name.LocalName;
        // Any other child, such as the optional LED element, is not stored and is only traced. A
        // relay that appears twice keeps the value of the last one.
        switch (name)
        {
          case XML_RELAY1:
            // XElement.Value joins all descendant text, so an empty element gives "" and never
            // null.
            Relay1 = item.Value;
            break;
          case XML_RELAY2:
            Relay2 = item.Value;
            break;
          case XML_RELAY3:
            Relay3 = item.Value;
            break;
          case XML_RELAY4:
            Relay4 = item.Value;
            break;
          case XML_RELAY5:
            Relay5 = item.Value;
            break;
          case XML_RELAY6:
            Relay6 = item.Value;
            break;
          case XML_RELAY7:
            Relay7 = item.Value;
            break;
          case XML_RELAY8:
            Relay8 = item.Value;
            break;
          default:
            // Unknown elements are logged at Information level, not as errors, so extra accessory
            // fields do not stop parsing.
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

      // Gives eight values in relay order with commas between them. Null and empty values both
      // print as nothing, so "1,,0,,,,," has eight fields.
      return Relay1 + ","
           + Relay2 + ","
           + Relay3 + ","
           + Relay4 + ","
           + Relay5 + ","
           + Relay6 + ","
           + Relay7 + ","
           + Relay8;
    }
    /// <summary>
    /// Compares by value through equals(). Any object that is not an IoType, or a null, gives
    /// false.
    /// </summary>
    public override bool Equals(object obj)
    {
      const string method = "::Equals";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceEvents.Detail, className + method);

      if (obj == null)
      {
        return false;
      }
      IoType entry = obj as IoType;
      if (entry == null)
      {
        return false;
      }

      // The as-cast lets a derived type match, so equality is decided only by the eight relay
      // strings.
      return equals(this, entry);
    }

    // IEquatable<T>
    public virtual bool Equals(IoType value)
    {
      // Typed overload that skips the cast. A null argument gives false.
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

      // Returns a hash of the relay values, so instances that compare equal give the same hash.
      return ToString().GetHashCode();
    }
    // for backup, return elements and/or properties and the values that are different THIS compared with the supplied value
    public Hashtable GetDifferences(IoType data)
    {
      const string method = "::GetDifferences";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceEvents.Detail, className + method);

      // Keys are the property names, not the XML element names, and each value is this instance's
      // value. A relay that matches is not added.
      Hashtable list = new Hashtable();
      if (data == null)
      {
        // A null argument is compared against a fresh instance, so every non-empty relay is
        // reported as a difference.
        data = new IoType();
      }
      // The string != operator compares text by ordinal and counts null and "" as different.
      if (Relay1 != data.Relay1)
      {
        // Hashtable.Add throws on a duplicate key. Each key is added at most once, so this cannot
        // fail.
        list.Add("Relay1", Relay1);
      }
      if (Relay2 != data.Relay2)
      {
        list.Add("Relay2", Relay2);
      }
      if (Relay3 != data.Relay3)
      {
        list.Add("Relay3", Relay3);
      }
      if (Relay4 != data.Relay4)
      {
        list.Add("Relay4", Relay4);
      }
      if (Relay5 != data.Relay5)
      {
        list.Add("Relay5", Relay5);
      }
      if (Relay6 != data.Relay6)
      {
        list.Add("Relay6", Relay6);
      }
      if (Relay7 != data.Relay7)
      {
        list.Add("Relay7", Relay7);
      }
      if (Relay8 != data.Relay8)
      {
        list.Add("Relay8", Relay8);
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
      // All eight relays are set to "" so they are written as empty elements and not nil. The
      // device then receives every relay in a SET, including ones the caller did not fill.
      Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceEvents.Detail, className + method);

      // individual command elements
      Relay1 = string.Empty;
      // Each relay is set to "" and not left null, so that element and xsi:nil are never mixed in
      // the output.
      Relay2 = string.Empty;
      Relay3 = string.Empty;
      Relay4 = string.Empty;
      Relay5 = string.Empty;
      Relay6 = string.Empty;
      Relay7 = string.Empty;
      Relay8 = string.Empty;
    }
    /// <summary>
    /// Shared by both public Equals overloads. It returns false at the first relay that differs.
    /// </summary>
    private bool equals(IoType a, IoType b)
    {
      const string method = "::Equals";
      // Traces under the same "::Equals" name as the public overloads, so the trace log does not
      // tell them apart.
      Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceEvents.Detail, className + method);

      // handle null
      if (a == null && b == null)
      {
        // Two nulls count as equal, although the public callers never pass null.
        return true;
      }
      else if (a == null || b == null)
      {
        return false;
      }
      // compare each property
      if (a.Relay1 != b.Relay1)
      {
        // Ordinal string comparison: "ON" and "on" count as different, and so do null and "".
        return false;
      }
      if (a.Relay2 != b.Relay2)
      {
        return false;
      }
      if (a.Relay3 != b.Relay3)
      {
        return false;
      }
      if (a.Relay4 != b.Relay4)
      {
        return false;
      }
      if (a.Relay5 != b.Relay5)
      {
        return false;
      }
      if (a.Relay6 != b.Relay6)
      {
        return false;
      }
      if (a.Relay7 != b.Relay7)
      {
        return false;
      }
      if (a.Relay8 != b.Relay8)
      {
        return false;
      }

      return true;
    }
  }
}
