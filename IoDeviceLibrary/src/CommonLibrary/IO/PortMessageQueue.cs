using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

using CommonLibrary.Protocol;

namespace CommonLibrary.IO
{
    /// <summary>
    /// The queued command-and-response layer that the control and listener ports put on top of a
    /// serial or socket port: a transmit queue sent one message at a time, a receive buffer that
    /// completes the response of the command sent last, a response timeout with retries, and the
    /// hand-over of bytes no command waits for as unsolicited data.
    /// </summary>
    internal sealed class PortMessageQueue : IDisposable
    {
        private const string className = "PortMessageQueue";

        private readonly object queueLock = new object();
        private readonly Queue<IDeviceMessage> transmitQueue = new Queue<IDeviceMessage>();
        private readonly List<byte> receiveBuffer = new List<byte>();
        private readonly Func<byte[], int, int, int> write;
        private readonly bool keepUnsolicitedData;
        private System.Threading.Timer responseTimer;
        private IDeviceCommand pendingCommand;
        private int retryCount;
        private DateTime lastTransmit = DateTime.MinValue;
        private bool queueWasEmpty = true;
        private bool disposed;
        /// <summary>
        /// Events raised while the lock is held wait here and run after it is released, so a
        /// handler may queue commands or wait on another thread without a deadlock.
        /// </summary>
        private List<Action> deferredEvents;

        /// <summary>Raised after a message was written.</summary>
        public Action<IDeviceMessage> MessageSent;
        /// <summary>Raised when the response of the pending command is complete.</summary>
        public Action<IDeviceCommand> ResponseReceived;
        public Action<Exception> ResponseTimeout;
        public Action<IDeviceMessage> ResendCommand;
        public Action TransmitQueueEmpty;
        /// <summary>Data no command waits for: buffer, start index, stop index (exclusive).</summary>
        public Action<byte[], int, int> UnsolicitedDataReceived;

        public double ResponseTimeoutTimerInterval { get; set; }
        public int ResponseTimeoutRetries { get; set; }
        public int ResponseTimeoutCount { get; set; }
        public bool DiscardDuplicateCommands { get; set; }
        public int DelayBetweenTransmits { get; set; }

        public int TransmitQueueCount
        {
            get { lock (queueLock) { return transmitQueue.Count + (pendingCommand != null ? 1 : 0); } }
        }

        /// <param name="write">Writes bytes to the port and returns the count written.</param>
        /// <param name="keepUnsolicitedData">True for listener ports: unsolicited bytes stay in the
        /// receive buffer until the owner consumes them.</param>
        public PortMessageQueue(Func<byte[], int, int, int> write, bool keepUnsolicitedData)
        {
            this.write = write;
            this.keepUnsolicitedData = keepUnsolicitedData;
            responseTimer = new System.Threading.Timer(responseTimer_Elapsed, null, Timeout.Infinite, Timeout.Infinite);
        }

        public void Add(IDeviceMessage message)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }
            List<Action> events;
            lock (queueLock)
            {
                if (DiscardDuplicateCommands && (isSameMessage(message, pendingCommand) || containsMessage(message)))
                {
                    Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + "::Add: duplicate discarded: " + message.Message);
                    return;
                }
                deferredEvents = new List<Action>();
                transmitQueue.Enqueue(message);
                queueWasEmpty = false;
                sendNext();
                events = takeDeferredEvents();
            }
            runEvents(events);
        }

        public void ClearTransmitQueue()
        {
            lock (queueLock)
            {
                transmitQueue.Clear();
            }
        }

        /// <summary>Forgets the command that waits for its response, so the next one can go.</summary>
        public void ClearTransmitBuffer()
        {
            lock (queueLock)
            {
                stopTimer();
                pendingCommand = null;
            }
        }

        public void ClearReceiveBuffer()
        {
            lock (queueLock)
            {
                receiveBuffer.Clear();
            }
        }

        /// <summary>Drops every message and byte, e.g. when the port closes.</summary>
        public void Reset()
        {
            lock (queueLock)
            {
                stopTimer();
                pendingCommand = null;
                transmitQueue.Clear();
                receiveBuffer.Clear();
            }
        }

        /// <summary>Removes bytes from the front of the receive buffer (listener ports).</summary>
        public void Consume(int count)
        {
            lock (queueLock)
            {
                receiveBuffer.RemoveRange(0, Math.Max(0, Math.Min(count, receiveBuffer.Count)));
            }
        }

        /// <summary>Takes bytes read from the port and hands them on.</summary>
        public void Receive(byte[] data, int offset, int count)
        {
            if (count <= 0)
            {
                return;
            }
            lock (queueLock)
            {
                for (int i = 0; i < count; i++)
                {
                    receiveBuffer.Add(data[offset + i]);
                }
            }
            // A listener whose handler consumed part of the bytes gets the rest offered again.
            while (true)
            {
                List<Action> events;
                int before;
                lock (queueLock)
                {
                    deferredEvents = new List<Action>();
                    before = receiveBuffer.Count;
                    processReceiveBuffer();
                    events = takeDeferredEvents();
                }
                if (events.Count == 0)
                {
                    return;
                }
                runEvents(events);
                if (!keepUnsolicitedData)
                {
                    return;
                }
                lock (queueLock)
                {
                    if ((receiveBuffer.Count == 0) || (receiveBuffer.Count >= before))
                    {
                        return;
                    }
                }
            }
        }

        public void Dispose()
        {
            lock (queueLock)
            {
                disposed = true;
                pendingCommand = null;
                transmitQueue.Clear();
                if (responseTimer != null)
                {
                    responseTimer.Dispose();
                    responseTimer = null;
                }
            }
        }

        private void processReceiveBuffer()
        {
            while (receiveBuffer.Count > 0)
            {
                IDeviceCommand command = pendingCommand;
                if (command == null)
                {
                    byte[] unsolicited = receiveBuffer.ToArray();
                    if (!keepUnsolicitedData)
                    {
                        receiveBuffer.Clear();
                    }
                    raise(() => UnsolicitedDataReceived?.Invoke(unsolicited, 0, unsolicited.Length));
                    return;
                }

                byte[] buffer = receiveBuffer.ToArray();
                int used = 0;
                try
                {
                    for (int i = 0; i < buffer.Length; i++)
                    {
                        bool isEnd;
                        try
                        {
                            isEnd = command.IsEndOfResponseIndex(buffer[i]);
                        }
                        catch (NotImplementedException)
                        {
                            // The command has no end byte: it is framed by length (below).
                            break;
                        }
                        if (isEnd && (command.CreateResponse(buffer, 0, i + 1) > 0))
                        {
                            used = i + 1;
                            break;
                        }
                    }
                    // A command framed by length rather than by an end byte takes its response
                    // from the whole buffer; 0 means the response is not complete yet.
                    if (used == 0)
                    {
                        used = Math.Min(command.CreateResponse(buffer, 0, buffer.Length), buffer.Length);
                    }
                }
                catch (Exception ex)
                {
                    // The bytes are no response of this command: they came on their own.
                    Debugging.TRACE_EVENT(TraceEventType.Information, (int)CommonTraceCEC.CONFIG, className + "::processReceiveBuffer: not a response to " + command.Message + ": " + ex.Message);
                    if (!keepUnsolicitedData)
                    {
                        receiveBuffer.Clear();
                    }
                    raise(() => UnsolicitedDataReceived?.Invoke(buffer, 0, buffer.Length));
                    return;
                }
                if (used <= 0)
                {
                    return;
                }
                receiveBuffer.RemoveRange(0, used);
                // A response the command could not use keeps it waiting for the next one.
                if (command.WaitingForResponse)
                {
                    continue;
                }
                stopTimer();
                pendingCommand = null;
                raise(() => ResponseReceived?.Invoke(command));
                sendNext();
            }
        }

        private void sendNext()
        {
            while (!disposed && (pendingCommand == null))
            {
                if (transmitQueue.Count == 0)
                {
                    if (!queueWasEmpty)
                    {
                        queueWasEmpty = true;
                        raise(() => TransmitQueueEmpty?.Invoke());
                    }
                    return;
                }
                IDeviceMessage message = transmitQueue.Dequeue();
                transmit(message);
                IDeviceCommand command = message as IDeviceCommand;
                if (!keepUnsolicitedData && (command != null) && command.WaitingForResponse)
                {
                    pendingCommand = command;
                    retryCount = 0;
                    startTimer();
                }
            }
        }

        private void transmit(IDeviceMessage message)
        {
            if (DelayBetweenTransmits > 0)
            {
                double wait = DelayBetweenTransmits - (DateTime.UtcNow - lastTransmit).TotalMilliseconds;
                if (wait > 0)
                {
                    Thread.Sleep((int)Math.Ceiling(wait));
                }
            }
            try
            {
                write(message.Data, 0, message.DataLength);
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)CommonTraceCEC.ERROR, className + "::transmit: " + ex.Message);
            }
            lastTransmit = DateTime.UtcNow;
            raise(() => MessageSent?.Invoke(message));
        }

        private void responseTimer_Elapsed(object state)
        {
            List<Action> events;
            lock (queueLock)
            {
                IDeviceCommand command = pendingCommand;
                if (disposed || (command == null))
                {
                    return;
                }
                deferredEvents = new List<Action>();
                ResponseTimeoutCount++;
                TimeoutException timeout = new TimeoutException(className + ": no response to " + command.Message);
                raise(() => ResponseTimeout?.Invoke(timeout));
                receiveBuffer.Clear();
                if (retryCount < ResponseTimeoutRetries)
                {
                    retryCount++;
                    raise(() => ResendCommand?.Invoke(command));
                    transmit(command);
                    startTimer();
                }
                else
                {
                    pendingCommand = null;
                    sendNext();
                }
                events = takeDeferredEvents();
            }
            runEvents(events);
        }

        /// <summary>Keeps an event for after the lock, or raises it when no lock pass is running.</summary>
        private void raise(Action raiseEvent)
        {
            if (deferredEvents != null)
            {
                deferredEvents.Add(raiseEvent);
            }
            else
            {
                raiseEvent();
            }
        }

        private List<Action> takeDeferredEvents()
        {
            List<Action> events = deferredEvents ?? new List<Action>();
            deferredEvents = null;
            return events;
        }

        private static void runEvents(List<Action> events)
        {
            foreach (Action raiseEvent in events)
            {
                try
                {
                    raiseEvent();
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)CommonTraceCEC.ERROR, className + "::runEvents: " + ex.ToString());
                }
            }
        }

        private void startTimer()
        {
            if ((responseTimer != null) && (ResponseTimeoutTimerInterval > 0))
            {
                responseTimer.Change((long)ResponseTimeoutTimerInterval, Timeout.Infinite);
            }
        }

        private void stopTimer()
        {
            if (responseTimer != null)
            {
                responseTimer.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }

        private bool containsMessage(IDeviceMessage message)
        {
            foreach (IDeviceMessage queued in transmitQueue)
            {
                if (isSameMessage(message, queued))
                {
                    return true;
                }
            }
            return false;
        }

        private static bool isSameMessage(IDeviceMessage a, IDeviceMessage b)
        {
            if ((a == null) || (b == null) || (a.DataLength != b.DataLength))
            {
                return false;
            }
            for (int i = 0; i < a.DataLength; i++)
            {
                if (a.Data[i] != b.Data[i])
                {
                    return false;
                }
            }
            return true;
        }
    }
}
