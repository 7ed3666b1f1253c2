/*
 * Runs a telnet terminal over TCP. Write escapes the text, remembers it as lastWrite and arms a
 * one-shot timer. A background thread started in OpenConnection reads the socket, strips telnet
 * commands with a small state machine, answers option requests, and raises received text. Any
 * received text counts as the answer: it clears lastWrite and stops the timer. If the timer fires
 * first, the last write is sent again until the retries run out. terminalLock guards lastWrite,
 * retryCount and the timer between the caller, the receive thread and the timer thread.
 * CloseConnection stops the receive loop, the pending answer and the timer before the base closes
 * the socket.
 */
using System;
using System.Diagnostics;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Xml.Serialization;

namespace CommonLibrary.IO
{
    /// <summary>
    /// Telnet terminal port over a TCP socket: text written goes out as ASCII, text received is
    /// raised as TerminalDataReceived after the telnet option negotiation is answered (suppress
    /// go ahead is accepted, every other option refused). A write that gets no answer within
    /// ResponseTimeoutTimerInterval is written again up to ResponseTimeoutRetries times, then
    /// ResponseTimeout is raised.
    /// </summary>
    [XmlRoot("InterfaceTelnet")]
    [ComVisible(false)]
    public class InterfaceTelnet : InterfaceSocket, IInterfaceTerminal
    {
        private const string className = "InterfaceTelnet";
        private const int RECEIVE_BUFFER_SIZE = 4096;
        /// <summary>
        /// Telnet command bytes: IAC starts a command, and WILL, WONT, DO and DONT negotiate an
        /// option. SB and SE bracket a subnegotiation, and SGA is the suppress go ahead option.
        /// </summary>
        private const byte IAC = 255, DONT = 254, DO = 253, WONT = 252, WILL = 251, SB = 250, SE = 240, SGA = 3;

        /// <summary>
        /// Guards lastWrite, retryCount and responseTimer.
        /// </summary>
        private readonly object terminalLock = new object();
        private System.Threading.Timer responseTimer;
        private Thread receiveThread;
        /// <summary>
        /// Cleared by CloseConnection on the caller's thread and read by the receive thread, hence
        /// volatile.
        /// </summary>
        private volatile bool receiving;
        /// <summary>
        /// The bytes awaiting an answer; null means no answer is awaited, and the timer callback
        /// then does nothing.
        /// </summary>
        private byte[] lastWrite;
        /// <summary>
        /// Resends made since the last Write(string), which sets it back to 0.
        /// </summary>
        private int retryCount;

        public event EventHandler<TerminalDataEventArgs> TerminalDataSent;
        public event EventHandler<TerminalDataEventArgs> TerminalDataReceived;
        public event EventHandler<InterfaceTimeoutEventArgs> ResponseTimeout;

        [XmlIgnore]
        public double ResponseTimeoutTimerInterval { get; set; }

        [XmlIgnore]
        public int ResponseTimeoutRetries { get; set; }

        public InterfaceTelnet()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + "::InterfaceTelnet()");
        }

        public void WriteLine(string data)
        {
            Write(data + "\r\n");
        }

        /// <summary>Writes the text as ASCII; a 255 byte is doubled as telnet requires.</summary>
        public void Write(string data)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + "::Write");
            AssertConnection();
            byte[] text = Encoding.ASCII.GetBytes(data);
            // Sized for the worst case of every byte being doubled, then trimmed to the used
            // length below.
            byte[] escaped = new byte[text.Length * 2];
            int length = 0;
            foreach (byte b in text)
            {
                escaped[length++] = b;
                if (b == IAC)
                {
                    escaped[length++] = IAC;
                }
            }
            byte[] buffer = new byte[length];
            Array.Copy(escaped, buffer, length);
            // Replacing lastWrite, resetting the count and arming the timer together keeps the
            // timer callback from resending the previous text in between.
            lock (terminalLock)
            {
                lastWrite = buffer;
                retryCount = 0;
                Write(buffer, 0, buffer.Length);
                startTimer();
            }
            // Raised outside the lock with the original, unescaped text.
            TerminalDataSent?.Invoke(this, new TerminalDataEventArgs(data));
        }

        public void WriteByte(byte value)
        {
            AssertConnection();
            // This write is neither remembered nor timed, so it is never resent.
            Write(new byte[] { value }, 0, 1);
        }

        public override void Dispose()
        {
            if (Disposed)
            {
                return;
            }
            // The base is disposed first. The timer is then dropped under the lock, so startTimer
            // and stopTimer see null and skip it.
            base.Dispose();
            lock (terminalLock)
            {
                if (responseTimer != null)
                {
                    responseTimer.Dispose();
                    responseTimer = null;
                }
            }
        }

        protected override void InitializeProperties()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + "::InitializeProperties");
            base.InitializeProperties();
            // Telnet always runs over TCP, whatever the configuration says.
            NetworkProtocol = NetworkProtocolType.TCP;
            // Created disarmed; startTimer arms it once per write.
            responseTimer = new System.Threading.Timer(responseTimer_Elapsed, null, Timeout.Infinite, Timeout.Infinite);
            ReadXmlEndElementName = className;
        }

        protected override void OpenConnection()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + "::OpenConnection");
            // The base opens first so that Socket exists. The thread gets that socket as its
            // argument and keeps reading it even if the field changes later.
            base.OpenConnection();
            receiving = true;
            receiveThread = new Thread(receiveLoop);
            receiveThread.IsBackground = true;
            receiveThread.Name = className + " " + RemoteIpAddress + ":" + RemotePort;
            receiveThread.Start(Socket);
        }

        protected override void CloseConnection(string reason)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + "::CloseConnection: " + reason);
            // Clearing receiving first keeps the loop from calling Close again when its read fails
            // after the base closes the socket. The pending answer and the timer are cleared so
            // nothing is resent on a closed port.
            receiving = false;
            lock (terminalLock)
            {
                lastWrite = null;
                stopTimer();
            }
            base.CloseConnection(reason);
        }

        private void receiveLoop(object state)
        {
            Socket socket = (Socket)state;
            byte[] buffer = new byte[RECEIVE_BUFFER_SIZE];
            StringBuilder text = new StringBuilder();
            // 0: data, 1: after IAC, 2: after IAC and an option verb.
            int parseState = 0;
            // parseState, verb and subnegotiation live outside the read loop. A command split
            // across reads, such as IAC at the end of one read and DO 3 at the start of the next,
            // is still parsed.
            byte verb = 0;
            // While true, data bytes between IAC SB and IAC SE are dropped.
            bool subnegotiation = false;
            while (receiving)
            {
                int count;
                try
                {
                    // Any exception or a zero-byte read ends the loop.
                    count = socket.Receive(buffer);
                }
                catch (Exception)
                {
                    break;
                }
                if (count <= 0)
                {
                    break;
                }
                RxBytes = count;
                // Text is collected per read and raised once for that read.
                text.Clear();
                for (int i = 0; i < count; i++)
                {
                    byte b = buffer[i];
                    switch (parseState)
                    {
                        case 0:
                            if (b == IAC)
                            {
                                parseState = 1;
                            }
                            else if (!subnegotiation)
                            {
                                text.Append((char)b);
                            }
                            break;
                        case 1:
                            parseState = 0;
                            if (b == IAC)
                            {
                                // An escaped 255 is a data byte.
                                if (!subnegotiation) text.Append((char)b);
                            }
                            else if ((b == WILL) || (b == WONT) || (b == DO) || (b == DONT))
                            {
                                verb = b;
                                parseState = 2;
                            }
                            else if (b == SB)
                            {
                                // The bytes that follow, up to IAC SE, are dropped as
                                // subnegotiation content.
                                subnegotiation = true;
                            }
                            else if (b == SE)
                            {
                                subnegotiation = false;
                            }
                            break;
                        default:
                            // State 2: b is the option code for the verb stored before it.
                            parseState = 0;
                            // For example IAC DO 3 gets IAC WILL 3 in reply, and IAC WILL 24 gets
                            // IAC DONT 24.
                            answerOption(socket, verb, b);
                            break;
                    }
                }
                // Only reads that carry text count as an answer. A read holding only negotiation
                // leaves the timer running.
                if (text.Length > 0)
                {
                    lock (terminalLock)
                    {
                        lastWrite = null;
                        stopTimer();
                    }
                    try
                    {
                        // A handler's exception is logged so it cannot end the receive loop.
                        TerminalDataReceived?.Invoke(this, new TerminalDataEventArgs(text.ToString()));
                    }
                    catch (Exception ex)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Error, (int)CommonTraceCEC.ERROR, className + "::receiveLoop: " + ex.ToString());
                    }
                }
            }
            // As in the socket ports: skipped after a local close, or when this loop's socket is
            // no longer the port's socket.
            if (receiving && (socket == Socket))
            {
                try
                {
                    Close("remote end closed the connection");
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)CommonTraceCEC.ERROR, className + "::receiveLoop: " + ex.Message);
                }
            }
        }

        /// <summary>Accepts suppress go ahead and refuses every other option.</summary>
        private void answerOption(Socket socket, byte verb, byte option)
        {
            byte reply;
            if (option == SGA)
            {
                // For SGA, DO gets WILL and any other verb gets DO. For every other option, DO
                // gets WONT and any other verb gets DONT.
                reply = (verb == DO) ? WILL : DO;
            }
            else
            {
                reply = (verb == DO) ? WONT : DONT;
            }
            try
            {
                // A failed reply is logged, so parsing of the rest of the read continues.
                socket.Send(new byte[] { IAC, reply, option });
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)CommonTraceCEC.ERROR, className + "::answerOption: " + ex.Message);
            }
        }

        private void responseTimer_Elapsed(object state)
        {
            byte[] resend = null;
            lock (terminalLock)
            {
                // lastWrite is null once text has arrived, the port has closed, or the retries
                // have run out.
                if (lastWrite == null)
                {
                    return;
                }
                // With ResponseTimeoutRetries 2, the first two expiries resend and the third
                // clears lastWrite. ResponseTimeout is raised on all three.
                if (retryCount < ResponseTimeoutRetries)
                {
                    retryCount++;
                    resend = lastWrite;
                }
                else
                {
                    lastWrite = null;
                }
            }
            // Raised outside the lock on every expiry that found a pending write, including the
            // ones followed by a resend.
            ResponseTimeout?.Invoke(this, new InterfaceTimeoutEventArgs(new TimeoutException(className + ": no answer from " + RemoteIpAddress + ":" + RemotePort)));
            if (resend != null)
            {
                lock (terminalLock)
                {
                    Write(resend, 0, resend.Length);
                    startTimer();
                }
            }
        }

        private void startTimer()
        {
            // An interval of 0 or less never arms the timer, so no timeout happens. The cast drops
            // the fraction, so 1500.7 becomes 1500 ms, and the timer fires only once.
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
    }
}
