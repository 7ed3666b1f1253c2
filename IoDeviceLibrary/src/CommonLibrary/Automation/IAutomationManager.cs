/*
 * Contract for an owner of a list of automation events. It can add events, import them from text,
 * insert, update or remove them at an index, and clear them. It arms or disarms one event or all
 * of them, and it can abort. The list is exposed both as a read-only collection and as an
 * EventDataTable. Events are raised on list changes, active-state changes, executions and log
 * lines.
 */
using CommonLibrary.Protocol.JSON;

using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace CommonLibrary.Automation
{
    public interface IAutomationManager : IJsonSerializable, IDisposable, INotifyPropertyChanged
    {
        event EventHandler EventsChanged;

        event EventHandler ActiveStateChanged;

        event EventHandler<AutomationEventArgs> AutomationExecuted;

        event EventHandler<WriteEventLogLineEventArgs> WriteEventLogLine;

        int EventCount { get; }
        EventDataTable EventTable { get; }
        ReadOnlyCollection<IEvent> Events { get; }
        bool IsArmed { get; }

        void AddEvent(IEvent automationEvent);

        /// <summary>
        /// Takes the same text fields as IEvent.Parse, with the enabled flag also passed as a
        /// string, but without its object argument.
        /// </summary>
        void ImportEvent(string name, string trigger, string action, string enabled);

        void InsertEvent(IEvent automationEvent, int index);

        void UpdateEvent(IEvent automationEvent, int index);

        void ClearEvents();

        void RemoveEvent(int index);

        void ArmEvent(IEvent automationEvent);
        void ArmEvent(int index);
        void ArmEvents();

        void DisarmEvent(IEvent automationEvent);

        void DisarmEvent(int index);

        void DisarmEvents();

        void Abort();
    }
}
