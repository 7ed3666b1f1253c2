/*
 * Shared base of triggers and actions: a name, the last failure and Execute, serializable to JSON
 * and XML.
 */
using CommonLibrary.Protocol.JSON;
using System.ComponentModel;
using System.Xml.Serialization;

namespace CommonLibrary.Automation
{
    public interface IAutomation : IJsonSerializable, IXmlSerializable, INotifyPropertyChanged
    {
        string Name { get; set; }

        string LastFailure { get; }

        bool Execute(object sender, object o);
    }
}
