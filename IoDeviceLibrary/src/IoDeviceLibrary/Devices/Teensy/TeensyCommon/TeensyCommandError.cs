/*
 * Pairs an error description with an optional exception, both set once in the constructor and
 * exposed read-only.
 */
using System;

namespace IoDeviceLibrary.Devices.Teensy.TeensyCommon
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TeensyCommandError
    {
        /// <summary>
        /// The exception defaults to null, so a caller with only a message can leave it out.
        /// </summary>
        public TeensyCommandError(string errorDescription, Exception exception = null)
        {
            _exception = exception;
            _errorDescription = errorDescription;
        }

        public Exception Exception => _exception;

        public string ErrorDescription => _errorDescription;

        private Exception _exception;
        private string _errorDescription;

        /// <summary>
        /// Returns only the description, so any exception is left out of the text.
        /// </summary>
        public override string ToString()
        {
            return _errorDescription;
        }
    }
}
