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
    }
}
