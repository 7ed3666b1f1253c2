/*
 * Builds one LTE scan result entry from a range of raw MikroTik API reply lines and compares
 * entries. The list constructor resets all properties through the default constructor. It then
 * maps each "=name=value" line to operator, code, access technology, signal readings or section
 * number, and hands unknown names to the base ParseResponse. Both a message attribute and a
 * .section attribute mark the entry valid, and the message text is stored in AccessTechnology.
 * Equals compares the scan properties and the base Id; GetDifferences reports the same properties
 * plus Comment.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using CommonLibrary;

namespace RouterLibrary.Protocol.MikroTik
{
  /// <summary>
  /// Lte Interface Scan fields
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(false)]
  public class LteInterfaceScanFieldsType : ResponseFieldsType
  {
    #region data
    private const string className = "LteInterfaceScanFieldsType";

    private const string OPERATOR_FIELD     = "operator";
    private const string CODE_FIELD         = "code";
    private const string ACCESS_TECHNOLOGY_FIELD = "access-technology";
    private const string RSSI_FIELD        = "rssi";
    private const string RSRP_FIELD        = "rsrp";
    private const string RSRQ_FIELD        = "rsrq";
    /// <summary>
    /// The leading dot is part of the attribute name, so a line reads "=.section=N" and must match
    /// ".section" exactly.
    /// </summary>
    private const string SECTION_FIELD     = ".section";
    #endregion

    #region properties

    protected override string ClassName { get { return className; } }

    public string Operator { get; private set; }
    public int Code { get; private set; }
    public string AccessTechnology { get; private set; }
    public int Rssi { get; private set; }
    public int Rsrp { get; private set; }
    public int Rsrq { get; private set; }
    /// <summary>
    /// Set from .section; it is 0 by default and also 0 when the value is not a number.
    /// </summary>
    public int Section { get; private set; }

    #endregion

    #region constructors

    public LteInterfaceScanFieldsType() : base()
    {
      const string mName = "::LteInterfaceScanFieldsType";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.IDs.CONSTRUCTOR, className + mName);

      initializeProperties();
    } //end LteInterfaceScanFieldsType()

    /// <summary>
    /// Parses lines from startIndex up to but not including stopIndex; an empty range leaves every
    /// property at its default.
    /// </summary>
    public LteInterfaceScanFieldsType(List<string> mikroTikResponseMessage, int startIndex, int stopIndex)
      : this()
    {
      const string mName = "::LteInterfaceScanFieldsType";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.IDs.CONSTRUCTOR, className + mName);

      for (int i = startIndex; i < stopIndex; i++)
      {
        // Split without a limit: a value containing '=' gives more than three parts and aborts
        // parsing at the check below.
        string[] split = mikroTikResponseMessage[i].Split(new char[] { '=' });

        if (split.Length != 3)
        {
          // Framing lines are skipped without being appended; any other malformed line ends
          // parsing and keeps what was already read.
          if (split.Length >= 1 && (split[0] == RESPONSE_DONE || split[0] == RESPONSE_START))
            continue;

          Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, (int)System.Diagnostics.TraceEventType.Error, className + mName + ": invalid split");
          return;
        }

        switch (split[1])
        {
          // MESSAGE_FIELD comes from the base class. Its text is stored in AccessTechnology, so
          // whichever of message and access-technology comes later in the range wins.
          case MESSAGE_FIELD:
            AccessTechnology = split[2];
            IsValidResponse = true;
            break;
          case OPERATOR_FIELD:
            Operator = split[2];
            break;
          case CODE_FIELD:
            int intResult = 0;
            // TryParse stores 0 on failure, so a non-numeric code reads as 0.
            int.TryParse( split[2], out intResult);
            Code = intResult;
            break;
          case ACCESS_TECHNOLOGY_FIELD:
            AccessTechnology = split[2];
            break;
          case RSSI_FIELD:
            int rsii = 0;
            int.TryParse(split[2], out rsii);
            Rssi = rsii;
            break;
          case RSRP_FIELD:
            int rsrp = 0;
            int.TryParse(split[2], out rsrp);
            Rsrp = rsrp;
            break;
          case RSRQ_FIELD:
            int rsrq = 0;
            int.TryParse(split[2], out rsrq);
            Rsrq = rsrq;
            break;
          case SECTION_FIELD:
            int section = 0;
            int.TryParse(split[2], out section);
            Section = section;
            // An entry carrying a .section index is marked valid, just like one carrying a
            // message.
            IsValidResponse = true;
            break;
          default:
            ParseResponse(split[1], split[2]);
            break;
        } //end switch

        // Every accepted line, including those passed to ParseResponse, is appended with no
        // separator.
        MikroTikResponseMessage += mikroTikResponseMessage[i];
      }//end for
    } //end LteInterfaceScanFieldsType()
    #endregion

    public override bool Equals(object obj)
    {
      const string mName = "::Equals";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.IDs.METHOD_ENTER, className + mName);

      if (obj == null)
      {
        return false;
      }

      LteInterfaceScanFieldsType t = obj as LteInterfaceScanFieldsType;

      if (t == null)
      {
        return false;
      }

      return equals(this, t);
    }

    public virtual bool Equals( LteInterfaceScanFieldsType value)
    {
      const string mName = "::Equals";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.IDs.METHOD_ENTER, className + mName);

      if (value == null) return false;

      return equals(this, value);
    }

    public override int GetHashCode()
    {
      const string mName = "::GetHashCode";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.IDs.METHOD_ENTER, className + mName);

      return base.GetHashCode();
    }

    /// <summary>
    /// Maps each differing property name to this instance's value as a string. A null argument is
    /// compared as a default instance, so for example Rssi -70 against a null argument adds "Rssi"
    /// -&gt; "-70".
    /// </summary>
    public Hashtable GetDifferences(LteInterfaceScanFieldsType fields)
    {
      const string mName = "::GetDifferences";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.IDs.METHOD_ENTER, className + mName);

      Hashtable hashtable = new Hashtable();
      if (fields == null)
      {
        fields = new LteInterfaceScanFieldsType();
      }

      if (Operator != fields.Operator)
      {
        hashtable.Add("Operator", Operator);
      }

      if (Code != fields.Code)
      {
        hashtable.Add("Code", Code.ToString());
      }

      if (AccessTechnology != fields.AccessTechnology)
      {
        hashtable.Add("AccessTechnology", AccessTechnology);
      }

      if (Rssi != fields.Rssi)
      {
        hashtable.Add("Rssi", Rssi.ToString());
      }

      if (Rsrp != fields.Rsrp)
      {
        hashtable.Add("Rsrp", Rsrp.ToString());
      }

      if (Rsrq != fields.Rsrq)
      {
        hashtable.Add("Rsrq", Rsrq.ToString());
      }

      if (Section != fields.Section)
      {
        hashtable.Add("Section", Section.ToString());
      }

      if (Comment != fields.Comment)
      {
        hashtable.Add("Comment", Comment);
      }

      if (Id != fields.Id)
      {
        hashtable.Add("Id", Id);
      }

      return hashtable;
    }
    #region local methods

    /// <summary>
    /// Strings start empty rather than null, so fresh instances compare equal and yield no
    /// differences against each other.
    /// </summary>
    private void initializeProperties()
    {
      const string mName = "::initializeProperties";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.IDs.METHOD_ENTER, className + mName);

      Operator = string.Empty;
      Code = 0;
      AccessTechnology = string.Empty;
      Rssi = 0;
      Rsrp = 0;
      Rsrq = 0;
      Section = 0;
    } //end initializeProperties

    /// <summary>
    /// Returns false at the first differing property, from Operator through Section and then Id.
    /// </summary>
    private bool equals(LteInterfaceScanFieldsType a, LteInterfaceScanFieldsType b)
    {
      const string mName = "::Equals";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.IDs.METHOD_ENTER, className + mName);

      if (a == null && b == null)
      {
        return true;
      }
      else if (a == null || b == null)
      {
        return false;
      }

      if (a.Operator != b.Operator)
      {
        return false;
      }

      if (a.Code != b.Code)
      {
        return false;
      }

      if (a.AccessTechnology != b.AccessTechnology)
      {
        return false;
      }

      if (a.Rssi != b.Rssi)
      {
        return false;
      }

      if (a.Rsrp != b.Rsrp)
      {
        return false;
      }

      if (a.Rsrq != b.Rsrq)
      {
        return false;
      }

      if (a.Section != b.Section)
      {
        return false;
      }

      if (a.Id != b.Id)
      {
        return false;
      }

      return true;
    }
    #endregion

  }//end LteInterfaceScanFieldsType
} //end namespace RouterLibrary.Protocol.MikroTik
