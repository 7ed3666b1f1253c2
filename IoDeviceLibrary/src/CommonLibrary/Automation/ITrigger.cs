/*
 * Trigger contract: armed with an object argument, disarmed, parsed from text and cloned.
 */
using System.Xml.Serialization;

namespace CommonLibrary.Automation
{
    public interface ITrigger : IAutomation
    {
        bool Armed { get; }

        void Arm(object o);
        void Disarm();
        void Parse(string trigger, object o);

        ITrigger Clone();
    }
}
