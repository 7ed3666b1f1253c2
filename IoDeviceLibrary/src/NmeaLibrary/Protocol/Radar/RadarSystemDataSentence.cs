/*
 * Parses an RSD radar-system-data sentence from a device message's DataFields into thirteen
 * properties. Fields 0 to 10 are kept as raw strings, field 11 becomes a range-unit enum and field
 * 12 a display-rotation enum. initializeProperties runs first in both constructors, so a sentence
 * that fails the field-count check still has empty strings rather than nulls. Equality compares
 * all parsed values plus the checksum, sentence identifier and talker identifier from the base
 * class. Bad unit or rotation letters are only traced, and the property keeps its default.
 */
using System;
using System.Linq;
using CommonLibrary;
using CommonLibrary.Protocol;

namespace NmeaLibrary.Protocol.Radar
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public class RadarSystemDataSentence : Nmea0183Protocol
  {

    #region Member Variables

    private const string className = "RadarSystemDataSentence";
    public const string SENTENCE_IDENTIFIER = "RSD";
    #endregion // Member Variables

    #region Sentence Construction

    /// <summary>
    /// Produces an empty sentence. The eleven string properties are set to empty strings, while
    /// RangeUnits and DisplayRotation hold their enum defaults.
    /// </summary>
    public RadarSystemDataSentence() : base()
    {
      const string METHOD_NAME = "::RadarSystemDataSentence()";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                   (int)Debugging.Enumerations.EventIds.EventIdMethodEntry,
                   className + METHOD_NAME);

      initializeProperties();
    }

    /// <summary>
    /// base(message) runs before this body, so DataFields is already populated when the count is
    /// checked. With fewer than 13 fields the constructor returns early, leaving every property at
    /// its initialized empty value.
    /// </summary>
    public RadarSystemDataSentence(IDeviceMessage message)
      : base(message)
    {
      const string METHOD_NAME = "::RadarSystemDataSentence(IDeviceMessage)";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                   (int)Debugging.Enumerations.EventIds.EventIdMethodEntry,
                   className + METHOD_NAME);
      initializeProperties();

      // At least 13 fields are required, since indices 0 to 12 are read.
      if (DataFields == null || DataFields.Count < 13)
      {
        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, (int)Debugging.Enumerations.EventIds.EventIdError,
             className + METHOD_NAME + ": " + "DataFields == null || DataFields.Count < 13");
        return;
      }

      // Range, bearing, marker and line values are stored unparsed, so an empty field stays an
      // empty string and numeric format checks fall to the consumer.
      Origin1Range = DataFields[0];
      Origin1Bearing = DataFields[1];
      VariableRangeMarker1 = DataFields[2];
      BearingLine1 = DataFields[3];

      Origin2Range = DataFields[4];
      Origin2Bearing = DataFields[5];
      VariableRangeMarker2 = DataFields[6];
      BearingLine2 = DataFields[7];

      CursorRangeFromOwnShip = DataFields[8];
      CursorBearingDegreesClockwiseFromZero = DataFields[9];

      RangeScale = DataFields[10];
      // The whole field must match a single letter. "K" gives Kilometers, "N" gives Knots and "S"
      // gives Statute_Miles, so a field such as "KM" falls to the unknown branch and RangeUnits
      // keeps its enum default.
      if (DataFields[11].Length > 0)
      {
        if (DataFields[11] == "K")
        {
          RangeUnits = SpeedAndDistanceUnitsDataType.Kilometers;
        }
        else if (DataFields[11] == "N")
        {
          RangeUnits = SpeedAndDistanceUnitsDataType.Knots;
        }
        else if (DataFields[11] == "S")
        {
          RangeUnits = SpeedAndDistanceUnitsDataType.Statute_Miles;
        }
        else
        {
          Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, (int)Debugging.Enumerations.EventIds.EventIdDebug,
               className + METHOD_NAME + ": unknown RangeUnits: " + DataFields[11].ToString());
        }
      }
      else
      {
        // An empty units field is logged as a warning but does not stop parsing of field 12.
        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, (int)Debugging.Enumerations.EventIds.EventIdDebug,
             className + METHOD_NAME + ": unknown RangeUnits");
      }

      // Count is at least 13 at this point, so the count test is always true. Only the first
      // character of the field is examined.
      if (DataFields.Count >= 13 && DataFields[12].Length > 0)
      {
        // Unlike the units field, extra characters are ignored here. "HX" still yields Head_Up,
        // and "North" yields North_Up.
        if (DataFields[12][0] == 'C')
        {
          DisplayRotation = DisplayRotationDataType.Course_Up;
        }
        else if (DataFields[12][0] == 'H')
        {
          DisplayRotation = DisplayRotationDataType.Head_Up;
        }
        else if (DataFields[12][0] == 'N')
        {
          DisplayRotation = DisplayRotationDataType.North_Up;
        }
        else
        {
          // An unrecognized rotation letter is logged at Error level, higher than the Warning used
          // for units, and DisplayRotation keeps its enum default.
          Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, (int)Debugging.Enumerations.EventIds.EventIdError,
             className + METHOD_NAME + ": " + "unknown DisplayRotation: " + DataFields[12][0].ToString());
        }
      }
    }

    #endregion // Sentence Construction

    #region Properties

    public string Origin1Range { get; protected set; } // DataField[0]
    public string Origin1Bearing { get; protected set; } // DataField[1]
    public string VariableRangeMarker1 { get; protected set; } // DataField[2]
    public string BearingLine1 { get; protected set; } // DataField[3]

    public string Origin2Range { get; protected set; } // DataField[4]
    public string Origin2Bearing { get; protected set; } // DataField[5]
    public string VariableRangeMarker2 { get; protected set; } // DataField[6]
    public string BearingLine2 { get; protected set; } // DataField[7]

    public string CursorRangeFromOwnShip { get; protected set; } // DataField[8]
    public string CursorBearingDegreesClockwiseFromZero { get; protected set; } // DataField[9]

    public string RangeScale { get; protected set; } // DataField[10]
    public SpeedAndDistanceUnitsDataType RangeUnits { get; protected set; } // DataField[11]
    public DisplayRotationDataType DisplayRotation { get; protected set; } // DataField[12]

    #endregion // Properties

    #region Methods

    /// <summary>
    /// Only a RadarSystemDataSentence or a subclass can compare equal; any other object, including
    /// another Nmea0183Protocol type, returns false.
    /// </summary>
    public override bool Equals(object obj)
    {
      const string METHOD_NAME = "::Equals";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.Enumerations.EventIds.EventIdMethodEntry,
                   className + METHOD_NAME);

      if (obj == null)
      {
        return false;
      }

      // Try to cast to the correct type
      RadarSystemDataSentence value = obj as RadarSystemDataSentence;
      if (value == null)
      {
        return false;
      }

      return equals(this, value);
    }

    public virtual bool Equals(RadarSystemDataSentence value)
    {
      const string METHOD_NAME = "::Equals";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.Enumerations.EventIds.EventIdMethodEntry,
                   className + METHOD_NAME);

      if (value == null)
      {
        return false;
      }

      return equals(this, value);
    }

    public override int GetHashCode()
    {
      const string METHOD_NAME = "::GetHashCode";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.Enumerations.EventIds.EventIdMethodEntry,
                   className + METHOD_NAME);
      return base.GetHashCode();
    }

    #endregion // Methods

    #region Private Methods

    /// <summary>
    /// Touches only the eleven string properties. RangeUnits and DisplayRotation are left at
    /// whatever value they already hold, which is the enum default during construction.
    /// </summary>
    private void initializeProperties()
    {
      const string METHOD_NAME = "::initializeProperties";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.Enumerations.EventIds.EventIdMethodEntry,
                   className + METHOD_NAME);
      Origin1Range = string.Empty;
      Origin1Bearing = string.Empty;
      VariableRangeMarker1 = string.Empty;
      BearingLine1 = string.Empty;
      Origin2Range = string.Empty;
      Origin2Bearing = string.Empty;
      VariableRangeMarker2 = string.Empty;
      BearingLine2 = string.Empty;
      CursorRangeFromOwnShip = string.Empty;
      CursorBearingDegreesClockwiseFromZero = string.Empty;
      RangeScale = string.Empty;
    }

    /// <summary>
    /// Compares sixteen values: eleven strings, the two enums, and Checksum, SentenceIdentifier and
    /// TalkerIdentifier. String fields compare ordinally with !=, so "5.0" and "5" differ even
    /// though they denote the same range.
    /// </summary>
    private bool equals(RadarSystemDataSentence a, RadarSystemDataSentence b)
    {
      const string METHOD_NAME = "::equals";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.Enumerations.EventIds.EventIdMethodEntry,
                   className + METHOD_NAME);

      // Check for null references
      if (a == null && b == null)
      {
        return true;
      }
      if (a == null || b == null)
      {
        return false;
      }

      if (a.BearingLine1 != b.BearingLine1)
      {
        return false;
      }

      if (a.BearingLine2 != b.BearingLine2)
      {
        return false;
      }

      // Including the checksum means two sentences with identical fields but different transmitted
      // checksums are treated as unequal.
      if (a.Checksum != b.Checksum)
      {
        return false;
      }

      if (a.CursorBearingDegreesClockwiseFromZero != b.CursorBearingDegreesClockwiseFromZero)
      {
        return false;
      }

      if (a.CursorRangeFromOwnShip != b.CursorRangeFromOwnShip)
      {
        return false;
      }

      if (a.DisplayRotation != b.DisplayRotation)
      {
        return false;
      }

      if (a.Origin1Bearing != b.Origin1Bearing)
      {
        return false;
      }

      if (a.Origin1Range != b.Origin1Range)
      {
        return false;
      }

      if (a.Origin2Bearing != b.Origin2Bearing)
      {
        return false;
      }

      if (a.Origin2Range != b.Origin2Range)
      {
        return false;
      }

      if (a.RangeScale != b.RangeScale)
      {
        return false;
      }

      if (a.RangeUnits != b.RangeUnits)
      {
        return false;
      }

      if (a.SentenceIdentifier != b.SentenceIdentifier)
      {
        return false;
      }

      if (a.TalkerIdentifier != b.TalkerIdentifier)
      {
        return false;
      }

      if (a.VariableRangeMarker1 != b.VariableRangeMarker1)
      {
        return false;
      }

      if (a.VariableRangeMarker2 != b.VariableRangeMarker2)
      {
        return false;
      }

      return true;
    }

    #endregion // Private Methods

  }
}
