/*
 * Sends HTTP POST and GET requests and FTP downloads through WebRequest, either synchronously (a
 * POST whose reply comes back as a string) or asynchronously with progress and completion reported
 * through ProgressChanged and RunWorkerCompleted. createWebRequest builds one request and a
 * matching WebRequestState, which carries everything the static callbacks need; the asynchronous
 * chain runs onRequest for a POST body, then onResponse, then onRead repeatedly until a read
 * returns no bytes. The state's delegates lead back to this instance, whose completion handler
 * turns the received buffer into a string and then closes the client. Only one transfer can be
 * held at a time: starting another throws until Close or Dispose has cleared the previous request
 * and state.
 */
using System;


using System.ComponentModel;

using System.Diagnostics;

using System.IO;

using System.Net;

using System.Text;


namespace CommonLibrary.Servers
{
  [System.Runtime.InteropServices.ComVisible(false)] 
  public class WebRequestClient : IDisposable
  {
    #region Public Events

    public event ProgressChangedEventHandler ProgressChanged;

    public event RunWorkerCompletedEventHandler RunWorkerCompleted;

    #endregion Public Events


    #region Constructors

    public WebRequestClient()
    { 
      string methodName = "::WebRequestClient";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 
        Debugging.TRACE_EVENT_CONSTRUCTOR, className + methodName);

      webRequest = null;
      webRequestState = null;
      outputFilePath = string.Empty;

      // Both forwarding delegates are built once here and attached to each new state in
      // createWebRequest, so every transfer reports through the same two methods of this instance.
      progressChangedEventHandler = 
        new ProgressChangedEventHandler(webRequestState_ProgressChanged);

      runWorkerCompletedEventHandler = 
        new RunWorkerCompletedEventHandler(webRequestState_RunWorkerCompleted);       

      // ASCII is used both to encode posted text and, in the asynchronous path, to decode the
      // reply, unless the caller changes it.
      Encoding = System.Text.Encoding.ASCII;
      Username = string.Empty;
      Password = string.Empty;

      Uri = null;
    }

    #endregion Constructors


    #region Public Methods

    public void Close()
    {
      string methodName = "::Close";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 
        Debugging.TRACE_EVENT_DESTRUCTOR, className + methodName);

      Dispose();
    }


    /// <summary>
    /// Releases the current transfer: it aborts the request, closes and drops the output and
    /// response streams, closes the response and disposes the state. Clearing webRequest and
    /// webRequestState is what lets createWebRequest accept the next transfer, and calling this
    /// while an asynchronous transfer runs aborts its request.
    /// </summary>
    public void Dispose()
    {
      string methodName = "::Dispose";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 
        Debugging.TRACE_EVENT_DESTRUCTOR, className + methodName);

      if(webRequest != null)
      { webRequest.Abort();
        webRequest = null;
      }

      if(webRequestState != null)
      {
        if(webRequestState.OutputStream != null)
        { 
          webRequestState.OutputStream.Close();
          webRequestState.OutputStream.Dispose();
          webRequestState.OutputStream = null;
        }

        if(webRequestState.ResponseStream != null)
        { 
          webRequestState.ResponseStream.Close();
          webRequestState.ResponseStream.Dispose();
          webRequestState.ResponseStream = null;
        }

        if(webRequestState.Response != null)
          webRequestState.Response.Close();

        webRequestState.Dispose();
        webRequestState = null;
      }
    }


    /// <summary>
    /// Posts without credentials and returns the reply text.
    /// </summary>
    public string PostDataSynchronously(string postData)
    {
      string methodName = "::PostDataSynchronously()";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
          Debugging.TRACE_EVENT_METHOD, className + methodName);

      return PostDataSynchronously(postData, false, true);
    }

    
    /// <summary>
    /// Writes the encoded body to the request stream and, when getResponse is true, blocks until
    /// the reply arrives and returns it whole. With getResponse false, or with a null response, the
    /// result is an empty string. The finally block closes the client on every path, including the
    /// early returns and exceptions, so the next call starts with no request or state held.
    /// </summary>
    public string PostDataSynchronously(string postData, 
      bool useCredentials, bool getResponse)
    {
      string methodName = "::PostDataSynchronously(String, Boolean, Boolean)";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
          Debugging.TRACE_EVENT_METHOD, className + methodName);            

      // Send the POST fields directly to the Web Server.
      string results = string.Empty;

      try
      {
        createWebRequest("POST");

        if(useCredentials)
          webRequestState.Request.Credentials =
            new NetworkCredential(Username, Password);

        // The body is encoded with the Encoding property, while the reply below is read by a
        // StreamReader built without it, so it uses the reader's own default decoding.
        webRequestState.Buffer = Encoding.GetBytes(postData);          
        webRequestState.TransferStart = DateTime.Now;
        webRequestState.GetResponse = getResponse;

        Debugging.TRACE_EVENT(
          System.Diagnostics.TraceEventType.Start, 
          Debugging.TRACE_EVENT_TIMEDIFF,
          className + methodName + ": " + DateTime.Now.ToLongTimeString());

        // The using block closes the request stream before the reply is requested.
        using(Stream requestStream = webRequestState.Request.GetRequestStream())
        { requestStream.Write(webRequestState.Buffer, 0, webRequestState.Buffer.Length);
        }

        if(!webRequestState.GetResponse)
          return(results);

        HttpWebResponse response =
          (HttpWebResponse)webRequestState.Request.GetResponse();

        if(response == null)
        {          
          Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TRACE_EVENT_ERROR, 
            className + methodName + ":  response == null");
            
          return(results);
        }

        Debugging.TRACE_EVENT(
          TraceEventType.Information, 
          Debugging.TRACE_EVENT_STATUS, 
          className + methodName + ": " + response.StatusDescription);

        using(Stream responseStream = response.GetResponseStream())
          using(StreamReader streamReader = new StreamReader(responseStream))
          results = streamReader.ReadToEnd();
      }
      catch(System.Exception ex)
      { throw(ex);
      }
      finally
      { Close();
      }

      return(results);
    }


    /// <summary>
    /// Starts an asynchronous POST. The encoded body waits in the state's Buffer until onRequest
    /// gets the request stream and writes it. This method returns at once, the outcome arrives only
    /// through the events, and a failure while building the request is thrown here instead.
    /// </summary>
    public void StartAsynchronousDataPost(string postData, bool useCredentials)
    {
      string methodName = "::StartAsynchronousDataPost";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 
        Debugging.TRACE_EVENT_CONSTRUCTOR, className + methodName);

      createWebRequest("POST");

      if(useCredentials)
        webRequestState.Request.Credentials =
          new NetworkCredential(Username, Password);

      webRequestState.Buffer = Encoding.GetBytes(postData);
      webRequestState.TransferStart = DateTime.Now;

      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Start, 
        Debugging.TRACE_EVENT_TIMEDIFF,
        Uri?.ToString() + " WebRequestClient" + methodName + ": " + 
        DateTime.Now.ToLongTimeString());
      
      IAsyncResult result =
        webRequestState.Request.BeginGetRequestStream(onRequest, webRequestState);
    }
    

    /// <summary>
    /// Starts an asynchronous GET directly with BeginGetResponse, since there is no body. For an
    /// http Uri the state has no Buffer yet, so onResponse sizes one from the reply's length.
    /// </summary>
    public void StartAsynchronousDataGet(bool useCredentials)
    {
      string methodName = "::StartAsynchronousDataPost";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 
        Debugging.TRACE_EVENT_CONSTRUCTOR, className + methodName);

      createWebRequest("GET");

      if(useCredentials)
        webRequestState.Request.Credentials =
          new NetworkCredential(Username, Password);

      webRequestState.TransferStart = DateTime.Now;

      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Start, 
        Debugging.TRACE_EVENT_TIMEDIFF,
        Uri?.ToString() + " WebRequestClient" + methodName + ": " + 
        DateTime.Now.ToLongTimeString());
      
      IAsyncResult result = 
        webRequestState.Request.BeginGetResponse(onResponse, webRequestState);
    }


    /// <summary>
    /// Starts an FTP download in two steps: the SIZE request made here obtains the file length, and
    /// onResponse then issues a RETR request that fetches the data. Credentials are always set, and
    /// they are empty unless Username and Password were assigned.
    /// </summary>
    public void StartAsynchronousDownloadRequest()
    {
      string methodName = "::StartAsynchronousRequest";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 
        Debugging.TRACE_EVENT_CONSTRUCTOR, className + methodName);

      createWebRequest("SIZE");

      webRequest.Credentials = new NetworkCredential(Username, Password);
      webRequestState.TransferStart = DateTime.Now;

      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Start, 
        Debugging.TRACE_EVENT_TIMEDIFF,
        Uri?.ToString() + " WebRequestClient" + methodName + ": " + 
        DateTime.Now.ToLongTimeString());

      IAsyncResult result =
                webRequest.BeginGetResponse(onResponse, webRequestState);
    }

    #endregion Public Methods


    #region Public Properties
    public Uri Uri { get; set; }


    /// <summary>
    /// Changing the path deletes any existing file there at once. Assigning the same path again
    /// does nothing, and the file itself is created only when the next transfer is built.
    /// </summary>
    public string OutputFilePath
    {
      get
      { return outputFilePath; }

      set
      { 
        if(outputFilePath != value)
          setOutputFilePath(value);
      }
    }

    /// <summary>
    /// The username to use during the file download.
    /// Default to String.Empty
    /// </summary>
    public string Username { get; set; }


    /// <summary>
    /// The password to use during the file download.
    /// Default to String.Empty
    /// </summary>
    public string Password { get; set; }

    /// <summary>
    /// The encoding to word with strings
    /// Default to Encoding.ASCII
    /// </summary>
    public Encoding Encoding { get; set; }

    #endregion Public Properties

              
    #region Private Methods

    /// <summary>
    /// Validates and builds one transfer. The Uri must be set and use the http or ftp scheme (https
    /// does not match and is rejected), and no earlier request or state may still be held. The
    /// request is paired with HttpWebRequestState or FtpWebRequestState so the typed Request and
    /// Response properties accept it; the output file is created or truncated when a path is set,
    /// and this instance's forwarding delegates are attached.
    /// </summary>
    private void createWebRequest(string webRequestMethod)
    {
      string methodName = "::createWebRequest";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 
        Debugging.TRACE_EVENT_CONSTRUCTOR, className + methodName);

      if((Uri == null) || (string.IsNullOrEmpty(Uri.ToString())))
        throw(new UriFormatException(className + methodName + 
          ": Null or empty ServerUri"));

      if(webRequest != null)
        throw(new Exception(className + methodName + ": webRequest != null"));

      if(webRequestState != null)
        throw(new Exception(className + methodName + ": webRequestState != null"));

      if(Uri.Scheme == System.Uri.UriSchemeHttp)
      {
        webRequest = WebRequest.Create(Uri) as HttpWebRequest;
        webRequest.Method = webRequestMethod;
        // Every HTTP request built here, GET included, is sent with a text/html content type.
        webRequest.ContentType = "text/html";
        
        webRequestState = new HttpWebRequestState();
        webRequestState.Request = webRequest;
      }
      else
      if(Uri.Scheme == System.Uri.UriSchemeFtp)
      {
        webRequest = WebRequest.Create(Uri) as FtpWebRequest;
        webRequest.Method = webRequestMethod;

        webRequestState = new FtpWebRequestState();
        // Only FTP transfers start with a preallocated buffer of DEFAULT_BUFFER_SIZE bytes; onRead
        // grows it as the download fills it.
        webRequestState.Buffer = new byte[WebRequestState.DEFAULT_BUFFER_SIZE];
        (webRequest as FtpWebRequest).KeepAlive = false;
        webRequestState.Request = webRequest;        
      }
      else
        throw(new FormatException(className + methodName + 
          ": URL must be either http://xxx or ftp://xxxx"));

      webRequestState.Uri = Uri;

      // File.Create makes the file or empties an existing one. The stream stays open in the state
      // until the state or the client is disposed.
      if(!string.IsNullOrEmpty(outputFilePath))
        webRequestState.OutputStream = File.Create(outputFilePath);

      webRequestState.ProgressChanged += progressChangedEventHandler;
      webRequestState.RunWorkerCompleted += runWorkerCompletedEventHandler;
    }


    private void setOutputFilePath(string value)
    { 
      string methodName = "::setOutputFilePath";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 
        Debugging.TRACE_EVENT_SETACCESSOR, className + methodName);
        
      outputFilePath = value;

      if(File.Exists(outputFilePath))
        File.Delete(outputFilePath);
    }


    /// <summary>
    /// Second step of an asynchronous POST, run when the request stream is ready: it writes the
    /// whole body in one call and then asks for the reply with onResponse as the callback. For a
    /// WebException the inner exception's message is added to the trace. Either kind of failure
    /// ends the transfer through RunWorkerCompleted, with the exception as its Error.
    /// </summary>
    private static void onRequest(IAsyncResult asyncResult)
    {
      string methodName = "::onRequest";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 
        Debugging.TRACE_EVENT_METHOD, className + methodName);

      WebRequestState state = asyncResult.AsyncState as WebRequestState;
      HttpWebRequest request = state.Request as HttpWebRequest;

      try
      {
        using(Stream requestStream = request.EndGetRequestStream(asyncResult))
        { 
          requestStream.Write(state.Buffer, 0, state.Buffer.Length);
          requestStream.Close();
          // The body is sent; onResponse sizes a fresh buffer for the reply.
          state.Buffer = null;

          IAsyncResult result =
            request.BeginGetResponse(onResponse, state);
        }
      }
      catch(WebException ex)
      { 
        string message = ex.Message;

        if(ex.InnerException != null)
          message += " " + ex.InnerException.Message;

        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 
          Debugging.TRACE_EVENT_ERROR, className + methodName + ": " + message);

        if(state.RunWorkerCompleted != null)
          state.RunWorkerCompleted(state, 
            new RunWorkerCompletedEventArgs(null, ex, false));
      }
      catch(System.Exception ex)
      { 
        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 
          Debugging.TRACE_EVENT_ERROR, className + methodName + ": " + 
          ex.Message);

        if(state.RunWorkerCompleted != null)
          state.RunWorkerCompleted(state, 
            new RunWorkerCompletedEventArgs(null, ex, false));
      }
    }


    /// <summary>
    /// Handles the reply for every kind of transfer. An http reply records its length, using
    /// UNKNOWN_RESPONSE_LENGTH when the server sends none; an FTP SIZE reply records the file
    /// length; an FTP RETR reply only stores the response; anything else closes what is open and
    /// throws. Progress is then reported, after which an FTP SIZE reply chains a RETR request back
    /// to this method and every other reply starts reading its body with onRead.
    /// </summary>
    private static void onResponse(IAsyncResult asyncResult)
    {
      string methodName = "::onResponse";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 
        Debugging.TRACE_EVENT_METHOD, className + methodName);
      string uri = "unknown uri";

      try
      {
        WebRequestState requestState = asyncResult.AsyncState as WebRequestState;

        if(requestState == null)
        { 
          Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 
            Debugging.TRACE_EVENT_ERROR, uri + " WebRequestClient" + methodName + 
            ": requestState == null");

          return;
        }

        WebRequest request = requestState.Request;

        if(request == null)
        { 
          Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 
            Debugging.TRACE_EVENT_ERROR, uri + " WebRequestClient" + methodName + 
            ": request == null");

          return;
        }

        uri = requestState.Uri.AbsoluteUri;
        string statusDescription = "";
        string contentLength = "";

        if(requestState.Uri.Scheme == Uri.UriSchemeHttp)
        {
          var response = request.EndGetResponse(asyncResult) as HttpWebResponse;
          requestState.Response = response;

          if(request != null)
            statusDescription = response.StatusDescription;

          requestState.TotalBytes = requestState.Response.ContentLength;

          // For a reply with Content-Length -1, TotalBytes becomes 6000, so onRead's percentage
          // passes 100 once more arrives: 9000 bytes read gives 150.
          if(requestState.TotalBytes == -1)   // variable length content
            requestState.TotalBytes = UNKNOWN_RESPONSE_LENGTH;

          contentLength = requestState.TotalBytes.ToString();
        }
        else
        if((requestState.Uri.Scheme == Uri.UriSchemeFtp) && 
          (request.Method == "SIZE"))
        {
          FtpWebResponse response =
            (FtpWebResponse)request.EndGetResponse(asyncResult);

          statusDescription = response.StatusDescription;
          // The SIZE reply is not read further. Its ContentLength becomes TotalBytes for the RETR
          // transfer that follows, because the same state is reused.
          requestState.TotalBytes = response.ContentLength;
          contentLength = response.ContentLength.ToString();
        }
        else
        if((requestState.Uri.Scheme == Uri.UriSchemeFtp) && 
          (request.Method == "RETR"))
        {
          FtpWebResponse response =
            request.EndGetResponse(asyncResult) as FtpWebResponse;

          requestState.Response = response;
        }
        else
        {
          if(requestState.OutputStream != null)
            requestState.OutputStream.Close();

          if(requestState.Response != null)
            requestState.Response.Close();

          // Any other scheme or FTP method ends here, and the catch below reports the exception
          // through RunWorkerCompleted.
          throw(new ApplicationException("Unexpected URI"));
        }

        if(requestState.ProgressChanged != null)
        { object[] userState = { statusDescription, contentLength };
          ProgressChangedEventArgs args =
            new ProgressChangedEventArgs(-1, userState);

          requestState.ProgressChanged(requestState, args);
        }

        if((requestState.Uri.Scheme == Uri.UriSchemeFtp) && 
          (request.Method == "SIZE"))
        {
          // The RETR request reuses the SIZE request's credentials and replaces it in the state,
          // so later callbacks and the state's Dispose see the RETR request. The client's own
          // webRequest field still refers to the SIZE request.
          FtpWebRequest request2 = WebRequest.Create(requestState.Uri) 
            as FtpWebRequest;

          if(request2 == null)
          { 
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 
              Debugging.TRACE_EVENT_ERROR, uri + " WebRequestClient" + methodName + 
              ": req2 == null");

            return;
          }

          request2.Credentials = request.Credentials;
          request2.UseBinary = true;
          request2.KeepAlive = true;
          request2.Method = "RETR";
          requestState.Request = request2;

          IAsyncResult result =
            request2.BeginGetResponse(onResponse, requestState);
        }
        else
        {
          Stream responseStream = requestState.Response.GetResponseStream();
          requestState.ResponseStream = responseStream;

          // Only an http reply reaches here without a buffer. Its size is the reply length capped
          // at 6000: 2000 for a 2000-byte reply and 6000 for a 20000-byte one. An FTP download
          // keeps the buffer made in createWebRequest.
          if(requestState.Buffer == null)
            requestState.Buffer = new byte[Math.Min(requestState.TotalBytes, 
              (long)UNKNOWN_RESPONSE_LENGTH)];

          IAsyncResult result =
          responseStream.BeginRead(requestState.Buffer, 0, requestState.Buffer.Length, 
            onRead, requestState);
        }
      }
      catch(System.Exception ex)
      {
        // Any failure in this callback, including an HTTP error status that EndGetResponse throws
        // as a WebException, is traced with its status code when there is one. It is then passed
        // to RunWorkerCompleted as the Error.
        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 
          Debugging.TRACE_EVENT_ERROR,
          uri + " WebRequestClient" + methodName + ": " +
          ex.ToString());

        WebException webException = ex as WebException;

        if(webException != null)
        {
          var response = webException.Response as HttpWebResponse;
          if(response != null)
          {
            HttpStatusCode code = response.StatusCode;

            switch(code)
            {
              case HttpStatusCode.NotFound:
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 
                    Debugging.TRACE_EVENT_ERROR,
                  uri + " WebRequestClient" + methodName + ": HTTP status code: " + 
                  response.StatusCode.ToString());
                break;

              default:
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 
                    Debugging.TRACE_EVENT_ERROR,
                  uri + " WebRequestClient" + methodName + ": HTTP status code: " + 
                  response.StatusCode.ToString());
                break;
            }
          }
        }

        if(asyncResult == null)
        { 
          Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 
            Debugging.TRACE_EVENT_ERROR, uri + " WebRequestClient" + 
            methodName + "asyncResult == null");

          return;
        }

        WebRequestState requestState = asyncResult.AsyncState as WebRequestState;

        if(requestState == null)
        { 
          Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 
            Debugging.TRACE_EVENT_ERROR, uri + " WebRequestClient" + 
            methodName + ": requestState == null");

          return;
        }

        if(requestState.RunWorkerCompleted != null)
          requestState.RunWorkerCompleted(requestState, 
            new RunWorkerCompletedEventArgs(null, ex, false));
      }
    }


    /// <summary>
    /// Runs once per completed read and schedules the next one, so the body arrives through a chain
    /// of callbacks into one buffer that keeps every byte received. Each read with data updates
    /// BytesRead, reports progress, appends the new bytes to the output file and may grow the
    /// buffer. A read of zero bytes ends the chain with an error-free RunWorkerCompleted, and an
    /// exception ends it with that error.
    /// </summary>
    private static void onRead(IAsyncResult asyncResult)
    {
      string methodName = "::onRead";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 
        Debugging.TRACE_EVENT_METHOD, className + methodName);
      string uri = "unknown uri";

      try
      {
        WebRequestState requestState = asyncResult.AsyncState as WebRequestState;

        if(requestState == null)
        { 
          Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 
            Debugging.TRACE_EVENT_ERROR, uri + " WebRequestClient" + 
            methodName + ": requestState == null");

          return;
        }

        Stream responseStream = requestState.ResponseStream;

        if(responseStream == null)
        { 
          Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 
            Debugging.TRACE_EVENT_ERROR, uri + " WebRequestClient" +
            methodName + ": responseStream == null");

          return;
        }

        int bytesRead = responseStream.EndRead(asyncResult);

        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, 
          Debugging.TRACE_EVENT_STATUS,
          uri + " WebRequestClient" + methodName + ": bytesRead=" + 
          bytesRead.ToString());

        if(bytesRead > 0)
        {
          requestState.BytesRead += bytesRead;        
          
          Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, 
            Debugging.TRACE_EVENT_STATUS,
            uri + " WebRequestClient" + methodName + ": requestState.BytesRead=" + 
            requestState.BytesRead.ToString());

          // Percentage of TotalBytes received: 3000 of 12000 bytes gives 25.
          double progress = ((double)requestState.BytesRead / 
            (double)requestState.TotalBytes) * 100;

          TimeSpan timeDifference = DateTime.Now - requestState.TransferStart;
          // Rate in KB per second since TransferStart: 2048 bytes after 1000 ms gives
          // 2048*1000/(1000*1024) = 2.
          double transferRate = (requestState.BytesRead * 1000.0F) /
            (timeDifference.TotalMilliseconds * 1024);

          if(requestState.ProgressChanged != null)
          { object[] userState = { requestState.BytesRead, transferRate };
            ProgressChangedEventArgs args =
              new ProgressChangedEventArgs((int)progress, userState);

            requestState.ProgressChanged(requestState, args);
          }

          // The bytes just read sit at offset BytesRead - bytesRead, since each read was placed at
          // the old BytesRead. A second read of 500 bytes after 1448 writes Buffer[1448..1948).
          if(requestState.OutputStream != null)
            requestState.OutputStream.Write(requestState.Buffer, 
              requestState.BytesRead - bytesRead, bytesRead);

          // Grow the buffer for an FTP download or the reply to an HTTP GET or POST once the data
          // has filled it and more is expected. The new size is double the old one, capped at
          // TotalBytes: with a 6000-byte buffer and 20000 expected, it grows to 12000 and then to
          // 20000. An HTTP reply sent with no length may hold more than its UNKNOWN_RESPONSE_LENGTH
          // stand-in, so its buffer doubles with no cap until a read returns nothing.
          bool lengthUnknown = ((requestState.Response as HttpWebResponse) != null) &&
            (requestState.Response.ContentLength == -1);

          if((requestState.BytesRead == requestState.Buffer.Length) &&
            ((requestState.BytesRead < requestState.TotalBytes) || lengthUnknown) &&
            ((requestState.Uri.Scheme == Uri.UriSchemeFtp) ||
            ((requestState.Uri.Scheme == Uri.UriSchemeHttp) &&
            (requestState.Request != null) && 
            ((requestState.Request.Method == "GET") || (requestState.Request.Method == "POST")))))
          {
            // Array.Resize copies the bytes received so far into the larger array, so the offsets
            // used by the next read and by the file write stay valid. With FTP's starting buffer
            // and a 5000-byte file, reads that fill it take the size from 1448 to 2896 to 5000.
            byte[] buffer = requestState.Buffer;
            Array.Resize(ref buffer, lengthUnknown ? buffer.Length * 2 : 
              (int)Math.Min(requestState.TotalBytes, (long)buffer.Length * 2));
            requestState.Buffer = buffer;
          }

          // The next read goes right after the data already held and asks only for the space still
          // free. When the buffer is full and was not grown, that request is for zero bytes, and
          // the chain ends only when a read returns 0.
          IAsyncResult result = 
            responseStream.BeginRead(requestState.Buffer, 
            requestState.BytesRead, 
            requestState.Buffer.Length - requestState.BytesRead, 
            onRead, requestState);

          return;
        }
        else
        { 
          // Completion without an error; the client's handler decodes the buffer into the result
          // string.
          if(requestState.RunWorkerCompleted != null)
            requestState.RunWorkerCompleted(requestState, 
              new RunWorkerCompletedEventArgs(null, 
              null, false));
        }
      }
      catch(System.Exception ex)
      {
        // Failures while reading are traced, with the HTTP status when a WebException carries an
        // HTTP response, and then reported through RunWorkerCompleted.
        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 
          Debugging.TRACE_EVENT_ERROR,
          uri + " WebRequestClient" + methodName + ": " +
          ex.ToString());

                // handle exception extensions if HTTP request exceptions.
        WebException webException = ex as WebException;

        if(webException != null)
        {
          var response = webException.Response as HttpWebResponse;
          if(response != null)
          {
            HttpStatusCode code = response.StatusCode;

            switch(code)
            {
              case HttpStatusCode.NotFound:
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 
                    Debugging.TRACE_EVENT_ERROR,
                  uri + " WebRequestClient" + methodName + ": HTTP status code: " + 
                  response.StatusCode.ToString());
                break;

              default:
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 
                    Debugging.TRACE_EVENT_ERROR,
                  uri + " WebRequestClient" + methodName + ": HTTP status code: " + 
                  response.StatusCode.ToString());
                break;
            }
          }
        }


        if(asyncResult == null)
        { 
          Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 
            Debugging.TRACE_EVENT_ERROR, uri + " WebRequestClient" + 
            methodName + "asyncResult == null");

          return;
        }

        WebRequestState requestState = asyncResult.AsyncState as WebRequestState;

        if(requestState == null)
        { 
          Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 
            Debugging.TRACE_EVENT_ERROR, uri + " WebRequestClient" + 
            methodName + ": requestState == null");

          return;
        }

        if(requestState.RunWorkerCompleted != null)
          requestState.RunWorkerCompleted(requestState, 
            new RunWorkerCompletedEventArgs(null, ex, false));
      }
    }

    #endregion Private Methods


    #region Private Event Methods

    /// <summary>
    /// Passes progress on to this client's ProgressChanged subscribers, with the state as sender,
    /// on the thread that ran the callback.
    /// </summary>
    private void webRequestState_ProgressChanged(object sender,
        ProgressChangedEventArgs e)
    {
      string methodName = "::webRequestState_ProgressChanged";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 
        Debugging.TRACE_EVENT_METHOD, className + methodName);

      if(ProgressChanged != null)
        ProgressChanged(sender, e);
    }


    /// <summary>
    /// Final step of every asynchronous transfer. With an error, a cancellation or no buffer, the
    /// arguments are passed on unchanged. Otherwise the buffer is decoded with Encoding up to its
    /// first zero byte and raised as the Result, and Close then releases the state so the next
    /// transfer can start.
    /// </summary>
    private void webRequestState_RunWorkerCompleted(object sender,
        RunWorkerCompletedEventArgs e)
    {
      string methodName = "::webRequestState_RunWorkerCompleted";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 
        Debugging.TRACE_EVENT_METHOD, className + methodName);

      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Stop, 
        512,
        Uri?.ToString() + " WebRequestClient" + methodName + ": " + 
        DateTime.Now.ToLongTimeString());

      if(RunWorkerCompleted != null)
      { 
        if((webRequestState == null) || (webRequestState.Buffer == null) || 
          e.Cancelled || ((e.Error != null)))
          RunWorkerCompleted(sender, e);
        else
        { 
          // convert the contents of the buffer into a string.
          int count = 0;

          // count stops at the first zero byte or at the buffer length. A 12000-byte buffer
          // holding 9000 bytes followed by zeros gives 9000, and a reply containing a zero byte is
          // cut at that byte.
          while(count < webRequestState.Buffer.Length)
          { 
            if(webRequestState.Buffer[count] == 0)
              break;

            ++count;
          }

          // A buffer with no zero byte, such as one filled exactly to its length, is still decoded
          // whole after this trace.
          if(count >= webRequestState.Buffer.Length)
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, 
              Debugging.TRACE_EVENT_ERROR,
              Uri?.ToString() + " WebRequestClient" + methodName + ": count (" + 
              count.ToString() + ") >= webRequestState.Buffer.Length (" + 
              webRequestState.Buffer.Length.ToString() + ")");

          // A mismatch is only traced; the decoded text still stops at count.
          if(count != webRequestState.BytesRead)
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, 
              Debugging.TRACE_EVENT_WARNING,
              Uri?.ToString() + " WebRequestClient" + methodName + ": count (" + 
              count.ToString() + ") != webRequestState.BytesRead (" + 
              webRequestState.BytesRead.ToString() + ")");

          var resultString = Encoding.GetString(webRequestState.Buffer, 0, count);

          RunWorkerCompletedEventArgs args =
            new RunWorkerCompletedEventArgs(resultString, e.Error, e.Cancelled);

          RunWorkerCompleted(sender, args);
        }
      }

      // Close runs even when nobody subscribes to RunWorkerCompleted, so the client can be reused
      // after every completion.
      Close();
    }

    #endregion Private Event Methods


    #region Private Fields

    private const string className = "WebRequestClient";   

    private WebRequest webRequest;

    private WebRequestState webRequestState;

    private string outputFilePath;

    private ProgressChangedEventHandler progressChangedEventHandler;

    private RunWorkerCompletedEventHandler runWorkerCompletedEventHandler;

    /// <summary>
    /// Used as TotalBytes when an http reply gives no length, and as the cap on the size of an http
    /// reply's first buffer.
    /// </summary>
    private const int UNKNOWN_RESPONSE_LENGTH = 6000;
    #endregion Private Fields
  } // WebRequestClient
} // CommonLibrary.Servers
