/*
 * Holds own-ship motion data (heading, course, set, drift, speed and their reference systems) and
 * takes its values from an OwnShipDataSentence. The constructor fills the nested values with empty
 * instances. UpdateOwnShipDataData then replaces all eight properties with the sentence's values
 * in one call. The public Equals overloads null-check the argument and hand off to one of two
 * private equals methods. These apply the same eight field checks, against either another
 * OwnShipDataType or a sentence, so a stored state can be tested against a new sentence before it
 * is applied.
 */
using System;
using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Protocol;

namespace NmeaLibrary.Protocol.Radar
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public class OwnShipDataType
  {

    #region Member Variables

    private const string className = "OwnShipDataType";

    #endregion // Member Variables

    #region Constructor

    /// <summary>
    /// Sets the nested values to new instances so that equals can call Equals on them without a
    /// null check. CourseReference is not set here, so it keeps its enum default until
    /// UpdateOwnShipDataData runs, and IsDataValid starts false.
    /// </summary>
    public OwnShipDataType()
    {
      const string METHOD_NAME = "::OwnShipDataType";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.Enumerations.EventIds.EventIdMethodEntry,
                   className + METHOD_NAME);

      Heading = new BearingAndCourseDataType();
      SpeedReference = ReferenceSystemDataType.Bottom_tracking_log;
      IsDataValid = false;
      VesselCourse = new BearingAndCourseDataType();
      VesselDrift = new SpeedAndDistanceDataType();
      VesselSet = new BearingAndCourseDataType();
      VesselSpeed = new SpeedAndDistanceDataType();
    }

    #endregion // Constructor

    #region Properties

    /// <summary>
    /// Assigned only by UpdateOwnShipDataData; before that it holds the default value of
    /// ReferenceSystemDataType.
    /// </summary>
    public ReferenceSystemDataType CourseReference { get; protected set; }

    public BearingAndCourseDataType Heading { get; protected set; }

    public ReferenceSystemDataType SpeedReference { get; protected set; }

    public bool IsDataValid { get; protected set; }

    public BearingAndCourseDataType VesselCourse { get; protected set; }

    public SpeedAndDistanceDataType VesselDrift { get; protected set; }

    public BearingAndCourseDataType VesselSet { get; protected set; }

    public SpeedAndDistanceDataType VesselSpeed { get; protected set; }

    #endregion // Properties

    #region Methods

    /// <summary>
    /// Assigns every property from the sentence, including IsDataValid, so an invalid sentence
    /// still overwrites the stored values and only the flag tells the caller. A null sentence
    /// throws on the first property read.
    /// </summary>
    public void UpdateOwnShipDataData(OwnShipDataSentence ownShipDataSentence)
    {
      const string METHOD_NAME = "::UpdateOwnShipDataData";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.Enumerations.EventIds.EventIdMethodEntry,
                   className + METHOD_NAME);

      CourseReference = ownShipDataSentence.CourseReference;
      Heading = ownShipDataSentence.Heading;
      SpeedReference = ownShipDataSentence.SpeedReference;
      IsDataValid = ownShipDataSentence.IsDataValid;
      VesselCourse = ownShipDataSentence.VesselCourse;
      VesselDrift = ownShipDataSentence.VesselDrift;
      VesselSet = ownShipDataSentence.VesselSet;
      VesselSpeed = ownShipDataSentence.VesselSpeed;
    }

    /// <summary>
    /// Accepts only OwnShipDataType or a subclass; an OwnShipDataSentence passed as object fails
    /// the cast and returns false, so callers comparing with a sentence must use the typed
    /// overload.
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
      OwnShipDataType value = obj as OwnShipDataType;
      if (value == null)
      {
        return false;
      }

      return equals(this, value);
    }

    public virtual bool Equals(OwnShipDataType value)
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

    /// <summary>
    /// Compares stored state directly with a parsed sentence through the second equals overload,
    /// using the same property names on both sides.
    /// </summary>
    public virtual bool Equals(OwnShipDataSentence value)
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

    /// <summary>
    /// Requires Heading, VesselCourse, VesselDrift, VesselSet and VesselSpeed on a to be non-null,
    /// because Equals is called on them. The constructor guarantees this, but after
    /// UpdateOwnShipDataData they hold whatever the sentence supplied.
    /// </summary>
    private bool equals(OwnShipDataType a, OwnShipDataType b)
    {
      const string METHOD_NAME = "::equals";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.Enumerations.EventIds.EventIdMethodEntry,
                   className + METHOD_NAME);

      if (a == null && b == null)
      {
        return true;
      }
      if (a == null || b == null)
      {
        return false;
      }

      // Checks run in a fixed order and the first mismatch returns false. The enum and bool fields
      // use !=, and the nested types use their own Equals.
      if (a.CourseReference != b.CourseReference)
      {
        return false;
      }

      if (!a.Heading.Equals(b.Heading))
      {
        return false;
      }

      if (a.IsDataValid != b.IsDataValid)
      {
        return false;
      }

      if (a.SpeedReference != b.SpeedReference)
      {
        return false;
      }

      if (!a.VesselCourse.Equals(b.VesselCourse))
      {
        return false;
      }

      if (!a.VesselDrift.Equals(b.VesselDrift))
      {
        return false;
      }

      if (!a.VesselSet.Equals(b.VesselSet))
      {
        return false;
      }

      if (!a.VesselSpeed.Equals(b.VesselSpeed))
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Mirrors the OwnShipDataType overload check for check, reading the same eight properties from
    /// the sentence. A change to one overload must be repeated in the other to keep both
    /// comparisons in step.
    /// </summary>
    private bool equals(OwnShipDataType a, OwnShipDataSentence b)
    {
      const string METHOD_NAME = "::equals";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.Enumerations.EventIds.EventIdMethodEntry,
                   className + METHOD_NAME);

      if (a == null && b == null)
      {
        return true;
      }
      if (a == null || b == null)
      {
        return false;
      }

      if (a.CourseReference != b.CourseReference)
      {
        return false;
      }

      if (!a.Heading.Equals(b.Heading))
      {
        return false;
      }

      if (a.IsDataValid != b.IsDataValid)
      {
        return false;
      }

      if (a.SpeedReference != b.SpeedReference)
      {
        return false;
      }

      if (!a.VesselCourse.Equals(b.VesselCourse))
      {
        return false;
      }

      if (!a.VesselDrift.Equals(b.VesselDrift))
      {
        return false;
      }

      if (!a.VesselSet.Equals(b.VesselSet))
      {
        return false;
      }

      if (!a.VesselSpeed.Equals(b.VesselSpeed))
      {
        return false;
      }

      return true;
    }

    #endregion // Methods

  }
}
