/*
 * Exposes CalculateCrc, which returns 1234 whatever string it receives.
 */
using System.IO.Ports;
using CommonLibrary;
using System.Security.Cryptography;

namespace IoDeviceLibrary.Protocol.Teensy.Common
{
    static class Utils
    {
        public static uint CalculateCrc(string sourceString)
        {

            return 1234;
        }
    }
}
