/*
 * An automation step that switches a routing-scheme manager among broadcast, multicast and unicast
 * and, for unicast, also selects one device by its Guid. The step is built from a text command by
 * Parse, saved and restored through WriteXml/ParseXml or ToHashtable/FromHashtable, and run by
 * Execute. Execute needs a sender that is a routing-scheme manager and, for unicast, also a device
 * manager. Each property setter raises a change notification only when the value actually changes.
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
    [XmlRoot("RoutingSchemeAction")]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class RoutingSchemeAction : Action
    {
        #region constants
        private const string className = "RoutingSchemeAction";

        /// <summary>
        /// ParseXml and FromHashtable switch on these same keys that WriteXml and ToHashtable
        /// write, so a rename must keep both sides in step.
        /// </summary>
        private const string XML_DeviceGuid = "Guid";
        private const string XML_RoutingScheme = "RoutingScheme";
        #endregion constants

        #region data
        private Guid deviceGuid;
        private RoutingSchemeType routingScheme;
        #endregion data

        #region public methods
        #region properties
        [XmlElement("RoutingScheme", IsNullable = false)]
        public RoutingSchemeType RoutingScheme 
        {
            get { return routingScheme; }
            set { if (routingScheme != value) { routingScheme = value; OnPropertyChanged(XML_RoutingScheme); } }
        }

        [XmlElement("Guid", IsNullable = false)]
        public Guid DeviceGuid
        {
            get { return deviceGuid; }
            // The notification name here is the property name, which differs from the "Guid"
            // element key used for storage.
            set { if (deviceGuid != value) { deviceGuid = value; OnPropertyChanged("DeviceGuid"); } }
        }
        #endregion properties

        #region constructors (c#)
        public RoutingSchemeAction()
        {
            string entryString = "::RoutingSchemeAction";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + entryString);

            // Set to the class name, which is also the XmlRoot element name.
            ReadXmlEndElementName = className;

            // A new action defaults to broadcast with an empty Guid until Parse, ParseXml or
            // FromHashtable fills it in.
            RoutingScheme = RoutingSchemeType.Broadcast;
            DeviceGuid = new System.Guid();
        }

        public RoutingSchemeAction(RoutingSchemeType routingScheme)
        {
            string entryString = "::RoutingSchemeAction";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + entryString);

            ReadXmlEndElementName = className;

            RoutingScheme = routingScheme;
            DeviceGuid = new Guid();
        }

        public RoutingSchemeAction(RoutingSchemeType routingScheme, Guid deviceGuid)
        {
            string entryString = "::RoutingSchemeAction";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + entryString);

            ReadXmlEndElementName = className;

            RoutingScheme = routingScheme;
            DeviceGuid = deviceGuid;
        }
        #endregion constructors (c#)

        #region IAction interface
        public override string ToString()
        {
            string entryString = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + entryString);

            string targetString = string.Empty;
            // Only unicast names a target, giving text like "Set routing scheme to Unicast for
            // device " followed by the Guid.
            if (RoutingScheme == RoutingSchemeType.Unicast)
            {
                targetString = " for device " + DeviceGuid.ToString();
            }

            return ("Set routing scheme to " + RoutingScheme.ToString() + targetString);
        }

        public override void Parse(string action, object o)
        {
            string entryString = "::Parse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + entryString);

            if (string.IsNullOrEmpty(action))
            {
                throw new ArgumentNullException(className + entryString + ": invalid action: " + action);
            }

            // Lowercasing makes matching case-insensitive, so text produced by ToString, such as
            // "Set routing scheme to Broadcast", parses back: the prefix matches and "broadcast"
            // is found.
            action = action.ToLower();

            if (!action.StartsWith("set routing scheme to "))
            {
                throw new ArgumentNullException(className + entryString + ": invalid action: " + action);
            }

            // The first match wins, in the order unicast, multicast, broadcast, and each check
            // searches the whole lowered string, including any device text after the scheme word.
            if (action.Contains(RoutingSchemeType.Unicast.ToString().ToLower()))
            {
                RoutingScheme = RoutingSchemeType.Unicast;
            }
            else if (action.Contains(RoutingSchemeType.Multicast.ToString().ToLower()))
            {
                RoutingScheme = RoutingSchemeType.Multicast;
            }
            else if (action.Contains(RoutingSchemeType.Broadcast.ToString().ToLower()))
            {
                RoutingScheme = RoutingSchemeType.Broadcast;
            }
            else
            {
                throw new ArgumentNullException(className + entryString + ": invalid action routing scheme: " + action);
            }

            // The device is looked up from the lowered action text; o is cast to IDeviceManager,
            // so an object of another type throws InvalidCastException.
            ICommunicationsDevice device = AutomationBase.getTelvotecDevice(action, (IDeviceManager)o);
            ITelvotecIoDevice telvotec = device as ITelvotecIoDevice;
            if (telvotec == null)
            {
                // No matching device of this type leaves the Guid empty and Name unchanged.
                DeviceGuid = new System.Guid();
            }
            else
            {
                if (!string.IsNullOrEmpty(telvotec.IoDevice.DeviceName))
                {
                    // The display name prefers the device name plus its IP address, and falls back
                    // to the IP address plus the device description when the name is empty.
                    Name = telvotec.IoDevice.DeviceName + " (" + telvotec.RemoteIpAddress + ")";
                }
                else
                {
                    Name = telvotec.RemoteIpAddress + " (" + telvotec.DeviceDescription + ")";
                }

                DeviceGuid = telvotec.Guid;
            }
        }

        public override IAction Clone()
        {
            string entryString = "::Clone";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + entryString);

            // Only Name, the scheme and the Guid are copied onto a fresh default instance.
            RoutingSchemeAction copy = new RoutingSchemeAction();
            copy.Name = Name;
            copy.RoutingScheme = this.RoutingScheme;
            copy.DeviceGuid = DeviceGuid;
            return (copy);
        }

        public override bool Execute(object sender, object o)
        {
            string entryString = "::Execute";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + entryString);

            // Every failure path returns false and records a short reason in LastFailure for the
            // caller.
            IRoutingSchemeManager rsm = sender as IRoutingSchemeManager;
            if (rsm == null)
            {
                LastFailure = "rsm == null";
                return (false);
            }

            if (RoutingScheme == RoutingSchemeType.Unicast)
            {
                IDeviceManager dm = sender as IDeviceManager;
                if (dm == null)
                {
                    LastFailure = "dm == null";
                    return (false);
                }

                // The device list is scanned linearly and the first device with a matching Guid
                // wins; the scheme is applied before that device becomes the selected index.
                for (int index = 0; index < dm.DeviceCount; ++index)
                {
                    ITelvotecIoDevice telvotec = dm.DeviceList[index] as ITelvotecIoDevice;
                    if (telvotec != null && DeviceGuid == telvotec.Guid)
                    {
                        rsm.RoutingScheme = RoutingScheme;
                        dm.SelectedDeviceIndex = index;
                        return (true);
                    }
                }

                // In unicast mode the scheme is not changed when no device carries the stored
                // Guid.
                LastFailure = "DeviceGuid not found";
                return (false);
            }

            // Multicast and broadcast need no device and succeed whenever the sender is a
            // routing-scheme manager.
            rsm.RoutingScheme = RoutingScheme;
            LastFailure = string.Empty;
            return (true);
        }

        public override void WriteXml(XmlWriter writer)
        {
            string entryString = "::WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + entryString);

            // The Guid is written with its default ToString format, which the Guid string
            // constructor in ParseXml reads back; base fields follow these two elements.
            WriteString(writer, XML_DeviceGuid, DeviceGuid.ToString());
            WriteString(writer, XML_RoutingScheme, RoutingScheme.ToString());

            base.WriteXml(writer);
        }

        protected override void ParseXml(XmlReader reader)
        {
            string entryString = "::ParseXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + entryString);

            string valueString = string.Empty;
            // Called per element by the XML reader; names other than the two keys go to the base
            // class. A malformed Guid text throws FormatException, and Enum.Parse here is
            // case-sensitive and throws ArgumentException on an unknown scheme name.
            switch (reader.Name)
            {
                case XML_DeviceGuid:
                    valueString = GetXmlText(reader);
                    DeviceGuid = new System.Guid(valueString);
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + entryString + ": " + reader.Name + ": " + valueString);
                    break;

                case XML_RoutingScheme:
                    valueString = GetXmlText(reader);
                    RoutingScheme = (RoutingSchemeType)Enum.Parse(typeof(RoutingSchemeType), valueString);
                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + entryString + ": " + reader.Name + ": " + valueString);
                    break;

                default:
                    base.ParseXml(reader);
                    break;
            }
        }

        protected override void ToHashtable(Hashtable hashtable)
        {
            string entryString = "::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + entryString);

            // The Guid is stored as a string but the scheme as the enum value itself, which is why
            // FromHashtable parses one and casts the other. Hashtable.Add throws ArgumentException
            // if either key is already present.
            hashtable.Add(XML_DeviceGuid, DeviceGuid.ToString());
            hashtable.Add(XML_RoutingScheme, RoutingScheme);

            base.ToHashtable(hashtable);
        }

        protected override void FromHashtable(DictionaryEntry entry)
        {
            string entryString = "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + entryString);

            // The key must be a string, and a RoutingScheme value must unbox to RoutingSchemeType,
            // or the cast throws InvalidCastException.
            string keyString = (string)entry.Key;
            switch (keyString)
            {
                case XML_DeviceGuid:
                    DeviceGuid = new Guid((string)entry.Value);
                    break;

                case XML_RoutingScheme:
                    RoutingScheme = (RoutingSchemeType)entry.Value;
                    break;

                default:
                    base.FromHashtable(entry);
                    break;
            }
        }
        #endregion IAction interface
        #endregion public methods
    }
}
