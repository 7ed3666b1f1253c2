/*
 * Provides helpers for the Pepwave device code: a null-aware element-by-element comparison of
 * read-only collections, and two EventArgs types that carry a timeout reason or a caught
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Web;

using CommonLibrary;
using CommonLibrary.Devices;

namespace RouterLibrary.Devices.Pepwave
{
    #region Extensions

    [ComVisible(false)]
    public static class Extensions
    {
        /// <summary>
        /// Two nulls compare equal and a single null compares unequal. Otherwise SequenceEqual uses
        /// the default equality comparer, so count and order matter: [1,2] against [2,1] gives
        /// false.
        /// </summary>
        public static bool Equals<T>(this IReadOnlyCollection<T> source, IReadOnlyCollection<T> dest)
        {
            // dest can be null

            if ((source == null) && (dest != null)) return false;
            else if ((source != null) && (dest == null)) return false;
            else if ((source == null) && (dest == null)) return true;

            // They're both not null

            return source.SequenceEqual<T>(dest);
        }
    }

    #endregion

    #region Exception Classes

    [ComVisible(false)]
    public class PepwaveCommTimeoutEventArgs : EventArgs
    {
        #region Properties

        /// <summary>
        /// Set only by the constructor, so the reason cannot change after the event is raised.
        /// </summary>
        public string Reason { get; private set; }

        #endregion

        public PepwaveCommTimeoutEventArgs(string reason)
        {
            this.Reason = reason;
        }
    }

    [ComVisible(false)]
    public class PepwaveExceptionEventArgs : EventArgs
    {
        #region Properties

        /// <summary>
        /// Holds the exception exactly as passed in, and null is not rejected.
        /// </summary>
        public Exception InnerException { get; private set; }

        #endregion

        public PepwaveExceptionEventArgs(Exception innerException)
        {
            this.InnerException = innerException;
        }
    }

    #endregion
}
