using System;
using System.Xml.Serialization;
using CommonLibrary;

using CommonLibrary.Automation;

namespace ObneVex.Automation
{
    /// <summary>
    /// Abstract base for event triggers. Trigger strings go through Create, which picks the
    /// concrete type from the string's prefix and lets that type parse the rest.
    /// </summary>
    [XmlRoot("Trigger")]
    [System.Runtime.InteropServices.ComVisible(false)]
    public abstract class Trigger : AutomationBase, ITrigger
    {
        #region Class constants

        private const string className = "Trigger";

        #endregion

        #region Public abstract methods

        /// <summary>
        /// Arm the trigger.
        /// </summary>
        public abstract void Arm(object o);

        /// <summary>
        /// Disarm the trigger.
        /// </summary>
        public abstract void Disarm();

        /// <summary>
        /// Parse the specification string.
        /// </summary>
        public abstract void Parse(string trigger, object o);

        /// <summary>
        /// Clone the trigger.
        /// </summary>
        public abstract ITrigger Clone();

        #endregion

        #region Public properties

        /// <summary>
        /// Gets the armed state of the trigger.
        /// </summary>
        public virtual bool Armed { get; protected set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Trigger constructor.
        /// </summary>
        public Trigger()
        {
            const string func = "::Trigger";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + func);

            // Serialized reading stops at the end element with this name, so it has to match the
            // XmlRoot name.
            ReadXmlEndElementName = className;
        }

        #endregion
      
        #region Public methods
        /// <summary>
        /// Trigger class factory method.
        /// </summary>
        /// <param name="trigger">The trigger string to parse.</param>
        /// <param name="o">User argument.</param>
        public static ITrigger Create(string trigger, object o)
        {
            const string func = "::Create";

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + func);

            // An empty string is rejected the same way as null, so a blank trigger spec never
            // reaches the prefix tests.
            if (string.IsNullOrEmpty(trigger))
            {
                throw new ArgumentNullException(className + func + ": trigger == null");
            }

            Type type = null;

            // Matching is case-insensitive, and the lowered string is also what Parse receives, so
            // the concrete parser sees only lower case.
            trigger = trigger.ToLower();

            // The order of these if statements matter.  The spec is a bit 
            // odd so don't just re-order them.
            if (trigger.StartsWith("schedule"))
            {
                // The first prefix that matches wins. A new prefix that starts with an existing
                // one must go above it or it will never be picked.
                type = typeof(CommonLibrary.Automation.ScheduleTrigger);
            }
            else if (trigger.StartsWith("audio playback"))
            {
                type = typeof(AudioPlaybackTrigger);
            }
            else if (trigger.StartsWith("digital input"))
            {
                type = typeof(ObneVex.Automation.InputTrigger);
            }
            else if (trigger.StartsWith("fault "))
            {
                type = typeof(FaultStateChangeTrigger);
            }
            else if (trigger.StartsWith("cap alert: "))
            {
                type = typeof(CapMessageTrigger);
            }

            // An unrecognised prefix is a format error, not a null result, so callers never get a
            // null trigger back.
            if (type == null)
            {
                throw new FormatException(className + func + ": unknown trigger string: " + trigger);
            }

            // Each trigger type needs a public parameterless constructor for Activator to build
            // it.
            ITrigger t = (ITrigger)Activator.CreateInstance(type);
            t.Parse(trigger, o);

            return t;
        }
        #endregion
    }
}
