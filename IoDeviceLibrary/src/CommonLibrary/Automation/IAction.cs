/*
 * Automation action that can be parsed from text and cloned.
 */
using System.Xml.Serialization;

namespace CommonLibrary.Automation
{
    public interface IAction : IAutomation
    {
        void Parse(string action, object o);
        IAction Clone();
    }
}
