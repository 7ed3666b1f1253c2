/*
 * Carries the state of one asynchronous web transfer through WebRequestClient's callbacks: the
 * request and response, the response and output streams, the byte buffer with its read count and
 * expected total, the start time, and the progress and completion delegates. The abstract base
 * holds everything except a readable request and response. HttpWebRequestState and
 * FtpWebRequestState override those two properties with typed fields, so the subclass used must
 * match the kind of request it is given. Dispose releases the streams, request and response once.
 */
using System;


using System.ComponentModel;

using System.Diagnostics;

using System.IO;

using System.Net;


namespace CommonLibrary.Servers
{
  [System.Runtime.InteropServices.ComVisible(false)] 
  public abstract class WebRequestState : IDisposable
  {
    #region Constructors

    public WebRequestState()
    { 
      string methodName = "::WebRequestState";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 
        Debugging.TRACE_EVENT_CONSTRUCTOR, className + methodName);

      disposed = false;
      BytesRead = 0;
      ResponseStream = null;
      // GetResponse starts true; WebRequestClient's synchronous post skips reading the reply when
      // a caller sets it to false.
      GetResponse = true;
    }

    #endregion Constructors


    #region Public Methods

    public void Dispose()
    { 
      string methodName = "::Dispose";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 
        Debugging.TRACE_EVENT_DESTRUCTOR, className + methodName);

      if(disposed)
        return;

      disposed = true;

      // Each member is released and then cleared, so after this the state holds no open stream,
      // request or response.
      if(OutputStream != null)
      { 
        OutputStream.Dispose();
        OutputStream = null;
      }

      if(ResponseStream != null)
      { 
        ResponseStream.Dispose();
        ResponseStream = null;
      }

      if(Request != null)
      { 
        Request.Abort();
        Request = null;
      }

      if(Response != null)
      { 
        Response.Close();
        Response = null;
      }
    }

    #endregion Public Methods


    #region Public Events

    /// <summary>
    /// These are plain delegate fields, not events, so WebRequestClient attaches its handlers with
    /// += and its static callbacks can test and invoke them directly.
    /// </summary>
    public ProgressChangedEventHandler ProgressChanged;

    public RunWorkerCompletedEventHandler RunWorkerCompleted;

    #endregion Public Events


    #region Public Properties

    public byte[] Buffer { get; set; }

    /// <summary>
    /// BytesRead counts every byte received so far and is also the offset where the next read is
    /// placed in Buffer.
    /// </summary>
    public int BytesRead { get; set; }

    public FileStream OutputStream { get; set; }

    public double ProgressIncrement { get; set; }


    /// <summary>
    /// The base getter returns null and its setter writes a field that nothing here reads, so only
    /// the subclasses' overrides make Request usable; Response works the same way.
    /// </summary>
    public virtual WebRequest Request
    { 
      get
      { return(null); }

      set
      { request = value; }
    }


    public virtual WebResponse Response
    {
      get
      { return(null); }

      set
      { response = value; }
    }


    public Uri Uri { get; set; }

    #endregion Public Properties


    #region Public Fields

    /// <summary>
    /// Starting buffer length for FTP downloads; the buffer grows from it as data arrives.
    /// </summary>
    public const int DEFAULT_BUFFER_SIZE = 1448;

    #endregion Public Fields


    #region Protected Properties

    public Stream ResponseStream { get; set; }

    public DateTime TransferStart { get; set; }

    /// <summary>
    /// Expected reply length, taken from the response's ContentLength. WebRequestClient uses it for
    /// the percentage and as the cap when growing the buffer.
    /// </summary>
    public long TotalBytes { get; set; }

    public bool GetResponse { get; set; }

    #endregion Protected Properties


    #region Private Fields

    private const string className = "WebRequestState";   

    private bool disposed;

    private WebRequest request;

    private WebResponse response;    
    #endregion Private Fields
  } // class WebRequestState



  [System.Runtime.InteropServices.ComVisible(false)] 
  public class HttpWebRequestState : WebRequestState
  {
    #region Constructors

    public HttpWebRequestState()
    { 
      string methodName = "::HttpWebRequestState";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 
        Debugging.TRACE_EVENT_CONSTRUCTOR, className + methodName);
    }

    #endregion Constructors


    #region Public Properties

    public override WebRequest Request
    {
      get
      { return(request); }
      
      // The as cast stores null when the value is not an HttpWebRequest, so an FTP request given
      // to this state reads back as null.
      set
      { request = value as HttpWebRequest; }
    }


    public override WebResponse Response
    {
      get
      { return(response); }
      
      set
      { response = value as HttpWebResponse; }
    }

    #endregion Public Properties


    #region Private Fields

    private const string className = "HttpWebRequestState";

    private HttpWebRequest request;

    private HttpWebResponse response;

    #endregion Private Fields
  } // HttpWebRequestState




  [System.Runtime.InteropServices.ComVisible(false)] 
  public class FtpWebRequestState : WebRequestState
  {
    #region Constructors

    public FtpWebRequestState()
    { 
      string methodName = "::FtpWebRequestState";
      Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 
        Debugging.TRACE_EVENT_CONSTRUCTOR, className + methodName);
    }

    #endregion Constructors


    #region Public Properties

    public override WebRequest Request
    {
      get
      { return(request); }
      
      set
      { request = value as FtpWebRequest; }
    }


    public override WebResponse Response
    {
      get
      { return(response); }
      
      // As with Request, a response of any other type is stored as null.
      set
      { response = value as FtpWebResponse; }
    }

    #endregion Public Properties


    #region Private Fields

    private const string className = "FtpWebRequestState";

    private FtpWebRequest request;    

    private FtpWebResponse response;

    #endregion Private Fields
  } // FtpWebRequestState
} // CommonLibrary.Servers
