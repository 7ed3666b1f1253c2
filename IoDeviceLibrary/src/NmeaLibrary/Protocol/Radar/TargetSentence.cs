/*
 * Abstract base for radar target sentences. It combines Nmea0183Protocol parsing with the
 * IRadarTargetData properties (number, name, time, status and reference flag), which derived
 * sentence types fill. It supplies defaults through an overridable InitializeProperties and a
 * protected two-argument Equals. That Equals first compares the protocol-level fields through the
 * base class and then the five target properties; subclasses call it before their own checks.
 * Clone is left to each subclass.
 */
using System;
using CommonLibrary;
using CommonLibrary.Protocol;

namespace NmeaLibrary.Protocol.Radar
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public abstract class TargetSentence : Nmea0183Protocol, IRadarTargetData
  {

    #region Member Variables

    private const string className = "TargetSentence";

    #endregion // Member Variables

    #region Sentence Construction

    /// <summary>
    /// InitializeProperties is virtual, so a subclass override such as
    /// TargetLatitudeAndLongitudeSentence's runs here, before the subclass constructor body and its
    /// field initializers.
    /// </summary>
    public TargetSentence() : base()
    {
      const string METHOD_NAME = "::TargetSentence()";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                   (int)Debugging.Enumerations.EventIds.EventIdMethodEntry,
                   className + METHOD_NAME);

      InitializeProperties();
    }

    /// <summary>
    /// Does not call InitializeProperties itself, so the property state after message construction
    /// depends on what base(message) does.
    /// </summary>
    public TargetSentence(IDeviceMessage message)
      : base(message)
    {
      const string METHOD_NAME = "::TargetSentence(IDeviceMessage)";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                   (int)Debugging.Enumerations.EventIds.EventIdMethodEntry,
                   className + METHOD_NAME);
    }
    #endregion // Sentence Construction

    #region Properties

    /// <summary>
    /// Comments on these properties give the DataFields index that derived parsers read each one
    /// from.
    /// </summary>
    public int TargetNumber { get; protected set; } // DataField[0]
    public string TargetName { get; protected set; } // DataField[5]
    public DateTime UtcTime { get; protected set; } // DataField[6]
    public TargetStatusDataType TargetStatus { get; protected set; } // DataField[7]
    public bool IsReferenceTarget { get; protected set; } // DataField[8]

    #endregion // Properties

    #region Methods

    /// <summary>
    /// Equals(this, value) resolves to the protected two-argument overload, not back to
    /// Equals(object), so this does not recurse.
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
      TargetSentence value = obj as TargetSentence;
      if (value == null)
      {
        return false;
      }

      return Equals(this, value);
    }

    public virtual bool Equals(TargetSentence value)
    {
      const string METHOD_NAME = "::Equals";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.Enumerations.EventIds.EventIdMethodEntry,
                   className + METHOD_NAME);

      if (value == null)
      {
        return false;
      }

      return Equals(this, value);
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
    /// TargetNumber defaults to 0 here but to -1 in RadarTargetDataType. UtcTime becomes
    /// DateTime.MinValue, and the status becomes Lost.
    /// </summary>
    protected override void InitializeProperties()
    {
      const string METHOD_NAME = "::InitializeProperties";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.Enumerations.EventIds.EventIdMethodEntry,
                   className + METHOD_NAME);
      base.InitializeProperties();

      TargetNumber = 0;
      TargetName = string.Empty;
      UtcTime = new DateTime();
      TargetStatus = TargetStatusDataType.Lost;
      IsReferenceTarget = false;
    }

    /// <summary>
    /// The cast picks Nmea0183Protocol's two-argument Equals, so protocol-level fields must match
    /// before the five target properties are checked in a fixed order; the first mismatch returns
    /// false.
    /// </summary>
    protected bool Equals(TargetSentence a, TargetSentence b)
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

      if (!base.Equals(a as Nmea0183Protocol, b as Nmea0183Protocol))
      {
        return false;
      }

      if (a.TargetNumber != b.TargetNumber)
      {
        return false;
      }

      if (a.TargetName != b.TargetName)
      {
        return false;
      }

      if (a.UtcTime != b.UtcTime)
      {
        return false;
      }

      if (a.TargetStatus != b.TargetStatus)
      {
        return false;
      }

      if (a.IsReferenceTarget != b.IsReferenceTarget)
      {
        return false;
      }

      return true;
    }

    #endregion // Private Methods

    #region IRadarTargetData

    /// <summary>
    /// Each sentence type returns its own concrete copy so that callers holding only
    /// IRadarTargetData get a value of the same sentence type.
    /// </summary>
    public abstract IRadarTargetData Clone();

    #endregion
  }
}
