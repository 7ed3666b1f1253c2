/*
 * HIPERFACE frame layout: the address is at index 0, the command at 1 and data from 2, so a frame
 * is at least 3 bytes.
 */
using System;
using System.Runtime.InteropServices;

namespace PanTiltLibrary.Protocol.HIPERFACE
{
    [ComVisible(false)]
    public static class Constants
    {
        private const string className = "Constants";

        public const int INDEX_OF_ADDRESS = 0;
        public const int INDEX_OF_COMMAND = 1;
        public const int INDEX_OF_DATA = 2;
        public const int MESSAGE_LENGTH_MINIMUM = 3;
        public const Byte DEFAULT_ADDRESS = 0xff;

    }
}
