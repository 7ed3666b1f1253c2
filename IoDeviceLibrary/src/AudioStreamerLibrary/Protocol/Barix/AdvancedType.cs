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
  // from live requests, namespace implicitly uses http://exstreamer/advanced.dft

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

  //120.15.GETADVANCED, SETADVANCED
  // 4. get latest advanced settings
  //<ADVANCED>
  //  <RESETBUTTONFUNCTION>value</RESETBUTTONFUNCTION>
  //  <IRSOURCE>value</IRSOURCE>
  //  <DECODINGSPEEDCORRECTION>value</DECODINGSPEEDCORRECTION>
  //</ADVANCED>
  //
  //Response:
  //<ADVANCED_RESULT/>
  [XmlRootAttribute("ADVANCED", Namespace = "", IsNullable = true)]
  [ComVisible(false)]
  public class AdvancedType
  {
    /// <summary>
    /// Prefix for every trace message written by this class.
    /// </summary>
    private const string className = "AdvancedType";

    // values
    // namespace = ""
    // element.name = "ADVANCED"
    // choice.maxoccurs
    // choice.name

    // element using default namespace of complexType within xmlns="..."
    public const string XML_ADVANCED = "ADVANCED";

    // field names
    // field.name
    private const string XML_RESETBUTTONFUNCTION = "RESETBUTTONFUNCTION";
    /// <summary>
    /// These names must match the device's element names exactly, because the parser and the
    /// serializer both use them.
    /// </summary>
    private const string XML_IRSOURCE = "IRSOURCE";
    private const string XML_DECODINGSPEEDCORRECTION = "DECODINGSPEEDCORRECTION";

    // properties
    [XmlElementAttribute(XML_RESETBUTTONFUNCTION, IsNullable = true)]
    public string ResetButtonFunction { get; set; }
    /// <summary>
    /// IsNullable = true writes a null value as xsi:nil="true" instead of leaving the element out.
    /// </summary>
    [XmlElementAttribute(XML_IRSOURCE, IsNullable = true)]
    public string IrSource { get; set; }
    [XmlElementAttribute(XML_DECODINGSPEEDCORRECTION, IsNullable = true)]
    public string DecodingSpeedCorrection { get; set; }



    //------------------------------------------------------------------
    // constructors
    //------------------------------------------------------------------
    // deserialization requires a default constructor taking no parameters
    public AdvancedType()
      : base()
    {
      const string method = "::AdvancedType()";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceEvents.Detail, className + method);

      // The three settings start as "", so a new instance serializes all three elements as empty.
      initializeProperties();
    }
    // parse the XML for the properties
    public AdvancedType(XElement element)
      : base()
    {
      const string method = "::AdvancedType(XElement)";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceEvents.Detail, className + method);

      // Defaults are applied before parsing, so a setting missing from the XML stays "" rather
      // than null.
      initializeProperties();

      foreach (var item in element.Elements())
      {
        // Matching is by local name only. A later duplicate element overwrites the earlier one.
        switch (item.Name.LocalName)
        {
          case XML_RESETBUTTONFUNCTION:
            // XElement.Value is never null. An empty element gives "".
            ResetButtonFunction = item.Value;
            break;
          case XML_IRSOURCE:
            IrSource = item.Value;
            break;
          case XML_DECODINGSPEEDCORRECTION:
            DecodingSpeedCorrection = item.Value;
            break;
          default:
            // Unknown children are traced and ignored, so new firmware fields do not break
            // parsing.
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

      // Prints the three values in fixed order with commas between them. An empty value prints as
      // nothing, for example "1,,0".
      return ResetButtonFunction + ","
           + IrSource + ","
           + DecodingSpeedCorrection;
    }
    /// <summary>
    /// Value equality over the three settings. Null or another type gives false.
    /// </summary>
    public override bool Equals(object obj)
    {
      const string method = "::Equals";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceEvents.Detail, className + method);

      if (obj == null)
      {
        return false;
      }
      AdvancedType entry = obj as AdvancedType;
      if (entry == null)
      {
        return false;
      }

      return equals(this, entry);
    }

    // IEquatable<T>
    public virtual bool Equals(AdvancedType value)
    {
      // Typed overload. A null argument gives false without calling equals().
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

      // Returns a hash computed from the three settings, so equal instances hash alike.
      unchecked
      {
        int hash = 17;
        hash = hash * 31 + (ResetButtonFunction == null ? 0 : ResetButtonFunction.GetHashCode());
        hash = hash * 31 + (IrSource == null ? 0 : IrSource.GetHashCode());
        hash = hash * 31 + (DecodingSpeedCorrection == null ? 0 : DecodingSpeedCorrection.GetHashCode());
        return hash;
      }
    }
    // for backup, return elements and/or properties and the values that are different THIS compared with the supplied value
    public Hashtable GetDifferences(AdvancedType data)
    {
      const string method = "::GetDifferences";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceEvents.Detail, className + method);

      // Maps each property name to this instance's value, only for settings that differ from the
      // argument.
      Hashtable list = new Hashtable();
      if (data == null)
      {
        // A null argument is treated as an all-empty instance, so only settings that are not ""
        // are listed.
        data = new AdvancedType();
      }
      // Plain string inequality: ordinal, case-sensitive, and null differs from "".
      if (ResetButtonFunction != data.ResetButtonFunction)
      {
        list.Add("ResetButtonFunction", ResetButtonFunction);
      }
      if (IrSource != data.IrSource)
      {
        list.Add("IrSource", IrSource);
      }
      if (DecodingSpeedCorrection != data.DecodingSpeedCorrection)
      {
        list.Add("DecodingSpeedCorrection", DecodingSpeedCorrection);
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
      // All settings are "" so each one is serialized. A SET then sends all three, and empty ones
      // are applied by the device too.
      Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceEvents.Detail, className + method);

      // individual command elements
      ResetButtonFunction = string.Empty;
      IrSource = string.Empty;
      DecodingSpeedCorrection = string.Empty;
    }
    /// <summary>
    /// Returns false at the first setting that differs.
    /// </summary>
    private bool equals(AdvancedType a, AdvancedType b)
    {
      const string method = "::Equals";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceEvents.Detail, className + method);

      // handle null
      if (a == null && b == null)
      {
        // Two nulls compare equal. The public overloads have already rejected null.
        return true;
      }
      else if (a == null || b == null)
      {
        return false;
      }
      // compare each property
      if (a.ResetButtonFunction != b.ResetButtonFunction)
      {
        // Case-sensitive ordinal compare.
        return false;
      }
      if (a.IrSource != b.IrSource)
      {
        return false;
      }
      if (a.DecodingSpeedCorrection != b.DecodingSpeedCorrection)
      {
        return false;
      }

      return true;
    }
  }
}
