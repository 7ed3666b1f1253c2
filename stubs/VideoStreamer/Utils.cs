// Stand-in for the ONVIF Device Manager helper library utils (no package is served): the
// circular buffer of the playback statistics and the dispatcher helpers. Under Mono the WinForms
// message loop does not run WindowsBase Dispatcher work, so ObserveOnCurrentDispatcher and
// BeginInvoke post to the thread's WinForms SynchronizationContext (recorded for the thread's
// Dispatcher when ObserveOnCurrentDispatcher is called there) and use the Dispatcher only when
// the thread has none.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace utils
{
    /// <summary>
    /// Asynchronous programming helpers; the panel imports the class and uses none of them.
    /// </summary>
    public static class Apm
    {
    }

    public static class DispatcherExtensions
    {
        private static readonly ConcurrentDictionary<Dispatcher, SynchronizationContext> contexts =
            new ConcurrentDictionary<Dispatcher, SynchronizationContext>();

        /// <summary>
        /// Delivers the notifications on the calling (UI) thread.
        /// </summary>
        public static IObservable<T> ObserveOnCurrentDispatcher<T>(this IObservable<T> source)
        {
            SynchronizationContext context = SynchronizationContext.Current;
            if (context == null)
            {
                return source.ObserveOn(Dispatcher.CurrentDispatcher);
            }
            contexts[Dispatcher.CurrentDispatcher] = context;
            return source.ObserveOn(context);
        }

        /// <summary>
        /// Runs the action on the dispatcher's thread; the task completes when it has run.
        /// </summary>
        public static Task BeginInvoke(this Dispatcher dispatcher, Action action)
        {
            TaskCompletionSource<bool> done = new TaskCompletionSource<bool>();
            Action run = () =>
            {
                try
                {
                    action();
                    done.SetResult(true);
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            };
            SynchronizationContext context;
            if (contexts.TryGetValue(dispatcher, out context))
            {
                context.Post(state => run(), null);
            }
            else
            {
                dispatcher.BeginInvoke((Delegate)run);
            }
            return done.Task;
        }
    }

    /// <summary>
    /// Keeps the last capacity items; first is the oldest kept, last the newest.
    /// </summary>
    public class CircularBuffer<T>
    {
        private readonly Queue<T> items;
        private readonly int capacity;
        private T newest;

        public CircularBuffer(int capacity)
        {
            this.capacity = capacity;
            items = new Queue<T>(capacity);
        }

        public int length
        {
            get { lock (items) { return items.Count; } }
        }

        public T first
        {
            get { lock (items) { return items.Count == 0 ? default(T) : items.Peek(); } }
        }

        public T last
        {
            get { lock (items) { return newest; } }
        }

        public void Enqueue(T item)
        {
            lock (items)
            {
                if (items.Count == capacity)
                {
                    items.Dequeue();
                }
                items.Enqueue(item);
                newest = item;
            }
        }
    }
}
