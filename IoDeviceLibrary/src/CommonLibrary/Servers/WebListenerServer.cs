/*
 * Runs a small HTTP server on top of HttpListener, handling one request at a time. StartListening
 * sets the prefixes, starts the listener and issues BeginGetContext. The callback reads the body,
 * checks Basic credentials if that scheme is set, and passes the shared HttpListenerState through
 * its RunWorkerCompleted handler to webListenerState_RunWorkerCompleted. That handler builds a
 * request string for the method and raises ClientRequestReceived or ClientRequestError. A
 * subscriber then answers through PostResponse, which sends the reply held in the shared response
 * field and, depending on AutoReset, either waits for the next request or stops. When enabled,
 * each request is also written to daily folders, and a one-shot timer later zips those files and
 * deletes the oldest folder once a size limit is passed.
 */
using CommonLibrary.Devices;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Authentication;
using System.Text;
using System.Threading;
using System.Web;
using System.Timers;

namespace CommonLibrary.Servers
{
    /// <summary>
    /// Hidden from COM. Apart from the optional logging timer, the class owns one listener, one
    /// reusable state object and at most one pending response.
    /// </summary>
    [ComVisible(false)]
    public class WebListenerServer
    {
        #region Fields

        /// <summary>
        /// Prefix for every trace message and exception text this class produces, joined with each
        /// method's own methodName constant.
        /// </summary>
        private const string className = "WebListenerServer";

        // Define buffer sizes.
        private const int UNKNOWN_RESPONSE_LENGTH = 6000;
        
        /// <summary>
        /// One-shot cleanup timer. logDebugInfo creates it after a request is logged if none is
        /// pending. timer_Elapsed and Dispose stop it, dispose it and set it to null, so at most
        /// one cleanup is scheduled at a time.
        /// </summary>
        private System.Timers.Timer timer;

        // Root.
        private string root;

        // Server authentication.
        private string username;
        /// <summary>
        /// Compared as plain strings with the Basic identity's password in
        /// handleAvailableClientRequest. The constructor sets it and Username to empty strings.
        /// </summary>
        private string password;

        // Authentication
        //
        // From https://stackoverflow.com/questions/26942089/httplistener-with-integrated-windows-authentication
        //
        // For some reason Anonymous worked but Basic and Ntlm did not, despite configuring web.config. So I turned off
        // authentication with
        //
        // PS IIS:\> Add-WebConfiguration /system.webServer/security/authentication/anonymousAuthentication -Value @{Enabled="False"} -PSPath IIS:\ -Location 'LocalHost'
        //
        // and then used from http://stackoverflow.com/questions/877585/client-side-username-and-password-with-httplistener
        //
        // IMPORTANT: Make sure the user can bind to the specified URL(s). Otherwise you will get the following exception:
        // HttpException: An attempt was made to access a socket in a way forbidden by its access permissions.
        // See http://msdn.microsoft.com/en-us/library/windows/desktop/cc307223(v=vs.85).aspx
        // Netsh http add urlacl url=http://+:1234/AddressOfListenerServer/ user=\\everyone
         private AuthenticationSchemes authenticationScheme;

        // Log the debug directory once.
        private bool logDebugDirectory;

        // For serving HTTP requests.
        private HttpListener httpListener;
        /// <summary>
        /// One state object, reused for every request and passed as AsyncState to each
        /// BeginGetContext. Its context and RequestString are overwritten by each new request. Its
        /// HttpListener must always point at the current httpListener instance.
        /// </summary>
        private HttpListenerState httpListenerState;
        /// <summary>
        /// The response for the request currently being handled. handleAvailableClientRequest sets
        /// it, and PostResponse sends it and clears it. Because the next request is only awaited
        /// after a response is posted or the loop is re-armed, only one response is pending at a
        /// time.
        /// </summary>
        private HttpListenerResponse response;

       #endregion

        #region Public Members

        // Control.
        public bool AutoReset { get; set; }
        /// <summary>
        /// Reports false once Dispose has set the listener to null, so callers do not need their
        /// own null check. Otherwise it reports the listener's own state.
        /// </summary>
        public bool IsListening
        {
            get
            {
                if (httpListener == null)
                {
                    return false;
                }

                return httpListener.IsListening;
            }
        }

        // Server authentication.
        public AuthenticationSchemes AuthenticationScheme
        {
            get
            {
                return authenticationScheme;
            }
            set
            {
                // The scheme is copied into the listener only in startAsynchronousReceive, so a
                // change made while running would not take effect. It is therefore refused until
                // StopListening.
                if (IsListening)
                {
                    throw new InvalidOperationException("Cannot change authentication scheme while listening.");
                }
     
                // This is an equality test on the whole flags value, so combined values such as
                // Basic|Anonymous are rejected even though each part is allowed alone.
                if ((value != AuthenticationSchemes.Anonymous) && (value != AuthenticationSchemes.Basic) && (value != AuthenticationSchemes.None))
                {
                    throw new InvalidOperationException("Authentication scheme not supported. Only Anonymous, Basic, and None schemes are supported.");
                }

                authenticationScheme = value;

                // Raised on every successful set, even if the value did not change.
                OnPropertyChanged("AuthenticationScheme");
            }
        }
        public string Username
        {
            get
            {
                return username;
            }
            set
            {
                // Username is only read when the scheme is Basic, but it is still locked while
                // listening so that credentials and scheme change together.
                if (IsListening)
                {
                    throw new InvalidOperationException("Cannot change username while listening.");
                }

                username = value;

                OnPropertyChanged("Username");
            }
        }
        public string Password
        {
            get
            {
                return password;
            }
            set
            {
                // Same rule as Username: a new password applies only to requests received after
                // the next StartListening.
                if (IsListening)
                {
                    throw new InvalidOperationException("Cannot change password while listening.");
                }

                password = value;

                OnPropertyChanged("Password");
            }
        }

        // Events.
        public event ClientRequestReceivedEventHandler ClientRequestReceived;
        /// <summary>
        /// Subscribing to ClientRequestReceived or ClientRequestError hands control of the receive
        /// loop to the subscriber. With a handler attached, the next request is only awaited after
        /// the subscriber calls PostResponse. With no handler, the matching On method re-arms or
        /// stops the listener on its own.
        /// </summary>
        public event System.IO.ErrorEventHandler ClientRequestError;

        // Property change notification.
        public System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Public Methods
        /// <summary>
        /// Creates a stopped listener with anonymous access, no prefixes and AutoReset on.
        /// StartListening must be called before any request is received.
        /// </summary>
        public WebListenerServer()
        {
            const string methodName = "::WebListenerServer";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Event.Method, className + methodName);

            // Set so that the first request logged by logDebugInfo traces its folder, after which
            // the flag is cleared.
            logDebugDirectory = true;
            AutoReset = true;
            httpListener = new HttpListener();
            httpListenerState = new HttpListenerState();
            // Every request completion and failure raised by handleAvailableClientRequest through
            // the state arrives at webListenerState_RunWorkerCompleted through this subscription.
            httpListenerState.RunWorkerCompleted += webListenerState_RunWorkerCompleted;
            // The state keeps its own reference to the listener because the async callback reads
            // the listener from AsyncState, not from the field.
            httpListenerState.HttpListener = httpListener;
            // This goes through the property setter. IsListening is false for a new listener, so
            // the guard passes; PropertyChanged has no subscribers yet, so the notifications do
            // nothing.
            AuthenticationScheme = AuthenticationSchemes.Anonymous;
            Username = string.Empty;
            Password = string.Empty;
            root = string.Empty;
        }

        public void StartListening(string[] prefixes)
        {
            const string methodName = "::StartListening";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Event.Method, className + methodName);

            if (httpListener == null)
            {
                throw new Exception(className + methodName + ": httpListener == null");
            }
            if (httpListenerState == null)
            {
                throw new Exception(className + methodName + ": httpListenerState == null");
            }

            if ((prefixes == null) || (prefixes.Length == 0))
            {            
                throw new ArgumentException();
            }

            // Prefixes are changed only after the listener has stopped. StopListening returns at
            // once if the listener is already stopped.
            StopListening();

            httpListener.Prefixes.Clear();
            foreach (string prefix in prefixes)
            {
                httpListener.Prefixes.Add(prefix);
            }

            startAsynchronousReceive();
        }
        /// <summary>
        /// Stops the listener but keeps the object and its prefixes, so StartListening can start it
        /// again. Any pending BeginGetContext callback still runs; it sees the listener is not
        /// listening and only raises PropertyChanged for IsListening.
        /// </summary>
        public void StopListening()
        {
            const string methodName = "::StopListening";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Event.Method, className + methodName);

            if (!IsListening)
            {
                return;
            }

            httpListener.Stop();

            string prefixes = string.Empty;
            if (httpListener != null)
            {
                foreach (string prefix in httpListener.Prefixes)
                {
                    prefixes += prefix + ", ";
                }
            }

            // The prefix list is traced with its last separator cut off, so "a/, b/, " becomes
            // "a/, b/".
            Debugging.TRACE_EVENT(TraceEventType.Stop, Event.HttpListenerResponse, "WebListenerServer " + DateTime.Now.ToLongTimeString() + ", prefixes: " + prefixes.Remove(prefixes.LastIndexOf(", ")));
        }

        /// <summary>
        /// Convenience overload that encodes the body as UTF-8.
        /// </summary>
        public void PostResponse(int statusCode, string statusDescription, string data)
        {
            const string methodName = "::PostResponse";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Event.Method, className + methodName);

            PostResponse(statusCode, statusDescription, data, Encoding.UTF8);
        }
        /// <summary>
        /// If no response is pending, for example because one was already posted for this request,
        /// only a warning is traced. This call then neither sends anything nor re-arms the
        /// listener.
        /// </summary>
        public void PostResponse(int statusCode, string statusDescription, string data, Encoding encoding)
        {
            const string methodName = "::PostResponse";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Event.Method, className + methodName);

            if (response == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Event.Warning, className + methodName + ": response == null");
            }
            else
            {
                // A null or empty body becomes a zero-length byte array, so the reply carries
                // Content-Length 0.
                if (string.IsNullOrEmpty(data))
                {
                    PostResponse(statusCode, statusDescription, new byte[0]);
                }
                else
                {
                    PostResponse(statusCode, statusDescription, encoding.GetBytes(data));
                }
            }
        }
        /// <summary>
        /// Sends the pending response and then continues the receive loop. Failures while writing
        /// are traced and swallowed, and the second block still runs, so a send failure does not
        /// stall listening. This overload does not check response for null: a repeated call fails
        /// inside the try block, is traced, and still re-arms or stops the listener.
        /// </summary>
        public void PostResponse(int statusCode, string statusDescription, byte[] buffer)
        {
            const string methodName = "::PostResponse";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Event.Method, className + methodName);

            try
            {
                // CORS from https://enable-cors.org/server_iis.html
                // ASP.NET Envoice Service CORS from http://stackoverflow.com/questions/7016176/wcf-cors-enabled
                response.AppendHeader("Access-Control-Allow-Origin", "*");
                // CORS headers are added to every reply, including the 405 for unsupported
                // methods. Max-Age 86400 lets browsers cache a preflight result for 24 hours.
                response.AppendHeader("Access-Control-Allow-Methods", "GET, POST, OPTIONS, DELETE");
                response.AppendHeader("Access-Control-Allow-Headers", "X-Requested-With");
                response.AppendHeader("Access-Control-Max-Age", "86400");
                response.StatusCode = statusCode;
                response.StatusDescription = statusDescription;
                // The length is set before writing, so the body is sent with a fixed
                // Content-Length rather than chunked.
                response.ContentLength64 = buffer.Length;
                response.OutputStream.Write(buffer, 0, buffer.Length);
                response.OutputStream.Close();

                // Must set response to null, otherwise error
                // "This operation cannot be performed because the response has already been sent."
                response.Close();
                // Clearing the field makes a later PostResponse for the same request stop at the
                // null check in the string overloads, instead of writing to a response that has
                // already been closed.
                response = null;
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Event.Warning, className + methodName + ": exception: " + ex.Message);
            }

            try
            {
                // With AutoReset on, the next request is awaited. With it off, the listener is
                // stopped, IsListening turns false, and only StartListening resumes.
                if (AutoReset)
                {
                    // Continue listening.
                    beginGetContext();
                }
                else
                {
                    // Stop listening.
                    httpListener.Stop();
                }
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Event.Warning, className + methodName + ": exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Releases everything in a set order. The timer is stopped first so cleanup cannot run
        /// after teardown. Abort drops pending requests rather than draining them. An unsent
        /// response is closed. Finally the listener is set to null, so IsListening and the null
        /// checks in other methods treat the object as stopped from then on.
        /// </summary>
        public void Dispose()
        {
            const string methodName = "::Close";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Event.Method, className + methodName);

            if (timer != null)
            {
                timer.Stop();
                timer.Dispose();
                timer = null;
            }

            if (IsListening)
            {
                httpListener.Abort();
            }
            if (response != null)
            {
                response.Close();
                response = null;
            }
            if (httpListenerState != null)
            {
                httpListenerState.Dispose();
                httpListenerState = null;
            }
            httpListener = null;
        }
        
        public override string ToString()
        {
            const string methodName = "::ToString";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Event.Method, className + methodName);

            string prefixes = string.Empty;
            if (httpListener != null)
            {
                foreach (string prefix in httpListener.Prefixes)
                {
                    prefixes += prefix + ", ";
                }
            }

            if (string.IsNullOrEmpty(prefixes))
            {
                return base.ToString();
            }

            return prefixes;
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// With a subscriber, the subscriber owns the pending response and must call PostResponse
        /// to send it and keep the loop going. Without one, no reply is sent here; the listener is
        /// only re-armed or stopped according to AutoReset.
        /// </summary>
        protected virtual void OnClientRequestReceived(HttpListenerRequest request, string requestString)
        {            
            const string methodName = "::OnClientRequestReceived";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Event.Method, className + methodName);

            if (ClientRequestReceived != null)
            {
                // Runs synchronously on the thread that completed the async receive, so a slow
                // handler delays logDebugInfo, which runs after it returns.
                ClientRequestReceived(this, request, requestString);
            }
            else if (!AutoReset)
            {
                // Stop listening.
                httpListener.Stop();
            }
            else
            {
                // Continue listening.
                beginGetContext();
            }
        }
        /// <summary>
        /// Same routing as OnClientRequestReceived. The response field may still hold the failed
        /// request's response (for example after a failed Basic login), so a subscriber can answer
        /// it through PostResponse.
        /// </summary>
        protected virtual void OnClientRequestError(ErrorEventArgs e)
        {
            const string methodName = "::OnClientRequestError";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Event.Method, className + methodName);

            if (ClientRequestError != null)
            {
                ClientRequestError(this, e);
            }
            else if (!AutoReset)
            {
                // Stop listening.
                httpListener.Stop();
            }
            else
            {
                // Continue listening.
                beginGetContext();
            }
        }

        /// <summary>
        /// May run on a thread-pool thread when called from the receive path, so subscribers that
        /// update UI must marshal the call themselves.
        /// </summary>
        protected virtual void OnPropertyChanged(string properyName)
        {
            const string methodName = "::OnPropertyChanged";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Event.Method, className + methodName);

            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(properyName));
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Called from StartListening after StopListening and after the prefixes are replaced. It
        /// traces a warning and does nothing if the listener is already running or has been
        /// disposed.
        /// </summary>
        private void startAsynchronousReceive()
        {
            const string methodName = "::startAsynchronousReceive";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Event.Method, className + methodName);

            if (IsListening)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Event.Warning, className + methodName + ": IsListening == true");
                return;
            }
            if (httpListener == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Event.Warning, className + methodName + ": httpListener == null");
                return;
            }

            // Get HTTP listener prefixes.
            string prefixes = string.Empty;
            foreach (string prefix in httpListener.Prefixes)
            {
                prefixes += prefix + ", ";
            }
            // Drops the final separator so the trace reads "a/, b/". With no prefixes the string
            // is left empty.
            if (prefixes.Contains(", "))
            {
                prefixes= prefixes.Remove(prefixes.LastIndexOf(", "));
            }

            try
            {
                Debugging.TRACE_EVENT(TraceEventType.Critical, Event.Information, className + methodName + ": prefix(es): " + prefixes);

                // The only place the chosen scheme reaches the listener, which is why the setters
                // refuse changes while listening.
                httpListener.AuthenticationSchemes = AuthenticationScheme;
                httpListener.UnsafeConnectionNtlmAuthentication = true;
                // With this flag set, writes to a client that has gone away do not throw from the
                // response stream.
                httpListener.IgnoreWriteExceptions = true;
                // Start fails with HttpListenerException when, for example, the URL is not
                // reserved for the current user or is already in use.
                httpListener.Start();
                beginGetContext();
            }
            catch (HttpListenerException ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, Event.Error, className + methodName + ": " + ex.ToString() + ", prefixes: " + prefixes);

                // A failed listener cannot be reused, so it is aborted and replaced, and the state
                // is pointed at the new instance. The new listener has no prefixes; another
                // StartListening call adds them again. The exception then goes back to the caller.
                httpListener.Abort();
                httpListener = new HttpListener();
                httpListenerState.HttpListener = httpListener;
                throw ex;
            }

            // Reached only after a successful start, so subscribers are notified only when
            // listening actually began.
            OnPropertyChanged("IsListening");
        }
        /// <summary>
        /// Arms the next asynchronous receive. If the object was disposed or the listener is
        /// stopped, it traces a warning and returns, which ends the loop until StartListening.
        /// </summary>
        private void beginGetContext()
        {
            const string methodName = "::beginGetContext";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Event.Method, className + methodName);

            if (httpListenerState == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Event.Warning, className + methodName + ": httpListenerState == null");
                return;
            }
            if (httpListenerState.HttpListener == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Event.Warning, className + methodName + ": HttpListener == null");
                return;
            }
            if (!IsListening)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Event.Warning, className + methodName + ": IsListening == false");
                return;
            }

            // Timestamp stored on the shared state for this request.
            httpListenerState.TransferStart = System.DateTime.Now;

            Debugging.TRACE_EVENT(TraceEventType.Start, Event.HttpListenerRequest, "WebListenerServer " + DateTime.Now.ToLongTimeString());

            // The shared state goes in as AsyncState. handleAvailableClientRequest gets the
            // listener and stores the context through it, and runs on a thread-pool thread.
            IAsyncResult asyncResult = httpListenerState.HttpListener.BeginGetContext(handleAvailableClientRequest, httpListenerState);
        }
        /// <summary>
        /// Completes one asynchronous receive. It fills the shared state with the context and body
        /// and checks credentials for Basic. It then reports success or failure through the state's
        /// RunWorkerCompleted handler, so every request reaches
        /// webListenerState_RunWorkerCompleted.
        /// </summary>
        private void handleAvailableClientRequest(IAsyncResult asyncResult)
        {
            const string methodName = "::handleAvailableClientRequest";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Event.Method, className + methodName);

            try
            {
                // Get state.
                var state = asyncResult.AsyncState as HttpListenerState;
                if (state == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, Event.Error, className + methodName + ": listenerState == null");
                    return;
                }

                // Get listener.
                var listener = state.HttpListener;
                if (listener == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, Event.Error, className + methodName + ": listener == null");
                    return;
                }
                // After Stop the callback still runs. Returning here, without calling
                // EndGetContext, ends the loop and tells subscribers that IsListening changed.
                if (!listener.IsListening)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Information, Event.Information, className + methodName + ": listener.IsListening == false");
                    OnPropertyChanged("IsListening");
                    return;
                }

                Debugging.TRACE_EVENT(TraceEventType.Information, Event.Information, className + methodName);

                // Get context.
                state.HttpListenerContext = listener.EndGetContext(asyncResult);
                if (state.HttpListenerContext == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, Event.Error, className + methodName + ": HttpListenerContext == null");
                    return;
                }

                Thread.Sleep(10);

                // Get request string.
                using (var inputStream = new StreamReader(state.HttpListenerContext.Request.InputStream, state.HttpListenerContext.Request.ContentEncoding))
                {
                    // The body is read whole, in the request's content encoding, and not
                    // URL-decoded. POST, PUT, DELETE, HEAD, PATCH and OPTIONS subscribers receive
                    // this string exactly as read.
                    state.RequestString = inputStream.ReadToEnd();
                }

                // The HttpListenerResponse object will be disposed.
                // Calling the Close(Boolean) method on HttpListenerResponse can cause
                // errors while processing subsequent requests. For example, if you respond
                // to a request with a ProtocolViolationException exception,
                // a subsequent call to the GetContext method might return null. Developers should call
                // AddHeader
                // Rather than close the HttpListenerResponse object, applications should specify
                // that the connection is not persistent by setting the KeepAlive property to false. This will not close
                // any underlying transport stream, it will leave it in a valid state for the next public response.
                // The only time the HttpListener object should be shut down is during application shutdown.
                response = state.HttpListenerContext.Response;

                // Basic authenication.
                if (AuthenticationScheme == AuthenticationSchemes.Basic)
                {
                    // The response field is already set by this point, so a rejected login still
                    // leaves a response that an error handler can answer. The cast relies on the
                    // listener having attached a Basic identity, and the comparison is exact and
                    // case-sensitive.
                    var identity = ((HttpListenerBasicIdentity)state.HttpListenerContext.User.Identity);
                    if ((Username != identity.Name) || (Password != identity.Password))
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning, Event.Warning, className + methodName + ": Login failed: " + identity.Name);
                        // Caught below and forwarded as an error, which ends in
                        // OnClientRequestError rather than ClientRequestReceived.
                        throw new AuthenticationException("Login failed");
                    }

                    Debugging.TRACE_EVENT(TraceEventType.Critical, Event.Information, className + methodName + ": Login succeeded");
                }

                // Notify worker.
                state.RunWorkerCompleted(state, new RunWorkerCompletedEventArgs(null, null, false));
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, Event.Error, className + methodName + ": " + ex.ToString());

                // Adds the HTTP status to the trace only when the exception carries an
                // HttpWebResponse. Both switch arms log the same text.
                WebException webException = ex as WebException;
                if (webException != null)
                {
                    HttpWebResponse httpWebResponse = webException.Response as HttpWebResponse;
                    if (httpWebResponse != null)
                    {
                        switch (httpWebResponse.StatusCode)
                        {
                            case HttpStatusCode.NotFound:
                                Debugging.TRACE_EVENT(TraceEventType.Error, Event.Error, className + methodName + ": HTTP status code: " + httpWebResponse.StatusCode.ToString());
                                break;
                            default:
                                Debugging.TRACE_EVENT(TraceEventType.Error, Event.Error, className + methodName + ": HTTP status code: " + httpWebResponse.StatusCode.ToString());
                                break;
                        }
                    }
                }

                // The state is looked up again because the failure may have happened before the
                // local copy in the try block existed.
                if (asyncResult == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, Event.Error, className + methodName + "asyncResult == null");
                    return;
                }

                var state = asyncResult.AsyncState as HttpListenerState;
                if (state == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, Event.Error, className + methodName + ": requestState == null");
                    return;
                }

                // The error goes in RunWorkerCompleted's Error argument so the completion handler
                // takes its error branch. If state cannot be found, nothing is forwarded and the
                // listener is not re-armed here.
                if (state.RunWorkerCompleted != null)
                {
                    state.RunWorkerCompleted(state, new RunWorkerCompletedEventArgs(null, ex, false));
                }
            }
        }

        /// <summary>
        /// Handles each completed receive. Failures go to OnClientRequestError. Successful requests
        /// are traced, given a per-method request string, passed to OnClientRequestReceived, and
        /// then written to the log by logDebugInfo.
        /// </summary>
        void webListenerState_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            const string methodName = "::webListenerState_RunWorkerCompleted";

            Debugging.TRACE_EVENT(TraceEventType.Stop, Event.HttpListenerResponse, className + methodName + ": " + DateTime.Now.ToLongTimeString());

            HttpListenerState state = sender as HttpListenerState;
            // A null state or a cancelled completion is treated as an error too. In that case
            // e.Error may be null, and that null is passed on inside the ErrorEventArgs.
            if ((state == null) || (e.Cancelled) || (e.Error != null))
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Event.Information, className + methodName + ": requestState == null || e.Cancelled == true || e.Error != null");
                OnClientRequestError(new ErrorEventArgs(e.Error));

                // The HttpListenerResponse object will be disposed.
                // Calling the Close(Boolean) method on HttpListenerResponse can cause
                // errors while processing subsequent requests. For example if you respond
                // to a request with a ProtocolViolationException exception,
                // a subsequent call to the GetContext method might return null. Developers should call
                // AddHeader
                // Rather than close the HttpListenerResponse object, applications should specify
                // that the connection is not persistent by setting the KeepAlive property to false. This will not close
                // any underlying transport stream, it will leave it in a valid state for the next public response.
                // The only time the HttpListener object should be shut down is during application shutdown.
            }
            else
            {
                // Log HTTP headers.
                string headers = string.Empty;
                // Connection details summarised on one trace line. logDebugInfo builds the same
                // summary again for the file.
                headers = string.Format("KeepAlive: {0}", state.HttpListenerContext.Request.KeepAlive);
                headers += string.Format(", Local end point: {0}", state.HttpListenerContext.Request.LocalEndPoint.ToString());
                headers += string.Format(", Remote end point: {0}", state.HttpListenerContext.Request.RemoteEndPoint.ToString());
                headers += string.Format(", Is local? {0}", state.HttpListenerContext.Request.IsLocal);
                headers += string.Format(", HTTP method: {0}", state.HttpListenerContext.Request.HttpMethod);
                headers += string.Format(", Protocol version: {0}", state.HttpListenerContext.Request.ProtocolVersion);
                headers += string.Format(", Is authenticated: {0}", state.HttpListenerContext.Request.IsAuthenticated);
                headers += string.Format(", Is secure: {0}", state.HttpListenerContext.Request.IsSecureConnection);
                Debugging.TRACE_EVENT(TraceEventType.Critical, Event.Information, className + methodName + ": " + headers);

                // An empty body is only traced. Processing continues, and GET requests ignore the
                // body anyway.
                if (string.IsNullOrEmpty(state.RequestString))
                {
                    Debugging.TRACE_EVENT(TraceEventType.Information, Event.Information, className + methodName + ": requestState.RequestString == null");
                }

                // Log client request.
                string clientRequest = string.Empty;
                // Builds the trace text as URL plus comma plus body, with the body cut to 512
                // characters. A 700-character body gives the first 512 followed by " (plus 188
                // more bytes)"; the count is in string characters. When the body is empty the
                // trailing comma is removed.
                if (state.HttpListenerContext != null && state.HttpListenerContext.Request != null && !string.IsNullOrEmpty(state.HttpListenerContext.Request.RawUrl))
                {
                    clientRequest = state.HttpListenerContext.Request.Url.ToString() + ",";
                }
                if (state.RequestString.Length > 512)
                {
                    clientRequest += state.RequestString.Substring(0, 512) + " (plus " + (state.RequestString.Length - 512).ToString() + " more bytes)";
                }
                else
                {
                    clientRequest += state.RequestString;
                }
                if (!string.IsNullOrEmpty(clientRequest) && clientRequest.EndsWith(","))
                {
                    clientRequest = clientRequest.Substring(0, clientRequest.LastIndexOf(","));
                }

                // The method names are compared exactly, so only these upper-case names reach a
                // subscriber.
                string httpMethod = state.HttpListenerContext.Request.HttpMethod;
                switch (httpMethod)
                {
                    case "POST":
                        Debugging.TRACE_EVENT(TraceEventType.Critical, Event.Information, className + methodName + ":POST: " + clientRequest);
                        OnClientRequestReceived(state.HttpListenerContext.Request, state.RequestString);
                        break;
                    case "GET":
                        // For a server, Uri.PathAndQuery
                        string clientRequestGet = string.Empty;
                        if (state.HttpListenerContext != null && state.HttpListenerContext.Request != null && !string.IsNullOrEmpty(state.HttpListenerContext.Request.RawUrl))
                        {
                            clientRequestGet = state.HttpListenerContext.Request.Url.ToString() + ",";
                        }
                        for (int i = 0; i < state.HttpListenerContext.Request.QueryString.Count; i++)
                        {
                            clientRequestGet += state.HttpListenerContext.Request.QueryString.GetKey(i) + "=" + state.HttpListenerContext.Request.QueryString[i] + "&";
                        }
                        // Removes the last character, which is the separator added after the final
                        // pair.
                        if (clientRequestGet.Contains('&'))
                        {
                            clientRequestGet = clientRequestGet.Substring(0, clientRequestGet.Length - 1);
                        }
                        if (!string.IsNullOrEmpty(clientRequestGet) && clientRequestGet.EndsWith(","))
                        {
                            clientRequestGet = clientRequestGet.Substring(0, clientRequestGet.LastIndexOf(","));
                        }
                        Debugging.TRACE_EVENT(TraceEventType.Critical, Event.Information, className + methodName + ":GET: " + clientRequestGet);
                        OnClientRequestReceived(state.HttpListenerContext.Request, clientRequestGet);
                        break;
                    case "DELETE":
                        Debugging.TRACE_EVENT(TraceEventType.Critical, Event.Information, className + methodName + ":DELETE: " + clientRequest);
                        OnClientRequestReceived(state.HttpListenerContext.Request, state.RequestString);
                        break;
                    case "PUT":
                        Debugging.TRACE_EVENT(TraceEventType.Critical, Event.Information, className + methodName + ":PUT: " + clientRequest);
                        OnClientRequestReceived(state.HttpListenerContext.Request, state.RequestString);
                        break;
                    case "HEAD":
                        Debugging.TRACE_EVENT(TraceEventType.Critical, Event.Information, className + methodName + ":HEAD: " + clientRequest);
                        OnClientRequestReceived(state.HttpListenerContext.Request, state.RequestString);
                        break;
                    case "PATCH":
                        Debugging.TRACE_EVENT(TraceEventType.Critical, Event.Information, className + methodName + ":PATCH: " + clientRequest);
                        OnClientRequestReceived(state.HttpListenerContext.Request, state.RequestString);
                        break;
                    case "OPTIONS":
                        Debugging.TRACE_EVENT(TraceEventType.Critical, Event.Information, className + methodName + ":OPTIONS: " + clientRequest);
                        OnClientRequestReceived(state.HttpListenerContext.Request, state.RequestString);
                        break;
                    // Any other method gets an immediate 405 and no event. PostResponse then
                    // re-arms or stops the listener according to AutoReset.
                    default:
                        Debugging.TRACE_EVENT(TraceEventType.Warning, Event.Warning, className + methodName + ": HttpMethod not supported: " + state.HttpListenerContext.Request.HttpMethod);
                        PostResponse(405, "Method Not Allowed", new byte[0]);
                        break;
                }

                // Runs after the handler returns, whether or not the handler has posted its
                // response yet.
                logDebugInfo(state);
            }
        }

        /// <summary>
        /// Reads the whole body in the request's encoding and URL-decodes it, so "a%20b+c" becomes
        /// "a b c". Throws ArgumentNullException for a null request.
        /// </summary>
        private string getRequestString(HttpListenerRequest request)
        {
            const string methodName = "::getRequestString";

            Debugging.TRACE_EVENT(TraceEventType.Stop, Event.HttpListenerResponse, className + methodName + ": " + DateTime.Now.ToLongTimeString());

            if (request == null)
            {
                throw new ArgumentNullException("Null HTTP listener request");
            }

            using (var inputStream = new StreamReader(request.InputStream, request.ContentEncoding))
            {
                var requestString = inputStream.ReadToEnd();
                return HttpUtility.UrlDecode(requestString);
            }
        }
        /// <summary>
        /// When the request-log setting is on, writes the header summary and the body to a file
        /// named by the current time, inside a daily folder under the log root. It also schedules
        /// the one-shot cleanup. Every failure is traced and swallowed, so logging cannot break
        /// request handling.
        /// </summary>
        private void logDebugInfo(HttpListenerState requestState)
        {
            const string methodName = "::logDebugInfo";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Event.Method, className + methodName);

            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();

            try
            {
                if (!DataManager.Instance.SettingLogWebListenerRequests)
                {
                    return;
                }

                string defaultDocumentsDirectory = DataManager.Instance.SettingDefaultDocumentDirectory;
                // An empty setting falls back to the literal drive prefix. Otherwise a backslash
                // is added if missing, then the fixed subfolder from the check below unless the
                // path already contains it. For example, D:\Docs becomes
                // D:\Docs\<subfolder>\HttpListener.
                if (string.IsNullOrEmpty(defaultDocumentsDirectory))
                {
                    defaultDocumentsDirectory = "C:";
                }
                else
                {
                    if (defaultDocumentsDirectory[defaultDocumentsDirectory.Length - 1] != '\\')
                    {
                        defaultDocumentsDirectory += "\\";
                    }
                    if (!defaultDocumentsDirectory.Contains("telvotec"))
                    {
                        defaultDocumentsDirectory += "telvotec\\";
                    }
                }
                defaultDocumentsDirectory += "HttpListener";
                // root stays empty until the first request is logged. The timer is only created
                // further down, so cleanup never runs before root is set.
                root = defaultDocumentsDirectory;

                // One subfolder per day, named yyyyMMdd. reduceDirectorySize later deletes the
                // oldest of these folders.
                defaultDocumentsDirectory = defaultDocumentsDirectory + "\\" + DateTime.Now.ToString("yyyyMMdd");

                // Log the directory.
                if (!Directory.Exists(defaultDocumentsDirectory))
                {
                    Directory.CreateDirectory(defaultDocumentsDirectory);
                }
                // The folder is traced once per instance, not once per day, because the flag is
                // never set again.
                if (logDebugDirectory)
                {
                    logDebugDirectory = false;
                    Debugging.TRACE_EVENT(TraceEventType.Critical, Event.Information, className + methodName + ": " + defaultDocumentsDirectory);
                }

                // Log HTTP headers.
                string headers = string.Empty;
                headers = string.Format("KeepAlive: {0}", requestState.HttpListenerContext.Request.KeepAlive);
                headers += string.Format(", Local end point: {0}", requestState.HttpListenerContext.Request.LocalEndPoint.ToString());
                headers += string.Format(", Remote end point: {0}", requestState.HttpListenerContext.Request.RemoteEndPoint.ToString());
                headers += string.Format(", Is local? {0}", requestState.HttpListenerContext.Request.IsLocal);
                headers += string.Format(", HTTP method: {0}", requestState.HttpListenerContext.Request.HttpMethod);
                headers += string.Format(", Protocol version: {0}", requestState.HttpListenerContext.Request.ProtocolVersion);
                headers += string.Format(", Is authenticated: {0}", requestState.HttpListenerContext.Request.IsAuthenticated);
                headers += string.Format(", Is secure: {0}", requestState.HttpListenerContext.Request.IsSecureConnection);
                // One file per second, named HHmmss.txt. Requests in the same second append to the
                // same file, and the header summary and body are written one after the other.
                string filename = defaultDocumentsDirectory + "\\" + DateTime.Now.ToString("HHmmss") + ".txt";
                if (!File.Exists(filename))
                {
                    File.WriteAllText(filename, headers);
                }
                else
                {
                    File.AppendAllText(filename, headers);
                }
                File.AppendAllText(filename, requestState.RequestString);

                // Scheduled only when no cleanup is pending. The cleanup runs 60000 ms (60 s)
                // after the first request logged since the last cleanup, so it runs at most once
                // per minute.
                if (timer == null)
                {
                    timer = new System.Timers.Timer(60000);
                    timer.AutoReset = false;
                    timer.Elapsed += timer_Elapsed;
                    timer.Start();
                }
            }
            catch (Exception ex)
            {
                // Any failure to write the log file is traced here and not rethrown.
                Debugging.TRACE_EVENT(TraceEventType.Error, Event.Error, "Failed to save CAP input to file: " + ex.Message);
            }
            finally
            {
                // Runs even when logging is switched off, so every request traces how long this
                // took.
                stopwatch.Stop();
                Debugging.TRACE_EVENT(TraceEventType.Critical, Event.Information, className + methodName + ": ElapsedMilliseconds: " + stopwatch.ElapsedMilliseconds.ToString());
            }
        }
        /// <summary>
        /// Runs once on a thread-pool thread. It disposes and clears the timer so the next logged
        /// request schedules a new cleanup, then zips every .txt file under root and prunes old
        /// folders. The current second's file is zipped as well; later requests write new .txt
        /// files for the next pass.
        /// </summary>
        void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            const string methodName = "::timer_Elapsed";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Event.Method, className + methodName);

            if (timer != null)
            {
                timer.Stop();
                timer.Dispose();
                timer = null;
            }

            recursivelyCompressAndDelete(root);

            reduceDirectorySize(root, DataManager.Instance.SettingWebListenerRequestFolderSizeLimit);
        }
        /// <summary>
        /// Walks all folders under root and passes each file whose extension is exactly ".txt" to
        /// compressAndDelete. Existing .zip files are skipped. A missing root does nothing, and any
        /// error ends the walk after a trace.
        /// </summary>
        private void recursivelyCompressAndDelete(string path)
        {
            const string methodName = "::recursivelyCompressAndDelete";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Event.Method, className + methodName);

            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();

            try
            {
                if (!Directory.Exists(path))
                {
                    return;
                }

                DirectoryInfo d = new DirectoryInfo(path);
                if (d == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Event.Warning, className + methodName + ": DirectoryInfo == null: " + path);
                    return;
                }

                var files = d.EnumerateFiles("*", SearchOption.AllDirectories);
                foreach (var file in files)
                {
                    if (file.Extension != ".txt")
                    {
                        continue;
                    }

                    compressAndDelete(file.FullName);
                }
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, Event.Error, className + methodName + ": " + ex.Message);
            }
            finally
            {
                stopwatch.Stop();
                Debugging.TRACE_EVENT(TraceEventType.Critical, Event.Information, className + methodName + ": ElapsedMilliseconds: " + stopwatch.ElapsedMilliseconds.ToString());
            }
        }
        /// <summary>
        /// Zips one file next to itself, then deletes the original. HHmmss.txt becomes HHmmss.zip,
        /// or HHmmss-&lt;ticks&gt;.zip if that name already exists. If the zip cannot be saved, the
        /// exception skips the delete and the .txt is tried again on the next pass.
        /// </summary>
        private void compressAndDelete(string file)
        {
            const string methodName = "::compressAndDelete";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Event.Method, className + methodName);

            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();

            try
            {
                if (!File.Exists(file))
                {
                    return;
                }

                var path = Path.GetDirectoryName(file);
                string zippedFile = path + "\\" + Path.GetFileNameWithoutExtension(file);
                if (File.Exists(zippedFile + ".zip"))
                {
                    zippedFile = zippedFile + "-" + DateTime.Now.Ticks;
                }

                using (Ionic.Zip.ZipFile dotNetZip = new Ionic.Zip.ZipFile())
                {
                    dotNetZip.AddFile(file);
                    dotNetZip.Save(zippedFile + ".zip");
                }
                Debugging.TRACE_EVENT(TraceEventType.Stop, Event.HttpListenerResponse, className + methodName + ": DotNetZip compressed file: " + zippedFile + ".zip");

                // Checked again because another thread may have removed the file while the zip was
                // being written.
                if (!File.Exists(file))
                {
                    return;
                }

                File.Delete(file);
                Debugging.TRACE_EVENT(TraceEventType.Stop, Event.HttpListenerResponse, className + methodName + ": Deleted file: " + file);
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, Event.Error, className + methodName + ": " + ex.Message);
            }
            finally
            {
                stopwatch.Stop();
                Debugging.TRACE_EVENT(TraceEventType.Critical, Event.Information, className + methodName + ": ElapsedMilliseconds: " + stopwatch.ElapsedMilliseconds.ToString());
            }
        }

        /// <summary>
        /// size is in the megabytes that getDirectorySize returns, and a value of zero or less
        /// turns pruning off. Each call deletes at most one top-level folder, the one with the
        /// oldest last-write time. For example, with a limit of 100 and 250 MB on disk, one day is
        /// removed now and the next cleanup checks again.
        /// </summary>
        private void reduceDirectorySize(string path, long size)
        {
            const string methodName = "::reduceDirectorySize";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Event.Method, className + methodName);

            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();

            try
            {
                if (size <= 0)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Event.Warning, className + methodName + ": size <= 0");
                    return;
                }

                if (string.IsNullOrEmpty(path))
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Event.Warning, className + methodName + ": path == null");
                    return;
                }
                if (!Directory.Exists(path))
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Event.Warning, className + methodName + ": path does not exist: " + path);
                    return;
                }

                int directorySize = getDirectorySize(path);
                // Equal to the limit counts as within it.
                if (directorySize <= size)
                {
                    return;
                }

                Debugging.TRACE_EVENT(TraceEventType.Critical, Event.Information, "Directory size exceeded (MB): " + directorySize.ToString() + " > " + size.ToString() + "," + path);

                // Find oldest directory.
                DirectoryInfo oldestDirectory = null;
                DateTime oldestTime = DateTime.MaxValue;
                DirectoryInfo d = new DirectoryInfo(path);
                if (d == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Event.Warning, className + methodName + ": DirectoryInfo == null: " + path);
                    return;
                }

                var directories = d.EnumerateDirectories();
                foreach (var directory in directories)
                {
                    // The comparison is strict, so when several folders have the same time the
                    // first one enumerated is chosen. Files lying directly in root are never
                    // deleted here.
                    if (oldestTime > directory.LastWriteTime)
                    {
                        oldestTime = directory.LastWriteTime;
                        oldestDirectory = directory;
                    }
                }

                // Delete oldest directory.
                if (oldestDirectory == null)
                {
                    return;
                }
                Debugging.TRACE_EVENT(TraceEventType.Critical, Event.Information, "Deleting directory: " + oldestDirectory.FullName);
                // Deletes the folder with all its contents. The size is then measured again only
                // to trace the result.
                Directory.Delete(oldestDirectory.FullName, true);

                directorySize = getDirectorySize(path);
                Debugging.TRACE_EVENT(TraceEventType.Critical, Event.Information, "New directory size (MB): " + directorySize.ToString() + "," + path);
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, Event.Error, className + methodName + ": " + ex.Message);
            }
            finally
            {
                stopwatch.Stop();
                Debugging.TRACE_EVENT(TraceEventType.Critical, Event.Information, className + methodName + ": ElapsedMilliseconds: " + stopwatch.ElapsedMilliseconds.ToString());
            }
        }
        /// <summary>
        /// Adds up root's own files and every file in every subfolder at any depth, then divides by
        /// 1,000,000 with truncation, so 1,999,999 bytes counts as 1.
        /// </summary>
        private int getDirectorySize(string path)
        {
            const string methodName = "::getDirectorySize";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Event.Method, className + methodName);

            DirectoryInfo d = new DirectoryInfo(path);
            if (d == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Event.Warning, className + methodName + ": DirectoryInfo == null: " + path);
                return 0;
            }
            var files = d.EnumerateFiles("*", SearchOption.TopDirectoryOnly);
            var size = files.Sum(fi => fi.Length);
            var subDirectories = d.EnumerateDirectories();
            foreach (var subDirectory in subDirectories)
            {
                files = subDirectory.EnumerateFiles("*", SearchOption.AllDirectories);
                size += files.Sum(fi => fi.Length);
            }
            return (int)(size / 1000000);
        }
         #endregion
    }
}
