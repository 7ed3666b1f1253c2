/*
 * Fires on an edge of one numbered digital input, either on a single IO device chosen by
 * DeviceGuid or on a group manager. Execute checks the sender and the group index, then calls Arm
 * on each accepted notification. Arm moves currentInputState into lastInputState and samples the
 * input again, so each call compares the previous sample with the new one. The trigger fires only
 * when the new sample equals InputState and the previous one did not. The constructors, Parse and
 * Disarm reset both samples to the opposite of InputState, and parameters persist through the XML
 * and Hashtable overrides.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Xml;
using System.Xml.Serialization;
using System.Linq;

using CommonLibrary;
using CommonLibrary.Automation;
using CommonLibrary.Devices;
using IoDeviceLibrary.Devices;
using ObneVex;
using ObneVex.Devices;

namespace ObneVex.Automation
{
    /// <summary>
    /// Trigger that fires when a numbered digital input on a Telvotec IO device, or on a group
    /// manager, changes to InputState. Inputs are numbered from 1.
    /// </summary>
    [XmlRoot("InputTrigger"), System.Runtime.InteropServices.ComVisible(false)]
    public class InputTrigger : Trigger
    {
        private const string className = "InputTrigger";
        /// <summary>
        /// These element names are shared by WriteXml, ParseXml, ToHashtable and FromHashtable;
        /// renaming one changes the stored format in all four.
        /// </summary>
        private const string XML_DeviceGuid = "Guid";
        private const string XML_InputNumber = "Number";
        private const string XML_InputType = "Type";
        private const string XML_InputState = "State";
        
        /// <summary>
        /// The sample taken by the Arm call before the latest one; together with currentInputState
        /// it forms the edge that Execute tests.
        /// </summary>
        private bool lastInputState;

        /// <summary>
        /// The latest sample read by Arm from DigitalInputs at index InputNumber - 1.
        /// </summary>
        private bool currentInputState;

        #region parameters

        private Guid deviceGuid;
        [XmlElement(XML_DeviceGuid, IsNullable = false)]
        public Guid DeviceGuid
        {
            get { return deviceGuid; }
            set
            {
                // OnPropertyChanged is raised only on a real change; the other three parameters
                // use the same guard.
                if (deviceGuid != value)
                {
                    deviceGuid = value;
                    OnPropertyChanged(nameof(DeviceGuid));
                }
            }
        }

        /// <summary>
        /// A 1-based input number; the parameterless and bool constructors set it to -1, and Arm
        /// reads index InputNumber - 1.
        /// </summary>
        private Int32 inputNumber;
        [XmlElement(XML_InputNumber, IsNullable = false)]
        public Int32 InputNumber
        {
            get { return inputNumber; }
            set
            {
                if (inputNumber != value)
                {
                    inputNumber = value;
                    OnPropertyChanged(nameof(InputNumber));
                }
            }
        }

        /// <summary>
        /// The level to fire on: true shows as "activated" and false as "deactivated" in ToString,
        /// and Parse reads them back.
        /// </summary>
        private bool inputState;
        [XmlElement(XML_InputState, IsNullable = false)]
        public bool InputState
        {
            get { return inputState; }
            set
            {
                if (inputState != value)
                {
                    inputState = value;
                    OnPropertyChanged(nameof(InputState));
                }
            }
        }

        /// <summary>
        /// Execute handles only digital_input and rejects any other type with a warning; the
        /// parameterless constructor sets unknown_input.
        /// </summary>
        private InputType inputType;
        [XmlElement(XML_InputType, IsNullable = false)]
        public InputType InputType
        {
            get { return inputType; }
            set
            {
                if (inputType != value)
                {
                    inputType = value;
                    OnPropertyChanged(nameof(InputType));
                }
            }
        }
        #endregion
        /// <summary>
        /// Gives the defaults for deserialization: disarmed, input -1, type unknown_input and
        /// firing on deactivation. ParseXml or FromHashtable fill in the real values.
        /// </summary>
        public InputTrigger()
            : base()
        {
            String methodName = "::InputTrigger";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int)TraceEventType.Verbose,
                                  className + methodName);

            ReadXmlEndElementName = className;
            Armed = false;
            DeviceGuid = new Guid();
            InputNumber = -1;
            InputType = InputType.unknown_input;
            InputState = false;

            // because InputState = false on startup, these must be opposites, else LastFailure will be generated
            currentInputState = ! InputState;
            lastInputState = currentInputState;
        }

        /// <summary>
        /// Matches the parameterless constructor except that the type is digital_input and the
        /// level comes from the argument. For example, inputState true sets both samples to false.
        /// </summary>
        public InputTrigger(bool inputState)
            : base()
        {
            String methodName = "::InputTrigger";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int)TraceEventType.Verbose,
                                  className + methodName);

            ReadXmlEndElementName = className;
            Armed = false;
            DeviceGuid = new Guid();
            InputNumber = -1;
            InputType = InputType.digital_input;
            InputState = inputState;

            // because InputState = false on startup, these must be opposites, else LastFailure will be generated
            currentInputState = !InputState;
            lastInputState = currentInputState;
        }

        /// <summary>
        /// Name becomes the IO device name followed by the remote address in parentheses. If that
        /// name is empty, it becomes the address followed by the device description.
        /// </summary>
        public InputTrigger(ITelvotecIoDevice telvotec,
                            int inputNumber,
                            bool inputState,
                            InputType inputType)
            : base()
        {
            String methodName = "::InputTrigger";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int)TraceEventType.Verbose,
                                  className + methodName);
            ReadXmlEndElementName = className;
            Armed = false;
            // telvotec and its IoDevice are dereferenced with no null check, so a null device
            // throws NullReferenceException.
            if (!String.IsNullOrEmpty(telvotec.IoDevice.DeviceName))
                Name = telvotec.IoDevice.DeviceName +
                    " (" + telvotec.RemoteIpAddress + ")";
            else
                Name = telvotec.RemoteIpAddress +
                        " (" + telvotec.DeviceDescription + ")";
            DeviceGuid = telvotec.Guid;
            InputNumber = inputNumber;
            InputType = inputType;
            InputState = inputState;

            // because InputState = false on startup, these must be opposites, else LastFailure will be generated
            currentInputState = !InputState;
            lastInputState = currentInputState;
        }

        #region ITrigger Members

        /// <summary>
        /// Arm also takes the samples, and Execute calls it on every accepted notification. An
        /// object that is not an IDiscreteIoDevice, including null, returns at once without
        /// changing Armed or the samples.
        /// </summary>
        public override void Arm(object o)
        {
            String methodName = "::Arm";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int)TraceEventType.Verbose,
                                  className + methodName);

            IDiscreteIoDevice ioDevice = o as IDiscreteIoDevice;
            if (ioDevice == null)
                return;

            // The shift happens before the bounds check, so for an out-of-range input
            // lastInputState is already updated while currentInputState keeps its old value.
            lastInputState = currentInputState;

            // InputNumber is 1-based. With two digital inputs, InputNumber 3 gives 2 <= 2 and
            // disarms, while InputNumber 2 passes and reads index 1.
            if (ioDevice.DigitalInputs.Count <= (InputNumber - 1))
            {
                Armed = false;
                Debugging.TRACE_EVENT(TraceEventType.Error,
                    (int)TraceEventType.Error,
                    className + methodName +
                    ": ioDevice.DigitalInputs.Count <= this.InputNumber - 1");
                return;
            }

            currentInputState = ioDevice.DigitalInputs[this.InputNumber - 1];

            Armed = true;
        }

        /// <summary>
        /// Disarm also resets the samples from InputState, so re-arming starts from the same state
        /// as a new trigger.
        /// </summary>
        public override void Disarm()
        {
            String methodName = "::Disarm";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int)TraceEventType.Verbose,
                                  className + methodName);
            Armed = false;

            // because InputState = false on startup, these must be opposites, else LastFailure will be generated
            currentInputState = !InputState;
            lastInputState = currentInputState;
        }

        /// <summary>
        /// Builds the display text. For example, type digital_input, number 3, InputState true and
        /// Name "Door" give "Digital input 3 activated on Door". Only the first character is
        /// upper-cased, and Parse reads this form back.
        /// </summary>
        public override string ToString()
        {
            String methodName = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int)TraceEventType.Verbose,
                                  className + methodName);

            String stateText = String.Empty;
            if (InputState)
                stateText = " activated";
            else
                stateText = " deactivated";

            String triggerText =
                        InputType.ToString().Replace('_', ' ') + " " + 
                        InputNumber.ToString() +
                        stateText +
                        " on " + Name;

            return Char.ToUpper(triggerText[0]).ToString() + triggerText.Substring(1);
        }

        /// <summary>
        /// Sets every parameter from text in the form ToString produces, and looks up the device
        /// from that text. o is cast to IDeviceManager for AutomationBase.getTelvotecDevice, so any
        /// other non-null object throws InvalidCastException.
        /// </summary>
        public override void Parse(string trigger,
                                   object o)
        {
            String methodName = "::Parse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int)TraceEventType.Verbose,
                                  className + methodName);

            if (String.IsNullOrEmpty(trigger))
                throw new ArgumentNullException(className + methodName +
                                                ": invalid trigger: " +
                                                trigger);

            // The lowercased text is used for all matching below and is also the text passed to
            // the device lookup.
            trigger = trigger.ToLower();

            if (!trigger.StartsWith("digital input"))
                throw new ArgumentNullException(className + methodName +
                                                ": invalid trigger: " +
                                                trigger);

            // The type is always digital_input, since only text starting with "digital input" gets
            // past the check above.
            InputType inputType = ObneVex.Automation.InputType.digital_input;

            bool inputState = true;
            // Any occurrence of "deactivate" selects false; anything else, including "activated",
            // selects true.
            if (trigger.Contains("deactivate"))
                inputState = false;

            // 14 is the length of "digital input ", so indexStart points at the number. For
            // "digital input 12 activated on door", indexStart is 14 and the next space is at 16,
            // so the number is "12". If no space follows the number, IndexOf returns -1, the
            // length is negative and Substring throws.
            Int32 indexStart = trigger.IndexOf("digital input ", StringComparison.InvariantCultureIgnoreCase) + 14;
            String inputNumberString = trigger.Substring(indexStart, trigger.IndexOf(' ', indexStart) - indexStart);
            // A token that is not numeric makes Int32.Parse throw FormatException.
            int inputNumber = Int32.Parse(inputNumberString);

            ICommunicationsDevice device = AutomationBase.getTelvotecDevice(trigger,
                                                                        (IDeviceManager)o);
            ITelvotecIoDevice telvotecIoDevice = device as ITelvotecIoDevice;

            // A device that is not an ITelvotecIoDevice, or one without an IO device, throws a
            // FormatException carrying only the class and method name.
            if (telvotecIoDevice == null || (! telvotecIoDevice.HasIoDevice))
                throw new FormatException(className + methodName);

            if (!String.IsNullOrEmpty(telvotecIoDevice.IoDevice.DeviceName))
                Name = telvotecIoDevice.IoDevice.DeviceName +
                    " (" + telvotecIoDevice.RemoteIpAddress + ")";
            else
                Name = telvotecIoDevice.RemoteIpAddress +
                        " (" + telvotecIoDevice.DeviceDescription + ")";
            // Name is built the same way as in the device constructor, so a parsed trigger gets
            // the same display text as one built from the device.
            DeviceGuid = telvotecIoDevice.Guid;
            InputNumber = inputNumber;
            InputType = inputType;
            InputState = inputState;

            // because InputState = false on startup, these must be opposites, else LastFailure will be generated
            currentInputState = !InputState;
            lastInputState = currentInputState;
        }

        /// <summary>
        /// Copies Name and the four parameters onto a new parameterless instance, so the copy
        /// starts disarmed and samples its input afresh once armed.
        /// </summary>
        public override ITrigger Clone()
        {
            String methodName = "::Clone";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int)TraceEventType.Verbose,
                                  className + methodName);

            ITrigger trigger =
                new InputTrigger()
                {
                    Name = this.Name,
                    DeviceGuid = this.DeviceGuid,
                    InputNumber = this.InputNumber,
                    InputType = this.InputType,
                    InputState = this.InputState,
                };

            return trigger;
        }

        /// <summary>
        /// Returns true only on an edge into InputState on the configured input; every rejection
        /// sets LastFailure. The first accepted notification only arms, and notifications before
        /// StartupComplete only sample, so firing needs at least two samples.
        /// </summary>
        public override bool Execute(Object sender,
                                     Object o)
        {
            String methodName = "::Execute";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int)TraceEventType.Verbose,
                                  className + methodName);

            // Senders that are not IDiscreteIoDevice are rejected before GetGroupIndex runs.
            if (! (sender is IDiscreteIoDevice))
            {
                LastFailure = "sender is IDiscreteIoDevice == false";
                return false;
            }
                

            // The group index decides the branch. It must be 0 for a TelvotecGroupManager sender
            // and negative for a single device; any other pairing is rejected.
            Int32 deviceIndex = GetGroupIndex(DeviceGuid);

            if (sender is TelvotecGroupManager)
            {
                if (deviceIndex < 0)
                {
                    LastFailure = "deviceIndex < 0";
                    return false;
                }

                TelvotecGroupManager lgm = sender as TelvotecGroupManager;
                IDiscreteIoDevice device = null;

                // Index 0 means the manager itself supplies the inputs. Every positive index is
                // rejected below, either as out of range or as not supported, so no other group
                // member is ever sampled.
                if (deviceIndex == 0)
                {
                    device = lgm;
                }
                else
                {
                    if (deviceIndex >= lgm.MulticastEndPoints.Count)
                    {
                        LastFailure = "Multicast group index out of range: " + deviceIndex.ToString();
                        return false;
                    }

                    LastFailure = "Multicast group not supported: " + deviceIndex.ToString();
                    return false;
                }

                if (this.InputType == InputType.digital_input)
                {
                    // This checks the upper bound against DigitalInputCount, and Arm checks again
                    // against DigitalInputs.Count before reading.
                    if (this.InputNumber > device.DigitalInputCount)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning,
                            (int)TraceEventType.Warning,
                            className + methodName +
                            ": InputNumber > DigitalInputCount");
                        LastFailure = "InputNumber > DigitalInputCount";
                        return false;
                    }

                    // The first notification only takes a sample, because the edge test needs a
                    // previous sample.
                    if (!Armed)
                    {
                        Arm(device);
                        LastFailure = "Armed == false";
                        return false;
                    }

                    // During startup Arm still runs, so the samples keep tracking the input, but
                    // nothing fires until StartupComplete is set.
                    if (!lgm.StartupComplete)
                    {
                        Arm(device);
                        LastFailure = "StartupComplete == false";
                        return false;
                    }

                    // Samples first, then tests. With InputState true, samples false then true
                    // fire; true then true, or true then false, do not.
                    Arm(device);
                    return ((currentInputState == InputState) &&
                            (lastInputState != currentInputState));
                }
                else
                {
                    // Any type other than digital_input ends here, including unknown_input from
                    // the parameterless constructor.
                    Debugging.TRACE_EVENT(TraceEventType.Warning,
                        (int)TraceEventType.Warning,
                        className + methodName +
                        ": unknown input type: " + this.InputType.ToString());

                    LastFailure = "unknown input type: " + this.InputType.ToString();
                    return false;
                }
            }
            else
            {
                if (deviceIndex >= 0)
                {
                    LastFailure = "deviceIndex >= 0";
                    return false;
                }

                IDiscreteIoDevice device = sender as IDiscreteIoDevice;

                ITelvotecBase telvotec = device as ITelvotecBase;
                // Barionet inputs report through a child device, so ownership is checked on its
                // Parent. The cast throws InvalidCastException if the sender is neither an
                // ITelvotecBase nor an IBarionetIoDevice.
                if (telvotec == null)
                    telvotec = ((IBarionetIoDevice)sender).Parent as ITelvotecBase;

                // Rejects a notification when the owner's Guid, which is the sender's or its
                // parent's, differs from DeviceGuid, so each trigger answers to one device only.
                if (telvotec == null || telvotec.Guid != DeviceGuid)
                {
                    LastFailure = "Guid != this.DeviceGuid";
                    return false;
                }

                if (this.InputType == InputType.digital_input)
                {
                    if (this.InputNumber > device.DigitalInputCount)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning,
                            (int)TraceEventType.Warning,
                            className + methodName +
                            ": InputNumber > DigitalInputCount");
                        LastFailure = "InputNumber > DigitalInputCount";
                        return false;
                    }

                    if (!Armed)
                    {
                        Arm(device);
                        LastFailure = "Armed == false";
                        return false;
                    }

                    // StartupComplete is read from the owning ITelvotecBase; for an
                    // IBarionetIoDevice sender that is its Parent, not the sender itself.
                    if (!telvotec.StartupComplete)
                    {
                        Arm(device);
                        LastFailure = "StartupComplete == false";
                        return false;
                    }

                    // Uses the same sample-then-compare rule as the group path: it fires only when
                    // the new sample equals InputState and the previous one did not.
                    Arm(device);
                    return ((currentInputState == InputState) &&
                            (lastInputState != currentInputState));
                }
                else
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning,
                        (int)TraceEventType.Warning,
                        className + methodName +
                        ": unknown input type: " + this.InputType.ToString());

                    LastFailure = "unknown input type: " + this.InputType.ToString();
                    return false;
                }

            }
        }

        #endregion

        #region IXmlSerializable Members

        /// <summary>
        /// Writes the four parameters as text elements ahead of the base fields, with InputType as
        /// its integer and InputState as "True" or "False".
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            String methodName = "::WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int)TraceEventType.Verbose,
                                  className + methodName);

            WriteString(writer, XML_DeviceGuid, DeviceGuid.ToString());
            WriteString(writer, XML_InputNumber, InputNumber.ToString());
            WriteString(writer, XML_InputType, ((Int32)InputType).ToString());
            WriteString(writer, XML_InputState, InputState.ToString());

            base.WriteXml(writer);
        }

        /// <summary>
        /// Handles one element per call: a known name fills its parameter and any other name goes
        /// to base.ParseXml. Malformed text makes new Guid, Int32.Parse or bool.Parse throw.
        /// </summary>
        protected override void ParseXml(XmlReader reader)
        {
            String methodName = "::ParseXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int)TraceEventType.Verbose,
                                  className + methodName);

            String text = String.Empty;

            switch (reader.Name)
            {
                case XML_DeviceGuid:
                    text = GetXmlText(reader);
                    DeviceGuid = new Guid(text);
                    Debugging.TRACE_EVENT(TraceEventType.Information,
                                          (int)TraceEventType.Verbose,
                                          className + methodName +
                                          ": " + reader.Name +
                                          ": " + text);
                    break;

                case XML_InputNumber:
                    text = GetXmlText(reader);
                    InputNumber = Int32.Parse(text);
                    Debugging.TRACE_EVENT(TraceEventType.Information,
                                          (int)TraceEventType.Verbose,
                                          className + methodName +
                                          ": " + reader.Name +
                                          ": " + text);
                    break;

                case XML_InputType:
                    text = GetXmlText(reader);
                    // The integer is cast without a range check, so a number with no matching
                    // InputType member is kept and later rejected by Execute as an unknown input
                    // type.
                    this.InputType = (InputType)Int32.Parse(text);
                    Debugging.TRACE_EVENT(TraceEventType.Information,
                                          (int)TraceEventType.Verbose,
                                          className + methodName +
                                          ": " + reader.Name +
                                          ": " + text);
                    break;

                case XML_InputState:
                    text = GetXmlText(reader);
                    InputState = bool.Parse(text);
                    Debugging.TRACE_EVENT(TraceEventType.Information,
                                          (int)TraceEventType.Verbose,
                                          className + methodName +
                                          ": " + reader.Name +
                                          ": " + text);
                    break;
                default:
                    base.ParseXml(reader);
                    break;
            }
        }

        #endregion

        #region ISerializable Members

        /// <summary>
        /// The Guid is stored as its string form, InputType as an int and InputState as a bool, and
        /// the base entries are added after them.
        /// </summary>
        protected override void ToHashtable(Hashtable hashtable)
        {
            String methodName = "::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int)TraceEventType.Verbose,
                                  className + methodName);

            hashtable.Add(XML_DeviceGuid, this.DeviceGuid.ToString());
            hashtable.Add(XML_InputNumber, this.InputNumber);
            hashtable.Add(XML_InputType, (int)this.InputType);
            hashtable.Add(XML_InputState, this.InputState);

            base.ToHashtable(hashtable);
        }

        /// <summary>
        /// Handles one entry at a time. Numeric values are unboxed as double and then narrowed to
        /// int, so they must be boxed doubles; for example 2.0 gives input 2.
        /// </summary>
        protected override void FromHashtable(DictionaryEntry entry)
        {
            String methodName = "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                                  (int)TraceEventType.Verbose,
                                  className + methodName);

            String key = (String)entry.Key;

            // A matched key returns from inside the switch, so only keys the switch does not
            // handle reach base.FromHashtable.
            switch (key)
            {
                case XML_DeviceGuid:
                    this.DeviceGuid = new Guid((string)entry.Value);
                    return;

                case XML_InputNumber:
                    this.InputNumber = (int)(double)entry.Value;
                    return;

                case XML_InputType:
                    this.InputType = (InputType)(int)(double)entry.Value;
                    return;

                case XML_InputState:
                    this.InputState = (bool)entry.Value;
                    return;

                // TriggerType sets the level: InputActivate gives true and InputDeactivate gives
                // false. Any other value is used up without a change and is not passed to the
                // base.
                case "TriggerType":
                    if ((double)entry.Value == (double)TriggerType.InputActivate)
                    {
                        this.InputState = true;
                        return;
                    }

                    if ((double)entry.Value == (double)TriggerType.InputDeactivate)
                    {
                        this.InputState = false;
                        return;
                    }

                    return;
            }
            // all other processing

            base.FromHashtable(entry);
        }
        #endregion
    }
}
