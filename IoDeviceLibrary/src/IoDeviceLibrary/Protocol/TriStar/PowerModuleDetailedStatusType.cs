/*
 * Extends the base power-module status with TriStar detail: alarm bits, output and input voltage,
 * current and power, and temperature. The values move through four forms: a binary layout
 * (FromArray and ToArray, 17 bytes after the base data), XML elements (WriteXml and ParseXml), a
 * Hashtable (ToHashtable, FromHashtable, GetDifferences) and text (ToString). Each of these
 * methods lets the base class handle its own fields first and then handles this class's fields,
 * and the XML and hashtable readers pass unknown keys on to the base. Equality compares the base
 * fields and every detail field, and requires the same runtime type.
 */
#region Using directives

using CommonLibrary;
using CommonLibrary.Protocol;
using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

#endregion

namespace IoDeviceLibrary.Protocol.TriStar
{
  #region Public classes

  [System.Xml.Serialization.XmlRootAttribute("PowerModuleDetailedStatus")]
  [ComVisible(false)]
  public class PowerModuleDetailedStatusType : Bogart.PowerModuleDetailedStatusType
  {
    #region Private constants

    private const string className = "PowerModuleDetailedStatusType";

    #endregion

    #region Public properties

    /// <summary>
    /// InitializeProperties stores this value into base.Length.
    /// </summary>
    public const int DATA_LENGTH = 49;
    /// <summary>
    /// Bytes ToArray appends after the base data: 4 for alarms, 2 each for six scaled values and 1
    /// for temperature, so 4 + 12 + 1 = 17.
    /// </summary>
    private const int TRISTAR_DATA_LENGTH = 17;

    /// <summary>
    /// These names serve as XML element names, as hashtable keys in ToHashtable, FromHashtable and
    /// GetDifferences, and as the labels in ToString.
    /// </summary>
    private const string XML_AlarmDetail = "Alarms";
    private const string XML_OutputVoltage = "VOut";
    private const string XML_OutputCurrent = "IOut";
    private const string XML_OutputPower = "POut";
    private const string XML_InputVoltage = "VIn";
    private const string XML_InputCurrent = "IIn";
    private const string XML_InputPower = "PIn";
    private const string XML_Temperature = "Temp";

    /// <summary>
    /// Raw alarm bits; ToString shows them through a cast to TristarAlarmsType.
    /// </summary>
    [XmlElement(XML_AlarmDetail, IsNullable = false)]
    public uint AlarmDetail
    {
      get;
      set;
    }

    /// <summary>
    /// The six voltage, current and power values are stored in the binary form as signed
    /// hundredths; see FromArray and ToArray.
    /// </summary>
    [System.Xml.Serialization.XmlElement(XML_OutputVoltage, IsNullable = false)]
    public double OutputVoltage
    {
      get;
      set;
    }

    [System.Xml.Serialization.XmlElement(XML_OutputCurrent, IsNullable = false)]
    public double OutputCurrent
    {
      get;
      set;
    }

    [System.Xml.Serialization.XmlElement(XML_OutputPower, IsNullable = false)]
    public double OutputPower
    {
      get;
      set;
    }

    [System.Xml.Serialization.XmlElement(XML_InputVoltage, IsNullable = false)]
    public double InputVoltage
    {
      get;
      set;
    }

    [System.Xml.Serialization.XmlElement(XML_InputCurrent, IsNullable = false)]
    public double InputCurrent
    {
      get;
      set;
    }

    [System.Xml.Serialization.XmlElement(XML_InputPower, IsNullable = false)]
    public double InputPower
    {
      get;
      set;
    }

    [System.Xml.Serialization.XmlElement(XML_Temperature, IsNullable = false)]
    public double Temperature
    {
      get;
      set;
    }

    #endregion

    #region Public methods

    /// <summary>
    /// XmlSerializer requires a public parameterless constructor such as this one.
    /// </summary>
    public PowerModuleDetailedStatusType()
    {
      string methodName = className + "::PowerModuleDetailedStatusType()";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);
    }

    /// <summary>
    /// Sets only the base fields; the detail properties stay as the base construction left them.
    /// </summary>
    public PowerModuleDetailedStatusType(OperationalStatusType status, uint state, uint faultDetail, double batteryVoltage, uint batteryPercent)
        : base(status, state, faultDetail, batteryVoltage, batteryPercent)
    {
      string methodName = className + "::PowerModuleDetailedStatusType()";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);
    }

    /// <summary>
    /// Temperature comes before outputCurrent in this argument list but after InputPower in the
    /// property order, so take care when passing arguments by position.
    /// </summary>
    public PowerModuleDetailedStatusType(OperationalStatusType status, uint state, uint faultDetail, double batteryVoltage, uint batteryPercent, uint alarmDetail, double outputVoltage, double temperature, double outputCurrent, double outputPower, double inputVoltage, double inputCurrent, double inputPower)
        : base(status, state, faultDetail, batteryVoltage, batteryPercent)
    {
      string methodName = className + "::PowerModuleDetailedStatusType()";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

      AlarmDetail = alarmDetail;
      OutputVoltage = outputVoltage;
      Temperature = temperature;
      OutputCurrent = outputCurrent;
      OutputPower = outputPower;
      InputVoltage = inputVoltage;
      InputCurrent = inputCurrent;
      InputPower = inputPower;
    }

    /// <summary>
    /// Copy constructor used by Clone; if details is not this class, only the base fields are
    /// copied and the detail properties are left as they are.
    /// </summary>
    public PowerModuleDetailedStatusType(IPowerModuleDetailedStatusType details)
        : base(details)
    {
      string methodName = className + "::PowerModuleDetailedStatusType(PowerModuleDetailedStatusType)";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

      PowerModuleDetailedStatusType data = details as PowerModuleDetailedStatusType;
      if (data == null) return;

      AlarmDetail = data.AlarmDetail;
      OutputVoltage = data.OutputVoltage;
      Temperature = data.Temperature;
      OutputCurrent = data.OutputCurrent;
      OutputPower = data.OutputPower;
      InputVoltage = data.InputVoltage;
      InputCurrent = data.InputCurrent;
      InputPower = data.InputPower;
    }

    /// <summary>
    /// The six scaled values use the "N" numeric format of the current culture, while temperature
    /// uses the default format.
    /// </summary>
    public override string ToString()
    {
      string methodName = className + "::ToString";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

      return base.ToString()
          + ", Alarms: " + ((TristarAlarmsType)AlarmDetail).ToString()
          + ", , VOut: " + OutputVoltage.ToString("N")
          + ", IOut: " + OutputCurrent.ToString("N")
          + ", POut: " + OutputPower.ToString("N")
          + ", VIn: " + InputVoltage.ToString("N")
          + ", IIn: " + InputCurrent.ToString("N")
          + ", PIn: " + InputPower.ToString("N")
          + ", Temp: " + Temperature.ToString();
    }

    /// <summary>
    /// The runtime types must match exactly, so a subclass instance never equals a plain instance;
    /// the field comparison is done by the protected two-argument Equals.
    /// </summary>
    public override bool Equals(object obj)
    {
      string methodName = className + "::Equals";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

      if (obj == null) return false;
      if (this.GetType() != obj.GetType()) return false;

      PowerModuleDetailedStatusType data = obj as PowerModuleDetailedStatusType;
      if (data == null) return false;

      return this.Equals(this, data);
    }

    /// <summary>
    /// Follows the same exact-type rule as the object overload.
    /// </summary>
    public virtual bool Equals(PowerModuleDetailedStatusType value)
    {
      string methodName = className + "::Equals";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

      if (value == null) return false;
      if (this.GetType() != value.GetType()) return false;
      return this.Equals(this, value);
    }

    /// <summary>
    /// Only adds 1 to the base hash and reads no detail field, so instances that differ only in
    /// detail values get the same hash.
    /// </summary>
    public override int GetHashCode()
    {
      string methodName = className + "::GetHashCode";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);
      
      return base.GetHashCode() + 1;
    }

    /// <summary>
    /// Base elements are written first, then the eight detail elements in a fixed order, using the
    /// current culture's ToString; ParseXml reads them back with the current culture's Parse.
    /// </summary>
    public override void WriteXml(XmlWriter writer)
    {
      string methodName = className + "::WriteXml";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

      base.WriteXml(writer);

      WriteString(writer, XML_AlarmDetail, AlarmDetail.ToString());
      WriteString(writer, XML_OutputVoltage, OutputVoltage.ToString());
      WriteString(writer, XML_OutputCurrent, OutputCurrent.ToString());
      WriteString(writer, XML_OutputPower, OutputPower.ToString());
      WriteString(writer, XML_InputVoltage, InputVoltage.ToString());
      WriteString(writer, XML_InputCurrent, InputCurrent.ToString());
      WriteString(writer, XML_InputPower, InputPower.ToString());
      WriteString(writer, XML_Temperature, Temperature.ToString());
    }

    /// <summary>
    /// With null, every field is returned; with an object of another class, the base differences
    /// plus all eight detail values; otherwise the base differences plus only the detail values
    /// that differ.
    /// </summary>
    public override Hashtable GetDifferences(IPowerModuleDetailedStatusType data)
    {
      string methodName = className + "::GetDifferences";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

      if (data == null) return ToHashtable();

      // get diffs from our base class
      Hashtable hashtable = base.GetDifferences(data);

      PowerModuleDetailedStatusType detailedStatusData = data as PowerModuleDetailedStatusType;
      if (detailedStatusData == null)
      {
        // Hashtable.Add throws if the base already added any of these keys.
        hashtable.Add(XML_AlarmDetail, AlarmDetail);
        hashtable.Add(XML_OutputVoltage, OutputVoltage);
        hashtable.Add(XML_OutputCurrent, OutputCurrent);
        hashtable.Add(XML_OutputPower, OutputPower);
        hashtable.Add(XML_InputVoltage, InputVoltage);
        hashtable.Add(XML_InputCurrent, InputCurrent);
        hashtable.Add(XML_InputPower, InputPower);
        hashtable.Add(XML_Temperature, Temperature);

        return hashtable;
      }

      // A changed field is recorded with this instance's value, not the other's, and doubles
      // compare exactly: if Temp is 25 here and 26 there, the table gets "Temp" → 25.
      if (!(this.AlarmDetail == detailedStatusData.AlarmDetail)) hashtable.Add(XML_AlarmDetail, AlarmDetail);
      if (!(this.OutputVoltage == detailedStatusData.OutputVoltage)) hashtable.Add(XML_OutputVoltage, OutputVoltage);
      if (!(this.OutputCurrent == detailedStatusData.OutputCurrent)) hashtable.Add(XML_OutputCurrent, OutputCurrent);
      if (!(this.OutputPower == detailedStatusData.OutputPower)) hashtable.Add(XML_OutputPower, OutputPower);
      if (!(this.InputVoltage == detailedStatusData.InputVoltage)) hashtable.Add(XML_InputVoltage, InputVoltage);
      if (!(this.InputCurrent == detailedStatusData.InputCurrent)) hashtable.Add(XML_InputCurrent, InputCurrent);
      if (!(this.InputPower == detailedStatusData.InputPower)) hashtable.Add(XML_InputPower, InputPower);
      if (!(this.Temperature == detailedStatusData.Temperature)) hashtable.Add(XML_Temperature, Temperature);

      return hashtable;
    }

    /// <summary>
    /// The base reads its part first and returns the bytes it used, so i starts after them; the
    /// method returns the total bytes consumed from startIndex, which is the base count plus 17
    /// when all reads succeed.
    /// </summary>
    public override int FromArray(byte[] data, int startIndex)
    {
      string methodName = className + "::FromArray";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

      int i = base.FromArray(data, startIndex) + startIndex;

      try
      {
        // BitConverter uses the machine's byte order; on little-endian hosts this matches the
        // low-byte-first layout that ToArray writes.
        AlarmDetail = BitConverter.ToUInt32(data, i);
        i += 4;

        Int16 convertedValue = Convert.ToInt16(BitConverter.ToInt16(data, i));
        // Each scaled value is a signed 16-bit count of hundredths: a raw 1234 gives 12.34, and
        // -150 gives -1.5.
        OutputVoltage = ((double)convertedValue / 100);
        i += 2;

        convertedValue = Convert.ToInt16(BitConverter.ToInt16(data, i));
        OutputCurrent = ((double)convertedValue / 100);
        i += 2;

        convertedValue = Convert.ToInt16(BitConverter.ToInt16(data, i));
        OutputPower = ((double)convertedValue / 100);
        i += 2;

        convertedValue = Convert.ToInt16(BitConverter.ToInt16(data, i));
        InputVoltage = ((double)convertedValue / 100);
        i += 2;

        convertedValue = Convert.ToInt16(BitConverter.ToInt16(data, i));
        InputCurrent = ((double)convertedValue / 100);
        i += 2;

        convertedValue = Convert.ToInt16(BitConverter.ToInt16(data, i));
        InputPower = ((double)convertedValue / 100);
        i += 2;

        // Temperature is one signed byte in whole units, so 0xF6 reads as -10.
        Temperature = (sbyte)data[i++];
      }
      catch (Exception e)
      {
        // A short array makes a read throw; the error is logged and not rethrown, so fields after
        // the failing one keep their earlier values.
        Debugging.TRACE_EVENT(TraceEventType.Error, 2, methodName + ": " + e.Message);
      }

      return i - startIndex;
    }

    /// <summary>
    /// Copies the base bytes, then appends the 17 detail bytes in little-endian order, low byte
    /// first.
    /// </summary>
    public override byte[] ToArray()
    {
      string methodName = className + "::ToArray";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

      byte[] baseData = base.ToArray();
      byte[] data = new byte[baseData.Length + TRISTAR_DATA_LENGTH];
      int i = 0;

      try
      {
        while (i < baseData.Length)
        {
          data[i] = baseData[i];
          i++;
        }

        data[i++] = (byte)(AlarmDetail);
        data[i++] = (byte)(AlarmDetail >> 8);
        data[i++] = (byte)(AlarmDetail >> 16);
        data[i++] = (byte)(AlarmDetail >> 24);

        // Adding 0.005 before multiplying rounds up from a half hundredth: 12.345 gives 1235 and
        // 12.344 gives 1234. A value must stay within about -327.68 to 327.67 to fit in the 16-bit
        // field.
        Int16 convertedValue = (Int16)((OutputVoltage + 0.005) * 100);
        data[i++] = (byte)(convertedValue);
        data[i++] = (byte)(convertedValue >> 8);

        convertedValue = (Int16)((OutputCurrent + 0.005) * 100);
        data[i++] = (byte)(convertedValue);
        data[i++] = (byte)(convertedValue >> 8);

        convertedValue = (Int16)((OutputPower + 0.005) * 100);
        data[i++] = (byte)(convertedValue);
        data[i++] = (byte)(convertedValue >> 8);

        convertedValue = (Int16)((InputVoltage + 0.005) * 100);
        data[i++] = (byte)(convertedValue);
        data[i++] = (byte)(convertedValue >> 8);

        convertedValue = (Int16)((InputCurrent + 0.005) * 100);
        data[i++] = (byte)(convertedValue);
        data[i++] = (byte)(convertedValue >> 8);

        convertedValue = (Int16)((InputPower + 0.005) * 100);
        data[i++] = (byte)(convertedValue);
        data[i++] = (byte)(convertedValue >> 8);

        // Temperature is cast to sbyte, which drops any fraction (25.9 becomes 25), and it must
        // lie in -128 to 127.
        data[i++] = (byte)(sbyte)(Temperature);
      }
      catch (Exception e)
      {
        Debugging.TRACE_EVENT(TraceEventType.Error, 2, methodName + ": " + e.Message);
      }

      return data;
    }

    public override IPowerModuleDetailedStatusType Clone()
    {
      string methodName = className + "::Clone";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

      // The copy constructor copies the base fields and all eight detail fields.
      return new PowerModuleDetailedStatusType(this);
    }

    #endregion

    #region Protected methods

    /// <summary>
    /// The base initializes first, then the length is set to DATA_LENGTH and the alarm bits, the
    /// base fault bits and every measured value are set to zero.
    /// </summary>
    protected override void InitializeProperties()
    {
      string methodName = className + "::InitializeProperties";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

      base.InitializeProperties();

      base.Length = DATA_LENGTH;

      this.AlarmDetail = 0;
      base.FaultDetailRaw = 0;

      this.OutputVoltage = 0;
      this.OutputCurrent = 0;
      this.OutputPower = 0;
      this.InputVoltage = 0;
      this.InputCurrent = 0;
      this.InputPower = 0;
      this.Temperature = 0;
    }

    protected override Type GetPowerModuleStateType()
    {
      string methodName = className + "::GetPowerModuleStateType";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

      // This enum type is what the base class receives when it asks for the power-module state
      // type.
      return typeof(TristarChargeAndDiversionModesType);
    }

    /// <summary>
    /// After the base comparison, both arguments must be this class; FaultDetailRaw and every
    /// detail field are then compared, with exact equality for the doubles.
    /// </summary>
    protected override bool Equals(IoDeviceLibrary.Protocol.PowerModuleDetailedStatusType a, IoDeviceLibrary.Protocol.PowerModuleDetailedStatusType b)
    {
      string methodName = className + "::Equals";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

      if (base.Equals(a, b) == false) return false;

      if (!(a is PowerModuleDetailedStatusType) || !(b is PowerModuleDetailedStatusType)) return false;

      PowerModuleDetailedStatusType aa = a as PowerModuleDetailedStatusType;
      PowerModuleDetailedStatusType bb = b as PowerModuleDetailedStatusType;

      if (!(aa.AlarmDetail == bb.AlarmDetail)) return false;
      if (!(aa.FaultDetailRaw == bb.FaultDetailRaw)) return false;
      if (!(aa.OutputVoltage == bb.OutputVoltage)) return false;
      if (!(aa.OutputCurrent == bb.OutputCurrent)) return false;
      if (!(aa.OutputPower == bb.OutputPower)) return false;
      if (!(aa.InputVoltage == bb.InputVoltage)) return false;
      if (!(aa.InputCurrent == bb.InputCurrent)) return false;
      if (!(aa.InputPower == bb.InputPower)) return false;
      if (!(aa.Temperature == bb.Temperature)) return false;

      return true;
    }

    /// <summary>
    /// Handles one element per call, keyed by reader.Name. The fault element of the base is also
    /// handled here, so it sets FaultDetailRaw without reaching base.ParseXml. Names not listed go
    /// to the base. Malformed text makes uint.Parse or double.Parse throw.
    /// </summary>
    protected override void ParseXml(XmlReader reader)
    {
      string methodName = className + "::ParseXml";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

      string textValue = string.Empty;

      switch (reader.Name)
      {
        case XML_AlarmDetail:
          textValue = this.GetXmlText(reader);
          this.AlarmDetail = uint.Parse(textValue);
          Debugging.TRACE_EVENT(TraceEventType.Information, 16, methodName + ": " + reader.Name + ": " + textValue);
          return;

        case XML_FaultDetail:
          textValue = GetXmlText(reader);
          FaultDetailRaw = uint.Parse(textValue);
          Debugging.TRACE_EVENT(TraceEventType.Information, 16, methodName + ": " + reader.Name + ": " + textValue);
          return;

        case XML_OutputVoltage:
          textValue = this.GetXmlText(reader);
          this.OutputVoltage = double.Parse(textValue);
          Debugging.TRACE_EVENT(TraceEventType.Information, 16, methodName + ": " + reader.Name + ": " + textValue);
          return;

        case XML_OutputCurrent:
          textValue = this.GetXmlText(reader);
          this.OutputCurrent = double.Parse(textValue);
          Debugging.TRACE_EVENT(TraceEventType.Information, 16, methodName + ": " + reader.Name + ": " + textValue);
          return;

        case XML_OutputPower:
          textValue = this.GetXmlText(reader);
          this.OutputPower = double.Parse(textValue);
          Debugging.TRACE_EVENT(TraceEventType.Information, 16, methodName + ": " + reader.Name + ": " + textValue);
          return;

        case XML_InputVoltage:
          textValue = this.GetXmlText(reader);
          this.InputVoltage = double.Parse(textValue);
          Debugging.TRACE_EVENT(TraceEventType.Information, 16, methodName + ": " + reader.Name + ": " + textValue);
          return;

        case XML_InputCurrent:
          textValue = this.GetXmlText(reader);
          this.InputCurrent = double.Parse(textValue);
          Debugging.TRACE_EVENT(TraceEventType.Information, 16, methodName + ": " + reader.Name + ": " + textValue);
          return;

        case XML_InputPower:
          textValue = this.GetXmlText(reader);
          this.InputPower = double.Parse(textValue);
          Debugging.TRACE_EVENT(TraceEventType.Information, 16, methodName + ": " + reader.Name + ": " + textValue);
          return;

        case XML_Temperature:
          textValue = this.GetXmlText(reader);
          this.Temperature = double.Parse(textValue);
          Debugging.TRACE_EVENT(TraceEventType.Information, 16, methodName + ": " + reader.Name + ": " + textValue);
          return;
      }

      base.ParseXml(reader);
    }

    /// <summary>
    /// Base entries are added first; Hashtable.Add throws on a duplicate key, so the base must not
    /// use any of these eight names. AlarmDetail is stored as a boxed uint and the others as boxed
    /// doubles.
    /// </summary>
    protected override void ToHashtable(Hashtable hashtable)
    {
      string methodName = className + "::ToHashtable";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

      base.ToHashtable(hashtable);

      hashtable.Add(XML_AlarmDetail, this.AlarmDetail);
      hashtable.Add(XML_OutputVoltage, this.OutputVoltage);
      hashtable.Add(XML_OutputCurrent, this.OutputCurrent);
      hashtable.Add(XML_OutputPower, this.OutputPower);
      hashtable.Add(XML_InputVoltage, this.InputVoltage);
      hashtable.Add(XML_InputCurrent, this.InputCurrent);
      hashtable.Add(XML_InputPower, this.InputPower);
      hashtable.Add(XML_Temperature, this.Temperature);
    }

    /// <summary>
    /// Sets one field from one entry and passes unknown keys to the base. Every value, including
    /// the alarm and fault bits, must be a boxed double: 5.0 becomes 5u, while unboxing a boxed
    /// uint as double throws InvalidCastException.
    /// </summary>
    protected override void FromHashtable(DictionaryEntry entry)
    {
      string methodName = className + "::FromHashtable";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

      string key = (string)entry.Key;

      switch (key)
      {
        case XML_AlarmDetail:
          this.AlarmDetail = (uint)((double)entry.Value);
          return;

        case XML_FaultDetail:
          this.FaultDetailRaw = (uint)((double)entry.Value);
          return;

        case XML_OutputVoltage:
          this.OutputVoltage = (double)entry.Value;
          return;

        case XML_OutputCurrent:
          this.OutputCurrent = (double)entry.Value;
          return;

        case XML_OutputPower:
          this.OutputPower = (double)entry.Value;
          return;

        case XML_InputVoltage:
          this.InputVoltage = (double)entry.Value;
          return;

        case XML_InputCurrent:
          this.InputCurrent = (double)entry.Value;
          return;

        case XML_InputPower:
          this.InputPower = (double)entry.Value;
          return;

        case XML_Temperature:
          this.Temperature = (double)entry.Value;
          return;
      }

      base.FromHashtable(entry);

    }

    #endregion
  }
  #endregion
}
