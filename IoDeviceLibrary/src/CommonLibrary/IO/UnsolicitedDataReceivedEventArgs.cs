using System;
using System.Runtime.InteropServices;

namespace CommonLibrary.IO
{
    /// <summary>
    /// Data that arrived without a command waiting for it: the bytes of DataBuffer from StartIndex
    /// up to (not including) StopIndex.
    /// </summary>
    [ComVisible(false)]
    public class UnsolicitedDataReceivedEventArgs : EventArgs
    {
        public byte[] DataBuffer { get; private set; }
        public int StartIndex { get; private set; }
        public int StopIndex { get; private set; }

        public UnsolicitedDataReceivedEventArgs(byte[] dataBuffer, int startIndex, int stopIndex)
        {
            DataBuffer = dataBuffer;
            StartIndex = startIndex;
            StopIndex = stopIndex;
        }
    }
}
