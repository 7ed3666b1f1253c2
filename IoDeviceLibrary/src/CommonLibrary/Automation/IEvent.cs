/*
 * Contract for an automation event that pairs a trigger with an action under a name and an enabled
 * flag. Arm and Disarm switch it on and off. It raises events on active-state change, on trigger,
 * on action execution and on log output. It also carries a settable device manager and is
 * serializable to JSON and XML.
 */
using CommonLibrary.Devices;
using CommonLibrary.Protocol.JSON;
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace CommonLibrary.Automation
{
    public interface IEvent : IJsonSerializable, IXmlSerializable, IDisposable, INotifyPropertyChanged
    {
        event EventHandler ActiveStateChanged;
        event EventHandler EventTriggered;
        event EventHandler ActionExecuted;
        event EventHandler<WriteEventLogLineEventArgs> WriteEventLogLine;

        IDeviceManager DeviceManager { get; set; }
        bool Enabled { get; set; }
        bool IsActive { get; set; }
        string Name { get; set; }
        ITrigger Trigger { get; set; }
        IAction Action { get; set; }

        void Parse(string name, string trigger, string action, string enabled, object o);
        IEvent Clone();
        void Arm();
        void Disarm();
    }
}
