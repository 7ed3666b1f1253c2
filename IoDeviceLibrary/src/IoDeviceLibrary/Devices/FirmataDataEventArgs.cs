/*
 * Carries a slice of received bytes to event handlers, copied at construction so later changes to
 * the caller's buffer don't reach the event, and exposed only read-only.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO.Ports;
using System.Runtime.InteropServices;
using CommonLibrary;

namespace IoDeviceLibrary.Devices
{
    [ComVisible(false)]
    public class FirmataDataEventArgs : EventArgs
    {
        private const string className = nameof(FirmataDataEventArgs);
        private byte[] _buffer;

        public ReadOnlyCollection<byte> Buffer
        {
            // Each read wraps the same private array anew, so handlers cannot change the bytes.
            get { return Array.AsReadOnly(_buffer); }
        }

        /*******************************************************************************
         *  FirmataDataEventArgs
         * ***************************************************************************/
        public FirmataDataEventArgs(byte[] buffer, int offset, int count)
        {
            string methodName = $"::{nameof(FirmataDataEventArgs)}";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // With offset 4 and count 3 the copy holds source indices 4, 5 and 6; a negative count
            // throws OverflowException, a range past the end IndexOutOfRangeException.
            _buffer = new byte[count];

            for (int i = 0; i < count; i++)
            {
                _buffer[i] = buffer[i + offset];
            }
        }

        /*******************************************************************************
         *  FirmataDataEventArgs
         * ***************************************************************************/
        protected FirmataDataEventArgs()
        {
            _buffer = new byte[0];
        }
    }
}
