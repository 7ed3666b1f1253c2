/*
 * Bundles the pieces of one HttpListener exchange: the listener, the current context, the request
 * text, a completion callback and the time the transfer began. It also carries a buffer-size
 * constant shared with WebRequestState. Disposing it stops the listener and closes the response,
 * so the code that fills these properties must dispose the state once the exchange is finished.
 */
using System;


using System.Diagnostics;

using System.Net;

namespace CommonLibrary.Servers
{
  /// <summary>
  /// This class contains HttpListenerHttpListenerState
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(false)]
  public class HttpListenerState : IDisposable
  {
    #region Constructors

    public HttpListenerState()
    { 
      string methodName = "::HttpListenerState";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EVENT_CONSTRUCTOR, 
        className + methodName);

      disposed = false;
      // RequestString starts as an empty string, so it is not null unless a caller later assigns
      // null.
      RequestString = string.Empty;
    }

    #endregion Constructors


    #region Public Methods

    public void Dispose()
    { 
      string methodName = "::Dispose";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EVENT_DESTRUCTOR,
        className + methodName);      

      // Only the first call does any work. The flag is set before cleanup, so a second call
      // returns here even if the first one threw partway through.
      if(disposed)
        return;

      disposed = true;

      // Abort shuts the listener down at once and discards any queued requests. The reference is
      // then cleared, so the listener is not aborted twice.
      if(HttpListener != null)
      { HttpListener.Abort();
        HttpListener = null;
      }

      if((HttpListenerContext != null) && 
        (HttpListenerContext.Response != null))
      { 
        HttpListenerContext.Response.Close();
        HttpListenerContext = null;
      }
    }

    #endregion Public Methods


    #region Public Events

    public System.ComponentModel.RunWorkerCompletedEventHandler RunWorkerCompleted;

    #endregion Public Events


    #region Public Properties

    public string RequestString { get; set; }


    public virtual System.Net.HttpListener HttpListener { get; set; }


    public virtual System.Net.HttpListenerContext HttpListenerContext { get; set; }

    #endregion Public Properties


    #region Public Fields

    /// <summary>
    /// Default size of the buffer used during http request
    /// </summary>
    public const int DEFAULT_BUFFER_SIZE = WebRequestState.DEFAULT_BUFFER_SIZE;

    #endregion


    #region Protected Properties

    public DateTime TransferStart { get; set; }

    #endregion Protected Properties


    #region Private Fields

    private const string className = "HttpListenerState";

    private bool disposed;

    #endregion Private Fields
  } // HttpListenerState
} // CommonLibrary.Servers
