/*
 * Holds an IEventLogger for a derived control. Setting EventLogger moves the PropertyChanged and
 * EventLineAdded subscriptions from the old logger to the new one, then calls
 * HandleEventLoggerChanged. Both logger events pass through handlers that re-post themselves to
 * the UI thread with BeginInvoke and end in the virtual HandlePropertyChanged or HandleLineAdded.
 * The base versions of those methods only trace, so a derived control overrides them to react.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using CommonControls.UserControls;
using CommonLibrary.Utilities;

namespace MeldeVo.UserControls
{
    /// <summary>
    /// Base of the controls that show an event logger: keeps the logger, follows its property
    /// changes and added lines on the UI thread, and hands them to the derived control.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class EventLoggerUserControl : UserControlBase, IEventLoggerUserControl
    {
        private const string className = "EventLoggerUserControl";

        private IEventLogger eventLogger;
        /// <summary>
        /// The handlers are created once and kept so the same delegates can be unsubscribed and
        /// handed to BeginInvoke. There they run again on the UI thread, where InvokeRequired is
        /// false.
        /// </summary>
        private PropertyChangedEventHandler eventHandlerPropertyChanged;
        private EventHandler<EventLineAddedEventArgs> eventHandlerLineAdded;

        public EventLoggerUserControl()
        {
            eventHandlerPropertyChanged = new PropertyChangedEventHandler(eventLogger_PropertyChanged);
            eventHandlerLineAdded = new EventHandler<EventLineAddedEventArgs>(eventLogger_EventLineAdded);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IEventLogger EventLogger
        {
            get { return eventLogger; }
            set
            {
                // Assigning the same logger again returns before HandleEventLoggerChanged and
                // leaves exactly one subscription in place.
                if (eventLogger == value)
                {
                    return;
                }

                if (eventLogger != null)
                {
                    eventLogger.PropertyChanged -= eventHandlerPropertyChanged;
                    eventLogger.EventLineAdded -= eventHandlerLineAdded;
                }

                eventLogger = value;

                if (eventLogger != null)
                {
                    eventLogger.PropertyChanged += eventHandlerPropertyChanged;
                    eventLogger.EventLineAdded += eventHandlerLineAdded;
                }

                // Also called when the logger is set to null, after the old one has been
                // unsubscribed.
                HandleEventLoggerChanged();
            }
        }

        protected virtual void HandleEventLoggerChanged()
        {
            String methodName = "::HandleEventLoggerChanged";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);
        }

        protected virtual void HandlePropertyChanged(string propertyName)
        {
            String methodName = "::HandlePropertyChanged";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);
        }

        protected virtual void HandleLineAdded(EventLineAddedEventArgs e)
        {
            String methodName = "::HandleLineAdded";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);
        }

        // The logger raises its events on any thread; they are handled on the UI thread, and
        // dropped while the control has no window handle.
        private void eventLogger_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A disposed control ignores late events instead of posting them with BeginInvoke.
            if (IsDisposed)
            {
                return;
            }

            if (InvokeRequired)
            {
                // Without a window handle BeginInvoke cannot post, so the event is dropped rather
                // than handled on the wrong thread.
                if (IsHandleCreated)
                {
                    BeginInvoke(eventHandlerPropertyChanged, sender, e);
                }
                return;
            }

            // Null event arguments reach the derived control as an empty property name.
            HandlePropertyChanged(e == null ? String.Empty : e.PropertyName);
        }

        private void eventLogger_EventLineAdded(object sender, EventLineAddedEventArgs e)
        {
            if (IsDisposed)
            {
                return;
            }

            if (InvokeRequired)
            {
                if (IsHandleCreated)
                {
                    BeginInvoke(eventHandlerLineAdded, sender, e);
                }
                return;
            }

            // The arguments are passed unchanged and may be null.
            HandleLineAdded(e);
        }
    }
}
