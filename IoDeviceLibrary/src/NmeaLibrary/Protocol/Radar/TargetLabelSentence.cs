/*
 * Represents a TLB target-label sentence, which adds no fields of its own. Parsing, the target
 * properties and their initialization all come from TargetSentence and its base. Equality narrows
 * the accepted type to TargetLabelSentence, then defers to TargetSentence's protected comparison
 * of the protocol and target fields. Clone builds a fresh instance through the message
 * constructor.
 */
using System;
using CommonLibrary;
using CommonLibrary.Protocol;

namespace NmeaLibrary.Protocol.Radar
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public class TargetLabelSentence : TargetSentence
  {

    #region Member Variables

    private const string className = "TargetLabelSentence";
    public const string SENTENCE_IDENTIFIER = "TLB";

    #endregion // Member Variables

    #region Sentence Construction

    public TargetLabelSentence() : base()
    {
      const string METHOD_NAME = "::TargetLabelSentence()";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                   (int)Debugging.Enumerations.EventIds.EventIdMethodEntry,
                   className + METHOD_NAME);

    }

    /// <summary>
    /// Does no parsing here, so the target properties hold whatever the base constructors leave in
    /// them.
    /// </summary>
    public TargetLabelSentence(IDeviceMessage message)
      : base(message)
    {
      const string METHOD_NAME = "::TargetLabelSentence(IDeviceMessage)";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                   (int)Debugging.Enumerations.EventIds.EventIdMethodEntry,
                   className + METHOD_NAME);
    }

    #endregion // Sentence Construction

    #region Methods

    /// <summary>
    /// Requires a TargetLabelSentence, so a TLL sentence with identical target fields still returns
    /// false.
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
      TargetLabelSentence value = obj as TargetLabelSentence;
      if (value == null)
      {
        return false;
      }

      return equals(this, value);
    }

    public virtual bool Equals(TargetLabelSentence value)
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
    /// The casts to TargetSentence select the protected two-argument Equals on the base class
    /// rather than Equals(object), so the comparison covers the Nmea0183Protocol fields plus the
    /// five target properties.
    /// </summary>
    private bool equals(TargetLabelSentence a, TargetLabelSentence b)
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

      return true;
    }

    #endregion // Private Methods

    #region IRadarTargetData

    /// <summary>
    /// Passes this object to the IDeviceMessage constructor, so the copy's fields come from that
    /// construction path rather than from copying properties one by one.
    /// </summary>
    public override IRadarTargetData Clone()
    {
      const string METHOD_NAME = "::Clone";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.Enumerations.EventIds.EventIdMethodEntry,
                   className + METHOD_NAME);

      // Return a deep copy
      return new TargetLabelSentence(this as IDeviceMessage);
    }

    #endregion
  }
}
