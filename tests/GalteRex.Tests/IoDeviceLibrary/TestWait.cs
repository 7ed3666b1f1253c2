using System;
using System.Diagnostics;
using System.Threading;

namespace GalteRex.Tests.IoDeviceLibrary
{
    internal static class TestWait
    {
        /// <summary>Polls condition until it holds or timeoutMs passes; returns its last value.</summary>
        public static bool Until(Func<bool> condition, int timeoutMs = 5000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > timeoutMs) return condition();
                Thread.Sleep(20);
            }
            return true;
        }

        /// <summary>A copy of a stand-in's received list, taken under its lock (it grows while read).</summary>
        public static System.Collections.Generic.List<string> Copy(System.Collections.Generic.List<string> received)
        {
            lock (received) return new System.Collections.Generic.List<string>(received);
        }
    }
}
