/*
 * Represents a TLL target latitude and longitude sentence. It adds TargetCoordinates to the target
 * fields inherited from TargetSentence and overrides the two initialization hooks to fill them.
 * InitializeProperties supplies empty coordinates after the base defaults. InitializeDataFields
 * reads fields 0 to 7, plus an optional reference flag in field 8, into number, position, name,
 * time and status. Equality first applies TargetSentence's comparison and then compares
 * coordinates. Clone rebuilds the sentence through the message constructor.
 */
using System;
using System.Linq;
using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Protocol;

namespace NmeaLibrary.Protocol.Radar
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public class TargetLatitudeAndLongitudeSentence : TargetSentence
  {

    #region Member Variables

    private const string className = "TargetLatitudeAndLongitudeSentence";
    public const string SENTENCE_IDENTIFIER = "TLL";

    #endregion // Member Variables

    #region Sentence Construction

    public TargetLatitudeAndLongitudeSentence() : base()
    {
      const string METHOD_NAME = "::TargetLatitudeAndLongitudeSentence()";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                   (int)Debugging.Enumerations.EventIds.EventIdMethodEntry,
                   className + METHOD_NAME);

    }

    public TargetLatitudeAndLongitudeSentence(IDeviceMessage message)
      : base(message)
    {
      const string METHOD_NAME = "::TargetLatitudeAndLongitudeSentence(IDeviceMessage)";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                   (int)Debugging.Enumerations.EventIds.EventIdMethodEntry,
                   className + METHOD_NAME);
    }


    #endregion // Sentence Construction

    #region Properties

    /// <summary>
    /// Built from four raw fields in InitializeDataFields; InitializeProperties sets an empty
    /// instance so that equals can call Equals on it without a null check.
    /// </summary>
    public SpatialCoordinatesDataType TargetCoordinates { get; protected set; }

    #endregion // Properties

    #region Methods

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
      TargetLatitudeAndLongitudeSentence value = obj as TargetLatitudeAndLongitudeSentence;
      if (value == null)
      {
        return false;
      }

      return equals(this, value);
    }

    public virtual bool Equals(TargetLatitudeAndLongitudeSentence value)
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
    /// Calls the base first so the target defaults are set, then adds the coordinates. When invoked
    /// from the TargetSentence constructor this runs before this class's constructor body.
    /// </summary>
    protected override void InitializeProperties()
    {
      const string METHOD_NAME = "::initializeProperties";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.Enumerations.EventIds.EventIdMethodEntry,
                   className + METHOD_NAME);
      base.InitializeProperties();
      TargetCoordinates = new SpatialCoordinatesDataType();
    }

    /// <summary>
    /// Calls the base first, then needs indices 0 to 7; index 8 is optional and checked separately.
    /// With fewer than eight fields it returns early, so the target values keep their earlier
    /// values.
    /// </summary>
    protected override void InitializeDataFields()
    {
      const string METHOD_NAME = "::InitializeDataFields";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.Enumerations.EventIds.EventIdMethodEntry,
                   className + METHOD_NAME);
      base.InitializeDataFields();

      if (DataFields == null || DataFields.Count < 8)
      {
        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, (int)Debugging.Enumerations.EventIds.EventIdError,
             className + METHOD_NAME + ": " + "DataFields == null || DataFields.Count < 9");
        return;
      }

      // int.TryParse sets value to 0 on failure, and the value is stored even when the warning
      // fires. "abc" stores 0, "123" stores 123 and "-5" stores -5, each with a warning.
      int value = 0;
      bool isParsed = int.TryParse(DataFields[0], out value);
      if (!(isParsed && value >= 0) || value > 99)
      {
        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning,
                  (int)Debugging.Enumerations.EventIds.EventIdWarning,
                  className + METHOD_NAME + ": " + "invalid TargetNumber: " + DataFields[0]);
      }
      TargetNumber = value;
      // Fields 1 to 4 are passed unparsed to SpatialCoordinatesDataType, which interprets them.
      TargetCoordinates = new SpatialCoordinatesDataType(DataFields[1], DataFields[2], DataFields[3], DataFields[4]);

      TargetName = DataFields[5];

      // Conversion of the time field to a DateTime is done by the inherited
      // ConvertUtcStringToDateTime.
      UtcTime = ConvertUtcStringToDateTime(DataFields[6]);

      // The status must match a whole field. Any other value, including an empty one, is logged,
      // and TargetStatus keeps its earlier value, Lost after InitializeProperties.
      if (DataFields[7] == "T")
      {
        TargetStatus = TargetStatusDataType.Tracking;
      }
      else if (DataFields[7] == "Q")
      {
        TargetStatus = TargetStatusDataType.Query;
      }
      else if (DataFields[7] == "L")
      {
        TargetStatus = TargetStatusDataType.Lost;
      }
      else
      {
        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning,
                  (int)Debugging.Enumerations.EventIds.EventIdWarning,
                  className + METHOD_NAME + ": " + "unknown TargetStatus: " + DataFields[7]);
      }

      // Only a leading 'R' sets the flag. A missing ninth field, an empty field or any other
      // letter gives false, so with exactly eight fields the target is never a reference target.
      if (DataFields.Count >= 9 && DataFields[8].Length > 0 &&
          DataFields[8][0] == 'R')
      {
        IsReferenceTarget = true;
      }
      else
      {
        IsReferenceTarget = false;
      }
    }

    /// <summary>
    /// Runs TargetSentence's comparison first, then compares coordinates. The cast selects the
    /// ISpatialCoordinate overload of Equals on SpatialCoordinatesDataType.
    /// </summary>
    private bool equals(TargetLatitudeAndLongitudeSentence a, TargetLatitudeAndLongitudeSentence b)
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

      if (!base.Equals(a as TargetSentence, b as TargetSentence))
      {
        return false;
      }

      if (!a.TargetCoordinates.Equals((ISpatialCoordinate)b.TargetCoordinates))
      {
        return false;
      }

      return true;
    }

    #endregion // Private Methods

    #region IRadarTargetData

    /// <summary>
    /// Reuses the message constructor with this object as the message, so the copy's values come
    /// from that path.
    /// </summary>
    public override IRadarTargetData Clone()
    {
      const string METHOD_NAME = "::Clone";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.Enumerations.EventIds.EventIdMethodEntry,
                   className + METHOD_NAME);

      // Return a deep copy
      return new TargetLatitudeAndLongitudeSentence(this as IDeviceMessage);
    }

    #endregion
  }
}
