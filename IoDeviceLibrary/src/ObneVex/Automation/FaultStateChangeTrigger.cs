/*
 * Decides whether a fault state change reported by a device or by a group manager should fire an
 * automation action. The scope comes from DeviceGuid through GetGroupIndex. A negative index means
 * one device, matched by Guid either as the sender itself or inside the group manager's
 * DeviceList. Zero means the group manager's own FaultActive, and positive group indexes are
 * refused. Execute fires when the observed fault state equals FaultActiveState, but a disarmed
 * trigger only arms itself on the first event that passes the scope checks. State and Guid are
 * persisted through XML and hashtables, where a TriggerType entry can also set the state.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;
using CommonLibrary;
using CommonLibrary.Automation;
using CommonLibrary.Devices;
using ObneVex.Devices;

namespace ObneVex.Automation
{
    [XmlRoot("FaultStateChangeTrigger")]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class FaultStateChangeTrigger : Trigger
    {
        #region Private Members

        /// <summary>
        /// Prefixed to every trace message and exception text in this class.
        /// </summary>
        private const string className = "FaultStateChangeTrigger";

        // XML elements and attribute names
        private const string XML_FaultActiveState = "State";
        private const string XML_DeviceGuid = "Guid";

        /// <summary>
        /// The fault state Execute waits for: true fires on an active fault, false on faults being
        /// inactive.
        /// </summary>
        private bool faultActiveState;
        /// <summary>
        /// Passed to GetGroupIndex to choose between single-device, whole-group and numbered-group
        /// scope; the first two constructors leave it at Guid.Empty.
        /// </summary>
        private Guid deviceGuid;

        #endregion Private Members

        #region Public Attributes

        /// <summary>Fault Active State (true, false)</summary>
        [XmlElement(XML_FaultActiveState, IsNullable = false)]
        public bool FaultActiveState
        {
            get { return faultActiveState; }
            set
            {
                if (faultActiveState == value)
                    return;
                faultActiveState = value;
                OnPropertyChanged("FaultActiveState");
            }
        }

        /// <summary>The device to get fault states from </summary>
        [XmlElement(XML_DeviceGuid, IsNullable = false)]
        public Guid DeviceGuid
        {
            get { return deviceGuid; }
            set
            {
                if (deviceGuid == value)
                    return;
                deviceGuid = value;
                OnPropertyChanged("DeviceGuid");
            }
        }

        #endregion Public Attributes

        #region Constructors

        public FaultStateChangeTrigger()
        {
            string funcName = "::FaultStateChangeTrigger";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + funcName);

            this.ReadXmlEndElementName = className;
            this.Armed = false;

            this.FaultActiveState = false;
            this.DeviceGuid = Guid.Empty;
        }

        public FaultStateChangeTrigger(bool faultActiveState)
        {
            string funcName = "::FaultStateChangeTrigger";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + funcName);

            this.ReadXmlEndElementName = className;
            this.Armed = false;

            this.FaultActiveState = faultActiveState;
            this.DeviceGuid = Guid.Empty;
        }

        /// <summary>
        /// The name and device Guid set the scope, and audioPlaybackState supplies the fault state
        /// to match.
        /// </summary>
        public FaultStateChangeTrigger(string name, Guid deviceGuid, int audioPlaybackNumber, bool audioPlaybackState, AudioPlaybackType audioPlaybackType)
        {
            string funcName = "::FaultStateChangeTrigger";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + funcName);

            this.ReadXmlEndElementName = className;
            this.Armed = false;

            this.FaultActiveState = audioPlaybackState;

            this.Name = name;
            this.DeviceGuid = deviceGuid;
        }

        #endregion Constructors

        #region Interface Functions

        /// <summary>
        /// Arm the trigger
        /// </summary>
        /// <param name="o">Not used</param>
        public override void Arm(object o)
        {
            string funcName = "::Arm";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + funcName);

            this.Armed = true;
        }

        /// <summary>
        /// Disarm (or disactivate) the trigger, such that it no longer responds to any events.
        /// </summary>
        public override void Disarm()
        {
            string funcName = "::Disarm";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + funcName);

            this.Armed = false;
        }

        /// <summary>
        /// A human readable string representation of the trigger.
        /// </summary>
        /// <returns>A human readable description.</returns>
        public override string ToString()
        {
            string funcName = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + funcName);

            // Uses the same three-way split on GetGroupIndex as Execute: zero describes the whole
            // group, a positive value names the group number, and a negative one uses Name for the
            // single device.
            int groupIndex = GetGroupIndex(this.DeviceGuid);

            if (groupIndex == 0)
            {
                if (this.FaultActiveState)
                    return "Any fault active";
                else
                    return "All faults inactive";
            }

            if (groupIndex > 0)
            {
                if (this.FaultActiveState)
                    return "Group " + groupIndex.ToString() + " fault active";
                else
                    return "Group " + groupIndex.ToString() + " faults inactive";
            }

            if (faultActiveState)
                return "Fault active on " + Name;
            else
                return "Faults inactive on " + Name;
        }

        /// <summary>
        /// Parses a human readable string into an object
        /// </summary>
        /// <param name="trigger">Human readable string beginning with "fault "</param>
        /// <param name="o">Not used.</param>
        public override void Parse(string trigger, object o = null)
        {
            string funcName = "::Parse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + funcName);

            if (String.IsNullOrEmpty(trigger))
            {
                throw new System.ArgumentNullException(className + funcName + ": invalid trigger: " + trigger);
            }

            trigger = trigger.ToLower();
            if (!trigger.StartsWith("fault ")) // "fault" must be lower case
            {
                throw new System.ArgumentNullException(className + funcName + ": invalid trigger: " + trigger);
            }

            // Parsing resets Armed, so the next qualifying event only re-arms the trigger. Name
            // and DeviceGuid are left unchanged.
            this.Armed = false;

            // Any text after "fault " that does not end in " activated" means cleared, including
            // typos and "fault deactivated".
            if (trigger.EndsWith(" activated")) // "activated" must be lower case
            {
                this.FaultActiveState = true;
            }
            else
            {
                this.FaultActiveState = false;
            }
        }

        public override ITrigger Clone()
        {
            string funcName = "::Clone";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + funcName);
            // The copy starts disarmed from the parameterless constructor, whatever the Armed
            // state of this instance.
            FaultStateChangeTrigger ptTrigger = new FaultStateChangeTrigger();
            ptTrigger.Name = this.Name;
            ptTrigger.FaultActiveState = this.FaultActiveState;
            ptTrigger.DeviceGuid = this.DeviceGuid;
            return ptTrigger;
        }

        /// <summary>
        /// Return whether the trigger should execute its action.
        /// </summary>
        /// <param name="sender">The device or group manager whose property changed.</param>
        /// <param name="o">The property changed event arguments.</param>
        /// <returns>True if the trigger should execute its action, false otherwise.</returns>
        public override bool Execute(object sender, object o)
        {
            string funcName = "::Execute";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + funcName);

            DevicePropertyChangedEventArgs e = o as DevicePropertyChangedEventArgs;
            if (e == null)
            {
                LastFailure = "e == null";
                return false;
            }

            // Only these three property changes are evaluated, and any other property name fails
            // before the sender is examined.
            if (e.PropertyName != "FaultActive" && e.PropertyName != "ConnectionState" && e.PropertyName != "StartupComplete")
            {
                LastFailure = "PropertyName == " + e.PropertyName;
				return false;
            }

			// This is only a start value; every path that reaches the final comparison overwrites
			// it with a reported state.
			bool faultActive = this.FaultActiveState;
            Guid deviceGuid = Guid.Empty;

            // get the guid of the device whose fault state has changed
            // note that the sender is different based on the type of automation object
            // for device specific automation it is the ITelvotecDevice object
            // for group managers it is TelvotecGroupManager
            TelvotecGroupManager lgm = null;
            ITelvotecDevice telvotecDevice = null;
            // For a group manager, a non-negative DeviceIndex is bounds-checked against
            // DeviceCount before DeviceList is indexed; a negative index names no device.
            if (sender is TelvotecGroupManager)
            {
                lgm = sender as TelvotecGroupManager;
                if (e.DeviceIndex >= 0)
                {
                    if (e.DeviceIndex >= lgm.DeviceCount)
                    {
                        LastFailure = "e.DeviceIndex >= lgm.DeviceCount";
                        return false;
                    }
                    // If the entry is not an ITelvotecDevice, the cast gives null and no device
                    // Guid is taken.
                    telvotecDevice = lgm.DeviceList[e.DeviceIndex] as ITelvotecDevice;
                    deviceGuid = telvotecDevice != null ? telvotecDevice.Guid : Guid.Empty;
                }
                else
                {
                    deviceGuid = Guid.Empty;
                }
            }
            else if (sender is ITelvotecDevice)
            {
                telvotecDevice = sender as ITelvotecDevice;
                deviceGuid = telvotecDevice.Guid;
            }
            else
            {
                LastFailure = "sender not supported";
                return false;
            }

            // The scope is chosen from this trigger's DeviceGuid, not from the sender's Guid.
            int groupIndex = GetGroupIndex(this.DeviceGuid);
            if (groupIndex < 0)
            {
                // For single-device scope, a group manager sender is searched for the device whose
                // Guid equals DeviceGuid. Entries that are not ITelvotecDevice are skipped, and
                // the first match supplies the fault state.
                if (sender is TelvotecGroupManager)
                {
                    TelvotecGroupManager telvotecGroupManager = sender as TelvotecGroupManager;
                    bool foundDevice = false;
                    foreach (ICommunicationsDevice cd in telvotecGroupManager.DeviceList)
                    {
                        telvotecDevice = cd as ITelvotecDevice;
                        if (telvotecDevice == null)
                            continue;

                        if (telvotecDevice.Guid != this.DeviceGuid)
                            continue;

                        foundDevice = true;

                        // faultActive takes the fault state the device reports.
                        faultActive = telvotecDevice.FaultActive;
                        break;
                    }
                    if (!foundDevice)
                    {
                        LastFailure = "Guid != DeviceGuid";
                        return false; // trigger not allowed to execute
                    }
                }
                else if (sender is ITelvotecDevice)
                {
                    // A device sender must be the configured device itself.
                    telvotecDevice = sender as ITelvotecDevice;
                    if (this.DeviceGuid != telvotecDevice.Guid)
                    {
                        LastFailure = "Guid != DeviceGuid";
                        return false; // trigger not allowed to execute
                    }

                    faultActive = telvotecDevice.FaultActive;
                }
                else
                {
                    LastFailure = "unknown sender";
                    return false;
                }
            }
            else if (groupIndex == 0)
            {
                // Whole-group scope accepts only a group manager sender. lgm is non-null here
                // because it was set from that same sender above, and its own FaultActive is the
                // state compared.
                if (!(sender is TelvotecGroupManager))
                {
                    LastFailure = "Guid != DeviceGuid";
                    return false; // trigger not allowed to execute
                }

                faultActive = lgm.FaultActive;
            }
            else
            {
                LastFailure = "multicast groups not supported";
                return false;
            }

            // The first event that passes the scope checks on a disarmed trigger arms it and
            // reports failure. That event therefore never fires the action, and only later events
            // reach the state comparison.
            if (!this.Armed)
            {
                Arm(sender);
                LastFailure = "Armed == false";
                return false;
            }

            // Example: with FaultActiveState false and a device reporting FaultActive false, this
            // check passes and Execute returns true. The same device reporting true fails here.
            if (faultActive != this.FaultActiveState)
            {
                LastFailure = "faultActive != this.FaultActiveState";
                return false;
            }

            LastFailure = String.Empty;
            return true;
        }

        #endregion Interface Functions

        #region Serialization

        /// <summary>
        /// Unlike CapMessageTrigger, this class writes its own elements before the base elements.
        /// The Guid uses its default string form, which new Guid(string) in ParseXml accepts.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            string funcName = "::WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + funcName);

            WriteString(writer, XML_FaultActiveState, this.FaultActiveState.ToString());
            WriteString(writer, XML_DeviceGuid, this.DeviceGuid.ToString());

            base.WriteXml(writer);
        }

        protected override void ParseXml(XmlReader reader)
        {
            string funcName = "::ParseXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + funcName);

            string value = String.Empty;

            switch (reader.Name)
            {
                case XML_DeviceGuid:
                    value = GetXmlText(reader);
                    // new Guid throws FormatException on malformed text. Boolean.Parse below
                    // accepts only true or false, ignoring case and surrounding white space.
                    this.DeviceGuid = new Guid(value);
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + funcName + ": " + reader.Name + ": " + value);
                    break;

                case XML_FaultActiveState:
                    value = GetXmlText(reader);
                    this.FaultActiveState = Boolean.Parse(value);
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + funcName + ": " + reader.Name + ": " + value);
                    break;

                default:
                    base.ParseXml(reader);
                    break;
            }
        }

        #endregion Serialization

        #region Hashtable (Note: to/from JSON)

        protected override void ToHashtable(System.Collections.Hashtable hashtable)
        {
            string funcName = "::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + funcName);

            // The state is stored as a boolean and the Guid as a string, matching the (bool) cast
            // and new Guid(string) in FromHashtable. Hashtable.Add throws if a key is already
            // present.
            hashtable.Add(XML_FaultActiveState, this.FaultActiveState);
            hashtable.Add(XML_DeviceGuid, this.DeviceGuid.ToString());
            base.ToHashtable(hashtable);
        }

        protected override void FromHashtable(DictionaryEntry entry)
        {
            string funcName = "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + funcName);

            string name = (string)entry.Key;
            if (name == XML_FaultActiveState)
                this.FaultActiveState = (bool)entry.Value;
            else if (name == XML_DeviceGuid)
                this.DeviceGuid = new Guid((string)entry.Value);
            else if (name == "TriggerType")
            {
                // TriggerType values are unboxed as double, so the entry must hold a boxed double.
                // The activated and cleared trigger types set the state, and any other value
                // leaves it unchanged. A TriggerType entry never reaches the base class.
                if ((double)entry.Value == (double)AutomationTriggerType.FAULT_ACTIVATED_WITHIN_BRIDGE)
                {
                    this.FaultActiveState = true;
                }
                else if ((double)entry.Value == (double)AutomationTriggerType.FAULT_CLEARED_WITHIN_BRIDGE)
                {
                    this.FaultActiveState = false;
                }
            }
            else
                base.FromHashtable(entry);
        }
        #endregion Hashtable (Note: to/from JSON)
    }
}
