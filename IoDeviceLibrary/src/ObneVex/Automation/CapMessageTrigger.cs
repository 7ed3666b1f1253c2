/*
 * Matches incoming CAP alerts against a stored alert filter and decides whether an automation
 * action fires. The filter Alert is built directly, restored from XML or a hashtable, or looked up
 * by name in DataManager.Instance.SettingCapAutomationTriggers through UpdateAlert, which reloads
 * the whole trigger from the matching stored JSON. Execute compares a received Alert with the
 * filter through IsSimilar. When AllowExpiredAlerts is false, it also rejects alerts whose first
 * Info block has a past Expires time. ToString and Parse share a text form "CAP Alert: name" with
 * an optional " Expired Active" suffix, and every code path here that creates an Alert clears its
 * NameSpace.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;
using CommonLibrary;
using CommonLibrary.Automation;
using ObneVex.Devices;
using CommonLibrary.Protocol.XML;
using CommonLibrary.Protocol.XML.CAP;

namespace ObneVex.Automation
{
    [XmlRoot("CapMessageTrigger")]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class CapMessageTrigger : Trigger
    {
        #region Private Members

        /// <summary>
        /// Prefixed to every trace message and exception text in this class.
        /// </summary>
        private const string className = "CapMessageTrigger";

        // XML elements and attribute names
        private const string XML_Alert = "Alert";
        private const string XML_AllowExpiredAlerts = "AllowExpired";
        private CommonLibrary.Protocol.XML.CAP.Alert alert;
        /// <summary>
        /// Read only by Execute. The constructors default it to true, while Parse sets it from the
        /// text and the serializers set it from stored values.
        /// </summary>
        private bool allowExpiredAlerts;

        // defaults
        private const bool DEFAULT_ALLOW_EXPIRED_ALERTS = true;

        #endregion Private Members

        #region Public Attributes

        /// <summary>CAP Alert Event </summary>
        [XmlElement("Alert", IsNullable = false)]
        public CommonLibrary.Protocol.XML.CAP.Alert Alert
        {
            get { return alert; }
            // A null value is ignored while no filter is set, so the first assignment must be
            // non-null. After that, PropertyChanged is raised only when the new value is not Equal
            // to the current one.
            set
            {
                if (alert == null)
                {
                    if (value != null)
                    {
                        alert = value;
                        OnPropertyChanged("Alert");
                    }
                    return;
                }

                if (alert.Equals(value))
                    return;
                alert = value;
                OnPropertyChanged("Alert");
            }
        }

        /// <summary>Whether expired CAP alerts may still fire this trigger. </summary>
        [XmlElement("AllowExpired", IsNullable = false)]
        public bool AllowExpiredAlerts
        {
            get { return this.allowExpiredAlerts; }
            set
            {
                if (this.allowExpiredAlerts == value)
                    return;
                this.allowExpiredAlerts = value;
                OnPropertyChanged("AllowExpiredAlerts");
            }
        }

        #endregion Public Attributes

        #region Constructors

        /// <summary>
        /// Starts disarmed with an empty filter and does not consult the stored settings, which is
        /// why UpdateAlert can use it to parse candidates without recursing.
        /// </summary>
        public CapMessageTrigger()
        {
            string funcName = "::CapMessageTrigger";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + funcName);
            this.Armed = false;
            this.ReadXmlEndElementName = className;

            this.Alert = new CommonLibrary.Protocol.XML.CAP.Alert();
            this.Alert.NameSpace = "";

            this.AllowExpiredAlerts = DEFAULT_ALLOW_EXPIRED_ALERTS;
        }

        /// <summary>
        /// The given alert object itself becomes the filter, so clearing NameSpace below also
        /// changes the caller's instance.
        /// </summary>
        public CapMessageTrigger(CommonLibrary.Protocol.XML.CAP.Alert alert)
        {
            string funcName = "::CapMessageTrigger";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + funcName);
            this.Armed = false;
            this.ReadXmlEndElementName = className;

            this.Alert = alert;
            this.Alert.NameSpace = "";

            this.AllowExpiredAlerts = DEFAULT_ALLOW_EXPIRED_ALERTS;
        }

        /// <summary>
        /// Looks the filter up by name in the stored settings. If nothing matches, UpdateAlert
        /// clears Name, so a trigger built from an unknown name ends up unnamed with an empty
        /// filter.
        /// </summary>
        public CapMessageTrigger(string capAlertFilterName)
        {
            string funcName = "::CapMessageTrigger(String)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + funcName);
            this.Armed = false;
            this.ReadXmlEndElementName = className;

            this.Name = capAlertFilterName;
            this.AllowExpiredAlerts = DEFAULT_ALLOW_EXPIRED_ALERTS;

            UpdateAlert();
        }

        #endregion Constructors

        #region Interface Functions
        /// <summary>
        /// The suffix appears only when expired alerts are allowed. For example, Name "Flood" with
        /// AllowExpiredAlerts true gives "CAP Alert: Flood Expired Active", which Parse reads back
        /// as name "flood" with expired alerts allowed.
        /// </summary>
        public override string ToString()
        {
            string funcName = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + funcName);

            string s = "CAP Alert: " + Name;
            if (!AllowExpiredAlerts)
                return s;

            return s + " Expired Active";
        }

        public override void Parse(string trigger, object o = null)
        {
            string funcName = "::Parse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + funcName);

            if (String.IsNullOrEmpty(trigger))
            {
                throw new System.ArgumentNullException(className + funcName + ": invalid trigger: " + trigger);
            }

            // Lowercasing makes the prefix test case-insensitive, but it also makes the Name set
            // below lowercase. UpdateAlert compares names in lowercase, so the lookup still
            // matches.
            trigger = trigger.ToLower();
            if (!trigger.StartsWith("cap alert: "))
            {
                throw new System.ArgumentNullException(className + funcName + ": invalid trigger: " + trigger);
            }

            // The index of the first ':' plus 2 skips the colon and the following space. With the
            // 11-character prefix "cap alert: " that is 9 + 2 = 11, so text holding only the
            // prefix reaches the FormatException below.
            int index = trigger.IndexOf(':') + 2;
            if (index >= trigger.Length)
            {
                throw new System.FormatException(className + funcName);
            }

            // Any " expired active" suffix is removed from the name before the lookup in UpdateAlert.
            string triggerName = trigger.Substring(index);
            if (triggerName.EndsWith(" expired active"))
                triggerName = triggerName.Substring(0, triggerName.Length - " expired active".Length);
            Name = triggerName;
            // UpdateAlert may replace fields from the stored JSON, so AllowExpiredAlerts is set
            // afterwards to let the parsed text decide.
            UpdateAlert();

            // The test runs on the whole lowercased text, not only on the stripped suffix.
            if (trigger.Contains("expired active"))
            {
                AllowExpiredAlerts = true;
            }
            else
            {
                AllowExpiredAlerts = false;
            }
        }

        public override ITrigger Clone()
        {
            string funcName = "::Clone";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + funcName);
            // This constructor reloads the alert from the settings by name; the clone's filter is
            // then replaced with a copy of this instance's Alert.
            CapMessageTrigger capTrigger = new CapMessageTrigger(this.Name);
            capTrigger.Name = this.Name;
            capTrigger.Alert = new Alert(this.Alert.ToString());
            capTrigger.Alert.NameSpace = String.Empty;
            capTrigger.AllowExpiredAlerts = this.AllowExpiredAlerts;
            return capTrigger;
        }

        /// <summary>
        /// Armed is not consulted here. The result depends only on the argument being an Alert, on
        /// IsSimilar against the filter, and on the expiry rule.
        /// </summary>
        public override bool Execute(object sender, object o)
        {
            string funcName = "::Execute";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + funcName);
            CommonLibrary.Protocol.XML.CAP.Alert receivedAlert = o as CommonLibrary.Protocol.XML.CAP.Alert;
            if (receivedAlert == null)
            {
                LastFailure = "alert == null";
                return false;
            }

            if (!this.Alert.IsSimilar(receivedAlert))
            {
                LastFailure = "Alert.IsSimilar(alert) == false";
                return false;
            }

            // need to check if the alert hasn't expired
            if (!AllowExpiredAlerts &&
                receivedAlert.Info != null && receivedAlert.Info.Length > 0 &&
                !String.IsNullOrEmpty(receivedAlert.Info[0].Expires))
            {
                // Only the first Info entry's Expires is checked. A missing Info array, an empty
                // Expires, or text that DateTime.TryParse cannot read lets the alert through, and
                // a parsed time is compared with local DateTime.Now.
                DateTime expires = default(DateTime);
                if (DateTime.TryParse(receivedAlert.Info[0].Expires, out expires))
                {
                    if (expires < DateTime.Now)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Critical, 8, className + funcName + ": CAP Alert expired");
                        LastFailure = "CAP Alert expired: " + receivedAlert.Info[0].Expires;
                        return false;
                    }
                }
            }

            LastFailure = String.Empty;
            return true;
        }

        public override void Arm(object o)
        {
            string funcName = "::Arm";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + funcName);
            Armed = true;
        }

        public override void Disarm()
        {
            string funcName = "::Disarm";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + funcName);
            Armed = false;
        }

        /// <summary>
        /// Resets the filter, then scans the stored JSON triggers for the first one whose Name
        /// equals this Name ignoring case. On a match, ParseJson loads that entry into this
        /// instance; otherwise Name is cleared and the filter stays empty. An empty Name returns
        /// right after the reset and leaves Name as it is.
        /// </summary>
        public void UpdateAlert()
        {
            string funcName = "::UpdateAlert";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + funcName);
            this.Alert = new Alert();
            this.Alert.NameSpace = String.Empty;

            if (String.IsNullOrEmpty(Name))
                return;
            string name = Name.ToLower();

            foreach (string trigger in DataManager.Instance.SettingCapAutomationTriggers)
            {
                // Each candidate is parsed into a throwaway instance built with the parameterless
                // constructor, which does not call UpdateAlert.
                CapMessageTrigger capMessage = new CapMessageTrigger();
                capMessage.ParseJson(trigger);

                string triggerName = capMessage.Name;
                if (!String.IsNullOrEmpty(triggerName))
                    triggerName = triggerName.ToLower();

                if (triggerName != name)
                    continue;

                // Loads the matching stored entry into this instance, and the loaded Alert
                // replaces the reset one, so NameSpace is cleared again.
                ParseJson(trigger);
                Alert.NameSpace = String.Empty;
                return;
            }

            Name =String.Empty;
            Alert = new Alert();
            Alert.NameSpace = String.Empty;
        }

        #endregion Interface Functions

        #region Serialization

        /// <summary>
        /// Base elements are written first, then the Alert as its string form, then the flag as
        /// "True" or "False", which Boolean.Parse in ParseXml reads back.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            string funcName = "::WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + funcName);

            base.WriteXml(writer);

            WriteString(writer, XML_Alert, this.Alert.ToString());
            WriteString(writer, XML_AllowExpiredAlerts, this.AllowExpiredAlerts.ToString());
        }

        protected override void ParseXml(XmlReader reader)
        {
            string funcName = "::ParseXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + funcName);

            string value = String.Empty;

            // Called once per element name; names not handled here go to the base class.
            switch (reader.Name)
            {
                case XML_Alert:
                    value = GetXmlText(reader);
                    this.Alert = new Alert(value);
                    this.Alert.NameSpace = String.Empty;
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + funcName + ": " + reader.Name + ": " + value);
                    break;

                case XML_AllowExpiredAlerts:
                    value = GetXmlText(reader);
                    this.AllowExpiredAlerts = Boolean.Parse(value);
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + funcName + ": " + reader.Name + ": " + value);
                    break;

                default:
                    base.ParseXml(reader);
                    break;
            }
        }

        protected override void ToHashtable(Hashtable hashtable)
        {
            string funcName = "::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + funcName);

            base.ToHashtable(hashtable);
            // Alert is stored as its string form and rebuilt with new Alert(string) in
            // FromHashtable. The flag is stored as a boolean, which FromHashtable unboxes with a
            // (bool) cast. Hashtable.Add throws if a key is already present.
            hashtable.Add(XML_Alert, this.Alert.ToString());
            hashtable.Add(XML_AllowExpiredAlerts, this.AllowExpiredAlerts);
        }

        protected override void FromHashtable(DictionaryEntry entry)
        {
            string funcName = "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + funcName);

            string name = (string)entry.Key;
            // Keys are matched case-sensitively against the element names, and unknown keys go to
            // the base class.
            if (name == XML_Alert)
            {
                Alert = new Alert((string)entry.Value);
                this.Alert.NameSpace = String.Empty;
            }
            else if (name == XML_AllowExpiredAlerts)
                this.AllowExpiredAlerts = (bool)entry.Value;
            else
                base.FromHashtable(entry);
        }
        #endregion Serialization
    }
}
