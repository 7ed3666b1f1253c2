/*
 * Runs all the CommonControls UI tests on one background STA thread that loops taking queued
 * actions and pumping Windows messages. Run queues a body and waits up to 30 seconds, then
 * rethrows the body's exception wrapped. Poll runs inside such a body, so it pumps messages and
 * drains queued actions itself while that loop is busy. The thread's SynchronizationContext posts
 * into the same queue, so continuations that capture it run on this thread. The collection
 * definition makes tests in "CommonControls UI" run one at a time.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace GalteRex.Tests.CommonControls
{
    /// <summary>
    /// One STA thread with a message loop for the CommonControls tests: Run executes a body on it
    /// and rethrows its failure; Poll pumps messages and posted work until a condition holds.
    /// </summary>
    internal static class UiThread
    {
        /// <summary>
        /// Set up by start when the class is first used, so the one UI thread starts with the first
        /// Run.
        /// </summary>
        private static readonly BlockingCollection<Action> work = start();

        public static void Run(Action body)
        {
            Exception failure = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    // The exception is kept for the calling thread, and done is set in finally, so
                    // the wait ends even when the body throws.
                    try { body(); }
                    catch (Exception e) { failure = e; }
                    finally { done.Set(); }
                });
                // On timeout the assertion fails while the body may still be running on the UI
                // thread.
                Assert.True(done.Wait(30000), "the UI thread did not finish");
            }
            if (failure != null)
                throw new Exception("UI thread failed", failure);
        }

        /// <summary>
        /// Pumps messages (on the UI thread) until condition holds or the seconds (five unless
        /// given) pass.
        /// </summary>
        public static bool Poll(Func<bool> condition, int seconds = 5)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition() && DateTime.UtcNow < end)
            {
                Application.DoEvents();
                Action posted;
                // Posted work must be run here, since the loop in start cannot take it until the
                // current body returns.
                while (work.TryTake(out posted))
                    posted();
                Thread.Sleep(10);
            }
            return condition();
        }

        private static BlockingCollection<Action> start()
        {
            BlockingCollection<Action> queue = new BlockingCollection<Action>();
            Thread thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new QueueContext(queue));
                while (true)
                {
                    Action action;
                    // Waits at most 50 ms for work, so messages are pumped at least that often
                    // while the queue is empty.
                    if (queue.TryTake(out action, 50))
                        action();
                    Application.DoEvents();
                }
            });
            // A background thread, so its endless loop does not keep the test process alive.
            thread.IsBackground = true;
            // Windows Forms controls need an STA thread.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return queue;
        }

        private sealed class QueueContext : SynchronizationContext
        {
            private readonly BlockingCollection<Action> queue;

            public QueueContext(BlockingCollection<Action> queue)
            {
                this.queue = queue;
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                queue.Add(() => d(state));
            }

            /// <summary>
            /// Returns this instance, so every copy of the context still posts into the same queue.
            /// </summary>
            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }
    }

    /// <summary>
    /// Every UI test class joins this collection, so none runs at the same time as another on the
    /// shared thread.
    /// </summary>
    [CollectionDefinition("CommonControls UI", DisableParallelization = true)]
    public class CommonControlsUiCollection
    {
    }
}
