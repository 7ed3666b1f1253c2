/*
 * Defines an automation action that switches one device's power output on or off. An instance can
 * be built from a device reference, from command text through Parse (which resolves the device
 * through a device manager), or from XML or hashtable data. Each of these paths identifies the
 * target only by DeviceGuid. Execute later receives a sender device and changes its PowerState
 * only when the Guid matches, the device has power control and the state differs.
 * WriteXml/ParseXml and ToHashtable/FromHashtable use the same "Guid" and "State" names, and each
 * adds to the base Action handling.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Xml;
using System.Xml.Serialization;
using CommonLibrary;
using CommonLibrary.Automation;
using CommonLibrary.Devices;
using ObneVex.Devices;

namespace ObneVex.Automation
{
    [XmlRoot("PowerControlAction"), System.Runtime.InteropServices.ComVisible(false)]
    public class PowerControlAction : Action
    {
        /// <summary>
        /// Prefixes every trace message and is also assigned to ReadXmlEndElementName, matching the
        /// XmlRoot name.
        /// </summary>
        private const String className = "PowerControlAction";

        #region XML fields
        /// <summary>
        /// The XML element names and the hashtable keys are the same constants, so a value written
        /// by WriteXml or ToHashtable is read back under the same name.
        /// </summary>
        private const string XML_DeviceGuid = "Guid";
        private const string XML_PowerControlState = "State";
        #endregion

        #region XML fields
        /// <summary>
        /// The only link to the target device; Execute compares it with the sender's Guid.
        /// </summary>
        private Guid deviceGuid;
        /// <summary>
        /// true means the action switches power on, false means off.
        /// </summary>
        private Boolean powerControlState;
        #endregion

        #region public XML fields
        [XmlElement(XML_DeviceGuid, IsNullable = false)]
        public Guid DeviceGuid
        {
            get { return deviceGuid; }
            set
            {
                // Assigning and notifying happen only on a real change, so setting an equal value,
                // as the constructors and parsers may, raises no OnPropertyChanged.
                if (deviceGuid != value)
                {
                    deviceGuid = value;
                    OnPropertyChanged("DeviceGuid");
                }
            }
        }

        [XmlElement(XML_PowerControlState, IsNullable = false)]
        public Boolean PowerControlState
        {
            get { return powerControlState; }
            set
            {
                if (powerControlState != value)
                {
                    powerControlState = value;
                    OnPropertyChanged("PowerControlState");
                }
            }
        }
        #endregion

        #region constructors
        /// <summary>
        /// default constructor
        /// </summary>
        public PowerControlAction()
        {
            const string METHOD = "::PowerControlAction";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TraceMasks.METHOD_ENTERING,
                                  className + METHOD);

            this.ReadXmlEndElementName = className;
            PowerControlState = false;
            DeviceGuid = new Guid();
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="telvotec">Telvotec device to turn off/on</param>
        /// <param name="outputState">true to turn on, false to turn off</param>
        public PowerControlAction(ITelvotecBase telvotec, Boolean outputState)
        {
            const string METHOD = "::PowerControlAction";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TraceMasks.METHOD_ENTERING,
                                  className + METHOD);

            this.ReadXmlEndElementName = className;
            this.PowerControlState = outputState;
            // The label is the device name followed by the IP address in parentheses, or, when no
            // name is set, the IP address followed by the description in parentheses; Parse builds
            // the same label.
            if (!string.IsNullOrEmpty(telvotec.DeviceName))
            {
                this.Name = telvotec.DeviceName + " (" + telvotec.RemoteIpAddress + ")";
            }
            else
            {
                this.Name = telvotec.RemoteIpAddress + " (" + telvotec.DeviceDescription + ")";
            }
            // Only the Guid is kept, not the telvotec reference itself.
            this.DeviceGuid = telvotec.Guid;
        }
        #endregion

        #region public methods
        /// <summary>
        /// Get a string describing the object.
        /// </summary>
        /// <returns>string</returns>
        public override String ToString()
        {
            const String METHOD = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TraceMasks.METHOD_ENTERING,
                                  className + METHOD);

            // For example, an action named "Lab" gives "Power on Lab" or "Power off Lab",
            // depending on PowerControlState.
            string returnValue = Name;
            if (PowerControlState)
            {
                return "Power on " + returnValue;
            }
            return "Power off " + returnValue;
        }

        /// <summary>
        /// Parse the Action
        /// </summary>
        /// <param name="action">string of the action</param>
        /// <param name="o">DeviceManager including relevant device</param>
        /// <exception cref="ArgumentNullException">if there is a fatal error</exception>
        public override void Parse(String action, Object o)
        {
            const String METHOD = "::Parse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TraceMasks.METHOD_ENTERING,
                                  className + METHOD);

            // Null or empty text, and text not starting with "power" after lowercasing, both raise
            // ArgumentNullException carrying the text; "Power On" passes because of the ToLower.
            if (String.IsNullOrEmpty(action))
            {
                throw new ArgumentNullException(className + METHOD + ": invalid action: " + action);
            }
            action = action.ToLower();
            if (!action.StartsWith("power"))
            {
                throw new ArgumentNullException(className + METHOD + ": invalid action: " + action);
            }

            Boolean power = false;
            // Index 7 is the eighth character: it is 'n' in "power on" and 'f' in "power off", so
            // any character other than 'n' there leaves power false.
            if (action[7] == 'n')
            {
                // power on 
                power = true;
            }
            // else power off

            ICommunicationsDevice icommunicatinsDevice = AutomationBase.getTelvotecDevice(action, (IDeviceManager)o);
            // The device is looked up from the whole lowercased action text through the manager
            // passed in o. A result that is not a telvotec device, or one without power control,
            // raises FormatException.
            ITelvotecDevice device = icommunicatinsDevice as ITelvotecDevice;
            if (device == null ||
                device.HasPowerControl == false)
            {
                throw new FormatException(className + METHOD);
            }

            // Properties are assigned only after every check has passed, so a Parse that throws
            // leaves this action's state, Name and Guid unchanged.
            PowerControlState = power;
            if (!String.IsNullOrEmpty(device.DeviceName))
            {
                Name = device.DeviceName + " (" + device.RemoteIpAddress + ")";
            }
            else
            {
                Name = device.RemoteIpAddress + " (" + device.DeviceDescription + ")";
            }
            DeviceGuid = device.Guid;
        }

        /// <summary>
        /// create a (deep) copy
        /// </summary>
        /// <returns>copy of this Action</returns>
        public override IAction Clone()
        {
            const String METHOD = "::Clone";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TraceMasks.METHOD_ENTERING,
                                  className + METHOD);

            // The copy is built through the default constructor, so its ReadXmlEndElementName is
            // set; Guid and Boolean are value types, so the copy shares nothing with this instance
            // through them.
            PowerControlAction returnValue = new PowerControlAction();
            returnValue.Name = Name;
            returnValue.PowerControlState = PowerControlState;
            returnValue.DeviceGuid = DeviceGuid;

            return returnValue;
        }

        /// <summary>
        /// Executes the power action
        /// </summary>
        /// <param name="sender">Telvotec device</param>
        /// <param name="o">null</param>
        /// <returns>true if successful</returns>
        public override Boolean Execute(Object sender, Object o)
        {
            const String METHOD = "::Execute";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TraceMasks.METHOD_ENTERING,
                                  className + METHOD);

            // Every early return sets LastFailure first. A Guid mismatch sets it empty, as success
            // does, so only the return value separates the two.
            ITelvotecDevice l = sender as ITelvotecDevice;
            if (l == null)
            {
                this.LastFailure = "l == null";
                return false;
            }
            if (DeviceGuid != l.Guid)
            {
                this.LastFailure = string.Empty;
                return false;
            }
            if (!l.HasPowerControl)
            {
                this.LastFailure = "HasPowerControl == false";
                return false;
            }
            // A device already in the requested state returns false without writing PowerState, so
            // true means PowerState was actually changed.
            if (l.PowerState == PowerControlState)
            {
                this.LastFailure = "PowerState == this.PowerControlState";
                return false;
            }
            l.PowerState = PowerControlState;
            this.LastFailure = string.Empty;
            return true;
        }

        #region overridden JsonSerializableBase methods
        /// <summary>
        /// writes the XML representation of the object
        /// </summary>
        /// <param name="writer">XML document</param>
        public override void WriteXml(XmlWriter writer)
        {
            const String METHOD = "::WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TraceMasks.METHOD_ENTERING,
                                  className + METHOD);

            // This class's elements are written before the base content. The Guid uses its default
            // string form, and the state is written as "True" or "False".
            WriteString(writer, XML_DeviceGuid, DeviceGuid.ToString());
            WriteString(writer, XML_PowerControlState, PowerControlState.ToString());
            base.WriteXml(writer);
        }

        /// <summary>
        /// Reads and parses the XML
        /// </summary>
        /// <param name="reader">XML document</param>
        protected override void ParseXml(XmlReader reader)
        {
            const String METHOD = "::ParseXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TraceMasks.METHOD_ENTERING,
                                  className + METHOD);

            string textValue = String.Empty;
            switch (reader.Name)
            {
                case XML_DeviceGuid:
                    textValue = GetXmlText(reader);
                    // The Guid constructor throws FormatException on malformed text; Boolean.Parse
                    // accepts "True" and "False" in any case, which matches what WriteXml writes.
                    DeviceGuid = new Guid(textValue);
                    Debugging.TRACE_EVENT(TraceEventType.Information, (Int32)TraceMasks.METHOD_ENTERING,
                        className + METHOD + ": " + reader.Name + ": " + textValue);
                    break;
                case XML_PowerControlState:
                    textValue = GetXmlText(reader);
                    PowerControlState = Boolean.Parse(textValue);
                    Debugging.TRACE_EVENT(TraceEventType.Information, (Int32)TraceMasks.METHOD_ENTERING,
                        className + METHOD + ": " + reader.Name + ": " + textValue);
                    break;
                default:
                    // Every element name other than "Guid" and "State" goes to the base Action
                    // parser.
                    base.ParseXml(reader);
                    break;
            }
        }

        /// <summary>
        /// adds/removes elements to the supplied dictionary
        /// </summary>
        /// <param name="hashtable">dictionary containing XML elements and values</param>
        protected override void ToHashtable(Hashtable hashtable)
        {
            const String METHOD = "::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TraceMasks.METHOD_ENTERING,
                                  className + METHOD);

            hashtable.Add(XML_DeviceGuid, DeviceGuid.ToString());
            // The state is stored as a boxed Boolean, not a string; FromHashtable casts it
            // straight back, so an entry holding a string would throw InvalidCastException there.
            hashtable.Add(XML_PowerControlState, PowerControlState);
            base.ToHashtable(hashtable);
        }

        /// <summary>
        /// populates the object with the dictionary
        /// </summary>
        /// <param name="entry">XML element and value</param>
        protected override void FromHashtable(DictionaryEntry entry)
        {
            const String METHOD = "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (Int32)TraceMasks.METHOD_ENTERING,
                                  className + METHOD);

            string jsonEntryKey = (string)entry.Key;
            switch (jsonEntryKey)
            {
                case XML_DeviceGuid:
                    // The Guid comes back from the string form that ToHashtable stored.
                    DeviceGuid = new Guid((string)entry.Value);
                    break;
                case XML_PowerControlState:
                    PowerControlState = (Boolean)entry.Value;
                    break;
                default:
                    base.FromHashtable(entry);
                    break;
            }
        }
        #endregion

        #endregion
    }
}
