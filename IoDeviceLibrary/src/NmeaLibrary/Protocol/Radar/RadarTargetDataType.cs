/*
 * Stores one radar target's number, name, status, time and reference flag as a standalone value
 * object that implements IRadarTargetData. It can be built with defaults or copied from any
 * IRadarTargetData, such as a parsed target sentence. Equality and hashing both use the same five
 * properties. Equality accepts any IRadarTargetData implementation, so a value copied from a
 * sentence compares equal to that sentence. Clone goes through the copy constructor.
 */
using System;
using CommonLibrary;
using CommonLibrary.Protocol;

namespace NmeaLibrary.Protocol.Radar
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public class RadarTargetDataType : IRadarTargetData
  {

    #region Member Variables

    private const string className = "RadarTargetDataType";

    #endregion // Member Variables

    #region Constructors

    /// <summary>
    /// TargetNumber starts at -1, whereas TargetSentence defaults to 0. UtcTime is stamped from
    /// DateTime.Now at construction.
    /// </summary>
    public RadarTargetDataType()
    {
      const string METHOD_NAME = "::RadarTargetDataType";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.Enumerations.EventIds.EventIdMethodEntry,
                   className + METHOD_NAME);

      IsReferenceTarget = false;
      TargetName = string.Empty;
      TargetNumber = -1;
      TargetStatus = TargetStatusDataType.Lost;
      UtcTime = DateTime.Now;
    }

    /// <summary>
    /// When passed null, returns without assigning anything, leaving TargetName null, TargetNumber
    /// 0, IsReferenceTarget false, and the enum and DateTime at their defaults. GetHashCode handles
    /// the null name.
    /// </summary>
    public RadarTargetDataType(IRadarTargetData radarTargetData)
    {
      const string METHOD_NAME = "::RadarTargetDataType";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.Enumerations.EventIds.EventIdMethodEntry,
                   className + METHOD_NAME);

      if (radarTargetData == null)
      {
        return;
      }

      IsReferenceTarget = radarTargetData.IsReferenceTarget;
      TargetName = radarTargetData.TargetName;
      TargetNumber = radarTargetData.TargetNumber;
      TargetStatus = radarTargetData.TargetStatus;
      UtcTime = radarTargetData.UtcTime;
    }

    #endregion // Constructors

    #region IRadarTargetData

    public bool IsReferenceTarget { get; protected set; }

    public string TargetName { get; protected set; }

    public int TargetNumber { get; protected set; }

    public TargetStatusDataType TargetStatus { get; protected set; }

    public DateTime UtcTime { get; protected set; }

    #endregion // IRadarTargetData

    #region Public Methods

    /// <summary>
    /// Casts to the interface rather than the class, so any IRadarTargetData with the same five
    /// values, such as a TargetLatitudeAndLongitudeSentence, compares equal.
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
      IRadarTargetData value = obj as IRadarTargetData;
      if (value == null)
      {
        return false;
      }

      return equals(this, value);
    }

    public virtual bool Equals(IRadarTargetData value)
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
    /// The hash is based on the same properties that equals compares, so equal instances share a hash.
    /// </summary>
    public override int GetHashCode()
    {
      const string METHOD_NAME = "::GetHashCode";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.Enumerations.EventIds.EventIdMethodEntry,
                   className + METHOD_NAME);

      // Folds the five compared properties with multiplier 31 and lets overflow wrap. For
      // TargetNumber 5, the first step gives 17 * 31 + 5 = 532 before the name's hash is folded
      // in.
      unchecked
      {
        int hash = 17;
        hash = hash * 31 + TargetNumber;
        hash = hash * 31 + (TargetName == null ? 0 : TargetName.GetHashCode());
        hash = hash * 31 + TargetStatus.GetHashCode();
        hash = hash * 31 + UtcTime.GetHashCode();
        hash = hash * 31 + IsReferenceTarget.GetHashCode();
        return hash;
      }
    }

    /// <summary>
    /// The copy constructor copies the five property values; the string is immutable and the
    /// DateTime is a value type, so the clone compares equal to the source and is independent of
    /// it.
    /// </summary>
    public IRadarTargetData Clone()
    {
      const string METHOD_NAME = "::Clone";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.Enumerations.EventIds.EventIdMethodEntry,
                   className + METHOD_NAME);

      // Return a deep copy
      return new RadarTargetDataType(this as IRadarTargetData);
    }

    #endregion // Public Methods

    #region Private Methods

    /// <summary>
    /// UtcTime uses DateTime !=, which compares ticks only. Two times with the same ticks but a
    /// different DateTimeKind therefore count as equal.
    /// </summary>
    private bool equals(IRadarTargetData a, IRadarTargetData b)
    {
      const string METHOD_NAME = "::equals";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.Enumerations.EventIds.EventIdMethodEntry,
                   className + METHOD_NAME);

      if (a == null && b == null)
      {
        return true;
      }

      if (a.TargetNumber != b.TargetNumber)
      {
        return false;
      }

      if (a.TargetName != b.TargetName)
      {
        return false;
      }

      if (a.TargetStatus != b.TargetStatus)
      {
        return false;
      }

      if (a.UtcTime != b.UtcTime)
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

  }
}
