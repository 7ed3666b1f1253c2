using System;
using System.Threading;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace CommonLibrary
{
    /// <summary>
    /// Class to hold all FTP state information
    /// </summary>
    [ComVisible(false)]
    public class FtpState
    {
        private const string className = "FtpState";

        /// <summary>
        /// Local file path of the file to be uploaded or downloaded
        /// </summary>
        public string LocalFilePath { get; set; }

        /// <summary>
        /// Wait event that can be signaled to indicate most operations are complete
        /// </summary>
        private ManualResetEvent wait;
        /// <summary>
        /// Callers wait on, set and reset this same event instance; it is created once per state
        /// object and never replaced.
        /// </summary>
        public ManualResetEvent OperationComplete { get { return wait; } }

        /// <summary>
        /// Operation exception, if any
        /// </summary>
        public Exception OperationException { get; set; }

        /// <summary>
        /// Last Ftp web request
        /// </summary>
        public System.Net.FtpWebRequest Request { get; set; }

        /// <summary>
        /// Status description
        /// </summary>
        public string StatusDescription { get; set; }

        /// <summary>
        /// Parameterless constructor
        /// </summary>
        public FtpState()
        {
            string name = "::FtpState";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventIDs.GENERAL, className + name);
            // A null exception means no failure was recorded.
            OperationException = null;
            // Starts unsignaled, so a wait blocks until the operation signals completion.
            this.wait = new ManualResetEvent(false);
        }

        /// <summary>
        /// Overridden member function to print out the contents of the class
        /// </summary>
        /// <returns>String containing the contents of the class</returns>
        public override string ToString()
        {
            string name = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventIDs.GENERAL, className + name);
            string s = String.Empty;
            s += "LocalFilePath=" + LocalFilePath;
            // The constructor always creates the event, so the null branch is reached only if a
            // derived class clears the field.
            if (OperationComplete == null)
            {
                s += ", OperationComplete=null";
            }
            else
            {
                s += ", OperationComplete=" + OperationComplete.ToString();
            }
            if (OperationException == null)
            {
                s += ", OperationException=null";
            }
            else
            {
                s += ", OperationException=" + OperationException.ToString();
            }
            if (Request == null)
            {
                s += ", Request=null";
            }
            else
            {
                s += ", Request=" + Request.ToString();
            }
            s += ", StatusDescription=" + StatusDescription;
            return s;
        }

    }
}
