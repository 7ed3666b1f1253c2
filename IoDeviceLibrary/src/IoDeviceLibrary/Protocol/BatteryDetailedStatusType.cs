using System;

using CommonLibrary;
using CommonLibrary.Protocol;
using CommonLibrary.Protocol.JSON;

using IoDeviceLibrary.Protocol.Bogart;

using System.Collections;
using System.Xml;
using System.Xml.Serialization;

namespace IoDeviceLibrary.Protocol
{
  /// <summary>
  /// An event indicating the status of the Battery Monitor Unit (BMU)
  /// </summary>
  [System.Xml.Serialization.XmlRootAttribute("BatDetails")]
  [System.Runtime.InteropServices.ComVisibleAttribute(false)]
  public class BatteryDetailedStatusType :
    JsonSerializableBase
  {
    /// <summary>
    /// DATA_LENGTH gives the byte length of this status record. The class itself never reads it; it
    /// only converts between properties, XML and hashtables.
    /// </summary>
    private const string className = "BatteryDetailedStatusType";

    /// <summary>
    /// Length of the data in bytes
    /// </summary>
    public const int DATA_LENGTH = 14;

    #region XML string constants

    /// <summary>
    /// XML element name
    /// </summary>
    public const string XML_BatteryDetails = "BatDetails";

    private const string XML_Status = "Status";
    private const string XML_FaultDetail = "FaultDetail";
    private const string XML_Voltage = "Voltage";
    private const string XML_BatCurrent = "BatCurrent";
    private const string XML_Power = "Power";
    private const string XML_LastCharge = "LastCharge";
    private const string XML_BatCharge = "BatCharge";
    #endregion

    #region Properties

    /// <summary>
    /// Gets the status of the BMU
    /// </summary>
    [System.Xml.Serialization.XmlElementAttribute(IsNullable = false,
      ElementName = "Status")]
    public OperationalStatusType Status { get; set; }

    /// <summary>
    /// Gets or sets a field reserved for future use
    /// </summary>
    [System.Xml.Serialization.XmlIgnore]
    public byte Reserved { get; set; }

    /// <summary>
    /// Gets the detailed status of the BMU
    /// </summary>
    [System.Xml.Serialization.XmlElementAttribute(IsNullable = false,
      ElementName = "FaultDetail")]
    public BatteryMonitorFaultFlagsValueType FaultDetail { get; set; }

    /// <summary>
    /// Gets the voltage of the battery bank
    /// </summary>
    [System.Xml.Serialization.XmlElementAttribute(IsNullable = false,
      ElementName = "Voltage")]
    public double Voltage { get; set; }

    /// <summary>
    /// Gets the current provided by the battery bank
    /// </summary>
    [System.Xml.Serialization.XmlElementAttribute(IsNullable = false,
      ElementName = "BatCurrent")]
    public double BatteryCurrent { get; set; }

    /// <summary>
    /// Gets the power provided by the battery bank
    /// </summary>
    [System.Xml.Serialization.XmlElementAttribute(IsNullable = false,
      ElementName = "Power")]
    public short Power { get; set; }

    /// <summary>
    /// Gets the charge last supplied by the battery bank
    /// </summary>
    [System.Xml.Serialization.XmlElementAttribute(IsNullable = false,
      ElementName = "LastCharge")]
    public double LastCharge { get; set; }

    /// <summary>
    /// Gets the percentage of the battery charge remaining
    /// </summary>
    [System.Xml.Serialization.XmlElementAttribute(IsNullable = false,
      ElementName = "BatCharge")]
    public byte BatteryCharge { get; set; }
    #endregion

    /// <summary>
    /// Default constructor
    /// </summary>
    public BatteryDetailedStatusType() :
      base()
    {
      string methodName = className + "::BatteryDetailedStatusType()";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
        (int)TraceMessages.Entering, methodName);

      // Every constructor resets all fields first, so fields left unset by later steps read as
      // zero with an INACTIVE status.
      initializeProperties();
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="status">Status of the BMU</param>
    /// <param name="reserved">Reserved field</param>
    /// <param name="faultDetail">Fault flags of the BMU</param>
    /// <param name="voltage">Voltage of the battery bank</param>
    /// <param name="current">Current provided by the battery bank</param>
    /// <param name="power">Power provided by the battery bank</param>
    /// <param name="lastCharge">Charge last supplied by the battery bank</param>
    /// <param name="batteryCharge">Percentage of the battery charge remaining</param>
    public BatteryDetailedStatusType(
      OperationalStatusType status,
      byte reserved,
      ushort faultDetail,
      double voltage,
      double current,
      short power,
      double lastCharge,
      byte batteryCharge) :
      base()
    {
      string methodName = className + "::BatteryDetailedStatusType()";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
        (int)TraceMessages.Entering, methodName);

      initializeProperties();
      Status = status;
      Reserved = reserved;
      // The raw 16-bit value is cast straight to the flags type, so bits the flags type does not
      // name are kept as they are.
      FaultDetail = (BatteryMonitorFaultFlagsValueType)faultDetail;
      Voltage = voltage;
      BatteryCurrent = current;
      Power = power;
      LastCharge = lastCharge;
      BatteryCharge = batteryCharge;
    }

    /// <summary>
    /// Copy constructor
    /// </summary>
    /// <param name="details">Original data</param>
    public BatteryDetailedStatusType(
      BatteryDetailedStatusType details) :
      base()
    {
      string methodName = className + "::BatteryDetailedStatusType(BatteryDetailedStatusType)";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
        (int)TraceMessages.Entering, methodName);

      initializeProperties();
      // A null source leaves the defaults from initializeProperties in place instead of throwing.
      if (null == details)
      {
        return;
      }
      Status = details.Status;
      Reserved = details.Reserved;
      FaultDetail = details.FaultDetail;
      Voltage = details.Voltage;
      BatteryCurrent = details.BatteryCurrent;
      Power = details.Power;
      LastCharge = details.LastCharge;
      BatteryCharge = details.BatteryCharge;
    }

    /// <summary>
    /// Returns a textual representation of the object
    /// </summary>
    /// <returns>This method returns a string</returns>
    public override string ToString()
    {
      var methodName = className + "::ToString";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
        (int)TraceMessages.Entering, methodName);

      return (
          "Status: " + Status.ToString() +
          ", Reserved: " + Reserved.ToString() +
          ", FaultDetail: " + FaultDetail.ToString() +
          ", Voltage: " + Voltage.ToString() +
          ", BatteryCurrent: " + BatteryCurrent.ToString() +
          ", Power: " + Power.ToString() +
          ", LastCharge: " + LastCharge.ToString() +
          ", BatteryCharge: " + BatteryCharge.ToString() + "%");
    }

    /// <summary>
    /// Compare two objects and return a Boolean value indicating whether they are equal
    /// </summary>
    /// <param name="obj">Specifies the object being compared</param>
    /// <returns>This method returns a bool value</returns>
    public override bool Equals(object obj)
    {
      var methodName = className + "::Equals";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
        (int)TraceMessages.Entering, methodName);

      if (null == obj)
      {
        return (false);
      }

      if (!(obj is BatteryDetailedStatusType))
      {
        return (false);
      }

      BatteryDetailedStatusType other = obj as BatteryDetailedStatusType;
      return (equals(this, other));
    }

    /// <summary>
    /// Compare two objects and return a Boolean value indicating whether they are equal
    /// </summary>
    /// <param name="value">Specifies the object being compared</param>
    /// <returns>This method returns a bool value</returns>
    public virtual bool Equals(BatteryDetailedStatusType value)
    {
      var methodName = className + "::Equals";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
        (int)TraceMessages.Entering, methodName);

      if (null == value)
      {
        return (false);
      }
      return (equals(this, value));
    }

    /// <summary>
    /// Returns an hash value for this object.
    /// </summary>
    /// <returns>This method returns hash value.</returns>
    public override int GetHashCode()
    {
      var methodName = className + "::GetHashCode";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
        (int)TraceMessages.Entering, methodName);

      // The hash is built from the same fields that equals compares.
      return (Status.GetHashCode() ^ (Reserved.GetHashCode() << 8) ^ FaultDetail.GetHashCode() ^
        Voltage.GetHashCode() ^ BatteryCurrent.GetHashCode() ^ (Power.GetHashCode() << 16) ^
        LastCharge.GetHashCode() ^ (BatteryCharge.GetHashCode() << 24));
    }

    /// <summary>
    /// Writes the XML stream containing the serialized data
    /// </summary>
    /// <param name="writer">Specifies the XML writer</param>
    /// <remarks>
    /// This method is used during serialization. It calls the
    /// <see cref="XmlWriter"/> interface to serialize data.
    /// </remarks>
    public override void WriteXml(XmlWriter writer)
    {
      var methodName = className + "::WriteXml";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
        (int)TraceMessages.Entering, methodName);

      // Status and FaultDetail are written as their numeric values, not enum names, which matches
      // the byte and UInt16 parsing in ParseXml.
      WriteString(writer, XML_Status, ((byte)Status).ToString());
      WriteString(writer, XML_FaultDetail, ((UInt16)FaultDetail).ToString());
      // The doubles are written in round-trip form under the invariant culture, which ParseXml
      // reads back, so the values survive unchanged whatever the machine's decimal separator.
      WriteString(writer, XML_Voltage, Voltage.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
      WriteString(writer, XML_BatCurrent, BatteryCurrent.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
      WriteString(writer, XML_Power, Power.ToString());
      WriteString(writer, XML_LastCharge, LastCharge.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
      // Reserved is never written here or read back in ParseXml, so it does not survive an XML
      // round trip, although Equals does compare it.
      WriteString(writer, XML_BatCharge, BatteryCharge.ToString());
    }

    /// <summary>
    /// Return a collection of objects containing differences between this object and specified parameter
    /// </summary>
    /// <param name="data">Reference of battery data</param>
    /// <returns>
    /// This method returns a table of differences in this event
    /// </returns>
    /// <seealso cref="System.Collections.Hashtable"/>
    public System.Collections.Hashtable GetDifferences(
      BatteryDetailedStatusType data)
    {
      var methodName = className + "::GetDifferences";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
        (int)TraceMessages.Entering, methodName);

      // With nothing to compare against, the full table is returned, so every field counts as
      // changed.
      if (null == data)
      {
        return (ToHashtable());
      }

      // The object represents the latest notification data
      // The parameter represents the first notification data
      System.Collections.Hashtable table = new System.Collections.Hashtable();

      // Only fields whose value differs from the earlier data are added, and each added entry
      // holds this object's newer value. Reserved is never compared.
      if (!(Status == data.Status))
      {
        // The latest data indicates a new value
        table.Add(XML_Status, (byte)Status);
      }

      if (!(FaultDetail == data.FaultDetail))
      {
        // The latest data indicates a new value
        table.Add(XML_FaultDetail, (ushort)FaultDetail);
      }

      // Exact double comparison is used, so any difference in the value, however small, is
      // reported as a change.
      if (!(Voltage == data.Voltage))
      {
        // The latest data indicates a new value
        table.Add(XML_Voltage, Voltage);
      }

      if (!(BatteryCurrent == data.BatteryCurrent))
      {
        // The latest data indicates a new value
        table.Add(XML_BatCurrent, BatteryCurrent);
      }

      if (!(Power == data.Power))
      {
        // The latest data indicates a new value
        table.Add(XML_Power, Power);
      }

      if (!(LastCharge == data.LastCharge))
      {
        // The latest data indicates a new value
        table.Add(XML_LastCharge, LastCharge);
      }

      if (!(BatteryCharge == data.BatteryCharge))
      {
        // The latest data indicates a new value
        table.Add(XML_BatCharge, BatteryCharge);
      }

      return (table);
    }

    /// <summary>
    /// Parses one XML element into the matching property
    /// </summary>
    /// <param name="reader">Specifies the reader object</param>
    protected override void ParseXml(XmlReader reader)
    {
      var methodName = className + "::ParseXml";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
        (int)TraceMessages.Entering, methodName);

      string strTemp = string.Empty;

      // This method handles one element per call. An unknown element name is traced and skipped,
      // not treated as an error.
      switch (reader.Name)
      {
        case XML_Status:
          strTemp = GetXmlText(reader);
          // Text outside the byte range, or non-numeric text, makes byte.Parse throw. The same
          // applies to the other Parse calls for their own types.
          Status = (OperationalStatusType)byte.Parse(strTemp);
          Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information,
            (int)TraceMessages.Entering,
            methodName + ": " + reader.Name + ": " + strTemp);
          break;
        case XML_FaultDetail:
          strTemp = GetXmlText(reader);
          FaultDetail = (BatteryMonitorFaultFlagsValueType)UInt16.Parse(strTemp);
          Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information,
            (int)TraceMessages.Entering,
            methodName + ": " + reader.Name + ": " + strTemp);
          break;
        case XML_Voltage:
          strTemp = GetXmlText(reader);
          Voltage = double.Parse(strTemp, System.Globalization.CultureInfo.InvariantCulture);
          Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information,
            (int)TraceMessages.Entering,
            methodName + ": " + reader.Name + ": " + strTemp);
          break;
        case XML_BatCurrent:
          strTemp = GetXmlText(reader);
          BatteryCurrent = double.Parse(strTemp, System.Globalization.CultureInfo.InvariantCulture);
          Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information,
            (int)TraceMessages.Entering,
            methodName + ": " + reader.Name + ": " + strTemp);
          break;
        case XML_Power:
          strTemp = GetXmlText(reader);
          Power = short.Parse(strTemp);
          Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information,
            (int)TraceMessages.Entering,
            methodName + ": " + reader.Name + ": " + strTemp);
          break;
        case XML_LastCharge:
          strTemp = GetXmlText(reader);
          LastCharge = double.Parse(strTemp, System.Globalization.CultureInfo.InvariantCulture);
          Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information,
            (int)TraceMessages.Entering,
            methodName + ": " + reader.Name + ": " + strTemp);
          break;
        case XML_BatCharge:
          strTemp = GetXmlText(reader);
          BatteryCharge = byte.Parse(strTemp);
          Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information,
            (int)TraceMessages.Entering,
            methodName + ": " + reader.Name + ": " + strTemp);
          break;
        default:
          Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error,
            (int)TraceMessages.Unexpected,
            methodName + ": " + reader.Value + ": " + GetXmlText(reader));
          break;
      }
    }

    /// <summary>
    /// Convert the object to a collection
    /// </summary>
    /// <param name="hashtable">Specifies the collection object</param>
    protected override void ToHashtable(
      Hashtable hashtable)
    {
      var methodName = className + "::ToHashtable";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
        (int)TraceMessages.Entering, methodName);

      hashtable.Add(XML_Status, (byte)Status);
      hashtable.Add(XML_FaultDetail, (ushort)FaultDetail);
      hashtable.Add(XML_Voltage, Voltage);
      hashtable.Add(XML_BatCurrent, BatteryCurrent);
      hashtable.Add(XML_Power, Power);
      hashtable.Add(XML_LastCharge, LastCharge);
      hashtable.Add(XML_BatCharge, BatteryCharge);
    }

    /// <summary>
    /// Initialize an object from a hash table object
    /// </summary>
    /// <param name="entry">Specifies the element in the hashtable to initialize the header data</param>
    protected override void FromHashtable(DictionaryEntry entry)
    {
      var methodName = className + "::FromHashtable";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
        (int)TraceMessages.Entering, methodName);

      switch ((string)entry.Key)
      {
        case XML_Status:
          // Status, FaultDetail, Power and BatteryCharge are unboxed as double first. The table
          // values are therefore expected to be doubles, as a JSON reader yields for numbers, and
          // another boxed numeric type would throw InvalidCastException.
          Status = (OperationalStatusType)(byte)(double)entry.Value;
          break;
        case XML_FaultDetail:
          FaultDetail = (BatteryMonitorFaultFlagsValueType)(UInt16)(double)entry.Value;
          break;
        case XML_Voltage:
          Voltage = (double)entry.Value;
          break;
        case XML_BatCurrent:
          BatteryCurrent = (double)entry.Value;
          break;
        case XML_Power:
          // The unchecked cast truncates the fraction, and values outside the short range wrap
          // around instead of failing.
          Power = (short)(double)entry.Value;
          break;
        case XML_LastCharge:
          LastCharge = (double)entry.Value;
          break;
        case XML_BatCharge:
          BatteryCharge = (byte)(double)entry.Value;
          break;
        default:
          Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error,
            (int)TraceMessages.Unexpected, methodName);
          break;
      }
    }

    /// <summary>
    /// Initializes all property values
    /// </summary>
    private void initializeProperties()
    {
      var methodName = className + "::initializeProperties";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
        (int)TraceMessages.Entering, methodName);

      // Status defaults to INACTIVE and FaultDetail to no flags set. These are the values that
      // GetDifferences and equals compare against when a field was never set.
      Status = OperationalStatusType.INACTIVE;
      Reserved = 0;
      FaultDetail = 0;
      Voltage = 0.0;
      BatteryCurrent = 0.0;
      Power = 0;
      LastCharge = 0.0;
      BatteryCharge = 0;
    }

    /// <summary>
    /// Compares two objects of this class and returns a boolean value indicating
    /// whether these objects are equal
    /// </summary>
    /// <param name="a">Left object to be compared</param>
    /// <param name="b">Right object to be compared</param>
    /// <returns>Returns true if the two objects are equal; false otherwise</returns>
    private bool equals(BatteryDetailedStatusType a, BatteryDetailedStatusType b)
    {
      var methodName = className + "::equals";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
        (int)TraceMessages.Entering, methodName);

      // Two nulls count as equal. The public Equals overloads reject a null argument earlier, so
      // this path is reached only if equals is called directly.
      if ((null == a) && (null == b))
      {
        return (true);
      }

      if ((null == a) || (null == b))
      {
        return (false);
      }

      // Every field is compared, including Reserved, which the XML and hashtable conversions do
      // not carry. Two objects that give the same table can therefore still be unequal.
      if (!(a.Status == b.Status))
      {
        return (false);
      }

      if (!(a.Reserved == b.Reserved))
      {
        return (false);
      }

      if (!(a.FaultDetail == b.FaultDetail))
      {
        return (false);
      }

      // Voltage, current and last charge are compared with exact double equality, so values that
      // differ only by rounding are treated as unequal.
      if (!(a.Voltage == b.Voltage))
      {
        return (false);
      }

      if (!(a.BatteryCurrent == b.BatteryCurrent))
      {
        return (false);
      }

      if (!(a.Power == b.Power))
      {
        return (false);
      }

      if (!(a.LastCharge == b.LastCharge))
      {
        return (false);
      }

      if (!(a.BatteryCharge == b.BatteryCharge))
      {
        return (false);
      }

      return (true);
    }
  }
}
