/*
 * Builds a snapshot of an LTE interface info reply from a range of raw MikroTik API reply lines,
 * then compares snapshots. The list constructor first resets every property through the default
 * constructor. It then walks the lines, storing each recognised "=name=value" attribute in a typed
 * property and passing unknown names to the base ParseResponse. An imei attribute marks the
 * snapshot valid. Equals and GetDifferences read the same property set plus the base Comment and
 * Id, so a new property needs a parse case, a reset, a comparison and a difference entry.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using CommonLibrary;

namespace RouterLibrary.Protocol.MikroTik
{
  /// <summary>
  /// LteInterface Info fields
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(false)]
  public class LteInterfaceInfoFieldsType : ResponseFieldsType
  {
    #region data
    /// <summary>
    /// Prefixes every trace message emitted by this class and is returned through ClassName.
    /// </summary>
    private const string className = "LteInterfaceInfoFieldsType";

    /// <summary>
    /// Attribute names as they appear between the first and second '=' of a reply line; the switch
    /// on split[1] matches them exactly and case-sensitively.
    /// </summary>
    private const string PIN_STATUS_FIELD      = "pin-status";
    private const string FUNCTIONALITY_FIELD     = "functionality";
    private const string MANUFACTURER_FIELD    = "manufacturer";
    private const string MODEL_FIELD     = "model";
    private const string REVISION_FIELD        = "revision";
    private const string CURRENT_OPERATOR_FIELD         = "current-operator";
    private const string LAC_FIELD     = "lac";
    private const string CURRENT_CELLID_FIELD         = "current-cellid";
    private const string ACCESS_TECHNOLOGY_FIELD         = "access-technology";
    private const string SESSION_UPTIME_FIELD      = "session-uptime";
    private const string IMEI_FIELD         = "imei";
    private const string IMSI_FIELD       = "imsi";
    private const string EARFCN_FIELD      = "earfcn";
    private const string RSRP_FIELD        = "rsrp";
    private const string RSRQ_FIELD        = "rsrq";
    #endregion

    #region properties

    protected override string ClassName { get { return className; } }

    /// <summary>
    /// Text properties start as empty strings and numeric ones as 0; a numeric value that fails to
    /// parse also becomes 0, overwriting any earlier value.
    /// </summary>
    public string PinStatus { get; private set; }
    public string Functionality { get; private set; }
    public string Manufacturer { get; private set; }
    public string Model { get; private set; }
    public string Revision { get; private set; }
    public string CurrentOperator { get; private set; }
    public int Lac { get; private set; }
    public int CurrentCellId { get; private set; }
    public string AccessTechnology { get; private set; }
    /// <summary>
    /// Stays zero for an empty value, and for a value without unit letters that TimeSpan cannot
    /// parse.
    /// </summary>
    public TimeSpan SessionUptime { get; private set; }
    public long Imei { get; private set; }
    public long Imsi { get; private set; }
    public int Earfcn { get; private set; }
    public int Rsrp { get; private set; }
    public int Rsrq { get; private set; }


    #endregion

    #region constructors

    /// <summary>
    /// Resets all properties so a new instance never exposes null strings; the list constructor
    /// chains here before parsing.
    /// </summary>
    public LteInterfaceInfoFieldsType() : base()
    {
      const string mName = "::LteInterfaceInfoFieldsType";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.IDs.CONSTRUCTOR, className + mName);

      initializeProperties();
    } //end LteInterfaceInfoFieldsType()

    /// <summary>
    /// Parses lines from startIndex up to but not including stopIndex, and both bounds must lie
    /// within the list. An empty range leaves every property at its default and never sets
    /// IsValidResponse.
    /// </summary>
    public LteInterfaceInfoFieldsType(List<string> mikroTikResponseMessage, int startIndex, int stopIndex)
      : this()
    {
      const string mName = "::LteInterfaceInfoFieldsType";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.IDs.CONSTRUCTOR, className + mName);

      for (int i = startIndex; i < stopIndex; i++)
      {
        // Splitting without a limit turns "=imei=123456" into "", "imei", "123456"; a value that
        // itself contains '=' yields more than three parts and fails the check below.
        string[] split = mikroTikResponseMessage[i].Split(new char[] { '=' });

        if (split.Length != 3)
        {
          // Reply framing lines are skipped and are not appended to MikroTikResponseMessage.
          if (split.Length >= 1 && (split[0] == RESPONSE_DONE || split[0] == RESPONSE_START))
            continue;

          Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, (int)System.Diagnostics.TraceEventType.Error, className + mName + ": invalid split");
          // Any other malformed line ends parsing: properties filled from earlier lines are kept
          // and all later lines are ignored.
          return;
        }

        switch (split[1])
        {
          case PIN_STATUS_FIELD:
            PinStatus = split[2];
            break;
          case FUNCTIONALITY_FIELD:
            Functionality = split[2];
            break;
          case MANUFACTURER_FIELD:
            Manufacturer = split[2];
            break;
          case MODEL_FIELD:
            Model = split[2];
            break;
          case REVISION_FIELD:
            Revision = split[2];
            break;
          case CURRENT_OPERATOR_FIELD:
            CurrentOperator = split[2];
            break;
          case LAC_FIELD:
            int lac;
            // TryParse writes 0 on failure, so a non-numeric lac is stored as 0 rather than being
            // left unchanged.
            int.TryParse(split[2], out lac);
            Lac = lac;
            break;
          case CURRENT_CELLID_FIELD:
            int cellid;
            int.TryParse(split[2], out cellid);
            CurrentCellId = cellid;
            break;
          case ACCESS_TECHNOLOGY_FIELD:
            AccessTechnology = split[2];
            break;
          // The uptime arrives as digits separated by unit letters (w, d, h, m, s), which are summed.
          // Without unit letters every non-digit becomes ':' so TimeSpan can parse it.
          case SESSION_UPTIME_FIELD:
            // Worked example: "1w2d3h4m5s" sums 7 days, 2 days, 3 h, 4 min and 5 s to 9.03:04:05.
            // Once any unit has been seen, digits not followed by a unit letter are dropped, so
            // "5m30" gives 5 minutes.
            TimeSpan uptime = new TimeSpan();
            // An empty value yields zero without tracing a warning, and it avoids indexing an
            // empty uptimeString below.
            if (string.IsNullOrEmpty(split[2])) {
              SessionUptime = uptime;
              break;
            }

            string uptimeString = string.Empty;
            long unitValue = 0;
            bool hasUnits = false;
            for (int j = 0; j < split[2].Length; j++)
            {
              char ch = split[2][j];
              if (ch >= '0' && ch <= '9')
              {
                // unitValue accumulates the digits read since the last non-digit, so "12h" adds 12
                // hours.
                unitValue = unitValue * 10 + (ch - '0');
              }
              else
              {
                // Any other non-digit, such as ':', matches no case. It still resets the running
                // number and is written as ':', so "01:02:03" reaches the fallback parse
                // unchanged.
                switch (char.ToLowerInvariant(ch))
                {
                  case 'w': uptime += TimeSpan.FromDays(7 * unitValue); hasUnits = true; break;
                  case 'd': uptime += TimeSpan.FromDays(unitValue); hasUnits = true; break;
                  case 'h': uptime += TimeSpan.FromHours(unitValue); hasUnits = true; break;
                  case 'm': uptime += TimeSpan.FromMinutes(unitValue); hasUnits = true; break;
                  case 's': uptime += TimeSpan.FromSeconds(unitValue); hasUnits = true; break;
                }
                unitValue = 0;
                ch = ':';
              }
              uptimeString += ch.ToString();

            }
            // A trailing separator leaves a trailing ':', which is dropped before the fallback parse.
            if (uptimeString[uptimeString.Length - 1] == ':')
            {//strip off last character
              uptimeString = uptimeString.Substring(0, uptimeString.Length - 1);
            }
            // With units, short-circuiting skips TryParse and keeps the summed value. Without
            // units, a failed TryParse sets uptime to TimeSpan.Zero, and only a warning is traced.
            if (!hasUnits && !TimeSpan.TryParse(uptimeString, out uptime))
            {
              Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, (int)System.Diagnostics.TraceEventType.Warning, className + mName + ": can't parse timespan: " +  split[2]);
            }
            SessionUptime = uptime;
            break;
          case IMEI_FIELD:
            // imei is the only attribute that sets IsValidResponse in this constructor.
            IsValidResponse = true;
            long imeil = 0;
            long.TryParse(split[2], out imeil);
            Imei = imeil;
            break;
          case IMSI_FIELD:
            long imsil = 0;
            long.TryParse(split[2], out imsil);
            Imsi = imsil;
            break;
          case EARFCN_FIELD:
            int earfcn = 0;
            int.TryParse(split[2], out earfcn);
            Earfcn = earfcn;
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
          default:
            // Names not matched above go to the base ParseResponse together with their value.
            ParseResponse(split[1], split[2]);
            break;
        } //end switch

        // Each accepted line, unknown names included, is appended with no separator between lines.
        MikroTikResponseMessage += mikroTikResponseMessage[i];
      }//end for
    } //end LteInterfaceInfoFieldsType()
    #endregion

    /// <summary>
    /// Accepts only instances of this type or a subclass, via as. It then compares every parsed
    /// property plus Comment and Id.
    /// </summary>
    public override bool Equals(object obj)
    {
      const string mName = "::Equals";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.IDs.METHOD_ENTER, className + mName);

      if (obj == null)
      {
        return false;
      }

      LteInterfaceInfoFieldsType t = obj as LteInterfaceInfoFieldsType;

      if (t == null)
      {
        return false;
      }

      return equals(this, t);
    }

    /// <summary>
    /// Typed overload: a null argument is unequal; otherwise the same field comparison as
    /// Equals(object) runs.
    /// </summary>
    public virtual bool Equals(LteInterfaceInfoFieldsType value)
    {
      const string mName = "::Equals";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.IDs.METHOD_ENTER, className + mName);

      if (value == null) return false;

      return equals(this, value);
    }

    /// <summary>
    /// Returns the base class hash rather than one built from the properties that equals compares.
    /// </summary>
    public override int GetHashCode()
    {
      const string mName = "::GetHashCode";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.IDs.METHOD_ENTER, className + mName);

      return base.GetHashCode();
    }

    /// <summary>
    /// Maps each property name to this instance's value, as a string, wherever it differs from
    /// fields; the other side's value is not recorded. A null argument is replaced by a fresh
    /// default instance, so every non-empty string and non-zero number is reported. Example: Rsrp
    /// -95 against -100 adds "Rsrp" -&gt; "-95".
    /// </summary>
    public Hashtable GetDifferences(LteInterfaceInfoFieldsType fields)
    {
      const string mName = "::GetDifferences";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.IDs.METHOD_ENTER, className + mName);

      Hashtable hashtable = new Hashtable();
      if (fields == null)
      {
        fields = new LteInterfaceInfoFieldsType();
      }

      if (PinStatus != fields.PinStatus)
      {
        hashtable.Add("PinStatus", PinStatus);
      }

      if (Functionality != fields.Functionality)
      {
        hashtable.Add("Functionality", Functionality);
      }

      if (Manufacturer != fields.Manufacturer)
      {
        hashtable.Add("Manufacturer", Manufacturer);
      }

      if (Model != fields.Model)
      {
        hashtable.Add("Model", Model);
      }

      if (Revision != fields.Revision)
      {
        hashtable.Add("Revision", Revision);
      }

      if (CurrentOperator != fields.CurrentOperator)
      {
        hashtable.Add("CurrentOperator", CurrentOperator);
      }

      if (Lac != fields.Lac)
      {
        hashtable.Add("Lac", Lac.ToString());
      }

      if (CurrentCellId != fields.CurrentCellId)
      {
        hashtable.Add("CurrentCellId", CurrentCellId.ToString());
      }

      if (AccessTechnology != fields.AccessTechnology)
      {
        hashtable.Add("AccessTechnology", AccessTechnology);
      }

      if (SessionUptime != fields.SessionUptime)
      {
        hashtable.Add("SessionUptime", SessionUptime.ToString());
      }

      if (Imei != fields.Imei)
      {
        hashtable.Add("Imei", Imei.ToString());
      }

      if (Imsi != fields.Imsi)
      {
        hashtable.Add("Imsi", Imsi.ToString());
      }

      if (Earfcn != fields.Earfcn)
      {
        hashtable.Add("Earfcn", Earfcn.ToString());
      }

      if (Rsrp != fields.Rsrp)
      {
        hashtable.Add("Rsrp", Rsrp.ToString());
      }

      if (Rsrq != fields.Rsrq)
      {
        hashtable.Add("Rsrq", Rsrq.ToString());
      }

      // Comment and Id come from the base class and are checked the same way as the LTE
      // properties.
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
    /// Strings start empty rather than null, so two fresh instances compare equal, and a comparison
    /// against a default instance reports only non-empty values.
    /// </summary>
    private void initializeProperties()
    {
      const string mName = "::initializeProperties";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.IDs.METHOD_ENTER, className + mName);

      PinStatus = string.Empty;
      Functionality = string.Empty;
      Manufacturer = string.Empty;
      Model = string.Empty;
      Revision = string.Empty;
      CurrentOperator = string.Empty;
      Lac = 0;
      CurrentCellId = 0;
      AccessTechnology = string.Empty;
      SessionUptime = new TimeSpan();
      Imei = 0;
      Imsi = 0;
      Earfcn = 0;
      Rsrp = 0;
      Rsrq = 0;
    } //end initializeProperties

    /// <summary>
    /// Compares field by field in declaration order and returns false at the first mismatch; string
    /// fields use value equality through !=.
    /// </summary>
    private bool equals(LteInterfaceInfoFieldsType a, LteInterfaceInfoFieldsType b)
    {
      const string mName = "::Equals";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Debugging.IDs.METHOD_ENTER, className + mName);
      if (a == null && b == null)
      {
        return true;
      } else if (a == null || b == null) {
        return false;
      }

      if ( a.PinStatus != b.PinStatus)
{
        return false;
      }

      if (a.Functionality != b.Functionality)
      {
        return false;
      }

      if (a.Manufacturer != b.Manufacturer)
      {
        return false;
      }

      if (a.Model != b.Model)
      {
        return false;
      }

      if (a.Revision != b.Revision)
      {
        return false;
      }

      if (a.CurrentOperator != b.CurrentOperator)
      {
        return false;
      }

      if (a.Lac != b.Lac)
      {
        return false;
      }

      if (a.CurrentCellId != b.CurrentCellId)
      {
        return false;
      }

      if (a.AccessTechnology != b.AccessTechnology)
      {
        return false;
      }

      if (a.SessionUptime != b.SessionUptime)
      {
        return false;
      }

      if (a.Imei != b.Imei)
      {
        return false;
      }

      if (a.Imsi != b.Imsi)
      {
        return false;
      }

      if (a.Earfcn != b.Earfcn)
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

  }//end LteInterfaceInfoFieldsType
} //end namespace RouterLibrary.Protocol.MikroTik
