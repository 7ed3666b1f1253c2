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
  // from live requests, namespace implicitly uses http://exstreamer/deviceinfo.dft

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

  //120.21.GETINFO
  // get status info
  //
  //Response:
  //<EXSTREAMER>
  //  <HWTYPE>value</HWTYPE>
  //  <FIRMWARE>value</FIRMWARE>
  //  <FWVERSION>value</FWVERSION>
  //  <WEBVERSION>value</WEBVERSION>
  //  <BOOTLOADERVERSION>value</BOOTLOADERVERSION>
  //  <SETUPVERSION>value</SETUPVERSION>
  //  <SGVERSION>value</SGVERSION>
  //  <FSVERSION>value</FSVERSION>
  //  <MAC>value</MAC>
  //  <IP>value</IP>
  //  <NETMASK>value</NETMASK>
  //  <GATEWAY>value</GATEWAY>
  //  <DNS1>value</DNS1>
  //  <NAME>value</NAME>
  //  <TIME>value</TIME>
  //</EXSTREAMER>
  [XmlRootAttribute("EXSTREAMER", Namespace = "", IsNullable = true)]
  [ComVisible(false)]
  public class DeviceInfoType
  {
    /// <summary>
    /// Prefix for every trace message written by this class.
    /// </summary>
    private const string className = "DeviceInfoType";

    // values
    // namespace = ""
    // element.name = "EXSTREAMER"
    // choice.maxoccurs
    // choice.name

    // element using default namespace of complexType within xmlns="..."
    private const string XML_EXSTREAMER = "EXSTREAMER";

    // field names
    // field.name
    private const string XML_HWTYPE = "HWTYPE";
    /// <summary>
    /// The names must match the EXSTREAMER child elements exactly. Parsing and serialization both
    /// depend on them.
    /// </summary>
    private const string XML_FIRMWARE = "FIRMWARE";
    private const string XML_FWVERSION = "FWVERSION";
    private const string XML_WEBVERSION = "WEBVERSION";
    private const string XML_BOOTLOADERVERSION = "BOOTLOADERVERSION";
    private const string XML_SETUPVERSION = "SETUPVERSION";
    private const string XML_SGVERSION = "SGVERSION";
    private const string XML_FSVERSION = "FSVERSION";
    private const string XML_MAC = "MAC";
    private const string XML_IP = "IP";
    private const string XML_NETMASK = "NETMASK";
    private const string XML_GATEWAY = "GATEWAY";
    private const string XML_DNS1 = "DNS1";
    private const string XML_NAME = "NAME";
    private const string XML_TIME = "TIME";

    // properties
    [XmlElementAttribute(XML_HWTYPE, IsNullable = true)]
    public string HardwareType { get; set; }
    /// <summary>
    /// IsNullable = true writes a null value as xsi:nil="true". All fifteen properties behave the
    /// same way.
    /// </summary>
    [XmlElementAttribute(XML_FIRMWARE, IsNullable = true)]
    public string FirmwareType { get; set; }
    [XmlElementAttribute(XML_FWVERSION, IsNullable = true)]
    public string FirmwareVersion { get; set; }
    [XmlElementAttribute(XML_WEBVERSION, IsNullable = true)]
    public string WebVersion { get; set; }
    [XmlElementAttribute(XML_BOOTLOADERVERSION, IsNullable = true)]
    public string BootloaderVersion { get; set; }
    [XmlElementAttribute(XML_SETUPVERSION, IsNullable = true)]
    public string SetupVersion { get; set; }
    [XmlElementAttribute(XML_SGVERSION, IsNullable = true)]
    public string SgVersion { get; set; }
    [XmlElementAttribute(XML_FSVERSION, IsNullable = true)]
    public string FsVersion { get; set; }
    [XmlElementAttribute(XML_MAC, IsNullable = true)]
    public string MacAddress { get; set; }
    [XmlElementAttribute(XML_IP, IsNullable = true)]
    public string IpAddress { get; set; }
    [XmlElementAttribute(XML_NETMASK, IsNullable = true)]
    public string Netmask { get; set; }
    [XmlElementAttribute(XML_GATEWAY, IsNullable = true)]
    public string Gateway { get; set; }
    [XmlElementAttribute(XML_DNS1, IsNullable = true)]
    public string Dns1 { get; set; }
    [XmlElementAttribute(XML_NAME, IsNullable = true)]
    public string DeviceName { get; set; }
    [XmlElementAttribute(XML_TIME, IsNullable = true)]
    public string Time { get; set; }



    //------------------------------------------------------------------
    // constructors
    //------------------------------------------------------------------
    // deserialization requires a default constructor taking no parameters
    public DeviceInfoType()
      : base()
    {
      const string method = "::DeviceInfoType()";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceEvents.Detail, className + method);

      // All fifteen fields start as "".
      initializeProperties();
    }
    // parse the XML for the properties
    public DeviceInfoType(XDocument xdoc)
      : base()
    {
      // Unlike the other types, this constructor takes the whole document and finds the root
      // element itself.
      const string method = "::DeviceInfoType(XDocument)";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceEvents.Detail, className + method);

      // find the root element
      XElement xel = xdoc.Element(XML_EXSTREAMER);
      // XDocument.Element only finds a root that has exactly the name EXSTREAMER and no namespace.
      // Any other root ends here.
      if (xel == null)
      {
        // Returns before initializeProperties runs, so every property stays null instead of "".
        Debugging.TRACE_EVENT(TraceEventType.Error, (int)Debugging.TraceEvents.Important, className + method + ": XML element not found: " + XML_EXSTREAMER);
        return;
      }
      // Defaults are set only after the root has been found. Fields missing from the response then
      // read as "".
      initializeProperties();

      // Only direct children of the root are read, matched by local name. A repeated element
      // overwrites the earlier one.
      foreach (var item in xel.Elements())
      {
        string name = item.Name.LocalName;
        switch (name)
        {
          case XML_HWTYPE:
            // XElement.Value gives "" for an empty element and never null.
            HardwareType = item.Value;
            break;
          case XML_FIRMWARE:
            FirmwareType = item.Value;
            break;
          case XML_FWVERSION:
            FirmwareVersion = item.Value;
            break;
          case XML_WEBVERSION:
            WebVersion = item.Value;
            break;
          case XML_BOOTLOADERVERSION:
            BootloaderVersion = item.Value;
            break;
          case XML_SETUPVERSION:
            SetupVersion = item.Value;
            break;
          case XML_SGVERSION:
            SgVersion = item.Value;
            break;
          case XML_FSVERSION:
            FsVersion = item.Value;
            break;
          case XML_MAC:
            MacAddress = item.Value;
            break;
          case XML_IP:
            IpAddress = item.Value;
            break;
          case XML_NETMASK:
            Netmask = item.Value;
            break;
          case XML_GATEWAY:
            Gateway = item.Value;
            break;
          case XML_DNS1:
            Dns1 = item.Value;
            break;
          case XML_NAME:
            DeviceName = item.Value;
            break;
          case XML_TIME:
            Time = item.Value;
            break;
          default:
            // Fields not listed here are traced and dropped.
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

      // Prints fifteen values in a fixed order with commas between them. Null and "" both print as
      // nothing.
      return HardwareType + ","
           + FirmwareType + ","
           + FirmwareVersion + ","
           + WebVersion + ","
           + BootloaderVersion + ","
           + SetupVersion + ","
           + SgVersion + ","
           + FsVersion + ","
           + MacAddress + ","
           + IpAddress + ","
           + Netmask + ","
           + Gateway + ","
           + Dns1 + ","
           + DeviceName + ","
           + Time;
    }
    /// <summary>
    /// Value equality over all fifteen fields. Null or another type gives false.
    /// </summary>
    public override bool Equals(object obj)
    {
      const string method = "::Equals";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceEvents.Detail, className + method);

      if (obj == null)
      {
        return false;
      }
      DeviceInfoType entry = obj as DeviceInfoType;
      if (entry == null)
      {
        return false;
      }

      return equals(this, entry);
    }

    // IEquatable<T>
    public virtual bool Equals(DeviceInfoType value)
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

      // Hashes the field values through the ToString text, so equal instances give equal hashes.
      return ToString().GetHashCode();
    }
    // for backup, return elements and/or properties and the values that are different THIS compared with the supplied value
    public Hashtable GetDifferences(DeviceInfoType data)
    {
      const string method = "::GetDifferences";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceEvents.Detail, className + method);

      // Maps each property name to this instance's value, only for fields that differ.
      Hashtable list = new Hashtable();
      if (data == null)
      {
        // A null argument becomes an all-empty instance, so every non-empty field is reported.
        data = new DeviceInfoType();
      }
      // Ordinal, case-sensitive inequality. An instance whose root was missing (all null) differs
      // from "" in every field.
      if (HardwareType != data.HardwareType)
      {
        list.Add("HardwareType", HardwareType);
      }
      if (FirmwareType != data.FirmwareType)
      {
        list.Add("FirmwareType", FirmwareType);
      }
      if (FirmwareVersion != data.FirmwareVersion)
      {
        list.Add("FirmwareVersion", FirmwareVersion);
      }
      if (WebVersion != data.WebVersion)
      {
        list.Add("WebVersion", WebVersion);
      }
      if (BootloaderVersion != data.BootloaderVersion)
      {
        list.Add("BootloaderVersion", BootloaderVersion);
      }
      if (SetupVersion != data.SetupVersion)
      {
        list.Add("SetupVersion", SetupVersion);
      }
      if (SgVersion != data.SgVersion)
      {
        list.Add("SgVersion", SgVersion);
      }
      if (FsVersion != data.FsVersion)
      {
        list.Add("FsVersion", FsVersion);
      }
      if (MacAddress != data.MacAddress)
      {
        list.Add("MacAddress", MacAddress);
      }
      if (IpAddress != data.IpAddress)
      {
        list.Add("IpAddress", IpAddress);
      }
      if (Netmask != data.Netmask)
      {
        list.Add("Netmask", Netmask);
      }
      if (Gateway != data.Gateway)
      {
        list.Add("Gateway", Gateway);
      }
      if (Dns1 != data.Dns1)
      {
        list.Add("Dns1", Dns1);
      }
      if (DeviceName != data.DeviceName)
      {
        list.Add("DeviceName", DeviceName);
      }
      // Time is compared as text, so any change in the reported time counts as a difference.
      if (Time != data.Time)
      {
        list.Add("Time", Time);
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
      // Every field is "" so that each one is serialized as an empty element rather than nil.
      Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceEvents.Detail, className + method);

      // individual command elements
      HardwareType = string.Empty;
      FirmwareType = string.Empty;
      FirmwareVersion = string.Empty;
      WebVersion = string.Empty;
      BootloaderVersion = string.Empty;
      SetupVersion = string.Empty;
      SgVersion = string.Empty;
      FsVersion = string.Empty;
      MacAddress = string.Empty;
      IpAddress = string.Empty;
      Netmask = string.Empty;
      Gateway = string.Empty;
      Dns1 = string.Empty;
      DeviceName = string.Empty;
      Time = string.Empty;
    }
    /// <summary>
    /// Returns false at the first field that differs.
    /// </summary>
    private bool equals(DeviceInfoType a, DeviceInfoType b)
    {
      const string method = "::Equals";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceEvents.Detail, className + method);

      // handle null
      if (a == null && b == null)
      {
        // Two nulls compare equal. The public overloads filter out null before this.
        return true;
      }
      else if (a == null || b == null)
      {
        return false;
      }
      // compare each property
      if (a.HardwareType != b.HardwareType)
      {
        // Case-sensitive ordinal compare. null and "" count as different.
        return false;
      }
      if (a.FirmwareType != b.FirmwareType)
      {
        return false;
      }
      if (a.FirmwareVersion != b.FirmwareVersion)
      {
        return false;
      }
      if (a.WebVersion != b.WebVersion)
      {
        return false;
      }
      if (a.BootloaderVersion != b.BootloaderVersion)
      {
        return false;
      }
      if (a.SetupVersion != b.SetupVersion)
      {
        return false;
      }
      if (a.SgVersion != b.SgVersion)
      {
        return false;
      }
      if (a.FsVersion != b.FsVersion)
      {
        return false;
      }
      if (a.MacAddress != b.MacAddress)
      {
        return false;
      }
      if (a.IpAddress != b.IpAddress)
      {
        return false;
      }
      if (a.Netmask != b.Netmask)
      {
        return false;
      }
      if (a.Gateway != b.Gateway)
      {
        return false;
      }
      if (a.Dns1 != b.Dns1)
      {
        return false;
      }
      if (a.DeviceName != b.DeviceName)
      {
        return false;
      }
      if (a.Time != b.Time)
      {
        return false;
      }
      return true;
    }
  }
}
