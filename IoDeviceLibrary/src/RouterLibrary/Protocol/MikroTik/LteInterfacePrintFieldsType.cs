/*
 * Builds a snapshot of an LTE interface print reply from a range of raw MikroTik API reply lines
 * and compares snapshots. The list constructor resets all properties via the default constructor.
 * It then reads each "=name=value" line into name, MTU, MAC address, APN profiles, network mode,
 * Id or Comment, ignoring other names. A mac-address attribute marks the reply valid. Equals and
 * GetDifferences examine the same five properties plus Comment and Id.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using CommonLibrary;

namespace RouterLibrary.Protocol.MikroTik
{
  /// <summary>
  /// LteInterface Print fields
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(false)]
  public class LteInterfacePrintFieldsType : ResponseFieldsType
  {
    #region data
    private const string className = "LteInterfacePrintFieldsType";

    /// <summary>
    /// Matched exactly against the text between the first and second '=' of a reply line.
    /// </summary>
    private const string NAME_FIELD      = "name";
    private const string MTU_FIELD     = "mtu";
    private const string MACADDRESS_FIELD    = "mac-address";
    private const string APN_PROFILES     = "apn-profiles";
    private const string NETWORK_MODE        = "network-mode";
    #endregion

    #region properties

    protected override string ClassName { get { return className; } }

    public string Name { get; private set; }
    public int Mtu { get; private set; }
    public string MacAddress { get; private set; }
    public string ApnProfiles { get; private set; }
    public string NetworkMode { get; private set; }

    #endregion

    #region constructors

    public LteInterfacePrintFieldsType() : base()
    {
      const string mName = "::LteInterfacePrintFieldsType";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.IDs.CONSTRUCTOR, className + mName);

      initializeProperties();
    } //end LteInterfacePrintFieldsType()

    /// <summary>
    /// Parses lines from startIndex up to but not including stopIndex; an empty range leaves the
    /// defaults in place.
    /// </summary>
    public LteInterfacePrintFieldsType(List<string> mikroTikResponseMessage, int startIndex, int stopIndex)
      : this()
    {
      const string mName = "::LteInterfacePrintFieldsType";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.IDs.CONSTRUCTOR, className + mName);

      for (int i = startIndex; i < stopIndex; i++)
      {
        // The limit of 3 keeps any '=' inside the value, so "=apn-profiles=a=b" yields the value
        // "a=b" instead of failing the length check.
        string[] split = mikroTikResponseMessage[i].Split(new char[] { '=' }, 3);

        if (split.Length != 3)
        {
          // Framing lines are skipped. Any other line without two '=' stops parsing and keeps the
          // properties already read.
          if (split.Length >= 1 && (split[0] == RESPONSE_DONE || split[0] == RESPONSE_START))
            continue;

          Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, (int)System.Diagnostics.TraceEventType.Error, className + mName + ": invalid split");
          return;
        }

        switch (split[1])
        {
          case NAME_FIELD:
            Name = split[2];
            break;
          case MTU_FIELD:
            // Int32.Parse throws FormatException on an empty or non-numeric mtu, so such a reply
            // ends construction with an exception rather than storing 0.
            Mtu = Int32.Parse(split[2]);
            break;
          case MACADDRESS_FIELD:
            MacAddress = split[2];
            // mac-address is the only attribute that sets IsValidResponse here.
            IsValidResponse = true;
            break;
          case APN_PROFILES:
            ApnProfiles = split[2];
            break;
          case NETWORK_MODE:
            NetworkMode = split[2];
            break;
          // Id and Comment are stored directly here. Unknown names fall to the default case and
          // are ignored, but the line is still appended below.
          case ID_FIELD:
            Id = split[2];
            break;
          case COMMENT_FIELD:
            Comment = split[2];
            break;
          default:
            break;
        } //end switch

        MikroTikResponseMessage += mikroTikResponseMessage[i];
      }//end for
    } //end LteInterfacePrintFieldsType()
    #endregion

    public override bool Equals(object obj)
    {
      const string mName = "::Equals";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.IDs.METHOD_ENTER, className + mName);

      if (obj == null)
      {
        return false;
      }

      LteInterfacePrintFieldsType t = obj as LteInterfacePrintFieldsType;

      if (t == null)
      {
        return false;
      }

      return equals(this, t);
    }

    public virtual bool Equals(LteInterfacePrintFieldsType value)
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
    /// Records this instance's value, keyed by property name, for every property that differs from
    /// fields. A null argument is treated as a default instance, so each non-empty or non-zero
    /// value is reported.
    /// </summary>
    public Hashtable GetDifferences(LteInterfacePrintFieldsType fields)
    {
      const string mName = "::GetDifferences";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.IDs.METHOD_ENTER, className + mName);

      Hashtable hashtable = new Hashtable();
      if (fields == null)
      {
        fields = new LteInterfacePrintFieldsType();
      }

      if (Name != fields.Name)
      {
        hashtable.Add("Name", Name);
      }

      if (Mtu != fields.Mtu)
      {
        hashtable.Add("Mtu", Mtu.ToString());
      }

      if (MacAddress != fields.MacAddress)
      {
        hashtable.Add("MacAddress", MacAddress.ToString());
      }

      if (ApnProfiles != fields.ApnProfiles)
      {
        hashtable.Add("ApnProfiles", ApnProfiles.ToString());
      }

      if (NetworkMode != fields.NetworkMode)
      {
        hashtable.Add("NetworkMode", NetworkMode.ToString());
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
    /// Empty strings rather than null keep the != comparisons in equals and GetDifferences free of
    /// null-versus-empty mismatches.
    /// </summary>
    private void initializeProperties()
    {
      const string mName = "::initializeProperties";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.IDs.METHOD_ENTER, className + mName);

      Name = string.Empty;
      Mtu = 0;
      MacAddress = string.Empty;
      ApnProfiles = string.Empty;
      NetworkMode = string.Empty;
    } //end initializeProperties

    /// <summary>
    /// Returns false at the first differing property, checking the five print properties and then
    /// Comment and Id.
    /// </summary>
    private bool equals(LteInterfacePrintFieldsType a, LteInterfacePrintFieldsType b)
    {
      const string mName = "::Equals";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.IDs.METHOD_ENTER, className + mName);
      if (a == null && b == null)
      {
        return true;
      }
      else if ( a == null || b == null) {
        return false;
      }

      if ( a.Name != b.Name)
{
        return false;
      }

      if (a.Mtu != b.Mtu)
      {
        return false;
      }

      if (a.MacAddress != b.MacAddress)
      {
        return false;
      }

      if (a.ApnProfiles != b.ApnProfiles)
      {
        return false;
      }

      if (a.NetworkMode != b.NetworkMode)
      {
        return false;
      }

      if (a.Comment != b.Comment)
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

  }//end LteInterfacePrintFieldsType
} //end namespace RouterLibrary.Protocol.MikroTik
